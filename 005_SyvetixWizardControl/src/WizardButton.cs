namespace Syvetix.WizardControl
{
	/// <summary>
	/// The buttons of the wizard's navigation bar
	/// </summary>
	public enum WizardButton
	{
		/// <summary>
		/// Moves to the next page
		/// </summary>
		Next,

		/// <summary>
		/// Moves back to the page visited before
		/// </summary>
		Prev,

		/// <summary>
		/// Another name for the Prev button
		/// </summary>
		Back = Prev,

		/// <summary>
		/// Ends the wizard after the last page; it takes the place of Next
		/// </summary>
		Finish,

		/// <summary>
		/// Leaves the wizard at once
		/// </summary>
		Quit
	}


	/// <summary>
	/// The handler that is called when the wizard ends, with the button that ended it
	/// </summary>
	public delegate void WizardFinishDelegate(object sender, WizardButton lastbutton);
}
