namespace Syvetix.GSUtils
{
	using System.Collections;
	using System.Data;
	using System.Windows.Forms;

	/// <summary>
	/// A DataGrid over a DataTable that selects whole rows and lists the selected ones
	/// </summary>
	public class DataGridEx : DataGrid
	{
		private SelectionMode gridSelectionMode = SelectionMode.Rows;


		#region Public Properties
		/// <summary>
		/// How a click selects rows
		/// </summary>
		public SelectionMode GridSelectionMode
		{
			get
			{
				return this.gridSelectionMode;
			}

			set
			{
				this.gridSelectionMode = value;
			}
		}


		/// <summary>
		/// The DataRows of the DataSource table whose grid rows are selected
		/// </summary>
		public ArrayList Selected
		{
			get
			{
				ArrayList rows = new ArrayList();
				DataTable dt = this.DataSource as DataTable;
				if (dt != null)
				{
					for (int pos = 0; pos < dt.Rows.Count; pos++)
					{
						if (this.IsSelected(pos))
						{
							rows.Add(dt.Rows[pos]);
						}
					}
				}

				return rows;
			}
		}
		#endregion


		#region Protected Methods
		/// <summary>
		/// In SingleSelect mode a click on a cell selects that row and no other
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			HitTestInfo hit = this.HitTest(e.X, e.Y);
			DataTable dt = this.DataSource as DataTable;
			if (this.gridSelectionMode == SelectionMode.SingleSelect && hit.Type == DataGrid.HitTestType.Cell && dt != null)
			{
				for (int pos = 0; pos < dt.Rows.Count; pos++)
				{
					this.UnSelect(pos);
				}

				this.Select(hit.Row);
			}
		}
		#endregion
	}
}
