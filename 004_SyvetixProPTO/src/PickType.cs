using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Lets the user pick one of the PTO types in ptotypes, active or not, so that its options can
	/// be set in EditType. A type is active when its description is not empty; inactive types are
	/// listed too so that they can be activated.
	/// </summary>
	public class PickType : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label labInstructions;
		private System.Windows.Forms.ListBox listTypes;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		private System.ComponentModel.Container components = null;
		private string type = null;

		public PickType()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The picked type id, or null when the dialog was cancelled or nothing was picked.
		/// </summary>
		public string Type
		{
			get { return type; }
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label9 = new System.Windows.Forms.Label();
			this.labInstructions = new System.Windows.Forms.Label();
			this.listTypes = new System.Windows.Forms.ListBox();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label9.ForeColor = System.Drawing.Color.Navy;
			this.label9.Location = new System.Drawing.Point(8, 8);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(304, 24);
			this.label9.TabIndex = 0;
			this.label9.Text = "Pick a Type of PTO";
			// 
			// labInstructions
			// 
			this.labInstructions.Location = new System.Drawing.Point(16, 40);
			this.labInstructions.Name = "labInstructions";
			this.labInstructions.Size = new System.Drawing.Size(304, 32);
			this.labInstructions.TabIndex = 1;
			this.labInstructions.Text = "Choose the type of PTO whose options you wish to set.  Inactive types may be activated on the next screen.";
			// 
			// listTypes
			// 
			this.listTypes.Location = new System.Drawing.Point(16, 80);
			this.listTypes.Name = "listTypes";
			this.listTypes.Size = new System.Drawing.Size(304, 160);
			this.listTypes.TabIndex = 2;
			this.listTypes.DoubleClick += new System.EventHandler(this.bOK_Click);
			// 
			// bOK
			// 
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bOK.Location = new System.Drawing.Point(160, 256);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 3;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bCancel.Location = new System.Drawing.Point(245, 256);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 4;
			this.bCancel.Text = "Cancel";
			// 
			// PickType
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(336, 290);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.listTypes);
			this.Controls.Add(this.labInstructions);
			this.Controls.Add(this.label9);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PickType";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Setup Types of PTO";
			this.Load += new System.EventHandler(this.PickType_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void PickType_Load(object sender, System.EventArgs e)
		{
			listTypes.Items.Clear();
			using (SqlCommand cmd = new SqlCommand("SELECT typeid, displayname, description FROM ptotypes ORDER BY typeid", MainForm.Connection1))
			{
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					while (dr.Read())
					{
						// Same test as the rest of the client: a type with an empty description is
						// inactive.
						string name = dr["displayname"].ToString().Trim();
						if (dr["description"].ToString().Trim().Length == 0)
							name += " (inactive)";
						listTypes.Items.Add(new EmpListItem(dr["typeid"].ToString().Trim(), name));
					}
				}
			}
			if (listTypes.Items.Count > 0)
				listTypes.SelectedIndex = 0;
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			EmpListItem item = listTypes.SelectedItem as EmpListItem;
			if (item == null)
			{
				VisualUtils.ShowInfo("Please choose a type of PTO from the list.", "No Type Selected");
				return;
			}
			this.type = item.ID;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
