namespace Syvetix.WizardControl
{
	/// <summary>
	/// The direction in which the wizard is moving when a page is left or shown
	/// </summary>
	public enum NavigationDirection
	{
		/// <summary>
		/// Forward, and also the direction in which the first page is shown
		/// </summary>
		Next,

		/// <summary>
		/// Backward, to the page that was visited before the current one
		/// </summary>
		Back
	}
}
