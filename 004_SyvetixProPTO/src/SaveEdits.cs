/*
 * A modal dialog that saves a list of edited employee PTO cells and, if asked, pushes PTO balances
 * out to the payroll employee records. On load, it shows the edit count and reads the stored
 * card-update flag and type mappings from ptosettings into the checkbox and six combo boxes. On
 * Save, each edit goes through UpdateDB and an optional AddComment. If every edit succeeded and
 * the box is checked, UpdateGPCards runs. UpdateGPCards writes the chosen mappings to ptosettings,
 * then runs either the ptoupdatecards stored procedure or DoAdvancedGPUpdate. DoAdvancedGPUpdate
 * picks a balance per employee through GetPTOCodeThatLastUpdatedType, PerformUpdate and
 * GetLastBalanceAfter.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using Syvetix.GSUtils;
using Syvetix.CollectionsEx;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for SaveEdits.
	/// </summary>
	public class SaveEdits : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labSave;
		private System.Windows.Forms.CheckBox ckSaveToCards;
		private System.Windows.Forms.GroupBox groupMappings;
		private System.Windows.Forms.ComboBox cbSickUpdate;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbVacationUpdate;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button bSave;
		private System.Windows.Forms.ProgressBar pbSave;
		private System.Windows.Forms.Button bNevermind;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cbVacationUpdate2;
		private System.Windows.Forms.ComboBox cbSickUpdate2;
		private System.Windows.Forms.LinkLabel linkAdvanced;
		private System.Windows.Forms.ComboBox cbUserUpdate2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbUserUpdate1;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Becomes true only after every edit saved without an exception; errors inside
		/// UpdateGPCards are caught there, so they do not clear it.
		/// </summary>
		public bool Saved;
		/// <summary>
		/// EmpCell entries supplied by the caller; the dialog reads empid, colname, val and comment
		/// from each and never changes the list.
		/// </summary>
		ArrayList changedCells;

        /// <summary>
        /// Loaded at the start of DoAdvancedGPUpdate and read by PerformUpdate, keyed by employee
        /// id and payroll column name.
        /// </summary>
        private HashDouble reductions;

        public SaveEdits(ArrayList changedCells)
		{
			InitializeComponent();
			this.changedCells = changedCells;
			Saved = false;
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
			this.labSave = new System.Windows.Forms.Label();
			this.bSave = new System.Windows.Forms.Button();
			this.ckSaveToCards = new System.Windows.Forms.CheckBox();
			this.groupMappings = new System.Windows.Forms.GroupBox();
			this.cbUserUpdate2 = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbUserUpdate1 = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.linkAdvanced = new System.Windows.Forms.LinkLabel();
			this.cbSickUpdate2 = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbVacationUpdate2 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbSickUpdate = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbVacationUpdate = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.pbSave = new System.Windows.Forms.ProgressBar();
			this.bNevermind = new System.Windows.Forms.Button();
			this.groupMappings.SuspendLayout();
			this.SuspendLayout();
			// 
			// labSave
			// 
			this.labSave.Location = new System.Drawing.Point(8, 8);
			this.labSave.Name = "labSave";
			this.labSave.Size = new System.Drawing.Size(280, 23);
			this.labSave.TabIndex = 0;
			this.labSave.Text = "yadda yadda";
			// 
			// bSave
			// 
			this.bSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bSave.Location = new System.Drawing.Point(16, 288);
			this.bSave.Name = "bSave";
			this.bSave.Size = new System.Drawing.Size(75, 23);
			this.bSave.TabIndex = 1;
			this.bSave.Text = "Save";
			this.bSave.Click += new System.EventHandler(this.bSave_Click);
			// 
			// ckSaveToCards
			// 
			this.ckSaveToCards.Location = new System.Drawing.Point(16, 40);
			this.ckSaveToCards.Name = "ckSaveToCards";
			this.ckSaveToCards.Size = new System.Drawing.Size(264, 24);
			this.ckSaveToCards.TabIndex = 2;
			this.ckSaveToCards.Text = "Update DynamicsGP Cards with all PTO values";
			this.ckSaveToCards.CheckedChanged += new System.EventHandler(this.ckSaveToCards_CheckedChanged);
			// 
			// groupMappings
			// 
			this.groupMappings.Controls.Add(this.cbUserUpdate2);
			this.groupMappings.Controls.Add(this.label5);
			this.groupMappings.Controls.Add(this.cbUserUpdate1);
			this.groupMappings.Controls.Add(this.label6);
			this.groupMappings.Controls.Add(this.linkAdvanced);
			this.groupMappings.Controls.Add(this.cbSickUpdate2);
			this.groupMappings.Controls.Add(this.label4);
			this.groupMappings.Controls.Add(this.cbVacationUpdate2);
			this.groupMappings.Controls.Add(this.label1);
			this.groupMappings.Controls.Add(this.cbSickUpdate);
			this.groupMappings.Controls.Add(this.label3);
			this.groupMappings.Controls.Add(this.cbVacationUpdate);
			this.groupMappings.Controls.Add(this.label2);
			this.groupMappings.Enabled = false;
			this.groupMappings.Location = new System.Drawing.Point(40, 64);
			this.groupMappings.Name = "groupMappings";
			this.groupMappings.Size = new System.Drawing.Size(240, 208);
			this.groupMappings.TabIndex = 23;
			this.groupMappings.TabStop = false;
			// 
			// cbUserUpdate2
			// 
			this.cbUserUpdate2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbUserUpdate2.Location = new System.Drawing.Point(112, 160);
			this.cbUserUpdate2.Name = "cbUserUpdate2";
			this.cbUserUpdate2.Size = new System.Drawing.Size(121, 21);
			this.cbUserUpdate2.TabIndex = 12;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(32, 160);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(72, 23);
			this.label5.TabIndex = 11;
			this.label5.Text = "if 0 then use";
			// 
			// cbUserUpdate1
			// 
			this.cbUserUpdate1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbUserUpdate1.Location = new System.Drawing.Point(112, 136);
			this.cbUserUpdate1.Name = "cbUserUpdate1";
			this.cbUserUpdate1.Size = new System.Drawing.Size(121, 21);
			this.cbUserUpdate1.TabIndex = 10;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 136);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 23);
			this.label6.TabIndex = 9;
			this.label6.Text = "User Field 1";
			// 
			// linkAdvanced
			// 
			this.linkAdvanced.Location = new System.Drawing.Point(8, 184);
			this.linkAdvanced.Name = "linkAdvanced";
			this.linkAdvanced.Size = new System.Drawing.Size(160, 16);
			this.linkAdvanced.TabIndex = 8;
			this.linkAdvanced.TabStop = true;
			this.linkAdvanced.Text = "Advanced Update Options";
			this.linkAdvanced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkAdvanced_LinkClicked);
			// 
			// cbSickUpdate2
			// 
			this.cbSickUpdate2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSickUpdate2.Location = new System.Drawing.Point(112, 104);
			this.cbSickUpdate2.Name = "cbSickUpdate2";
			this.cbSickUpdate2.Size = new System.Drawing.Size(121, 21);
			this.cbSickUpdate2.TabIndex = 7;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(32, 104);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 23);
			this.label4.TabIndex = 6;
			this.label4.Text = "if 0 then use";
			// 
			// cbVacationUpdate2
			// 
			this.cbVacationUpdate2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVacationUpdate2.Location = new System.Drawing.Point(112, 40);
			this.cbVacationUpdate2.Name = "cbVacationUpdate2";
			this.cbVacationUpdate2.Size = new System.Drawing.Size(121, 21);
			this.cbVacationUpdate2.TabIndex = 5;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 4;
			this.label1.Text = "if 0 then use";
			// 
			// cbSickUpdate
			// 
			this.cbSickUpdate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSickUpdate.Location = new System.Drawing.Point(112, 80);
			this.cbSickUpdate.Name = "cbSickUpdate";
			this.cbSickUpdate.Size = new System.Drawing.Size(121, 21);
			this.cbSickUpdate.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "Sick Time:";
			// 
			// cbVacationUpdate
			// 
			this.cbVacationUpdate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVacationUpdate.Location = new System.Drawing.Point(112, 14);
			this.cbVacationUpdate.Name = "cbVacationUpdate";
			this.cbVacationUpdate.Size = new System.Drawing.Size(121, 21);
			this.cbVacationUpdate.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 14);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "Vacation Time:";
			// 
			// pbSave
			// 
			this.pbSave.Location = new System.Drawing.Point(104, 296);
			this.pbSave.Name = "pbSave";
			this.pbSave.Size = new System.Drawing.Size(176, 16);
			this.pbSave.TabIndex = 24;
			this.pbSave.Visible = false;
			// 
			// bNevermind
			// 
			this.bNevermind.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bNevermind.Location = new System.Drawing.Point(104, 288);
			this.bNevermind.Name = "bNevermind";
			this.bNevermind.Size = new System.Drawing.Size(75, 23);
			this.bNevermind.TabIndex = 25;
			this.bNevermind.Text = "Don\'t Save";
			this.bNevermind.Click += new System.EventHandler(this.bNevermind_Click);
			// 
			// SaveEdits
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(298, 327);
			this.ControlBox = false;
			this.Controls.Add(this.bNevermind);
			this.Controls.Add(this.pbSave);
			this.Controls.Add(this.groupMappings);
			this.Controls.Add(this.ckSaveToCards);
			this.Controls.Add(this.bSave);
			this.Controls.Add(this.labSave);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SaveEdits";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Save Manual Edits";
			this.Load += new System.EventHandler(this.SaveEdits_Load);
			this.groupMappings.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void SaveEdits_Load(object sender, System.EventArgs e)
		{
			// Runs before the reads below, so the count is shown even if a settings query fails.
			labSave.Text = "You have made " + changedCells.Count + " edits that must be saved.";
			using(GSSqlDataReader dr = SqlUtils.GetReader("select val from ptosettings where name = 'updatecards'", MainForm.Connection1)) 
			{
				// The box is checked only when an 'updatecards' row exists and its value is
				// exactly "yes"; a missing row leaves it unchecked. Changing Checked here fires
				// ckSaveToCards_CheckedChanged, which enables the mapping group.
				ckSaveToCards.Checked = dr.Read() && dr.GetString("val") == "yes" ? true : false;
			}
			string sickMapping = SqlUtils.ExecuteAndGetString( "select val from ptosettings where name = 'sickmapping'", MainForm.Connection1 );
			string vacationMapping = SqlUtils.ExecuteAndGetString( "select val from ptosettings where name = 'vacationmapping'", MainForm.Connection1 );
			// The secondary and user-field mappings are wrapped in COALESCE so a NULL value comes
			// back as an empty string, which leaves the combo blank.
			string sickMapping2 = SqlUtils.ExecuteAndGetString("select COALESCE(val, '') FROM ptosettings where name='sickmapping2'", MainForm.Connection1);
			string vacationMapping2 = SqlUtils.ExecuteAndGetString("SELECT COALESCE(val, '') FROM ptosettings WHERE name='vacationmapping2'", MainForm.Connection1);
			string userdefmapping1 = SqlUtils.ExecuteAndGetString("SELECT COALESCE(val, '') FROM ptosettings WHERE name='userdefmapping1'", MainForm.Connection1);
			string userdefmapping2 = SqlUtils.ExecuteAndGetString("SELECT COALESCE(val, '') FROM ptosettings WHERE name='userdefmapping2'", MainForm.Connection1);
			// All six combos get the same list of type ids, limited to types with a non-empty
			// description; they are filled before their Text is set below, so the stored value can
			// match an existing item in these drop-down-list boxes.
			SqlUtils.FillCombo( "select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbSickUpdate, string.Empty );
			SqlUtils.FillCombo( "select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbVacationUpdate, string.Empty );
			SqlUtils.FillCombo( "select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbVacationUpdate2, string.Empty );
			SqlUtils.FillCombo( "select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbSickUpdate2, string.Empty );
			SqlUtils.FillCombo( "select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbUserUpdate1, string.Empty );
			SqlUtils.FillCombo( "select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbUserUpdate2, string.Empty );
			cbSickUpdate.Text = sickMapping;
			cbVacationUpdate.Text = vacationMapping; 
			cbSickUpdate2.Text = sickMapping2;
			cbVacationUpdate2.Text = vacationMapping2;
			cbUserUpdate1.Text = userdefmapping1;
			cbUserUpdate2.Text = userdefmapping2;
		}

		private void bSave_Click(object sender, System.EventArgs e)
		{
			// Disabling Save and hiding "Don't Save" keeps the user from starting a second save or
			// closing mid-loop; the progress bar takes the freed space.
			bSave.Enabled = false;
			pbSave.Value = 0;
			bNevermind.Visible = false;
			pbSave.Visible = true;
			Cursor = Cursors.WaitCursor;
			bool errorYo = false;

			try
			{
				// One progress step per edit; for example, 40 edits give a maximum of 40, and the
				// bar is forced full after the card update.
				pbSave.Maximum = changedCells.Count;
				foreach (EmpCell ec in changedCells)
				{
					try
					{
						// UpdateDB returns the new history transaction id, or 0 when none was
						// captured; a comment is attached only when that id is positive and the
						// comment has non-blank text.
						int transID = UpdateDB(ec.empid, ec.colname, ec.val);
						if (ec.comment != null && ec.comment.Trim() != String.Empty && transID > 0)
							AddComment(transID, ec.comment);
					}
					catch(Exception ef)
					{
						// A failing edit is logged and flagged, and the loop goes on with the
						// remaining edits rather than stopping at the first failure.
						errorYo = true;
                        Logger.WriteToLog("A save failed for " + ec.empid + ", " + ec.colname + ", " + ec.val.ToString("F2") + ", " + MainForm.UserName, ef);
					}
					pbSave.Increment(1);
					// Pumps the message queue so the progress bar repaints during the synchronous
					// loop.
					Application.DoEvents();
				}
				if (errorYo)
				{
					// Any failed edit skips the card update, leaves Saved false and reaches the
					// catch below, which shows one error for the whole batch.
					throw new Exception("A save failed.");
				}
				if (ckSaveToCards.Checked) 
				{
					UpdateGPCards();
				}
				pbSave.Value = pbSave.Maximum;
				System.Windows.Forms.Application.DoEvents();
				Saved = true;
			}
			catch(Exception ee)
			{
				Logger.WriteToLog(ee, "Critical manual edit save error");
				VisualUtils.ShowError("Professional PTO encountered a critical error while saving your edits.", "Save Error");

			}
			finally
			{
				pbSave.Visible = false;
				Cursor = Cursors.Default;
			}
			// The dialog closes after both success and failure; callers can tell them apart only
			// through Saved.
			Close();
		}

		private static string EscapeSql(string value)
		{
			// Doubles single quotes so a value can sit inside a quoted SQL literal, and turns null
			// into an empty string; for example, O'Neil becomes O''Neil.
			return value == null ? string.Empty : value.Replace("'", "''");
		}

		private void UpdateGPCards()
		{
			// Defaults for the finally block, which writes these values back even if the reads
			// that would set them never ran.
			string origState = "yes";
			string origVac = null;
			string origSick = null;

			try
			{
				origState = SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'updatecards'", MainForm.Connection1);
				// Delete-then-insert keeps exactly one row per setting name; here the card-update
				// flag is forced to "yes" and the mappings chosen in the dialog are stored in
				// ptosettings for the update that follows.
				SqlUtils.ExecuteNonQuery("delete from ptosettings where name='updatecards'; insert into ptosettings(name, val) VALUES('updatecards', 'yes')", MainForm.Connection1);
				origVac = SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'vacationmapping'", MainForm.Connection1);
				SqlUtils.ExecuteNonQuery("delete from ptosettings where name='vacationmapping'; insert into ptosettings(name, val) VALUES('vacationmapping', '" + EscapeSql(cbVacationUpdate.Text) + "')", MainForm.Connection1);
				origSick = SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'sickmapping'", MainForm.Connection1);
				SqlUtils.ExecuteNonQuery("delete from ptosettings where name='sickmapping'; insert into ptosettings(name, val) VALUES('sickmapping', '" + EscapeSql(cbSickUpdate.Text) + "')", MainForm.Connection1);
				SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'userdefmapping1'", MainForm.Connection1);
				SqlUtils.ExecuteNonQuery("delete from ptosettings where name='userdefmapping1'; insert into ptosettings(name, val) VALUES('userdefmapping1', '" + EscapeSql(cbUserUpdate1.Text) + "')", MainForm.Connection1);
				SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'vacationmapping2'", MainForm.Connection1);
				// The secondary and user-field-2 rows are deleted first and re-inserted only when
				// the combo is not blank, so clearing a combo removes that mapping.
				SqlUtils.ExecuteNonQuery("delete from ptosettings where name='vacationmapping2'", MainForm.Connection1);
				if (cbVacationUpdate2.Text.Trim() != "")
				{
					SqlUtils.ExecuteNonQuery("insert into ptosettings(name, val) VALUES('vacationmapping2', '" + EscapeSql(cbVacationUpdate2.Text) + "')", MainForm.Connection1);
				}
				SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'sickmapping2'", MainForm.Connection1);
				SqlUtils.ExecuteNonQuery("delete from ptosettings where name='sickmapping2'", MainForm.Connection1);
				if (cbSickUpdate2.Text.Trim() != "")
				{
					SqlUtils.ExecuteNonQuery("insert into ptosettings(name, val) VALUES('sickmapping2', '" + EscapeSql(cbSickUpdate2.Text) + "')", MainForm.Connection1);
				}
				SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'userdefmapping2'", MainForm.Connection1);
				SqlUtils.ExecuteNonQuery("delete from ptosettings where name='userdefmapping2'", MainForm.Connection1);
				if (cbUserUpdate2.Text.Trim() != "")
				{
					SqlUtils.ExecuteNonQuery("insert into ptosettings(name, val) VALUES('userdefmapping2', '" + EscapeSql(cbUserUpdate2.Text) + "')", MainForm.Connection1);
				}
				bool foundAdvanced = false;
				try
				{
					// The exists check lets databases without the ptoupdateoptions table fall
					// through to the stored procedure; any row whose option is non-empty and not
					// 'Always' selects the row-by-row path.
					string sqlnow = "if exists(select * from sysobjects where name like 'ptoupdateoptions') select * from ptoupdateoptions where updateoption <> 'Always' and len(updateoption) > 0";
					using(GSSqlDataReader dr = Syvetix.SqlUtils.GetReader(sqlnow, MainForm.Connection1))
					{
						if(dr.Read())
							foundAdvanced = true;
					}
				}
				catch(Exception ee)
				{
					// A failure in this probe is logged and treated as "no advanced options", so
					// the stored procedure still runs.
					Syvetix.GSUtils.Logger.WriteToLog(ee, "Error while trying to determine if this cilent will need an advanced update.");
				}
				// Company 599 always takes the row-by-row path, which also holds the
				// company-specific choice between primary and secondary types.
				if (foundAdvanced || MainForm.settings.CompanyID == 599) 
				{
					DoAdvancedGPUpdate();
				}
				else 
				{
					using(SqlCommand cmd = new SqlCommand()) 
					{
						cmd.Connection = MainForm.Connection1;
						// The timeout is set to 600 seconds, far above the default, because this
						// procedure updates every employee card in one call.
						cmd.CommandTimeout = 600; // 10 minutes, which should be a reasonable time considering the size of some of our bigger clients.
						cmd.CommandText = "ptoupdatecards";
						cmd.CommandType = CommandType.StoredProcedure;
						cmd.ExecuteNonQuery();
					}
				}
			}
			catch(Exception ee)
			{
				Syvetix.GSUtils.Logger.WriteToLog(ee, "Error updating employee cards.");
				// Card update errors stop here: they are logged and shown but not rethrown, so
				// bSave_Click still marks the save done.
				Syvetix.GSUtils.VisualUtils.ShowError("An error occured while attempting to update the employee cards.  Please make sure that you have previously mapped Professional PTO types to Great Plains sick and vacation amounts.  If this error persists, please contact Syvetix Support.", "Error Updating");
			}
			finally 
			{
				// Only the card-update flag and the two primary mappings are written back; the
				// user-field and secondary mappings keep the values chosen in this dialog.
				SqlUtils.ExecuteNonQuery("update ptosettings set val = '"+EscapeSql(origState)+"' where name like 'updatecards'", MainForm.Connection1);
				SqlUtils.ExecuteNonQuery("update ptosettings set val = '"+EscapeSql(origVac)+"' where name like 'vacationmapping'", MainForm.Connection1);
				SqlUtils.ExecuteNonQuery("update ptosettings set val = '"+EscapeSql(origSick)+"' where name like 'sickmapping'", MainForm.Connection1);
			}
		}

		private void DoAdvancedGPUpdate() 
		{
			reductions = AccrualOptions.GetReductions();
			Hashtable htOptions = new Hashtable();

			// Maps each PTO code id to its update option; Hashtable.Add throws if the same code
			// appears twice, which would end the whole advanced update.
			using(GSSqlDataReader dr = SqlUtils.GetReader("select * from ptoupdateoptions", MainForm.Connection1)) 
			{
				while(dr.Read()) 
				{
					htOptions.Add(dr.GetString("ptocodeid"), dr.GetString("updateoption"));
				}
			}
			// One row per employee: the balance table holds a column per PTO type id, read below
			// by using a combo's type id as the column name, joined to the payroll employee row
			// for the hire and benefit-adjusted dates.
			string sql = "select bal.*, emp.STRTDATE, emp.BENADJDATE from ptoempav bal inner join UPR00100 emp on emp.EMPLOYID = bal.EMPLOYID";
			using(GSSqlDataReader dr = SqlUtils.GetReader(sql, MainForm.Connection1)) 
			{
				while(dr.Read()) 
				{							
					DateTime hiredate = dr.GetDate("STRTDATE");
					DateTime adjhire = dr.GetDate("BENADJDATE");
					string empid = dr.GetString("employid");
					string vacPTOTypeToCheck = null;
					decimal vacBalance = 0;
					try 
					{
						// The type id picked here also decides which code's update option applies;
						// a blank primary mapping leaves the type null, and the employee's
						// vacation is then skipped.
						if (cbVacationUpdate.Text.Length > 0) 
						{
							vacPTOTypeToCheck = cbVacationUpdate.Text;
							vacBalance = dr.GetDecimal(vacPTOTypeToCheck);
							if (MainForm.settings.CompanyID == 599) 
							{
								if (cbVacationUpdate2.Text.Length > 0) 
								{
									decimal amt2 = dr.GetDecimal(cbVacationUpdate2.Text);
									// For company 599 the secondary type wins when its balance is
									// higher. When both balances are zero or below, the type whose
									// latest SchedAccrual is more recent wins instead. For
									// example, 5 and 8 picks the secondary; 0 and -2 compares
									// accrual dates.
									if (amt2 > vacBalance || (amt2 <= 0 && vacBalance <= 0)) 
									{
										if (amt2 <= 0 && vacBalance <= 0) 
										{
											DateTime voMaxo = DateTime.MinValue;
											DateTime winMax = DateTime.MinValue;
											SqlCommand cmdFindMax = new SqlCommand();
											// Runs on the second connection while the reader over
											// balances stays open on the first.
											cmdFindMax.Connection = MainForm.Connection2;
											cmdFindMax.CommandText = "select max(transdate) from ptotransactionhistory where empid = @empid and transtype = 'SchedAccrual' and ptotypeid = @vacType";
											cmdFindMax.Parameters.AddWithValue("@empid", empid);
											cmdFindMax.Parameters.AddWithValue("@vacType", cbVacationUpdate.Text);
											MathUtils.TryDate(cmdFindMax.ExecuteScalar().ToString(), out voMaxo);
											cmdFindMax.Parameters["@vacType"].Value = cbVacationUpdate2.Text;
											MathUtils.TryDate(cmdFindMax.ExecuteScalar().ToString(), out winMax);
											if (winMax > voMaxo) 
											{
												vacPTOTypeToCheck = cbVacationUpdate2.Text;
												vacBalance = amt2;
											}
										}
										else 
										{
											vacPTOTypeToCheck = cbVacationUpdate2.Text;
											vacBalance = amt2;
										}
									}
								}
							}
							else 
							{
								// Other companies fall back to the secondary type only when the
								// primary balance is exactly zero; for example, 0 and 8 gives 8
								// from the secondary type, but 0.5 and 8 keeps 0.5.
								if (vacBalance == 0 && cbVacationUpdate2.Text.Length > 0) 
								{
									vacBalance = dr.GetDecimal(cbVacationUpdate2.Text);
									vacPTOTypeToCheck = cbVacationUpdate2.Text;
								}
							}
						}
					} 
					catch(Exception ee) 
					{
						// A lookup failure is logged and the employee continues with whatever type
						// and balance were set before the error.
						Logger.WriteToLog("Error while trying to determine the PTO Code that was appropriate for using with " + empid + "'s Vacation Time", ee);
					}
					string sickPTOTypeToCheck = null;
					decimal sickBalance = 0;
					try 
					{
						if (cbSickUpdate.Text.Length > 0) 
						{
							sickPTOTypeToCheck = cbSickUpdate.Text;
							sickBalance = dr.GetDecimal(sickPTOTypeToCheck);
							if (MainForm.settings.CompanyID == 599) 
							{
								if (cbSickUpdate2.Text.Length > 0) 
								{
									decimal amt2 = dr.GetDecimal(cbSickUpdate2.Text);
									// Sick time for company 599 only compares balances; there is
									// no date tie-break as for vacation.
									if (amt2 > sickBalance) 
									{
										sickPTOTypeToCheck = cbSickUpdate2.Text;
										sickBalance = amt2;
									}
								}
							}
							else 
							{
								if (sickBalance == 0 && cbSickUpdate2.Text.Length > 0) 
								{
									sickBalance = dr.GetDecimal(cbSickUpdate2.Text);
									sickPTOTypeToCheck = cbSickUpdate2.Text;
								}
							}
						}
					}
					catch(Exception ee) 
					{
						Logger.WriteToLog("Error while trying to determine the PTO Code that was appropriate for using with " + empid + "'s Sick Time", ee);
					}
					// A null or empty code means no qualifying transaction was found, and this
					// employee's vacation balance is not pushed.
					string vacPTOCodeToUpdate = GetPTOCodeThatLastUpdatedType(vacPTOTypeToCheck, empid);
					if (vacPTOCodeToUpdate != null && vacPTOCodeToUpdate != string.Empty) 
					{
						// Codes without a row in ptoupdateoptions are treated as "Always", which
						// pushes the current balance as-is.
						string opt = "Always";
						if (htOptions.Contains(vacPTOCodeToUpdate) ) 
						{
							opt = (string)htOptions[vacPTOCodeToUpdate];
						}
						PerformUpdate(empid, vacPTOTypeToCheck, "VAC", vacBalance, opt, hiredate, adjhire);
					}
					string sickPTOCodeToUpdate = GetPTOCodeThatLastUpdatedType(sickPTOTypeToCheck, empid);
					if (sickPTOCodeToUpdate != null && sickPTOCodeToUpdate != string.Empty) 
					{
						string opt = "Always";
						if (htOptions.Contains(sickPTOCodeToUpdate) ) 
						{
							opt = (string)htOptions[sickPTOCodeToUpdate];
						}
						PerformUpdate(empid, sickPTOTypeToCheck, "SICK", sickBalance, opt, hiredate, adjhire);
					}
				}
			}
		}

		private void PerformUpdate(string empid, string ptotype, string gptypetoupdate, decimal curbalance, string supdateoption, DateTime hiredate, DateTime adjhire) 
		{
			// Enum.Parse throws on an option name that is not an UpdateChoices member; the
			// exception ends the whole advanced run and is caught in UpdateGPCards.
			UpdateChoices uc = (UpdateChoices)Enum.Parse(typeof(UpdateChoices), supdateoption);
			decimal newValue = 0;
			SqlCommand cmd;
			switch(uc) 
			{
				case UpdateChoices.Never:
					Logger.WriteToLog("I will not be updating " + ptotype + " for " + empid + " because it was a never-update code.");
					return;
				case UpdateChoices.Always:
					Logger.WriteToLog("I will be updating " + ptotype + " for " + empid + " because it was an always-update type.");
					// Always uses the balance already chosen by DoAdvancedGPUpdate; the other
					// choices look a balance up again from transaction history.
					newValue = curbalance;
					break;
				case UpdateChoices.CalendarYear:
					Logger.WriteToLog("I will be updating " + ptotype + " for " + empid + " with the first balance after the most recent calendar year");
					newValue = GetLastBalanceAfter(empid, ptotype, new DateTime(DateTime.Now.Year, 1, 1));
					break;
				case UpdateChoices.Anniversary:
				case UpdateChoices.AdjustedAnniversary:
					// The adjusted date is used only if it is later than 1 Jan 1950; otherwise the
					// plain hire date applies. The date is moved into the current year and stepped
					// back a year if still ahead. Hired in September and run in March, the
					// anniversary used is last September.
					DateTime d = (uc == UpdateChoices.AdjustedAnniversary && adjhire > new DateTime(1950, 1, 1) ? adjhire : hiredate);
					d = d.AddYears(DateTime.Now.Year - d.Year);
					if (d > DateTime.Now)
						d = d.AddYears(-1);

					Logger.WriteToLog("I will be updating " + ptotype + " for " + empid + " with the first balance after their most recent hire date (" + d.ToShortDateString() + ")");
					newValue = GetLastBalanceAfter(empid, ptotype, d);
					break;
			}
			// -1 is the "nothing found" result from GetLastBalanceAfter; such employees are left
			// unchanged.
			if (newValue == -1) 
			{
				Logger.WriteToLog("I have no idea what time to give " + empid + " for " + ptotype + ", so i'm just gonna skip updating them.");
				return;
			}
			Logger.WriteToLog("I've decided to update " + empid + " with " + newValue + " hours of " + gptypetoupdate + " from PTO's " + ptotype + " balance.");
			// Hours are stored times 100 in the payroll columns; for example, 12.5 hours is
			// written as 1250.
			newValue *= 100;

			// Maps the internal SICK/VAC label to the payroll column name; any value other than
			// "SICK" goes to the vacation column.
			if (gptypetoupdate == "SICK")
				gptypetoupdate = "SIKTIMAV";
			else 
				gptypetoupdate = "VACAVLBL";

			// The column name is one of two fixed strings, so only the value and employee id need
			// parameters.
			cmd = new SqlCommand("UPDATE UPR00100 SET " + gptypetoupdate.ToUpper() + "= @valToUpdate where EMPLOYID = @empid", MainForm.Connection2);
			cmd.Parameters.AddWithValue("@valToUpdate", newValue);
			cmd.Parameters.AddWithValue("@empid", empid);
			string parameterData = string.Empty;
			foreach (SqlParameter param in cmd.Parameters)
			{
				parameterData = parameterData + "\nParam:" + param.ParameterName + "\tValue:" + param.Value;
			}
			Logger.WriteToLog("\tAbout to update employee using sql:\r\n\t" + cmd.CommandText + parameterData);
			cmd.ExecuteNonQuery();

			// With the HR module, vacation is also written to the HR time-code rows for 'VAC',
			// using the same scaled value; a failure there is logged and does not stop the rest.
			if(MainForm.Module == IntegrationModule.HR && gptypetoupdate == "VACAVLBL")
			{
				cmd.CommandText = "UPDATE TATM1030 SET HOURSAVAILABLE_I = @valToUpdate where EMPID_I = @empid and TIMECODE_I in ('VAC')";
				Logger.WriteToLog("Client is running HR module; will be updating HR cards as well using:" + cmd.CommandText);
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch(Exception ee)
				{
					Logger.WriteToLog(ee, "Error while updating HR for employee " + empid);
				}
			}

			decimal themRed = 0;
			// Looked up after the rename above, so keys use the payroll column names.
			if (reductions.Contains(empid, gptypetoupdate)) 
			{
				themRed = (decimal)reductions[empid, gptypetoupdate];
				Logger.WriteToLog("\tEmployee " + empid + " had a reduction of " + themRed + " for DynGP Type " + gptypetoupdate);
			}
			decimal withDaReduction = newValue + (themRed * 100);
			try 
			{
				// The exists guard skips databases without the UPR10202 table; errors are logged,
				// not thrown.
				cmd.CommandText = "if exists(select * from sysobjects where name like 'UPR10202') UPDATE UPR10202 SET " + gptypetoupdate.ToUpper() + "= @valToUpdate where EMPLOYID = @empid";
				Logger.WriteToLog("\tAbout to update check temp table using sql:\r\n\t" + cmd.CommandText + parameterData);
				cmd.ExecuteNonQuery();
			}
			catch (Exception ee)
			{
				Logger.WriteToLog(ee, "Error updating checks using sql\r\n" + cmd.CommandText + parameterData);
			}
		}

		private decimal GetLastBalanceAfter(string empid, string ptotype, DateTime date) 
		{
			// Drops the time part so transactions made earlier on the start day still count.
			date = date.Date;
			// Takes the earliest qualifying transaction on or after the date; its hoursbalance is
			// the balance right after that point.
			SqlCommand cmd = new SqlCommand("select top 1 hoursbalance, transdate, transactionid from ptotransactionhistory where empid = @empid and ptotypeid = @ptotype and transdate >= @transdate and transtype in ('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj') order by transdate", MainForm.Connection2);
			cmd.Parameters.AddWithValue("@empid", empid);
			cmd.Parameters.AddWithValue("@ptotype", ptotype);
			cmd.Parameters.AddWithValue("@transdate", date);
			decimal myValue = 0;
			DateTime theDate = DateTime.MinValue;
			int transID = 0;
			using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader())
			{
				if (dr.Read())
				{
					theDate = dr.GetDate(1);
					transID = dr.GetInt("transactionid");
					myValue = dr.GetDecimal(0);
				}
			}
			DateTime firstAccrDate = DateTime.MinValue;
			// Finds the first accrual-type transaction ever (PTOEdit excluded) and drops the date
			// parameter, which this query does not use.
			cmd.CommandText = "select min(transdate) from ptotransactionhistory where empid = @empid and ptotypeid = @ptotype and transtype in ('PTOAccrual', 'PTOReduction', 'MaxAdjustment', 'CarryOverAdj') ";
			cmd.Parameters.Remove(cmd.Parameters["@transdate"]);
			using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader())
			{
				if (dr.Read())
				{
					firstAccrDate = dr.GetDate(0);
				}
			}
			// The found balance is used only if a row exists and it is not the employee's very
			// first accrual; otherwise the code falls back to the latest PTOEdit by one fixed user
			// id.
			if (theDate != DateTime.MinValue && firstAccrDate != theDate) 
			{
				Logger.WriteToLog("I'm going to use a balance of " + myValue + " for employee " + empid + "'s " + ptotype + " from transaction #" + transID);
				return myValue;
			}
			else 
			{
				cmd.CommandText = "select top 1 hoursbalance, hours from ptotransactionhistory where empid = @empid and ptotypeid = @ptotype and userid = 'grshades' and transtype in ('PTOEdit') order by transdate desc";
				using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader()) 
				{
					if (dr.Read()) 
					{
						decimal startingValue = 0;
						startingValue = dr.GetDecimal(0);
						Logger.WriteToLog("After being unable to find any relevant accruals, we're going to use an initial balance of " + startingValue.ToString() + " for employee " + empid + "'s " + ptotype + ".");
						// For company 14719 on the two catalog names checked, the edit's hours
						// column replaces its balance.
						if (MainForm.settings.CompanyID == 14719)
						{
							if (MainForm.DBCatalog.Trim().ToUpper() == "ZENNELIA" || MainForm.DBCatalog.Trim().ToUpper() == "IMPERIAL_ZENNELIA")
							{
								startingValue = dr.GetDecimal(1);
								Logger.WriteToLog("Modified amount for Company 14719 to be " + startingValue + " (initial imports hours not hoursavailable)");
							}
						}
						return startingValue;
					}
					else 
					{
						// Neither source had a row; PerformUpdate reads -1 as "skip this
						// employee".
						return -1;
					}

				}
			}
		}

		private string GetPTOCodeThatLastUpdatedType(string ptotype, string empid) 
		{
			if(ptotype != null && ptotype != string.Empty) 
			{
				// The query has no ORDER BY, so "top 1" returns whichever matching row the server
				// yields first; null comes back for an empty type or no rows.
				SqlCommand cmd = new SqlCommand("select top 1 ptocodeid from ptotransactionhistory where empid = @empid and ptotypeid = @typeid and transtype in ('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj')", MainForm.Connection2);
				cmd.Parameters.AddWithValue("@empid", empid);
				cmd.Parameters.AddWithValue("@typeid", ptotype);
				using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader()) 
				{
					if (dr.Read()) 
					{
						return dr.GetString("ptocodeid");
					}
				}

			}
			return null;
		}

		private int UpdateDB(string empid, string type, decimal newvalue)
		{
			int transID = 0;
			using (SqlCommand cmdSave = new SqlCommand())
			{
				cmdSave.Connection = MainForm.Connection1;
				cmdSave.CommandType = CommandType.Text;
				cmdSave.CommandText = "SELECT COUNT(*) FROM PTOEMPAV WHERE EMPLOYID=@empid";
				cmdSave.Parameters.AddWithValue("@empid", empid.Trim().ToUpper());
				// A zero count means the employee has no balance row yet, so a PTOEdit history row
				// is inserted directly with the amount as both hours and balance.
				int foundIt = (int)cmdSave.ExecuteScalar();

				// nope, it's a new one so hop to it!
				if(foundIt == 0)
				{
					cmdSave.CommandText = "INSERT INTO ptotransactionhistory(transtype, transdate, empid, ptotypeid, ptocodeid, ptoscheduleid, workcode, amountpaid, hours, days, weeks, hoursbalance, daysbalance, weeksbalance, userid) VALUES('PTOEdit', GetDate(), @empid, @type, '','','','0', @amount, '0','0', @amount, '0','0', @userid); Select @transid = @@identity;";
					cmdSave.Parameters.AddWithValue("@type", type);
					cmdSave.Parameters.AddWithValue("@amount", newvalue);
					cmdSave.Parameters.AddWithValue("@userid", MainForm.UserName.Trim());
					cmdSave.Parameters.Add("@transid", SqlDbType.Int);
					cmdSave.Parameters["@transid"].Direction = ParameterDirection.Output;
					// save it
					cmdSave.ExecuteNonQuery();
					// The new identity is read from the output parameter; TryInt leaves transID at
					// 0 if the value cannot be parsed.
					MathUtils.TryInt(cmdSave.Parameters["@transid"].Value.ToString(), out transID);
				}
				// Clears the insert parameters so the procedure call below starts from a fresh
				// set.
				cmdSave.Parameters.Clear();
				// The type id becomes the name of a procedure parameter, so everything but word
				// characters is removed first; for example, "VAC-1" becomes @VAC1.
				string safeType = type == null ? string.Empty : System.Text.RegularExpressions.Regex.Replace(type, @"[^\w]", "");
				cmdSave.CommandText = "EXEC ptoupdatepto @empid = @emp, @" + safeType + " = @amount, @userid = @user; Select @transid = @@identity; ";
				cmdSave.Parameters.AddWithValue("@emp", empid.Trim().ToUpper());
				cmdSave.Parameters.AddWithValue("@amount", newvalue);
				cmdSave.Parameters.AddWithValue("@user", MainForm.UserName.Trim());
				cmdSave.Parameters.AddWithValue("@transid", 0);
				cmdSave.Parameters["@transid"].Direction = ParameterDirection.InputOutput;
				try
				{
					cmdSave.ExecuteNonQuery();
					// For an employee inserted above, the transaction id from the insert is kept;
					// only an existing employee takes the id from this call.
					if (foundIt != 0)
					{
						MathUtils.TryInt(cmdSave.Parameters["@transid"].Value.ToString(), out transID);
					}
				}
				catch (Exception ee)
				{
					string p = "";
					foreach (SqlParameter sqlp in cmdSave.Parameters)
					{
						p = p + sqlp.ParameterName + ": " + sqlp.Value.ToString() + "\r\n";
					}
					Logger.WriteToLog(String.Format("Could not save edit... parameters: {0}", p), ee);
					// After logging every parameter, the error is rethrown so bSave_Click counts
					// this edit as failed.
					throw;
				}

			}
			return transID;
		}

		private void AddComment(int transid, string comment)
		{
			using (SqlCommand cmdSave = new SqlCommand())
			{
				cmdSave.Connection = MainForm.Connection1;
				cmdSave.CommandType = CommandType.Text;
				cmdSave.CommandText = "INSERT INTO ptoeditcomments(transactionid, comment) VALUES(@transid, @comment) ";
				cmdSave.Parameters.AddWithValue("@transid", transid);
				cmdSave.Parameters.AddWithValue("@comment", comment);
				try
				{
					// save it
					cmdSave.ExecuteNonQuery();
				}
				catch (Exception ee)
				{
					// A failed comment is only logged, so it never marks the edit as failed.
					Logger.WriteToLog("Error saving comment for Edit", ee);
				}
			}
		}

		private void ckSaveToCards_CheckedChanged(object sender, System.EventArgs e)
		{
			// The mapping controls are usable only while the card update is requested; their
			// values are read only when it runs.
			groupMappings.Enabled = ckSaveToCards.Checked;
		}

		private void bNevermind_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void linkAdvanced_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the accrual options dialog modally; these options decide in UpdateGPCards
			// whether the row-by-row path runs.
			AccrualOptions ao = new AccrualOptions(MainForm.Connection1, true);
			ao.ShowDialog();
		}
	}
}
