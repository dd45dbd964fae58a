/*
 * Lets the user pick where PTO input data comes from, shows summary totals for that choice, and,
 * on leaving the page, imports the chosen data into the ptocapture table. WizSetupPage rebuilds
 * the list of PTOSource entries each time the page is shown. Choosing an entry or pressing Refresh
 * runs that entry's total queries through RedoTotals and shows one label per result in panInfo.
 * WizLeavingPage refreshes the totals, may save a copy of a table to a log, runs the import with
 * date, user-name and employee filters, and applies per-company steps. It returns false to hold
 * the user on the page when the import fails or finds no rows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Syvetix.GSUtils;
using Syvetix.ProPTO.CustomForms;
using Syvetix.WizardControl;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Wizard page whose state lives in its controls: the selected PTOSource in listSources, the
	/// date pickers and the two filter check boxes are read again at import time.
	/// </summary>
	public class SelectSource : WizardPage
	{
		private Label laberr;
		private Label label4;
		private Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox listSources;
		private System.Windows.Forms.Panel panDates;
		private System.Windows.Forms.Panel panInfo;
		private System.Windows.Forms.Label labDesc;
        private DateTimePicker dtStart;
        private DateTimePicker dtEnd;
        private Button button1;
		private System.Windows.Forms.ProgressBar pbImport;
		private System.Windows.Forms.CheckBox chkUserName;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.Panel panUserName;

		private System.ComponentModel.Container components = null;
    private Panel panHistoryName;
    private ComboBox cbEmployees;
    private CheckBox cbEmployeefIlter;
	CalculateState cs;
    public SelectSource()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.laberr = new System.Windows.Forms.Label();
            this.labDesc = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.dtStart = new System.Windows.Forms.DateTimePicker();
            this.dtEnd = new System.Windows.Forms.DateTimePicker();
            this.label6 = new System.Windows.Forms.Label();
            this.listSources = new System.Windows.Forms.ComboBox();
            this.panDates = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.panInfo = new System.Windows.Forms.Panel();
            this.pbImport = new System.Windows.Forms.ProgressBar();
            this.panUserName = new System.Windows.Forms.Panel();
            this.lblUserName = new System.Windows.Forms.Label();
            this.chkUserName = new System.Windows.Forms.CheckBox();
            this.panHistoryName = new System.Windows.Forms.Panel();
            this.cbEmployees = new System.Windows.Forms.ComboBox();
            this.cbEmployeefIlter = new System.Windows.Forms.CheckBox();
            this.panDates.SuspendLayout();
            this.panUserName.SuspendLayout();
            this.panHistoryName.SuspendLayout();
            this.SuspendLayout();
            // 
            // laberr
            // 
            this.laberr.ForeColor = System.Drawing.Color.Red;
            this.laberr.Location = new System.Drawing.Point(8, 248);
            this.laberr.Name = "laberr";
            this.laberr.Size = new System.Drawing.Size(520, 23);
            this.laberr.TabIndex = 11;
            // 
            // labDesc
            // 
            this.labDesc.Location = new System.Drawing.Point(16, 48);
            this.labDesc.Name = "labDesc";
            this.labDesc.Size = new System.Drawing.Size(408, 32);
            this.labDesc.TabIndex = 18;
            this.labDesc.Text = "label4";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 23);
            this.label4.TabIndex = 19;
            this.label4.Text = "Start Date:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(152, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 23);
            this.label5.TabIndex = 20;
            this.label5.Text = "End Date:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dtStart
            // 
            this.dtStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtStart.Location = new System.Drawing.Point(56, 0);
            this.dtStart.Name = "dtStart";
            this.dtStart.Size = new System.Drawing.Size(96, 20);
            this.dtStart.TabIndex = 21;
            // 
            // dtEnd
            // 
            this.dtEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtEnd.Location = new System.Drawing.Point(200, 0);
            this.dtEnd.Name = "dtEnd";
            this.dtEnd.Size = new System.Drawing.Size(96, 20);
            this.dtEnd.TabIndex = 22;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(16, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(80, 23);
            this.label6.TabIndex = 23;
            this.label6.Text = "Select Source:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listSources
            // 
            this.listSources.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listSources.Location = new System.Drawing.Point(104, 16);
            this.listSources.Name = "listSources";
            this.listSources.Size = new System.Drawing.Size(304, 21);
            this.listSources.TabIndex = 24;
            this.listSources.SelectedIndexChanged += new System.EventHandler(this.listSources_SelectedIndexChanged);
            // 
            // panDates
            // 
            this.panDates.Controls.Add(this.dtEnd);
            this.panDates.Controls.Add(this.dtStart);
            this.panDates.Controls.Add(this.label4);
            this.panDates.Controls.Add(this.label5);
            this.panDates.Location = new System.Drawing.Point(8, 112);
            this.panDates.Name = "panDates";
            this.panDates.Size = new System.Drawing.Size(400, 24);
            this.panDates.TabIndex = 25;
            // 
            // button1
            // 
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button1.Location = new System.Drawing.Point(416, 138);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(64, 23);
            this.button1.TabIndex = 23;
            this.button1.Text = "Refresh";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panInfo
            // 
            this.panInfo.BackColor = System.Drawing.Color.White;
            this.panInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panInfo.Location = new System.Drawing.Point(8, 136);
            this.panInfo.Name = "panInfo";
            this.panInfo.Size = new System.Drawing.Size(400, 104);
            this.panInfo.TabIndex = 26;
            // 
            // pbImport
            // 
            this.pbImport.Location = new System.Drawing.Point(8, 280);
            this.pbImport.Name = "pbImport";
            this.pbImport.Size = new System.Drawing.Size(496, 16);
            this.pbImport.TabIndex = 27;
            this.pbImport.Visible = false;
            // 
            // panUserName
            // 
            this.panUserName.Controls.Add(this.lblUserName);
            this.panUserName.Controls.Add(this.chkUserName);
            this.panUserName.Location = new System.Drawing.Point(8, 112);
            this.panUserName.Name = "panUserName";
            this.panUserName.Size = new System.Drawing.Size(400, 24);
            this.panUserName.TabIndex = 28;
            // 
            // lblUserName
            // 
            this.lblUserName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUserName.Location = new System.Drawing.Point(253, 0);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(144, 23);
            this.lblUserName.TabIndex = 1;
            this.lblUserName.Text = "label1";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkUserName
            // 
            this.chkUserName.Location = new System.Drawing.Point(9, 2);
            this.chkUserName.Name = "chkUserName";
            this.chkUserName.Size = new System.Drawing.Size(185, 24);
            this.chkUserName.TabIndex = 0;
            this.chkUserName.Text = "Only checks that I have built";
            // 
            // panHistoryName
            // 
            this.panHistoryName.Controls.Add(this.cbEmployees);
            this.panHistoryName.Controls.Add(this.cbEmployeefIlter);
            this.panHistoryName.Location = new System.Drawing.Point(8, 80);
            this.panHistoryName.Name = "panHistoryName";
            this.panHistoryName.Size = new System.Drawing.Size(400, 32);
            this.panHistoryName.TabIndex = 29;
            // 
            // cbEmployees
            // 
            this.cbEmployees.Location = new System.Drawing.Point(216, 6);
            this.cbEmployees.Name = "cbEmployees";
            this.cbEmployees.Size = new System.Drawing.Size(176, 21);
            this.cbEmployees.TabIndex = 1;
            // 
            // cbEmployeefIlter
            // 
            this.cbEmployeefIlter.Location = new System.Drawing.Point(9, 6);
            this.cbEmployeefIlter.Name = "cbEmployeefIlter";
            this.cbEmployeefIlter.Size = new System.Drawing.Size(215, 24);
            this.cbEmployeefIlter.TabIndex = 0;
            this.cbEmployeefIlter.Text = "Only transactions for this employee:";
            // 
            // SelectSource
            // 
            this.Controls.Add(this.pbImport);
            this.Controls.Add(this.listSources);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.labDesc);
            this.Controls.Add(this.laberr);
            this.Controls.Add(this.panDates);
            this.Controls.Add(this.panUserName);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.panInfo);
            this.Controls.Add(this.panHistoryName);
            this.Name = "SelectSource";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Select the information that Professional PTO should use to calculate new PTO Amo" +
                "unts";
            this.WizTitle = "Select Source";
            this.Load += new System.EventHandler(this.SelectSource_Load);
            this.panDates.ResumeLayout(false);
            this.panUserName.ResumeLayout(false);
            this.panHistoryName.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs on leaving in either direction, since nd is never checked, so going Back also runs
		/// an import. It returns true only after the import command ran and, except for company id
		/// 14854, ptocapture holds at least one row.
		/// </summary>
		public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			// Each handled exit below puts the default cursor back before returning.
			Cursor = Cursors.WaitCursor;
			// Get the info from the database that is selected..
			RedoTotals();
            bool advancedlogging = false;
        	
            try
	        {
				// When the lookup returns null or text that bool.TryParse rejects, advancedlogging
				// stays false and no snapshot is written.
				string tempadvancedlogging = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'AdvancedLogging'", MainForm.Connection1);
				if (tempadvancedlogging != null)
				{
					bool.TryParse(tempadvancedlogging, out advancedlogging);
				}
				
                if (advancedlogging)
                {
                	// A list of table names, so further tables can be snapshotted by adding
                	// entries.
                	ArrayList tablesList = new ArrayList();
                	tablesList.Add("UPR10203");
                	
                	foreach(string tempTableName in tablesList)
                	{
						// The if exists guard makes the batch return nothing, rather than fail,
						// when the table is not present.
						string s = "if exists(select * from sysobjects where name like '" + tempTableName + "') select * from " + tempTableName;
                	    // The file goes in the startup folder and is overwritten, because append
                	    // is false.
                	    string path = Application.StartupPath + "\\" + tempTableName + "(precap).dat";
                	    using (StreamWriter sw = new StreamWriter(path, false))
						{
			    	   		// The using block closes the writer before CopyLog reads the file and
			    	   		// File.Delete removes it; without it the file would still be open for
			    	   		// both calls.
			    	   		SqlUtils.ExecuteToText(s, MainForm.Connection1, sw, true);
						}
						PTOExtraLogger.CopyLog(Application.StartupPath, Path.GetFileName(path), Application.StartupPath, tempTableName + "(precap)");
                	    File.Delete(path);
                   	}
                }
    		}
	               catch (Exception ex)
	               {
	                   // Snapshot errors are logged and swallowed, so a logging failure never
	                   // stops the import.
	                   GSUtils.Logger.WriteToLog(ex, "Error while performing Advanced Logging");
	               }
               
			laberr.Text = "Importing Data";
			pbImport.Visible = true;
			// WizSetupPage always sets a selection, so SelectedItem is set here under normal
			// navigation.
			PTOSource db = (PTOSource)listSources.SelectedItem;
			GSUtils.Logger.WriteToLog("Importing data from " + db.name + (db.datefiltered ? (dtStart.Value.ToShortDateString() + " - " + dtEnd.Value.ToShortDateString()):""));

			// EXECUTE PROCEDURE THAT WILL FILL THE TABLE
			try
			{
			// The inner handler catches import errors and also hides the progress bar. The outer
			// handler only sees exceptions thrown from inside that inner catch block.
			try
			{
				// Create and fill a parameter for the date...
				laberr.Text = "Importing data from selected source";
				SqlCommand cmd = new SqlCommand(db.importproc, MainForm.Connection1);
				cmd.CommandType = CommandType.StoredProcedure;
				// Allows the import up to 300 seconds before ADO.NET cancels it.
				cmd.CommandTimeout = 300;
				// Only date-filtered sources get @begdate and @enddate, so their procedures must
				// take exactly these names.
				if (db.datefiltered)
				{
					cmd.Parameters.AddWithValue("@begdate", dtStart.Value);
					cmd.Parameters.AddWithValue("@enddate", dtEnd.Value);
				}
				
				// @username is sent only when the source supports it and the user ticked the box,
				// so a source built with useUserName false never receives it.
				if (db.useUserName && chkUserName.Checked)
				{
					cmd.Parameters.AddWithValue("@username", MainForm.UserName.Trim());
				}
				
				// A source whose importproc is a plain query, such as "select * from ptocapture",
				// is run as text instead of as a procedure. ExecuteNonQuery then leaves the rows
				// already in ptocapture as the imported data.
				if (cmd.CommandText.IndexOf("select * ") != -1)
				{
					cmd.CommandType = CommandType.Text;
				}

				// Call out the procedure...
					cmd.ExecuteNonQuery();

                    // Removes every captured row for other employees. Because the match uses LIKE,
                    // wildcards typed in the combo still work: "A%" keeps all ids that start with
                    // A.
                    if (this.cbEmployeefIlter.Checked)
                    {
                        cmd.CommandText = "DELETE FROM ptocapture WHERE employeeid NOT LIKE @empid";
                        cmd.CommandType = CommandType.Text;
                        // Clearing drops the import parameters, which the DELETE statement does
                        // not declare.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@empid", cbEmployees.Text); 
                        cmd.ExecuteNonQuery(); 
                    }


			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error while importing new data");
				laberr.Text = "Error while importing new data.  Import unsuccessful.";
				pbImport.Visible = false;
				Cursor = Cursors.Default;
				return false;
			}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error while importing data from selected source");
				laberr.Text = "General error during import.  Import unsuccessful.";
				Cursor = Cursors.Default;
				return false;
			}
			
			//This setup makes employee class a combination of a company prefix and then the rest of the employee class, 
			//so companies need to be distinguished and filtered on
			try
			{
                // For company id 599, employee classes start with a two-character prefix and a
                // dash. The distinct prefixes of the imported employees are collected, and when
                // there is more than one the user picks which to keep.
                if (MainForm.settings.PRI.companyid == 599)
                {
                                        GSUtils.Logger.WriteToLog("Running RALTAVEX code that checks for multiple employeeclass prefixes");
                    string empclassprefixsql = "select distinct(substring(u.EMPLCLAS,1,2)) from ptocapture pc JOIN UPR00100 u ON u.EMPLOYID=pc.employeeid where u.EMPLCLAS like '__-%' order by substring(u.EMPLCLAS,1,2) ";
                    ArrayList list = new ArrayList();
                    using (var prefixreader = SqlUtils.GetReader(empclassprefixsql, MainForm.Connection1))
                    {
                            while (prefixreader.Read())
                            {
                                list.Add(prefixreader[0]);
                            }
                    }
                    if (list.Count > 1)
                    {
                        //filter out employees that aren't in the selected company
                        RALTAVEXCompanyFilterForm filterform = new RALTAVEXCompanyFilterForm(list);
                        filterform.ShowDialog();
						// When the dialog leaves ChosenCompany null, no rows are deleted.
						if ( filterform.ChosenCompany != null)
						{
                        string company = filterform.ChosenCompany;
                        // With company "AB", only rows whose employeeclassid begins with "AB-"
                        // remain.
                        string sql = "delete from ptocapture where employeeclassid not like @company + '-%'";
                        GSUtils.Logger.WriteToLog("actually filtering out companies for RALTAVEX using sql: " + sql + " (company: " + company + ")");
                        SqlCommand filtercmd = new SqlCommand(sql, MainForm.Connection1);
                        filtercmd.Parameters.AddWithValue("@company", company);
                        filtercmd.ExecuteNonQuery();
						}
                        
                    }
                }
			}
			catch(Exception ex)
			{
				// A failure here is logged and does not block leaving the page; ptocapture keeps
				// every imported row.
				GSUtils.Logger.WriteToLog (ex, "Error while filtering out employees based on employee class for RALTAVEX");
			}
			
            // For company id 14854 a single placeholder row spanning the picked dates is inserted,
            // and the zero-row check below is skipped, so this company passes even when the import
            // found nothing.
            if (MainForm.settings.PRI.companyid == 14854)
            {
                //drop in a dummy employee that has the import start/end dates as transaction dates
                //this let's them calculate outstanding PTO on checks that havent been printed, so we 
                //are compatible with their odd setup
                string sql = "insert into ptocapture (employeeid, employeeclassid, emptypeid, workcode, startdate, adjustedstartdate, daysworked, weeksworked, hours, transstartdate, transenddate, updated) "
                    + "values ('ALL', 'ALL', 1,'*ALL*', '1900-1-1', '1900-1-1', 1,1,1, @transstart, @transend, 1)";
                SqlCommand insertcmd = new SqlCommand(sql, MainForm.Connection1);
                insertcmd.Parameters.AddWithValue("@transstart", dtStart.Value.Date);
                insertcmd.Parameters.AddWithValue("@transend", dtEnd.Value.Date);
                insertcmd.ExecuteNonQuery();
            }
            else
            {

            //checks to see if they got any results in the previous stored procedure call, then tells them
                int count = (int)SqlUtils.ExecuteScalar("SELECT COUNT(*) FROM ptocapture", MainForm.Connection1);
                if (count == 0)
                {
                    Logger.WriteToLog("They imported data but got no rows");
                    laberr.Text = "No checks that would have effected PTO holdings were found in the selected source.";
                    pbImport.Visible = false;
                    Cursor = Cursors.Default;
                    return false;
                }
            }
            

			// Success path: clears the status text so nothing stale shows if the user returns.
			Cursor = Cursors.Default;
			Logger.WriteToLog("Data imported successfully.");
			pbImport.Visible = false;
			laberr.Text = "";
			return true;
		}

		/// <summary>
		/// Called each time the page is shown, including on Back, so the source list and employee
		/// combo are rebuilt from scratch. The start date resets to 14 days before today; the end
		/// date keeps its current value.
		/// </summary>
		public override void WizSetupPage (Syvetix.WizardControl.NavigationDirection nd)
		{
			cs = ((CalculateState)State);

			laberr.Text = String.Empty;
			dtStart.Value = DateTime.Now.Date.AddDays(-14);
			// The page is set up again when the user comes Back to it, so the list is filled anew.
			listSources.Items.Clear();
			
			// When set, this source is added first, so it takes index 0 and becomes the default
			// for non-HR modules.
			if(GeneralProperties.AtParks)
			{
				PTOSource psAtParks = new PTOSource("Current PTO Capture",
				                                    "Use hours already in the PTO Capture table",
				                                    false,
				                                    "select * from ptocapture");
				psAtParks.AddTotal("Number of Employees", "SELECT COUNT(distinct employeeid) FROM ptocapture");
				psAtParks.AddTotal("Number of Transactions", "SELECT COUNT(*) FROM ptocapture");
				listSources.Items.Add( psAtParks );	
			}
			
			// The custom and standard branches build the same three sources with the same totals.
			// Only the procedure names differ, by the "custom" suffix.
			string customimporter = Utils.GetPTOSetting("UseCustomImporter", MainForm.Connection1);
			bool usecustom = false;
			if (customimporter != null) usecustom = customimporter.ToLower() == "true" ? true : false;

			if (usecustom)
			{
				
				Logger.WriteToLog("Using Custom Import Procedures for this client.");
				
				// Fill the list...
				PTOSource checks = new PTOSource("Current Payroll Checks",
				                                 "Import information the checks you're currently calculating into Professional PTO", 
				                                 false,
				                                 "ptoimportpayrollcustom", true);
				
				// These totals match EMPLOYID with LIKE; RedoTotals passes "%" when no employee
				// filter is set, so every employee counts.
				checks.AddTotal("Number of Employees", "select count(distinct EMPLOYID) from UPR10203 where EMPLOYID like @EMPLOYID");
				checks.AddTotal("Number of Check Transactions", "select count(*) from UPR10203 where EMPLOYID like @EMPLOYID");
				checks.AddTotal("Sum of Gross Wages", "select sum(TOTALPAY) from UPR10203 where EMPLOYID like @EMPLOYID");
				listSources.Items.Add( checks );
				
				PTOSource past = new PTOSource("Past Checks from History", 
				                               "Import checks that have already been printed into Professional PTO using the date ranges below.", 
				                               true, 
				                               "ptoimporthistorycustom");
				// Both date bounds are inclusive, and RedoTotals passes them without the time of
				// day.
				past.AddTotal("Number of Employees", "select count(distinct EMPLOYID) from UPR30300 where CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID");
				past.AddTotal("Number of Checks", "select count(distinct CHEKNMBR) from UPR30300 where CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID");
				// Takes the lowest check number in the range; the Latest total takes the same
				// query in descending order.
				past.AddTotal("Earliest Check Number", "select top 1 CHEKNMBR from UPR30300 where CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID order by CHEKNMBR");
				past.AddTotal("Latest Check Number", "select TOP 1 CHEKNMBR from UPR30300 where CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID order by CHEKNMBR DESC");
				// Sums only rows with PYRLRTYP = 1, unlike the other history totals.
				past.AddTotal("Sum of Gross Wages", "select sum(UPRTRXAM) from UPR30300 where PYRLRTYP = 1 and CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID");
				listSources.Items.Add( past );
				
				PTOSource hr = new PTOSource("Time and Attendance from HR Module", 
				                             "Import hours worked from the Great Plains HR Module", 
				                             true, "ptoimporthrcustom");
				hr.AddTotal("Number of Employees", "SELECT COUNT(distinct EMPID_I) FROM TATX1030 WHERE TRXDATE >= @START and TRXDATE <= @END");
				hr.AddTotal("Number of Transactions", "SELECT COUNT(*) FROM TATX1030 WHERE TRXDATE >= @START and TRXDATE <= @END");
				listSources.Items.Add( hr );
			}
			else
			{
				Logger.WriteToLog("Using Standard Import Procedures for this client.");
				
				// Fill the list...
				PTOSource checks = new PTOSource("Current Payroll Checks",
				                                 "Import information the checks you're currently calculating into Professional PTO", 
				                                 false,
				                                 "ptoimportpayroll", true);
				checks.AddTotal("Number of Employees", "select count(distinct EMPLOYID) from UPR10203 where EMPLOYID like @EMPLOYID");
				checks.AddTotal("Number of Check Transactions", "select count(*) from UPR10203 where EMPLOYID like @EMPLOYID");
				checks.AddTotal("Sum of Gross Wages", "select sum(TOTALPAY) from UPR10203 where EMPLOYID like @EMPLOYID");
				listSources.Items.Add( checks );
				
				PTOSource past = new PTOSource("Past Checks from History", 
				                               "Import checks that have already been printed into Professional PTO using the date ranges below.", 
				                               true, 
				                               "ptoimporthistory");
				past.AddTotal("Number of Employees", "select count(distinct EMPLOYID) from UPR30300 where CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID");
				past.AddTotal("Number of Checks", "select count(distinct CHEKNMBR) from UPR30300 where CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID");
				past.AddTotal("Earliest Check Number", "select top 1 CHEKNMBR from UPR30300 where CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID order by CHEKNMBR");
				past.AddTotal("Latest Check Number", "select TOP 1 CHEKNMBR from UPR30300 where CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID order by CHEKNMBR DESC");
				past.AddTotal("Sum of Gross Wages", "select sum(UPRTRXAM) from UPR30300 where PYRLRTYP = 1 and CHEKDATE >= @START and CHEKDATE <= @END and EMPLOYID like @EMPLOYID");
				listSources.Items.Add( past );
				
				PTOSource hr = new PTOSource("Time and Attendance from HR Module", 
				                             "Import hours worked from the Great Plains HR Module", 
				                             true, 
				                             "ptoimporthr");
				hr.AddTotal("Number of Employees", "SELECT COUNT(distinct EMPID_I) FROM TATX1030 WHERE TRXDATE >= @START and TRXDATE <= @END");
				hr.AddTotal("Number of Transactions", "SELECT COUNT(*) FROM TATX1030 WHERE TRXDATE >= @START and TRXDATE <= @END");
				listSources.Items.Add( hr );
			}
			
			// Items.Clear reset the index to -1, so either assignment changes it and fires
			// listSources_SelectedIndexChanged, which fills panInfo and sets panel visibility.
			if (MainForm.Module == IntegrationModule.HR)
			{
				listSources.SelectedIndex = listSources.Items.Count - 1;
			}
			else
			{
				listSources.SelectedIndex = 0;
			}
			pbImport.Value = 0;
			
			lblUserName.Text = "Username: " + MainForm.UserName;
			try{
				cbEmployees.Items.Clear ();
				// A failure here is only logged, leaving the employee combo empty while the rest
				// of the page still works.
				SqlUtils.FillCombo ("SELECT DISTINCT EMPLOYID from UPR00100", MainForm.Connection1, cbEmployees);
			}
			catch (Exception ex)
			{
				Logger.WriteToLog("Error while filling employee filter from history table.", ex);
			}

		}

		/// <summary>
		/// Returns early when the list has no selection. The dates panel and the user-name panel
		/// sit at the same spot; each built source sets at most one of datefiltered and
		/// useUserName, so at most one panel shows.
		/// </summary>
		private void listSources_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				PTOSource db = (PTOSource)listSources.SelectedItem;
				if (db == null) return;
				RedoTotals();
				labDesc.Text = db.description;
				panDates.Visible = db.datefiltered;
				panUserName.Visible = db.useUserName;
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error while trying to get info from the datasource.");
				laberr.Text = "There was an error reading information from the selected data source.";
			}
		}

		/// <summary>
		/// Runs every total query of the selected source and adds one docked label per result. It
		/// walks the totals from last to first because a control added later with DockStyle.Top is
		/// placed above earlier ones, so the labels appear in AddTotal order.
		/// </summary>
		private void RedoTotals()
		{
			// GATHER THE INFO ABOUT THE TABLE
			PTOSource db = (PTOSource)listSources.SelectedItem;

			// Clear out the totals and start filling it in.
			panInfo.Controls.Clear();
			for(int i = db.totalnames.Count - 1; i >= 0; i--)
			{
				SqlCommand cmd = new SqlCommand((string)db.totalsql[i], MainForm.Connection1);
				
				// "%" with LIKE matches every id; a chosen employee narrows the totals to that id
				// or pattern.
				if (cmd.CommandText.Contains("@EMPLOYID"))
				{
					if(cbEmployeefIlter.Checked)
					{
						cmd.Parameters.AddWithValue("@EMPLOYID", cbEmployees.Text);
					}
					else
					{
						cmd.Parameters.AddWithValue("@EMPLOYID", "%");
					}
				}
				// Dates are sent without the time of day.
				if (cmd.CommandText.Contains("@START")) cmd.Parameters.AddWithValue("@START", dtStart.Value.Date);
				if (cmd.CommandText.Contains("@END")) cmd.Parameters.AddWithValue("@END", dtEnd.Value.Date);
				string totalname = (string)db.totalnames[i];
				


				try
				{
					// An empty SQL string ends the loop, so any totals not yet run are skipped.
					if (cmd.CommandText == null || cmd.CommandText.Trim() == String.Empty)
						break;
					using (Syvetix.GSSqlDataReader reader = (GSSqlDataReader)cmd.ExecuteReader())
					{
						if (reader.Read())
						{
							string val = reader.GetString(0);
							decimal test = 0;
							// Numeric results are reformatted: totals named with "Wages" or
							// "Amount" become currency, so 1234.5 shows as $1,234.50 under a US
							// culture. Values that do not parse are shown unchanged.
							if (MathUtils.TryDecimal(val, out test))
							{
								if (totalname.IndexOf("Wages") != -1 || totalname.IndexOf("Amount") != -1)
								{
									val = test.ToString("C");
								}
								else
								{
									val = test.ToString();
								}
							}
							Label lab = new Label();
							lab.Text = totalname + " : " + val;
							lab.AutoSize = true; 
							lab.Height = 10;
							lab.Dock = DockStyle.Top;
							panInfo.Controls.Add(lab);
						}
					}

					// The check runs after each total, so the placeholder appears when the first
					// total run (the last one defined) returns no row. Later labels are still
					// added after it.
					if (panInfo.Controls.Count == 0)
					{
						Label lab = new Label();
						lab.Text = "There is no data present.";
						lab.Dock = DockStyle.Top;
						panInfo.Controls.Add(lab);
					}
				}
				catch (Exception ex)
				{
					// One failing total is logged and the loop goes on with the rest.
					Logger.WriteToLog(ex, "Error while getting totals for a source. " +
					                  " Source name:" + db.name + 
					                  "; totalname: " + totalname);
				}
			}
		}

		/// <summary>
		/// Date pickers and employee filters have no change handlers, so this button is how the
		/// totals are brought up to date after editing them.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
            RedoTotals();
		}

		private void SelectSource_Load(object sender, System.EventArgs e)
		{

		}


	}


	/// <summary>
	/// Describes one import choice: the command that fills ptocapture, whether it takes a date
	/// range or a user name, and a set of named total queries for the preview panel.
	/// </summary>
	public class PTOSource
	{
		public string name;
		public string description;
		public bool datefiltered;
		public string importproc;
		public bool useUserName;
		public ArrayList totalnames; // each item is the display name of a total
		public ArrayList totalsql;  // each item is a sql string that gets the result for the row

		// Constructor for when the source has no name filter
		public PTOSource (string name, string description, bool datefiltered, string importproc)
			: this(name, description, datefiltered, importproc, false)
		{
		}

		// constructor for when a name filter is present
		public PTOSource (string name, string description, bool datefiltered, string importproc, bool useUserName)
		{
			this.datefiltered = datefiltered;
			this.description = description;
			this.name = name;
			this.importproc = importproc;
			
			totalnames = new ArrayList();
			totalsql = new ArrayList();

			this.useUserName = useUserName;
		}

		/// <summary>
		/// ComboBox shows items through ToString, so the source name is what appears in
		/// listSources.
		/// </summary>
		public override string ToString ()
		{
			return this.name;
		}

		/// <summary>
		/// Adds to both lists together so that totalnames[i] always labels totalsql[i]; RedoTotals
		/// depends on that shared index.
		/// </summary>
		public void AddTotal(string totalname, string totalsql)
		{
			totalnames.Add(totalname);
			this.totalsql.Add(totalsql);
		}
	}

	}
