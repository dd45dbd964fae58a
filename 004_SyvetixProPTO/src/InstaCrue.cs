/*
 * Dialog that issues a one-off grant of PTO hours to a chosen set of employees. The user picks
 * employees and employee classes through Lookup dialogs, sets a years-of-service window, a
 * start-date field, an optional employment type and whether inactive employees count. Pressing
 * Issue builds one SELECT over UPR00100 to collect distinct employee ids, then calls the
 * ptoaddinstaccrue stored procedure once per id on MainForm.Connection1. The Load handler fills
 * the start-date and employment-type lists that the query reads, so it has to run before Issue is
 * pressed.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace Syvetix.ProPTO
{
	public class InstaCrue : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtIssue;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button bIssue;
		private System.Windows.Forms.PictureBox picClasses;
		private System.Windows.Forms.PictureBox picEmps;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ListBox lbEmployees;
		private System.Windows.Forms.ListBox lbEmpClasses;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.DateTimePicker dtInsta;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ProgressBar progIssuePTO;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtMax;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.ComboBox cbStartDate;
		private System.Windows.Forms.TextBox txtMin;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox cbEmpType;
        private System.Windows.Forms.Label label12;
        private CheckBox chkIncludeInactiveEmployees;

        private string typeid;

        public InstaCrue(string typeid)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.typeid = typeid;
			// Set after InitializeComponent, because that method assigns the plain "Issue PTO"
			// title and would otherwise overwrite this one.
			this.Text = "Issue PTO (" + typeid + ")";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstaCrue));
			this.label1 = new System.Windows.Forms.Label();
			this.txtIssue = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.bIssue = new System.Windows.Forms.Button();
			this.picClasses = new System.Windows.Forms.PictureBox();
			this.picEmps = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lbEmployees = new System.Windows.Forms.ListBox();
			this.lbEmpClasses = new System.Windows.Forms.ListBox();
			this.progIssuePTO = new System.Windows.Forms.ProgressBar();
			this.btnClose = new System.Windows.Forms.Button();
			this.dtInsta = new System.Windows.Forms.DateTimePicker();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.txtMin = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.txtMax = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.cbStartDate = new System.Windows.Forms.ComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.cbEmpType = new System.Windows.Forms.ComboBox();
			this.label12 = new System.Windows.Forms.Label();
			this.chkIncludeInactiveEmployees = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.picClasses)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picEmps)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(440, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "1. Choose which employees or employee classes should be issued PTO";
			// 
			// txtIssue
			// 
			this.txtIssue.Location = new System.Drawing.Point(72, 352);
			this.txtIssue.Name = "txtIssue";
			this.txtIssue.Size = new System.Drawing.Size(56, 20);
			this.txtIssue.TabIndex = 1;
			this.txtIssue.Text = "0";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 328);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(512, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "4. Type in the number of hours and the date to use and press the \'Issue PTO\' butt" +
				"on.";
			// 
			// bIssue
			// 
			this.bIssue.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bIssue.Location = new System.Drawing.Point(32, 425);
			this.bIssue.Name = "bIssue";
			this.bIssue.Size = new System.Drawing.Size(75, 23);
			this.bIssue.TabIndex = 3;
			this.bIssue.Text = "Issue PTO";
			this.bIssue.Click += new System.EventHandler(this.bIssue_Click);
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
			this.label4.Size = new System.Drawing.Size(100, 23);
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
			// progIssuePTO
			// 
			this.progIssuePTO.Location = new System.Drawing.Point(120, 433);
			this.progIssuePTO.Name = "progIssuePTO";
			this.progIssuePTO.Size = new System.Drawing.Size(296, 16);
			this.progIssuePTO.TabIndex = 27;
			this.progIssuePTO.Visible = false;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(451, 445);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 28;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// dtInsta
			// 
			this.dtInsta.Location = new System.Drawing.Point(192, 352);
			this.dtInsta.Name = "dtInsta";
			this.dtInsta.Size = new System.Drawing.Size(200, 20);
			this.dtInsta.TabIndex = 29;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(32, 352);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 23);
			this.label5.TabIndex = 31;
			this.label5.Text = "Issue";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(136, 352);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(63, 23);
			this.label6.TabIndex = 32;
			this.label6.Text = "hours on ";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 224);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(384, 16);
			this.label7.TabIndex = 33;
			this.label7.Text = "2. Only issue PTO to employees that have been with the company between";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtMin
			// 
			this.txtMin.Location = new System.Drawing.Point(384, 220);
			this.txtMin.Name = "txtMin";
			this.txtMin.Size = new System.Drawing.Size(32, 20);
			this.txtMin.TabIndex = 34;
			this.txtMin.Text = "0";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(424, 224);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(48, 16);
			this.label8.TabIndex = 35;
			this.label8.Text = "and";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtMax
			// 
			this.txtMax.Location = new System.Drawing.Point(456, 220);
			this.txtMax.Name = "txtMax";
			this.txtMax.Size = new System.Drawing.Size(32, 20);
			this.txtMax.TabIndex = 36;
			this.txtMax.Text = "99";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(488, 224);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(35, 16);
			this.label9.TabIndex = 37;
			this.label9.Text = "years";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(40, 248);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(120, 16);
			this.label10.TabIndex = 38;
			this.label10.Text = "using the employee\'s";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbStartDate
            // 
            this.cbStartDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStartDate.Items.AddRange(new object[] {
            "Start Date",
            "Adjusted Start Date"});
            this.cbStartDate.Location = new System.Drawing.Point(152, 240);
			this.cbStartDate.Name = "cbStartDate";
			this.cbStartDate.Size = new System.Drawing.Size(121, 21);
			this.cbStartDate.TabIndex = 39;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(8, 272);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(512, 16);
			this.label11.TabIndex = 40;
			this.label11.Text = "3. Optionally, specify the employment type that should get this PTO instantly acc" +
				"rued to them.";
            // 
            // cbEmpType
            // 
            this.cbEmpType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEmpType.Location = new System.Drawing.Point(129, 295);
            this.cbEmpType.Name = "cbEmpType";
            this.cbEmpType.Size = new System.Drawing.Size(200, 21);
            this.cbEmpType.TabIndex = 41;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(32, 293);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(96, 23);
            this.label12.TabIndex = 42;
            this.label12.Text = "Employment Type";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkIncludeInactiveEmployees
            // 
            this.chkIncludeInactiveEmployees.AutoSize = true;
            this.chkIncludeInactiveEmployees.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkIncludeInactiveEmployees.Location = new System.Drawing.Point(8, 385);
            this.chkIncludeInactiveEmployees.Name = "chkIncludeInactiveEmployees";
            this.chkIncludeInactiveEmployees.Size = new System.Drawing.Size(175, 17);
            this.chkIncludeInactiveEmployees.TabIndex = 43;
            this.chkIncludeInactiveEmployees.Text = "5. Include inactive employees? ";
            this.chkIncludeInactiveEmployees.UseVisualStyleBackColor = true;
            // 
            // InstaCrue
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(538, 480);
            this.Controls.Add(this.chkIncludeInactiveEmployees);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.cbEmpType);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.cbStartDate);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.txtMax);
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.txtIssue);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.dtInsta);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.progIssuePTO);
            this.Controls.Add(this.lbEmpClasses);
            this.Controls.Add(this.lbEmployees);
            this.Controls.Add(this.picClasses);
            this.Controls.Add(this.picEmps);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.bIssue);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstaCrue";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Issue PTO";
            this.Load += new System.EventHandler(this.InstaCrue_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picClasses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picEmps)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void picEmps_Click(object sender, System.EventArgs e)
		{
			try
			{
				Lookup lu = new Lookup(Lookup.LookupTypes.Employee);
				lu.ShowDialog();

				// Ids are upper-cased and trimmed before the duplicate check, so an employee
				// picked twice or with different casing is listed once; ids read back from the
				// query are normalised the same way.
				foreach (string s in lu.SelectedItems)
				{
					if (!lbEmployees.Items.Contains(s.ToUpper().Trim()))
						lbEmployees.Items.Add(s.ToUpper().Trim());
				}
			}
			catch (Exception ex)
			{
				Syvetix.GSUtils.Logger.WriteToLog(ex, "Selecting employees error");
			}
		}

		private void picClasses_Click(object sender, System.EventArgs e)
		{
			try
			{
				Lookup lu = new Lookup(Lookup.LookupTypes.EmployeeClass);
				lu.ShowDialog();

				// Class codes get the same normalising and duplicate check as the employee list.
				foreach (string s in lu.SelectedItems)
				{
					if (!lbEmpClasses.Items.Contains(s.ToUpper().Trim()))
						lbEmpClasses.Items.Add(s.ToUpper().Trim());
				}
			}
			catch (Exception ex)
			{
				Syvetix.GSUtils.Logger.WriteToLog(ex, "Selecting employees error");
			}		
		}

		private void bIssue_Click(object sender, System.EventArgs e)
		{
			decimal huh = 0;
			// Zero hours is rejected in the same way as text that cannot be parsed.
			if (! Syvetix.GSUtils.MathUtils.TryDecimal(txtIssue.Text, out huh) || huh == 0)
			{
				Syvetix.GSUtils.VisualUtils.ShowInfo("Please enter a valid number of hours you want to issue to the employees.", "Enter Hours");
				return;
			}			

			decimal min = 0;
			decimal max = 0;

			if (! Syvetix.GSUtils.MathUtils.TryDecimal(txtMin.Text, out min) ||
				! Syvetix.GSUtils.MathUtils.TryDecimal(txtMax.Text, out max))
			{
				Syvetix.GSUtils.VisualUtils.ShowInfo("Please enter a valid number of years of experience to filter the employees.", "Enter Years");
				return;
			}

			Cursor = Cursors.WaitCursor;

			// split our years into whole years and a fractional remainder
			// (the remainder is turned into days below).
			int minDays = (int)Math.Floor(min);
			int maxDays = (int)Math.Floor(max);
			// Example: 2.5 years gives 2 whole years and a fraction of 0.5, which becomes
			// Math.Round(182.5) = 182 days below, since decimal rounding goes to the even
			// neighbour by default.
			decimal minFrac = min - minDays;
			decimal maxFrac = max - maxDays;

			// take our leftover constant and make it between 0 and 365 (like days of the year)
			int minPlusDays = (int)Math.Round(minFrac * 365);
			int maxPlusDays = (int)Math.Round(maxFrac * 365);

            // A flag to determine if we need to join with additional details table
            // to get the start date.
            bool joinAdditionalDetails;

            // create a string of the start date field name for our sql query
            string sqlStartDateField;
            // The two built-in options read columns of UPR00100. Any other entry is a custom HR
            // date label added in Load; it is mapped back to its column name and read from
            // EX010130, which then has to be joined.
            if (cbStartDate.Text == "Start Date" || cbStartDate.Text == "Adjusted Start Date")
            {
                sqlStartDateField = cbStartDate.Text == "Start Date" ? "u.STRTDATE" : "u.BENADJDATE";
                joinAdditionalDetails = false;
            }
            else
            {
                sqlStartDateField = "e." + AdditionalDetails.GetColumnFromLabel(cbStartDate.Text);
                joinAdditionalDetails = true;
            }
			
			// create a string of all the employee classes we need to search for
			System.Text.StringBuilder qClasses = new System.Text.StringBuilder();
			foreach (string cls in lbEmpClasses.Items)
			{
				// Single quotes are doubled so each value stays a valid SQL string literal. Every
				// item gets a leading comma, and the first one is stripped below.
				qClasses = qClasses.Append(",'" + cls.Replace("'", "''") + "'");
			}

			// An empty selection becomes a single empty literal, so the IN list in the WHERE
			// clause is still valid SQL.
			if (qClasses.Length > 0)
				qClasses = qClasses.Remove(0, 1);
			else
				qClasses = new System.Text.StringBuilder("''");

			// now create a string for all the employees we need to search for

			System.Text.StringBuilder qEmps = new System.Text.StringBuilder();

			foreach (string emp in lbEmployees.Items)
			{
				qEmps = qEmps.Append(",'" + emp.Replace("'", "''") + "'");
			}

			if (qEmps.Length > 0)
				qEmps = qEmps.Remove(0, 1);
			else
				qEmps = new System.Text.StringBuilder("''");

            // An employee qualifies only with a start date on or before minStartDate (at least min
            // years) and after maxStartDate (under max years). With the defaults 0 and 99, start
            // dates run from today back to just under 99 years ago.
            DateTime minStartDate = DateTime.Now.AddYears(minDays * -1).AddDays(minPlusDays * -1);
            DateTime maxStartDate = DateTime.Now.AddYears(maxDays * -1).AddDays(maxPlusDays * -1);
			string empSQL = "SELECT DISTINCT EMPLOYID FROM UPR00100 u " ;

            string joinClause = "";
            if (joinAdditionalDetails)
                joinClause = "JOIN EX010130 e ON e.EMPID_I=u.EMPLOYID ";

            // An employee is included by class or by being picked individually; the date, type and
            // inactive filters then apply to both.
            string whereClause = string.Format("WHERE (u.EMPLCLAS IN ({0}) OR u.EMPLOYID IN ({1}))", qClasses.ToString(), qEmps.ToString());

            // Dates are written as yyyyMMdd with the invariant culture, so the literal does not
            // depend on the machine's regional settings.
            whereClause += string.Format(" AND {0} <= '{1}'", sqlStartDateField, minStartDate.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture));
            whereClause += string.Format(" AND {0} > '{1}'", sqlStartDateField, maxStartDate.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture));

            // Check the employment type
            EmpTypeListItem empType = cbEmpType.SelectedItem as EmpTypeListItem;
            // The "All" entry carries 0 and adds no filter; having nothing selected has the same
            // effect.
            if (empType != null && empType.EmpType != 0)
            {
                whereClause += string.Format(" AND u.EMPLOYMENTTYPE={0}", empType.EmpType);
            }
            if (!chkIncludeInactiveEmployees.Checked)
                whereClause += " AND u.INACTIVE=0 ";

            string sql = empSQL + joinClause + whereClause;

			ArrayList empids = new ArrayList();
			using (GSSqlDataReader gsr = Syvetix.SqlUtils.GetReader(sql, MainForm.Connection1))
			{
				while (gsr.Read())
				{
					// Ids are normalised and deduplicated again, so each employee gets the
					// procedure call at most once.
					string empid = gsr.GetString(0).ToUpper().Trim();
					if (!empids.Contains(empid))
						empids.Add(empid);
				}
			}

            progIssuePTO.Visible = true;
            // The maximum equals the number of ids, and the loop advances the bar once per id.
            progIssuePTO.Maximum = empids.Count;
            progIssuePTO.Value = 0;


			// set up our sql command
			SqlCommand spc = new SqlCommand();
			spc.Connection = MainForm.Connection1;
			spc.CommandText = "ptoaddinstaccrue";
			spc.CommandType = CommandType.StoredProcedure;

			// set up our parameters
			spc.Parameters.AddWithValue("@empid", null);
			spc.Parameters.AddWithValue("@type", typeid);
			// The transaction date is sent as a short date string in the current culture, with the
			// time part dropped.
			spc.Parameters.AddWithValue("@transdate", dtInsta.Value.Date.ToShortDateString());
			spc.Parameters.AddWithValue("@userid", MainForm.UserName);

			try
			{
				spc.Parameters.AddWithValue("@hours", huh);
			}
			catch (Exception exx)
			{
				Syvetix.GSUtils.VisualUtils.ShowError("An invalid amount was entered in the text box.  "+
					"Please ensure a valid number was entered.", "Invalid entry");
				Syvetix.GSUtils.Logger.WriteToLog(exx, "Could not parse decimal value ( " + txtIssue.Text + ")");
				Cursor = Cursors.Default;
				return;
			}

			// actually issue the PTO
			foreach (string empid in empids)
			{
				try
				{
					// The bar is advanced before the call, so it still moves when this employee
					// fails.
					progIssuePTO.Increment(1);
					
					// change our query to look for this employee
					spc.Parameters["@empid"] = new SqlParameter("@empid", empid);

					// execute
					spc.ExecuteNonQuery();

				}
				catch (Exception exx)
				{
					Syvetix.GSUtils.Logger.WriteToLog(exx, "Error while issuing PTO to an employee.  Empid was " + empid + ".");
					// OK skips this employee and goes on to the next one. Cancel stops at once,
					// keeping grants already issued and restoring the cursor.
					DialogResult dr = MessageBox.Show("An error occurred while attempting to issue PTO to employee #" + empid + 
						".  Press OK to continue with the next eligible employees or Cancel to stop issuing PTO.", 
						"Issue PTO Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
					if (dr == DialogResult.Cancel)
					{
						Cursor = Cursors.Default;
						return;
					}
				}
			}

			Syvetix.GSUtils.VisualUtils.ShowInfo("PTO has been issued successfully to " + empids.Count.ToString() +
				" employee(s).", "Success");

			Cursor = Cursors.Default;
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void InstaCrue_Load(object sender, System.EventArgs e)
		{
			dtInsta.Value = DateTime.Now.Date;
            // Preselects "Start Date" so the start-date field has a value on first use.
            cbStartDate.SelectedIndex = 0;

            // load the HR1-HR5 fields if we can
            AdditionalDetails.LabelsToColumns = new Hashtable();
            // The label-to-column table is reset on every load before custom labels are fetched.
            // If the HR columns cannot be read, the error is only logged and the list keeps just
            // the two built-in options.
            try
            {
                ArrayList customColumns = AdditionalDetails.GetHRCustomDateColumnNames(MainForm.Connection1);
                foreach (string column in customColumns)
                    cbStartDate.Items.Add(AdditionalDetails.GetLabelFromColumn(column, MainForm.Connection1));
            }
            catch (Exception hrEx)
            {
                Syvetix.GSUtils.Logger.WriteToLog(hrEx,
                    "Error while adding HR custom fields 1-5 to instacrue screen.");
            }

            cbEmpType.Items.Clear();
            // Entry 0 means no employment-type filter; entries 1 to 5 carry the type number used
            // in the EMPLOYMENTTYPE filter.
            cbEmpType.Items.Add(new EmpTypeListItem("All", 0));
            for (int i = 1; i <= 5; i++)
                cbEmpType.Items.Add(new EmpTypeListItem(Utils.GetEmpTypeName(i), i));
            cbEmpType.SelectedIndex = 0;
        }
    }
}
