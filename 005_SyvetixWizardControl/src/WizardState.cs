namespace Syvetix.WizardControl
{
	/// <summary>
	/// The base of the object that the pages of one wizard share; a wizard
	/// subclasses it with the data its pages enter
	/// </summary>
	public class WizardState
	{
		#region Constructor
		/// <summary>
		/// This sets up the WizardState object
		/// </summary>
		public WizardState()
		{
		}
		#endregion
	}
}
