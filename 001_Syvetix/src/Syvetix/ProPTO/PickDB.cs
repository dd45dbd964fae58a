/*
 * A wizard page that lists the company databases held in the shared wizard state and lets the user
 * check some and choose Payroll or HR integration. On Process it works through the checked
 * databases in order, connecting to each with the server and password from the state, running the
 * install script and then saving the chosen module. WizSetupPage must run first: it fills the list
 * and disables both Process and Next. The item-check handler then turns Process on or off, and
 * Next is enabled only when every checked database succeeds or when the user confirms the skip
 * link.
 */
namespace Syvetix.ProPTO
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
    using Syvetix.WizardControl;
    using System.Data.SqlClient;
    using System.Data;

    public class PickDB : Syvetix.WizardControl.WizardPage
	{
        private Button bProcess;
        private Label instructions;
        private CheckedListBox lbxGPDatabases;
        /// <summary>
        /// Read-only, borderless text box used as the status line; black text means progress or
        /// success, red means failure.
        /// </summary>
        private TextBox err;
        private LinkLabel llbSkip;
        /// <summary>
        /// Shows how far SetupDb has read through the script file; reset to zero after each run,
        /// whether it succeeds or fails.
        /// </summary>
        private ProgressBar progDB;
        private System.Windows.Forms.RadioButton rbPayroll;
        private System.Windows.Forms.RadioButton rbHR;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PickDB()
		{
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.WizDescription = "Select companies to work with Professional PTO";
            this.WizTitle = "Company Setup";
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.instructions = new System.Windows.Forms.Label();
            this.bProcess = new System.Windows.Forms.Button();
            this.lbxGPDatabases = new System.Windows.Forms.CheckedListBox();
            this.err = new System.Windows.Forms.TextBox();
            this.llbSkip = new System.Windows.Forms.LinkLabel();
            this.rbPayroll = new System.Windows.Forms.RadioButton();
            this.rbHR = new System.Windows.Forms.RadioButton();
            this.progDB = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // instructions
            // 
            this.instructions.Location = new System.Drawing.Point(8, 8);
            this.instructions.Name = "instructions";
            this.instructions.Size = new System.Drawing.Size(392, 32);
            this.instructions.TabIndex = 24;
            this.instructions.Text = "Check each company database you wish to include, specify the type of integration" +
                ", and press \'Process\' to continue.";
            // 
            // bProcess
            // 
            this.bProcess.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bProcess.Location = new System.Drawing.Point(128, 152);
            this.bProcess.Name = "bProcess";
            this.bProcess.Size = new System.Drawing.Size(75, 24);
            this.bProcess.TabIndex = 27;
            this.bProcess.Text = "Process";
            this.bProcess.Click += new System.EventHandler(this.bGo_Click);
            // 
            // lbxGPDatabases
            // 
            this.lbxGPDatabases.CheckOnClick = true;
            this.lbxGPDatabases.Location = new System.Drawing.Point(8, 48);
            this.lbxGPDatabases.Name = "lbxGPDatabases";
            this.lbxGPDatabases.Size = new System.Drawing.Size(392, 94);
            this.lbxGPDatabases.TabIndex = 28;
            this.lbxGPDatabases.SelectedIndexChanged += new System.EventHandler(this.lbxGPDatabases_SelectedIndexChanged);
            this.lbxGPDatabases.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ItemWillBeChecked);
            // 
            // err
            // 
            this.err.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.err.BackColor = System.Drawing.SystemColors.Control;
            this.err.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.err.Location = new System.Drawing.Point(8, 208);
            this.err.Multiline = true;
            this.err.Name = "err";
            this.err.ReadOnly = true;
            this.err.Size = new System.Drawing.Size(392, 48);
            this.err.TabIndex = 29;
            // 
            // llbSkip
            // 
            this.llbSkip.Location = new System.Drawing.Point(8, 192);
            this.llbSkip.Name = "llbSkip";
            this.llbSkip.Size = new System.Drawing.Size(184, 16);
            this.llbSkip.TabIndex = 30;
            this.llbSkip.TabStop = true;
            this.llbSkip.Text = "I have already completed this step";
            this.llbSkip.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbSkip_LinkClicked);
            // 
            // rbPayroll
            // 
            this.rbPayroll.Checked = true;
            this.rbPayroll.Location = new System.Drawing.Point(16, 146);
            this.rbPayroll.Name = "rbPayroll";
            this.rbPayroll.Size = new System.Drawing.Size(104, 16);
            this.rbPayroll.TabIndex = 31;
            this.rbPayroll.TabStop = true;
            this.rbPayroll.Text = "Payroll Module";
            // 
            // rbHR
            // 
            this.rbHR.Location = new System.Drawing.Point(16, 168);
            this.rbHR.Name = "rbHR";
            this.rbHR.Size = new System.Drawing.Size(104, 16);
            this.rbHR.TabIndex = 32;
            this.rbHR.Text = "HR Module";
            // 
            // progDB
            // 
            this.progDB.Location = new System.Drawing.Point(208, 160);
            this.progDB.Name = "progDB";
            this.progDB.Size = new System.Drawing.Size(184, 16);
            this.progDB.TabIndex = 33;
            // 
            // PickDB
            // 
            this.Controls.Add(this.progDB);
            this.Controls.Add(this.rbHR);
            this.Controls.Add(this.rbPayroll);
            this.Controls.Add(this.llbSkip);
            this.Controls.Add(this.err);
            this.Controls.Add(this.lbxGPDatabases);
            this.Controls.Add(this.bProcess);
            this.Controls.Add(this.instructions);
            this.Name = "PickDB";
            this.Size = new System.Drawing.Size(408, 256);
            this.Load += new System.EventHandler(this.PickDB_Load_1);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        /// <summary>
        /// Runs ProPTOScript.sql from the state's installpath against con as separate batches, with
        /// every line that trims to "go" (in any case) ending a batch. Lines are joined with a
        /// leading CR/LF, and a batch is sent only when its "go" line is reached, so text after the
        /// last "go" is never executed. Exceptions from ExecuteNonQuery pass straight to the
        /// caller.
        /// </summary>
        private void SetupDb(SqlConnection con)
        {
            // need to pull the script from the ProPTOScript.sql using the FullPath in the state and execute
            //
            string FullPath = ((MyState)State).installpath + "\\ProPTOScript.sql";
            StreamReader scriptfile = new StreamReader(FullPath);
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            // Each batch may run for up to 120 seconds before ADO.NET times it out.
            cmd.CommandTimeout = 120;
            cmd.CommandType = CommandType.Text;
            string line = "";
            string commandText = "";
            while ((line = scriptfile.ReadLine()) != null)
            {
                try
                {
                    // The maximum is 110% of the file length, so the bar stops short of full; a
                    // 1000-byte file gives Maximum 1100. Position is that of the underlying
                    // stream, which moves by whole buffer reads rather than by line. Any error
                    // from setting the bar is swallowed so that it cannot stop the script.
                    this.progDB.Maximum = (int)(scriptfile.BaseStream.Length*1.10);
                    this.progDB.Value = (int)scriptfile.BaseStream.Position;
                }
                catch {}
                // Only a line that is "go" by itself counts as a separator; a line such as "go --
                // end" is added to the batch text.
                if (line.Trim().ToLower() == "go")
                {
                    cmd.CommandText = commandText;
                    cmd.ExecuteNonQuery();
                    commandText = "";
                    continue;
                }
                commandText += ("\r\n" + line);
            }
            scriptfile.Close();
        }

        private void bQuit_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Registers xp_RunPTO, backed by ExtendedProc.dll, through sp_addextendedproc on the given
        /// connection. Any failure is rethrown as a plain Exception that keeps only the message.
        /// </summary>
        private void Register_xp_RunPTO(SqlConnection conn)
        {
            string sql = "sp_addextendedproc 'xp_RunPTO', 'ExtendedProc.dll'";
            SqlCommand cmd = new SqlCommand(sql, conn);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception r)
            {
                throw new Exception(r.Message);
            }
        }

        /// <summary>
        /// Copies matching files from appPath to sqlPath, overwriting any that already exist.
        /// </summary>
        private void Copyxp_RunPTOFiles(string appPath, string sqlPath)
        {
            string[] Files = Directory.GetFiles(appPath);
            string filename;
            foreach (string Path in Files)
            {
                filename = System.IO.Path.GetFileName(Path);
                // && binds tighter than ||, so the file matches if it starts with "ExtendedProc",
                // or if it starts with "msvc" and also ends with "71.dll". For example,
                // ExtendedProc.pdb and msvcr71.dll are copied, but msvcrt.dll is not.
                if (filename.StartsWith("ExtendedProc") || filename.StartsWith("msvc") && filename.EndsWith("71.dll"))
                {
                    File.Copy(appPath + "\\" + filename, sqlPath + "\\" + filename, true);
                    // Resets the copy's attributes to Normal, so read-only or other flags carried
                    // over from the source are cleared.
                    File.SetAttributes(sqlPath + "\\" + filename, System.IO.FileAttributes.Normal);
                }
            }
        }

		/// <summary>
		/// Called when the wizard moves to this page. It rebuilds the list from state.databases
		/// with every item unchecked, so any checks from an earlier visit are lost. Process and
		/// Next therefore start disabled until the user checks an item or uses the skip link.
		/// </summary>
		public override void WizSetupPage(NavigationDirection nd)
		{
            bProcess.Enabled = false;
            WizButtonsDisableNext();
            	
			MyState state = (MyState) State;
            this.lbxGPDatabases.Items.Clear();
            foreach (string db in state.databases)
            {
                this.lbxGPDatabases.Items.Add(db, false);
            }
            err.Text = "";
		}

        /// <summary>
        /// In one batch, drops xp_RunPTO from master if it exists, then runs DBCC extendedproc
        /// (FREE) to unload that DLL from SQL Server. Errors are rethrown with the original message
        /// and inner exception.
        /// </summary>
        private void Unregister_xp_RunPTO(SqlConnection conn)
        {
            string sql = "if exists (select * from master.dbo.sysobjects where id = object_id(N'[master].[dbo].[xp_RunPTO]'))";
            sql += "BEGIN ";
            sql += "USE master ";
            sql += "exec [dbo].sp_dropextendedproc 'xp_RunPTO'";
            sql += "END ";
            sql += " exec(' dbcc extendedproc (free)')";
            SqlCommand cmd = new SqlCommand(sql, conn);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception x)
            {
                throw new Exception(x.Message, x.InnerException);
            }
        }

        /// <summary>
        /// Shows message in red and restores the normal cursor.
        /// </summary>
        private void ShowErr(string message)
        {
            err.ForeColor = Color.Red;
            err.Text = message;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Processes the checked databases one at a time, using a wait cursor throughout. The first
        /// failure, whether in connecting, running the script or saving the module, shows its own
        /// red message, resets the bar and cursor, and returns. Databases handled before the
        /// failure stay set up, and Next stays disabled.
        /// </summary>
        private void bGo_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            err.Text = "Processing...";
            err.ForeColor = Color.Black;
            string server = ((MyState)this.State).server;
            string sa_password = ((MyState)this.State).password;
            foreach (string db in this.lbxGPDatabases.CheckedItems)
            {
                SqlConnection conn = null;
                try
                {
                    // A failure here returns before the try/finally below, so there is no
                    // connection for it to close.
                    conn = ProPTOCustom.ConnectToMachine(server, db, sa_password);
                }
                catch (Exception z)
                {
                    err.ForeColor = Color.Red;
                    err.Text = "An error occured while connecting to the company database ('" + db + "'). More information: " + z.Message;
                    progDB.Value = 0;
                    this.Cursor = Cursors.Default;
                    return;
                }
                try
                {
                    // The script runs first, and the module setting is written only after the
                    // script succeeds. A script error therefore falls through to the outer handler
                    // with the installation message.
                    SetupDb(conn);
                    try
                    {
                        if (rbPayroll.Checked)
                        {
                            SetIntegrationModule(conn, "P");
                        }
                        else
                        {
                            SetIntegrationModule(conn, "H");
                        }
                    }
                    catch (Exception t)
                    {
                        err.ForeColor = Color.Red;
                        err.Text = "An error occured while saving the Integration Module " + t.Message;
                        progDB.Value = 0;
                        this.Cursor = Cursors.Default;
                        return;
                    }
                }
                catch (Exception w)
                {
                    err.ForeColor = Color.Red;
                    err.Text = "An error occured while installing the Professional PTO Server. More information: " + w.Message;
                    progDB.Value = 0;
                    this.Cursor = Cursors.Default;
                    return;
                }
                finally
                {
                    // Runs on success and on each early return inside the try, so every opened
                    // connection gets closed.
                    conn.Close();
                }
            }
            this.Cursor = Cursors.Default;
            this.progDB.Value = 0;
            // Clears the highlighted row only; the check marks remain.
            this.lbxGPDatabases.ClearSelected();
            err.ForeColor = Color.Black;
            err.Text = "Company Setup was successful.  Please click 'Next'.";
            ((MyState)this.State).failed = false;
            // Reached only after every checked database succeeds, and it is the only place this
            // page sets failed to false.
            WizButtonsEnableNext();
        }

        /// <summary>
        /// Replaces the 'module' row in ptosettings in one two-statement batch, so at most one
        /// module row remains. The value is upper-cased; this page passes "P" for Payroll and "H"
        /// for HR.
        /// </summary>
        private void SetIntegrationModule(SqlConnection conn, string module)
        {

            string sql;
            // kill off any previous setting for this particular key and make new one
            sql = "DELETE FROM ptosettings where name = 'module'";
            sql += " INSERT INTO ptosettings(name,val) VALUES('module',@module)";
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.Add("@module", module.ToUpper());
            cmd.ExecuteNonQuery();
        }

        private void GrantPermission_xp_RunPTO(SqlConnection conn)
        {
            string sql = " USE DYNAMICS";
            sql += " DECLARE @uname VARCHAR(50)";
            sql += " DECLARE @uid VARCHAR(50)";
            sql += " DECLARE cur CURSOR FOR(";
            sql += " SELECT sl.name, su.name FROM DYNAMICS.dbo.sysusers su";
            sql += " INNER JOIN sysmembers sm on sm.memberuid = su.uid";
            sql += " INNER JOIN sysusers su2 on su2.uid = sm.groupuid";
            sql += " INNER JOIN master.dbo.syslogins sl on sl.sid = su.sid";
            sql += " WHERE su2.name = 'DYNGRP')";
            sql += " USE master";
            sql += " OPEN cur";
            sql += " FETCH NEXT FROM cur INTO @uname, @uid";
            sql += " PRINT @@FETCH_STATUS";
            sql += " WHILE(@@FETCH_STATUS <> -1)";
            sql += " BEGIN";
            sql += " IF NOT EXISTS(SELECT name FROM sysusers WHERE name = @uname)";
            sql += " BEGIN";
            sql += " EXEC('sp_adduser '''+@uname+''','''+@uname+'''')";
            sql += " END";
            sql += "	EXEC('GRANT EXEC ON master.dbo.xp_RunPTO TO ['+@uid+']')";
            sql += " FETCH NEXT FROM cur INTO @uname, @uid";
            sql += " END";
            sql += " DEALLOCATE cur";
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Replaces the 'ptocalcpath' setting with the folder plus "\ProPTOCalculator.exe"; for
        /// example, C:\App becomes C:\App\ProPTOCalculator.exe.
        /// </summary>
        private void StorePTOCalcPath(SqlConnection conn, string PTOCalcPath)
        {
             string sql;
            sql = "DELETE FROM ptosettings WHERE name='ptocalcpath'";
            sql += "INSERT INTO ptosettings(name,val)";
            sql += "VALUES('ptocalcpath',@calcpath)";

            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.Add("@calcpath", PTOCalcPath + "\\ProPTOCalculator.exe");
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Replaces the 'startptocalc' setting with the folder plus "\StartPTOCalc.exe", using the
        /// same delete-then-insert pattern.
        /// </summary>
        private void StorePTOCalcStartup(SqlConnection conn, string StartPTOCalcPath)
        {
            string sql;
            sql = "DELETE FROM ptosettings WHERE name='startptocalc'";
            sql += "INSERT INTO ptosettings(name,val)";
            sql += "VALUES('startptocalc',@startptocalc)";

            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.Add("@startptocalc", StartPTOCalcPath + "\\StartPTOCalc.exe");
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Replaces the 'serverinstancename' setting with instancename exactly as passed in.
        /// </summary>
        private void StorePTOServer(SqlConnection conn, string instancename)
        {
            string sql;
            sql = "DELETE FROM ptosettings WHERE name='serverinstancename'";
            sql += "INSERT INTO ptosettings(name,val)";
            sql += "VALUES('serverinstancename',@instancename)";
            SqlCommand cmd = new SqlCommand(sql, conn);
            cmd.Parameters.Add("@instancename", instancename);
            cmd.ExecuteNonQuery();
        }

        private void err_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Enables Process when at least one item is checked. The mouse and key handlers call it
        /// with null arguments, which it never reads.
        /// </summary>
        private void lbxGPDatabases_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            if (this.lbxGPDatabases.CheckedItems.Count > 0) this.bProcess.Enabled = true;
            else this.bProcess.Enabled = false;
        }

        private void lbxGPDatabases_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            lbxGPDatabases_ItemCheck(null, null);
        }

        private void lbxGPDatabases_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            lbxGPDatabases_ItemCheck(null, null);
        }

        /// <summary>
        /// Wired to ItemCheck, which fires before the new state is applied, so CheckedItems.Count
        /// still holds the old count and is adjusted by the pending change. For example, with none
        /// checked, checking one gives 0 + 1 = 1 and enables Process; unchecking the last gives 1 -
        /// 1 = 0 and disables it.
        /// </summary>
        private void ItemWillBeChecked(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            int checkedCount = this.lbxGPDatabases.CheckedItems.Count;
            if (e.NewValue == CheckState.Checked && e.CurrentValue == CheckState.Unchecked)
            {
                checkedCount++;
            }
            if (e.NewValue == CheckState.Unchecked && e.CurrentValue == CheckState.Checked)
            {
                checkedCount--;
            }
            if (checkedCount > 0) this.bProcess.Enabled = true;
            else this.bProcess.Enabled = false;
        }

        private void PickDB_Load(object sender, System.EventArgs e)
        {
        }

        private void PickDB_Load_1(object sender, System.EventArgs e)
        {
        }

        private void lbxGPDatabases_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

        private void module_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Enables Next without processing anything, but only after the user answers Yes to the
        /// warning. It does not change the state's failed flag.
        /// </summary>
        private void llbSkip_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            DialogResult dr =
                MessageBox.Show("This step must be completed to set up Professional PTO properly.  Are you sure this step has been completed?", "Confirm Skip", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (dr == DialogResult.Yes)
            {
                WizButtonsEnableNext();
            }
        }

    }
}
