/*
 * A wizard page that either captures a new PTO code (ID, description, type) or loads an existing
 * one from the ptocodes table into the shared CreateState. WizSetupPage takes the CreateState from
 * State and, on the first visit, fills the type combo and the list of existing codes from the
 * database. WizLeavingPage checks the chosen mode and stores either a new Code or one read with
 * Code.GetCodeFromDB. The radio buttons switch which controls are usable, and the delete button
 * removes a code's rows from several tables before reloading the list.
 */
namespace Syvetix.ProPTO
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
using System.Data.SqlClient;
using Syvetix.GSUtils;
using System.Data;
using Syvetix.WizardControl;

	/// <summary>
	/// Wizard page for creating a new PTO code or selecting an existing one.
	/// </summary>
	public class GeneralSetup : WizardPage
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtCode;
		private System.Windows.Forms.TextBox txtDesc;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbTypes;
		private System.Windows.Forms.ListBox listExisting;
		private System.Windows.Forms.RadioButton radexist;
		private System.Windows.Forms.RadioButton radnew;
        private System.Windows.Forms.Label laberr;
        private System.Windows.Forms.Label labExist;
        private System.Windows.Forms.Button bDelete;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GeneralSetup()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// InitializeComponent sets radnew.Checked to true, so this call makes the enabled
			// states match new-code mode before the user has clicked anything.
			radnew_CheckedChanged(null, null);
		}

        #region overrides

        /// <summary>
        /// Set from State in WizSetupPage and written in WizLeavingPage, so WizSetupPage has to run
        /// first or cs is null here.
        /// </summary>
        CreateState cs;

        /// <summary>
        /// Returns false, with the reason shown in laberr, whenever the input is incomplete or the
        /// code cannot be loaded. It returns true only after cs.TheCode and cs.newcode have both
        /// been set.
        /// </summary>
        public override bool	WizLeavingPage(NavigationDirection nd)
        {
            if (radnew.Checked)
            {
                //first make sure that there are no other codes with this ID
                for (int ind = 0; ind < this.listExisting.Items.Count; ind++)
                {
                    // Each item is a DataRowView bound by FillUpCodes. The match is ordinal and
                    // case-sensitive, and txtCode_Leave has already trimmed and upper-cased the
                    // text.
                    DataRowView rv = this.listExisting.Items[ind] as DataRowView;
                    if (rv["codeid"].ToString() == this.txtCode.Text)
                    {
                        laberr.Text = "You already have a PTO code with an ID of " + txtCode.Text + ".";
                        return false;
                    }
                }

                // This runs after the duplicate scan, so an empty ID fails the scan unless an
                // empty codeid exists.
                if (txtCode.Text == string.Empty || txtDesc.Text == string.Empty)
                {
                    laberr.Text = "You must fill in the Code ID and the Description when creating a new PTO Code.";
                    return false;
                }

                //otherwise we are good, just create a code object.
				cs.newcode = true;
                cs.TheCode = new Code();
                cs.TheCode.CodeId = txtCode.Text;
                cs.TheCode.Description = txtDesc.Text;
                // TypeId comes from the typeid column set as cbTypes.ValueMember in WizSetupPage.
                cs.TheCode.TypeId = this.cbTypes.SelectedValue.ToString(); 
            }
            else
            {
                if (listExisting.SelectedItems.Count == 0)
                {
                    laberr.Text = "If you wish to edit an existing code then you must select a code from the list.";
                    return false;
                } // end if
                else
                {
                    try
                    {
                        // SelectedValue is the codeid, because ValueMember is "codeid".
                        cs.TheCode = Code.GetCodeFromDB(listExisting.SelectedValue.ToString());
                    }
                    catch (Exception exc)
                    {
                        VisualUtils.ShowError("Unable to load code details from the database.", "Corrupt Data");
                        Logger.WriteToLog(exc, "Unable to load code featils from the database.");
                        return false;
                    }
					// newcode is only set once the load has succeeded, so a failed load leaves the
					// earlier flag in place.
					cs.newcode = false;
                }//end else
            }//end else

            return true;
        }


        public override void WizSetupPage(NavigationDirection nd)
        {
            cs = (CreateState) State;
            laberr.Text	= null;
            // The combo is empty only until the first query returns rows. Later visits skip both
            // queries, unless ptotypes returned nothing, in which case they are run again.
            if (cbTypes.Items.Count == 0)
            {
                SqlCommand comm = new SqlCommand(
                    "select distinct displayname, typeid from ptotypes where len(description) > 0",
                    MainForm.Connection1);
                try
                {
                    DataTable tab = new DataTable();
                    SqlDataAdapter da = new SqlDataAdapter(comm);
                    da.Fill(tab);
                    cbTypes.DisplayMember = "displayname";
                    cbTypes.ValueMember = "typeid";
                    cbTypes.DataSource = tab;

                    // Selecting index 0 means SelectedValue is set when WizLeavingPage reads it,
                    // provided at least one type exists.
                    if (cbTypes.Items.Count > 0)
                        cbTypes.SelectedIndex = 0;

                    //while we are at it
                    FillUpCodes();
                }
                finally
                {
                    comm.Dispose();
                }
            } // end if
        }

        
        /// <summary>
        /// Binds every distinct codeid/description pair to listExisting. The ID is both the
        /// displayed text and the value, and the description is shown in labExist.
        /// </summary>
        public void FillUpCodes()
        {
            SqlCommand comm = new SqlCommand(null, MainForm.Connection1);
            comm.CommandText = "select distinct codeid, description from ptocodes";

            DataTable tab = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter(comm);
            da.Fill(tab);
            this.listExisting.DisplayMember = "codeid";
            this.listExisting.ValueMember = "codeid";
            // Setting DataSource replaces the previous binding, so calling this again after a
            // delete refreshes the list in place.
            this.listExisting.DataSource = tab;
        }

        #endregion


        #region Component Designer generated code
		
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.label3 = new System.Windows.Forms.Label();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cbTypes = new System.Windows.Forms.ComboBox();
			this.listExisting = new System.Windows.Forms.ListBox();
			this.radexist = new System.Windows.Forms.RadioButton();
			this.radnew = new System.Windows.Forms.RadioButton();
			this.laberr = new System.Windows.Forms.Label();
			this.labExist = new System.Windows.Forms.Label();
			this.bDelete = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label3
			// 
			label3.Location = new System.Drawing.Point(40, 40);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(72, 23);
			label3.TabIndex = 2;
			label3.Text = "PTO Code:";
			txtCode.Location = new System.Drawing.Point(120, 40);
			txtCode.MaxLength = 6;
			txtCode.Name = "txtCode";
			txtCode.TabIndex = 3;
			txtCode.Text = "";
			this.txtCode.Leave += new System.EventHandler(this.txtCode_Leave);
			txtDesc.Location = new System.Drawing.Point(120, 64);
			txtDesc.MaxLength = 180;
			txtDesc.Name = "txtDesc";
			txtDesc.Size = new System.Drawing.Size(280, 20);
			txtDesc.TabIndex = 5;
			txtDesc.Text = "";
			label4.Location = new System.Drawing.Point(40, 64);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(72, 23);
			label4.TabIndex = 4;
			label4.Text = "Description:";
			label5.Location = new System.Drawing.Point(40, 88);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(72, 23);
			label5.TabIndex = 6;
			label5.Text = "PTO Type:";
			cbTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbTypes.Location = new System.Drawing.Point(120, 88);
			cbTypes.Name = "cbTypes";
			cbTypes.Size = new System.Drawing.Size(121, 21);
			cbTypes.TabIndex = 7;
			listExisting.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left;
			listExisting.Location = new System.Drawing.Point(32, 144);
			listExisting.Name = "listExisting";
			listExisting.Size = new System.Drawing.Size(256, 121);
			listExisting.TabIndex = 8;
			this.listExisting.SelectedIndexChanged += new System.EventHandler(this.listExisting_SelectedIndexChanged);
			radexist.FlatStyle = System.Windows.Forms.FlatStyle.System;
			radexist.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			radexist.Location = new System.Drawing.Point(8, 120);
			radexist.Name = "radexist";
			radexist.Size = new System.Drawing.Size(440, 24);
			radexist.TabIndex = 9;
			radexist.Text = "To edit an existing code, select it from the list below and press \'Next\'.";
			this.radexist.CheckedChanged += new System.EventHandler(this.radnew_CheckedChanged);
			radnew.Checked = true;
			radnew.FlatStyle = System.Windows.Forms.FlatStyle.System;
			radnew.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			radnew.Location = new System.Drawing.Point(16, 8);
			radnew.Name = "radnew";
			radnew.Size = new System.Drawing.Size(424, 24);
			radnew.TabIndex = 10;
			radnew.TabStop = true;
			radnew.Text = "To create a new code, fill out the information below and press Next:";
			this.radnew.CheckedChanged += new System.EventHandler(this.radnew_CheckedChanged);
			laberr.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			laberr.ForeColor = System.Drawing.Color.Red;
			laberr.Location = new System.Drawing.Point(40, 280);
			laberr.Name = "laberr";
			laberr.Size = new System.Drawing.Size(488, 23);
			laberr.TabIndex = 11;
			labExist.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			labExist.ForeColor = System.Drawing.Color.Green;
			labExist.Location = new System.Drawing.Point(312, 152);
			labExist.Name = "labExist";
			labExist.Size = new System.Drawing.Size(216, 64);
			labExist.TabIndex = 12;
            // 
            // bDelete
            // 
            this.bDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bDelete.Location = new System.Drawing.Point(312, 224);
            this.bDelete.Name = "bDelete";
            this.bDelete.TabIndex = 13;
            this.bDelete.Text = "Delete Code";
            this.bDelete.Visible = false;
            this.bDelete.Click += new System.EventHandler(this.bDelete_Click);
            // 
            // GeneralSetup
            // 
            this.Controls.Add(this.bDelete);
            this.Controls.Add(labExist);
            this.Controls.Add(laberr);
            this.Controls.Add(radnew);
            this.Controls.Add(radexist);
            this.Controls.Add(listExisting);
            this.Controls.Add(cbTypes);
            this.Controls.Add(label5);
            this.Controls.Add(txtDesc);
            this.Controls.Add(label4);
            this.Controls.Add(txtCode);
            this.Controls.Add(label3);
            this.Name = "GeneralSetup";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Fill out the information below to create a new code or select an existing code t" +
                "o edit.";
            this.WizTitle = "General Code Setup";
            this.ResumeLayout(false);
		}


		#endregion
		#endregion

        /// <summary>
        /// Both radio buttons are wired to this handler, and it reads only radnew.Checked. New-code
        /// mode enables the entry fields, while existing-code mode enables the list and shows
        /// bDelete.
        /// </summary>
        private void radnew_CheckedChanged(object sender, System.EventArgs e)
        {
            txtCode.Enabled = radnew.Checked;
            txtDesc.Enabled = radnew.Checked;
            cbTypes.Enabled = radnew.Checked;
            listExisting.Enabled = !radnew.Checked;
            labExist.Enabled = !radnew.Checked;
            bDelete.Visible = !radnew.Checked;
        }

        private void listExisting_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // labExist shows the description of the selected code, a DataRowView row from
            // FillUpCodes, and is blank when no code is selected.
            DataRowView row = this.listExisting.SelectedItem as DataRowView;
            labExist.Text = row == null ? string.Empty : row["description"].ToString();
        }

        private void bDelete_Click(object sender, System.EventArgs e)
        {
            // With nothing selected there is no code to delete, so no dialog appears.
            if (listExisting.SelectedValue == null)
                return;
            DialogResult result = MessageBox.Show(
                "When you delete a code, it will no long be used to accrue PTO, but any " +
                "PTO accrued using this code will still be available.  Are you sure you want" +
                " to delete this code permanently?", "Confirm Delete", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            if (result == DialogResult.No)
                return;
            // Doubling single quotes keeps a quote inside a code ID within the quoted SQL literal
            // used below.
            string code = listExisting.SelectedValue.ToString().Replace("'", "''");
            ArrayList list = new ArrayList();
            list.Add("DELETE from ptoeligibleworkcodes where ptocodeid = '" + code + "'");
            list.Add("DELETE from ptoempcodes where codeid = '" + code + "'");
            list.Add("DELETE from ptoempclasscodes where codeid = '" + code + "'");
            list.Add("DELETE from ptounusedtime where ptocodeid = '" + code + "'");
            list.Add("DELETE from ptoschedules where codeid = '" + code + "'");
            // The rows that refer to the code are removed first and the ptocodes row last. For
            // example, code ABC clears its eligible work codes, employee and class links, unused
            // time and schedules, and then ABC itself.
            list.Add("DELETE from ptocodes where codeid = '" + code + "'");
            foreach (string str in list)
            {
                try
                {
                    SqlUtils.ExecuteNonQuery(str, MainForm.Connection1);
                }
                catch (Exception exc)
                {
                    // A failed statement is logged and the loop continues, so the remaining
                    // deletes still run.
                    Logger.WriteToLog("Error while trying to delet a code; specifically : " + str, exc);
                }
            }
            // Reloads the list so the deleted code disappears, and the duplicate-ID check in
            // WizLeavingPage no longer sees it.
            this.FillUpCodes();
        }

        /// <summary>
        /// Normalizes the ID so that " abc " becomes "ABC" before the duplicate comparison in
        /// WizLeavingPage.
        /// </summary>
        private void txtCode_Leave(object sender, System.EventArgs e)
        {
            this.txtCode.Text = this.txtCode.Text.ToUpper().Trim();
        }
	}
}
