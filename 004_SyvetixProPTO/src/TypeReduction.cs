/*
 * Dialog that chooses which work codes reduce PTO for one PTO type: payroll codes in the Payroll
 * module and time codes in HR. On load it reads the codes and splits them into two lists by
 * whether their id appears in the reducingTypes passed in. Add and Remove write to ptousagecodes
 * at once and move the selected items between the lists. DataBind then sorts and rebinds both list
 * boxes. OK only closes, because each change is already saved.
 */
namespace Syvetix.ProPTO {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.Data.SqlClient;
	using Syvetix.GSUtils;

	public class TypeReduction : System.Windows.Forms.Form {
		private System.Windows.Forms.ListBox listReduce;
		private System.Windows.Forms.ListBox listNotReduce;
		private System.Windows.Forms.Button bRemove;
		private System.Windows.Forms.Button bAdd;
		private System.Windows.Forms.Label labInstructions;
		private System.Windows.Forms.Button bOK;

		private System.ComponentModel.Container components;
        /// <summary>
        /// Codes that already reduce this PTO type, given by the caller and read only in
        /// TypeReduction_Load. They are compared with ==, so entries must be strings already
        /// trimmed and upper-cased to match; a non-string entry throws on the cast.
        /// </summary>
        private ArrayList reducingTypes;
        private Label labNotIncluded;
        private Label labIncluded;
        private string ptoTypeID;

        /// <summary>
        /// Backing lists for listReduce and listNotReduce. They are created in Load and stay the
        /// bound data sources, so Add and Remove change them and then call DataBind.
        /// </summary>
        private ArrayList associatedList, notAssociatedList;

        public TypeReduction(ArrayList reducingTypes, string ptoTypeID) {
			InitializeComponent();
            this.reducingTypes = reducingTypes;
            this.ptoTypeID = ptoTypeID;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.listReduce = new System.Windows.Forms.ListBox();
            this.labNotIncluded = new System.Windows.Forms.Label();
            this.listNotReduce = new System.Windows.Forms.ListBox();
            this.labIncluded = new System.Windows.Forms.Label();
            this.bRemove = new System.Windows.Forms.Button();
            this.bAdd = new System.Windows.Forms.Button();
            this.labInstructions = new System.Windows.Forms.Label();
            this.bOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listReduce
            // 
            this.listReduce.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listReduce.Location = new System.Drawing.Point(328, 88);
            this.listReduce.Name = "listReduce";
            this.listReduce.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listReduce.Size = new System.Drawing.Size(192, 173);
            this.listReduce.TabIndex = 21;
            // 
            // labNotIncluded
            // 
            this.labNotIncluded.Location = new System.Drawing.Point(328, 72);
            this.labNotIncluded.Name = "labNotIncluded";
            this.labNotIncluded.Size = new System.Drawing.Size(192, 23);
            this.labNotIncluded.TabIndex = 25;
            this.labNotIncluded.Text = "{0} that will reduce PTO:";
            // 
            // listNotReduce
            // 
            this.listNotReduce.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listNotReduce.Location = new System.Drawing.Point(8, 88);
            this.listNotReduce.Name = "listNotReduce";
            this.listNotReduce.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listNotReduce.Size = new System.Drawing.Size(192, 173);
            this.listNotReduce.TabIndex = 20;
            // 
            // labIncluded
            // 
            this.labIncluded.Location = new System.Drawing.Point(8, 72);
            this.labIncluded.Name = "labIncluded";
            this.labIncluded.Size = new System.Drawing.Size(216, 23);
            this.labIncluded.TabIndex = 24;
            this.labIncluded.Text = "{0} that will NOT reduce PTO:";
            // 
            // bRemove
            // 
            this.bRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bRemove.Location = new System.Drawing.Point(224, 168);
            this.bRemove.Name = "bRemove";
            this.bRemove.TabIndex = 23;
            this.bRemove.Text = "<-- Remove";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // bAdd
            // 
            this.bAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bAdd.Location = new System.Drawing.Point(224, 128);
            this.bAdd.Name = "bAdd";
            this.bAdd.TabIndex = 22;
            this.bAdd.Text = "Add -->";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // labInstructions
            // 
            this.labInstructions.Location = new System.Drawing.Point(8, 8);
            this.labInstructions.Name = "labInstructions";
            this.labInstructions.Size = new System.Drawing.Size(520, 48);
            this.labInstructions.TabIndex = 19;
            this.labInstructions.Text = "You must choose which {0} will be used to reduce PTO for this type.  These {1} w" +
                "ill always reduce PTO on an hour/hour basis.";
            // 
            // bOK
            // 
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bOK.Location = new System.Drawing.Point(464, 288);
            this.bOK.Name = "bOK";
            this.bOK.TabIndex = 26;
            this.bOK.Text = "OK";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // TypeReduction
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(544, 318);
            this.ControlBox = false;
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.listReduce);
            this.Controls.Add(this.labNotIncluded);
            this.Controls.Add(this.listNotReduce);
            this.Controls.Add(this.labIncluded);
            this.Controls.Add(this.bRemove);
            this.Controls.Add(this.bAdd);
            this.Controls.Add(this.labInstructions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "TypeReduction";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Reduction Codes Setup";
            this.Load += new System.EventHandler(this.TypeReduction_Load);
            this.ResumeLayout(false);

		}
		#endregion

