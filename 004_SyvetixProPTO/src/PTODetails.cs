/*
 * Shows active employees with their PTO totals per type and lets a user inspect one employee's
 * history and set a new amount. On load, LoadEmps builds one column per PTO type id found in three
 * tables, fills the grid from PTOTEMP joined to UPR00100, and selects a row. ShowDetails then
 * loads that employee's history through a stored procedure into empTransactions. The type dropdown
 * filters listdv over that table, and FillRichText writes the filtered lines to the text box. The
 * rowNumber field links grid selection, reloads and updates, and the View Report menu exports
 * calculation details.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Syvetix.ProPTO.Reports;
using Syvetix.GSUtils;


namespace Syvetix.ProPTO
{
	public class PTODetails : System.Windows.Forms.Form
	{
		
		#region Private members
		private System.Windows.Forms.DataGrid empGrid;
		/// <summary>
		/// Rows from the LoadEmps query; a new table is built on every reload and bound as the
		/// grid's data source.
		/// </summary>
		private DataTable empTotals;
		/// <summary>
		/// Index of the selected grid row, or -1 when there is none. ShowDetails and btnAdd_Click
		/// read the employee id from column 0 of this row, and the value is kept across reloads.
		/// </summary>
		private int rowNumber = -1;
		/// <summary>
		/// History rows for the selected employee, filled by ShowDetails; listdv is a view over
		/// this table.
		/// </summary>
		private DataTable empTransactions;
		private System.Windows.Forms.Panel panBot;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cbTransType;
		private System.Windows.Forms.TextBox txtAmount;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.ComboBox cbType;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.CheckBox ckIncludeInternal;
		private System.Windows.Forms.RichTextBox rtbTransactionDetails;
		private System.Windows.Forms.Button bDone;
		/// <summary>
		/// Filtered view over empTransactions. It is null when no rows are loaded, and the dropdown
		/// and checkbox handlers test for that before redrawing the text.
		/// </summary>
		private DataView listdv;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuExcel;
		private System.Windows.Forms.MenuItem menuCrystal;
		private System.Windows.Forms.RadioButton rbViewAll;
		private System.Windows.Forms.RadioButton rbViewChanged;
		private System.Windows.Forms.CheckBox ckMore;
		private System.ComponentModel.Container components = null;
		#endregion
		public PTODetails()
		{
			
			InitializeComponent();

		}

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PTODetails));
			this.empGrid = new System.Windows.Forms.DataGrid();
			this.panBot = new System.Windows.Forms.Panel();
			this.ckIncludeInternal = new System.Windows.Forms.CheckBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cbTransType = new System.Windows.Forms.ComboBox();
			this.txtAmount = new System.Windows.Forms.TextBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.cbType = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.rtbTransactionDetails = new System.Windows.Forms.RichTextBox();
			this.bDone = new System.Windows.Forms.Button();
			this.btnPrint = new System.Windows.Forms.Button();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuExcel = new System.Windows.Forms.MenuItem();
			this.menuCrystal = new System.Windows.Forms.MenuItem();
			this.rbViewAll = new System.Windows.Forms.RadioButton();
			this.rbViewChanged = new System.Windows.Forms.RadioButton();
			this.ckMore = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.empGrid)).BeginInit();
			this.panBot.SuspendLayout();
			this.SuspendLayout();
			// 
			// empGrid
			// 
			this.empGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.empGrid.DataMember = "";
			this.empGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.empGrid.Location = new System.Drawing.Point(8, 40);
			this.empGrid.Name = "empGrid";
			this.empGrid.ReadOnly = true;
			this.empGrid.Size = new System.Drawing.Size(616, 240);
			this.empGrid.TabIndex = 0;
			this.empGrid.CurrentCellChanged += new System.EventHandler(this.empGrid_CurrentCellChanged);
			this.empGrid.Click += new System.EventHandler(this.empGrid_Click);
			// 
			// panBot
			// 
			this.panBot.Controls.Add(this.ckIncludeInternal);
			this.panBot.Controls.Add(this.splitter1);
			this.panBot.Controls.Add(this.label6);
			this.panBot.Controls.Add(this.label5);
			this.panBot.Controls.Add(this.label4);
			this.panBot.Controls.Add(this.cbTransType);
			this.panBot.Controls.Add(this.txtAmount);
			this.panBot.Controls.Add(this.btnAdd);
			this.panBot.Controls.Add(this.cbType);
			this.panBot.Controls.Add(this.label3);
			this.panBot.Controls.Add(this.label2);
			this.panBot.Controls.Add(this.rtbTransactionDetails);
			this.panBot.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panBot.Location = new System.Drawing.Point(0, 285);
			this.panBot.Name = "panBot";
			this.panBot.Size = new System.Drawing.Size(632, 184);
			this.panBot.TabIndex = 12;
			// 
			// ckIncludeInternal
			// 
			this.ckIncludeInternal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.ckIncludeInternal.Location = new System.Drawing.Point(248, 16);
			this.ckIncludeInternal.Name = "ckIncludeInternal";
			this.ckIncludeInternal.Size = new System.Drawing.Size(168, 24);
			this.ckIncludeInternal.TabIndex = 24;
			this.ckIncludeInternal.Text = "Include Internal Calculations";
			this.ckIncludeInternal.CheckedChanged += new System.EventHandler(this.ckIncludeInternal_CheckedChanged);
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.Color.Navy;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Enabled = false;
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(632, 3);
			this.splitter1.TabIndex = 22;
			this.splitter1.TabStop = false;
			// 
			// label6
			// 
			this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label6.Location = new System.Drawing.Point(456, 128);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(152, 16);
			this.label6.TabIndex = 21;
			this.label6.Text = "3. Click \'Update Amount\':";
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label5.Location = new System.Drawing.Point(456, 88);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(152, 16);
			this.label5.TabIndex = 20;
			this.label5.Text = "2. Enter a new amount:";
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label4.Location = new System.Drawing.Point(456, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(152, 16);
			this.label4.TabIndex = 19;
			this.label4.Text = "1. Select the type to update:";
			// 
			// cbTransType
			// 
			this.cbTransType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbTransType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTransType.Location = new System.Drawing.Point(136, 16);
			this.cbTransType.Name = "cbTransType";
			this.cbTransType.Size = new System.Drawing.Size(104, 21);
			this.cbTransType.TabIndex = 18;
			this.cbTransType.SelectedIndexChanged += new System.EventHandler(this.cbTransType_SelectedIndexChanged);
			// 
			// txtAmount
			// 
			this.txtAmount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.txtAmount.Location = new System.Drawing.Point(456, 104);
			this.txtAmount.Name = "txtAmount";
			this.txtAmount.Size = new System.Drawing.Size(144, 20);
			this.txtAmount.TabIndex = 17;
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Location = new System.Drawing.Point(456, 144);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(104, 23);
			this.btnAdd.TabIndex = 16;
			this.btnAdd.Text = "Update Amount";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// cbType
			// 
			this.cbType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Location = new System.Drawing.Point(456, 64);
			this.cbType.Name = "cbType";
			this.cbType.Size = new System.Drawing.Size(144, 21);
			this.cbType.TabIndex = 15;
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.label3.Location = new System.Drawing.Point(456, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(160, 16);
			this.label3.TabIndex = 14;
			this.label3.Text = "If you wish to edit an amount:";
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.Location = new System.Drawing.Point(16, 17);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 16);
			this.label2.TabIndex = 13;
			this.label2.Text = "Transactions for Type:";
			// 
			// rtbTransactionDetails
			// 
			this.rtbTransactionDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rtbTransactionDetails.Location = new System.Drawing.Point(16, 40);
			this.rtbTransactionDetails.Name = "rtbTransactionDetails";
			this.rtbTransactionDetails.ReadOnly = true;
			this.rtbTransactionDetails.Size = new System.Drawing.Size(408, 136);
			this.rtbTransactionDetails.TabIndex = 23;
			this.rtbTransactionDetails.Text = "richTextBox1";
			// 
			// bDone
			// 
			this.bDone.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bDone.Location = new System.Drawing.Point(544, 8);
			this.bDone.Name = "bDone";
			this.bDone.Size = new System.Drawing.Size(75, 23);
			this.bDone.TabIndex = 13;
			this.bDone.Text = "Done";
			this.bDone.Click += new System.EventHandler(this.bDone_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPrint.Location = new System.Drawing.Point(464, 8);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(75, 23);
			this.btnPrint.TabIndex = 14;
			this.btnPrint.Text = "View Report";
			this.btnPrint.Click += new System.EventHandler(this.button1_Click);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuExcel,
																						 this.menuCrystal});
			// 
			// menuExcel
			// 
			this.menuExcel.Index = 0;
			this.menuExcel.Text = "&Excel Report";
			this.menuExcel.Click += new System.EventHandler(this.menuExcel_Click);
			// 
			// menuCrystal
			// 
			this.menuCrystal.Index = 1;
			this.menuCrystal.Text = "&Crystal Report";
			this.menuCrystal.Click += new System.EventHandler(this.menuCrystal_Click);
			// 
			// rbViewAll
			// 
			this.rbViewAll.Checked = true;
			this.rbViewAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbViewAll.Location = new System.Drawing.Point(16, 8);
			this.rbViewAll.Name = "rbViewAll";
			this.rbViewAll.Size = new System.Drawing.Size(128, 24);
			this.rbViewAll.TabIndex = 15;
			this.rbViewAll.TabStop = true;
			this.rbViewAll.Text = "View All Employees";
			this.rbViewAll.CheckedChanged += new System.EventHandler(this.rbViewChanged_CheckedChanged);
			// 
			// rbViewChanged
			// 
			this.rbViewChanged.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbViewChanged.Location = new System.Drawing.Point(128, 8);
			this.rbViewChanged.Name = "rbViewChanged";
			this.rbViewChanged.Size = new System.Drawing.Size(224, 24);
			this.rbViewChanged.TabIndex = 16;
			this.rbViewChanged.Text = "View Employees with Changed Balances";
			this.rbViewChanged.CheckedChanged += new System.EventHandler(this.rbViewChanged_CheckedChanged);
			// 
			// ckMore
			// 
			this.ckMore.AutoSize = true;
			this.ckMore.Location = new System.Drawing.Point(355, 12);
			this.ckMore.Name = "ckMore";
			this.ckMore.Size = new System.Drawing.Size(99, 17);
			this.ckMore.TabIndex = 17;
			this.ckMore.Text = "More Columns?";
			this.ckMore.UseVisualStyleBackColor = true;
			this.ckMore.CheckedChanged += new System.EventHandler(this.ckMore_CheckedChanged);
			// 
			// PTODetails
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(632, 469);
			this.Controls.Add(this.ckMore);
			this.Controls.Add(this.rbViewChanged);
			this.Controls.Add(this.rbViewAll);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.bDone);
			this.Controls.Add(this.panBot);
			this.Controls.Add(this.empGrid);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PTODetails";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Detailed PTO Holdings";
			this.Load += new System.EventHandler(this.PTODetails_Load);
			((System.ComponentModel.ISupportInitialize)(this.empGrid)).EndInit();
			this.panBot.ResumeLayout(false);
			this.panBot.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Database Update Methods
		/// <summary>
		/// LoadEmps runs first, so the grid and details are filled before cbType. cbType lists only
		/// types with a non-empty description, ordered by typeid, and its SelectedValue is the
		/// typeid that btnAdd_Click turns into a parameter name.
		/// </summary>
		private void PTODetails_Load(object sender, System.EventArgs e)
		{
			LoadEmps();

			//Load the dropdown
			DataTable dt = new DataTable();
			SqlDataAdapter da = new SqlDataAdapter("SELECT typeid, displayname FROM ptotypes WHERE len(description) > 0 ORDER BY typeid", MainForm.Connection1);
			da.Fill(dt);
			cbType.DisplayMember = "displayname";
			cbType.ValueMember = "typeid";
			cbType.DataSource = dt;

            //Add the custom report menu item when the setting is on
            bool showSenior;
            // The extra item is added only when the setting parses as a boolean and is true; any
            // other text leaves the menu with its two designer items. Index 2 places it after
            // them.
            if (bool.TryParse(Utils.GetPTOSetting("SeniorsCustReport", MainForm.Connection2), out showSenior) && showSenior)
            {
                System.Windows.Forms.MenuItem customerMenu = new System.Windows.Forms.MenuItem("Seniors Custom Change Report", new
                    EventHandler(SeniorsReport_Click));
                customerMenu.Index = 2;
                this.contextMenu1.MenuItems.Add(customerMenu);
            }
        }

		private void LoadEmps()
		{
			// The UNION returns each type id once across the three tables. Each id is passed
			// through GetDBCasedType and joined into the SELECT list, so the grid has one column
			// per type.
			string PTOTypesQuery = "SELECT DISTINCT typeid FROM ptocodes UNION SELECT DISTINCT ptotypeid FROM ptousagecodes UNION SELECT DISTINCT ptotypeid FROM ptotransactionhistory";
			ArrayList cols = new ArrayList();
			using (SqlCommand types = new SqlCommand())
			{
				types.CommandText = PTOTypesQuery;
				types.Connection = MainForm.Connection1;
				using (GSSqlDataReader dr = (GSSqlDataReader)types.ExecuteReader())
				{
					while (dr.Read())
						cols.Add(Utils.GetDBCasedType(dr.GetString(0)));
				} 
			}
			string PTOTypes = string.Join(", ", (string[])cols.ToArray(typeof(string)));
			// Get the right classification string for the client
			string clsFieldString = string.Empty;
			// Extra columns depend on the company id: some ids add Class, some add HireDate, and
			// 984 is in both lists, so it yields "u.EMPLCLAS as Class, u.STRTDATE as HireDate, ".
			if (MainForm.settings.PRI.companyid == 14719 || MainForm.settings.PRI.companyid == 599 || MainForm.settings.PRI.companyid == 984)
				clsFieldString = "u.EMPLCLAS as Class, ";
			if (MainForm.settings.PRI.companyid == 848 || MainForm.settings.PRI.companyid == 984)
				clsFieldString += "u.STRTDATE as HireDate, ";

            // When More Columns is checked, this string replaces the company-based one instead of
            // adding to it, so these four columns take the place of Class or HireDate.
            if (this.ckMore.Checked) {
			clsFieldString = "u.EMPLCLAS as Class, u.JOBTITLE as [Job Title], u.STRTDATE as HireDate, u.LASTDAYWORKED_I as [Last Day],";
			}
			
			PTOTypesQuery = "SELECT t.EMPLOYID as EMPID,  LASTNAME AS LastName, FRSTNAME AS FirstName, "
			+ clsFieldString + PTOTypes + " FROM PTOTEMP t JOIN UPR00100 u ON u.EMPLOYID=t.EMPLOYID "
			+ " WHERE u.INACTIVE = 0";
			// The changed-balances view keeps only employees with at least one temporary history
			// row of the five listed transaction types.
			if (this.rbViewChanged.Checked)
				PTOTypesQuery += " AND (SELECT COUNT(*) FROM ptotemptransactionhistory WHERE empid = u.EMPLOYID AND transtype in ('PTOAccrual', 'PTOReduction',  'PTOEdit', 'MaxAdjustment', 'CarryOverAdj')) > 0";
			
            PTOTypesQuery += " ORDER BY t.EMPLOYID";
			

			empTotals = new DataTable();

            SqlDataAdapter da = new SqlDataAdapter(PTOTypesQuery, MainForm.Connection1);
            da.Fill(empTotals);

            empGrid.DataSource = empTotals;

            // rowNumber survives reloads, so the same row index stays selected after an update or
            // a view change while it is still within the rows loaded.
            if (rowNumber == -1 || rowNumber >= empTotals.Rows.Count)
                rowNumber = 0;

            // With no rows, the selection and detail state are cleared and ShowDetails is skipped,
            // because it reads the employee id from the grid at rowNumber.
            if (empTotals.Rows.Count == 0)
            {
                rowNumber = -1;
                listdv = null;
                this.cbTransType.DataSource = null;
                this.rtbTransactionDetails.Text = "";
                return;
            }

            empGrid.Select(rowNumber);
            ShowDetails();
		}
		#endregion

		


		#region End Employee selection Methods

		/// <summary>
		/// A click on a real row stores its index. A negative row number keeps the stored index,
		/// and the handler returns only if no row was ever stored. In both remaining cases the
		/// stored row is reselected and its details are reloaded.
		/// </summary>
		private void empGrid_Click(object sender, System.EventArgs e)
		{
			DataGridCell thisCell = empGrid.CurrentCell;
			if( thisCell.RowNumber >= 0)
			{
				rowNumber = empGrid.CurrentCell.RowNumber;
			}
			else
			{
				//there is a bug in the .NET Datagrid that causes it to fire an event with a row number of -1
				//when rows are deleted.. so, if that happens, just put the thing back.
				if(rowNumber == -1)
					return;
			}
			empGrid.Select( rowNumber );
			ShowDetails();
		}

		/// <summary>
		/// Follows the same rule as empGrid_Click, but runs whenever the grid's current cell moves.
		/// </summary>
		private void empGrid_CurrentCellChanged(object sender, System.EventArgs e)
		{
			DataGridCell thisCell = empGrid.CurrentCell;
			if( thisCell.RowNumber >= 0)
			{
				rowNumber = empGrid.CurrentCell.RowNumber;
			}
			else
			{
				//there is a bug in the .NET Datagrid that causes it to fire an event with a row number of -1
				//when rows are deleted.. so, if that happens, just put the thing back.
				if(rowNumber == -1)
					return;
			}
			empGrid.Select( rowNumber );
			ShowDetails();		
		}

		#endregion

		#region ShowDetaills

		private void ShowDetails(){
			if(rowNumber == -1)
			{
				this.rtbTransactionDetails.Text = "";
			}
			// Column 0 is EMPID in the LoadEmps query, so this value is the selected employee's
			// id, sent as @empid.
			string thisempid = empGrid[rowNumber,0].ToString();
            string empQueryString = "ptoreviewhistorydetail";
            

			SqlDataAdapter da;
			using(SqlCommand cmd = new SqlCommand()){
				cmd.Connection = MainForm.Connection1;
				cmd.CommandText = empQueryString;
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@empid", thisempid);
				da = new SqlDataAdapter(cmd);
				empTransactions = new DataTable();
				
				// If the fill fails, the error is shown and logged, and the dropdown and text keep
				// their previous contents.
				try
				{
					da.Fill(empTransactions);
				}
				catch(Exception e)
				{
					VisualUtils.ShowError("Error retrieving data from the database.","Error");
					Logger.WriteToLog(e, "Could not get temporary employee transactions.");
					return;
				}
			}

			if(empTransactions.Rows.Count == 0)
			{
				listdv = null;
				this.cbTransType.DataSource = null;
				this.rtbTransactionDetails.Text = "";
				return;
			}

			//Fill the types
			ArrayList ArrayListTransType = new ArrayList();
			// Builds one dropdown entry per type id, upper-cased and trimmed. Contains uses
			// EmpListItem's equality to skip repeats, and entries stay in the order they first
			// appear in the results.
			foreach(DataRow row in empTransactions.Rows)
			{
				EmpListItem t = new EmpListItem(row["ptotypeid"].ToString().ToUpper().Trim());
				if(!ArrayListTransType.Contains(t))
				{
					ArrayListTransType.Add( t );
				}
			}
			
			this.cbTransType.ValueMember = "ID";
			this.cbTransType.DisplayMember = "ID";
			// listdv is rebuilt only after the dropdown is bound. Any change event raised by this
			// binding works on the previous view, or does nothing if it is null; FilterTypes below
			// then applies the new view.
			this.cbTransType.DataSource = ArrayListTransType;
			this.cbTransType.SelectedIndex = 0;

			listdv = new DataView(empTransactions);

            
            

			FilterTypes();
			

			txtAmount.Text = "";
				

		}
		#endregion

		/// <summary>
		/// Rebuilds the text from the rows currently passing listdv's filter, writing one details
		/// line per row.
		/// </summary>
		private void FillRichText()
		{
			rtbTransactionDetails.Text = "";
			
			// Neither font is disposed: Mono hands back the instance the controls share and keeps
			// the fonts given to the text.
			Font normalFont = rtbTransactionDetails.SelectionFont;
			{
				Font boldFont = new Font(normalFont.FontFamily, normalFont.Size, FontStyle.Bold);
				{
					foreach(DataRowView drv in listdv)
					{
						string details = drv["details"].ToString();
						string upperTrans = drv["transtype"].ToString().ToUpper();
						// The five balance-changing transaction types are always written, and they
						// are bold only when internal calculations are shown, so they stand out
						// from the rest. All other types are written, in the normal font, only
						// when that box is checked.
						if(upperTrans == "PTOACCRUAL" || upperTrans == "PTOREDUCTION" || upperTrans == "CARRYOVERADJ" || upperTrans == "MAXADJUSTMENT" || upperTrans == "PTOEDIT")
						{
							rtbTransactionDetails.SelectionFont = (ckIncludeInternal.Checked) ? boldFont : normalFont;
						}
						else
						{
							if(!ckIncludeInternal.Checked)
								continue;
							else
								rtbTransactionDetails.SelectionFont = normalFont;
						}
						rtbTransactionDetails.AppendText(details + "\r\n");
					}
				}
			}
			if(rtbTransactionDetails.Text.Length >= 2)
				rtbTransactionDetails.Text.Remove(rtbTransactionDetails.Text.Length - 2, 2);
		}

		private void FilterTypes()
		{
			if(cbTransType.SelectedValue != null)
			{
				string thisEmp = cbTransType.SelectedValue.ToString();
				// The filter keeps only rows whose ptotypeid equals the chosen dropdown entry, so
				// the text shows that type's history alone.
				listdv.RowFilter = "ptotypeid='" + thisEmp + "'";
				FillRichText();
			}
		}

		private void cbTransType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// listdv is null until ShowDetails has found rows, so changing the dropdown while no
			// details are loaded does nothing.
			if( listdv != null)
			{
				FilterTypes();
			}
		}

		

		

		

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
		
			if(rowNumber == -1 || cbType.SelectedIndex == -1 || txtAmount.Text == "")
			{
				VisualUtils.ShowError("Please select and employee and type and enter an amount in the box provided.", "More information needed");
				return;
			}
			else
			{
				string empid = empGrid[rowNumber,0].ToString().Trim();
				decimal amount = -1;
				try
				{
					// Parsing uses the current culture. Any text that fails to parse stops the
					// method with a message before the database is touched.
					amount = Decimal.Parse(txtAmount.Text);
				}
				catch(Exception) {
					VisualUtils.ShowError("Please enter a numeric amount in the amount box. (ex. 12.34).", "Invalid entry");
					return;
				}
				
						
				try
				{
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.Connection = MainForm.Connection1;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "ptoupdatetemppto";
                        // The parameter name comes from cbType's typeid: typeid X becomes @X. The
                        // stored procedure therefore needs a parameter for each type it can
                        // update.
                        cmd.Parameters.AddWithValue("@" + cbType.SelectedValue, amount);
                        cmd.Parameters.AddWithValue("@empid", empid);
                        cmd.ExecuteNonQuery();
                    }
				}
				catch(Exception dbex)
				{
					// A database failure is shown and logged, but the grid and details are still
					// reloaded below.
					VisualUtils.ShowError("Unable to edit the employees PTO.  Please make sure all information is correct and try again.", "Error");
					Logger.WriteToLog(dbex, "Could not execure ptoupdatetemppto on uber-control screen.");
				}

				//Clear the text..
				LoadEmps();
				ShowDetails();
				txtAmount.Text = "";
			}
		}

		/// <summary>
		/// Redraws the text with or without internal rows, keeping the current type filter.
		/// </summary>
		private void ckIncludeInternal_CheckedChanged(object sender, System.EventArgs e)
		{
			if (listdv != null)
				FillRichText();
		}

		private void bDone_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Reads the period from ptocapture first, for the report subtitle. If that query fails,
		/// the error is logged, start and end stay at DateTime.MinValue and MaxValue, and the
		/// report still runs.
		/// </summary>
		private void menuExcel_Click(object sender, EventArgs e)
		{
            using (SqlCommand cmd = new SqlCommand())
            {
                DateTime start = DateTime.MinValue, end = DateTime.MaxValue;
                cmd.Connection = MainForm.Connection1;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "Select min(transstartdate) as strt, max(transenddate) as enddate from ptocapture";
                try
                {
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            start = dr.GetDateTime(0);
                            end = dr.GetDateTime(1);
                        }
                    }
                }
                catch (Exception stex)
                {
                    Logger.WriteToLog(stex, "Error producing Calculation Details Report with Excel, unable to determine period dates from ptocapture data.");
                }
                cmd.CommandType = CommandType.StoredProcedure;
                // View All uses the full procedure and the changed view uses the other one.
                // @additionalcols follows More Columns, and the timeout is 600 seconds.
                cmd.CommandText = (rbViewAll.Checked) ? "ptoviewcalcdetailsfull" : "ptoviewcalcdetails";
                cmd.CommandTimeout = 600;
                // The same command is reused after the period query, so its parameters are cleared
                // before the report's parameter is added.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@additionalcols", ckMore.Checked);
                try
                {
                    SqlUtils.ExecuteToExcel(cmd, "ptocalcdetails", "PTO Calculation Details(" + MainForm.Connection1.Database + ")", "Period: " + start.ToShortDateString() + "-" + end.ToShortDateString());
                }
                catch (Exception excelEx)
                {
                    VisualUtils.ShowError("An error occurred while creating your excel report.  Please make sure that you have Microsoft Office installed on your workstation and that you do not currently have a PTO report open in Excel and try again.  If this error persists, please contact Syvetix Support.", "Error producing report");
                    Logger.WriteToLog(excelEx, "Error producing Calculation Details Report with Excel");
                }
            }
		}

        /// <summary>
        /// Added by PTODetails_Load only when the setting is on. It runs a fixed procedure with no
        /// parameters and subtitles the report with today's date.
        /// </summary>
        private void SeniorsReport_Click(object sender, System.EventArgs e)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = MainForm.Connection1;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ptoreportseniorshccalcdetails";
                try
                {
                    SqlUtils.ExecuteToExcel(cmd, "ptocustomcalcdetails", "PTO Calculation Details", "Report created: " + DateTime.Now.Date.ToShortDateString());
                }
                catch (Exception seniorsEx)
                {
                    VisualUtils.ShowError("An error occurred while creating your excel report.  Please make sure that you have Microsoft Office installed on your workstation and that you do not currently have a PTO report open in Excel and try again.  If this error persists, please contact Syvetix Support.", "Error producing report");
                    Logger.WriteToLog(seniorsEx, "Error producing an excel report");
                }
            }
        }

		/// <summary>
		/// Fills a table from ptoviewcalcdetails whatever the view radio buttons say, binds it to a
		/// PTOCalcDetails report and shows that report in a ReportViewer. A failed fill is only
		/// logged, and the viewer opens with an empty table.
		/// </summary>
		private void menuCrystal_Click(object sender, EventArgs e)
		{
			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = MainForm.Connection1;
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "ptoviewcalcdetails";
				cmd.CommandTimeout = 600;
				cmd.Parameters.AddWithValue("@additionalcols", ckMore.Checked);
				SqlDataAdapter da = new SqlDataAdapter(cmd);
				DataTable dt = new DataTable();
				try
				{
					da.Fill(dt);
				}
				catch (Exception sqlex)
				{
					Logger.WriteToLog(sqlex, "Error collecting SQL data for Calculation Details Report with Crystal");
				}
				da.Dispose();
				PTOCalcDetails cd = new PTOCalcDetails();
				ReportViewer rv = new ReportViewer();
				rv.Report.ReportSource = cd;
				cd.SetDataSource(dt);
				try
				{
					rv.Show();
				}
				catch (Exception crystalex)
				{
					VisualUtils.ShowError("An error occurred while creating your Crystal report.  If this error persists, please contact Syvetix Support.", "Error producing report");
					Logger.WriteToLog(crystalex, "Error producing Calculation Details Report with Crystal");
				}
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Opens the report menu at the mouse position, converted into bDone's client
			// coordinates.
			contextMenu1.Show(bDone, bDone.PointToClient(Control.MousePosition));
			
		}

		/// <summary>
		/// Both view radio buttons share this handler, so switching views reloads the grid;
		/// rowNumber is kept if it is still within the new rows.
		/// </summary>
		private void rbViewChanged_CheckedChanged(object sender, EventArgs e)
		{
			LoadEmps();
		}

		private void ckMore_CheckedChanged(object sender, EventArgs e)
		{
			// The query's column list changes, so the grid is rebuilt from a new query.
			LoadEmps();
		}
	}
}
