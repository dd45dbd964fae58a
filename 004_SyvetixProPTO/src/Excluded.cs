/*
 * Lets the user mark which employees are skipped when PTO update emails go out, and saves each
 * change to the database as soon as it is made. The constructor builds the controls and then calls
 * FillList. FillList reads every payroll employee, together with any saved skip flag, into a
 * checked list. The settingup field is set for the whole load. While it is set,
 * lbExcluded_ItemCheck returns at once. Once the load is done, each check or uncheck goes through
 * lbExcluded_ItemCheck, which writes the new flag for that employee to ptoempspecific.
 */
namespace Syvetix.ProPTO {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
    using System.Data.SqlClient;
    using Syvetix.GSUtils;

	/// <summary>
	/// Summary description for Excluded.
	/// </summary>
	public class Excluded : System.Windows.Forms.Form {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckedListBox lbExcluded;
        private System.Windows.Forms.Button bOK;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Set while FillList adds items with their starting check states, so lbExcluded_ItemCheck
        /// does not write those states back to the database.
        /// </summary>
        private bool settingup = false;

        public Excluded() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            FillList();
        }

        private void FillList() {
            settingup = true;
            using (SqlCommand cmd = new SqlCommand()) {
                cmd.Connection = MainForm.Connection1;
                // The LEFT JOIN keeps employees who have no ptoempspecific row, and COALESCE gives
                // them a skip value of 0, so they load unchecked.
                cmd.CommandText = "SELECT EMPLOYID AS ID, ltrim(rtrim(LASTNAME)) + ', ' + ltrim(rtrim(FRSTNAME)) AS name, COALESCE(ps.skipemail, 0) AS skipme FROM UPR00100 u LEFT OUTER JOIN ptoempspecific ps ON ps.empid=u.EMPLOYID ORDER BY u.EMPLOYID";
                using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader()) {
                    while (dr.Read()) {
                        // A checked item means the employee's skipemail flag is true.
                        this.lbExcluded.Items.Add(new EmpListItem(dr.GetString("ID"), dr.GetString("name")), dr.GetBool("skipme") ? CheckState.Checked : CheckState.Unchecked);
                    }
                }
                settingup = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.lbExcluded = new System.Windows.Forms.CheckedListBox();
            this.bOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(392, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "The following employees will never be sent an email with updated PTO amounts, ev" +
                "en if their amounts have changed:";
            // 
            // lbExcluded
            // 
            this.lbExcluded.CheckOnClick = true;
            this.lbExcluded.Location = new System.Drawing.Point(16, 48);
            this.lbExcluded.Name = "lbExcluded";
            this.lbExcluded.Size = new System.Drawing.Size(376, 214);
            this.lbExcluded.TabIndex = 1;
            this.lbExcluded.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lbExcluded_ItemCheck);
            // 
            // bOK
            // 
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bOK.Location = new System.Drawing.Point(312, 272);
            this.bOK.Name = "bOK";
            this.bOK.TabIndex = 2;
            this.bOK.Text = "OK";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // Excluded
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(410, 304);
            this.ControlBox = false;
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.lbExcluded);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Excluded";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Excluded Emails";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Saves the new state first, then sets e.NewValue, so the box only shows the change once
        /// the write has worked.
        /// </summary>
        private void lbExcluded_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e) {
            if (settingup)
                return;
            try {
                EmpListItem t = lbExcluded.Items[e.Index] as EmpListItem;
                using (SqlCommand cmd = new SqlCommand()) {
                    cmd.Connection = MainForm.Connection1;
                    // Checks whether the employee already has a row, to choose between UPDATE and
                    // INSERT.
                    cmd.CommandText = "SELECT * FROM ptoempspecific WHERE empid=@empid";
                    cmd.Parameters.AddWithValue("@empid", t.ID);
                    string sql = string.Empty;
                    // The reader is disposed before ExecuteNonQuery runs on the same command and
                    // connection.
                    using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader()) {
                        if (dr.Read()) {
                            sql = "UPDATE ptoempspecific set skipemail = @skip where empid = @empid";
                        } else {
                            sql = "INSERT INTO ptoempspecific(empid, skipemail) VALUES(@empid, @skip)";
                        }
                    }
                    cmd.CommandText = sql;
                    // e.CurrentValue is the state before the click, so unchecked becomes 1 and
                    // checked becomes 0; for example, checking an unchecked employee stores
                    // skipemail = 1.
                    cmd.Parameters.AddWithValue("@skip", e.CurrentValue == CheckState.Checked ? 0 : 1);
                    cmd.ExecuteNonQuery();
                }
                // Sets the new state to the opposite of the current one to match the value just
                // saved.
                e.NewValue = (e.CurrentValue == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
            } catch(Exception ex) {
                Syvetix.GSUtils.Logger.WriteToLog(ex, "Error updating user changes to Email Exclusion list.");
                MessageBox.Show("Error encountered updating email exclusion list.  This window must close.  Your change is not saved.  If the problem persists contact support.");
                this.Close();
            }
        }

        private void bOK_Click(object sender, System.EventArgs e) {
            this.Close();
        }
    }
}
