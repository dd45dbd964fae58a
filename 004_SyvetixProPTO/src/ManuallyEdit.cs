/*
 * Shows every employee's PTO holdings in a grid with one column per PTO type in use, lets the user
 * edit amounts, and hands the edits to a save dialog. On load, InitGrid works out which types are
 * in use, builds the columns and fills a table from the employee and holdings tables. That table
 * is shown through a DataView filtered by the text box and the inactive-employee menu item. The
 * CellEnter handler tracks changes: it remembers each editable cell's value on entry and, on
 * moving elsewhere, records any difference in changedCells, optionally with a comment. Several
 * actions move the current cell to the first cell so that CellEnter runs for the cell being left.
 */
using System;
using System.Windows;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections;
using Microsoft.Win32;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syvetix.GSUtils;


namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for ManuallyEdit.
	/// </summary>
	public class ManuallyEdit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuSave;
		private System.Windows.Forms.MenuItem MenuClose;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuExcel;
		private System.Windows.Forms.MenuItem miInactive;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtFilter;
		private System.Windows.Forms.MenuItem miComments;
		private System.Windows.Forms.MenuItem menuSaveClose;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created on load and reused for every edit, so what it holds carries over between
		/// prompts.
		/// </summary>
		GetEditCommentDialog getComment;
		private DataGridView gridvEdit;
		/// <summary>
		/// Last comment entered; kept across edits so it can be offered again or reused.
		/// </summary>
		private string currentComment = null;
		private bool commentsetting1;
		/// <summary>
		/// Marks that commentsetting1 has been read from the database, so the query runs only once.
		/// </summary>
		private bool gotCommentSetting1 = false;
		/// <summary>
		/// Holds all loaded employee rows; edits through the grid change this table.
		/// </summary>
		DataTable values;
		/// <summary>
		/// Filtered view over values that the grid is bound to; SetViewFilter changes its
		/// RowFilter.
		/// </summary>
		DataView theview;
		/// <summary>
		/// EmpCell entries for edited cells in edit order; passed to SaveEdits and cleared when it
		/// reports Saved.
		/// </summary>
		ArrayList changedCells = new ArrayList();
		/// <summary>
		/// Cell entered last, with the value it had on entry; null when that cell is not a PTO
		/// amount column.
		/// </summary>
		EmpCell oldCell;

		public ManuallyEdit()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Reads the stored comments setting, which queries the database on first use.
			miComments.Checked = this.EditCommentOnSetting;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManuallyEdit));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.menuSaveClose = new System.Windows.Forms.MenuItem();
            this.MenuClose = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuExcel = new System.Windows.Forms.MenuItem();
            this.miInactive = new System.Windows.Forms.MenuItem();
            this.miComments = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.gridvEdit = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridvEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem5});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuSave,
            this.menuSaveClose,
            this.MenuClose});
            this.menuItem1.Text = "&File";
            // 
            // menuSave
            // 
            this.menuSave.Index = 0;
            this.menuSave.Text = "&Save";
            this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
            // 
            // menuSaveClose
            // 
            this.menuSaveClose.Index = 1;
            this.menuSaveClose.Text = "Save &And Close";
            this.menuSaveClose.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // MenuClose
            // 
            this.MenuClose.Index = 2;
            this.MenuClose.Text = "&Close";
            this.MenuClose.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuExcel,
            this.miInactive,
            this.miComments});
            this.menuItem5.Text = "&Tools";
            // 
            // menuExcel
            // 
            this.menuExcel.Index = 0;
            this.menuExcel.Text = "&Export to Excel";
            this.menuExcel.Click += new System.EventHandler(this.menuExcel_Click);
            // 
            // miInactive
            // 
            this.miInactive.Index = 1;
            this.miInactive.Text = "&Show Inactive Employees";
            this.miInactive.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // miComments
            // 
            this.miComments.Index = 2;
            this.miComments.Text = "Enable Comments";
            this.miComments.Click += new System.EventHandler(this.miComment_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(152, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Employee ID or Name Filter:";
            // 
            // txtFilter
            // 
            this.txtFilter.Location = new System.Drawing.Point(168, 5);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(136, 20);
            this.txtFilter.TabIndex = 2;
            this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
            // 
            // gridvEdit
            // 
            this.gridvEdit.AllowUserToAddRows = false;
            this.gridvEdit.AllowUserToDeleteRows = false;
            this.gridvEdit.AllowUserToResizeRows = false;
            this.gridvEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridvEdit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.ActiveCaption;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridvEdit.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.gridvEdit.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridvEdit.Location = new System.Drawing.Point(12, 32);
            this.gridvEdit.MultiSelect = false;
            this.gridvEdit.Name = "gridvEdit";
            this.gridvEdit.RowHeadersWidth = 16;
            this.gridvEdit.RowTemplate.Height = 16;
            this.gridvEdit.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.gridvEdit.Size = new System.Drawing.Size(624, 384);
            this.gridvEdit.TabIndex = 3;
            this.gridvEdit.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridvEdit_CellEnter);
            // 
            // ManuallyEdit
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(648, 425);
            this.Controls.Add(this.gridvEdit);
            this.Controls.Add(this.txtFilter);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "ManuallyEdit";
            this.Text = "View/Edit PTO Amounts";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ManuallyEdit_Closing);
            this.Load += new System.EventHandler(this.ManuallyEdit_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridvEdit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void ManuallyEdit_Load(object sender, System.EventArgs e)
		{
			this.InitGrid();
			getComment = new GetEditCommentDialog();
		}

		private bool EditCommentOnSetting
		{
			get
			{
				// The first read queries ptosettings. A missing row, a value bool.Parse rejects or
				// a failed query all yield false, and the result is cached.
				if(!this.gotCommentSetting1)
				{
					try
					{
						this.commentsetting1 = bool.Parse(SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'EditCommentsOn'", MainForm.Connection1));
					}
					catch
					{
						this.commentsetting1 = false;
					}
					this.gotCommentSetting1 = true;
				}
				return this.commentsetting1;
			}

			set
			{
				// Stores the value and writes it straight to the database.
				this.commentsetting1 = value;
				this.UpdateSettings("EditCommentsOn", this.commentsetting1.ToString());
			}
		}

		private void UpdateSettings(string name, string val)
		{
			// Deletes and then inserts in one batch, replacing any row for the name instead of
			// updating it.
			SqlUtils.ExecuteNonQuery("delete from ptosettings where name = " + SqlUtils.SqlPrep(name) + 
				"; insert into ptosettings (name, val) VALUES(" + SqlUtils.SqlPrep(name) + ", " + SqlUtils.SqlPrep(val) + ")", MainForm.Connection1);
		}

		private void InitGrid()
		{
			// Collects type IDs from the code, usage-code and transaction-history tables. UNION
			// removes duplicates in the first query, and the Contains check keeps history types
			// from being added twice.
			ArrayList currentTypes = new ArrayList();
			try
			{
				using (GSSqlDataReader types = SqlUtils.GetReader("select distinct typeid from ptocodes UNION SELECT DISTINCT ptotypeid FROM ptousagecodes", MainForm.Connection1))
				{
					while(types.Read())
					{
						currentTypes.Add(types.GetString(0));
					}
				}
				using (GSSqlDataReader moretypes = SqlUtils.GetReader("SELECT DISTINCT ptotypeid FROM ptotransactionhistory ", MainForm.Connection1))
				{
					while (moretypes.Read())
					{
						if (!currentTypes.Contains(moretypes.GetString(0)))
						{
							currentTypes.Add(moretypes.GetString(0));
						}
					}
				}
			}
			catch (Exception e)
			{
				// A failure is logged, and loading continues with whatever types were read so far.
				Logger.WriteToLog(e, "Error while trying to determine which types were currently in use by Professional PTO.");
			}
			// If nothing was found, including after a failed query, a fixed default list of type
			// IDs is used.
			if (currentTypes.Count == 0)
			{
				//default set
				currentTypes.AddRange(new string[]{"VAC","SICK","PER","FML", "FAM", "EDU", "C1", "C2", "C3"});
			}
			// pull all types from ptotypes
			ArrayList types1 = new ArrayList();

			// Reads every defined type with its display name; only those also in currentTypes get
			// a column below.
			string sql1 = "SELECT typeid, displayname FROM ptotypes";
			using (SqlCommand command1 = new SqlCommand())
			{
				command1.Connection = MainForm.Connection1;
				command1.CommandText = sql1;
				using (SqlDataReader reader1 = command1.ExecuteReader())
				{
					while(reader1.Read())
					{
						types1.Add(new EmpListItem(reader1.GetString(0), reader1.GetString(1)));
					}
				}
			}

			// add employee name & id columns
			this.values = new DataTable("employees");
			// Four fixed columns come first: ID, last name, first name, and a hidden Inactive
			// column.
			DataGridViewColumn dgColumn = new DataGridViewColumn();
			dgColumn.DataPropertyName = "EMPLOYID";
			dgColumn.HeaderText = "EmployeeID";
			dgColumn.ReadOnly = true;
			dgColumn.Width = 100;
			dgColumn.DefaultCellStyle = this.gridvEdit.DefaultCellStyle;
			dgColumn.CellTemplate = new DataGridViewTextBoxCell();
			dgColumn.SortMode = DataGridViewColumnSortMode.Automatic;
			dgColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.gridvEdit.Columns.Add(dgColumn);
			dgColumn = new DataGridViewColumn();
			dgColumn.DataPropertyName = "LASTNAME";
			dgColumn.HeaderText = "Last Name";
			dgColumn.ReadOnly = true;
			dgColumn.Width = 100;
			dgColumn.DefaultCellStyle = this.gridvEdit.DefaultCellStyle;
			dgColumn.CellTemplate = new DataGridViewTextBoxCell();
			dgColumn.SortMode = DataGridViewColumnSortMode.Automatic;
			dgColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.gridvEdit.Columns.Add(dgColumn);
			dgColumn = new DataGridViewColumn();
			dgColumn.DataPropertyName = "FRSTNAME";
			dgColumn.HeaderText = "First Name";
			dgColumn.ReadOnly = true;
			dgColumn.Width = 100;
			dgColumn.DefaultCellStyle = this.gridvEdit.DefaultCellStyle;
			dgColumn.CellTemplate = new DataGridViewTextBoxCell();
			dgColumn.SortMode = DataGridViewColumnSortMode.Automatic;
			dgColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.gridvEdit.Columns.Add(dgColumn);
			dgColumn = new DataGridViewColumn();
			dgColumn.DataPropertyName = "INACTIVE";
			dgColumn.HeaderText = "Inactive";
			dgColumn.ReadOnly = true;
			dgColumn.Width = 100;
			dgColumn.Visible = false;
			dgColumn.DefaultCellStyle = this.gridvEdit.DefaultCellStyle;
			dgColumn.CellTemplate = new DataGridViewTextBoxCell();
			dgColumn.SortMode = DataGridViewColumnSortMode.Automatic;
			this.gridvEdit.Columns.Add(dgColumn);

			// add column for each type that is being used
			for (int i = types1.Count - 1; i >= 0; i--)
			{
				// Walks the defined types from last to first, so PTO columns appear in the reverse
				// of the order ptotypes returned them. Types that are in use but absent from
				// ptotypes get no column.
				EmpListItem type = (EmpListItem)types1[i];
				if (currentTypes.Contains(type.ID))
				{
					dgColumn = new DataGridViewColumn();
					// The binding name comes from converting the ID to a PTO type and back, and it
					// has to match the alias produced in the coalesce list below.
					dgColumn.DataPropertyName = EnumHelper.GetStringFromPTOType(EnumHelper.GetPTOTypeFromString(type.ID), true);
					// For example, a display name of VACATION TIME becomes the header VACATION.
					dgColumn.HeaderText = type.Name.Replace(" TIME", "");
					dgColumn.Width = 80;
					dgColumn.Visible = currentTypes.Contains(type.ID);
					dgColumn.DefaultCellStyle = this.gridvEdit.DefaultCellStyle;
					dgColumn.CellTemplate = new DataGridViewTextBoxCell();
					dgColumn.SortMode = DataGridViewColumnSortMode.Automatic;
					this.gridvEdit.Columns.Add(dgColumn);
				}
			}

			// Set before binding so the grid shows only the columns built above instead of adding
			// one per table column.
			this.gridvEdit.AutoGenerateColumns = false;

			// build and execute command to get holdings
			using (SqlCommand command2 = new SqlCommand())
			{
				command2.Connection = MainForm.Connection1;
				string coalesces="";
				foreach(string item in currentTypes)
				{
					// For a type X this appends ', coalesce(p.X, 0) as X', so an employee with no
					// holdings row shows 0 rather than null.
					coalesces += ", coalesce(p." + EnumHelper.GetStringFromPTOType(EnumHelper.GetPTOTypeFromString(item), true) + ", 0) as " + EnumHelper.GetStringFromPTOType(EnumHelper.GetPTOTypeFromString(item), true);
				}
				// The left join keeps every employee, even one without a row in the holdings
				// table.
				command2.CommandText = "select u.LASTNAME, u.FRSTNAME, u.EMPLOYID as EMPLOYID, u.INACTIVE as INACTIVE " + coalesces + " from UPR00100 u left outer join PTOEMPAV p on p.EMPLOYID = u.EMPLOYID order by u.EMPLOYID";
				try
				{
					using (SqlDataAdapter adapter = new SqlDataAdapter(command2))
					{
						adapter.Fill(this.values);
						this.theview = new DataView(this.values);

						// Applies the initial filter to the new view before the grid is bound;
						// with an empty filter box this hides inactive employees.
						this.txtFilter_TextChanged(null, null);
						this.gridvEdit.DataSource = this.theview;
					}
				}
				catch (Exception e)
				{
					Logger.WriteToLog(e, "Error while trying to load the employee PTO holdings.");
					VisualUtils.ShowError("Professional PTO was unable to load the current employee holdings.", "Load Error");
					// Close is queued with BeginInvoke so it runs after the Load handler returns
					// rather than during it.
					this.BeginInvoke(new MethodInvoker(this.Close));
				}
			}
		}

		private void ManuallyEdit_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Moving to the first cell makes CellEnter run for the cell being left, so a pending
			// edit is added to changedCells before the count is checked.
			if (gridvEdit.Rows.Count > 0)
			{
				gridvEdit.CurrentCell = gridvEdit.Rows[0].Cells[0];
			}
			if (changedCells.Count > 0 && DialogResult.No == MessageBox.Show("You have made changes to your PTO holdings that have not yet been saved.  To save them, use the File->Save menu option.  Are you sure you wish to close and lose your changes?", "Unsaved Changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				// Answering No keeps the form open; Yes lets it close and drops the listed
				// changes.
				e.Cancel = true;
			}
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuSave_Click(object sender, System.EventArgs e)
		{
			if (gridvEdit.Rows.Count > 0)
			{
				gridvEdit.CurrentCell = gridvEdit.Rows[0].Cells[0];
			}
			// SaveEdits receives the list itself; only when it reports Saved are the list and the
			// title marker cleared.
			SaveEdits saveedits = new SaveEdits(this.changedCells);
			saveedits.ShowDialog();
			if (saveedits.Saved)
			{
				this.changedCells.Clear();
				this.Text = Text.Replace(" *", "");
			}
		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			// With no changes this just closes. If the save dialog does not save, the Closing
			// handler still asks before discarding.
			if (this.changedCells.Count > 0)
			{
				this.menuSave_Click(null, null);
			}
			this.Close();
		}

		private void menuExcel_Click(object sender, System.EventArgs e)
		{
			DataView view = (DataView)this.gridvEdit.DataSource;
			// Copies the whole underlying table, so the export holds every loaded row whatever the
			// current filter, and removing columns leaves the grid's data untouched.
			DataTable viewtable = view.Table.Copy();
			if (viewtable.Columns.Contains("DEX_ROW_ID"))
			{
				viewtable.Columns.Remove("DEX_ROW_ID");
			}
			if (viewtable.Columns.Contains("D1"))
			{
				viewtable.Columns.Remove("D1");
			}
			if (viewtable.Columns.Contains("D2"))
			{
				viewtable.Columns.Remove("D2");
			}
			if (viewtable.Columns.Contains("D3"))
			{
				viewtable.Columns.Remove("D3");
			}
			// The cursor change and DoEvents let the wait cursor show before the export starts;
			// finally restores it even if the export throws.
			this.Cursor = Cursors.WaitCursor;
			this.Refresh();
			Application.DoEvents();
			try
			{
				SqlUtils.WriteTableToExcel(viewtable, "PTO Holdings", "Employee PTO Holdings", null);
			}
			catch (Exception ex)
			{
				Logger.WriteToLog("Error while exporting manual edits out to excel.", ex);
				VisualUtils.ShowError("Professional PTO was unable to export your current employee holdings to excel.", "Export Error");
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Toggles whether inactive employees are shown, then rebuilds the filter.
			miInactive.Checked = !miInactive.Checked;
			this.SetViewFilter();
			if (gridvEdit.Rows.Count > 0)
			{
				gridvEdit.CurrentCell = gridvEdit.Rows[0].Cells[0];
			}
			txtFilter.Focus();
		}

		private void SetViewFilter()
		{
			bool firstfilter = false;
			string filterexpression = string.Empty;
			// Example: text Sm with inactive hidden gives (LASTNAME LIKE 'Sm%' OR FRSTNAME LIKE
			// 'Sm%' OR EMPLOYID LIKE 'Sm%') and INACTIVE = 0. Blank text with inactive shown gives
			// an empty filter, which shows all rows.
			if (this.txtFilter.Text.Trim() != "")
			{
				filterexpression += "(LASTNAME LIKE '" + EscapeLikeValue(txtFilter.Text) + "%' OR FRSTNAME LIKE '" + EscapeLikeValue(txtFilter.Text) + "%' OR EMPLOYID LIKE '" + EscapeLikeValue(txtFilter.Text) + "%')";
				firstfilter = true;
			}
			if (!this.miInactive.Checked)
			{
				if (firstfilter)
				{
					filterexpression += " and ";
				}
				filterexpression += "INACTIVE = 0";
				firstfilter = true;
			}
			theview.RowFilter = filterexpression;
		}

		/// <summary>
		/// Makes user text literal inside a DataView LIKE pattern. Wildcard and bracket characters
		/// are wrapped in brackets and single quotes are doubled, so 50% becomes 50[%] and O'Neil
		/// becomes O''Neil.
		/// </summary>
		private static string EscapeLikeValue(string value)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in value)
			{
				if (c == '*' || c == '%' || c == '[' || c == ']')
				{
					sb.Append('[').Append(c).Append(']');
				}
				else if (c == '\'')
				{
					sb.Append("''");
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		private void txtFilter_TextChanged(object sender, System.EventArgs e)
		{
			this.SetViewFilter();
			// Moving to the first cell after the filter changes also records any edit in the cell
			// being left; focus returns to the box so typing continues.
			if (gridvEdit.Rows.Count > 0)
			{
				gridvEdit.CurrentCell = gridvEdit.Rows[0].Cells[0];
			}
			txtFilter.Focus();
		}

		private void miComment_Click(object sender, System.EventArgs e)
		{
			// Flips the check, sets the menu text to match, and saves the new state to
			// ptosettings.
			this.miComments.Checked = !this.miComments.Checked;
			if (miComments.Checked)
			{
				this.miComments.Text = "Disable Comments";
			}
			else
			{
				this.miComments.Text = "Enable Comments";
			}
			this.EditCommentOnSetting = this.miComments.Checked;
		}

		private void gridvEdit_CellEnter(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Runs on each cell entry: it first settles the cell being left, then remembers the
			// new one.
			DataView view = (DataView)this.gridvEdit.DataSource;
			DataTable viewtable = view.Table;
			if (this.oldCell != null)
			{
				decimal actualval = 0;
				// The row is found by EMPLOYID in the full table, not the filtered view, so a row
				// that was just filtered out still compares. If no row matches, the handler
				// returns and oldCell stays as it was.
				DataRow[] actualrow = viewtable.Select("EMPLOYID = '" + oldCell.empid.Replace("'","''") + "'");
				if (actualrow.Length == 0) return;
				MathUtils.TryDecimal(actualrow[0][oldCell.colname].ToString(), out actualval);
				// Example: a cell entered at 8 and now holding 12 is recorded with value 12; a
				// cell left unchanged records nothing.
				if (oldCell.val != actualval)
				{
					if (miComments.Checked)
					{
						// Loops until a comment is settled. When CommentLocked is true and a
						// comment is already held, the dialog is skipped and that comment reused.
						// Otherwise the dialog is shown, prefilled with the last comment, and an
						// empty answer has to be confirmed with Yes or re-entered.
						while (!this.getComment.CommentLocked || currentComment==null || currentComment == string.Empty)
						{
							this.getComment.Value = this.currentComment;
							if (DialogResult.OK == this.getComment.ShowDialog())
							{
								this.currentComment = this.getComment.Value.Trim();
							}
							if (currentComment!=null && currentComment != string.Empty || DialogResult.Yes == MessageBox.Show("You have comments turned on, but you did not enter a comment.  If you continue, no comment will be stored for this edit.  To turn comments off go to the Tools menu and Click on Disable Comments.  Click Yes to continue with no comment.  Click No to re-enter your comment.", "No comment", MessageBoxButtons.YesNo))
							{
								break;	
							}
						}
						oldCell.comment = currentComment;
					}
					// The stored value becomes the new amount, so changedCells holds the values to
					// save.
					this.oldCell.val = actualval;
					this.changedCells.Add(this.oldCell);
					// The asterisk is added only with the first recorded change; saving removes
					// it.
					if (this.changedCells.Count == 1)
					{
						this.Text += " *";
					}
				}
			}
			// With every row filtered out there is no current row to read, so the current cell is
			// cleared.
			if (this.theview.Count == 0)
			{
				gridvEdit.CurrentCell = null;
				return;
			}
			// Column 0 is the EmployeeID column added first in InitGrid.
			string empid = this.gridvEdit.CurrentRow.Cells[0].Value.ToString();
			int cell = this.gridvEdit.CurrentCell.ColumnIndex;
			string colname = this.gridvEdit.Columns[cell].DataPropertyName;
			decimal val = 0;
			MathUtils.TryDecimal(this.gridvEdit.CurrentCell.Value.ToString(), out val);
			this.oldCell = null;
			// Only columns after index 2, past the ID and name columns, are tracked. Entering any
			// other cell leaves oldCell null, so nothing is compared when leaving it.
			if (cell > 2)
			{
				this.oldCell = new EmpCell(empid, colname, val);
			}
		}
	}
}
