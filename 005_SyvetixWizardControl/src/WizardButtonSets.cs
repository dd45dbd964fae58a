namespace Syvetix.WizardControl
{
	using System.Windows.Forms;

	/// <summary>
	/// This class defines the button sets that can be used by the
	/// Navigator Manager in a navigation set definition
	/// </summary>
	public class WizardButtonSets
	{
		#region Public Properties
		/// <summary>
		/// Used to define a Next/Previous/Quit wizard button set
		/// </summary>
		public static WizardButton[] StandardButtons
		{
			get
			{
				// A new array is built on every read, so a caller that reorders or edits the
				// returned set never changes the set handed to other callers.
				WizardButton[] b = {WizardButton.Next, WizardButton.Prev, WizardButton.Quit};

				return b;
			}
		}


		/// <summary>
		/// Used to define a Finish/Previous/Quit wizard button set
		/// </summary>
		public static WizardButton[] StandardButtonsWithFinish
		{
			get
			{
				// Finish takes the place of Next, so this set suits the last page.
				WizardButton[] b = {WizardButton.Finish, WizardButton.Prev, WizardButton.Quit};

				return b;
			}
		}
		#endregion
	}
}
