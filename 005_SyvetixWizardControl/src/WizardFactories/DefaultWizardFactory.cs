namespace Syvetix.WizardControl.WizardFactories
{
	using System.Collections;

	/// <summary>
	/// This class hands out its pages in the order in which they were added
	/// </summary>
	public class DefaultWizardFactory : IWizardFactory
	{
		private WizardState state;
		private ArrayList pages = new ArrayList();


		#region Constructor
		/// <summary>
		/// This sets up the factory with the state that its pages share
		/// </summary>
		/// <param name="state">The state object shared by every page</param>
		public DefaultWizardFactory(WizardState state)
		{
			this.state = state;
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Appends pages in the order that the user steps through them
		/// </summary>
		/// <param name="pages">The pages to add</param>
		public void AddRange(WizardPage[] pages)
		{
			this.pages.AddRange(pages);
		}


		/// <summary>
		/// The first page added, or null when there is none
		/// </summary>
		public virtual WizardPage GetFirst()
		{
			return this.pages.Count > 0 ? (WizardPage)this.pages[0] : null;
		}


		/// <summary>
		/// The page added after the page with the given name, or null after the last
		/// page or for a name that was not added
		/// </summary>
		/// <param name="id">The Name of the page being left</param>
		public virtual WizardPage GetNext(string id)
		{
			for(int i = 0; i < this.pages.Count - 1; i++)
			{
				if(((WizardPage)this.pages[i]).Name == id)
				{
					return (WizardPage)this.pages[i + 1];
				}
			}
			return null;
		}


		/// <summary>
		/// The state object given to the constructor
		/// </summary>
		WizardState IWizardFactory.GetState()
		{
			return this.state;
		}
		#endregion
	}
}
