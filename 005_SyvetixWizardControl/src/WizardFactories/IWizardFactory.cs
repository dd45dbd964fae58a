namespace Syvetix.WizardControl.WizardFactories
{
	/// <summary>
	/// This interface defines the object that hands the wizard its pages
	/// and the state that the pages share
	/// </summary>
	public interface IWizardFactory
	{
		/// <summary>
		/// The state object shared by every page of the wizard
		/// </summary>
		WizardState GetState();

		/// <summary>
		/// The page that the wizard starts on
		/// </summary>
		WizardPage GetFirst();

		/// <summary>
		/// The page that follows the page with the given name, or null when there is none
		/// </summary>
		/// <param name="id">The Name of the page being left</param>
		WizardPage GetNext(string id);
	}
}
