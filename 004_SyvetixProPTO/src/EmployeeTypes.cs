/*
 * Lets the user choose which of six employee types are eligible for the PTO code in the wizard's
 * shared state, and stores that choice in the ptoemptypecodes table. Page setup reads the rows
 * already stored for the code and splits types 1 to 6 between two list boxes. The Add and Remove
 * buttons move items between the lists in memory only. Leaving the page deletes every row for the
 * code and inserts one row per item in the applied list. Setup must run first, because it sets the
 * state field that saving reads.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Data.SqlClient;
using System.Windows.Forms;

using Syvetix.GSUtils;
using Syvetix.WizardControl;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Wizard page that associates employee types with a PTO code.
	/// </summary>
	public class EmployeeTypes : WizardPage
	{
		#region Declarations
        private System.Windows.Forms.ListBox listApplied;
        private System.Windows.Forms.Label labEligible;
        private System.Windows.Forms.ListBox listNotApplied;
        private System.Windows.Forms.Label labNotEligible;
        private System.Windows.Forms.Button bRemove;
        private System.Windows.Forms.Button bAdd;
        private System.Windows.Forms.Label labInstructions;
        private System.Windows.Forms.Label laberr;
        /// <summary>
        /// Set in WizSetupPage and read by SaveEmpTypes for the code id, so it is null until the
        /// page has been set up.
        /// </summary>
        private CreateState cs;
		private System.ComponentModel.Container components = null;
        #endregion

        #region Default Stuff
        public EmployeeTypes()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();							
		}
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listApplied = new System.Windows.Forms.ListBox();
            this.labEligible = new System.Windows.Forms.Label();
            this.listNotApplied = new System.Windows.Forms.ListBox();
            this.labNotEligible = new System.Windows.Forms.Label();
            this.bRemove = new System.Windows.Forms.Button();
            this.bAdd = new System.Windows.Forms.Button();
            this.labInstructions = new System.Windows.Forms.Label();
            this.laberr = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listApplied
            // 
            this.listApplied.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listApplied.Location = new System.Drawing.Point(336, 87);
            this.listApplied.Name = "listApplied";
            this.listApplied.Size = new System.Drawing.Size(192, 173);
            this.listApplied.TabIndex = 22;
            // 
            // labEligible
            // 
            this.labEligible.Location = new System.Drawing.Point(336, 56);
            this.labEligible.Name = "labEligible";
            this.labEligible.Size = new System.Drawing.Size(192, 32);
            this.labEligible.TabIndex = 26;
            this.labEligible.Text = "Employee types that are eligible for PTO:";
            // 
            // listNotApplied
            // 
            this.listNotApplied.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listNotApplied.Location = new System.Drawing.Point(16, 87);
            this.listNotApplied.Name = "listNotApplied";
            this.listNotApplied.Size = new System.Drawing.Size(192, 173);
            this.listNotApplied.TabIndex = 21;
            // 
            // labNotEligible
            // 
            this.labNotEligible.Location = new System.Drawing.Point(16, 56);
            this.labNotEligible.Name = "labNotEligible";
            this.labNotEligible.Size = new System.Drawing.Size(224, 32);
            this.labNotEligible.TabIndex = 25;
            this.labNotEligible.Text = "Employee types that are NOT eligible for PTO:";
            // 
            // bRemove
            // 
            this.bRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bRemove.Location = new System.Drawing.Point(232, 167);
            this.bRemove.Name = "bRemove";
            this.bRemove.TabIndex = 24;
            this.bRemove.Text = "<-- Remove";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // bAdd
            // 
            this.bAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bAdd.Location = new System.Drawing.Point(232, 127);
            this.bAdd.Name = "bAdd";
            this.bAdd.TabIndex = 23;
            this.bAdd.Text = "Add -->";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // labInstructions
            // 
            this.labInstructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labInstructions.Location = new System.Drawing.Point(16, 8);
            this.labInstructions.Name = "labInstructions";
            this.labInstructions.Size = new System.Drawing.Size(520, 17);
            this.labInstructions.TabIndex = 20;
            this.labInstructions.Text = "If no Employee Types are associated, all types will be eligible";
            // 
            // laberr
            // 
            this.laberr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.laberr.ForeColor = System.Drawing.Color.Red;
            this.laberr.Location = new System.Drawing.Point(8, 279);
            this.laberr.Name = "laberr";
            this.laberr.Size = new System.Drawing.Size(520, 23);
            this.laberr.TabIndex = 19;
            // 
            // EmployeeTypes
            // 
            this.Controls.Add(this.listApplied);
            this.Controls.Add(this.labEligible);
            this.Controls.Add(this.listNotApplied);
            this.Controls.Add(this.labNotEligible);
            this.Controls.Add(this.bRemove);
            this.Controls.Add(this.bAdd);
            this.Controls.Add(this.labInstructions);
            this.Controls.Add(this.laberr);
            this.Name = "EmployeeTypes";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Select which employee types will earn at this rate";
            this.WizTitle = "Associate Employee Types";
            this.ResumeLayout(false);

        }
        #endregion

        #region Page Initialization
        public override void WizSetupPage(NavigationDirection nd)
        {
            cs = (CreateState)State;

            // Clearing both lists first means that coming back to the page rebuilds them from the
            // table instead of appending duplicates.
            listApplied.Items.Clear();
            listNotApplied.Items.Clear();

            ArrayList items = new ArrayList();
            using(SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = MainForm.Connection1;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT * FROM ptoemptypecodes WHERE codeid=@CodeId";
                cmd.Parameters.AddWithValue("@CodeId", cs.TheCode.CodeId);
                using(SqlDataReader r = cmd.ExecuteReader())
                {
                    while(r.Read())
                    {
                        // Only the type ids are kept, and each candidate id below is checked
                        // against them.
                        items.Add(r["emptypeid"]);
                    }
                }
            }

            // Every id from 1 to 6 lands in exactly one list. For example, stored rows with
            // emptypeid 2 and 5 put types 2 and 5 in the applied list and types 1, 3, 4 and 6 in
            // the other.
            for(int i = 1; i <= 6; i++)
            {
                if(items.Contains(i))
                {
                    listApplied.Items.Add(new EmpTypeListItem(Utils.GetEmpTypeName(i), i));
                }
                else
                {
                    listNotApplied.Items.Add(new EmpTypeListItem(Utils.GetEmpTypeName(i), i));
                }
            }
        }
        #endregion

        #region Page Processing
        public override bool WizLeavingPage(NavigationDirection nd)
        {
            // The page's result is whether saving succeeded. By the time false comes back, the
            // error has already been shown and logged.
            if( SaveEmpTypes() == false)
            {
                return( false);
            }
            else
            {
                return( true);
            }
        }
        #endregion

        #region Utilities
        private bool SaveEmpTypes()
        {
            try
            {
                using(SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = MainForm.Connection1;
                    cmd.CommandType = CommandType.Text;
                    // The stored set is replaced, not merged: this delete removes all rows for the
                    // code, so an empty applied list leaves no rows.
                    cmd.CommandText = "DELETE FROM ptoemptypecodes WHERE codeid=@CodeId";
                    cmd.Parameters.AddWithValue("@CodeId", cs.TheCode.CodeId);
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "INSERT INTO ptoemptypecodes(emptypeid, codeid) VALUES(@EmpTypeId, @CodeId)";
                    // The same command is reused, so @CodeId keeps its value for every insert.
                    // @EmpTypeId is added once with null and then given each item's id in the
                    // loop.
                    cmd.Parameters.AddWithValue("@EmpTypeId", null);
                    foreach(EmpTypeListItem i in listApplied.Items)
                    {
                        cmd.Parameters["@EmpTypeId"].Value = i.EmpType;
                        cmd.ExecuteNonQuery();
                    }
                }
                return true;
            }
            catch(Exception e)
            {
                // Any exception, from the connection or the SQL, is shown to the user, logged and
                // turned into false.
                VisualUtils.ShowError("Unable to save the employee types.  " +
                    "Please check the connection to your database and try again.",
                    "Save Error");
                Logger.WriteToLog(e, "Unable to save employee types");
                return false;
            }
        }
        #endregion

        #region Events
        private void bAdd_Click(object sender, System.EventArgs e)
        {
            if(listNotApplied.SelectedItems.Count == 0)
            {
                return;
            }
            // Only the single selected item moves, and the same object goes to the other list so
            // its id travels with it. Nothing reaches the database until the page is left.
            EmpTypeListItem i = (EmpTypeListItem) listNotApplied.SelectedItem;
            listNotApplied.Items.Remove(i);
            listApplied.Items.Add(i);
        }

        private void bRemove_Click(object sender, System.EventArgs e)
        {
            if(listApplied.SelectedItems.Count == 0)
            {
                return;
            }
            // This mirrors bAdd_Click: it moves the selected applied type back to the not-eligible
            // list.
            EmpTypeListItem i = (EmpTypeListItem) listApplied.SelectedItem;
            listApplied.Items.Remove(i);
            listNotApplied.Items.Add(i);
        }

        private void label1_Click(object sender, System.EventArgs e)
        {
        }
        #endregion
	}
}
