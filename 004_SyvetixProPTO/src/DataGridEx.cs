/*
 * Turns left clicks on grid cells into row-selection toggles, and raises RowDoubleClicked when an
 * already selected row is clicked again within 500 ms in Rows mode. A shared lastClicked timestamp
 * carries the time between clicks. GridSelectionMode decides whether the base mouse handling and
 * double-click detection apply. The selection helpers assume DataSource is a DataTable.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;


namespace Syvetix.ProPTO {
	public class DataGridEx : DataGrid {
		public DataGridEx() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// MinValue makes the first click on a selected row too far from any earlier click to
			// count as a double click.
			lastClicked = System.DateTime.MinValue;
		}

		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_LBUTTONUP = 0x0202;
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern bool SendMessage(
			IntPtr hWnd, 
			int msg, 
			int wParam, 
			int lParam);
		#region Lay List Selection
		private System.ComponentModel.Container components = null;

		private System.EventHandler RowDoubleClick_Clicked;
		public event System.EventHandler RowDoubleClicked {
			add {
				RowDoubleClick_Clicked += value;
			}

			remove {
				RowDoubleClick_Clicked -= value;
			}
		}
		private DateTime lastClicked;
		
		public void SetNoCurrentCell() { }

		/// <summary>
		/// Method for selecting entire row when mouse is clicked
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			if (e.Button != MouseButtons.Left)
				return;
			// The hit test uses the current cursor position, not e.X and e.Y.
			Point mousept = PointToClient(Cursor.Position);
			HitTestInfo hit = this.HitTest(mousept);
			// Header clicks return without reaching the base handler.
			if (hit.Type == DataGrid.HitTestType.ColumnHeader) {
				return;
			}
			if (hit.Type == HitTestType.Cell )  {
				this.CurrentCell = new DataGridCell( hit.Row, hit.Column ) ;

				// Example: a row is selected at t=0 and clicked again at t=300 ms; since 300 <
				// 500, the event fires with that DataRow as sender, and lastClicked is left
				// unchanged.
				if (this.IsSelected(hit.Row)) {
					if (GridSelectionMode == SelectionMode.Rows && RowDoubleClick_Clicked != null && DateTime.Now.Subtract(lastClicked).TotalMilliseconds < 500) {
						RowDoubleClick_Clicked(((System.Data.DataTable)this.DataSource).Rows[hit.Row], null);
						return;
					}
					else
						this.UnSelect(hit.Row);
				}
				else {
					// The base handler runs before the explicit Select only in Rows mode.
					if (GridSelectionMode == SelectionMode.Rows)
						base.OnMouseDown(e);
					this.Select(hit.Row);
					this.CurrentRowIndex = hit.Row;
					object obj = this[hit.Row, hit.Column]; 
					string val = obj.ToString();
				}
				// Records the time of every cell click except one that raised the event.
				lastClicked = DateTime.Now;
			}
			else
				base.OnMouseDown (e);
		}


		public ArrayList Selected {
			get {
				ArrayList retVal = new ArrayList();
				DataTable dt = (DataTable)DataSource;
				// Grid row index pos is paired with dt.Rows[pos]; an empty table gives an empty
				// list.
				for (int pos = 0; pos < dt.Rows.Count; pos++)
					if (this.IsSelected(pos))
						retVal.Add(dt.Rows[pos]);
				return retVal;
			}
		}

		public void SelectAll() {
			DataTable dt = (DataTable)DataSource;
			for (int pos = 0; pos < dt.Rows.Count; pos++)
				Select(pos);
		}

		public void SelectNone() {
			DataTable dt = (DataTable)DataSource;
			for (int pos = 0; pos < dt.Rows.Count; pos++)
				this.UnSelect(pos);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		private SelectionMode gridSelectionMode;
		/// <summary>
		/// OnMouseDown reads this on every cell click.
		/// </summary>
		public SelectionMode GridSelectionMode {
			get {
				return gridSelectionMode;
			}
			set {
				gridSelectionMode = value;
			}
		}
		
		
	}
}