        private void bAdd_Click(object sender, System.EventArgs e)
        {
            // Need to save changes
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = MainForm.Connection1;
                cmd.CommandText = "INSERT INTO ptousagecodes VALUES(@workcode, @ptotypeid)";
                // The INSERT has no column list, so the table's first column receives the work
                // code and the second the type id.
                cmd.Parameters.AddWithValue("@ptotypeid", ptoTypeID);
                // Placeholder so the parameter exists. Each selected item replaces it below with
                // its upper-cased, trimmed id.
                cmd.Parameters.AddWithValue("@workcode", null);
                // Add the items that are selected
                ArrayList reductions = new ArrayList();
                foreach (EmpListItem item in this.listNotReduce.SelectedItems)
                {
                    cmd.Parameters["@workcode"] = new SqlParameter("@workcode", item.ID.ToUpper().Trim());
                    // No exception is caught here. A failing insert leaves earlier inserts written
                    // and both lists unchanged.
                    cmd.ExecuteNonQuery();
                    // Items are gathered first and moved only after the loop, so the bound lists
                    // are not changed while SelectedItems is enumerated.
                    reductions.Add(item);
                }
                // Update the lists
                foreach (EmpListItem li in reductions)
                {
                    notAssociatedList.Remove(li);
                    associatedList.Add(li);
                }
            }
            
            DataBind();
        }

        private void bOK_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void TypeReduction_Load(object sender, System.EventArgs e)
        {
            string integCode = MainForm.GetIntegrationCodeString(MainForm.Module, false);
            // The instruction text uses the same code string for both placeholders. The list
            // headings use the string returned when true is passed.
            this.labInstructions.Text = String.Format(labInstructions.Text, integCode, integCode);
            integCode = MainForm.GetIntegrationCodeString(MainForm.Module, true);
            this.labIncluded.Text = String.Format(labIncluded.Text, integCode);
            this.labNotIncluded.Text = String.Format(labNotIncluded.Text, integCode);
            this.associatedList = new ArrayList();
            this.notAssociatedList = new ArrayList();
            // Get our list of available registers
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = MainForm.Connection1;
                String commText = String.Empty;
                // The module decides the table read: active payroll codes from UPR40600, or time
                // codes from TATM0130.
                if (MainForm.Module == IntegrationModule.Payroll)
                {
                    commText = "SELECT PAYRCORD, DSCRIPTN FROM UPR40600 WHERE INACTIVE=0 ORDER BY PAYRCORD";
                }
                else if (MainForm.Module == IntegrationModule.HR)
                {
                    commText = "SELECT TIMECODE_I, DSCRIPTN FROM TATM0130 ORDER BY TIMECODE_I";
                }
                else
                {
                    // Log the error
                    Syvetix.GSUtils.Logger.WriteToLog("Could not find integration package, package is: " + MainForm.Module.ToString());
                    Syvetix.GSUtils.VisualUtils.ShowError("Unable to locate integration module.  Please contact Syvetix Support.",
                        "Module not found");
                }

                cmd.CommandText = commText;
                cmd.CommandType = CommandType.Text;
                using (Syvetix.GSSqlDataReader reader = (Syvetix.GSSqlDataReader)cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        bool assoc = false;
                        // Ids are trimmed and upper-cased before comparison; for example, " vac "
                        // becomes "VAC", the same form written to ptousagecodes.
                        string id = reader.GetString(0).Trim().ToUpper();
                        foreach(string register in reducingTypes)
                        {
                            // The first match adds the code to the reducing list and stops the
                            // search. A code with no match goes to the other list, so each code
                            // lands in exactly one list.
                            if (register == id)
                            {
                                associatedList.Add(new EmpListItem(id, reader.GetString(1).Trim()));
                                assoc = true;
                                break;
                            }
                        }
                        if (!assoc)
                        {
                            notAssociatedList.Add(new EmpListItem(id, reader.GetString(1).Trim()));
                        }
                    }
                }
            }
            DataBind();
        }

        /// <summary>
        /// ArrayList.Sort needs EmpListItem to be comparable. DataSource is set to null first
        /// because assigning the same ArrayList again would not refresh the list box. The
        /// binding of each list is refreshed too, so it keeps no position past the end of a list
        /// that became shorter.
        /// </summary>
        private void DataBind() {
            associatedList.Sort();
            ((CurrencyManager)BindingContext[associatedList]).Refresh();
            listReduce.DataSource = null;
            listReduce.DataSource = associatedList;
            notAssociatedList.Sort();
            ((CurrencyManager)BindingContext[notAssociatedList]).Refresh();
            listNotReduce.DataSource = null;
            listNotReduce.DataSource = notAssociatedList;
        }

        private void bRemove_Click(object sender, System.EventArgs e)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = MainForm.Connection1;
                // Matches on both work code and type id, so only this PTO type's link to the code
                // is removed.
                cmd.CommandText = "DELETE FROM ptousagecodes WHERE workcode=@workcode AND ptotypeid=@ptotypeid";
                cmd.Parameters.AddWithValue("@ptotypeid", ptoTypeID);
                cmd.Parameters.AddWithValue("@workcode", null);
                // Add the items that are selected
                ArrayList reductions = new ArrayList();
                foreach (EmpListItem item in this.listReduce.SelectedItems)
                {
                    cmd.Parameters["@workcode"] = new SqlParameter("@workcode", item.ID.ToUpper().Trim());
                    cmd.ExecuteNonQuery();
                    reductions.Add(item);
                }
                // Update the lists
                foreach (EmpListItem li in reductions)
                {
                    // Moves the removed codes back to the not-reducing list, and DataBind re-sorts
                    // them into place.
                    associatedList.Remove(li);
                    notAssociatedList.Add(li);
                }
            }
            DataBind();
        }

	}
}
