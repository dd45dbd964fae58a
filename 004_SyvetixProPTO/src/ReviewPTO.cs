namespace Syvetix.ProPTO
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using Syvetix.GSUtils;
    using Syvetix.WizardControl;
    using System.Windows.Forms;

    /// <summary>
    /// Wizard step between the calculation and the commit: sums up the tentative changes by type
    /// of PTO and opens PTODetails, where each employee's amounts and history can be reviewed and
    /// an amount changed before it is committed.
    /// </summary>
    public class ReviewPTO : WizardPage
    {
        private Label label1;
        private DataGrid dgSummary;
        private Label labChanged;
        private Button bDetails;
        private Label labNext;
        private Label laberr;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The history rows that change a balance, as PTODetails counts them.
        /// </summary>
        private const string ChangeTypes = "('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj')";

        public ReviewPTO()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
        }

        public override bool WizLeavingPage(NavigationDirection nd)
        {
            // Leaving is never blocked, even when the summary could not be loaded.
            return true;
        }

        public override void WizSetupPage(NavigationDirection nd)
        {
            // Cleared first because LoadSummary only sets the error text and never clears it.
            this.laberr.Text = String.Empty;
            LoadSummary();
        }

        /// <summary>
        /// Fills the summary grid and sets CalculateWizard.numBalancesChanged, the number of
        /// employees whose balances the commit will change.
        /// </summary>
        private void LoadSummary()
        {
            try
            {
                DataTable dt = new DataTable();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = MainForm.Connection1;
                    // An employee with more than one transaction or PTO type is counted in each
                    // group, so the Employees column does not add up to the total. For example,
                    // one employee with a VAC PTOAccrual and a VAC PTOEdit counts in two rows but
                    // only once in numBalancesChanged.
                    cmd.CommandText = "SELECT ptotypeid AS [PTO Type], transtype AS [Transaction], COUNT(DISTINCT empid) AS Employees, SUM(hours) AS Hours " +
                        "FROM ptotemptransactionhistory WHERE transtype in " + ChangeTypes + " GROUP BY ptotypeid, transtype ORDER BY ptotypeid, transtype";
                    using (SqlDataAdapter adapt = new SqlDataAdapter(cmd))
                    {
                        adapt.Fill(dt);
                    }
                }
                this.dgSummary.DataSource = dt;

                // Counted in its own query for that reason. COUNT returns a row even when the
                // history is empty, so this is 0 in that case.
                CalculateWizard.numBalancesChanged = Convert.ToInt32(SqlUtils.ExecuteScalar("SELECT COUNT(DISTINCT empid) FROM ptotemptransactionhistory WHERE transtype in " + ChangeTypes, MainForm.Connection1));
                this.labChanged.Text = CalculateWizard.numBalancesChanged.ToString() + " employees will have their PTO balances changed when these amounts are committed.";
            }
            catch (Exception ex)
            {
                // If this fails, numBalancesChanged and labChanged can keep the values of an
                // earlier load.
                Logger.WriteToLog(ex, "Error summarizing the tentative PTO amounts.");
                this.laberr.Text = "Professional PTO was unable to summarize the tentative PTO amounts.";
            }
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
            this.label1 = new System.Windows.Forms.Label();
            this.dgSummary = new System.Windows.Forms.DataGrid();
            this.labChanged = new System.Windows.Forms.Label();
            this.bDetails = new System.Windows.Forms.Button();
            this.labNext = new System.Windows.Forms.Label();
            this.laberr = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgSummary)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(528, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "Professional PTO has calculated tentative PTO amounts for your employees.  The cha" +
                "nges are summarized below by type of PTO.";
            // 
            // dgSummary
            // 
            this.dgSummary.CaptionVisible = false;
            this.dgSummary.DataMember = "";
            this.dgSummary.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgSummary.Location = new System.Drawing.Point(8, 48);
            this.dgSummary.Name = "dgSummary";
            this.dgSummary.ReadOnly = true;
            this.dgSummary.Size = new System.Drawing.Size(528, 128);
            this.dgSummary.TabIndex = 1;
            // 
            // labChanged
            // 
            this.labChanged.Location = new System.Drawing.Point(8, 184);
            this.labChanged.Name = "labChanged";
            this.labChanged.Size = new System.Drawing.Size(528, 23);
            this.labChanged.TabIndex = 2;
            // 
            // bDetails
            // 
            this.bDetails.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bDetails.Location = new System.Drawing.Point(8, 208);
            this.bDetails.Name = "bDetails";
            this.bDetails.Size = new System.Drawing.Size(200, 23);
            this.bDetails.TabIndex = 3;
            this.bDetails.Text = "Review Detailed PTO Holdings...";
            this.bDetails.Click += new System.EventHandler(this.bDetails_Click);
            // 
            // labNext
            // 
            this.labNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labNext.Location = new System.Drawing.Point(8, 240);
            this.labNext.Name = "labNext";
            this.labNext.Size = new System.Drawing.Size(528, 32);
            this.labNext.TabIndex = 4;
            this.labNext.Text = "Review each employee\'s amounts and change any that are wrong, then press Next to c" +
                "ommit the PTO amounts.";
            // 
            // laberr
            // 
            this.laberr.ForeColor = System.Drawing.Color.Red;
            this.laberr.Location = new System.Drawing.Point(8, 280);
            this.laberr.Name = "laberr";
            this.laberr.Size = new System.Drawing.Size(520, 23);
            this.laberr.TabIndex = 11;
            // 
            // ReviewPTO
            // 
            this.Controls.Add(this.laberr);
            this.Controls.Add(this.labNext);
            this.Controls.Add(this.bDetails);
            this.Controls.Add(this.labChanged);
            this.Controls.Add(this.dgSummary);
            this.Controls.Add(this.label1);
            this.Name = "ReviewPTO";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Review the tentative PTO amounts that were calculated for your employees before th" +
                "ey are committed.";
            this.WizTitle = "Step 3: Review PTO Amounts";
            ((System.ComponentModel.ISupportInitialize)(this.dgSummary)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// A change made in PTODetails goes to the temp tables at once, so the summary is read
        /// again when the window closes.
        /// </summary>
        private void bDetails_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                PTODetails details = new PTODetails();
                // Reset before ShowDialog, which blocks until the details window closes.
                this.Cursor = Cursors.Default;
                details.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "PTO Details Error");
                VisualUtils.ShowError("The detailed PTO holdings page encountered an unexpected error and had to close.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
            }
            // Reset again for the case where the PTODetails constructor threw before the reset
            // above.
            this.Cursor = Cursors.Default;
            // Runs after an error too, so any amounts saved before the failure show in the
            // summary.
            LoadSummary();
        }
    }
}
