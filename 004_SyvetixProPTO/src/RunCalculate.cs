/*
 * Runs the PTO calculation step of the wizard. Setup disables Next and caches the number of
 * ptocapture rows. The Calculate button refuses to run when that count is zero. Otherwise it
 * reports usage and runs ProPTOCalculator, which receives the page's stage label and progress bar.
 * On success it shows the alert and negative-balance panels and enables Next; on failure Next
 * stays disabled and an error is shown. Either way the log file is copied. The link handlers open
 * detail dialogs for the problems counted in RefreshAlertsNegs.
 */
namespace Syvetix.ProPTO
{
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Resources;
    using Syvetix.GSUtils;
    using Syvetix.WizardControl;
    using System.Windows.Forms;

    using Syvetix.ProPTO;
    using Syvetix.ProPTO.Calculator;

    using System.IO;

    public class RunCalculate : WizardPage
    {
        private Label laberr;
        private Label label1;
        private Button bCalculate;
        private ProgressBar pbCalculate;
        private Label labStage;
        private LinkLabel linkAlerts;
        private Panel panAlerts;
        private Label label2;
        private LinkLabel linkNeg;
        private Label label3;
        private Panel panNegatives;
        private Label labNext;
        private Label labcap;
        private LinkLabel linkNegBeforeAccr;
        private System.ComponentModel.Container components = null;


        private CalculateState cs;
        /// <summary>
        /// Row count of ptocapture taken at setup; bCalculate_Click checks this cached value rather
        /// than counting again.
        /// </summary>
        private int numcap;

        public RunCalculate()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
        }

        /// <summary>
        /// No check is needed here, because Next is disabled on setup and at the start of every run
        /// and is re-enabled only after a successful calculation.
        /// </summary>
        public override bool WizLeavingPage(NavigationDirection nd)
        {
            return true;
        }

