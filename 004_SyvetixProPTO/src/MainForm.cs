/*
 * Hosts the application's home window, a menu of icons that each open a modal wizard or dialog for
 * PTO codes, reports, manual edits, PTO types and calculation. It also holds shared static state
 * used across the process: the Settings form, the integration module, and three SQL connections
 * that open on first read. On load it requires valid settings and runs the update check. When
 * launched with the source "REPORTS" or "PAYRUN", it then goes straight to the reports or
 * calculate screen. LoadProxy swaps WebRequest.DefaultWebProxy and remembers the earlier default
 * so it can be put back.
 */
namespace Syvetix.ProPTO
{
    using System;
    using System.Data;
    using System.Net;
    using System.Threading;
    using System.Windows.Forms;
    using System.Data.SqlClient;
    using Syvetix.GSUtils;
    using Syvetix.CalcLib;

    public class MainForm : System.Windows.Forms.Form
    {
        private Header header1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private HomeIcon Code;
        private HomeIcon homeReport;
        private HomeIcon homeManual;
        private HomeIcon homeTypes;
        private HomeIcon homeCalcuate;
        private System.ComponentModel.Container components = null;
        private string argstring;
        private string source;
        public static string UserName;
        public static string DBCatalog;
        public bool AllowRun;

        /// <summary>
        /// Constructor that also initializes our settings objects in case it hasn't been done yet.
        /// </summary>
        public MainForm(string source, string argstring)
        {
            InitializeComponent();

            this.argstring = argstring;
            this.source = source;

            // settings is static and shared by every MainForm, so it is built only once;
            // MainForm_Load repeats the same check, so either entry point leaves it non-null.
            if (settings == null)
            {
                settings = new Settings();
                this.Cursor = Cursors.Default;
            }

            // The proxy is applied here, before Load runs the updater, so update traffic already
            // uses the configured proxy.
            if (settings.useproxy.Checked)
            {
                LoadProxy();
            }
        }

        /// <summary>
        /// Holds the default proxy that was in effect before the first custom proxy was installed;
        /// null means no custom proxy has been installed yet.
        /// </summary>
        public static IWebProxy proxback = null;

