/*
 * Applies PTO carry-over for one PTO type to many employees at once. The user adds employees and
 * employee classes through lookup dialogs, sets a seniority window in years, a cap with a carry
 * type, and a transaction date. Apply Logic queries UPR00100 for matching employee IDs, then runs
 * the ptoinstacarry stored procedure once per ID on MainForm.Connection1. It reuses one command
 * and swaps only the employee parameter. A progress bar tracks the calls, and after a failed call
 * the user can skip to the next employee or stop.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Collections;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	public class InstaCarry : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox picClasses;
		private System.Windows.Forms.PictureBox picEmps;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ListBox lbEmployees;
		private System.Windows.Forms.ListBox lbEmpClasses;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.DateTimePicker dtInsta;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtMax;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ComboBox cbStartDate;
		private System.Windows.Forms.TextBox txtMin;
		private System.Windows.Forms.Button bApplyLogic;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ComboBox cbCarryType;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ProgressBar progCarryPTO;
		private System.Windows.Forms.TextBox txtCarry;

		string typeid;

		public InstaCarry(string typeid)
		{
			InitializeComponent();
			this.typeid = typeid;
			// Runs after InitializeComponent, so this title replaces the designer's "Apply PTO
			// Carry Over".
			this.Text = "Carry-Over PTO (" + typeid + ")";
		}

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
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(InstaCarry));
			this.label1 = new System.Windows.Forms.Label();
			this.txtCarry = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.bApplyLogic = new System.Windows.Forms.Button();
			this.picClasses = new System.Windows.Forms.PictureBox();
			this.picEmps = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lbEmployees = new System.Windows.Forms.ListBox();
			this.lbEmpClasses = new System.Windows.Forms.ListBox();
			this.progCarryPTO = new System.Windows.Forms.ProgressBar();
			this.btnClose = new System.Windows.Forms.Button();
			this.dtInsta = new System.Windows.Forms.DateTimePicker();
			this.label5 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.txtMin = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.txtMax = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.cbStartDate = new System.Windows.Forms.ComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.cbCarryType = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(440, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "1.To which employees and employee classes do you wish to apply carry over logic?";
			// 
			// txtCarry
			// 
			this.txtCarry.Location = new System.Drawing.Point(128, 312);
			this.txtCarry.Name = "txtCarry";
			this.txtCarry.Size = new System.Drawing.Size(56, 20);
			this.txtCarry.TabIndex = 1;
			this.txtCarry.Text = "0";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 288);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(512, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "3. Type in your carry-over logic and press the \'Apply Locic\' button.";
			// 
			// bApplyLogic
			// 
			this.bApplyLogic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.bApplyLogic.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bApplyLogic.Location = new System.Drawing.Point(32, 376);
			this.bApplyLogic.Name = "bApplyLogic";
			this.bApplyLogic.TabIndex = 3;
			this.bApplyLogic.Text = "Apply Logic";
			this.bApplyLogic.Click += new System.EventHandler(this.bInstaCarry_Click);
			// 
			// picClasses
			// 
			this.picClasses.Image = ((System.Drawing.Image)(resources.GetObject("picClasses.Image")));
			this.picClasses.Location = new System.Drawing.Point(496, 32);
			this.picClasses.Name = "picClasses";
			this.picClasses.Size = new System.Drawing.Size(15, 15);
			this.picClasses.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picClasses.TabIndex = 24;
			this.picClasses.TabStop = false;
			this.picClasses.Click += new System.EventHandler(this.picClasses_Click);
			// 
			// picEmps
			// 
			this.picEmps.Image = ((System.Drawing.Image)(resources.GetObject("picEmps.Image")));
			this.picEmps.Location = new System.Drawing.Point(232, 32);
			this.picEmps.Name = "picEmps";
			this.picEmps.Size = new System.Drawing.Size(15, 15);
			this.picEmps.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picEmps.TabIndex = 23;
			this.picEmps.TabStop = false;
			this.picEmps.Click += new System.EventHandler(this.picEmps_Click);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(280, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(154, 23);
			this.label3.TabIndex = 20;
			this.label3.Text = "Employee Classes";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(24, 32);
			this.label4.Name = "label4";
			this.label4.TabIndex = 19;
			this.label4.Text = "Employees";
			// 
			// lbEmployees
			// 
			this.lbEmployees.Location = new System.Drawing.Point(24, 48);
			this.lbEmployees.Name = "lbEmployees";
			this.lbEmployees.Size = new System.Drawing.Size(224, 160);
			this.lbEmployees.TabIndex = 25;
			// 
			// lbEmpClasses
			// 
			this.lbEmpClasses.Location = new System.Drawing.Point(280, 48);
			this.lbEmpClasses.Name = "lbEmpClasses";
			this.lbEmpClasses.Size = new System.Drawing.Size(224, 160);
			this.lbEmpClasses.TabIndex = 26;
			// 
			// progCarryPTO
			// 
			this.progCarryPTO.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.progCarryPTO.Location = new System.Drawing.Point(120, 376);
			this.progCarryPTO.Name = "progCarryPTO";
			this.progCarryPTO.Size = new System.Drawing.Size(296, 16);
			this.progCarryPTO.TabIndex = 27;
			this.progCarryPTO.Visible = false;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(440, 376);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 28;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// dtInsta
			// 
			this.dtInsta.Location = new System.Drawing.Point(200, 338);
			this.dtInsta.Name = "dtInsta";
			this.dtInsta.TabIndex = 29;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(32, 312);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 23);
			this.label5.TabIndex = 31;
			this.label5.Text = "Cap PTO hours at";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 224);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(416, 16);
			this.label7.TabIndex = 33;
			this.label7.Text = "2. Only apply carry-over to employees that have been with the company ";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtMin
			// 
			this.txtMin.Location = new System.Drawing.Point(112, 248);
			this.txtMin.Name = "txtMin";
			this.txtMin.Size = new System.Drawing.Size(32, 20);
			this.txtMin.TabIndex = 34;
			this.txtMin.Text = "0";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(152, 248);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(48, 23);
			this.label8.TabIndex = 35;
			this.label8.Text = "and";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtMax
			// 
			this.txtMax.Location = new System.Drawing.Point(184, 248);
			this.txtMax.Name = "txtMax";
			this.txtMax.Size = new System.Drawing.Size(32, 20);
			this.txtMax.TabIndex = 36;
			this.txtMax.Text = "99";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(219, 248);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(152, 23);
			this.label9.TabIndex = 37;
			this.label9.Text = "years, using the employee\'s";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbStartDate
			// 
			this.cbStartDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStartDate.Items.AddRange(new object[] {
															 "Start Date",
															 "Adjusted Start Date"});
			this.cbStartDate.Location = new System.Drawing.Point(368, 243);
			this.cbStartDate.Name = "cbStartDate";
			this.cbStartDate.Size = new System.Drawing.Size(121, 21);
			this.cbStartDate.TabIndex = 39;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(56, 248);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(56, 23);
			this.label11.TabIndex = 40;
			this.label11.Text = "between";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbCarryType
			// 
			this.cbCarryType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCarryType.Items.AddRange(new object[] {
															 "Hours",
															 "Percent"});
			this.cbCarryType.Location = new System.Drawing.Point(192, 312);
			this.cbCarryType.Name = "cbCarryType";
			this.cbCarryType.Size = new System.Drawing.Size(121, 21);
			this.cbCarryType.TabIndex = 41;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(64, 338);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(144, 23);
			this.label6.TabIndex = 42;
			this.label6.Text = "with a transaction date of";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// InstaCarry
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(538, 408);
			this.Controls.Add(this.dtInsta);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.cbCarryType);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.cbStartDate);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.txtMax);
			this.Controls.Add(this.txtMin);
			this.Controls.Add(this.txtCarry);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.progCarryPTO);
			this.Controls.Add(this.lbEmpClasses);
			this.Controls.Add(this.lbEmployees);
			this.Controls.Add(this.picClasses);
			this.Controls.Add(this.picEmps);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.bApplyLogic);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InstaCarry";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Apply PTO Carry Over";
			this.Load += new System.EventHandler(this.InstaCarry_Load);
			this.ResumeLayout(false);

		}
		#endregion


		private void picEmps_Click(object sender, System.EventArgs e)
		{
			try
			{
				Lookup look = new Lookup(Lookup.LookupTypes.Employee);
				look.ShowDialog();

				// Entries are upper-cased and trimmed before the duplicate check, so "abc " and
				// "ABC" become one entry; IDs read back in the apply handler get the same
				// normalization.
				foreach(string s in look.SelectedItems)
				{
					if(!lbEmployees.Items.Contains(s.ToUpper().Trim()))
						lbEmployees.Items.Add(s.ToUpper().Trim());
				}
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex, "Selecting employees error");
			}
		}

		private void picClasses_Click(object sender, System.EventArgs e)
		{
			try
			{
				Lookup look = new Lookup(Lookup.LookupTypes.EmployeeClass);
				look.ShowDialog();

				foreach(string s in look.SelectedItems)
				{
					if(!lbEmpClasses.Items.Contains(s.ToUpper().Trim()))
						lbEmpClasses.Items.Add(s.ToUpper().Trim());
				}
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex, "Selecting employees error");
			}
		}

		private void bInstaCarry_Click(object sender, System.EventArgs e)
		{
			// check numeric values
			decimal cap = 0;
			if(!MathUtils.TryDecimal(txtCarry.Text, out cap))
			{
				VisualUtils.ShowInfo("Please enter a valid number of for your PTO cap.", "Enter Hours");
				return;
			}
			int i = 0;
			// Both boxes are checked only as integers and the parsed value is discarded; the raw
			// text from each box is placed into the query further down.
			if(!(MathUtils.TryInt(txtMin.Text, out i) && MathUtils.TryInt(txtMax.Text, out i)))
			{
				VisualUtils.ShowInfo("Please enter a valid number of years of experience to use when filtering employees.", "Enter Years");
				return;
			}

			this.Cursor = Cursors.WaitCursor;

			// "Start Date" maps to STRTDATE; any other choice, which here can only be "Adjusted
			// Start Date", maps to BENADJDATE.
			string col = cbStartDate.Text == "Start Date" ? "STRTDATE" : "BENADJDATE";
			
			// construct our 'IN' clauses
				StringBuilder colIn = new StringBuilder();
				foreach(string s in lbEmpClasses.Items)
				{
					colIn = colIn.Append(",'" + s.Replace("'", "''") + "'");
				}
				// Drops the leading comma, so classes A and B become 'A','B'; an empty list
				// becomes '' so that IN ('') is still valid SQL.
				if(colIn.Length > 0)
					colIn = colIn.Remove(0, 1);
				else
					colIn = new StringBuilder("''");
					
				StringBuilder empIn = new StringBuilder();
				foreach(string s in lbEmployees.Items)
				{
					empIn = empIn.Append(",'" + s.Replace("'", "''") + "'");
				}
				if(empIn.Length > 0)
					empIn = empIn.Remove(0, 1);
				else
					empIn = new StringBuilder("''");


			string sql = string.Format("SELECT DISTINCT EMPLOYID FROM UPR00100 WHERE (EMPLCLAS IN ({0}) OR EMPLOYID IN ({1}))", colIn.ToString(), empIn.ToString());

			// These two lines set the seniority window. With min 2 and max 5, the start date must
			// fall from five years before today through two years before today, inclusive.
			sql += string.Format(" AND {0} <= DATEADD(Year, {1}, '{2}')", col, "-" + txtMin.Text, DateTime.Now.Date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture));
			sql += string.Format(" AND {0} >= DATEADD(Year, {1}, '{2}')", col, "-" + txtMax.Text, DateTime.Now.Date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture));

			ArrayList al = new ArrayList();
			using(GSSqlDataReader reader = SqlUtils.GetReader(sql, MainForm.Connection1))
			{
				while(reader.Read())
				{
					string empid = reader.GetString(0).ToUpper().Trim();
					// DISTINCT already removes exact repeats; this check also merges IDs that
					// differ only in case or padding after normalization.
					if(!al.Contains(empid))
						al.Add(empid);
				}
			}

			// NOW ADD OR DELETE FROM EACH OF THESE AMOUNTS

			progCarryPTO.Visible = true;
			// Maximum equals the employee count, so each Increment(1) is one step; with no
			// employees the loop below never runs.
			progCarryPTO.Maximum = al.Count;
			progCarryPTO.Value = 0;

			// issue each employee's PTO
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = MainForm.Connection1;

			cmd.CommandText = "ptoinstacarry";
			cmd.CommandType = CommandType.StoredProcedure;
			// Placeholder value, replaced for each employee inside the loop.
			cmd.Parameters.AddWithValue("@empid", null);
			cmd.Parameters.AddWithValue("@type", typeid);
			cmd.Parameters.AddWithValue("@transdate", dtInsta.Value);
			cmd.Parameters.AddWithValue("@userid", MainForm.UserName);

			try
			{
				cmd.Parameters.AddWithValue("@cap", cap);
				cmd.Parameters.AddWithValue("@captype", cbCarryType.Text);
			}
			catch(Exception ex)
			{
				VisualUtils.ShowError("An invalid amount was entered in the text box.  Please ensure a valid number was entered.", "Invalid entry");
				Logger.WriteToLog(ex, "Could not parse decimal value ( " + txtCarry.Text + ")");
				this.Cursor = Cursors.Default;
				return;
			}

			foreach(string empid in al)
			{
				try
				{
					progCarryPTO.Increment(1);
					// Swaps in a new parameter object, while type, date, user, cap and cap type
					// stay the same on every call.
					cmd.Parameters["@empid"] = new SqlParameter("@empid", empid);
					cmd.ExecuteNonQuery();
				}
				catch(Exception ex)
				{
					Logger.WriteToLog(ex, "Error while issuing PTO to an  employee.  Empid was " + empid +  ".");

					// OK logs the error and moves on; Cancel stops the remaining employees, keeps
					// the calls already made, and skips the success message.
					DialogResult res = MessageBox.Show("An error occurred while attempting to apply carry over to employee #" + empid + ".  Press OK to continue with the next eligible employees or Cancel to stop issuing PTO.", "Carry-Over Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
					if(res == DialogResult.Cancel)
					{
						this.Cursor = Cursors.Default;
						return;
					}
				}
			}
			
			// The count covers every eligible employee, including any that failed and were skipped
			// with OK.
			VisualUtils.ShowInfo("PTO Carry-Overs have been successfully applied to " + al.Count.ToString() + " employee(s).", "Success");

			this.Cursor = Cursors.Default;
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void InstaCarry_Load(object sender, System.EventArgs e)
		{
			// Defaults are today's date, "Start Date" and "Hours".
			dtInsta.Value = System.DateTime.Now.Date;
			cbStartDate.SelectedIndex = 0;
			cbCarryType.SelectedIndex = 0;
		}
	}
}
