/*
 * A wizard page that collects a PTO code's start and end dates, waiting periods, hours per day,
 * incremental accrual and minimum and maximum hours, then saves them onto the shared code.
 * WizSetupPage takes the CreateState, adds HR custom date columns that hold data to both date
 * lists under labels read from HREXTR12, and fills the controls for an existing code. The static
 * LabelsToColumns table links each label back to its column, so the chosen text can become a
 * column ID again on save. WizLeavingPage runs IsValidValues and then SaveToDb, which copies
 * control values into the code and saves it. Any failure keeps the user on the page.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.WizardControl;
using Syvetix.GSUtils;
namespace Syvetix.ProPTO
{
	public class AdditionalDetails : WizardPage
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Holds the designer's fixed date choices plus any HR custom date labels that WizSetupPage
		/// adds at run time.
		/// </summary>
		private System.Windows.Forms.ComboBox cbStartDateID;
		private System.Windows.Forms.DateTimePicker dtCustomStartDate;
		private System.Windows.Forms.TextBox txtStartDateInstance;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.DateTimePicker dtCustomEndDate;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtEndDateInstance;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtStartModifier;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox txtUseStartModifier;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.TextBox txtHoursPerDay;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.RadioButton radIncrementalOff;
		private System.Windows.Forms.RadioButton radIncrementalOn;
		private System.Windows.Forms.ComboBox cbEndDateID;
		/// <summary>
		/// Minimum hours, stored in ProRateMinimum; blank is saved as "0" and a stored "0" is shown
		/// as blank.
		/// </summary>
		private System.Windows.Forms.TextBox txtProRate;
		private System.Windows.Forms.CheckBox chkUseYear;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by WizSetupPage and read by SaveToDb, so the page must be set up before it is left.
		/// </summary>
		private CreateState cs;
		/// <summary>
		/// Maximum hours, stored in the code's Future1 field with the same blank-for-"0" rule as
		/// txtProRate.
		/// </summary>
		private System.Windows.Forms.TextBox txtMaxHours;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;

		public AdditionalDetails()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Navigation goes ahead unless IsValidValues fails or saving throws. The values are only
		/// saved when IsValidValues passes.
		/// </summary>
		public override bool WizLeavingPage(NavigationDirection nd) 
		{
			try
			{
				if(IsValidValues())
				{
					SaveToDb();
				}
				else
				{
					return false;
				}
			}
			catch(Exception e)
			{
				// SaveToDb parses the text boxes, and txtHoursPerDay is not checked by
				// IsValidValues, so a parse failure there also ends up here and keeps the user on
				// the page.
				Logger.WriteToLog(e, "Error while saving code to db");
				VisualUtils.ShowError("An unexpected error occured while saving this PTO code to your database.  Please ensure that all parts of the code have been filled out properly and try again.", "Code Save Error");
				return false;
			}
			return true;
		}
		//there is no way to buyild the hashtable in disconnected mode
		//because some people have long dates and some have short ones
		//and it can't be changed later on.
		public static Hashtable LabelsToColumns = new Hashtable(); //we don't want unnecessary connections
		public static string GetColumnFromLabel(string labelname)
		{
			try
			{
				// Built-in labels are never stored here, so they fall through and come back
				// unchanged, as does any label that was not recorded.
				if(LabelsToColumns.Contains(labelname))
				{
					return (string) LabelsToColumns[labelname];
				}
				else return labelname;
			}
			catch(Exception e)
			{
				Logger.WriteToLog(e, "Error getting an HR Coelumn name from a label.");
				return labelname;
			}
		}

		//presumes an open connection to the dynamics database exists
		//if no connection is open, it will throw an exception, so 
		//be sure to check first.
		public static string GetLabelFromColumn(string colname, 
			System.Data.SqlClient.SqlConnection scon)
		{
			try
			{
				// Null, blank and non-custom IDs such as "HIRE" are returned as they are, with no
				// query run.
				if(colname == null || colname.Trim().Length == 0)
				{
					return colname;
				}
				else if (colname.IndexOf("_I") == -1)
				{
					return colname;
				}
				else
				{
					//logic:  strip off _I and replace DATE with LABELS_I_
					//get the longest label
					string labelname = colname.Replace("_I","").Replace("DATE", "LABELS_I_");
					// For "DATE3_I" the label column becomes "LABELS_I_3", and the query fetches
					// that column's longest value from HREXTR12.
					string longest = (string) SqlUtils.ExecuteAndGetString("select top 1 " + labelname 
								+ " from DYNAMICS.DBO.HREXTR12 order by len(" + labelname + ") desc", 
							scon);
					
					// With no label found, the column name itself serves as the label, so the date
					// list shows e.g. "DATE3_I".
					if (longest == null )
					{
						longest = colname;
					}
					else if (longest.Trim().Length == 0)
					{
						longest = colname;
					}
					// Records the reverse mapping that GetColumnFromLabel uses later when the page
					// is saved.
					LabelsToColumns[longest] = colname;
					//now the logic of updating PTODATES
					try
					{
						//insert it if it's not already here 
						using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(
							"if not exists(select * from ptodates where dateid = @dateid) insert into ptodates values ("
							+ "@dateid, @datetext,1,1) else " 
							+ "update ptodates set datetext = @datetext where " 
							+ "dateid = @dateid", scon))
						{
							// Inserts the date into ptodates or refreshes its text. A failure here
							// is only logged, and the label is still returned.
							cmd.Parameters.AddWithValue("@dateid", colname);
							cmd.Parameters.AddWithValue("@datetext", longest);
							cmd.ExecuteNonQuery();
						}
					}
					catch(Exception e)
					{
						Logger.WriteToLog("Error while adding new date to PTODATES.", e);
					}
					return longest;
				}
			}
			catch(Exception e)
			{
				Logger.WriteToLog(e, "eRror while converting a hr column to a label.");
				return colname;
			}
		}
		public static ArrayList GetHRCustomDateColumnNames(System.Data.SqlClient.SqlConnection scon)
		{
			try
			{
				ArrayList ret = new ArrayList();
				// Only DATE1_I to DATE5_I are examined, and only when EX010130 exists; otherwise
				// the list stays empty.
				if(SqlUtils.TableExists("EX010130", MainForm.Connection1))
				{
					for(int i = 1; i <= 5; i++)
					{
						string cname = "DATE" + i + "_I";
						object o = SqlUtils.ExecuteScalar("select max(" + cname + ") from EX010130",
							MainForm.Connection1);
						// A column is listed only if some row holds a date later than
						// SqlUtils.DateMinValue, so unused custom dates stay out of the lists.
						if(o != DBNull.Value)
						{
							DateTime dt = (DateTime) o;
							if(dt > SqlUtils.DateMinValue)
							{
								ret.Add(cname);
							}
						}
					}
				}
				return ret;
			}
			catch(Exception e)
			{
				// Errors are logged and produce an empty list, so the page still opens with only
				// the built-in date choices.
				Logger.WriteToLog(e, "Error while getting hr custom date column names.");
			}
			return new ArrayList();
		}
	
		public override void WizSetupPage(NavigationDirection nd)
		{
			cs = (CreateState)this.State;
			// Selecting the first item raises the SelectedIndexChanged handlers, which hide the
			// custom date pickers unless that item is the custom choice.
			cbStartDateID.SelectedIndex = 0;
			cbEndDateID.SelectedIndex = 0;
			//figure out the column names in hrextr12 for date1 - date5 and
			//add them to the lists
			LabelsToColumns = new Hashtable();
			try
			{
				ArrayList etns = GetHRCustomDateColumnNames(MainForm.Connection1);
				foreach(string s in etns)
				{
					// Each column is looked up twice, once per list, and each lookup queries
					// HREXTR12 and updates ptodates.
					cbStartDateID.Items.Add(GetLabelFromColumn(s, MainForm.Connection1));
					cbEndDateID.Items.Add(GetLabelFromColumn(s, MainForm.Connection1));
				}
			}
			catch(Exception e)
			{
				Logger.WriteToLog(e, "Error while adding HR custom fields 1-5 to additional code details screen.");
			}
						
			// Only an existing code loads its values; a new code keeps the designer defaults such
			// as 0 and 99 years.
			if(cs.newcode == false)
			{
				//fix for sql database containing just "0"
				txtProRate.Text = (cs.TheCode.ProRateMinimum.Trim() == "0" ? "" : cs.TheCode.ProRateMinimum);
				
				txtStartDateInstance.Text = cs.TheCode.StartDateInstance.ToString();
				// Runs after the custom labels are added, so a custom date ID can match an item in
				// the list.
				cbStartDateID.Text = GetDateText(cs.TheCode.StartDateId);
				if (cbStartDateID.Text.StartsWith("custom"))
				{
					dtCustomStartDate.Value = cs.TheCode.CustomStartDate;
				}
				txtEndDateInstance.Text = cs.TheCode.EndDateInstance.ToString();
				cbEndDateID.Text = GetDateText(cs.TheCode.EndDateId); //this will pick up the label from the hashtable we already built
				if (cbEndDateID.Text.StartsWith("custom"))
				{
					dtCustomEndDate.Value = cs.TheCode.CustomEndDate;
				}
				
				//if start modifier is -1 then roll annual and disable the start mod thing
				if (cs.TheCode.UseStartModifier == -1)
				{
					// -1 marks a rolling annual wait period. Checking chkUseYear raises its
					// CheckedChanged handler, which disables txtUseStartModifier.
					txtStartModifier.Text = "0";
					txtStartModifier.Enabled = false;
					chkUseYear.Checked = true;
				}
				else
				{
					txtStartModifier.Text = cs.TheCode.StartModifier.ToString();
				}
				
				txtUseStartModifier.Text = cs.TheCode.UseStartModifier.ToString();
			
				// "F2" shows two decimals, so 8 appears as "8.00".
				txtHoursPerDay.Text = cs.TheCode.HoursPerDay.ToString("F2");
				txtMaxHours.Text = (cs.TheCode.Future1 == "0" ? "" : cs.TheCode.Future1); //if maxhours was 0 just show nothing;
				if(cs.TheCode.RuleTypeId == "AVGRTE")
				{
					//there is no need to show incremental checkboxes for Avg Rate codes
					groupBox5.Visible = false;					
				}
				else
				{
					// The two radio buttons are set so that exactly one is checked.
					bool pp = cs.TheCode.IsIncremental;
					radIncrementalOff.Checked = (pp == false);
					radIncrementalOn.Checked = pp;
				}					
			}
			else
			{
				//hide the incremental box, we will be removing it before save.
				if(cs.TheCode.RuleTypeId == "AVGRTE")
				{
					//there is no need to show incremental checkboxes for Avg Rate codes
					groupBox5.Visible = false;					
				}
			}

		}

		private bool IsValidValues()
		{	
			// This one variable receives every integer parse. When max or min hours is blank,
			// TryInt is skipped and i keeps the last parsed value, which earlier checks have
			// already found non-negative.
			int i = 0;

			//Validate Start Modifier
			if (!MathUtils.TryInt(txtStartModifier.Text, out i))
			{
				VisualUtils.ShowError("The earning wait period must be a positive, whole number", "Invalid Entry");
				return false;
			}
			else if (i < 0)
			{
				VisualUtils.ShowError("The earning wait period must be a positive, whole number", "Invalid Entry");
				return false;
			}
			
			//Validate Use Modifier if year checkbox is not checked 
			//because if it were checked the texbox wouldn't matter
			if (chkUseYear.Checked == false)
			{
				if (!MathUtils.TryInt(txtUseStartModifier.Text, out i))
				{
					VisualUtils.ShowError("The use waiting period must be a positive, whole number", "Invalid Entry");
					return false;
				}
				else if (i < 0)
				{
					VisualUtils.ShowError("The use waiting period must be a positive, whole number", "Invalid Entry");
					return false;
				}
			}

			//Validate Maximum Hours
			if (txtMaxHours.Text != "" && !MathUtils.TryInt(txtMaxHours.Text, out i))
			{
				VisualUtils.ShowError("The maximum hours must be a positive, whole number.", "Invalid Entry");
				return false;
			}
			else if (i < 0)
			{
				VisualUtils.ShowError("The maximum hours must be a positive, whole number.", "Invalid Entry");
				return false;
			}
			
			//Validate Minimum Hours
			if (txtProRate.Text != "" && !MathUtils.TryInt(txtProRate.Text, out i))
			{
				VisualUtils.ShowError("The minimum hours must be a positive, whole number.", "Invalid Entry");
				return false;
			}
			else if (i < 0)
			{
				VisualUtils.ShowError("The minimum hours must be a positive, whole number.", "Invalid Entry");
				return false;
			}

			//Validate Start Date Instance
			decimal d = 0;
			if (txtProRate.Text != "" && !MathUtils.TryDecimal(txtStartDateInstance.Text, out d))
			{
				VisualUtils.ShowError("The code start date modifier must be a valid decimal.", "Invalid Entry");
				return false;
			}

			//Validate End Date Instance
			if (txtProRate.Text != "" && !MathUtils.TryDecimal(txtEndDateInstance.Text, out d))
			{
				VisualUtils.ShowError("The code end date modifier must be a valid decimal.", "Invalid Entry");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Turns a stored date ID into the text shown in the date lists. Unknown IDs are treated as
		/// HR custom columns.
		/// </summary>
		public string GetDateText(string id)
		{
			switch (id)
			{
				case "HIRE":
					return "hire date";

				case "ADJHIR":
					return "adjusted hire date";

				case "SEN":
					return "hr seniority date";

				case "UNSEN":
					return "union seniority date";

				case "CALYR":
					return "first calendar year";

				case "CUSTOM":
					return "custom date ->";

				case "BIRTH":
					return "birth date";

				default:
					//can only get labels for date1 - date5 using our database connection because dynamics is not open
					return AdditionalDetails.GetLabelFromColumn(id, MainForm.Connection2);
			}
		}

		public string GetDateIdFromText(string text)
		{
			// Matches on the first four characters, lowercased; e.g. "HR Seniority Date" gives "hr
			// s", which maps to "SEN". Text under four characters makes Substring throw.
			switch (text.Substring(0, 4).ToLower())
			{
				case "hire":
					return "HIRE";

				case "adju":
					return "ADJHIR";

				case "firs":
					return "CALYR";

				case "cust":
					return "CUSTOM";

				case "hr s":
					return "SEN";

				case "unio":
					return "UNSEN";

				case "birt":
					return "BIRTH";

				default:
					//we will always be able to get a date1-5 here because dynamics will be open
					return AdditionalDetails.GetColumnFromLabel(text);
			}
		}

		public void SaveToDb()
		{
			//before we call code's save function, set its member variabless		
			cs.TheCode.StartDateId = GetDateIdFromText(cbStartDateID.Text);
			cs.TheCode.EndDateId = GetDateIdFromText(cbEndDateID.Text);
			// These parses can throw on bad text. The exception reaches WizLeavingPage's catch,
			// and the code is not saved.
			cs.TheCode.StartDateInstance = decimal.Parse(txtStartDateInstance.Text);
			cs.TheCode.EndDateInstance = decimal.Parse(txtEndDateInstance.Text);
			cs.TheCode.CustomStartDate = dtCustomStartDate.Value;
			cs.TheCode.CustomEndDate = dtCustomEndDate.Value;
			cs.TheCode.StartModifier = int.Parse(txtStartModifier.Text);

			//if the year check box is checked that means roll annually instead of after
			//this many days so the use modifier should be -1
			cs.TheCode.UseStartModifier = 
				(chkUseYear.Checked == true ? -1 : int.Parse(txtUseStartModifier.Text));
			
			cs.TheCode.HoursPerDay = decimal.Parse(txtHoursPerDay.Text);
			// A hidden incremental box, as for AVGRTE codes, always saves IsIncremental as false.
			cs.TheCode.IsIncremental = (groupBox5.Visible && radIncrementalOn.Checked);
			// Blank max and min hours are stored as "0", which WizSetupPage and the Leave handlers
			// turn back into blank.
			cs.TheCode.Future1 = (txtMaxHours.Text == "" ? "0" : txtMaxHours.Text);
			cs.TheCode.ProRateMinimum = (txtProRate.Text == "" ? "0" : txtProRate.Text);

			cs.TheCode.SaveToDB();
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only on explicit disposal are the designer components released; the base class still
			// runs in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated component definitions
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.dtCustomStartDate = new System.Windows.Forms.DateTimePicker();
			this.cbStartDateID = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txtStartDateInstance = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.dtCustomEndDate = new System.Windows.Forms.DateTimePicker();
			this.cbEndDateID = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.txtEndDateInstance = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.chkUseYear = new System.Windows.Forms.CheckBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtUseStartModifier = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtStartModifier = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.txtHoursPerDay = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.radIncrementalOn = new System.Windows.Forms.RadioButton();
			this.radIncrementalOff = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.txtProRate = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtMaxHours = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.dtCustomStartDate);
			this.groupBox1.Controls.Add(this.cbStartDateID);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.txtStartDateInstance);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(648, 43);
			this.groupBox1.TabIndex = 17;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Start Date";
			// 
			// dtCustomStartDate
			// 
			this.dtCustomStartDate.CustomFormat = "MMMM dd";
			this.dtCustomStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtCustomStartDate.Location = new System.Drawing.Point(480, 16);
			this.dtCustomStartDate.MaxDate = new System.DateTime(2000, 12, 31, 0, 0, 0, 0);
			this.dtCustomStartDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.dtCustomStartDate.Name = "dtCustomStartDate";
			this.dtCustomStartDate.Size = new System.Drawing.Size(120, 20);
			this.dtCustomStartDate.TabIndex = 4;
			this.dtCustomStartDate.Value = new System.DateTime(2000, 12, 12, 0, 0, 0, 0);
			// 
			// cbStartDateID
			// 
			this.cbStartDateID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbStartDateID.Items.AddRange(new object[] {
															   "hire date",
															   "adjusted hire date",
															   "birth date",
															   "first calendar year",
															   "HR Seniority Date",
															   "Union Seniority Date",
															   "custom date ->"});
			this.cbStartDateID.Location = new System.Drawing.Point(304, 16);
			this.cbStartDateID.Name = "cbStartDateID";
			this.cbStartDateID.Size = new System.Drawing.Size(160, 21);
			this.cbStartDateID.TabIndex = 3;
			this.cbStartDateID.SelectedIndexChanged += new System.EventHandler(this.cbStartDateID_SelectedIndexChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(168, 16);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(136, 23);
			this.label6.TabIndex = 2;
			this.label6.Text = "years after the employee\'s";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtStartDateInstance
			// 
			this.txtStartDateInstance.Location = new System.Drawing.Point(140, 16);
			this.txtStartDateInstance.Name = "txtStartDateInstance";
			this.txtStartDateInstance.Size = new System.Drawing.Size(24, 20);
			this.txtStartDateInstance.TabIndex = 1;
			this.txtStartDateInstance.Text = "0";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(10, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "This code starts applying";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.dtCustomEndDate);
			this.groupBox2.Controls.Add(this.cbEndDateID);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.txtEndDateInstance);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Location = new System.Drawing.Point(8, 45);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(648, 42);
			this.groupBox2.TabIndex = 18;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "End Date";
			// 
			// dtCustomEndDate
			// 
			this.dtCustomEndDate.CustomFormat = "MMMM dd";
			this.dtCustomEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtCustomEndDate.Location = new System.Drawing.Point(480, 16);
			this.dtCustomEndDate.MaxDate = new System.DateTime(2000, 12, 31, 0, 0, 0, 0);
			this.dtCustomEndDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.dtCustomEndDate.Name = "dtCustomEndDate";
			this.dtCustomEndDate.Size = new System.Drawing.Size(120, 20);
			this.dtCustomEndDate.TabIndex = 4;
			this.dtCustomEndDate.Value = new System.DateTime(2000, 12, 31, 0, 0, 0, 0);
			this.dtCustomEndDate.Visible = false;
			// 
			// cbEndDateID
			// 
			this.cbEndDateID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEndDateID.Items.AddRange(new object[] {
															 "hire date",
															 "adjusted hire date",
															 "first calendar year",
															 "HR Seniority Date",
															 "Union Seniority Date",
															 "custom date ->"});
			this.cbEndDateID.Location = new System.Drawing.Point(304, 16);
			this.cbEndDateID.Name = "cbEndDateID";
			this.cbEndDateID.Size = new System.Drawing.Size(160, 21);
			this.cbEndDateID.TabIndex = 3;
			this.cbEndDateID.SelectedIndexChanged += new System.EventHandler(this.txtEndDateID_SelectedIndexChanged);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(168, 16);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(136, 23);
			this.label7.TabIndex = 2;
			this.label7.Text = "years after the employee\'s";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtEndDateInstance
			// 
			this.txtEndDateInstance.Location = new System.Drawing.Point(140, 16);
			this.txtEndDateInstance.Name = "txtEndDateInstance";
			this.txtEndDateInstance.Size = new System.Drawing.Size(24, 20);
			this.txtEndDateInstance.TabIndex = 1;
			this.txtEndDateInstance.Text = "99";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(10, 16);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(136, 23);
			this.label8.TabIndex = 0;
			this.label8.Text = "This code stops applying";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.chkUseYear);
			this.groupBox3.Controls.Add(this.label9);
			this.groupBox3.Controls.Add(this.txtUseStartModifier);
			this.groupBox3.Controls.Add(this.label10);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.txtStartModifier);
			this.groupBox3.Controls.Add(this.label2);
			this.groupBox3.Location = new System.Drawing.Point(8, 90);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(648, 67);
			this.groupBox3.TabIndex = 19;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Waiting Period";
			// 
			// chkUseYear
			// 
			this.chkUseYear.Location = new System.Drawing.Point(368, 40);
			this.chkUseYear.Name = "chkUseYear";
			this.chkUseYear.Size = new System.Drawing.Size(248, 24);
			this.chkUseYear.TabIndex = 10;
			this.chkUseYear.Text = "Rolling annual wait period";
			this.chkUseYear.CheckedChanged += new System.EventHandler(this.chkUseYear_CheckedChanged);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(200, 40);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(168, 23);
			this.label9.TabIndex = 9;
			this.label9.Text = "days after the code\'s start date.";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtUseStartModifier
			// 
			this.txtUseStartModifier.Location = new System.Drawing.Point(176, 40);
			this.txtUseStartModifier.Name = "txtUseStartModifier";
			this.txtUseStartModifier.Size = new System.Drawing.Size(24, 20);
			this.txtUseStartModifier.TabIndex = 8;
			this.txtUseStartModifier.Text = "0";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(16, 40);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(168, 23);
			this.label10.TabIndex = 7;
			this.label10.Text = "Employees can\'t use PTO until";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(200, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(168, 23);
			this.label3.TabIndex = 6;
			this.label3.Text = "days after the code\'s start date.";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtStartModifier
			// 
			this.txtStartModifier.Location = new System.Drawing.Point(176, 16);
			this.txtStartModifier.Name = "txtStartModifier";
			this.txtStartModifier.Size = new System.Drawing.Size(24, 20);
			this.txtStartModifier.TabIndex = 5;
			this.txtStartModifier.Text = "0";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(168, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "Employees don\'t earn PTO until ";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.txtHoursPerDay);
			this.groupBox4.Controls.Add(this.label13);
			this.groupBox4.Location = new System.Drawing.Point(8, 159);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(648, 42);
			this.groupBox4.TabIndex = 20;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Hours Per Day";
			// 
			// txtHoursPerDay
			// 
			this.txtHoursPerDay.Location = new System.Drawing.Point(480, 16);
			this.txtHoursPerDay.Name = "txtHoursPerDay";
			this.txtHoursPerDay.Size = new System.Drawing.Size(40, 20);
			this.txtHoursPerDay.TabIndex = 5;
			this.txtHoursPerDay.Text = "8";
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(8, 16);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(480, 23);
			this.label13.TabIndex = 0;
			this.label13.Text = "How many hours should an employee receive when they accrue a \'day\' of PTO with t" +
				"his code?";
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.radIncrementalOn);
			this.groupBox5.Controls.Add(this.radIncrementalOff);
			this.groupBox5.Controls.Add(this.label4);
			this.groupBox5.Location = new System.Drawing.Point(8, 205);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(648, 91);
			this.groupBox5.TabIndex = 21;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Accrue Incrementally";
			// 
			// radIncrementalOn
			// 
			this.radIncrementalOn.Location = new System.Drawing.Point(48, 64);
			this.radIncrementalOn.Name = "radIncrementalOn";
			this.radIncrementalOn.Size = new System.Drawing.Size(424, 25);
			this.radIncrementalOn.TabIndex = 2;
			this.radIncrementalOn.Text = "Half a day-- PTO is available incrementally during time span.";
			// 
			// radIncrementalOff
			// 
			this.radIncrementalOff.Checked = true;
			this.radIncrementalOff.Location = new System.Drawing.Point(48, 40);
			this.radIncrementalOff.Name = "radIncrementalOff";
			this.radIncrementalOff.Size = new System.Drawing.Size(424, 24);
			this.radIncrementalOff.TabIndex = 1;
			this.radIncrementalOff.TabStop = true;
			this.radIncrementalOff.Text = "None-- PTO is available only after the time span I specified. (Default)";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(632, 23);
			this.label4.TabIndex = 0;
			this.label4.Text = "If an employee is supposed to earn 1 day of PTO for every month worked, how much" +
				" PTO should he have after half a month?";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtProRate
			// 
			this.txtProRate.Location = new System.Drawing.Point(313, 326);
			this.txtProRate.Name = "txtProRate";
			this.txtProRate.Size = new System.Drawing.Size(36, 20);
			this.txtProRate.TabIndex = 29;
			this.txtProRate.Leave += new System.EventHandler(this.txtProRate_Leave);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 312);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(648, 24);
			this.label5.TabIndex = 30;
			this.label5.Text = "For codes that accrue PTO per pay-period, is there a minimum threshhold or a maxi" +
				"mum number of hours for employee accrual?";
			// 
			// txtMaxHours
			// 
			this.txtMaxHours.Location = new System.Drawing.Point(444, 326);
			this.txtMaxHours.Name = "txtMaxHours";
			this.txtMaxHours.Size = new System.Drawing.Size(38, 20);
			this.txtMaxHours.TabIndex = 31;
			this.txtMaxHours.Leave += new System.EventHandler(this.txtMaxHours_Leave);
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(18, 330);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(294, 16);
			this.label11.TabIndex = 32;
			this.label11.Text = "Leave Blank for no Maximum/Minimum    Minimum Hours:";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(351, 330);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(100, 17);
			this.label12.TabIndex = 33;
			this.label12.Text = "Maximum Hours:";
			// 
			// AdditionalDetails
			// 
			this.Controls.Add(this.txtMaxHours);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.txtProRate);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox4);
			this.Name = "AdditionalDetails";
			this.Size = new System.Drawing.Size(680, 352);
			this.WizDescription = "Finally, specify some additional information about your PTO Code.";
			this.WizTitle = "Additional Code Details";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion

		#region Events
		/// <summary>
		/// Shows the custom start date picker only while the chosen text starts with "custom", case
		/// ignored.
		/// </summary>
		private void cbStartDateID_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cbStartDateID.Text.ToLower().StartsWith("custom"))
			{
				this.dtCustomStartDate.Visible = true;
			}
			else
			{
				this.dtCustomStartDate.Visible = false;
			}
		}

		/// <summary>
		/// Same rule as for the start date, applied to the end date list and its picker.
		/// </summary>
		private void txtEndDateID_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cbEndDateID.Text.ToLower().StartsWith("custom"))
			{
				this.dtCustomEndDate.Visible = true;
			}
			else
			{
				this.dtCustomEndDate.Visible = false;
			}
		}

		/// <summary>
		/// With a rolling annual wait, the use waiting period box is disabled, and IsValidValues
		/// skips it.
		/// </summary>
		private void chkUseYear_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkUseYear.Checked == true)
			{
				txtUseStartModifier.Enabled = false;
			}
			else
			{
				txtUseStartModifier.Enabled = true;
			}
		}

		/// <summary>
		/// Clears a typed "0" so that no maximum is shown as blank, just as when the page loads.
		/// </summary>
		private void txtMaxHours_Leave(object sender, System.EventArgs e)
		{
			if (txtMaxHours.Text.Trim() == "0") //fix for sql database containing just "0"
				txtMaxHours.Text = "";
		}
		
		/// <summary>
		/// Clears a typed "0" so that no minimum is shown as blank, just as when the page loads.
		/// </summary>
		private void txtProRate_Leave(object sender, System.EventArgs e)
		{
			if (txtProRate.Text.Trim() == "0") //fix for sql database containing just "0"
				txtProRate.Text = "";
		}
		#endregion
	}
}
