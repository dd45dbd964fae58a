namespace Syvetix.GSUtils
{
	/// <summary>
	/// How a DataGridEx selects rows
	/// </summary>
	public enum SelectionMode
	{
		/// <summary>
		/// The DataGrid's own selection
		/// </summary>
		Rows,

		/// <summary>
		/// A click selects the clicked row only
		/// </summary>
		SingleSelect
	}
}
