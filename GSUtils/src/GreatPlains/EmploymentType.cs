namespace Syvetix.GSUtils.GreatPlains
{
	/// <summary>
	/// Great Plains' employment types, as GP codes them in UPR00100.EmploymentType (the
	/// part-time ones; the others are full-time regular 1, full-time temporary 2, intern 5, other 6)
	/// </summary>
	public enum EmploymentType
	{
		/// <summary>
		/// Part-time regular
		/// </summary>
		PartTime = 3,

		/// <summary>
		/// Part-time temporary
		/// </summary>
		TempPT = 4
	}
}
