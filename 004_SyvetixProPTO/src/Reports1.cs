/*
 * Lets the user choose a report group (company-wide, employee-specific or breakout), pick one
 * report from that group, set the options that report allows, and run its stored procedure. The
 * result is shown in a Crystal Reports viewer or sent to an Excel export. The constructor fills
 * three ArrayLists of ReportDef, adding some entries only for particular
 * MainForm.settings.CompanyID values. Control flows from a radio button through LoadReports into
 * cbReports, whose change handler stores the chosen ReportDef in `selected` and shows only the
 * option panels it allows. bMakeReport_Click then reads `selected` and those controls to build
 * parameters, so the lists must be filled before Reports_Load runs.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using CrystalDecisions.CrystalReports.Engine;


namespace Syvetix.ProPTO{
	public class Reports1 : System.Windows.Forms.Form {
		private Label label1;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Add order fixes the order in the dropdown. For example, a company-specific company
		/// report is listed after the five shared ones, while the company-specific breakout entry
		/// is added before the three shared breakout reports and so is listed first.
		/// </summary>
		public Reports1() {
			InitializeComponent();

			companyReportDefs.Add(new ReportDef("PTO Available Per Employee Per Type", "ptomasterreport", "PTOAvail", "AVAIL", true, true, true, true, true, true, false, "ptoavailable", false, true));
			companyReportDefs.Add(new ReportDef("PTO Taken Per Employee Per Type", "ptomasterreport", "PTOTaken", "TAKEN", true, true, true, false, true, true, false, "ptotaken", false, true));
			companyReportDefs.Add(new ReportDef("PTO Lost Per Employee Per Type", "ptomasterreport", "PTOLost", "LOST", true, true, true, false, true, true, false, "ptolost", false, true));
			companyReportDefs.Add(new ReportDef("PTO Activity Summary", "ptoreportdaterangeactivity", "PTODateRangeActivity", null, false, true, true, false, false, false, false, "ptoactivitysummary", false, false));
			companyReportDefs.Add(new ReportDef("PTO Alerts", "ptoreportalerts", "PTOAlerts", null, false, false, false, false, false, false, false, "ptoalerts", false, false));
			// CompanyID is read once, here, so changing the setting later does not alter the lists
			// of an already-built form.
			if (MainForm.settings.CompanyID == 3467) {
				companyReportDefs.Add(new ReportDef("Oakhaven Custom Report", "ptoreportelk", "NorroRoCust", null, false, false, true, false, true, true, false, "ptosummaryreport", true, true));
			}
			if (MainForm.settings.CompanyID == 14779) {
                companyReportDefs.Add(new ReportDef("Partial PTO Earnings", "ptoreportpartialearnings", "PTOPartialEarnings", null, false, true, false, false, false, false, false, "ptopartial", false, false));
			}
			if (MainForm.settings.CompanyID == 15018) {
				// This entry passes "PTOFullDetail", the name cbReports_SelectedIndexChanged
				// checks so that only the beginning date is shown for it.
				breakoutReportDefs.Add(new ReportDef("Full Detail Report", "ptoreportfulldetail", "PTOFullDetail", null, false, true, true, false, false, false, false, "ptofulldetail", true, false));
			}
			if (MainForm.settings.CompanyID == 14854) {
				companyReportDefs.Add(new ReportDef("Torratia Liability Per Employee", "ptoreportempavailableliab", "TorratiaCust", null, false, false, true, false, false, false, false, "ptoliabperemp", false, false));
			}
			if (MainForm.settings.CompanyID == 14898) {
				companyReportDefs.Add(new ReportDef("Silverpeak Partial Earnings Report", "ptoreportfenvirelunaccrued", "FenviRelCust", null, true, false, true, false, true, false, false, "ptopartialearnings", false, true));
			}
			if (MainForm.settings.CompanyID == 16472) {
				companyReportDefs.Add(new ReportDef("EVNOVIA Grant Liability Report", "ptoreportEVNOVIA", "EVNOVIAGrantCust", null, false, true, true, false, false, true, false, "ptoGrantReport", false, false));
			}
			if (MainForm.settings.CompanyID == 17633) {
				// Added before the two shared history reports, so for this company it heads the
				// employee list.
				employeeReportDefs.Add(new ReportDef("PTO History Report Filter Custom", "ptoreportemphistoryFilter", "PTOEmpHistoryCustom", null, false, true, false, false, false, true, true, "emphistory", false, false));
			}
            if (MainForm.settings.CompanyID == 15137)
            {
                companyReportDefs.Add(new ReportDef("GARRADEX PTO Custom Liability Report", "ptoreportNHSVAC", "GARRADEX Custom Liability Report", null, false, true, true, false, false, true, false, "empLiability", false, false));
            }
			employeeReportDefs.Add(new ReportDef("PTO History Report", "ptoreportemphistory", "PTOEmpHistory", null, false, true, false, false, false, true, true, "emphistory", false, false));
			employeeReportDefs.Add(new ReportDef("PTO History Report with Comments", "ptoreportemphistorycomment", "PTOEmpHistoryComments2", null, false, true, false, false, false, true, true, "emphistorycomments", false, false));

			// These shared breakout reports come after any company-specific breakout entry added
			// above.
			breakoutReportDefs.Add(new ReportDef("PTO Available Per Employee Per Type", "ptomasterreport", "PTOEmpAvail", "AVAIL", true, true, true, true, true, false, false, "ptoavailable", true, true));
			breakoutReportDefs.Add(new ReportDef("PTO Taken Per Employee Per Type", "ptomasterreport", "PTOEmpTaken", "TAKEN", true, true, true, false, true, false, false, "ptotaken", true, true));
			breakoutReportDefs.Add(new ReportDef("PTO Lost Per Employee Per Type", "ptomasterreport", "PTOEmpLost", "LOST", true, true, true, false, true, false, false, "ptolost", true, true));
			// Unlike the earlier breakout special case, this one is appended after the shared
			// entries, so it is listed last.
			if (MainForm.settings.CompanyID == 7892) {
				breakoutReportDefs.Add(new ReportDef("Employee PTO Code Assignment Report", "ptocodeemphistory", "PTOCodeEmployeeDetail", null, false, false, true, false, false, true, false, "ptocodeEmployeedetail", false, false));
			}
		}

        protected override void Dispose(bool disposing) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code

		private System.Windows.Forms.Panel panOptions;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.DateTimePicker dtBegDate;
		private System.Windows.Forms.Panel optBegin;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.DateTimePicker dtEndDate;
		private System.Windows.Forms.Panel optEnd;
		private System.Windows.Forms.Panel optActive;
		private System.Windows.Forms.Panel optLiability;
		private System.Windows.Forms.Panel optEmpID;
		private System.Windows.Forms.TextBox txtEmpID;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox ckLiability;
		private System.Windows.Forms.CheckBox ckACtive;
		private System.Windows.Forms.Panel panReports;
		private System.Windows.Forms.Panel panReportType;
		private System.Windows.Forms.RadioButton radCompany;
		private System.Windows.Forms.RadioButton radEmployee;
		private System.Windows.Forms.RadioButton radBreakout;
		private Label label10;
		private System.Windows.Forms.Label labOptions;
		private System.Windows.Forms.PictureBox picLookup;
		private System.Windows.Forms.ComboBox cbReports;
		private System.Windows.Forms.Panel optGroupBy;
		private System.Windows.Forms.Panel optShow;
		private System.Windows.Forms.ComboBox cbGroupBy;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbShow;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cbAmountFilter;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox ckDetailedCols;
		private System.Windows.Forms.Panel optDetailedColumns;
		private System.Windows.Forms.Panel optAmountFilter;
		private System.Windows.Forms.Panel optSort;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Panel optMakeReport;
		private System.Windows.Forms.RadioButton radExcel;
		private System.Windows.Forms.RadioButton radCrystal;
		private System.Windows.Forms.Button bMakeReport;
		private System.Windows.Forms.ComboBox cbSort;
		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Reports1));
            this.label1 = new System.Windows.Forms.Label();
            this.panReports = new System.Windows.Forms.Panel();
            this.cbReports = new System.Windows.Forms.ComboBox();
            this.panOptions = new System.Windows.Forms.Panel();
            this.optDetailedColumns = new System.Windows.Forms.Panel();
            this.ckDetailedCols = new System.Windows.Forms.CheckBox();
            this.optAmountFilter = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.cbAmountFilter = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.optShow = new System.Windows.Forms.Panel();
            this.cbShow = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.optGroupBy = new System.Windows.Forms.Panel();
            this.cbGroupBy = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.optLiability = new System.Windows.Forms.Panel();
            this.ckLiability = new System.Windows.Forms.CheckBox();
            this.optActive = new System.Windows.Forms.Panel();
            this.ckACtive = new System.Windows.Forms.CheckBox();
            this.optEnd = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.dtEndDate = new System.Windows.Forms.DateTimePicker();
            this.optBegin = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.dtBegDate = new System.Windows.Forms.DateTimePicker();
            this.optEmpID = new System.Windows.Forms.Panel();
            this.txtEmpID = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.picLookup = new System.Windows.Forms.PictureBox();
            this.labOptions = new System.Windows.Forms.Label();
            this.panReportType = new System.Windows.Forms.Panel();
            this.radBreakout = new System.Windows.Forms.RadioButton();
            this.radEmployee = new System.Windows.Forms.RadioButton();
            this.radCompany = new System.Windows.Forms.RadioButton();
            this.label10 = new System.Windows.Forms.Label();
            this.optSort = new System.Windows.Forms.Panel();
            this.cbSort = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.optMakeReport = new System.Windows.Forms.Panel();
            this.radExcel = new System.Windows.Forms.RadioButton();
            this.radCrystal = new System.Windows.Forms.RadioButton();
            this.bMakeReport = new System.Windows.Forms.Button();
            this.panReports.SuspendLayout();
            this.panOptions.SuspendLayout();
            this.optDetailedColumns.SuspendLayout();
            this.optAmountFilter.SuspendLayout();
            this.optShow.SuspendLayout();
            this.optGroupBy.SuspendLayout();
            this.optLiability.SuspendLayout();
            this.optActive.SuspendLayout();
            this.optEnd.SuspendLayout();
            this.optBegin.SuspendLayout();
            this.optEmpID.SuspendLayout();
            this.panReportType.SuspendLayout();
            this.optSort.SuspendLayout();
            this.optMakeReport.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Navy;
            this.label1.Location = new System.Drawing.Point(16, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(128, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Type of Report:";
            // 
            // panReports
            // 
            this.panReports.Controls.Add(this.cbReports);
            this.panReports.Location = new System.Drawing.Point(16, 160);
            this.panReports.Name = "panReports";
            this.panReports.Size = new System.Drawing.Size(232, 40);
            this.panReports.TabIndex = 16;
            // 
            // cbReports
            // 
            this.cbReports.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReports.Location = new System.Drawing.Point(8, 8);
            this.cbReports.Name = "cbReports";
            this.cbReports.Size = new System.Drawing.Size(224, 21);
            this.cbReports.TabIndex = 0;
            this.cbReports.SelectedIndexChanged += new System.EventHandler(this.cbReports_SelectedIndexChanged);
            // 
            // panOptions
            // 
            this.panOptions.Controls.Add(this.optMakeReport);
            this.panOptions.Controls.Add(this.optSort);
            this.panOptions.Controls.Add(this.optDetailedColumns);
            this.panOptions.Controls.Add(this.optAmountFilter);
            this.panOptions.Controls.Add(this.optShow);
            this.panOptions.Controls.Add(this.optGroupBy);
            this.panOptions.Controls.Add(this.optLiability);
            this.panOptions.Controls.Add(this.optActive);
            this.panOptions.Controls.Add(this.optEnd);
            this.panOptions.Controls.Add(this.optBegin);
            this.panOptions.Controls.Add(this.optEmpID);
            this.panOptions.Location = new System.Drawing.Point(16, 232);
            this.panOptions.Name = "panOptions";
            this.panOptions.Size = new System.Drawing.Size(224, 304);
            this.panOptions.TabIndex = 18;
            // 
            // optDetailedColumns
            // 
            this.optDetailedColumns.Controls.Add(this.ckDetailedCols);
            this.optDetailedColumns.Dock = System.Windows.Forms.DockStyle.Top;
            this.optDetailedColumns.Location = new System.Drawing.Point(0, 214);
            this.optDetailedColumns.Name = "optDetailedColumns";
            this.optDetailedColumns.Size = new System.Drawing.Size(224, 32);
            this.optDetailedColumns.TabIndex = 35;
            // 
            // ckDetailedCols
            // 
            this.ckDetailedCols.Location = new System.Drawing.Point(9, 1);
            this.ckDetailedCols.Name = "ckDetailedCols";
            this.ckDetailedCols.Size = new System.Drawing.Size(199, 24);
            this.ckDetailedCols.TabIndex = 0;
            this.ckDetailedCols.Text = "Include Detailed Columns";
            // 
            // optAmountFilter
            // 
            this.optAmountFilter.Controls.Add(this.label3);
            this.optAmountFilter.Controls.Add(this.cbAmountFilter);
            this.optAmountFilter.Controls.Add(this.label2);
            this.optAmountFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.optAmountFilter.Location = new System.Drawing.Point(0, 182);
            this.optAmountFilter.Name = "optAmountFilter";
            this.optAmountFilter.Size = new System.Drawing.Size(224, 32);
            this.optAmountFilter.TabIndex = 34;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(160, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 23);
            this.label3.TabIndex = 2;
            this.label3.Text = "employees";
            // 
            // cbAmountFilter
            // 
            this.cbAmountFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAmountFilter.Items.AddRange(new object[] {
            "All",
            "Only Positive",
            "Only Negative"});
            this.cbAmountFilter.Location = new System.Drawing.Point(48, 5);
            this.cbAmountFilter.Name = "cbAmountFilter";
            this.cbAmountFilter.Size = new System.Drawing.Size(104, 21);
            this.cbAmountFilter.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 15);
            this.label2.TabIndex = 0;
            this.label2.Text = "Show";
            // 
            // optShow
            // 
            this.optShow.Controls.Add(this.cbShow);
            this.optShow.Controls.Add(this.label6);
            this.optShow.Dock = System.Windows.Forms.DockStyle.Top;
            this.optShow.Location = new System.Drawing.Point(0, 156);
            this.optShow.Name = "optShow";
            this.optShow.Size = new System.Drawing.Size(224, 26);
            this.optShow.TabIndex = 32;
            // 
            // cbShow
            // 
            this.cbShow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbShow.Location = new System.Drawing.Point(72, 2);
            this.cbShow.Name = "cbShow";
            this.cbShow.Size = new System.Drawing.Size(121, 21);
            this.cbShow.TabIndex = 20;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 2);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 23);
            this.label6.TabIndex = 19;
            this.label6.Text = "Show:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // optGroupBy
            // 
            this.optGroupBy.Controls.Add(this.cbGroupBy);
            this.optGroupBy.Controls.Add(this.label5);
            this.optGroupBy.Dock = System.Windows.Forms.DockStyle.Top;
            this.optGroupBy.Location = new System.Drawing.Point(0, 130);
            this.optGroupBy.Name = "optGroupBy";
            this.optGroupBy.Size = new System.Drawing.Size(224, 26);
            this.optGroupBy.TabIndex = 31;
            // 
            // cbGroupBy
            // 
            this.cbGroupBy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGroupBy.Items.AddRange(new object[] {
            "Employee Class",
            "Departments",
            "Supervisors",
            "Positions"});
            this.cbGroupBy.Location = new System.Drawing.Point(72, 2);
            this.cbGroupBy.Name = "cbGroupBy";
            this.cbGroupBy.Size = new System.Drawing.Size(121, 21);
            this.cbGroupBy.TabIndex = 18;
            this.cbGroupBy.SelectedIndexChanged += new System.EventHandler(this.cbGroupBy_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 2);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 23);
            this.label5.TabIndex = 17;
            this.label5.Text = "Group By:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // optLiability
            // 
            this.optLiability.Controls.Add(this.ckLiability);
            this.optLiability.Dock = System.Windows.Forms.DockStyle.Top;
            this.optLiability.Location = new System.Drawing.Point(0, 104);
            this.optLiability.Name = "optLiability";
            this.optLiability.Size = new System.Drawing.Size(224, 26);
            this.optLiability.TabIndex = 25;
            // 
            // ckLiability
            // 
            this.ckLiability.Location = new System.Drawing.Point(8, 0);
            this.ckLiability.Name = "ckLiability";
            this.ckLiability.Size = new System.Drawing.Size(216, 24);
            this.ckLiability.TabIndex = 25;
            this.ckLiability.Text = "Include Estimated Liability Amounts?";
            // 
            // optActive
            // 
            this.optActive.Controls.Add(this.ckACtive);
            this.optActive.Dock = System.Windows.Forms.DockStyle.Top;
            this.optActive.Location = new System.Drawing.Point(0, 78);
            this.optActive.Name = "optActive";
            this.optActive.Size = new System.Drawing.Size(224, 26);
            this.optActive.TabIndex = 24;
            // 
            // ckACtive
            // 
            this.ckACtive.Location = new System.Drawing.Point(8, 0);
            this.ckACtive.Name = "ckACtive";
            this.ckACtive.Size = new System.Drawing.Size(160, 24);
            this.ckACtive.TabIndex = 25;
            this.ckACtive.Text = "Active Employees Only?";
            this.ckACtive.FlatStyle = FlatStyle.System;
            // 
            // optEnd
            // 
            this.optEnd.Controls.Add(this.label8);
            this.optEnd.Controls.Add(this.dtEndDate);
            this.optEnd.Dock = System.Windows.Forms.DockStyle.Top;
            this.optEnd.Location = new System.Drawing.Point(0, 52);
            this.optEnd.Name = "optEnd";
            this.optEnd.Size = new System.Drawing.Size(224, 26);
            this.optEnd.TabIndex = 22;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 7);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(88, 16);
            this.label8.TabIndex = 0;
            this.label8.Text = "Ending Date:";
            // 
            // dtEndDate
            // 
            this.dtEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtEndDate.Location = new System.Drawing.Point(96, 4);
            this.dtEndDate.Name = "dtEndDate";
            this.dtEndDate.Size = new System.Drawing.Size(104, 20);
            this.dtEndDate.TabIndex = 1;
            // 
            // optBegin
            // 
            this.optBegin.Controls.Add(this.label7);
            this.optBegin.Controls.Add(this.dtBegDate);
            this.optBegin.Dock = System.Windows.Forms.DockStyle.Top;
            this.optBegin.Location = new System.Drawing.Point(0, 26);
            this.optBegin.Name = "optBegin";
            this.optBegin.Size = new System.Drawing.Size(224, 26);
            this.optBegin.TabIndex = 19;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 7);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(88, 16);
            this.label7.TabIndex = 0;
            this.label7.Text = "Beginning Date:";
            // 
            // dtBegDate
            // 
            this.dtBegDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtBegDate.Location = new System.Drawing.Point(96, 4);
            this.dtBegDate.Name = "dtBegDate";
            this.dtBegDate.Size = new System.Drawing.Size(104, 20);
            this.dtBegDate.TabIndex = 1;
            this.dtBegDate.Value = new System.DateTime(1990, 1, 1, 0, 0, 0, 0);
            // 
            // optEmpID
            // 
            this.optEmpID.Controls.Add(this.txtEmpID);
            this.optEmpID.Controls.Add(this.label4);
            this.optEmpID.Controls.Add(this.picLookup);
            this.optEmpID.Dock = System.Windows.Forms.DockStyle.Top;
            this.optEmpID.Location = new System.Drawing.Point(0, 0);
            this.optEmpID.Name = "optEmpID";
            this.optEmpID.Size = new System.Drawing.Size(224, 26);
            this.optEmpID.TabIndex = 28;
            // 
            // txtEmpID
            // 
            this.txtEmpID.Location = new System.Drawing.Point(80, 4);
            this.txtEmpID.Name = "txtEmpID";
            this.txtEmpID.Size = new System.Drawing.Size(120, 20);
            this.txtEmpID.TabIndex = 10;
            this.txtEmpID.Text = "";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 16);
            this.label4.TabIndex = 9;
            this.label4.Text = "Employee ID:";
            // 
            // picLookup
            // 
            this.picLookup.Image = (System.Drawing.Image)(resources.GetObject("picLookup.Image"));
            this.picLookup.Location = new System.Drawing.Point(204, 6);
            this.picLookup.Name = "picLookup";
            this.picLookup.Size = new System.Drawing.Size(15, 15);
            this.picLookup.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picLookup.TabIndex = 24;
            this.picLookup.TabStop = false;
            this.picLookup.Click += new System.EventHandler(this.picLookup_Click);
            // 
            // labOptions
            // 
            this.labOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labOptions.ForeColor = System.Drawing.Color.Navy;
            this.labOptions.Location = new System.Drawing.Point(16, 208);
            this.labOptions.Name = "labOptions";
            this.labOptions.Size = new System.Drawing.Size(160, 18);
            this.labOptions.TabIndex = 19;
            this.labOptions.Text = "Report Options";
            // 
            // panReportType
            // 
            this.panReportType.Controls.Add(this.radBreakout);
            this.panReportType.Controls.Add(this.radEmployee);
            this.panReportType.Controls.Add(this.radCompany);
            this.panReportType.Location = new System.Drawing.Point(16, 40);
            this.panReportType.Name = "panReportType";
            this.panReportType.Size = new System.Drawing.Size(232, 88);
            this.panReportType.TabIndex = 22;
            // 
            // radBreakout
            // 
            this.radBreakout.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radBreakout.Location = new System.Drawing.Point(8, 56);
            this.radBreakout.Name = "radBreakout";
            this.radBreakout.Size = new System.Drawing.Size(152, 24);
            this.radBreakout.TabIndex = 2;
            this.radBreakout.Text = "Breakout Reports";
            this.radBreakout.CheckedChanged += new System.EventHandler(this.radCompany_CheckedChanged);
            // 
            // radEmployee
            // 
            this.radEmployee.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radEmployee.Location = new System.Drawing.Point(8, 32);
            this.radEmployee.Name = "radEmployee";
            this.radEmployee.Size = new System.Drawing.Size(152, 24);
            this.radEmployee.TabIndex = 1;
            this.radEmployee.Text = "Employee Specific Reports";
            this.radEmployee.CheckedChanged += new System.EventHandler(this.radCompany_CheckedChanged);
            // 
            // radCompany
            // 
            this.radCompany.Checked = true;
            this.radCompany.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radCompany.Location = new System.Drawing.Point(8, 8);
            this.radCompany.Name = "radCompany";
            this.radCompany.Size = new System.Drawing.Size(136, 24);
            this.radCompany.TabIndex = 0;
            this.radCompany.TabStop = true;
            this.radCompany.Text = "Company Wide Reports";
            this.radCompany.CheckedChanged += new System.EventHandler(this.radCompany_CheckedChanged);
            // 
            // label10
            // 
            this.label10.BackColor = System.Drawing.Color.AliceBlue;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.ForeColor = System.Drawing.Color.Navy;
            this.label10.Location = new System.Drawing.Point(16, 143);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(128, 16);
            this.label10.TabIndex = 23;
            this.label10.Text = "Choose A Report";
            // 
            // optSort
            // 
            this.optSort.Controls.Add(this.cbSort);
            this.optSort.Controls.Add(this.label9);
            this.optSort.Dock = System.Windows.Forms.DockStyle.Top;
            this.optSort.Location = new System.Drawing.Point(0, 246);
            this.optSort.Name = "optSort";
            this.optSort.Size = new System.Drawing.Size(224, 26);
            this.optSort.TabIndex = 36;
            // 
            // cbSort
            // 
            this.cbSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSort.Items.AddRange(new object[] {
            "PTO Type then EmpID",
            "EmpID then PTO Type"});
            this.cbSort.Location = new System.Drawing.Point(54, 2);
            this.cbSort.Name = "cbSort";
            this.cbSort.Size = new System.Drawing.Size(162, 21);
            this.cbSort.TabIndex = 20;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 2);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(48, 23);
            this.label9.TabIndex = 19;
            this.label9.Text = "Sort By:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // optMakeReport
            // 
            this.optMakeReport.Controls.Add(this.radExcel);
            this.optMakeReport.Controls.Add(this.radCrystal);
            this.optMakeReport.Controls.Add(this.bMakeReport);
            this.optMakeReport.Dock = System.Windows.Forms.DockStyle.Top;
            this.optMakeReport.Location = new System.Drawing.Point(0, 272);
            this.optMakeReport.Name = "optMakeReport";
            this.optMakeReport.Size = new System.Drawing.Size(224, 26);
            this.optMakeReport.TabIndex = 40;
            // 
            // radExcel
            // 
            this.radExcel.Checked = true;
            this.radExcel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radExcel.Location = new System.Drawing.Point(168, 0);
            this.radExcel.Name = "radExcel";
            this.radExcel.Size = new System.Drawing.Size(56, 24);
            this.radExcel.TabIndex = 22;
            this.radExcel.TabStop = true;
            this.radExcel.Text = "Excel";
            // 
            // radCrystal
            // 
            this.radCrystal.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radCrystal.Location = new System.Drawing.Point(104, 0);
            this.radCrystal.Name = "radCrystal";
            this.radCrystal.Size = new System.Drawing.Size(64, 24);
            this.radCrystal.TabIndex = 21;
            this.radCrystal.Text = "Crystal";
            // 
            // bMakeReport
            // 
            this.bMakeReport.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bMakeReport.Location = new System.Drawing.Point(2, 0);
            this.bMakeReport.Name = "bMakeReport";
            this.bMakeReport.Size = new System.Drawing.Size(88, 26);
            this.bMakeReport.TabIndex = 20;
            this.bMakeReport.Text = "Make Report";
            this.bMakeReport.Click += new System.EventHandler(this.bMakeReport_Click);
            // 
            // Reports1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(266, 551);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.panReportType);
            this.Controls.Add(this.labOptions);
            this.Controls.Add(this.panOptions);
            this.Controls.Add(this.panReports);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Reports1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PTO Reports";
            this.Load += new System.EventHandler(this.Reports_Load);
            this.panReports.ResumeLayout(false);
            this.panOptions.ResumeLayout(false);
            this.optDetailedColumns.ResumeLayout(false);
            this.optAmountFilter.ResumeLayout(false);
            this.optShow.ResumeLayout(false);
            this.optGroupBy.ResumeLayout(false);
            this.optLiability.ResumeLayout(false);
            this.optActive.ResumeLayout(false);
            this.optEnd.ResumeLayout(false);
            this.optBegin.ResumeLayout(false);
            this.optEmpID.ResumeLayout(false);
            this.panReportType.ResumeLayout(false);
            this.optSort.ResumeLayout(false);
            this.optMakeReport.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds the Show list whenever the grouping changes. Each query returns the code in its
		/// first column and "code: description" in its second. For example, department code "SALES"
		/// with description "Sales Dept" yields "SALES: Sales Dept". For supervisors, the
		/// description is the supervisor's employee ID and name rather than the supervisor code.
		/// </summary>
		private void cbGroupBy_SelectedIndexChanged(object sender, EventArgs e) {
			// Cleared first, so a grouping text that matches no case leaves Show empty, because
			// sql stays null and FillCombo is skipped.
			this.cbShow.Items.Clear();
			string sql = null;
			switch (this.cbGroupBy.Text) {
				case "Employee Class":
					sql = "SELECT RTRIM(EMPLCLAS), RTRIM(EMPLCLAS)+': '+RTRIM(DSCRIPTN) as " +
						"description FROM UPR41200";
					break;
				case "Departments":
					sql = "SELECT RTRIM(DEPRTMNT), RTRIM(DEPRTMNT)+': '+DSCRIPTN as " +
						"description FROM UPR40300";
					break;
				case "Supervisors":
					sql = "SELECT RTRIM(SUPERVISOR) as Supervisor, " +
						"RTRIM(e.EMPLOYID) + ': '+RTRIM(e.FRSTNAME) + ' ' + RTRIM(e.LASTNAME) as " +
						"description FROM UPR41700 s JOIN UPR00100 e on e.EMPLOYID = s.EMPLOYID";
					break;
				case "Positions":
					sql = "SELECT RTRIM(JOBTITLE),RTRIM(JOBTITLE)+': '+RTRIM(DSCRIPTN) as " +
						"description FROM UPR40301";
					break;
			}
			if (sql != null) {
				// The dash string passed here is what bMakeReport_Click strips out when it decides
				// whether Show holds a real value.
				SqlUtils.FillCombo(sql, MainForm.Connection1, this.cbShow, "-----------");
			}
		}

		/// <summary>
		/// Setting SelectedIndex to 0 raises cbGroupBy_SelectedIndexChanged, which fills cbShow for
		/// "Employee Class". The null-sender call makes the radio handler fall back to radCompany,
		/// which the designer marks checked, so the company list loads first.
		/// </summary>
		private void Reports_Load(object sender, EventArgs e) {

			this.cbGroupBy.SelectedIndex = 0;
			this.radCompany_CheckedChanged(null, null);
			this.cbAmountFilter.SelectedIndex = 0;
			cbSort.SelectedIndex = 0;
			ckDetailedCols.Checked = true;
		}

		/// <summary>
		/// Setting SelectedIndex to 0 raises cbReports_SelectedIndexChanged, so `selected` and the
		/// option panels always follow the first entry of the newly loaded list.
		/// </summary>
		private void LoadReports(Panel dest, ArrayList source) {
			this.cbReports.Items.Clear();
			foreach (ReportDef source1 in source) {
				this.cbReports.Items.Add(source1);
			}
			this.cbReports.SelectedIndex = 0;
		}

		/// <summary>
		/// Shared path for both outputs. The Crystal report class is resolved first, and each
		/// option flag on `selected` adds a stored-procedure parameter, plus a matching Crystal
		/// parameter field when a viewer exists. Validation failures return before any query runs,
		/// and the outer finally restores the cursor on every exit.
		/// </summary>
		private void bMakeReport_Click(object sender, EventArgs e) {

			string printString;

			try {

				// Read before the wait cursor is set, so the employee lookup query runs first; the
				// string is handed to both export calls.
				printString = EmpSpecIDstring;

				this.Cursor = Cursors.WaitCursor;

				// A name without an assembly qualifier is searched only in the executing assembly
				// and mscorlib; null means no Crystal class exists for this report.
				Type reportClassType = Type.GetType("Syvetix.ProPTO.Reports." + selected.reportName);

				// Choosing Excel forces the null path, so every later `xtraReport != null` check
				// skips the Crystal-only work.
				if (this.radExcel.Checked) reportClassType = null;

				ReportClass xtraReport = null;
				if (reportClassType != null) {
					try {
						xtraReport = (ReportClass)Activator.CreateInstance(reportClassType);
						// Thrown into the catch just below, which logs the failure, shows an error
						// and returns.
						if (xtraReport == null) throw new Exception("Activator.CreatInstance returned null when creating instance of " + reportClassType.ToString());
					}
					catch (Exception ex) {
						Syvetix.GSUtils.Logger.WriteToLog(ex, "Could not creat the report." );
						Syvetix.GSUtils.VisualUtils.ShowError("Unable to create the requested report.  Please close Professional PTO and try again.", "Error Loading Report");
						return;
					}
				}
				ReportViewer repViewer = null;
				CrystalDecisions.Shared.ParameterDiscreteValue xtraParam = null;
				CrystalDecisions.Shared.ParameterField xtraField = null;

				if (xtraReport != null) {
					repViewer = new ReportViewer();
					repViewer.Report.ReportSource = xtraReport;
				}

				using (SqlCommand myCommand = new SqlCommand(selected.spname, MainForm.Connection1)) {
					try {
						myCommand.CommandType = CommandType.StoredProcedure;
						// 300 seconds, well above SqlCommand's 30-second default.
						myCommand.CommandTimeout = 300;
						if (selected.reportType != null) {
							myCommand.Parameters.AddWithValue("@reporttype", selected.reportType);
						}
						if (selected.allowLiability) {
							myCommand.Parameters.AddWithValue("@liability", ckLiability.Checked);
							if (xtraReport != null) {
								// These section and object names must exist in the report
								// definition; a missing one throws into the catch below, which
								// reports that the options could not be applied. Unchecking the
								// liability option hides both objects.
								xtraReport.ReportDefinition.Sections["Section2"].ReportObjects["txtLiab"].ObjectFormat.EnableSuppress = !ckLiability.Checked;
								xtraReport.ReportDefinition.Sections["Section4"].ReportObjects["lineLiab"].ObjectFormat.EnableSuppress = !ckLiability.Checked;
							}
						}
						if (selected.allowDate) {
							// .Date drops the time part, so the picker's time of day never reaches
							// the procedure.
							myCommand.Parameters.AddWithValue("@begdate", dtBegDate.Value.Date);
							myCommand.Parameters.AddWithValue("@enddate", dtEndDate.Value.Date);
							if (xtraReport != null) {
								xtraParam = new CrystalDecisions.Shared.ParameterDiscreteValue();
								xtraParam.Value = dtBegDate.Value.Date;
								xtraField = new CrystalDecisions.Shared.ParameterField();
								xtraField.ParameterFieldName = "BegDate";
								xtraField.CurrentValues.Add(xtraParam);
								repViewer.Report.ParameterFieldInfo.Add(xtraField);
								xtraParam = new CrystalDecisions.Shared.ParameterDiscreteValue();
								xtraParam.Value = dtEndDate.Value.Date;
								xtraField = new CrystalDecisions.Shared.ParameterField();
								xtraField.ParameterFieldName = "EndDate";
								xtraField.CurrentValues.Add(xtraParam);
								repViewer.Report.ParameterFieldInfo.Add(xtraField);
							}
						}
						if (selected.allowActiveonly) {
							// Inverted meaning: checking "Active Employees Only" sends @inactive =
							// false.
							myCommand.Parameters.AddWithValue("@inactive", !ckACtive.Checked);
							if (xtraReport != null) {
								xtraParam = new CrystalDecisions.Shared.ParameterDiscreteValue();
								xtraParam.Value = !ckACtive.Checked;
								xtraField = new CrystalDecisions.Shared.ParameterField();
								xtraField.ParameterFieldName = "Inactive";
								xtraField.CurrentValues.Add(xtraParam);
								repViewer.Report.ParameterFieldInfo.Add(xtraField);
							}
						}
						// Worked example: "Only Positive" gives incpos true and incneg false,
						// "Only Negative" gives the reverse, and "All" leaves both true.
						if (selected.allowAmountFilter) {
							bool incpos = true;
							bool incneg = true;
							switch (cbAmountFilter.Text) {
								case "Only Positive":
									incneg = false;
									break;
								case "Only Negative":
									incpos = false;
									break;
							}
							myCommand.Parameters.AddWithValue("@incpos", incpos);
							myCommand.Parameters.AddWithValue("@incneg", incneg);
						}
						if (selected.allowAdditionalColumns) {
							myCommand.Parameters.AddWithValue("@addlcols", ckDetailedCols.Checked);
						}
						if (selected.allowEmpID) {
							// needEmpID makes a blank ID (after trimming) an error. Without it, a
							// blank ID simply leaves @empid unsent.
							if (selected.needEmpID && txtEmpID.Text.Trim() == "") {
								Syvetix.GSUtils.VisualUtils.ShowInfo("You must enter a valid Employee ID to view this report.", "Employee ID Required");
								this.Cursor = Cursors.Default;
								return;
							}
							if (txtEmpID.Text.Trim() != "") {
								myCommand.Parameters.AddWithValue("@empid", txtEmpID.Text.Trim());
							}
							if (xtraReport != null) {
								xtraParam = new CrystalDecisions.Shared.ParameterDiscreteValue();
								// The Crystal parameter receives the untrimmed text, while the
								// procedure receives the trimmed value.
								xtraParam.Value = txtEmpID.Text;
								xtraField = new CrystalDecisions.Shared.ParameterField();
								xtraField.ParameterFieldName = "EmpId";
								xtraField.CurrentValues.Add(xtraParam);
								repViewer.Report.ParameterFieldInfo.Add(xtraField);
							}
						}
						if (selected.breakoutStuffs) {
							// Removing the dashes makes the "-----------" entry count as empty;
							// any value made only of dashes would be rejected the same way.
							if (cbGroupBy.Text == string.Empty || cbShow.Text.Replace("-", "").Trim() == string.Empty) {
								Syvetix.GSUtils.VisualUtils.ShowInfo("You must enter valid Group and Show text to view this report.", "More Information Required");
								this.Cursor = Cursors.Default;
								return;

							}
							// Maps the displayed grouping to a column-name string. "ALL" remains
							// only when the text matches none of the four cases.
							string filter = "ALL";
							switch (cbGroupBy.Text.Trim()) {
								case "Employee Class":
									filter = "EMPLCLAS";
									break;
								case "Departments":
									filter = "DEPRTMNT";
									break;
								case "Supervisors":
									filter = "SUPERVISORCODE_I";
									break;
								case "Positions":
									filter =  "JOBTITLE";
									break;
							}
							myCommand.Parameters.AddWithValue("@filtertype", filter);
							myCommand.Parameters.AddWithValue("@filtertext", this.cbShow.Text.Trim());

							if (xtraReport != null) {
								xtraParam = new CrystalDecisions.Shared.ParameterDiscreteValue();
								xtraParam.Value = cbGroupBy.Text;
								xtraField = new CrystalDecisions.Shared.ParameterField();
								xtraField.ParameterFieldName = "FilterGroup";
								xtraField.CurrentValues.Add(xtraParam);
								repViewer.Report.ParameterFieldInfo.Add(xtraField);
								xtraParam = new CrystalDecisions.Shared.ParameterDiscreteValue();
								xtraParam.Value = cbShow.Text;
								xtraField = new CrystalDecisions.Shared.ParameterField();
								xtraField.ParameterFieldName = "FilterValue";
								xtraField.CurrentValues.Add(xtraParam);
								repViewer.Report.ParameterFieldInfo.Add(xtraField);
							}
						}
						if (this.selected.allowSort) {
							// Only the leading "Emp" matters: "EmpID then PTO Type" sends "EmpID",
							// and any other choice sends "Type".
							string sortBy = "Type";
							if (this.cbSort.Text.StartsWith("Emp")) sortBy = "EmpID";
							myCommand.Parameters.AddWithValue("@sortby", sortBy);
						}
					}
					catch (Exception catchEx) {
						Syvetix.GSUtils.Logger.WriteToLog("Error while filling up report sp parameters", catchEx);
						Syvetix.GSUtils.VisualUtils.ShowError("Professional PTO was unable to apply your options to the report in question.", "Report Failed");
						this.Cursor = Cursors.Default;
						return;
					}
					DataSet myDataSet = new DataSet();
					try {
						SqlDataAdapter myAdapter = new SqlDataAdapter(myCommand);
						// SqlDataAdapter.Fill opens a closed connection itself and closes it again
						// afterwards, so the connection's state is unchanged on return.
						myAdapter.Fill(myDataSet);
					}
					catch (Exception catchEx) {
						Syvetix.GSUtils.Logger.WriteToLog("Error while obtaining data from the database.", catchEx);
						Syvetix.GSUtils.VisualUtils.ShowError("Professional PTO was unable to retrieve the report data from the database.", "Report Failed");
						this.Cursor = Cursors.Default;
						return;
					}
					// Excel path: the wait cursor is set again and DoEvents lets the form repaint
					// before the export call, which receives the command with all its parameters.
					if (xtraReport == null) {
						this.Cursor = Cursors.WaitCursor;
						System.Windows.Forms.Application.DoEvents();

						SqlUtils.ExecuteToExcel(myCommand, selected.fileName, selected.reportName, printString, null);
					}
					else {
						// Only the first result set feeds the Crystal report. A second result set,
						// when the procedure returns one, is also written out with the same file
						// and report names.
						xtraReport.SetDataSource(myDataSet.Tables[0]);
						repViewer.Show();

						if (myDataSet.Tables.Count > 1) {
							SqlUtils.WriteTableToExcel(myDataSet.Tables[1], selected.fileName, selected.reportName, printString);
						}
					}
				}//using
			}
			catch (Exception ex) {
				Syvetix.GSUtils.Logger.WriteToLog( ex, "Unknown error occured");
				Syvetix.GSUtils.VisualUtils.ShowError("An error occured while displaying the report.", "Error Occured");
				return;
			}
			finally {
				// Runs after every early return above as well, so the cursor never stays busy.
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Builds a "First Last(ID)" label, for example "Ann Lee(1001)", with no space before the
		/// parenthesis. It returns an empty string when the box is empty or no employee matches.
		/// The shared connection is opened if needed and then closed whatever its prior state, and
		/// the lookup uses the untrimmed text.
		/// </summary>
		private string EmpSpecIDstring {
			get {
				string returnVar = string.Empty;
		
				if ( this.txtEmpID.Text != null && this.txtEmpID.Text != string.Empty ) {

					SqlCommand myCommand = new SqlCommand();
					myCommand.CommandText = "Select LASTNAME, FRSTNAME, EMPLOYID from UPR00100 where EMPLOYID = @empid";
					myCommand.Parameters.AddWithValue("@empid", this.txtEmpID.Text);
					myCommand.Connection = MainForm.Connection1;
					if ( myCommand.Connection.State != ConnectionState.Open ) myCommand.Connection.Open();


					GSSqlDataReader drEmp = (GSSqlDataReader)myCommand.ExecuteReader();
		
					if ( drEmp.Read() ) 
						returnVar = drEmp.GetString("FRSTNAME").Trim() + " " + 
							drEmp.GetString("LASTNAME").Trim() + 
							"(" +
							drEmp.GetString("EMPLOYID").Trim() +	")";
		
					myCommand.Connection.Close();
				}	

				return returnVar;
			}
		}

		/// <summary>
		/// Shared by all three radio buttons. Switching raises CheckedChanged on both the old and
		/// the new button, and returning on the unchecked one loads the list only once. A null
		/// sender, as from Reports_Load, is treated as radCompany.
		/// </summary>
		private void radCompany_CheckedChanged(object sender, EventArgs e) {
			RadioButton radio = sender as RadioButton;
			if (radio == null) radio = this.radCompany;
			if (!radio.Checked) return;

			// Reference comparison picks the list; any button other than company or employee means
			// breakout.
			if (this.radCompany == radio) {
				this.LoadReports(this.panReports, this.companyReportDefs);
			}
			else if (this.radEmployee == radio) {
				this.LoadReports(this.panReports, this.employeeReportDefs);
			}
			else {
				this.LoadReports(this.panReports, this.breakoutReportDefs);
			}
		}

		/// <summary>
		/// After the dialog closes, the first column (EmployeeID) of the first selected row fills
		/// the box; with no selection the box is cleared.
		/// </summary>
		private void picLookup_Click(object sender, EventArgs e) {
            DGLookup myLook = new DGLookup("select EMPLOYID as EmployeeID, LTRIM(RTRIM(FRSTNAME)) as FirstName, LTRIM(RTRIM(LASTNAME)) as LastName from UPR00100",
			"EMPLOYID", false);
			myLook.ShowDialog();
			if ( myLook.selected.Count == 0 ) {
				this.txtEmpID.Text = string.Empty;
			}
			else {
				this.txtEmpID.Text = ((DataRow)myLook.selected[0])[0].ToString();
			}
		}

		/// <summary>
		/// Set only by cbReports_SelectedIndexChanged; bMakeReport_Click depends on it being
		/// non-null, which holds once Reports_Load has selected the first report.
		/// </summary>
		private ReportDef selected;
		/// <summary>
		/// Filled once in the constructor and never changed afterwards; LoadReports copies the
		/// chosen list into cbReports.
		/// </summary>
		ArrayList companyReportDefs = new ArrayList();
		ArrayList employeeReportDefs = new ArrayList();
		ArrayList breakoutReportDefs = new ArrayList();
		/// <summary>
		/// Each option panel's visibility follows one flag on the chosen ReportDef. Because the
		/// panels dock to the top, hidden ones collapse and the rest move up.
		/// </summary>
		private void cbReports_SelectedIndexChanged(object sender, EventArgs e) {
			ReportDef report = this.cbReports.SelectedItem as ReportDef;
			if (report == null) return;
			selected = report;
			optActive.Visible = report.allowActiveonly;
			optBegin.Visible = report.allowDate;
			if (report.reportName == "PTOFullDetail")
			{
				optEnd.Visible = false;
			}
			else
			{
				optEnd.Visible = report.allowDate;
			}
			optLiability.Visible = report.allowLiability;
			optEmpID.Visible = report.allowEmpID;
			optGroupBy.Visible = report.breakoutStuffs;
			optShow.Visible = report.breakoutStuffs;
			optAmountFilter.Visible = report.allowAmountFilter;
			optDetailedColumns.Visible = report.allowAdditionalColumns;
			optSort.Visible = report.allowSort;

			// Cleared on every report change, so an ID or liability choice never carries over to a
			// different report.
			this.txtEmpID.Text = "";
			this.ckLiability.Checked = false;

			// Same lookup as bMakeReport_Click. Without a Crystal class, the Crystal choice is
			// disabled, and a checked Crystal button is switched to Excel first so the choice left
			// checked is always one that can run.
			Type reportClassType = Type.GetType("Syvetix.ProPTO.Reports." + this.selected.reportName);
			if (reportClassType == null) {
				if (this.radCrystal.Checked) this.radExcel.Checked = true;
				this.radCrystal.Enabled = false;
			}
			else {
				this.radCrystal.Enabled = true;
			}
		}

	}
}
