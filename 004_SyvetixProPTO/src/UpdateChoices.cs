namespace Syvetix.ProPTO
{
	/// <summary>
	/// When a code's balance is written to the Great Plains employee cards. Stored by name in
	/// ptoupdateoptions.updateoption; the values run from Always (0) to AdjustedAnniversary (4).
	/// </summary>
	public enum UpdateChoices
	{
		Always = 0,
		Never = 1,
		CalendarYear = 2,
		Anniversary = 3,
		AdjustedAnniversary = 4
	}
}
