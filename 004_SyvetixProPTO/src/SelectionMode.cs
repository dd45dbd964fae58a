namespace Syvetix.ProPTO
{
	/// <summary>
	/// How rows are picked in DataGridEx and DGLookup: Rows selects a whole row and reports double
	/// clicks, SingleSelect allows one row, MultiSelect several.
	/// </summary>
	public enum SelectionMode
	{
		Rows,
		SingleSelect,
		MultiSelect
	}
}
