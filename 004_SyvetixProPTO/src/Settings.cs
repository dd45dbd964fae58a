/*
 * Implements the settings dialog, which reads and writes configuration in two places: values under
 * the local-machine registry and name/value rows in the ptosettings table, reached through
 * MainForm.Connection1. The constructor fills every tab from those sources, including one radio
 * button per max/carry ordering row. bOK_Click writes the values back in a fixed order and then
 * closes the form. Other tabs run one-off actions from their buttons: license checking against a
 * web service with an encrypted local cache, a support upload of logs and tables, supervisor
 * overrides through stored procedures, a SQL file import, employee emails, and a rollback of PTO
 * transaction history. The fields valid, preload, verifiedPRI and companyid are shared between
 * AttemptRegistration and the public Valid, PRI and CompanyID properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Syvetix.GSUtils;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Data;
using Syvetix.ProPTO.com.syvetix.www;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Security.Cryptography;


namespace Syvetix.ProPTO
{
    /// <summary>
    /// Summary description for Settings.
    /// </summary>
    public class Settings : System.Windows.Forms.Form
    {
        /// <summary>
        /// Designer component container; Dispose releases it when it is non-null.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private GroupBox groupBox2;
        private Label label12;
        private Label label13;
        private CheckBox ckHistory;
        private Panel panOrderings;
        private GroupBox groupBox1;
        private Label labEngineVersion;
        private CheckBox ckSkipNonCapture;
        private Button bEmail;
        private Label label19;
        private Label label20;
        private Button bRollback;
        private Label label21;
        private Label label22;
        private DateTimePicker dtRollback;
        private GroupBox groupBox3;
        private RadioButton radReduceCardBalancesYes;
        private RadioButton radReduceCardBalancesNo;
        private Label label23;
        private CheckBox chkAdvancedLogging;

        /// <summary>
        /// Stays -1 until AttemptRegistration receives an info object, from the service or the
        /// cache, that gets past the null check.
        /// </summary>
        private int companyid = -1;
        #region VisualStuff
        public int CompanyID
        {
            get
            {
                return companyid;
            }
        }

        /// <summary>
        /// Set by the proxy checkbox and each proxy text box; bOK_Click writes registry values only
        /// while it is true. The constructor calls useproxy_CheckedChanged directly, so the flag is
        /// already true once the form is built.
        /// </summary>
        private bool bDirtyProxySettings = false;
        private TabControl tabs;
        private TabPage tabRegistration;
        private Button bUpdateKey;
        private Label label5;
        private Label label6;
        private TextBox reg3;
        private TextBox reg2;
        private TextBox reg1;
        private Label label4;
        private Label labregistration;
        private TabPage tabSupport;
        private CheckBox chkLogsOnly;
        private Label labUpload;
        private ProgressBar pbUpload;
        private Button bUpload;
        private Label label7;
        private Label labVersion;
        private Label labdb;
        private LinkLabel linkProPTO;
        private Label label2;
        private TabPage tabProxy;
        private Button bOK;
        public TextBox txtPass;
        public TextBox txtuser;
        private Label label1;
        private Label label3;
        private Label label8;
        public TextBox txtPost;
        private Label label9;
        public TextBox txtadd;
        private Label label10;
        private Label label11;
        public TextBox txtport;
        public CheckBox useproxy;
        private TabPage tabConfig;
        private RadioButton radTerminalYes;
        private RadioButton radTerminalNo;
        private GroupBox groupMaxCarryOrder;
        private TabPage tabUpdates;
        private Label lInstructions;
        private Button bUpdates;
        private TabPage tabAdvanced;
        private TabPage tabOverride;
        private Label label14;
        private Label label15;
        private Label label16;
        private Label lEmpID;
        private Label lSupID;
        private Label lOverID;
        private PictureBox picOld;
        private Panel panel1;
        private PictureBox picNew;
        private Button bSaveOverride;
        private RadioButton radOverrideSupervisor;
        private RadioButton radNoSupervisor;
        private Label litOver;
        private Label label17;
        private Label label18;
        private Button bImport;

#endregion


        public Settings() {
            InitializeComponent();

            // Starts empty, so a missing key or value leaves the proxy checkbox unchecked by the
            // comparison below.
            string useProx = "";
            
            try {
                
                RegistryKey hRegKey = Registry.LocalMachine;
                // OpenSubKey returns null when the subkey does not exist, and the null check then
                // skips all proxy fields. The key is opened read-only here.
                hRegKey = hRegKey.OpenSubKey("SOFTWARE\\SyveTix");

                if (hRegKey != null) {


                    object a = hRegKey.GetValue("ProxAdd");
                    object b = hRegKey.GetValue("ProxPort");
                    useProx = (string)hRegKey.GetValue("ProxUse");

                    txtadd.Text = (string)a;
                    txtport.Text = (string)b;
                    txtuser.Text = (string)hRegKey.GetValue("ProxUser");
                    object pass = hRegKey.GetValue("ProxPass");
                    // The password may be stored as a byte array, which is what bOK_Click writes
                    // with ProtectedData and LocalMachine scope, or as a plain string. Bytes are
                    // unprotected with the same scope and decoded as UTF-8. A string is shown as
                    // it is.
                    txtPass.Text = pass is byte[] ? Encoding.UTF8.GetString(ProtectedData.Unprotect((byte[])pass, null, DataProtectionScope.LocalMachine)) : (string)pass;
                    txtPost.Text = (string)hRegKey.GetValue("ProxPost");
                }
            } catch (Exception exc) {
                GSUtils.Logger.WriteToLog("Error while loading proxy inforamtion for settings screen", exc);
            }
            
            // Matches the text of bool.ToString() that bOK_Click saves, so only the exact value
            // "True" checks the box.
            if (useProx == "True") {
                useproxy.Checked = true;
            } else {
                useproxy.Checked = false;
            }
            labdb.Text = "Connected to " + MainForm.Connection1.Database + " on " + MainForm.Connection1.DataSource;

            labVersion.Text = "Professional PTO";
            
            // Both version lookups share one try. If the DLL next to the executable is missing,
            // the product label keeps its version and the engine label stays blank.
            try {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
                
                labVersion.Text = labVersion.Text + " v" + fvi.ProductMajorPart +
                    "." + fvi.ProductMinorPart + "." + fvi.ProductBuildPart;

                 fvi = FileVersionInfo.GetVersionInfo(
                    Application.StartupPath + "\\PTOCalcLibrary.dll");
                labEngineVersion.Text = "Core Engine Version v" + fvi.ProductMajorPart + 
                    "." + fvi.ProductMinorPart + "." + fvi.ProductBuildPart;
            } catch (Exception exc) {
                GSUtils.Logger.WriteToLog("Error while determing product and module version numbers.", exc);
            }

            labUpload.Text = string.Empty;
            labUpload.ForeColor = Color.Black;
            pbUpload.Visible = false;

            // Called directly so the proxy text boxes start enabled or disabled to match the
            // checkbox. This call also marks the proxy settings dirty.
            useproxy_CheckedChanged(null, null);

            try {
                // This differs from the proxy key only in letter case, and registry names are
                // case-insensitive, so it is the same key. A missing key makes GetValue throw on
                // null. The catch then leaves the designer default, No, checked.
                string useVal = (string) Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Syvetix").GetValue("MultiServer");
                
                if (useVal == "True") {
                    radTerminalYes.Checked = true;
                }
                else {
                    radTerminalNo.Checked = true;
                }
            } catch (Exception exc) {
                GSUtils.Logger.WriteToLog("Error while loading up auto-update setting for Settings Page", exc);
            }

	    //pack in Max Carryover ordering radio buttons
	    foreach (MaxCarryOrdering order in MaxCarryOrdering.GetMaxCarryOrders(MainForm.Connection1)) {
		// Each ordering row becomes a radio button whose Tag holds the ordering object, so
		// bOK_Click can later run the DBCmd of whichever button is checked.
		RadioButton thisButton = new RadioButton();
		thisButton.Text = order.displaystring;
		thisButton.Tag = order;
		thisButton.FlatStyle = FlatStyle.System;
		thisButton.Dock = DockStyle.Top;
		if (order.IsDefault) {
		    thisButton.Checked = true;
		}
		panOrderings.Controls.Add(thisButton);
	    }

            // Any result other than exactly "True" leaves the box unchecked, including the case
            // where no row exists.
            this.ckSkipNonCapture.Checked = (SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'SkipNonCap'", MainForm.Connection1) =="True");
            // Inserts a default row of 'True' when none exists before reading it back, so on a
            // first open Yes is selected. The insert names its columns as (val, name).
            this.radReduceCardBalancesYes.Checked = (SqlUtils.ExecuteAndGetString("If not exists (select val from ptosettings where name = 'ReduceCards') BEGIN INSERT INTO ptosettings (val,name) VALUES('True','ReduceCards') END select val from ptosettings where name like 'ReduceCards'", MainForm.Connection1) =="True");
            // Read the same way as SkipNonCap: only an exact "True" checks the box.
            this.chkAdvancedLogging.Checked = (SqlUtils.ExecuteAndGetString("select val from ptosettings where name like 'AdvancedLogging'", MainForm.Connection1) == "True");
        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            // Managed components are disposed only on an explicit Dispose, not from a finalizer,
            // and the base form is disposed in every case.
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer layout and event wiring. reg1 has MaxLength 0, which means unlimited, while
        /// reg2 and reg3 are capped at 5, so a full pasted key reaches reg1_TextChanged intact. The
        /// support link is wired to linkProPTO_LinkClicked_1.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Settings));
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabRegistration = new System.Windows.Forms.TabPage();
            this.bUpdateKey = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.reg3 = new System.Windows.Forms.TextBox();
            this.reg2 = new System.Windows.Forms.TextBox();
            this.reg1 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.labregistration = new System.Windows.Forms.Label();
            this.tabSupport = new System.Windows.Forms.TabPage();
            this.labEngineVersion = new System.Windows.Forms.Label();
            this.ckHistory = new System.Windows.Forms.CheckBox();
            this.chkLogsOnly = new System.Windows.Forms.CheckBox();
            this.labUpload = new System.Windows.Forms.Label();
            this.pbUpload = new System.Windows.Forms.ProgressBar();
            this.bUpload = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.labVersion = new System.Windows.Forms.Label();
            this.labdb = new System.Windows.Forms.Label();
            this.linkProPTO = new System.Windows.Forms.LinkLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.tabProxy = new System.Windows.Forms.TabPage();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.txtuser = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txtPost = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtadd = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.txtport = new System.Windows.Forms.TextBox();
            this.useproxy = new System.Windows.Forms.CheckBox();
            this.tabUpdates = new System.Windows.Forms.TabPage();
            this.bUpdates = new System.Windows.Forms.Button();
            this.lInstructions = new System.Windows.Forms.Label();
            this.tabAdvanced = new System.Windows.Forms.TabPage();
            this.label23 = new System.Windows.Forms.Label();
            this.chkAdvancedLogging = new System.Windows.Forms.CheckBox();
            this.dtRollback = new System.Windows.Forms.DateTimePicker();
            this.bRollback = new System.Windows.Forms.Button();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.bEmail = new System.Windows.Forms.Button();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.bImport = new System.Windows.Forms.Button();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.tabOverride = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radNoSupervisor = new System.Windows.Forms.RadioButton();
            this.radOverrideSupervisor = new System.Windows.Forms.RadioButton();
            this.bSaveOverride = new System.Windows.Forms.Button();
            this.picNew = new System.Windows.Forms.PictureBox();
            this.lEmpID = new System.Windows.Forms.Label();
            this.picOld = new System.Windows.Forms.PictureBox();
            this.lSupID = new System.Windows.Forms.Label();
            this.lOverID = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.litOver = new System.Windows.Forms.Label();
            this.tabConfig = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.radReduceCardBalancesYes = new System.Windows.Forms.RadioButton();
            this.radReduceCardBalancesNo = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radTerminalYes = new System.Windows.Forms.RadioButton();
            this.radTerminalNo = new System.Windows.Forms.RadioButton();
            this.groupMaxCarryOrder = new System.Windows.Forms.GroupBox();
            this.panOrderings = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ckSkipNonCapture = new System.Windows.Forms.CheckBox();
            this.bOK = new System.Windows.Forms.Button();
            this.tabs.SuspendLayout();
            this.tabRegistration.SuspendLayout();
            this.tabSupport.SuspendLayout();
            this.tabProxy.SuspendLayout();
            this.tabUpdates.SuspendLayout();
            this.tabAdvanced.SuspendLayout();
            this.tabOverride.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picNew)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picOld)).BeginInit();
            this.tabConfig.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupMaxCarryOrder.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabs
            // 
            this.tabs.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
                | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this.tabs.Controls.Add(this.tabRegistration);
            this.tabs.Controls.Add(this.tabSupport);
            this.tabs.Controls.Add(this.tabProxy);
            this.tabs.Controls.Add(this.tabUpdates);
            this.tabs.Controls.Add(this.tabAdvanced);
            this.tabs.Controls.Add(this.tabOverride);
            this.tabs.Controls.Add(this.tabConfig);
            this.tabs.ItemSize = new System.Drawing.Size(68, 18);
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(482, 376);
            this.tabs.TabIndex = 42;
            // 
            // tabRegistration
            // 
            this.tabRegistration.BackColor = System.Drawing.Color.White;
            this.tabRegistration.Controls.Add(this.bUpdateKey);
            this.tabRegistration.Controls.Add(this.label5);
            this.tabRegistration.Controls.Add(this.label6);
            this.tabRegistration.Controls.Add(this.reg3);
            this.tabRegistration.Controls.Add(this.reg2);
            this.tabRegistration.Controls.Add(this.reg1);
            this.tabRegistration.Controls.Add(this.label4);
            this.tabRegistration.Controls.Add(this.labregistration);
            this.tabRegistration.Location = new System.Drawing.Point(4, 22);
            this.tabRegistration.Name = "tabRegistration";
            this.tabRegistration.Size = new System.Drawing.Size(474, 350);
            this.tabRegistration.TabIndex = 0;
            this.tabRegistration.Text = "Registration";
            // 
            // bUpdateKey
            // 
            this.bUpdateKey.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bUpdateKey.Location = new System.Drawing.Point(296, 40);
            this.bUpdateKey.Name = "bUpdateKey";
            this.bUpdateKey.Size = new System.Drawing.Size(75, 23);
            this.bUpdateKey.TabIndex = 63;
            this.bUpdateKey.Text = "Update Key";
            this.bUpdateKey.Click += new System.EventHandler(this.bUpdateKey_Click);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(192, 40);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(16, 23);
            this.label5.TabIndex = 62;
            this.label5.Text = "-";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(96, 40);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(16, 23);
            this.label6.TabIndex = 61;
            this.label6.Text = "-";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // reg3
            // 
            this.reg3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.reg3.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.reg3.Location = new System.Drawing.Point(216, 40);
            this.reg3.MaxLength = 5;
            this.reg3.Name = "reg3";
            this.reg3.Size = new System.Drawing.Size(64, 22);
            this.reg3.TabIndex = 60;
            // 
            // reg2
            // 
            this.reg2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.reg2.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.reg2.Location = new System.Drawing.Point(120, 40);
            this.reg2.MaxLength = 5;
            this.reg2.Name = "reg2";
            this.reg2.Size = new System.Drawing.Size(64, 22);
            this.reg2.TabIndex = 59;
            this.reg2.TextChanged += new System.EventHandler(this.reg2_TextChanged);
            // 
            // reg1
            // 
            this.reg1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.reg1.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.reg1.Location = new System.Drawing.Point(24, 40);
            this.reg1.MaxLength = 0;
            this.reg1.Name = "reg1";
            this.reg1.Size = new System.Drawing.Size(64, 22);
            this.reg1.TabIndex = 58;
            this.reg1.TextChanged += new System.EventHandler(this.reg1_TextChanged);
            this.reg1.Leave += new System.EventHandler(this.reg1_Leave);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(528, 16);
            this.label4.TabIndex = 57;
            this.label4.Text = "Use this section to change your registration key or view your registration setti" +
                "ngs.";
            // 
            // labregistration
            // 
            this.labregistration.Location = new System.Drawing.Point(8, 72);
            this.labregistration.Name = "labregistration";
            this.labregistration.Size = new System.Drawing.Size(432, 64);
            this.labregistration.TabIndex = 46;

            // 
            // tabSupport
            // 
            this.tabSupport.BackColor = System.Drawing.Color.White;
            this.tabSupport.Controls.Add(this.labEngineVersion);
            this.tabSupport.Controls.Add(this.ckHistory);
            this.tabSupport.Controls.Add(this.chkLogsOnly);
            this.tabSupport.Controls.Add(this.labUpload);
            this.tabSupport.Controls.Add(this.pbUpload);
            this.tabSupport.Controls.Add(this.bUpload);
            this.tabSupport.Controls.Add(this.label7);
            this.tabSupport.Controls.Add(this.labVersion);
            this.tabSupport.Controls.Add(this.labdb);
            this.tabSupport.Controls.Add(this.linkProPTO);
            this.tabSupport.Controls.Add(this.label2);
            this.tabSupport.Location = new System.Drawing.Point(4, 22);
            this.tabSupport.Name = "tabSupport";
            this.tabSupport.Size = new System.Drawing.Size(474, 350);
            this.tabSupport.TabIndex = 1;
            this.tabSupport.Text = "Support";
            this.tabSupport.Visible = false;
            // 
            // labEngineVersion
            // 
            this.labEngineVersion.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.labEngineVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labEngineVersion.Location = new System.Drawing.Point(24, 264);
            this.labEngineVersion.Name = "labEngineVersion";
            this.labEngineVersion.Size = new System.Drawing.Size(304, 23);
            this.labEngineVersion.TabIndex = 63;
            this.labEngineVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ckHistory
            // 
            this.ckHistory.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ckHistory.Location = new System.Drawing.Point(112, 152);
            this.ckHistory.Name = "ckHistory";
            this.ckHistory.Size = new System.Drawing.Size(80, 24);
            this.ckHistory.TabIndex = 62;
            this.ckHistory.Text = "History?";
            // 
            // chkLogsOnly
            // 
            this.chkLogsOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.chkLogsOnly.Location = new System.Drawing.Point(112, 176);
            this.chkLogsOnly.Name = "chkLogsOnly";
            this.chkLogsOnly.Size = new System.Drawing.Size(80, 24);
            this.chkLogsOnly.TabIndex = 61;
            this.chkLogsOnly.Text = "Just Logs?";
            // 
            // labUpload
            // 
            this.labUpload.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this.labUpload.Location = new System.Drawing.Point(200, 152);
            this.labUpload.Name = "labUpload";
            this.labUpload.Size = new System.Drawing.Size(264, 40);
            this.labUpload.TabIndex = 60;
            // 
            // pbUpload
            // 
            this.pbUpload.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this.pbUpload.Location = new System.Drawing.Point(24, 200);
            this.pbUpload.Name = "pbUpload";
            this.pbUpload.Size = new System.Drawing.Size(408, 16);
            this.pbUpload.TabIndex = 59;
            this.pbUpload.Visible = false;
            // 
            // bUpload
            // 
            this.bUpload.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bUpload.Location = new System.Drawing.Point(24, 168);
            this.bUpload.Name = "bUpload";
            this.bUpload.Size = new System.Drawing.Size(75, 23);
            this.bUpload.TabIndex = 58;
            this.bUpload.Text = "Upload";
            this.bUpload.Click += new System.EventHandler(this.bUpload_Click);
            // 
            // label7
            // 
            this.label7.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this.label7.Location = new System.Drawing.Point(24, 96);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(416, 48);
            this.label7.TabIndex = 57;
            this.label7.Text = "If you have been asked to upload your PTO information to Syvetix, you may do " +
                "so by using the button below.  Depending on your internet connection, this may " +
                "take several minutes.";
            // 
            // labVersion
            // 
            this.labVersion.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.labVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labVersion.Location = new System.Drawing.Point(24, 232);
            this.labVersion.Name = "labVersion";
            this.labVersion.Size = new System.Drawing.Size(304, 23);
            this.labVersion.TabIndex = 54;
            this.labVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labdb
            // 
            this.labdb.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.labdb.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labdb.Location = new System.Drawing.Point(24, 296);
            this.labdb.Name = "labdb";
            this.labdb.Size = new System.Drawing.Size(304, 23);
            this.labdb.TabIndex = 53;
            this.labdb.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // linkProPTO
            // 
            this.linkProPTO.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.linkProPTO.Location = new System.Drawing.Point(258, 45);
            this.linkProPTO.Name = "linkProPTO";
            this.linkProPTO.Size = new System.Drawing.Size(161, 23);
            this.linkProPTO.TabIndex = 52;
            this.linkProPTO.TabStop = true;
            this.linkProPTO.Text = "www.syvetix.com";
            this.linkProPTO.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkProPTO_LinkClicked_1);
            // 
            // label2
            // 
            this.label2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(16, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(416, 40);
            this.label2.TabIndex = 51;
            this.label2.Text = "For direct support regarding Professional PTO, please contact your sales represen" +
                "tative at Syvetix Software or visit www.syvetix.com/ProPTO for additiona" +
                "l information. ";
            // 
            // tabProxy
            // 
            this.tabProxy.BackColor = System.Drawing.Color.White;
            this.tabProxy.Controls.Add(this.txtPass);
            this.tabProxy.Controls.Add(this.txtuser);
            this.tabProxy.Controls.Add(this.label1);
            this.tabProxy.Controls.Add(this.label3);
            this.tabProxy.Controls.Add(this.label8);
            this.tabProxy.Controls.Add(this.txtPost);
            this.tabProxy.Controls.Add(this.label9);
            this.tabProxy.Controls.Add(this.txtadd);
            this.tabProxy.Controls.Add(this.label10);
            this.tabProxy.Controls.Add(this.label11);
            this.tabProxy.Controls.Add(this.txtport);
            this.tabProxy.Controls.Add(this.useproxy);
            this.tabProxy.Location = new System.Drawing.Point(4, 22);
            this.tabProxy.Name = "tabProxy";
            this.tabProxy.Size = new System.Drawing.Size(474, 350);
            this.tabProxy.TabIndex = 2;
            this.tabProxy.Text = "Proxy";
            this.tabProxy.Visible = false;
            // 
            // txtPass
            // 
            this.txtPass.Location = new System.Drawing.Point(112, 232);
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new System.Drawing.Size(192, 20);
            this.txtPass.TabIndex = 34;
            this.txtPass.TextChanged += new System.EventHandler(this.txtPass_TextChanged);
            // 
            // txtuser
            // 
            this.txtuser.Location = new System.Drawing.Point(112, 200);
            this.txtuser.Name = "txtuser";
            this.txtuser.Size = new System.Drawing.Size(192, 20);
            this.txtuser.TabIndex = 33;
            this.txtuser.TextChanged += new System.EventHandler(this.txtuser_TextChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(32, 232);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 32;
            this.label1.Text = "Password:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(32, 200);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 23);
            this.label3.TabIndex = 31;
            this.label3.Text = "UserName:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(24, 160);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(232, 32);
            this.label8.TabIndex = 30;
            this.label8.Text = "Fill out the following fields if your proxy server requires Authentication Infor" +
                "mation:";
            // 
            // txtPost
            // 
            this.txtPost.Location = new System.Drawing.Point(184, 128);
            this.txtPost.Name = "txtPost";
            this.txtPost.Size = new System.Drawing.Size(120, 20);
            this.txtPost.TabIndex = 29;
            this.txtPost.TextChanged += new System.EventHandler(this.txtPost_TextChanged);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(32, 128);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(144, 23);
            this.label9.TabIndex = 28;
            this.label9.Text = "Post-String (may be blank):";
            // 
            // txtadd
            // 
            this.txtadd.Location = new System.Drawing.Point(112, 64);
            this.txtadd.Name = "txtadd";
            this.txtadd.Size = new System.Drawing.Size(192, 20);
            this.txtadd.TabIndex = 25;
            this.txtadd.TextChanged += new System.EventHandler(this.txtadd_TextChanged);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(32, 96);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(72, 23);
            this.label10.TabIndex = 26;
            this.label10.Text = "Port:";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(32, 64);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(72, 23);
            this.label11.TabIndex = 23;
            this.label11.Text = "Address:";
            // 
            // txtport
            // 
            this.txtport.Location = new System.Drawing.Point(112, 96);
            this.txtport.Name = "txtport";
            this.txtport.Size = new System.Drawing.Size(32, 20);
            this.txtport.TabIndex = 27;
            this.txtport.TextChanged += new System.EventHandler(this.txtport_TextChanged);
            // 
            // useproxy
            // 
            this.useproxy.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.useproxy.Location = new System.Drawing.Point(24, 24);
            this.useproxy.Name = "useproxy";
            this.useproxy.Size = new System.Drawing.Size(256, 24);
            this.useproxy.TabIndex = 24;
            this.useproxy.Text = "Use a proxy server for my internet connection";
            this.useproxy.CheckedChanged += new System.EventHandler(this.useproxy_CheckedChanged);
            // 
            // tabUpdates
            // 
            this.tabUpdates.BackColor = System.Drawing.Color.White;
            this.tabUpdates.Controls.Add(this.bUpdates);
            this.tabUpdates.Controls.Add(this.lInstructions);
            this.tabUpdates.Location = new System.Drawing.Point(4, 22);
            this.tabUpdates.Name = "tabUpdates";
            this.tabUpdates.Size = new System.Drawing.Size(474, 350);
            this.tabUpdates.TabIndex = 3;
            this.tabUpdates.Text = "Updates";
            // 
            // bUpdates
            // 
            this.bUpdates.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bUpdates.Location = new System.Drawing.Point(32, 40);
            this.bUpdates.Name = "bUpdates";
            this.bUpdates.Size = new System.Drawing.Size(120, 23);
            this.bUpdates.TabIndex = 1;
            this.bUpdates.Text = "Check For Updates";
            this.bUpdates.Click += new System.EventHandler(this.bUpdates_Click);
            // 
            // lInstructions
            // 
            this.lInstructions.Location = new System.Drawing.Point(16, 16);
            this.lInstructions.Name = "lInstructions";
            this.lInstructions.Size = new System.Drawing.Size(448, 16);
            this.lInstructions.TabIndex = 0;
            this.lInstructions.Text = "To check for product updates, simply click the button below.";
            // 
            // tabAdvanced
            // 
            this.tabAdvanced.BackColor = System.Drawing.Color.White;
            this.tabAdvanced.Controls.Add(this.label23);
            this.tabAdvanced.Controls.Add(this.chkAdvancedLogging);
            this.tabAdvanced.Controls.Add(this.dtRollback);
            this.tabAdvanced.Controls.Add(this.bRollback);
            this.tabAdvanced.Controls.Add(this.label21);
            this.tabAdvanced.Controls.Add(this.label22);
            this.tabAdvanced.Controls.Add(this.bEmail);
            this.tabAdvanced.Controls.Add(this.label19);
            this.tabAdvanced.Controls.Add(this.label20);
            this.tabAdvanced.Controls.Add(this.bImport);
            this.tabAdvanced.Controls.Add(this.label18);
            this.tabAdvanced.Controls.Add(this.label17);
            this.tabAdvanced.Location = new System.Drawing.Point(4, 22);
            this.tabAdvanced.Name = "tabAdvanced";
            this.tabAdvanced.Size = new System.Drawing.Size(474, 350);
            this.tabAdvanced.TabIndex = 4;
            this.tabAdvanced.Text = "Advanced";
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(24, 310);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(432, 35);
            this.label23.TabIndex = 53;
            this.label23.Text = "Turning this option on can be advantageous in diagnosing problems if you create m" +
                "ultiple pay runs per payroll.  However, this option requires significantly more" +
                " space.";
            // 
            // chkAdvancedLogging
            // 
            this.chkAdvancedLogging.AutoSize = true;
            this.chkAdvancedLogging.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAdvancedLogging.Location = new System.Drawing.Point(11, 290);
            this.chkAdvancedLogging.Name = "chkAdvancedLogging";
            this.chkAdvancedLogging.Size = new System.Drawing.Size(132, 17);
            this.chkAdvancedLogging.TabIndex = 52;
            this.chkAdvancedLogging.Text = "Advanced Logging";
            this.chkAdvancedLogging.UseVisualStyleBackColor = true;
            // 
            // dtRollback
            // 
            this.dtRollback.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtRollback.Location = new System.Drawing.Point(24, 257);
            this.dtRollback.Name = "dtRollback";
            this.dtRollback.Size = new System.Drawing.Size(88, 20);
            this.dtRollback.TabIndex = 51;
            // 
            // bRollback
            // 
            this.bRollback.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.bRollback.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bRollback.Location = new System.Drawing.Point(120, 257);
            this.bRollback.Name = "bRollback";
            this.bRollback.Size = new System.Drawing.Size(75, 23);
            this.bRollback.TabIndex = 50;
            this.bRollback.Text = "Rollback";
            this.bRollback.Click += new System.EventHandler(this.bRollback_Click);
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(24, 217);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(432, 40);
            this.label21.TabIndex = 49;
            this.label21.Text = resources.GetString("label21.Text");
            // 
            // label22
            // 
            this.label22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label22.Location = new System.Drawing.Point(8, 193);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(144, 23);
            this.label22.TabIndex = 48;
            this.label22.Text = "Roll Back PTO";
            // 
            // bEmail
            // 
            this.bEmail.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.bEmail.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bEmail.Location = new System.Drawing.Point(24, 157);
            this.bEmail.Name = "bEmail";
            this.bEmail.Size = new System.Drawing.Size(75, 23);
            this.bEmail.TabIndex = 47;
            this.bEmail.Text = "Send Emails";
            this.bEmail.Click += new System.EventHandler(this.bEmail_Click);
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(24, 124);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(432, 33);
            this.label19.TabIndex = 46;
            this.label19.Text = "If you would like to send out emails to all employees that have current PTO balan" +
                "ces?";
            // 
            // label20
            // 
            this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label20.Location = new System.Drawing.Point(8, 105);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(144, 23);
            this.label20.TabIndex = 45;
            this.label20.Text = "Send Emails";
            // 
            // bImport
            // 
            this.bImport.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.bImport.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bImport.Location = new System.Drawing.Point(24, 68);
            this.bImport.Name = "bImport";
            this.bImport.Size = new System.Drawing.Size(75, 23);
            this.bImport.TabIndex = 44;
            this.bImport.Text = "Import";
            this.bImport.Click += new System.EventHandler(this.bImport_Click);
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(24, 31);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(432, 28);
            this.label18.TabIndex = 4;
            this.label18.Text = "If Syvetix support has instructed you to use the advanced data importer, clic" +
                "k the button below.  It will prompt you for the file that Syvetix has issue" +
                "d you.";
            // 
            // label17
            // 
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.Location = new System.Drawing.Point(8, 12);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(144, 23);
            this.label17.TabIndex = 3;
            this.label17.Text = "Advanced data importer";
            // 
            // tabOverride
            // 
            this.tabOverride.BackColor = System.Drawing.Color.White;
            this.tabOverride.Controls.Add(this.panel1);
            this.tabOverride.Location = new System.Drawing.Point(4, 22);
            this.tabOverride.Name = "tabOverride";
            this.tabOverride.Size = new System.Drawing.Size(474, 350);
            this.tabOverride.TabIndex = 5;
            this.tabOverride.Text = "Supervisor Overrides";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.AliceBlue;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.radNoSupervisor);
            this.panel1.Controls.Add(this.radOverrideSupervisor);
            this.panel1.Controls.Add(this.bSaveOverride);
            this.panel1.Controls.Add(this.picNew);
            this.panel1.Controls.Add(this.lEmpID);
            this.panel1.Controls.Add(this.picOld);
            this.panel1.Controls.Add(this.lSupID);
            this.panel1.Controls.Add(this.lOverID);
            this.panel1.Controls.Add(this.label16);
            this.panel1.Controls.Add(this.label15);
            this.panel1.Controls.Add(this.label14);
            this.panel1.Controls.Add(this.litOver);
            this.panel1.Location = new System.Drawing.Point(8, 8);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(456, 336);
            this.panel1.TabIndex = 29;
            // 
            // radNoSupervisor
            // 
            this.radNoSupervisor.Location = new System.Drawing.Point(40, 192);
            this.radNoSupervisor.Name = "radNoSupervisor";
            this.radNoSupervisor.Size = new System.Drawing.Size(344, 32);
            this.radNoSupervisor.TabIndex = 36;
            this.radNoSupervisor.Text = "This employee does not need approval for time off requests";
            // 
            // radOverrideSupervisor
            // 
            this.radOverrideSupervisor.Checked = true;
            this.radOverrideSupervisor.Location = new System.Drawing.Point(40, 128);
            this.radOverrideSupervisor.Name = "radOverrideSupervisor";
            this.radOverrideSupervisor.Size = new System.Drawing.Size(304, 32);
            this.radOverrideSupervisor.TabIndex = 32;
            this.radOverrideSupervisor.TabStop = true;
            this.radOverrideSupervisor.Text = "This employee should have time off requests approved by a different supervisor";
            this.radOverrideSupervisor.CheckedChanged += new System.EventHandler(this.radOverrideSupervisor_CheckedChanged);
            // 
            // bSaveOverride
            // 
            this.bSaveOverride.BackColor = System.Drawing.Color.AliceBlue;
            this.bSaveOverride.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bSaveOverride.Location = new System.Drawing.Point(32, 248);
            this.bSaveOverride.Name = "bSaveOverride";
            this.bSaveOverride.Size = new System.Drawing.Size(75, 23);
            this.bSaveOverride.TabIndex = 30;
            this.bSaveOverride.Text = "Save";
            this.bSaveOverride.UseVisualStyleBackColor = false;
            this.bSaveOverride.Click += new System.EventHandler(this.bSaveOverride_Click);
            // 
            // picNew
            // 
            this.picNew.BackColor = System.Drawing.Color.AliceBlue;
            this.picNew.Image = ((System.Drawing.Image)(resources.GetObject("picNew.Image")));
            this.picNew.Location = new System.Drawing.Point(264, 160);
            this.picNew.Name = "picNew";
            this.picNew.Size = new System.Drawing.Size(20, 20);
            this.picNew.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picNew.TabIndex = 29;
            this.picNew.TabStop = false;
            this.picNew.Click += new System.EventHandler(this.picNew_Click);
            // 
            // lEmpID
            // 
            this.lEmpID.BackColor = System.Drawing.Color.White;
            this.lEmpID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lEmpID.Location = new System.Drawing.Point(160, 64);
            this.lEmpID.Name = "lEmpID";
            this.lEmpID.Size = new System.Drawing.Size(100, 23);
            this.lEmpID.TabIndex = 26;
            this.lEmpID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // picOld
            // 
            this.picOld.Image = ((System.Drawing.Image)(resources.GetObject("picOld.Image")));
            this.picOld.Location = new System.Drawing.Point(264, 64);
            this.picOld.Name = "picOld";
            this.picOld.Size = new System.Drawing.Size(20, 20);
            this.picOld.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picOld.TabIndex = 24;
            this.picOld.TabStop = false;
            this.picOld.Click += new System.EventHandler(this.picOld_Click);
            // 
            // lSupID
            // 
            this.lSupID.BackColor = System.Drawing.Color.White;
            this.lSupID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lSupID.Location = new System.Drawing.Point(160, 96);
            this.lSupID.Name = "lSupID";
            this.lSupID.Size = new System.Drawing.Size(100, 23);
            this.lSupID.TabIndex = 27;
            this.lSupID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lOverID
            // 
            this.lOverID.BackColor = System.Drawing.Color.White;
            this.lOverID.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lOverID.Location = new System.Drawing.Point(160, 160);
            this.lOverID.Name = "lOverID";
            this.lOverID.Size = new System.Drawing.Size(100, 23);
            this.lOverID.TabIndex = 28;
            this.lOverID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(32, 96);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(128, 23);
            this.label16.TabIndex = 2;
            this.label16.Text = "Great Plains Supervisor:";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(32, 64);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(100, 23);
            this.label15.TabIndex = 1;
            this.label15.Text = "Employee:";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(8, 8);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(376, 40);
            this.label14.TabIndex = 0;
            this.label14.Text = "If you wish to override the supervisor for a specific employee for time-off appro" +
                "val purposes, you may do so below:";
            // 
            // litOver
            // 
            this.litOver.Location = new System.Drawing.Point(72, 160);
            this.litOver.Name = "litOver";
            this.litOver.Size = new System.Drawing.Size(128, 23);
            this.litOver.TabIndex = 3;
            this.litOver.Text = "New Supervisor:";
            this.litOver.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabConfig
            // 
            this.tabConfig.BackColor = System.Drawing.Color.White;
            this.tabConfig.Controls.Add(this.groupBox3);
            this.tabConfig.Controls.Add(this.groupBox2);
            this.tabConfig.Controls.Add(this.groupMaxCarryOrder);
            this.tabConfig.Controls.Add(this.groupBox1);
            this.tabConfig.Location = new System.Drawing.Point(4, 22);
            this.tabConfig.Name = "tabConfig";
            this.tabConfig.Size = new System.Drawing.Size(474, 350);
            this.tabConfig.TabIndex = 6;
            this.tabConfig.Text = "Configuration";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.radReduceCardBalancesYes);
            this.groupBox3.Controls.Add(this.radReduceCardBalancesNo);
            this.groupBox3.Location = new System.Drawing.Point(259, 16);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(205, 72);
            this.groupBox3.TabIndex = 13;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Reduce employee card values when posting balances?";
            // 
            // radReduceCardBalancesYes
            // 
            this.radReduceCardBalancesYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radReduceCardBalancesYes.Location = new System.Drawing.Point(102, 35);
            this.radReduceCardBalancesYes.Name = "radReduceCardBalancesYes";
            this.radReduceCardBalancesYes.Size = new System.Drawing.Size(48, 24);
            this.radReduceCardBalancesYes.TabIndex = 7;
            this.radReduceCardBalancesYes.Text = "Yes";
            // 
            // radReduceCardBalancesNo
            // 
            this.radReduceCardBalancesNo.Checked = true;
            this.radReduceCardBalancesNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radReduceCardBalancesNo.Location = new System.Drawing.Point(54, 35);
            this.radReduceCardBalancesNo.Name = "radReduceCardBalancesNo";
            this.radReduceCardBalancesNo.Size = new System.Drawing.Size(48, 24);
            this.radReduceCardBalancesNo.TabIndex = 6;
            this.radReduceCardBalancesNo.TabStop = true;
            this.radReduceCardBalancesNo.Text = "No";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radTerminalYes);
            this.groupBox2.Controls.Add(this.radTerminalNo);
            this.groupBox2.Location = new System.Drawing.Point(16, 16);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(205, 72);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Are you running a Terminal Services Network?";
            // 
            // radTerminalYes
            // 
            this.radTerminalYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radTerminalYes.Location = new System.Drawing.Point(105, 35);
            this.radTerminalYes.Name = "radTerminalYes";
            this.radTerminalYes.Size = new System.Drawing.Size(48, 24);
            this.radTerminalYes.TabIndex = 5;
            this.radTerminalYes.Text = "Yes";
            // 
            // radTerminalNo
            // 
            this.radTerminalNo.Checked = true;
            this.radTerminalNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radTerminalNo.Location = new System.Drawing.Point(57, 35);
            this.radTerminalNo.Name = "radTerminalNo";
            this.radTerminalNo.Size = new System.Drawing.Size(48, 24);
            this.radTerminalNo.TabIndex = 4;
            this.radTerminalNo.TabStop = true;
            this.radTerminalNo.Text = "No";
            // 
            // groupMaxCarryOrder
            // 
            this.groupMaxCarryOrder.Controls.Add(this.panOrderings);
            this.groupMaxCarryOrder.Controls.Add(this.label13);
            this.groupMaxCarryOrder.Controls.Add(this.label12);
            this.groupMaxCarryOrder.Location = new System.Drawing.Point(16, 112);
            this.groupMaxCarryOrder.Name = "groupMaxCarryOrder";
            this.groupMaxCarryOrder.Size = new System.Drawing.Size(448, 120);
            this.groupMaxCarryOrder.TabIndex = 9;
            this.groupMaxCarryOrder.TabStop = false;
            this.groupMaxCarryOrder.Text = "How do you want maximums and carry-overs applied?";
            // 
            // panOrderings
            // 
            this.panOrderings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panOrderings.Location = new System.Drawing.Point(9, 22);
            this.panOrderings.Name = "panOrderings";
            this.panOrderings.Size = new System.Drawing.Size(436, 95);
            this.panOrderings.TabIndex = 2;
            // 
            // label13
            // 
            this.label13.BackColor = System.Drawing.Color.White;
            this.label13.Dock = System.Windows.Forms.DockStyle.Left;
            this.label13.Location = new System.Drawing.Point(3, 22);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(6, 95);
            this.label13.TabIndex = 1;
            // 
            // label12
            // 
            this.label12.BackColor = System.Drawing.Color.White;
            this.label12.Dock = System.Windows.Forms.DockStyle.Top;
            this.label12.Location = new System.Drawing.Point(3, 16);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(442, 6);
            this.label12.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ckSkipNonCapture);
            this.groupBox1.Location = new System.Drawing.Point(16, 244);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(448, 62);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "PTO Accruals for unpaid employees";
            // 
            // ckSkipNonCapture
            // 
            this.ckSkipNonCapture.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ckSkipNonCapture.Location = new System.Drawing.Point(16, 23);
            this.ckSkipNonCapture.Name = "ckSkipNonCapture";
            this.ckSkipNonCapture.Size = new System.Drawing.Size(416, 24);
            this.ckSkipNonCapture.TabIndex = 12;
            this.ckSkipNonCapture.Text = "Do not accrue PTO for employees who have not had any accruable transactions.";
            // 
            // bOK
            // 
            this.bOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bOK.Location = new System.Drawing.Point(400, 384);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 43;
            this.bOK.Text = "OK";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // Settings
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(482, 416);
            this.ControlBox = false;
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.bOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Closed += new System.EventHandler(this.Settings_Closed);
            this.Load += new System.EventHandler(this.Settings_Load);
            this.tabs.ResumeLayout(false);
            this.tabRegistration.ResumeLayout(false);
            this.tabRegistration.PerformLayout();
            this.tabSupport.ResumeLayout(false);
            this.tabProxy.ResumeLayout(false);
            this.tabProxy.PerformLayout();
            this.tabUpdates.ResumeLayout(false);
            this.tabAdvanced.ResumeLayout(false);
            this.tabAdvanced.PerformLayout();
            this.tabOverride.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picNew)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picOld)).EndInit();
            this.tabConfig.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupMaxCarryOrder.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #region Form Event Handlers
        private void linkProPTO_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                Process.Start("iexplore", "http://www.syvetix.com/propto");
            } catch {}
        }

        private void Settings_Load(object sender, System.EventArgs e) {

        }

        /// <summary>
        /// Gathers log files, then, unless Just Logs is ticked, PTO tables and a fixed set of other
        /// tables, and sends them in one call. Each step has its own try, so one failure is logged
        /// and marks the result red without stopping the later steps.
        /// </summary>
        private void bUpload_Click(object sender, System.EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            labUpload.ForeColor = Color.Black;
            labUpload.Text = "Collecting data for upload.  This could take several minutes depending on the size of your company.";
            pbUpload.Visible = true;
            // Lets the label and progress bar repaint before the long synchronous work below
            // blocks the UI thread.
            Application.DoEvents();

            Logger.WriteToLog("Client is uploading data");


            // Called first; the AddUploadFile calls and the PerformUploads call below all come
            // after it.
            Transmit.StartCollectingUploads();
            
            bool somethingWentWrong = false;

            //first, attempt to upload any log files that are lying around
            try {
                // One try covers both directories, so an error listing the first directory also
                // skips the second.
                string[] dirsToLookIn = new string[]{Application.StartupPath, GeneralProperties.SyvetixUpdaterPath};
                foreach (string theDir in dirsToLookIn) {
                    foreach (string logFile in Directory.GetFiles(theDir, "*.log")) {
                        Transmit.AddUploadFile(logFile);
                    }

                    foreach (string oldLog in Directory.GetFiles(theDir, "*.old")) {
                        Transmit.AddUploadFile(oldLog);
                    }
                }
  
            } catch (Exception exc) {
                Logger.WriteToLog(exc, "Error while uploading log files.");
                somethingWentWrong = true;
            }
            //second, collect and transmit all non-log data            
            if (!chkLogsOnly.Checked) {

                // Selects user tables (xtype 'U') whose names start with pto. Both casings are
                // listed so the match also works under a case-sensitive collation.
                DataTable ptoTablez = SqlUtils.ExecuteReader("select distinct name from sysobjects where xtype = 'U' and (name like 'pto%' or name like 'PTO%')", MainForm.Connection1);

                // Sets the bar's range to one step per PTO table plus 8; for example, 30 tables
                // give a Maximum of 38.
                pbUpload.Maximum = ptoTablez.Rows.Count + 8;
                pbUpload.Value = 0;
                bUpload.Enabled = false;
                Application.DoEvents();
                foreach (DataRow dr in ptoTablez.Rows) {
                    try {
                        // Uploads the query result as a file named after the table, for example
                        // ptosettings.dat.
                        Transmit.AddUploadFile("select * from " + dr[0].ToString(), dr[0].ToString() + ".dat", MainForm.Connection1);
                        pbUpload.Increment(1);
                        Application.DoEvents();
                    } catch (Exception exc) {
                        Logger.WriteToLog(exc, "Error while uploading one of the sql tables (" + dr[0] + ")");
                        somethingWentWrong = true;
                    }
                }
                try {
                    // The exists guard means a database without this table returns no rows, so the
                    // upload still goes ahead.
                    Transmit.AddUploadFile("if exists(select * from sysobjects where name like 'UPR00100') select * from UPR00100", "UPR00100.dat", MainForm.Connection1);
                    pbUpload.Increment(1);
                } catch (Exception exc) {
                    Logger.WriteToLog(exc, "Error while uploading UPR00100");
                    somethingWentWrong = true;
                }

                try {
                    Transmit.AddUploadFile("if exists(select * from sysobjects where name like 'EX00100') select * from EX00100 ", "EXT00100.dat", MainForm.Connection1);
                    pbUpload.Increment(1);
                } catch (Exception exc) {
                    Logger.WriteToLog(exc, "Error while uploading EXT00100");
                    somethingWentWrong = true;
                }

                // History uploads cover only checks dated after a point 18 months before now. The
                // cutoff is embedded as the DateTime's current-culture text.
                int numMonths = -18;
                try {
                    if (ckHistory.Checked) {
                        Transmit.AddUploadFile("select * from UPR30300 where CHEKDATE > '" + DateTime.Now.AddMonths(numMonths) + "'", "UPR30300.dat", MainForm.Connection1);
                        pbUpload.Increment(1);
                    }
                } catch (Exception exc) {
                    Logger.WriteToLog(exc, "Error while uploading  UPR30300");
                    somethingWentWrong = true;
                }

                try {
                    if (ckHistory.Checked) {
                        Transmit.AddUploadFile("select * from UPR30100 where CHEKDATE > '" + DateTime.Now.AddMonths(numMonths) + "'", "UPR30100.dat", MainForm.Connection1);
                        pbUpload.Increment(1);
                    }
                } catch (Exception exc) {
                    Logger.WriteToLog(exc, "Error while uploading  UPR30100");
                    somethingWentWrong = true;
                }

                // Failures in this loop are logged but do not set somethingWentWrong, so a
                // database missing any of these tables still reports success.
                string[] falsePositives = new string[] { "UPR00400", "UPR41500", "EX010130", "TATM1030", "TATM0130", "UPR41200", "UPR10202",
                    "UPR40600", 
                    "SY01200", "UPR40100", "UPR10203", "TATX1030", "HR2UNI01", "DYNAMICS.DBO.HREXTR12"
                };

                foreach (string file in falsePositives) {
                    try {
                        Transmit.AddUploadFile("select * from " + file, file + ".dat", MainForm.Connection1);
                        pbUpload.Increment(1);
                    } catch (Exception exc) {
                        Logger.WriteToLog(exc, "Error while uploading " + file);
                    }
                }
            }            
            //third, transmit all collected data

                labUpload.Text = "Transmitting data to Syvetix.  This could take several minutes depending on your internet connection.";
                Application.DoEvents();
                try {
                    // The remote folder name is built from the database name; for example,
                    // database TWO gives _PROPTO_\TWO.
                    Transmit.PerformUploads("_PROPTO_\\" + MainForm.Connection1.Database, false, true, 2000000);
                } catch (Exception exc) {
                    Logger.WriteToLog(exc, "Error while actually transmitting the upload data.");
                    somethingWentWrong = true;
                }                
            

            
            //release progress bar
            if (somethingWentWrong) {
                labUpload.Text = "Errors were encountered during the upload process.  One or more files may not have been successfully transmitted to Syvetix.";
                labUpload.ForeColor = Color.Red;
            } else {
                labUpload.Text = "Upload Completed Successfully";
            }
            this.Cursor = Cursors.Default;

            // In the logs-only path bUpload was never disabled, so this line only matters after a
            // full upload.
            bUpload.Enabled = true;
            pbUpload.Visible = false;


        }



        /// <summary>
        /// Strips dashes and handles a pasted full key. Assigning reg1.Text raises this handler
        /// again before the rest of the method runs. For example, pasting ABCDE-FGHIJ-KLMNO becomes
        /// 15 characters, which are split into three upper-cased groups of 5; reg1 is then "ABCDE",
        /// and that nested call moves focus to reg2. Any other length over 5, such as "ABCDEFG", is
        /// cut to its first 5 characters.
        /// </summary>
        private void reg1_TextChanged(object sender, System.EventArgs e) {
            reg1.Text = reg1.Text.Replace("-", "");

            if (reg1.Text.Length == 15) {
                string temp = reg1.Text;
                reg1.Text = temp.Substring(0, 5).ToUpper();
                reg2.Text = temp.Substring(5, 5).ToUpper();
                reg3.Text = temp.Substring(10, 5).ToUpper();
            } else if (reg1.Text.Length == 5) {
                reg2.Focus();
            }

            if (reg1.Text.Length > 5) {
                reg1.Text = reg1.Text.Substring(0, 5);
                reg2.Focus();
            }
        }

        /// <summary>
        /// Upper-cases the text when focus leaves the box. Typed characters keep their case until
        /// then.
        /// </summary>
        private void reg1_Leave(object sender, System.EventArgs e) {
            TextBox tb = (TextBox)sender;
            tb.Text = tb.Text.ToUpper();
        }

        /// <summary>
        /// Moves focus to reg3 once 5 characters are in reg2; reg3 has no matching handler.
        /// </summary>
        private void reg2_TextChanged(object sender, System.EventArgs e) {
            if (reg2.Text.Length == 5) {
                reg3.Focus();
            }
        }
        #endregion
        #region Registration

        /// <summary>
        /// True until AttemptRegistration first runs, so reading Valid triggers one lazy load of
        /// the stored key.
        /// </summary>
        private bool preload = true;

        #region Registration Properties

        /// <summary>
        /// On first read this loads the stored key and validates it. After that it returns the
        /// result cached by the last AttemptRegistration.
        /// </summary>
        public bool Valid {
            get {
                if (preload) {
                    FirstTimeReg();
                }
                return valid;
            }
        }
        #endregion
        /// <summary>
        /// The service key sent with every GetProRegistrationInfo call.
        /// </summary>
        private string webkey = "<WEB_SERVICE_KEY>";

        /// <summary>
        /// If the subkey is missing, GetValue throws and the empty catch falls through to
        /// AttemptRegistration with blank boxes. If only the value is missing, the method returns
        /// early, valid stays false and preload stays true, so the next read of Valid tries again.
        /// </summary>
        private void FirstTimeReg() {

            try {

                RegistryKey hRegKey = Microsoft.Win32.Registry.LocalMachine;
                hRegKey = hRegKey.OpenSubKey("SOFTWARE\\SyveTix\\Professional PTO");
                string strValue;
                strValue = (string) hRegKey.GetValue("RegKey");
                if (strValue == null) {
                    return;
                } else {
                    strValue = strValue.Replace("-", "");
                    // Setting reg1 to the whole key without dashes lets reg1_TextChanged split a
                    // 15-character key across the three boxes.
                    reg1.Text = strValue;
                }
            } catch {;}

            AttemptRegistration();
        }




        /// <summary>
        /// Saves the key, without dashes, only after it validates. If the subkey is absent, the
        /// writable OpenSubKey returns null, SetValue throws, and the error is only logged.
        /// </summary>
        private void bUpdateKey_Click(object sender, System.EventArgs e) {
            AttemptRegistration();
            if (valid) {
                try {
                    string updatedKey = reg1.Text + reg2.Text + reg3.Text;

                    Microsoft.Win32.RegistryKey hRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\SyveTix\\Professional PTO", true);
                    hRegKey.SetValue("RegKey", updatedKey);
                } catch (Exception exc) {
                    Logger.WriteToLog(exc, "Could not save regkey to registry");
                }
            }
        }


        /// <summary>
        /// Result of the last AttemptRegistration; false until every check there passes.
        /// </summary>
        private bool valid;
        /// <summary>
        /// Null until a registration passes every check, and reset to null at the start of each
        /// attempt.
        /// </summary>
        public ServiceProRegistrationInfo PRI {
            get {
                return verifiedPRI;
            }
        }
        private ServiceProRegistrationInfo verifiedPRI = null;
        /// <summary>
        /// Resets the result fields first, so any early return leaves valid false and PRI null. It
        /// asks the web service for license info and, if the call throws, falls back to the
        /// encrypted local cache. The cache is then rewritten and the info is checked in this
        /// order: null, error string, active employee count. Only after all of these pass is it
        /// stored and marked valid.
        /// </summary>
        private void AttemptRegistration() {
            verifiedPRI = null;
            preload = false;

            string regKey = reg1.Text + reg2.Text + reg3.Text;
            valid = false;
            this.Cursor = Cursors.WaitCursor;

            GSService gsService = null;
            ServiceProRegistrationInfo info = null;

            //get the path to the local registration file
            string localRegPath = GeneralProperties.PTOClientPath + "RegInfo.dat";
            
            // One serializer is used both to read the cache on fallback and to rewrite it below.
            XmlSerializer serializer = new XmlSerializer(typeof(ServiceProRegistrationInfo));

            byte[] myFileBytes = null;
            MemoryStream ms = null;
            int decrptedLength; //unused

            try {
                gsService = new GSService();
                info = gsService.GetProRegistrationInfo(this.webkey, regKey);
                                                
            } catch (Exception exc) {                
                Logger.WriteToLog("Error Retrieving RegistrationInfo from WebService.  Using last know valid RegistrationInfo.", exc);
                //if you couldnt get a new reglic, get an old one
                if (!System.IO.File.Exists(localRegPath)) {
                    labregistration.Text = "Unable to contact Syvetix' authorization servers.";
                    labregistration.ForeColor = Color.Red;
                    this.Cursor = Cursors.Default;
                    return;
                }
    
                //try and deserialize the local encrypted file
                myFileBytes = Crypto.DecompressToBytes(localRegPath, out decrptedLength);
                ms = new MemoryStream(myFileBytes);
                try {
                    info = (ServiceProRegistrationInfo)serializer.Deserialize(ms);
                } catch (InvalidOperationException readExc) {
                    Logger.WriteToLog("Error reading local registration Info object", readExc);
                }

            }

            //save the new info to the encrypted local file
            ms = new MemoryStream();
            // The cache is rewritten before info is inspected, so it holds the latest response, or
            // the re-saved cached copy on fallback.
            serializer.Serialize(ms, info);
            myFileBytes = Crypto.CompressToBytes(ms.ToArray());

            FileStream writeFile;
            try {
                writeFile = new FileStream(localRegPath, FileMode.Create);
                writeFile.Write(myFileBytes, 0, myFileBytes.Length);
                writeFile.Close();
            } catch (Exception exc) {
                Logger.WriteToLog("Error encrypting local registration Info object", exc);
                return;
            }
            if (info == null) {
                labregistration.Text = "Unable to contact Syvetix' authorization servers.";
                labregistration.ForeColor = Color.Red;
                this.Cursor = Cursors.Default;
                return;
            }

            // Set before the error check, so CompanyID reflects a response that carried an
            // errorstring.
            companyid = info.companyid;
            if (info.errorstring != null) {
                labregistration.Text = info.errorstring;
                labregistration.ForeColor = Color.Red;
                this.Cursor = Cursors.Default;
                return;
            }
            int employees = GetActiveEmps();

            // For example, maxemps 50 with 62 active employees fails with "62 ... 50".
            // Int32.MaxValue comes only from a failed count and fails every limit, so it gets its
            // own message.
            if (info.maxemps < employees) {
                if (employees == Int32.MaxValue) {
                    labregistration.Text = "Professional PTO was unable to detect the number of employees on your system and can not authorize you.";
                } else {
                    labregistration.Text = "You currently have " + employees + " active employees but are only authorized for " + info.maxemps;
                }
                labregistration.ForeColor = Color.Red;
                this.Cursor = System.Windows.Forms.Cursors.Default;
                return;
            }

            verifiedPRI = info;
            // Only this path sets verifiedPRI and valid, and it shows the expiry as a short date
            // in the current culture.
            labregistration.Text = "Your registration expires on " + info.expires.ToShortDateString() + ".";
            labregistration.ForeColor = Color.Black;
            valid = true;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// When AtParks is set, 0 is returned, which passes any non-negative maxemps. A query
        /// failure returns Int32.MaxValue so the caller rejects the license.
        /// </summary>
        private int GetActiveEmps() {
            if (GeneralProperties.AtParks) {
                return 0;
            }

            try {
                // Counts UPR00100 rows whose INACTIVE is 0; count(*) arrives as an int, so the
                // cast matches.
                int activeEmps = (int)SqlUtils.ExecuteScalar("select count(*) from UPR00100 where INACTIVE = 0", MainForm.Connection1);
                return activeEmps;
            } catch (Exception exc) {
                Logger.WriteToLog("Error while getting active emp count ", exc);
                return Int32.MaxValue;
            }
        }

        #endregion
        #region Event Handlers
        /// <summary>
        /// Steps run in this order: proxy registry values (only when dirty, and including
        /// MultiServer), LoadProxy, the checked max/carry ordering, then three ptosettings rows.
        /// Each step has its own try; any failure shows one message, and the form closes either
        /// way.
        /// </summary>
        private void bOK_Click(object sender, System.EventArgs e) {	
	    bool errorUpdSett = false;
            if (bDirtyProxySettings) // if we've not changed anything don't set it again
	    {
                try {
                    RegistryKey hRegKey = Microsoft.Win32.Registry.LocalMachine;
                    try {
			// Opens the key writable, or creates it when OpenSubKey returns null. If opening
			// throws, the catch attempts the create again, and an exception there goes to the
			// outer catch.
			hRegKey = hRegKey.OpenSubKey("SOFTWARE\\SyveTix", true) ?? hRegKey.CreateSubKey("SOFTWARE\\SyveTix");
		    }
	    	    catch (Exception exc) {
		        Logger.WriteToLog("Error Key for Proxy settings appears to be missing or inaccessible.", exc);
                        hRegKey = hRegKey.CreateSubKey("SOFTWARE\\SyveTix");
		    }
                    hRegKey.SetValue("ProxAdd", txtadd.Text);
                    hRegKey.SetValue("ProxPort", txtport.Text);
                    hRegKey.SetValue("ProxUse", useproxy.Checked.ToString());
                    hRegKey.SetValue("ProxPost", txtPost.Text);
                    hRegKey.SetValue("ProxUser", txtuser.Text);
                    // Stored as protected bytes with LocalMachine scope, which the constructor's
                    // byte[] branch reverses.
                    hRegKey.SetValue("ProxPass", ProtectedData.Protect(Encoding.UTF8.GetBytes(txtPass.Text), null, DataProtectionScope.LocalMachine));
                    // Written only inside the dirty-proxy block, so the terminal choice is saved
                    // only when proxy settings are marked changed.
                    hRegKey.SetValue("MultiServer", radTerminalYes.Checked ? "True" : "False");
		
                } catch (Exception exc) {
                    Logger.WriteToLog("Error while saving registry settings.", exc);                    
		    errorUpdSett = true;
                }            
                // Runs even when saving failed, so the main form reloads whatever the registry now
                // holds.
                MainForm.LoadProxy();
            }

	    //update maxcarry
	    try {
		// Only the checked button's DBCmd runs; if none is checked, the ordering setting is left
		// untouched.
		foreach (Control c in panOrderings.Controls) {
		    RadioButton r = c as RadioButton;
		    if (r != null && r.Checked) {
			MaxCarryOrdering ordering = (MaxCarryOrdering) r.Tag;
			SqlUtils.ExecuteNonQuery(ordering.DBCmd, MainForm.Connection1);
		    }
		}
	    } catch (Exception exc) {
                Logger.WriteToLog("Error updating Max/Carry order Setting.", exc);
		errorUpdSett = true;
	    }

            try {
                // Each setting is stored as the text of a bool, "True" or "False", matching the
                // constructor's comparisons.
                UpdateSettings("SkipNonCap", this.ckSkipNonCapture.Checked.ToString());
            } catch (Exception exc) {
                Logger.WriteToLog("Error updating SkipNonCap Setting.", exc);
		errorUpdSett = true;
	    }

            try {
                UpdateSettings("ReduceCards", this.radReduceCardBalancesYes.Checked.ToString());
            } catch (Exception exc) {
                Logger.WriteToLog("Error updating ReduceDynEmpCards Setting.", exc);
		errorUpdSett = true;
            }

            try
            {
                UpdateSettings("AdvancedLogging", this.chkAdvancedLogging.Checked.ToString());
            }
            catch (Exception exc)
            {
                Logger.WriteToLog("Error updating AdvancedLogging Setting.", exc);
                errorUpdSett = true;
            }

            if (errorUpdSett) {
		MessageBox.Show("An error occurred while attempting to store your settings.  Please ensure that you have sufficient permissions on your computer and try again.", "Data Persistance Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
	    }
            Close();
        }

        /// <summary>
        /// Replaces a setting by deleting every row with that name and then inserting one row, so
        /// duplicates collapse to one. The two statements are not in a transaction: if the insert
        /// fails, the row is gone, and on the next open the setting reads as not "True"
        /// (ReduceCards is re-created as True). The insert gives no column list, so it relies on
        /// the table's column order being name, then val.
        /// </summary>
        private void UpdateSettings(string name, string val) {
            SqlUtils.ExecuteNonQuery("delete from ptosettings where name = " + SqlUtils.SqlPrep(name), MainForm.Connection1);
            SqlUtils.ExecuteNonQuery("insert into ptosettings VALUES(" + SqlUtils.SqlPrep(name) + ", " + SqlUtils.SqlPrep(val) + ")", MainForm.Connection1);
        }


        /// <summary>
        /// Marks proxy settings dirty and enables every text box on the proxy tab only while the
        /// box is checked.
        /// </summary>
        private void useproxy_CheckedChanged(object sender, System.EventArgs e) {
	    bDirtyProxySettings = true;

            lock (this) {
                foreach (Control c in tabProxy.Controls) {
                    if (c is TextBox) {
                        c.Enabled = useproxy.Checked;
                    }
                }
            }
        }

        /// <summary>
        /// When the latest installed framework version starts with "v1", an upgrade dialog is shown
        /// instead. Otherwise the updater is launched for this server and database.
        /// </summary>
        private void bUpdates_Click(object sender, System.EventArgs e) {
            if (VoyeurUtils.LatestDotNet.StartsWith("v1")) {
                Logger.WriteToLog("Won't check for updates from settings-- they're on an old version of .NET.");
                DotNetUpgrade up = new DotNetUpgrade();
                up.ShowDialog();
                return;
            }

            GeneralProperties.RunUpdater("PROPTO", SilentModes.PlayNice, MainForm.Connection1.DataSource, MainForm.Connection1.Database);
        }
        #endregion

        private void Settings_Closed(object sender, System.EventArgs e) {

            

        }



        private void picOld_Click(object sender, System.EventArgs e) {

            Lookup look = new Lookup(Lookup.LookupTypes.Employee);
            look.selectionMode = System.Windows.Forms.SelectionMode.One;
            look.ShowDialog();

            if (look.SelectedItems.Length > 0) {
                lEmpID.Text = look.SelectedItems[0].ToString();
            }

            lSupID.Text = string.Empty;

            SqlCommand sql = new SqlCommand("ptogetgpsupervisor", MainForm.Connection1);
            sql.CommandType = CommandType.StoredProcedure;
            sql.Parameters.AddWithValue("@EmpID", lEmpID.Text);

            using(GSSqlDataReader reader = (GSSqlDataReader) sql.ExecuteReader()) {
                if (reader.Read()) {
                    lSupID.Text = reader.GetString(0);
                }
            }

            // Both override fields are reset before reading, so a previous employee's override
            // does not carry over when this one has none.
            lOverID.Text = string.Empty;
            radOverrideSupervisor.Checked = true;
            // The same command is reused, so @EmpID from the first procedure is passed again.
            sql.CommandText = "ptogetoverridesupervisor";

            using(GSSqlDataReader reader = (GSSqlDataReader) sql.ExecuteReader()) {
                if (reader.Read()) {
                    string override1 = reader.GetString(0);
                    // "[None]" is the marker that bSaveOverride writes for an employee who needs
                    // no approval.
                    if (override1 == "[None]") {
                        radNoSupervisor.Checked = true;
                    } else {
                        lOverID.Text = override1;
                    }
                }
            }

        }

        /// <summary>
        /// Cancelling the lookup clears the new supervisor instead of keeping the old one.
        /// </summary>
        private void picNew_Click(object sender, System.EventArgs e) {
            Lookup look = new Lookup(Lookup.LookupTypes.Employee);
            look.selectionMode = System.Windows.Forms.SelectionMode.One;
            look.ShowDialog();

            if (look.SelectedItems.Length > 0) {
                lOverID.Text = look.SelectedItems[0].ToString();
            } else {
                lOverID.Text = "";
            }
        }

        private void bSaveOverride_Click(object sender, System.EventArgs e) {
            try {

                // With the override option chosen, a supervisor must be picked first; the
                // no-supervisor option needs none.
                if (radOverrideSupervisor.Checked && this.lOverID.Text.Length == 0) {
                    VisualUtils.ShowError("You must choose a new supervisor before you may save.", "Incomplete");
                    return;
                }

                SqlCommand sql = new SqlCommand("ptosaveoverridesupervisor", MainForm.Connection1);
                sql.CommandType = System.Data.CommandType.StoredProcedure;
                sql.Parameters.AddWithValue("@EmpID", this.lEmpID.Text);
                // Saves the "[None]" marker when no approval is needed, which picOld_Click reads
                // back.
                sql.Parameters.AddWithValue("@SupervisorID", this.radNoSupervisor.Checked ? "[None]" : this.lOverID.Text);

                sql.ExecuteNonQuery();

            } catch (Exception exc) {
                VisualUtils.ShowError("Unexpected error while saving supervisor override.", "Error");
                Logger.WriteToLog(exc, "Saving Supervisor Override");
            }
        }

        /// <summary>
        /// Only the override button raises this event. Because the two radio buttons share panel1,
        /// checking either one changes this button and so runs the handler.
        /// </summary>
        private void radOverrideSupervisor_CheckedChanged(object sender, System.EventArgs e) {
            bool visible = !radNoSupervisor.Checked;
            this.litOver.Enabled = visible;
            this.lOverID.Enabled = visible;
            this.picNew.Enabled = visible;
        }

        /// <summary>
        /// Runs a chosen SQL file against the main connection after logging its path. The cursor is
        /// restored in finally on both success and error.
        /// </summary>
        private void bImport_Click(object sender, System.EventArgs e) {

            OpenFileDialog fileDia = new OpenFileDialog();

            fileDia.Title = "Browse to Syvetix' Import File";
            fileDia.Filter = "Advanced Import File|*.sql|All Files|*.*";
            fileDia.CheckFileExists = true;

            DialogResult result = fileDia.ShowDialog();

            if (result != DialogResult.OK) {
                return;
            }

            Logger.WriteToLog("User is running a SQL file from the settings screen. Filename: " + fileDia.FileName);

            this.Cursor = Cursors.WaitCursor;

            try {
                SqlUtils.ExecuteSqlFile(fileDia.FileName, MainForm.Connection1);
                VisualUtils.ShowInfo("Advanced import completed successfully.", "Import Successful");
                Logger.WriteToLog("Import completed successfully.");
            } catch (Exception exc) {
                VisualUtils.ShowError("Error while performing advanced data import.", "Data Import Error");
                Logger.WriteToLog(exc, "Error while running sql file.");
            } finally {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Exceptions from starting the browser process are swallowed, so a missing browser makes
        /// the click do nothing.
        /// </summary>
        private void linkProPTO_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                Process.Start("iexplore", "http://www.syvetix.com/support/index.shtml");
            } catch {}
        }

        /// <summary>
        /// Rebuilds ptoemail from every EMPLOYID in ptoempav, then sends. SendEmails and the
        /// completion message run even when the rebuild failed.
        /// </summary>
        private void bEmail_Click(object sender, System.EventArgs e) {

            try {
                SqlUtils.ExecuteNonQuery("delete from ptoemail; insert into ptoemail select EMPLOYID from ptoempav as empid", MainForm.Connection1);
            } catch (Exception exc) {
                Logger.WriteToLog(exc, "Error while collecting employees for sending mail.");
                VisualUtils.ShowError("Professional PTO was unable to gather employees to be sent PTO emails.", "Error collecting employees");
            }

            ConfirmPTO.SendEmails();
            VisualUtils.ShowInfo("Professional PTO has sent employee emails.", "Emails Completed");
        }

        /// <summary>
        /// Undoes transactions dated after the chosen date, newest first, each against the balance
        /// it changed. Writes go through one transaction on Connection2 while rows are read on
        /// Connection1. Each undone row is renamed with an RB prefix so later rollbacks skip it.
        /// </summary>
        private void bRollback_Click(object sender, System.EventArgs e) {
            //we're going to loop through all transactions back until X date.
            SqlTransaction rollbackTrans = null;
            try {
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();
                // The date is passed as yyyyMMdd in the invariant culture. If no transaction is
                // later than it, min returns NULL, the int cast throws, and the rollback reports
                // failure before anything changes.
                int mintrans = (int)SqlUtils.ExecuteScalar("select min(transactionid) from ptotransactionhistory where transdate > " + SqlUtils.SqlPrep(this.dtRollback.Value.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)), MainForm.Connection1);
                rollbackTrans = MainForm.Connection2.BeginTransaction();
                
                // Descending order unwinds the latest change first; rows already marked RB are
                // excluded so nothing is undone twice.
                using (GSSqlDataReader sqlr = SqlUtils.GetReader("select * from ptotransactionhistory where transactionid >= " + mintrans + " and transtype not like 'RB%' order by transactionid desc", MainForm.Connection1)) {
                    while (sqlr.Read()) {
                        SqlCommand updater = new SqlCommand();
                        updater.Connection = MainForm.Connection2;
                        updater.Transaction = rollbackTrans;

                        string empid = sqlr.GetString("empid");
                        //determine what type of update it is
                        switch (sqlr.GetString("transtype")) {
                            case "PTOEdit":
                            case "CarryOverAdj":
                            case "MaxAdjustment":
                            case "PTOAccrual":
                            case "PTOReduction":
                                // The stored balance after the transaction, minus its change,
                                // gives the balance before it. For example, 40 after an 8-hour
                                // accrual restores 32.
                                decimal newbalance = sqlr.GetDecimal("hoursbalance") - sqlr.GetDecimal("hours");
                                updater.CommandText = "update ptoempav set " + sqlr.GetString("ptotypeid") + " = @newbalance where employid = @empid";
                                updater.Parameters.Clear();
                                updater.Parameters.AddWithValue("@newbalance", newbalance);
                                updater.Parameters.AddWithValue("@empid", empid);
                                updater.ExecuteNonQuery();
                                break;

                            case "SchedReduction":
                            case "SchedAccrual":
                            case "UnkAccrual":
                            case "UnkReduction":
                            case "Hours Lost":
                                // Undoes the schedule counters the same way. For example,
                                // hoursbalance 120 with hours 40 gives 80 hours worked.
                                decimal newhours = sqlr.GetDecimal("hoursbalance") - sqlr.GetDecimal("hours");
                                decimal newdays = sqlr.GetDecimal("daysbalance") - sqlr.GetDecimal("days");
                                decimal newweeks = sqlr.GetDecimal("weeksbalance") - sqlr.GetDecimal("weeks");

                                updater.CommandText = "Select collectionstartdate from ptounusedtime where empid = @empid and ptoscheduleid = @scheduleid";
                                updater.Parameters.Clear();
                                updater.Parameters.AddWithValue("@empid", empid);
                                updater.Parameters.AddWithValue("@scheduleid", sqlr.GetString("ptoscheduleid"));

                                // A missing ptounusedtime row returns null, so the cast throws and
                                // the whole rollback is undone.
                                DateTime initialCollectionDate = (DateTime)updater.ExecuteScalar();
                                DateTime newCollectionDate = initialCollectionDate;


                                bool accrual = sqlr.GetString("transtype").IndexOf("Accrual") != -1;
                                // Only accruals whose restored hours are zero move the collection
                                // start date back, and only for codes that are not incremental.
                                if (accrual && newhours == 0) {
                                    //if we're dealing with an accrual where the new accrual is 0, we need to check our frequency.
                                    //if it's set for per-pay, we need to check earnspan2/earnamount2 and remove X "earnspan2" from the collection date.
    
                                    updater.CommandText = "select isincremental from ptocodes where codeid = @codeid";
                                    updater.Parameters.Clear();
                                    updater.Parameters.AddWithValue("@codeid", sqlr.GetString("ptocodeid"));

                                    bool incremental = (bool)updater.ExecuteScalar();
                                    
                                    if (!incremental) {
                                        string earnspan = null;
                                        decimal earnamount = new decimal(0);

                                        updater.CommandText = "select earnspan2, earnamount2 from ptoschedules where scheduleid = @scheduleid";
                                        updater.Parameters.Clear();
                                        updater.Parameters.AddWithValue("@scheduleid", sqlr.GetString("ptoscheduleid"));

                                        using (GSSqlDataReader reader = (GSSqlDataReader)updater.ExecuteReader()) {
                                            if (reader.Read()) {
                                                earnspan = reader.GetString("earnspan2");
                                                earnamount = reader.GetDecimal("earnamount2");
                                            }
                                        }
                                        
                                        // The amount is truncated to whole units. For example,
                                        // DAYS 1.5 moves back 1 day, WEEKS 1.5 moves back
                                        // (int)(-10.5) = 10 days, and MONEND 3 moves back 3
                                        // months. An unknown span or a missing schedule row leaves
                                        // the date unchanged.
                                        double decremental = (double) earnamount;

                                        switch (earnspan) {
                                            case "YEARS":
                                                newCollectionDate = newCollectionDate.AddYears(-1 * (int)decremental);
                                                break;
                                            case "MONEND":
                                            case "MONXPS":
                                                newCollectionDate = newCollectionDate.AddMonths(-1 * (int)decremental);
                                                break;
                                            case "WEEKS":
                                                newCollectionDate = newCollectionDate.AddDays((int)(-7 * decremental));
                                                break;
                                            case "DAYS":
                                                newCollectionDate = newCollectionDate.AddDays(-1 * (int)decremental);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                                
                                // The collection date is sent as a current-culture short date
                                // string.
                                updater.CommandText = "update ptounusedtime set hoursworked = @newhours, daysworked = @newdays, weeksworked = @newweeks, collectionstartdate = @newColStrt where empid = @empid and ptoscheduleid = @schedule";
                                updater.Parameters.Clear();
                                updater.Parameters.AddWithValue("@newhours", newhours);
                                updater.Parameters.AddWithValue("@newdays", newdays);
                                updater.Parameters.AddWithValue("@newweeks", newweeks);
                                updater.Parameters.AddWithValue("@newColStrt", newCollectionDate.ToShortDateString());
                                updater.Parameters.AddWithValue("@empid", empid);
                                updater.Parameters.AddWithValue("@schedule", sqlr.GetString("ptoscheduleid"));
                                updater.ExecuteScalar();
                                break;


                            // finishup rows change no balance but are still marked RB. Unknown
                            // types skip the marking through continue, so a later rollback sees
                            // them again.
                            case "finishup": break;
                            default:
                                Logger.WriteToLog("I didn't know how to deal with type: " + sqlr.GetString("transtype"));
                                continue;
                        }

                        // The type is cut to 8 characters before the 3-character prefix, giving at
                        // most 11. For example, PTOAccrual becomes "RB PTOAccr".
                        string currType = sqlr.GetString("transtype");
                        if (currType.Length > 8) {
                            currType = currType.Substring(0, 8);
                        }

                        string newType = "RB " + currType;
                        updater.CommandText = "update ptotransactionhistory set transtype = @transtype where transactionid = @transid";
                        updater.Parameters.Clear();
                        updater.Parameters.AddWithValue("@transtype", newType);
                        updater.Parameters.AddWithValue("@transid", sqlr.GetInt("transactionid"));
                        updater.ExecuteNonQuery();

                    }
                }

                rollbackTrans.Commit();
                // Cleared after commit so the catch does not call Rollback on a committed
                // transaction.
                rollbackTrans = null;

                // Runs after the commit and outside the transaction. If it fails, the balance
                // changes stay committed, yet the failure message is shown.
                SqlUtils.ExecuteNonQuery("update ptosettings set val = " + SqlUtils.SqlPrep(this.dtRollback.Value.ToShortDateString()) + " where name = 'lastcarried'", MainForm.Connection1);
                VisualUtils.ShowInfo("Rollback completed successfully.", "Rollback completed.");


            } catch (Exception exc) {
                if (rollbackTrans != null) {
                    try {
                        // Errors from Rollback itself are ignored, so the original exception is
                        // the one logged.
                        rollbackTrans.Rollback();
                    } catch {}
                }
                Logger.WriteToLog(exc, "Error rolling back");
                VisualUtils.ShowError("Professional PTO was unable to complete the roll back operation.", "Rollback Failed");
            } finally {
                this.Cursor = Cursors.Default;
            }

        }

	/// <summary>
	/// This and the four handlers below mark proxy settings dirty so bOK_Click rewrites the
	/// registry values.
	/// </summary>
	private void txtPass_TextChanged(object sender, EventArgs e)
	{
	    bDirtyProxySettings = true;
	}

	private void txtuser_TextChanged(object sender, EventArgs e)
	{
	    bDirtyProxySettings = true;
	}

	private void txtPost_TextChanged(object sender, EventArgs e)
	{
	    bDirtyProxySettings = true;
	}

	private void txtport_TextChanged(object sender, EventArgs e)
	{
	    bDirtyProxySettings = true;
	}

	private void txtadd_TextChanged(object sender, EventArgs e)
	{
	    bDirtyProxySettings = true;
	}

    }

}
