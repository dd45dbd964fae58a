/*
 * Lets the user mark which active employees are excluded from accruing PTO under one PTO code. On
 * load, SetUpGrid builds a column style and LoadData fills a table named "temp" with each active
 * employee whose class is linked to the code, plus an excluded flag and a hidden copy of it.
 * Clicking the first column toggles the flag in the bound table. OK runs SaveChanges, which
 * inserts or deletes ptoexcludedemps rows only where the flag differs from its loaded copy, then
 * closes. Cancel closes after a confirmation without writing anything.
 */
namespace Syvetix.ProPTO {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.Data.SqlClient;
	using Syvetix.GSUtils;

	public class ExcludedEmps : System.Windows.Forms.Form {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.DataGrid dgEmps;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		private string codeid;

		public ExcludedEmps(string codeid) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.codeid = codeid;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExcludedEmps));
			this.dgEmps = new System.Windows.Forms.DataGrid();
			this.label1 = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgEmps)).BeginInit();
			this.SuspendLayout();
			// 
			// dgEmps
			// 
			this.dgEmps.AllowNavigation = false;
			this.dgEmps.DataMember = "";
			this.dgEmps.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgEmps.Location = new System.Drawing.Point(8, 40);
			this.dgEmps.Name = "dgEmps";
			this.dgEmps.ReadOnly = true;
			this.dgEmps.Size = new System.Drawing.Size(336, 264);
			this.dgEmps.TabIndex = 0;
			this.dgEmps.Click += new System.EventHandler(this.dgEmps_Click);
			this.dgEmps.CurrentCellChanged += new System.EventHandler(this.dgEmps_CurrentCellChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(336, 32);
			this.label1.TabIndex = 1;
			this.label1.Text = "Check all of the employees that should be excluded from accruing PTO based on thi" +
				"s PTO Code.  Click OK to save your selections.";
			// 
			// btnOk
			// 
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(264, 312);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(184, 312);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ExcludedEmps
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(352, 341);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.dgEmps);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExcludedEmps";
			this.ShowInTaskbar = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Excluded Employees";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ExcludedEmps_Closing);
			this.Load += new System.EventHandler(this.ExcludedEmps_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgEmps)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void ExcludedEmps_Load(object sender, System.EventArgs e) {
			SetUpGrid();
			LoadData();
		}

		private void SetUpGrid() {
			DataGridTableStyle tStyle = new DataGridTableStyle();

			// Setup the boolean column
            DataGridBoolColumn boolCol = new DataGridBoolColumn();
			// Maps to the integer excluded column from LoadData, so TrueValue and FalseValue are 1
			// and 0 rather than booleans.
			boolCol.MappingName = "excluded";
			boolCol.HeaderText = "Excluded";
			boolCol.TrueValue = 1;
			boolCol.FalseValue = 0;
			boolCol.AllowNull = false;
			boolCol.Width = 50;
            tStyle.GridColumnStyles.Add(boolCol);

			// Employee ID Column
			DataGridTextBoxColumn textCol = new DataGridTextBoxColumn();
			textCol.MappingName = "EMPLOYID";
			textCol.HeaderText = "EmpID";
			textCol.ReadOnly = true;
			tStyle.GridColumnStyles.Add(textCol);
			
			// Last Name Column
			textCol = new DataGridTextBoxColumn();
			textCol.MappingName = "LASTNAME";
			textCol.HeaderText = "Last Name";
			textCol.ReadOnly = true;
			tStyle.GridColumnStyles.Add(textCol);

			// First Name Column
			textCol = new DataGridTextBoxColumn();
			textCol.MappingName = "FRSTNAME";
			textCol.HeaderText = "First Name";
			textCol.ReadOnly = true;
			tStyle.GridColumnStyles.Add(textCol);

			// Must equal the DataTable name set in LoadData, or the grid ignores this style and
			// shows every column, origexcluded included.
			tStyle.MappingName = "temp";
			dgEmps.TableStyles.Add(tStyle);
		}

		private void LoadData() {
			// The inner join keeps only employees whose class is linked to the code. The left join
			// yields excluded 1 when an exclusion row exists and 0 otherwise. origexcluded starts
			// equal to excluded and is never shown, so SaveChanges can tell which rows the user
			// changed.
			string query = 
				"SELECT e.EMPLOYID, e.LASTNAME, e.FRSTNAME, CASE WHEN x.codeid IS NULL THEN 0 ELSE 1 END AS excluded, " + 
					"CASE WHEN x.codeid IS NULL THEN 0 ELSE 1 END AS origexcluded " +
				"FROM UPR00100 e " +
					"JOIN ptoempclasscodes c ON c.empclassid=e.EMPLCLAS " +
					"LEFT OUTER JOIN ptoexcludedemps x ON x.empid=e.EMPLOYID AND c.codeid=x.codeid " +
				"WHERE e.INACTIVE = 0 and c.codeid=@codeid " +
				"ORDER BY e.EMPLOYID";

			DataTable empTable = new DataTable("temp");

			using (SqlCommand cmd = new SqlCommand()) {
				cmd.Connection = MainForm.Connection1;
				cmd.CommandText = query;
                cmd.Parameters.AddWithValue("@codeid", this.codeid);
            
				SqlDataAdapter dataAdapter = new SqlDataAdapter(cmd);
				dataAdapter.Fill(empTable);
			}

			if (empTable.Rows.Count == 0) {
				MessageBox.Show("There are no employees to exclude.  You must first associate employee classes and" +
                    " then you may exclude the employees in those classes.", "No Employees", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Close();
			}

			dgEmps.DataSource = empTable;
		}

		private void dgEmps_Click(object sender, System.EventArgs e) {
			int asYouWantCol = 0;
			Point pt = dgEmps.PointToClient(Control.MousePosition);
			DataGrid.HitTestInfo hit = dgEmps.HitTest(pt);

			// The row check ignores clicks past the last bound row, and only cells in column 0
			// toggle.
			if (hit.Row < (BindingContext[dgEmps.DataSource, dgEmps.DataMember].Count)
				&& hit.Type == DataGrid.HitTestType.Cell
				&& hit.Column == asYouWantCol) {
				// Writes the flipped value straight into the bound table: a cell holding 1 becomes
				// 0, and one holding 0 becomes 1.
				dgEmps[hit.Row, asYouWantCol] = Convert.ToInt32(dgEmps[hit.Row, asYouWantCol]) == 1 ? 0 : 1;
			}
		}

		private void dgEmps_CurrentCellChanged(object sender, System.EventArgs e) {

		}

		private void ExcludedEmps_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			this.ToString();
		}

		private void btnCancel_Click(object sender, System.EventArgs e) {
			DialogResult dResult = MessageBox.Show("Are you sure you want to close without saving?", "Confirm Cancel", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dResult == DialogResult.Yes) Close();
		}

		private void btnOk_Click(object sender, System.EventArgs e) {
			SaveChanges();
			Close();
		}

		private void SaveChanges() {

			using (SqlCommand cmd = new SqlCommand()) {
				cmd.Connection = MainForm.Connection1;

				DataTable empTable = (DataTable)dgEmps.DataSource;
				foreach (DataRow row in empTable.Rows) {
					// Both cells are compared as strings. A row toggled twice matches its copy
					// again and is skipped.
					if (row["excluded"].ToString() != row["origexcluded"].ToString()) {
						// One command is reused for every changed row, so its parameters are
						// cleared before new ones are added.
						cmd.Parameters.Clear();

						if ((int)row["excluded"] == 1) {
							cmd.CommandText = "INSERT INTO ptoexcludedemps VALUES(@codeid, @empid)";
						} else {
							cmd.CommandText = "DELETE FROM ptoexcludedemps WHERE codeid=@codeid AND empid=@empid";
						}

                        cmd.Parameters.AddWithValue("@codeid", this.codeid);
                        cmd.Parameters.AddWithValue("@empid", row["EMPLOYID"].ToString().Trim());

						try {
							cmd.ExecuteNonQuery();
						} catch (Exception ex) {
							VisualUtils.ShowError("Error saving changes to the database.", "Error");
							Logger.WriteToLog(ex, "Could not save changed to the database.");
							// The first failure stops the loop. Statements already run stay in the
							// database, later changed rows are not written, and btnOk_Click still
							// closes the form.
							break;
						}
					}
				}
			}			
		}
	}
}
