/*
 * Edits the PTO maximum settings of one PTO type, chosen by the typeid passed to the constructor,
 * through a dialog backed by SQL Server tables on MainForm.Connection1. On load it fills the two
 * date-basis lists (built-in codes plus custom HR date columns) and the employee class list. It
 * then copies the type's reset and year-basis settings from ptotypes into the controls and shows
 * its ptomaxes rules in the grid through LoadMaxes. Add and Delete Rule write to ptomaxes at once
 * and reload the grid, but the reset and year-basis choices reach ptotypes only when OK is
 * clicked. The grid handlers keep rowNumber on the selected row, and Delete Rule reads it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.ProPTO;
using System.Data;
using System.Data.SqlClient;
using Syvetix.GSUtils;


namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for maxes.
	/// </summary>
	public class maxes : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox grpReset;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chkReset;
		private System.Windows.Forms.ComboBox cbResetDateID;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbEmpClass;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtMinYears;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtMaxYears;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox txtMaxHours;
		private System.Windows.Forms.DataGrid dgMaxes;
    private System.Windows.Forms.Button btnAdd;
    private System.Windows.Forms.DateTimePicker dtMaxExpCustomDate;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnDelete;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.Panel panCustom;
    private System.Windows.Forms.Panel panCustom2;
    private System.Windows.Forms.DateTimePicker dtMaxResetCustomDate;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cbMaxExpDateId;

		/// <summary>
		/// Key of the PTO type being edited: it selects the ptotypes row that is read and updated,
		/// and filters and stamps every ptomaxes rule.
		/// </summary>
		private string typeid;
		/// <summary>
		/// Index of the grid row last selected, or -1 when none is; btnDelete_Click deletes nothing
		/// while it is -1.
		/// </summary>
		private int rowNumber = -1;

		/// <summary>
		/// The form keeps the type key only; all database reading waits for the Load event.
		/// </summary>
		public maxes(string typeid)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.typeid = typeid;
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(maxes));
      this.label1 = new System.Windows.Forms.Label();
      this.chkReset = new System.Windows.Forms.CheckBox();
      this.grpReset = new System.Windows.Forms.GroupBox();
      this.panCustom2 = new System.Windows.Forms.Panel();
      this.dtMaxResetCustomDate = new System.Windows.Forms.DateTimePicker();
      this.label3 = new System.Windows.Forms.Label();
      this.cbResetDateID = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.cbEmpClass = new System.Windows.Forms.ComboBox();
      this.label6 = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.txtMinYears = new System.Windows.Forms.TextBox();
      this.label8 = new System.Windows.Forms.Label();
      this.txtMaxYears = new System.Windows.Forms.TextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.txtMaxHours = new System.Windows.Forms.TextBox();
      this.dgMaxes = new System.Windows.Forms.DataGrid();
      this.btnAdd = new System.Windows.Forms.Button();
      this.dtMaxExpCustomDate = new System.Windows.Forms.DateTimePicker();
      this.btnOk = new System.Windows.Forms.Button();
      this.btnDelete = new System.Windows.Forms.Button();
      this.label10 = new System.Windows.Forms.Label();
      this.panCustom = new System.Windows.Forms.Panel();
      this.cbMaxExpDateId = new System.Windows.Forms.ComboBox();
      this.grpReset.SuspendLayout();
      this.panCustom2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dgMaxes)).BeginInit();
      this.panCustom.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(592, 24);
      this.label1.TabIndex = 0;
      this.label1.Text = "You may set up maximum PTO rules that will determine the upper limit of an employ" +
          "ee\'s PTO holdings.";
      // 
      // chkReset
      // 
      this.chkReset.Location = new System.Drawing.Point(16, 82);
      this.chkReset.Name = "chkReset";
      this.chkReset.Size = new System.Drawing.Size(424, 24);
      this.chkReset.TabIndex = 1;
      this.chkReset.Text = "Maximums apply to PTO Earned, and should reset on a specific date each year";
      this.chkReset.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // grpReset
      // 
      this.grpReset.Controls.Add(this.panCustom2);
      this.grpReset.Controls.Add(this.cbResetDateID);
      this.grpReset.Controls.Add(this.label2);
      this.grpReset.Location = new System.Drawing.Point(8, 88);
      this.grpReset.Name = "grpReset";
      this.grpReset.Size = new System.Drawing.Size(560, 56);
      this.grpReset.TabIndex = 2;
      this.grpReset.TabStop = false;
      // 
      // panCustom2
      // 
      this.panCustom2.Controls.Add(this.dtMaxResetCustomDate);
      this.panCustom2.Controls.Add(this.label3);
      this.panCustom2.Location = new System.Drawing.Point(352, 16);
      this.panCustom2.Name = "panCustom2";
      this.panCustom2.Size = new System.Drawing.Size(176, 34);
      this.panCustom2.TabIndex = 24;
      // 
      // dtMaxResetCustomDate
      // 
      this.dtMaxResetCustomDate.CustomFormat = "MMMM dd";
      this.dtMaxResetCustomDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dtMaxResetCustomDate.Location = new System.Drawing.Point(48, 7);
      this.dtMaxResetCustomDate.MaxDate = new System.DateTime(2000, 12, 31, 0, 0, 0, 0);
      this.dtMaxResetCustomDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
      this.dtMaxResetCustomDate.Name = "dtMaxResetCustomDate";
      this.dtMaxResetCustomDate.Size = new System.Drawing.Size(120, 20);
      this.dtMaxResetCustomDate.TabIndex = 7;
      this.dtMaxResetCustomDate.Value = new System.DateTime(2000, 12, 31, 0, 0, 0, 0);
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(8, 11);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(40, 23);
      this.label3.TabIndex = 6;
      this.label3.Text = "Date:";
      // 
      // cbResetDateID
      // 
      this.cbResetDateID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbResetDateID.Location = new System.Drawing.Point(165, 22);
      this.cbResetDateID.Name = "cbResetDateID";
      this.cbResetDateID.Size = new System.Drawing.Size(200, 21);
      this.cbResetDateID.TabIndex = 1;
      this.cbResetDateID.SelectedIndexChanged += new System.EventHandler(this.cbResetDateID_SelectedIndexChanged);
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(16, 24);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(144, 23);
      this.label2.TabIndex = 0;
      this.label2.Text = "Maximum accrual will reset";
      // 
      // label4
      // 
      this.label4.Location = new System.Drawing.Point(8, 160);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(200, 23);
      this.label4.TabIndex = 3;
      this.label4.Text = "For the rules below, a year is based on";
      this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label5
      // 
      this.label5.Location = new System.Drawing.Point(8, 8);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(40, 23);
      this.label5.TabIndex = 6;
      this.label5.Text = "Date:";
      this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // cbEmpClass
      // 
      this.cbEmpClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbEmpClass.Location = new System.Drawing.Point(64, 216);
      this.cbEmpClass.Name = "cbEmpClass";
      this.cbEmpClass.Size = new System.Drawing.Size(104, 21);
      this.cbEmpClass.TabIndex = 8;
      // 
      // label6
      // 
      this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label6.Location = new System.Drawing.Point(64, 200);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(100, 16);
      this.label6.TabIndex = 9;
      this.label6.Text = "Employee Class";
      // 
      // label7
      // 
      this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label7.Location = new System.Drawing.Point(176, 200);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(96, 16);
      this.label7.TabIndex = 11;
      this.label7.Text = "Min Years of Exp";
      // 
      // txtMinYears
      // 
      this.txtMinYears.Location = new System.Drawing.Point(176, 216);
      this.txtMinYears.Name = "txtMinYears";
      this.txtMinYears.Size = new System.Drawing.Size(97, 20);
      this.txtMinYears.TabIndex = 10;
      // 
      // label8
      // 
      this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label8.Location = new System.Drawing.Point(272, 200);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(104, 16);
      this.label8.TabIndex = 13;
      this.label8.Text = "Max Years of Exp";
      // 
      // txtMaxYears
      // 
      this.txtMaxYears.Location = new System.Drawing.Point(272, 216);
      this.txtMaxYears.Name = "txtMaxYears";
      this.txtMaxYears.Size = new System.Drawing.Size(98, 20);
      this.txtMaxYears.TabIndex = 12;
      // 
      // label9
      // 
      this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label9.Location = new System.Drawing.Point(376, 200);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(72, 16);
      this.label9.TabIndex = 15;
      this.label9.Text = "Max Hours";
      // 
      // txtMaxHours
      // 
      this.txtMaxHours.Location = new System.Drawing.Point(376, 216);
      this.txtMaxHours.Name = "txtMaxHours";
      this.txtMaxHours.Size = new System.Drawing.Size(88, 20);
      this.txtMaxHours.TabIndex = 14;
      // 
      // dgMaxes
      // 
      this.dgMaxes.AllowSorting = false;
      this.dgMaxes.CaptionVisible = false;
      this.dgMaxes.ColumnHeadersVisible = false;
      this.dgMaxes.DataMember = "";
      this.dgMaxes.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.dgMaxes.Location = new System.Drawing.Point(32, 240);
      this.dgMaxes.Name = "dgMaxes";
      this.dgMaxes.ReadOnly = true;
      this.dgMaxes.RowHeadersVisible = false;
      this.dgMaxes.Size = new System.Drawing.Size(448, 104);
      this.dgMaxes.TabIndex = 16;
      this.dgMaxes.CurrentCellChanged += new System.EventHandler(this.dgMaxes_CurrentCellChanged);
      this.dgMaxes.Click += new System.EventHandler(this.dgMaxes_Click);
      // 
      // btnAdd
      // 
      this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnAdd.Location = new System.Drawing.Point(32, 216);
      this.btnAdd.Name = "btnAdd";
      this.btnAdd.Size = new System.Drawing.Size(32, 23);
      this.btnAdd.TabIndex = 17;
      this.btnAdd.Text = "Add";
      this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
      // 
      // dtMaxExpCustomDate
      // 
      this.dtMaxExpCustomDate.CustomFormat = "MMMM dd";
      this.dtMaxExpCustomDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dtMaxExpCustomDate.Location = new System.Drawing.Point(40, 8);
      this.dtMaxExpCustomDate.MaxDate = new System.DateTime(2000, 12, 31, 0, 0, 0, 0);
      this.dtMaxExpCustomDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
      this.dtMaxExpCustomDate.Name = "dtMaxExpCustomDate";
      this.dtMaxExpCustomDate.Size = new System.Drawing.Size(120, 20);
      this.dtMaxExpCustomDate.TabIndex = 18;
      this.dtMaxExpCustomDate.Value = new System.DateTime(2000, 12, 31, 0, 0, 0, 0);
      // 
      // btnOk
      // 
      this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnOk.Location = new System.Drawing.Point(504, 368);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(75, 23);
      this.btnOk.TabIndex = 19;
      this.btnOk.Text = "OK";
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // btnDelete
      // 
      this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnDelete.Location = new System.Drawing.Point(32, 344);
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.Size = new System.Drawing.Size(75, 23);
      this.btnDelete.TabIndex = 20;
      this.btnDelete.Text = "Delete Rule";
      this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
      // 
      // label10
      // 
      this.label10.Location = new System.Drawing.Point(16, 40);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(576, 40);
      this.label10.TabIndex = 21;
      this.label10.Text = resources.GetString("label10.Text");
      // 
      // panCustom
      // 
      this.panCustom.Controls.Add(this.dtMaxExpCustomDate);
      this.panCustom.Controls.Add(this.label5);
      this.panCustom.Location = new System.Drawing.Point(392, 152);
      this.panCustom.Name = "panCustom";
      this.panCustom.Size = new System.Drawing.Size(176, 40);
      this.panCustom.TabIndex = 22;
      // 
      // cbMaxExpDateId
      // 
      this.cbMaxExpDateId.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbMaxExpDateId.Location = new System.Drawing.Point(210, 162);
      this.cbMaxExpDateId.Name = "cbMaxExpDateId";
      this.cbMaxExpDateId.Size = new System.Drawing.Size(176, 21);
      this.cbMaxExpDateId.TabIndex = 23;
      this.cbMaxExpDateId.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
      // 
      // maxes
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.BackColor = System.Drawing.Color.AliceBlue;
      this.ClientSize = new System.Drawing.Size(586, 400);
      this.Controls.Add(this.cbMaxExpDateId);
      this.Controls.Add(this.panCustom);
      this.Controls.Add(this.label10);
      this.Controls.Add(this.btnDelete);
      this.Controls.Add(this.btnOk);
      this.Controls.Add(this.btnAdd);
      this.Controls.Add(this.dgMaxes);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.txtMaxHours);
      this.Controls.Add(this.txtMaxYears);
      this.Controls.Add(this.txtMinYears);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.cbEmpClass);
      this.Controls.Add(this.chkReset);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.grpReset);
      this.Controls.Add(this.label4);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "maxes";
      this.ShowInTaskbar = false;
      this.Text = "PTO Maximums";
      this.Load += new System.EventHandler(this.maxes_Load);
      this.grpReset.ResumeLayout(false);
      this.panCustom2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dgMaxes)).EndInit();
      this.panCustom.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

		}
		#endregion

	  /// <summary>
	  /// The reset date controls in grpReset can be used only while the reset box is checked.
	  /// </summary>
	  private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
	  {
	    grpReset.Enabled = chkReset.Checked;
	  }

	  /// <summary>
	  /// Builds both date lists, loads the employee classes and the saved settings, and closes the
	  /// form with an error message if any query fails.
	  /// </summary>
	  private void maxes_Load(object sender, System.EventArgs e)
	  {
      ArrayList dates = new ArrayList();
      dates.Add(new EmpListItem("CALYR", "on every calendar year"));
      dates.Add(new EmpListItem("HIRE", "on hire date"));
      dates.Add(new EmpListItem("ADJHIR", "on adjusted hire date"));
      dates.Add(new EmpListItem("SEN", "on seniority date"));
      dates.Add(new EmpListItem("UNSEN", "on union seniority date"));
      dates.Add(new EmpListItem("CUSTOM", "on custom date (enter below)"));
      // Each custom HR date column becomes an extra choice whose ID and text both come from the
      // column's label, so the combo's value for it is the label, not the column name.
      ArrayList names = AdditionalDetails.GetHRCustomDateColumnNames(MainForm.Connection1);
      foreach (string s in names)
      {
        dates.Add(new EmpListItem(AdditionalDetails.GetLabelFromColumn(s, MainForm.Connection1), AdditionalDetails.GetLabelFromColumn(s,MainForm.Connection1) + " (Custom HR Date)"));
      }

      cbResetDateID.ValueMember = "ID";
      cbResetDateID.DisplayMember = "Name";
	    cbResetDateID.DataSource = dates;

      // The second list needs its own ArrayList because the first is now the reset combo's data
      // source.
      dates = new ArrayList();

      dates.Add(new EmpListItem("CALYR", "a calendar year"));
      dates.Add(new EmpListItem("HIRE", "an employee's hire date"));
      dates.Add(new EmpListItem("ADJHIR", "an employee's adjusted hire date"));
      dates.Add(new EmpListItem("SEN", "on seniority date"));
      dates.Add(new EmpListItem("UNSEN", "on union seniority date"));
      dates.Add(new EmpListItem("CUSTOM", "a custom date (enter below)"));

      foreach (string s in names)
      {
        dates.Add(new EmpListItem(AdditionalDetails.GetLabelFromColumn(s, MainForm.Connection1), AdditionalDetails.GetLabelFromColumn(s, MainForm.Connection1) + " (Custom HR Date)"));
      }

      cbMaxExpDateId.ValueMember = "ID";
      cbMaxExpDateId.DisplayMember = "Name";
      cbMaxExpDateId.DataSource = dates;


		try
		{
			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = MainForm.Connection1;
				// The display column joins the trimmed class code and description (for example
				// "HOURLY-Hourly staff"), but the combo shows only the ID.
				cmd.CommandText = "select EMPLCLAS AS ID, DSCRIPTN, RTRIM(LTRIM(EMPLCLAS)) + '-' + DSCRIPTN AS display from UPR41200 ORDER BY EMPLCLAS";

				DataTable   ds	  	  = new DataTable();
				SqlDataAdapter	da		  = new SqlDataAdapter(cmd);
				da.Fill(ds);

				// A synthetic "ALL" row is put at index 0, with no description, so a rule can
				// cover every class; btnAdd_Click resets the combo to this row.
				DataRow dr = ds.NewRow();
				dr["ID"] = "ALL";
				dr["display"] = "All Classes";
				ds.Rows.InsertAt(dr,0);

				cbEmpClass.DisplayMember = "ID";
				cbEmpClass.ValueMember   = "ID";
				cbEmpClass.DataSource    = ds;
			}
		}
		catch(Exception ex)
		{
			VisualUtils.ShowError("Error retrieveing employee classes.  Close Professional PTO, ensure your Great Plains server is running properly and try again.", "Error");
			Logger.WriteToLog(ex, "Could not retrieve employee classes");
			// The form closes without reading the type's settings, because no rule could be added
			// without classes.
			Close();
			return;
		}

      try
      {
        using (SqlCommand cmd = new SqlCommand())
        {
          cmd.Connection = MainForm.Connection1;
          cmd.CommandText = "SELECT maxresetdateid, maxresetcustomdate, maxexpstartdateid, maxexpcustomdate FROM ptotypes WHERE typeid=@typeid";
          cmd.Parameters.AddWithValue("@typeid", this.typeid);

          using (SqlDataReader reader = cmd.ExecuteReader())
          {
            if (reader.Read())
            {
              object x = reader["maxresetdateid"];
              // A null maxresetdateid means the maximums do not reset; it becomes a C# null so the
              // string cast works.
              if (x == DBNull.Value) x = null;
              string reset = (string)x;
              x = reader["maxresetcustomdate"];
              // The pickers only accept dates in the year 2000, so every date is moved into that
              // year before use. The default is today's month and day; 2000 is a leap year, so
              // February 29 also fits.
              DateTime resetDate = new DateTime(2000, DateTime.Now.Month, DateTime.Now.Day);
              if (dates != null && x != DBNull.Value)
              {
                // A stored 2015-03-15, for example, becomes 2000-03-15 and keeps its month and
                // day.
                resetDate = (DateTime)x;
                resetDate = new DateTime(2000, resetDate.Month, resetDate.Day);
              }
              //this doesn't have to be a custom date
              string maxExp = reader.GetString(reader.GetOrdinal("maxexpstartdateid"));
              x = reader["maxexpcustomdate"];
              DateTime maxExpDate = new DateTime(2000, DateTime.Now.Month, DateTime.Now.Day);
              if (dates != null && x != DBNull.Value)
              {
                maxExpDate = (DateTime) x;
                maxExpDate = new DateTime(2000, maxExpDate.Month, maxExpDate.Day);
              }
              if (reset == null)
              {
                chkReset.Checked = false;
              }
              else
              {
                chkReset.Checked = true;
                // The stored value is passed through GetLabelFromColumn so that it matches the
                // combo's values, which are labels for custom HR dates.
                cbResetDateID.SelectedValue = AdditionalDetails.GetLabelFromColumn(reset.ToUpper().Trim(),MainForm.Connection2);
                dtMaxResetCustomDate.Value = resetDate;
              }
              cbMaxExpDateId.SelectedValue = AdditionalDetails.GetLabelFromColumn(maxExp, MainForm.Connection2);
              dtMaxExpCustomDate.Value = maxExpDate;
              //force the panels to update
              cbResetDateID_SelectedIndexChanged(null, null);
              comboBox1_SelectedIndexChanged(null, null);
              checkBox1_CheckedChanged(null, null);
            }
            else
            {
              // A missing ptotypes row means the type key does not exist, and the dialog closes.
              VisualUtils.ShowError("Error retrieving info from the database.  Please restart Professional PTO and try again.", "Error");
              Logger.WriteToLog("ExecuteReader returned no retults for " + cmd.CommandText + ".");
              Close();
            }
          }
        }
        LoadMaxes();
      }
      catch (Exception ex)
      {
        VisualUtils.ShowError("Unable to retrieve information from the database.  Close Profesional PTO, ensure your Great Plains server is running properly, and try again.", "Error");
        Logger.WriteToLog(ex, "Could not get max information");
        Close();
      }
	  }

	  /// <summary>
	  /// Reloads the grid from ptomaxes for this type and rebuilds its column layout. It is called
	  /// after load, add and delete, so the grid always shows the table's current rows.
	  /// </summary>
	  private void LoadMaxes()
	  {
      using (SqlCommand cmd = new SqlCommand())
      {
        cmd.Connection = MainForm.Connection1;
        DataTable ds = new DataTable();
        // The rules are sorted by class, and the four columns line up with the class, min years,
        // max years and max hours boxes above the grid.
        cmd.CommandText = "SELECT empclassid, begyear, endyear, max FROM ptomaxes WHERE ptotypeid=@typeid ORDER BY empclassid";
        cmd.Parameters.Clear();
        cmd.Parameters.AddWithValue("@typeid", this.typeid);
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(ds);

        dgMaxes.DataSource = ds;
        DataGridTableStyle style = new DataGridTableStyle();

        DataGridTextBoxColumn textCol = new DataGridTextBoxColumn();
        textCol.MappingName = "empclassid"; textCol.Width = 103;
        style.GridColumnStyles.Add(textCol);

        textCol = new DataGridTextBoxColumn();
        textCol.MappingName = "begyear"; textCol.Width = 103;
        style.GridColumnStyles.Add(textCol);

        textCol = new DataGridTextBoxColumn();
        textCol.MappingName = "endyear"; textCol.Width = 100;
        style.GridColumnStyles.Add(textCol);

        textCol = new DataGridTextBoxColumn();
        textCol.MappingName = "max"; textCol.Width = 95;
        style.GridColumnStyles.Add(textCol);

        // The old style is cleared first so that repeated reloads do not leave more than one style
        // on the grid.
        dgMaxes.TableStyles.Clear();
        dgMaxes.TableStyles.Add(style);
      }
	  }
	  
	  private void cbResetDateID_SelectedIndexChanged(object sender, System.EventArgs e)
	  {
	    // The custom date picker is shown only for the CUSTOM choice; it stays hidden while
	    // nothing is selected.
	    this.panCustom2.Visible = (cbResetDateID.SelectedValue != null && cbResetDateID.SelectedValue.ToString() == "CUSTOM");
	  }

    private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // The same rule applies to the year-basis list and the panel holding its custom date picker.
      this.panCustom.Visible = (cbMaxExpDateId.SelectedValue != null && cbMaxExpDateId.SelectedValue.ToString() == "CUSTOM");
    }

	  /// <summary>
	  /// Checks and parses the four inputs, inserts one rule row and then clears the inputs and
	  /// reloads the grid.
	  /// </summary>
	  private void btnAdd_Click(object sender, System.EventArgs e)
	  {
		// Empty fields are rejected first; text that is present but not a number is caught by the
		// parses below.
		if(cbEmpClass.SelectedIndex == -1 || txtMaxHours.Text == "" || txtMinYears.Text == "" || txtMaxYears.Text == "")
		{
			VisualUtils.ShowInfo(@"Please ensure an employee class is selected, and all of the text fields have a valid number entered.", "Incomplete information");
			return;
		}

		int begyear = -1;
		int endyear = -1;
		decimal max = -1;

		try{ begyear = int.Parse(txtMinYears.Text);}
		catch(Exception ex) { ex.ToString(); VisualUtils.ShowInfo(@"Please ensure an whole number (ex. 1, 4, 5) was entered for the Min Year", "Incorrect information"); return;}

		try{ endyear = int.Parse(txtMaxYears.Text);}
		catch(Exception ex) { ex.ToString(); VisualUtils.ShowInfo(@"Please ensure an whole number (ex. 1, 4, 5) was entered for the Max Year", "Incorrect information"); return;}

		// Max hours is parsed as a decimal, so a value such as 40.5 is accepted, while both year
		// fields must be whole numbers.
		try{ max = decimal.Parse(txtMaxHours.Text);}
		catch(Exception ex) { ex.ToString(); VisualUtils.ShowInfo(@"Please ensure an whole number (ex. 1, 4, 5) was entered for the Max Hours", "Incorrect information"); return;}

		using(SqlCommand cmd = new SqlCommand())
		{
		  cmd.Connection = MainForm.Connection1;
		  // The insert has no column list, so the values must follow the column order of ptomaxes:
		  // type, class, begin year, end year, max.
		  cmd.CommandText = "INSERT INTO ptomaxes VALUES(@typeid, @empclassid, @begyear, @endyear, @max)";
		  cmd.Parameters.AddWithValue("@typeid", this.typeid);
		  cmd.Parameters.AddWithValue("@empclassid", cbEmpClass.SelectedValue);
		  cmd.Parameters.AddWithValue("@begyear", begyear);
		  cmd.Parameters.AddWithValue("@endyear", endyear);
		  cmd.Parameters.AddWithValue("@max", max);

		  try
		  {
			cmd.ExecuteNonQuery();
		  }
		  catch(Exception ex)
		  {
			VisualUtils.ShowError("Error saving maximum to the database.  Please ensure your Great Plains server is operating normally and try again.", "Error");
			Logger.WriteToLog(ex, "Unable to save max");
			Close();
		  }
		}

		// Index 0 is the "All Classes" row added at load.
		cbEmpClass.SelectedIndex = 0;
		txtMaxHours.Text = "";
		txtMinYears.Text = "";
		txtMaxYears.Text = "";

		LoadMaxes();
	  }

	  /// <summary>
	  /// Saves the reset and year-basis choices to ptotypes and closes the dialog; the rules
	  /// themselves were saved as they were added.
	  /// </summary>
	  private void btnOk_Click(object sender, System.EventArgs e)
	  {
      string reset = null;
      // DateTime.MinValue marks "no custom date" and is written as NULL below.
      DateTime resetDate = DateTime.MinValue;
      if (chkReset.Checked == true)
      {
        // The reset basis is saved only while the box is checked; if it is unchecked, reset stays
        // null and the column is cleared.
        reset = cbResetDateID.SelectedValue.ToString();
        if (reset == "CUSTOM")
        {
          resetDate = dtMaxResetCustomDate.Value;
        }
      }

      // A year basis is always written, and a custom date only when the basis is CUSTOM.
      string expireDateId = cbMaxExpDateId.SelectedValue.ToString();
      DateTime maxExpDate = DateTime.MinValue;
      if (expireDateId == "CUSTOM")
      {
        maxExpDate = dtMaxExpCustomDate.Value;
      }

		using(SqlCommand cmd = new SqlCommand())
		{
		  cmd.Connection = MainForm.Connection1;
		  cmd.CommandText = "UPDATE ptotypes SET maxresetdateid=@maxresetdateid, maxresetcustomdate=@maxresetcustomdate, maxexpstartdateid=@maxexpstartdateid, maxexpcustomdate=@maxexpcustomdate WHERE typeid=@typeid";
          cmd.Parameters.AddWithValue("@typeid", this.typeid);
          // GetColumnFromLabel turns a custom HR date label back into the value to store, the
          // reverse of the GetLabelFromColumn call made at load.
          cmd.Parameters.AddWithValue("@maxresetdateid", reset != null ? (object)AdditionalDetails.GetColumnFromLabel(reset) : DBNull.Value);
      cmd.Parameters.AddWithValue("@maxresetcustomdate", resetDate == DateTime.MinValue ? DBNull.Value : (object)resetDate);
		  cmd.Parameters.AddWithValue("@maxexpstartdateid", AdditionalDetails.GetColumnFromLabel(expireDateId));
      cmd.Parameters.AddWithValue("@maxexpcustomdate", maxExpDate == DateTime.MinValue ? DBNull.Value : (object)maxExpDate);


		  try
		  {
			cmd.ExecuteNonQuery();
		  }
		  catch(Exception ex)
		  {
			VisualUtils.ShowError("Error saving details to the database.  Please exist Professional PTO, ensure your Great Plain server is operating normally, and try again.", "Error saving");
			Logger.WriteToLog(ex, "Could not save Max details");
			Close();
		  }
		}
		Close();
	  }


	  /// <summary>
	  /// Records the clicked row in rowNumber and highlights the whole row. If the current cell has
	  /// no valid row, the last recorded row is highlighted again; on an empty table the selection
	  /// is reset to -1.
	  /// </summary>
	  private void dgMaxes_Click(object sender, System.EventArgs e)
	  {
	    //The following is a patch to workaround the Microsoft datagrid bug when not in edit
	    if (((DataTable) dgMaxes.DataSource).Rows.Count == 0)
	    {
	      this.rowNumber = -1;
	      return;
	    }

	    DataGridCell dgc = dgMaxes.CurrentCell;
	    if (dgc.RowNumber < 0)
	    {
	      if (this.rowNumber == -1)
	        return;
	    }
	    else
	      this.rowNumber = dgMaxes.CurrentCell.RowNumber;

	    // Select highlights the entire row, so the user can see which rule Delete Rule will
	    // remove.
	    dgMaxes.Select(rowNumber);
	  }

	  /// <summary>
	  /// Runs the same row-tracking steps as the click handler when the current cell moves, for
	  /// example by keyboard.
	  /// </summary>
	  private void dgMaxes_CurrentCellChanged(object sender, System.EventArgs e)
	  {
	    this.ToString();
	    //The following is a patch to workaround the Microsoft datagrid bug when not in edit
	    if (((DataTable) dgMaxes.DataSource).Rows.Count == 0)
	    {
	      this.rowNumber = -1;
	      return;
	    }

	    DataGridCell dgc = dgMaxes.CurrentCell;
	    if (dgc.RowNumber < 0)
	    {
	      if (this.rowNumber == -1)
	        return;
	    }
	    else
	      this.rowNumber = dgMaxes.CurrentCell.RowNumber;

	    dgMaxes.Select(rowNumber);
	  }

	  /// <summary>
	  /// Deletes the rule on the recorded row and reloads the grid; nothing happens while no row is
	  /// recorded.
	  /// </summary>
	  private void btnDelete_Click(object sender, System.EventArgs e)
	  {
	    if (rowNumber != -1)
	    {
	      DataRow drow = ((DataTable) dgMaxes.DataSource).Rows[rowNumber];
	      string empclassid = drow["empclassid"].ToString();
	      // The casts require begyear and endyear to be read as int columns; any other type throws
	      // here.
	      int begyear = (int) drow["begyear"];
	      int endyear = (int) drow["endyear"];

	      using (SqlCommand cmd = new SqlCommand())
	      {
	        cmd.Connection = MainForm.Connection1;
	        // Every ptomaxes row matching this type, class and year range is removed, so two
	        // identical rules are deleted together.
	        cmd.CommandText = "DELETE FROM ptomaxes WHERE ptotypeid=@typeid AND empclassid=@empclass AND begyear=@begyear AND endyear=@endyear";
	        cmd.Parameters.AddWithValue("@typeid", this.typeid);
	        cmd.Parameters.AddWithValue("@empclass", empclassid);
	        cmd.Parameters.AddWithValue("@begyear", begyear);
	        cmd.Parameters.AddWithValue("@endyear", endyear);
	        cmd.ExecuteNonQuery();
	      }

	      this.LoadMaxes();
	    }
	  }
	}
}