        public override void WizSetupPage(NavigationDirection nd)
        {
            // Disabling Next on every setup means returning to this page requires running the
            // calculation again before moving on.
            WizButtonsDisableNext();

            this.labNext.Visible = false;

            // Count how many transactions will be effected by the calculate process.
            this.numcap=(int)SqlUtils.ExecuteScalar("SELECT COUNT(*) FROM ptocapture", MainForm.Connection1);
            this.labcap.Text = numcap.ToString() + " transactions that will effect PTO holdings have been imported.";
            
            this.cs = (CalculateState)State;
            this.laberr.Text = String.Empty;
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.laberr = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.bCalculate = new System.Windows.Forms.Button();
            this.pbCalculate = new System.Windows.Forms.ProgressBar();
            this.labStage = new System.Windows.Forms.Label();
            this.linkAlerts = new System.Windows.Forms.LinkLabel();
            this.panAlerts = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.panNegatives = new System.Windows.Forms.Panel();
            this.linkNeg = new System.Windows.Forms.LinkLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.labNext = new System.Windows.Forms.Label();
            this.labcap = new System.Windows.Forms.Label();
            this.linkNegBeforeAccr = new System.Windows.Forms.LinkLabel();
            this.panAlerts.SuspendLayout();
            this.panNegatives.SuspendLayout();
            this.SuspendLayout();
            // 
            // laberr
            // 
            this.laberr.ForeColor = System.Drawing.Color.Red;
            this.laberr.Location = new System.Drawing.Point(8, 280);
            this.laberr.Name = "laberr";
            this.laberr.Size = new System.Drawing.Size(520, 23);
            this.laberr.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(512, 32);
            this.label1.TabIndex = 12;
            this.label1.Text = "Press the \'Calculate\' button to calculate tentative PTO totals for your employees" +
                ".  These PTO calculations will not be committed until you have reviewed and conf" +
                "irmed the results.";
            // 
            // bCalculate
            // 
            this.bCalculate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bCalculate.Location = new System.Drawing.Point(8, 72);
            this.bCalculate.Name = "bCalculate";
            this.bCalculate.Size = new System.Drawing.Size(75, 23);
            this.bCalculate.TabIndex = 13;
            this.bCalculate.Text = "Calculate";
            this.bCalculate.Click += new System.EventHandler(this.bCalculate_Click);
            // 
            // pbCalculate
            // 
            this.pbCalculate.Location = new System.Drawing.Point(8, 104);
            this.pbCalculate.Name = "pbCalculate";
            this.pbCalculate.Size = new System.Drawing.Size(440, 16);
            this.pbCalculate.TabIndex = 15;
            // 
            // labStage
            // 
            this.labStage.Location = new System.Drawing.Point(96, 72);
            this.labStage.Name = "labStage";
            this.labStage.Size = new System.Drawing.Size(360, 23);
            this.labStage.TabIndex = 16;
            // 
            // linkAlerts
            // 
            this.linkAlerts.LinkColor = System.Drawing.Color.Red;
            this.linkAlerts.Location = new System.Drawing.Point(8, 16);
            this.linkAlerts.Name = "linkAlerts";
            this.linkAlerts.Size = new System.Drawing.Size(184, 23);
            this.linkAlerts.TabIndex = 17;
            this.linkAlerts.TabStop = true;
            this.linkAlerts.Text = "Click here for details.";
            this.linkAlerts.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkAlerts_LinkClicked);
            // 
            // panAlerts
            // 
            this.panAlerts.Controls.Add(this.linkAlerts);
            this.panAlerts.Controls.Add(this.label2);
            this.panAlerts.Location = new System.Drawing.Point(8, 128);
            this.panAlerts.Name = "panAlerts";
            this.panAlerts.Size = new System.Drawing.Size(512, 32);
            this.panAlerts.TabIndex = 18;
            this.panAlerts.Visible = false;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(480, 23);
            this.label2.TabIndex = 0;
            this.label2.Text = "One or more problems were encountered while calculating PTO amounts for your empl" +
                "oyees.";
            // 
            // panNegatives
            // 
            this.panNegatives.Controls.Add(this.linkNegBeforeAccr);
            this.panNegatives.Controls.Add(this.linkNeg);
            this.panNegatives.Controls.Add(this.label3);
            this.panNegatives.Location = new System.Drawing.Point(8, 168);
            this.panNegatives.Name = "panNegatives";
            this.panNegatives.Size = new System.Drawing.Size(512, 53);
            this.panNegatives.TabIndex = 19;
            this.panNegatives.Visible = false;
            // 
            // linkNeg
            // 
            this.linkNeg.LinkColor = System.Drawing.Color.Red;
            this.linkNeg.Location = new System.Drawing.Point(8, 16);
            this.linkNeg.Name = "linkNeg";
            this.linkNeg.Size = new System.Drawing.Size(501, 23);
            this.linkNeg.TabIndex = 17;
            this.linkNeg.TabStop = true;
            this.linkNeg.Text = "Click here for details on Negative Balance Totals.";
            this.linkNeg.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkNeg_LinkClicked);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(480, 16);
            this.label3.TabIndex = 0;
            this.label3.Text = "One or more employees have negative amounts of PTO.";
            // 
            // labNext
            // 
            this.labNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labNext.Location = new System.Drawing.Point(8, 224);
            this.labNext.Name = "labNext";
            this.labNext.Size = new System.Drawing.Size(448, 23);
            this.labNext.TabIndex = 20;
            this.labNext.Text = "Professional PTO has completed.  Press Next to review the tentative PTO amounts." +
                "";
            // 
            // labcap
            // 
            this.labcap.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labcap.Location = new System.Drawing.Point(8, 8);
            this.labcap.Name = "labcap";
            this.labcap.Size = new System.Drawing.Size(488, 23);
            this.labcap.TabIndex = 21;
            this.labcap.Text = "There are";
            // 
            // linkNegBeforeAccr
            // 
            this.linkNegBeforeAccr.LinkColor = System.Drawing.Color.Red;
            this.linkNegBeforeAccr.Location = new System.Drawing.Point(8, 33);
            this.linkNegBeforeAccr.Name = "linkNegBeforeAccr";
            this.linkNegBeforeAccr.Size = new System.Drawing.Size(501, 23);
            this.linkNegBeforeAccr.TabIndex = 18;
            this.linkNegBeforeAccr.TabStop = true;
            this.linkNegBeforeAccr.Text = "Click here for details on Reductions that caused an intermediate Negative Balance" +
                ".";
            this.linkNegBeforeAccr.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkNegBeforeAccr_LinkClicked);
            // 
            // RunCalculate
            // 
            this.Controls.Add(this.labcap);
            this.Controls.Add(this.labNext);
            this.Controls.Add(this.panAlerts);
            this.Controls.Add(this.labStage);
            this.Controls.Add(this.pbCalculate);
            this.Controls.Add(this.bCalculate);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.laberr);
            this.Controls.Add(this.panNegatives);
            this.Name = "RunCalculate";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Using the data you imported, Professional PTO will now calculate updated PTO Amou" +
                "nts.";
            this.WizTitle = "Step 2: Calculate  PTO";
            this.panAlerts.ResumeLayout(false);
            this.panNegatives.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void bCalculate_Click(object sender, System.EventArgs e)
        {
            WizButtonsDisableNext();
            this.laberr.Text = String.Empty;
            this.labNext.Visible = false;

            this.pbCalculate.Value = 0;
            // Lets the cleared progress bar and error text repaint before the long calculation
            // runs on the UI thread.
            Application.DoEvents();

            if (numcap == 0)
            {
                MessageBox.Show("Professional PTO can not calculate PTO for your employees because you have not imported any valid data from the previous screen.", "No Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            
            this.Cursor=Cursors.WaitCursor;

            Logger.WriteToLog("Starting the calculation process.");
            // The usage report has its own try, so if it fails the failure is logged and the
            // calculation still runs.
            try
            {
                VoyeurUtils.ProPTOVoyeur("Calculate", MainForm.settings.PRI.companyid, MainForm.settings.PRI.regkey, numcap);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Voyeur calculate error.");
            }
            try
            {
                ProPTOCalculator pc = new ProPTOCalculator();

                // The calculator is given labStage and pbCalculate so it can report its stage and
                // progress directly on this page.
                pc.CalculatePTO(MainForm.Connection1, MainForm.Connection2, MainForm.AlertConnection, this.labStage, this.pbCalculate);

                this.labStage.Text = "Calculation Successful";
                RefreshAlertsNegs();
                this.labNext.Visible = true;
                WizButtonsEnableNext();

            }
            catch (Exception ex)
            {
                // Next was disabled at the start of this handler and is not re-enabled on this
                // path, so the user cannot continue after a failure.
                this.labStage.Text = "Calculations Aborted";
                Logger.WriteToLog(ex, "Critical error from calculate function");
                this.laberr.Text = "A critical error has occurred while calculating PTO amounts.  Please contact Syvetix support.";

            }
            finally
            {
                // Runs after both success and failure, overwriting LastCalc.log with the current
                // log; a copy error is only logged, and the cursor is still restored.
                try
                {
                    System.IO.File.Copy(System.Windows.Forms.Application.StartupPath + "\\ProPTO.log", System.Windows.Forms.Application.StartupPath + "\\LastCalc.log", true);
                }
                catch(Exception ex)
                {
                    Logger.WriteToLog(ex, "Error while copying over the calculate log.");
                }
                this.Cursor=Cursors.Default;
            }
        }

        /// <summary>
        /// numalerts counts alerts with no expiry, or one more than an hour away, excluding
        /// INFORMATIONAL and CALCLOG importance. numnegs counts PTOTEMP rows where any of the nine
        /// balance columns is below zero. numintnegs counts PTOReduction rows whose hoursbalance is
        /// negative but greater than hours: hoursbalance -3 with hours -8 counts, while
        /// hoursbalance -10 with hours -8 does not.
        /// </summary>
        private void RefreshAlertsNegs()
        {
            int numalerts = (int)SqlUtils.ExecuteScalar("SELECT COUNT(*) FROM ptotempalerts where (expdate is NULL or expdate > DATEADD(Hour, 1, GetDate())) and importance not in ('INFORMATIONAL','CALCLOG')", MainForm.Connection1);
            int numnegs = (int)SqlUtils.ExecuteScalar("SELECT COUNT(*) FROM PTOTEMP p WHERE (p.VAC < 0 OR p.SICK < 0 OR p.FAM < 0 OR p.c1 < 0 OR p.c2 < 0 OR p.c3 < 0 OR p.FML < 0 OR p.EDU < 0 OR p.PER < 0)", MainForm.Connection1);
            int numintnegs = (int)SqlUtils.ExecuteScalar("Select Count(*) From ptotemptransactionhistory pth where pth.hoursbalance < 0 and pth.hoursbalance > pth.hours and pth.transtype in ('PTOReduction')", MainForm.Connection1);

            this.panAlerts.Visible = (numalerts > 0);
            // The panel shows if either count is positive, but each link is enabled only by its
            // own count, so the panel can appear with one link disabled.
            this.panNegatives.Visible = (numnegs + numintnegs > 0);

            this.linkNeg.Enabled = (numnegs > 0);
            this.linkNegBeforeAccr.Enabled = (numintnegs > 0);
        }

        /// <summary>
        /// Opens the negative-balance dialog modally; any exception is logged and not shown to the
        /// user.
        /// </summary>
        private void linkNeg_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Negatives neg = new Negatives(true);
                neg.ShowDialog();
            }
            catch(Exception ex)
            {
                Logger.WriteToLog(ex, "Negatives Error");
            }
        }

        private void linkAlerts_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Alerts a = new Alerts(true);
                a.ShowDialog();
            }
            catch(Exception ex)
            {
                Logger.WriteToLog("Alerts error", ex);
            }
        }

        /// <summary>
        /// Opens the dialog for reductions that counted toward numintnegs; exceptions are logged
        /// only.
        /// </summary>
        private void linkNegBeforeAccr_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                NegativeBeforeAccruals negbeacc = new NegativeBeforeAccruals(true);
                negbeacc.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Negatives Error");
            }
        }
    }
}
