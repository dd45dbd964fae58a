namespace Syvetix.WizardControl
{
	/// <summary>
	/// This class describes the state that a navigation button is given
	/// through WizardControl.ChangeButton
	/// </summary>
	public class WizardButtonState
	{
		private bool enabled;
		private string text;


		#region Public Properties
		/// <summary>
		/// Whether the button can be clicked
		/// </summary>
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
		}


		/// <summary>
		/// The caption of the button, or null to keep the current caption
		/// </summary>
		public string Text
		{
			get
			{
				return this.text;
			}
		}
		#endregion


		#region Constructor
		/// <summary>
		/// Enables or disables a button and keeps its caption
		/// </summary>
		/// <param name="enabled">Whether the button can be clicked</param>
		public WizardButtonState(bool enabled) : this(enabled, null)
		{
		}


		/// <summary>
		/// Enables or disables a button and gives it a new caption
		/// </summary>
		/// <param name="enabled">Whether the button can be clicked</param>
		/// <param name="text">The new caption</param>
		public WizardButtonState(bool enabled, string text)
		{
			this.enabled = enabled;
			this.text = text;
		}
		#endregion
	}
}