        /// <summary>
        /// Safe to call again after the proxy settings change. With the box checked and an address
        /// given, it installs a new default proxy; with it unchecked, it restores the saved
        /// original. A checked box with an empty address leaves the current default as it is.
        /// </summary>
        public static void LoadProxy()
        {
            if (settings.useproxy.Checked)
            {
                if (settings.txtadd.Text != string.Empty)
                {
                    try
                    {
                        WebProxy proxy = new WebProxy("http://" + settings.txtadd.Text + ":" +
                            settings.txtport.Text + "/" + settings.txtPost.Text, true);

                        // Credentials are attached only when both user name and password are
                        // non-empty; otherwise the proxy is used without credentials.
                        if (settings.txtuser.Text != "" && settings.txtPass.Text != "")
                        {
                            proxy.Credentials = new NetworkCredential(settings.txtuser.Text, settings.txtPass.Text);
                        }
                        // Only the first installation captures the original, so repeated calls
                        // never overwrite it with a custom proxy.
                        if (proxback == null)
                        {
                            proxback = WebRequest.DefaultWebProxy;
                        }
                        WebRequest.DefaultWebProxy = proxy;
                    }
                    catch (Exception m)
                    {
                        m.ToString();
                        MessageBox.Show("Your web proxy could not be established.");
                    }
                }
            }
            else if (proxback != null)
            {
                // Restoring the saved default undoes the custom proxy; proxback stays set, so a
                // later checked call will not capture a new original.
                WebRequest.DefaultWebProxy = proxback;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.header1 = new Syvetix.ProPTO.Header();
            this.Code = new Syvetix.ProPTO.HomeIcon();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.homeReport = new Syvetix.ProPTO.HomeIcon();
            this.homeManual = new Syvetix.ProPTO.HomeIcon();
            this.homeTypes = new Syvetix.ProPTO.HomeIcon();
            this.homeCalcuate = new Syvetix.ProPTO.HomeIcon();
            this.SuspendLayout();
            // 
            // header1
            // 
            this.header1.BackColor = System.Drawing.Color.White;
            this.header1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("header1.BackgroundImage")));
            this.header1.Dock = System.Windows.Forms.DockStyle.Top;
            this.header1.Location = new System.Drawing.Point(0, 0);
            this.header1.Name = "header1";
            this.header1.Size = new System.Drawing.Size(696, 20);
            this.header1.TabIndex = 0;
            // 
            // Code
            // 
            this.Code.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Code.BackColor = System.Drawing.Color.White;
            this.Code.Desc = @"PTO codes control how employees will accrue their time off.  A PTO code can be configured to accrue time according to almost any corporate policy.  Use this option to either create a new PTO Code or edit an existing one.";
            this.Code.Location = new System.Drawing.Point(16, 168);
            this.Code.Name = "Code";
            this.Code.Picture = ((System.Drawing.Bitmap)(resources.GetObject("Code.Picture")));
            this.Code.Size = new System.Drawing.Size(664, 80);
            this.Code.TabIndex = 4;
            this.Code.Title = "Create or Edit a PTO Code";
            this.Code.Click += new System.EventHandler(this.Code_HomeIconClicked);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 24);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(266, 60);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // homeReport
            // 
            this.homeReport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.homeReport.BackColor = System.Drawing.Color.White;
            this.homeReport.Desc = @"Need to see statistics on PTO accrual and usage?  Professional PTO can produce a variety of reports at a corporate or employee level.  Choose this option to see a listing of available reports.";
            this.homeReport.Location = new System.Drawing.Point(16, 248);
            this.homeReport.Name = "homeReport";
            this.homeReport.Picture = ((System.Drawing.Bitmap)(resources.GetObject("homeReport.Picture")));
            this.homeReport.Size = new System.Drawing.Size(664, 72);
            this.homeReport.TabIndex = 3;
            this.homeReport.Title = "Create a PTO Report";
            this.homeReport.Click += new System.EventHandler(this.homeReport_Click);
            // 
            // homeManual
            // 
            this.homeManual.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.homeManual.BackColor = System.Drawing.Color.White;
            this.homeManual.Desc = @"Does an employee's PTO availability need changing? Use this option to quickly and easily edit the amount of PTO that one of your employees should have.  ";
            this.homeManual.Location = new System.Drawing.Point(16, 320);
            this.homeManual.Name = "homeManual";
            this.homeManual.Picture = ((System.Drawing.Bitmap)(resources.GetObject("homeManual.Picture")));
            this.homeManual.Size = new System.Drawing.Size(664, 72);
            this.homeManual.TabIndex = 5;
            this.homeManual.Title = "Manually Edit PTO Amounts";
            this.homeManual.Click += new System.EventHandler(this.homeManual_Click);
            // 
            // homeTypes
            // 
            this.homeTypes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.homeTypes.BackColor = System.Drawing.Color.White;
            this.homeTypes.Desc = @"Click this option to activate custom types of PTO as well as to specify options specific to any type of PTO.  Options include maximum amounts, carry-over logic, and selecting which {0} will reduce PTO holdings.";
            this.homeTypes.Location = new System.Drawing.Point(16, 392);
            this.homeTypes.Name = "homeTypes";
            this.homeTypes.Picture = ((System.Drawing.Bitmap)(resources.GetObject("homeTypes.Picture")));
            this.homeTypes.Size = new System.Drawing.Size(664, 80);
            this.homeTypes.TabIndex = 6;
            this.homeTypes.Title = "Setup Types of PTO";
            this.homeTypes.Click += new System.EventHandler(this.homeTypes_Click);
            // 
            // homeCalcuate
            // 
            this.homeCalcuate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.homeCalcuate.BackColor = System.Drawing.Color.White;
            this.homeCalcuate.Desc = @"Apply your PTO Codes to employee checks or HR amounts and calculate updated PTO holdings for your employees.";
            this.homeCalcuate.Location = new System.Drawing.Point(16, 88);
            this.homeCalcuate.Name = "homeCalcuate";
            this.homeCalcuate.Picture = ((System.Drawing.Bitmap)(resources.GetObject("homeCalcuate.Picture")));
            this.homeCalcuate.Size = new System.Drawing.Size(664, 80);
            this.homeCalcuate.TabIndex = 7;
            this.homeCalcuate.Title = "Calculate PTO";
            this.homeCalcuate.Click += new System.EventHandler(this.homeCalcuate_Click);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(696, 486);
            this.Controls.Add(this.header1);
            this.Controls.Add(this.homeCalcuate);
            this.Controls.Add(this.homeTypes);
            this.Controls.Add(this.homeManual);
            this.Controls.Add(this.homeReport);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.Code);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(500, 496);
            this.Name = "MainForm";
            this.Text = "Professional PTO";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Opens the connection on each read if it is not already open, so callers always receive
        /// an open connection. The setter must have assigned one first, or the State check throws
        /// NullReferenceException.
        /// </summary>
        public static SqlConnection Connection1
        {
            get
            {
                if (MainForm.connection1.State != ConnectionState.Open)
                {
                    MainForm.connection1.Open();
                }
                return connection1;
            }
            set { MainForm.connection1 = value; }
        }

        /// <summary>
        /// Same open-on-read rule as Connection1, applied to a second, separate connection object.
        /// </summary>
        public static SqlConnection Connection2
        {
            get
            {
                if (MainForm.connection2.State != ConnectionState.Open)
                {
                    MainForm.connection2.Open();
                }
                return connection2;
            }
            set { MainForm.connection2 = value; }
        }

        public static SqlConnection AlertConnection
        {
            get
            {
                if (alertconnection.State != ConnectionState.Open)
                    alertconnection.Open();
                return alertconnection;
            }
            set { alertconnection = value; }
        }

        public static IntegrationModule Module
        {
            get { return module; }
            set { module = value; }
        }

        /// <summary>
        /// Accepts only the exact strings "P" (Payroll) and "H" (HR). Anything else, including
        /// lowercase letters or null, throws and leaves Module unchanged.
        /// </summary>
        public static void SetIntegrationModuleFromString(string module)
        {
            switch (module)
            {
                case "P":
                    Module = IntegrationModule.Payroll;
                    break;
                case "H":
                    Module = IntegrationModule.HR;
                    break;
                default:
                    throw new Exception("Invalid Module specified");
            }
        }

        /// <summary>
        /// Maps the module to the word used in screen text: for example, Payroll with firstCap true
        /// gives "Paycodes", and HR with false gives "timecodes".
        /// </summary>
        public static string GetIntegrationCodeString(IntegrationModule module, bool firstCap)
        {
            string s = string.Empty;
            switch (module)
            {
                case IntegrationModule.Payroll:
                    s = "paycodes";
                    break;
                case IntegrationModule.HR:
                    s = "timecodes";
                    break;
                default:
                    throw new ArgumentException("Invalid Module specified");
            }

            if (firstCap)
            {
                return s.Substring(0, 1).ToUpper() + s.Substring(1);
            }
            else
                return s;
        }

        /// <summary>
        /// Each icon handler shows its dialog modally, so the home form is blocked until the dialog
        /// closes; any exception escaping the dialog is logged and shown instead of ending the
        /// application.
        /// </summary>
        private void Code_HomeIconClicked(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            try
            {
                CreateEditCode createeditcode = new CreateEditCode();
                createeditcode.ShowDialog();
            }
            catch (Exception exc)
            {
                Logger.WriteToLog("Create/Edit Error", exc);
                VisualUtils.ShowError("The PTO Code creation and edit wizard had to close because it encountered an unexpected error.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
            }
            // Reached on both success and error, because the catch does not rethrow.
            this.Cursor = Cursors.Default;
        }

        private void homeReport_Click(object sender, System.EventArgs e)
        {
            try
            {
                Reports1 reports1 = new Reports1();
                reports1.ShowDialog();
            }
            catch (Exception err)
            {
                Logger.WriteToLog("Report Screen Error", err);
                VisualUtils.ShowError("The Professional PTO reports page encountered an unexpected error and had to close.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
            }
        }

        private void homeManual_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                ManuallyEdit manualEdit = new ManuallyEdit();
                manualEdit.ShowDialog();
            }
            catch (Exception err)
            {
                Logger.WriteToLog("Manual Edit Error", err);
                VisualUtils.ShowError("The Manual Edit page encountered an unexpected error and had to close.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
            }
            this.Cursor = Cursors.Default;
        }

        private void homeTypes_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                PickType picktype = new PickType();
                picktype.ShowDialog();
                // EditType opens after PickType closes whatever the user chose there, using
                // whatever Type the picker holds at that point.
                EditType edittype = new EditType(picktype.Type);
                edittype.ShowDialog();
            }
            catch (Exception err)
            {
                Logger.WriteToLog("Edit Types Error ", err);
                VisualUtils.ShowError("The Edit Types page encountered an unexpected error and had to close.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
            }
            this.Cursor = Cursors.Default;
        }


        private void homeCalcuate_Click(object sender, System.EventArgs e)
        {
            try
            {
                CalculateWizard calculate = new CalculateWizard();
                calculate.ShowDialog();
            }
            catch (Exception err)
            {
                Logger.WriteToLog("Critical Calculate Error", err);
                VisualUtils.ShowError("The Professional PTO Calculation Wizard encountered an unexpected error and had to close.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
            }
        }


        /// <summary>
        /// Order matters here: settings must be valid before anything reads the database or
        /// registration data, and the update check runs before the launch source picks which screen
        /// to open.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            if (settings == null)
            {
                settings = new Settings();
                this.Cursor = Cursors.Default;
            }

            if (!settings.Valid)
            {
                VisualUtils.ShowInfo("Before you can use Professional PTO, you must enter " +
                    "a valid registration key.",
                    "Invalid Registration");

                try
                {
                    settings.ShowDialog();
                }
                catch (Exception err)
                {
                    Logger.WriteToLog("Settings Error", err);
                    VisualUtils.ShowError("The Professional PTO settings page encountered an unexpected error and had to close.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
                }
                // If the user closes settings without entering a valid key, the form closes and
                // nothing below runs.
                if (!settings.Valid)
                {
                    this.Close();
                    return;
                }
            }

            // For one specific company id, a PAYRUN launch closes the window at once, as the log
            // line records.
            if (source == "PAYRUN" && settings.PRI.companyid == 15908)
            {
                Logger.WriteToLog("Closing PTO window.  This company wants the Payrun Trigger suppressed.");
                this.Close();
                return;
            }

            #region Check For Updates

            try
            {
                string version = VoyeurUtils.LatestDotNet;
                // If the framework version string starts with "v1", the updater is skipped and an
                // upgrade notice is shown without blocking. Otherwise the updater receives
                // Connection1's server and database, which opens that connection if needed.
                // Failures here are only logged, so startup continues.
                if (version.StartsWith("v1"))
                {
                    Logger.WriteToLog("Won't check for updates-- they're on an old version of .NET.");
                    DotNetUpgrade upgrade = new DotNetUpgrade();
                    upgrade.Show();
                }
                else
                {
                    GeneralProperties.RunUpdater("PROPTO", SilentModes.Semi, Connection1.DataSource, Connection1.Database);
                }
            }
            catch (Exception err)
            {
                Logger.WriteToLog("Error while running semi-silent updates.", err);
            }

            #endregion

            this.Cursor = Cursors.Default;

            // The source argument from the constructor selects a first screen; any other value
            // just shows the home menu.
            if (source == "REPORTS") //we were called from the Reports icon in GP
            {
                homeReport_Click(null, null);
            }
            else if (source == "PAYRUN") //we were called from the PayRun link
            {
                // For PAYRUN, it waits until the external row count settles before opening the
                // calculate wizard; a SQL error during the wait is logged and the wizard still
                // opens.
                try
                {
                    WaitForGPCalculateProcessToComplete();
                }
                catch (Exception err)
                {
                    Logger.WriteToLog("Error while timing out the payrun window", err);
                }

                this.BringToFront();
                homeCalcuate_Click(null, null);
            }

            //set the right text in Home Screen
            homeTypes.Desc = String.Format(homeTypes.Desc, GetIntegrationCodeString(module, false)); //prints 'paycodes' or 'timecodes' as appropriate

            this.BringToFront();
        }//end MainForm_Load
        
        /// <summary>
        /// Backing fields for the static connection properties; they stay null until assigned
        /// through the setters.
        /// </summary>
        private static System.Data.SqlClient.SqlConnection connection1;
        private static System.Data.SqlClient.SqlConnection connection2;
        private static System.Data.SqlClient.SqlConnection alertconnection;
        private static IntegrationModule module;
        /// <summary>
        /// Shared by all MainForm instances; static code such as LoadProxy reads it, so it must be
        /// created before those members are called.
        /// </summary>
        public static Settings settings;

        /// <summary>
        /// Polls a row count for the user id taken from the connection string until two reads in a
        /// row match. It waits 3.5 s before the first read and 3 s between reads: with counts 5
        /// then 5 it stops after two queries, about 6.5 s. Because lastCount starts at 0, a first
        /// read of 0 ends the wait at once. The loop has no upper limit on reads, and the method
        /// returns true whenever it returns.
        /// </summary>
        private bool WaitForGPCalculateProcessToComplete()
        {
            int lastCount = 0;
            int currentCount = 0;
            int time1 = Environment.TickCount;

            string countLog = "Logging Calculate Delay\r\n\r\n";

            // Uses the field directly rather than Connection1, so the connection is not opened
            // here and must already be open.
            SqlConnection conn = connection1;
            SqlCommand countCommand = new SqlCommand("SELECT COUNT(*) FROM UPR10209 (NOLOCK) WHERE USERID = @USER", conn);
            countCommand.CommandType = CommandType.Text;
            countCommand.Parameters.AddWithValue("@USER", SqlUtils.GetUserID(conn.ConnectionString));
            
            Thread.Sleep(3500);

            while (true)
            {
                currentCount = (int)countCommand.ExecuteScalar();
                // Every reading is added to a single log text, which is written once after the
                // loop along with the elapsed milliseconds measured by Environment.TickCount.
                countLog += String.Format("Last Count: {0}, Current Count: {1}\r\n", lastCount, currentCount);

                if (lastCount == currentCount)
                {
                    break;
                }
                else
                {
                    lastCount = currentCount;
                    Thread.Sleep(3000);
                }

            }

            int eTime = Environment.TickCount - time1;
            countLog += String.Format("\r\nTime Elapsed = {0} milliseconds", eTime);
            Logger.WriteToLog(countLog);

            return true;
        }
    }
}
