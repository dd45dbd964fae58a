/*
 * Lets the user choose which pay or time codes feed a PTO code. On setup it reads the codes for
 * the current module and sorts each one into one of two sorted lists, keyed by its trimmed
 * uppercase ID: applied if the code's PayCodes already contain that ID, otherwise not applied. The
 * two list boxes are only ever filled from those lists, through fillLists. The Add and Remove
 * buttons move the selected items between the sorted lists and then refill the boxes. On leaving,
 * the applied box's IDs replace PayCodes in the shared CreateState, unless the at-least-one check
 * fails.
 */
namespace Syvetix.ProPTO
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Resources;
    using Syvetix.GSUtils;
    using Syvetix.WizardControl;
    using System.Windows.Forms;

    using Syvetix.ProPTO;
    using Syvetix.ProPTO.Calculator;

    public class CodeAssociation : WizardPage
    {
        private Label laberr;
        private Label labInstructions;
        private ListBox listNotApplied;
        private ListBox listApplied;
        private Button bAdd;
        private Button bRemove;
        private Label labNotEligible;
        private Label labEligible;
        private SplitContainer splitContainer1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Shared wizard state, cast on each setup; WizLeavingPage writes the chosen IDs back into
        /// its code's PayCodes.
        /// </summary>
        private CreateState cs;
        /// <summary>
        /// Keyed by the trimmed uppercase ID, so the boxes list items in ID order; SortedList.Add
        /// throws if the same ID is added twice.
        /// </summary>
        private SortedList slApplied;
        private SortedList slNotApplied;

        public CodeAssociation()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
        }

        /// <summary>
        /// Both sorted lists and both boxes are rebuilt on every setup, so which side a code lands
        /// on depends only on PayCodes at that moment.
        /// </summary>
        public override void WizSetupPage(NavigationDirection nd)
        {
            this.cs = (CreateState)State;
            this.laberr.Text = String.Empty;
            this.slApplied = new SortedList();
            this.slNotApplied = new SortedList();
            this.listNotApplied.Items.Clear();
            this.listApplied.Items.Clear();

            string codestring=MainForm.GetIntegrationCodeString(MainForm.Module,false);
            // The label's own text is the format string and gets overwritten, so after the first
            // setup the placeholders are gone and later formats return the text unchanged; the
            // same holds for the two headings below.
            this.labInstructions.Text = String.Format(this.labInstructions.Text, codestring, codestring);
            this.labEligible.Text = String.Format(this.labEligible.Text, MainForm.GetIntegrationCodeString(MainForm.Module, true));
            this.labNotEligible.Text = String.Format(this.labNotEligible.Text, MainForm.GetIntegrationCodeString(MainForm.Module, true));

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = MainForm.Connection1;

                string sqlcmd = "";
                // Build the correct SQL string based on the module
                if (MainForm.Module == IntegrationModule.Payroll)
                {
                    sqlcmd = "SELECT PAYRCORD, DSCRIPTN FROM UPR40600 WHERE INACTIVE=0 ORDER BY PAYRCORD";
                }
                else if (MainForm.Module == IntegrationModule.HR)
                {
                    sqlcmd = "SELECT TIMECODE_I, DSCRIPTN FROM TATM0130 ORDER BY TIMECODE_I";
                }
                else
                {
                    Logger.WriteToLog("Could not find integration package, package is: " + MainForm.Module.ToString());
                    Syvetix.GSUtils.VisualUtils.ShowError("Unable to locate integration module.  Please contact Syvetix Support.", "Module not found");
                }

                cmd.CommandText = sqlcmd;
                cmd.CommandType = CommandType.Text;

                // fill the sorted lists
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    EmpListItem eli = new EmpListItem(rdr[0].ToString().Trim().ToUpper(), rdr[1].ToString().Trim().ToUpper());
                    // The match is on the trimmed, uppercased ID, so a stored code matches only if
                    // PayCodes holds it in that same form.
                    if (this.cs.TheCode.PayCodes.Contains(eli.ID))
                    {
                        this.slApplied.Add(eli.ID, eli);
                    }
                    else
                    {
                        this.slNotApplied.Add(eli.ID, eli);
                    }
                }

                rdr.Close();
            }

            // Fill the listboxes
            this.fillLists();
        }

        /// <summary>
        /// Empties, then fills the listbox according to the sorted lists
        /// </summary>
        private void fillLists()
        {
            // Clearing and re-adding in key order keeps each box sorted by ID, whatever order the
            // items were moved in.
            this.listApplied.Items.Clear();
            foreach (string key in this.slApplied.Keys)
            {
                this.listApplied.Items.Add(slApplied[key]);
            }

            this.listNotApplied.Items.Clear();
            foreach (string key in this.slNotApplied.Keys)
            {
                this.listNotApplied.Items.Add(slNotApplied[key]);
            }
        }


        public override bool WizLeavingPage(NavigationDirection nd)
        {
            // Allow HR users to create PTO Codes without 
            // previously selecting a time code that is eligible.
            bool isHR = false;
            try
            {
                // Counts ptosettings rows with name 'module' and val 'H'. If the query throws,
                // isHR stays false, so the rule of at least one pay code still applies.
                isHR = ((int)SqlUtils.ExecuteScalar("select count(*) from ptosettings where name like 'module' and val like 'H'", MainForm.Connection1) != 0);
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, "Error while figuring out if this guy was HR");
            }
            if (!isHR)
            {
                if (this.listApplied.Items.Count == 0)
                {
                    this.laberr.Text = "You must associate at least one pay code with your PTO Code.";
                    return false;
                }
            }

            // PayCodes is replaced wholesale, in the applied box's sorted order.
            this.cs.TheCode.PayCodes.Clear();
            foreach (EmpListItem eli in this.listApplied.Items)
            {
                this.cs.TheCode.PayCodes.Add(eli.ID);
            }
            return true;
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
            this.laberr = new System.Windows.Forms.Label();
            this.labInstructions = new System.Windows.Forms.Label();
            this.listNotApplied = new System.Windows.Forms.ListBox();
            this.listApplied = new System.Windows.Forms.ListBox();
            this.bAdd = new System.Windows.Forms.Button();
            this.bRemove = new System.Windows.Forms.Button();
            this.labNotEligible = new System.Windows.Forms.Label();
            this.labEligible = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // laberr
            // 
            this.laberr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.laberr.ForeColor = System.Drawing.Color.Red;
            this.laberr.Location = new System.Drawing.Point(12, 281);
            this.laberr.Name = "laberr";
            this.laberr.Size = new System.Drawing.Size(520, 23);
            this.laberr.TabIndex = 11;
            this.laberr.Text = "Error Text Label";
            // 
            // labInstructions
            // 
            this.labInstructions.Location = new System.Drawing.Point(12, 0);
            this.labInstructions.Name = "labInstructions";
            this.labInstructions.Size = new System.Drawing.Size(520, 48);
            this.labInstructions.TabIndex = 12;
            this.labInstructions.Text = "You must choose which {0} will be eligible for your PTO Code.  Your PTO Codes wil" +
                "l only accrue time when employees are issued the {1} that you select below.";
            // 
            // listNotApplied
            // 
            this.listNotApplied.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listNotApplied.Location = new System.Drawing.Point(5, 37);
            this.listNotApplied.Name = "listNotApplied";
            this.listNotApplied.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listNotApplied.Size = new System.Drawing.Size(230, 173);
            this.listNotApplied.TabIndex = 13;
            // 
            // listApplied
            // 
            this.listApplied.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listApplied.Location = new System.Drawing.Point(3, 37);
            this.listApplied.Name = "listApplied";
            this.listApplied.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listApplied.Size = new System.Drawing.Size(230, 173);
            this.listApplied.TabIndex = 14;
            // 
            // bAdd
            // 
            this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bAdd.Location = new System.Drawing.Point(241, 86);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(75, 23);
            this.bAdd.TabIndex = 15;
            this.bAdd.Text = "Add -->";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // bRemove
            // 
            this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bRemove.Location = new System.Drawing.Point(241, 126);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(75, 23);
            this.bRemove.TabIndex = 16;
            this.bRemove.Text = "<-- Remove";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // labNotEligible
            // 
            this.labNotEligible.Location = new System.Drawing.Point(9, 11);
            this.labNotEligible.Name = "labNotEligible";
            this.labNotEligible.Size = new System.Drawing.Size(224, 23);
            this.labNotEligible.TabIndex = 17;
            this.labNotEligible.Text = "{0} that are NOT eligible for PTO:";
            // 
            // labEligible
            // 
            this.labEligible.Location = new System.Drawing.Point(3, 11);
            this.labEligible.Name = "labEligible";
            this.labEligible.Size = new System.Drawing.Size(192, 23);
            this.labEligible.TabIndex = 18;
            this.labEligible.Text = "{0} that are eligible for PTO:";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(3, 51);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.labNotEligible);
            this.splitContainer1.Panel1.Controls.Add(this.listNotApplied);
            this.splitContainer1.Panel1.Controls.Add(this.bAdd);
            this.splitContainer1.Panel1.Controls.Add(this.bRemove);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listApplied);
            this.splitContainer1.Panel2.Controls.Add(this.labEligible);
            this.splitContainer1.Size = new System.Drawing.Size(557, 220);
            this.splitContainer1.SplitterDistance = 315;
            this.splitContainer1.TabIndex = 19;
            // 
            // CodeAssociation
            // 
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.labInstructions);
            this.Controls.Add(this.laberr);
            this.Name = "CodeAssociation";
            this.Size = new System.Drawing.Size(572, 319);
            this.WizDescription = "Choose which pay codes are eligible for your PTO Code";
            this.WizTitle = "Associate Pay Codes";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Only the sorted lists change inside the loop, which leaves the SelectedItems being
        /// enumerated untouched; the box itself is rebuilt afterwards. With nothing selected, the
        /// lists are just refilled as they were.
        /// </summary>
        private void bAdd_Click(object sender, System.EventArgs e)
        {
            foreach (EmpListItem eli in this.listNotApplied.SelectedItems)
            {
                this.slApplied.Add(eli.ID, eli);
                this.slNotApplied.Remove(eli.ID);
            }

            this.fillLists();
        }

        /// <summary>
        /// Mirror of bAdd_Click: each selected applied item moves back to the not-applied list
        /// before both boxes are refilled.
        /// </summary>
        private void bRemove_Click(object sender, System.EventArgs e)
        {
            foreach (EmpListItem eli in this.listApplied.SelectedItems)
            {
                this.slNotApplied.Add(eli.ID, eli);
                this.slApplied.Remove(eli.ID);
            }

            this.fillLists();
        }
    }
}
