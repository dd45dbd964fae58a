namespace Syvetix.WizardControl
{
	using System.Windows.Forms;

	/// <summary>
	/// This class is the base of every page that a WizardControl shows
	/// </summary>
	public class WizardPage : UserControl
	{
		private string wizTitle;
		private string wizDescription;
		private WizardButton[] displayButtons = WizardButtonSets.StandardButtons;
		private WizardState state;
		private WizardControl wizardControl;


		#region Public Properties
		/// <summary>
		/// The title shown in the wizard's heading while this page is current
		/// </summary>
		public string WizTitle
		{
			get
			{
				return this.wizTitle;
			}

			set
			{
				this.wizTitle = value;
			}
		}


		/// <summary>
		/// The text shown below the title while this page is current
		/// </summary>
		public string WizDescription
		{
			get
			{
				return this.wizDescription;
			}

			set
			{
				this.wizDescription = value;
			}
		}


		/// <summary>
		/// The buttons shown in the navigation bar while this page is current
		/// </summary>
		public WizardButton[] DisplayButtons
		{
			get
			{
				return this.displayButtons;
			}

			set
			{
				this.displayButtons = value;
				if(this.wizardControl != null)
				{
					this.wizardControl.ShowButtons(this);
				}
			}
		}


		/// <summary>
		/// The state object shared by the pages of the wizard
		/// </summary>
		public WizardState State
		{
			get
			{
				return this.state;
			}
		}


		/// <summary>
		/// The control that hosts this page
		/// </summary>
		public WizardControl WizardControl
		{
			get
			{
				return this.wizardControl;
			}
		}
		#endregion


		#region Constructor
		/// <summary>
		/// This sets up the WizardPage object
		/// </summary>
		public WizardPage()
		{
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Called each time the page is arrived at, before it is shown
		/// </summary>
		/// <param name="nd">The direction of the move</param>
		public virtual void WizSetupPage(NavigationDirection nd)
		{
		}


		/// <summary>
		/// Called before the page is left by Next, Back or Finish; false keeps the page
		/// </summary>
		/// <param name="nd">The direction of the move</param>
		public virtual bool WizLeavingPage(NavigationDirection nd)
		{
			return true;
		}


		/// <summary>
		/// Called each time the page is arrived at, once it is shown
		/// </summary>
		/// <param name="nd">The direction of the move</param>
		public virtual void WizPerformPageAction(NavigationDirection nd)
		{
		}


		/// <summary>
		/// Enables the Next button
		/// </summary>
		public void WizButtonsEnableNext()
		{
			this.ChangeButton(WizardButton.Next, true);
		}


		/// <summary>
		/// Disables the Next button
		/// </summary>
		public void WizButtonsDisableNext()
		{
			this.ChangeButton(WizardButton.Next, false);
		}


		/// <summary>
		/// Disables the Finish button
		/// </summary>
		public void WizButtonsDisableFinish()
		{
			this.ChangeButton(WizardButton.Finish, false);
		}
		#endregion


		#region Internal Methods
		/// <summary>
		/// Joins the page to the control that shows it and to the wizard's state
		/// </summary>
		internal void Attach(WizardControl wizardControl, WizardState state)
		{
			this.wizardControl = wizardControl;
			this.state = state;
		}


		private void ChangeButton(WizardButton button, bool enabled)
		{
			// A page that is not shown by a control has no buttons to change.
			if(this.wizardControl != null)
			{
				this.wizardControl.ChangeButton(button, new WizardButtonState(enabled));
			}
		}
		#endregion
	}
}
