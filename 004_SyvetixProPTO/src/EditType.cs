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
	/// The settings of one PTO type: its display name and description (a type with an empty
	/// description is inactive), and the dialogs for its maximums, carry-over logic, reduction
	/// codes, instant accruals and instant carry-overs. With no type (PickType was cancelled) the
	/// form closes as soon as it loads.
	/// </summary>
	public class EditType : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label labType;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtDisplayName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Label labActive;
		private System.Windows.Forms.Button bSave;
		private System.Windows.Forms.GroupBox groupOptions;
		private System.Windows.Forms.Button bMaxes;
		private System.Windows.Forms.Button bCarryOver;
		private System.Windows.Forms.Button bReduction;
		private System.Windows.Forms.Button bInstaCrue;
		private System.Windows.Forms.Button bInstaCarry;
		private System.Windows.Forms.Button bClose;
		private System.ComponentModel.Container components = null;
		private string typeid;

		public EditType(string typeid)
		{
			InitializeComponent();
			this.typeid = typeid;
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
			this.labType = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtDisplayName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.labActive = new System.Windows.Forms.Label();
			this.bSave = new System.Windows.Forms.Button();
			this.groupOptions = new System.Windows.Forms.GroupBox();
			this.bMaxes = new System.Windows.Forms.Button();
			this.bCarryOver = new System.Windows.Forms.Button();
			this.bReduction = new System.Windows.Forms.Button();
			this.bInstaCrue = new System.Windows.Forms.Button();
			this.bInstaCarry = new System.Windows.Forms.Button();
			this.bClose = new System.Windows.Forms.Button();
			this.groupOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label9.ForeColor = System.Drawing.Color.Navy;
			this.label9.Location = new System.Drawing.Point(8, 8);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(208, 24);
			this.label9.TabIndex = 0;
			this.label9.Text = "Type of PTO";
			// 
			// labType
			// 
			this.labType.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labType.ForeColor = System.Drawing.Color.Navy;
			this.labType.Location = new System.Drawing.Point(224, 8);
			this.labType.Name = "labType";
			this.labType.Size = new System.Drawing.Size(160, 24);
			this.labType.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "Display Name:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtDisplayName
			// 
			this.txtDisplayName.Location = new System.Drawing.Point(112, 48);
			this.txtDisplayName.MaxLength = 30;
			this.txtDisplayName.Name = "txtDisplayName";
			this.txtDisplayName.Size = new System.Drawing.Size(272, 20);
			this.txtDisplayName.TabIndex = 3;
			this.txtDisplayName.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 20);
			this.label2.TabIndex = 4;
			this.label2.Text = "Description:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(112, 80);
			this.txtDescription.MaxLength = 100;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(272, 20);
			this.txtDescription.TabIndex = 5;
			this.txtDescription.Text = "";
			// 
			// labActive
			// 
			this.labActive.Location = new System.Drawing.Point(16, 104);
			this.labActive.Name = "labActive";
			this.labActive.Size = new System.Drawing.Size(368, 32);
			this.labActive.TabIndex = 6;
			this.labActive.Text = "A type of PTO is active while it has a description.  Clear the description to deactivate it.";
			// 
			// bSave
			// 
			this.bSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bSave.Location = new System.Drawing.Point(309, 136);
			this.bSave.Name = "bSave";
			this.bSave.TabIndex = 7;
			this.bSave.Text = "Save";
			this.bSave.Click += new System.EventHandler(this.bSave_Click);
			// 
			// groupOptions
			// 
			this.groupOptions.Controls.Add(this.bMaxes);
			this.groupOptions.Controls.Add(this.bCarryOver);
			this.groupOptions.Controls.Add(this.bReduction);
			this.groupOptions.Controls.Add(this.bInstaCrue);
			this.groupOptions.Controls.Add(this.bInstaCarry);
			this.groupOptions.Location = new System.Drawing.Point(16, 168);
			this.groupOptions.Name = "groupOptions";
			this.groupOptions.Size = new System.Drawing.Size(368, 184);
			this.groupOptions.TabIndex = 8;
			this.groupOptions.TabStop = false;
			this.groupOptions.Text = "Options for this type";
			// 
			// bMaxes
			// 
			this.bMaxes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bMaxes.Location = new System.Drawing.Point(16, 24);
			this.bMaxes.Name = "bMaxes";
			this.bMaxes.Size = new System.Drawing.Size(336, 23);
			this.bMaxes.TabIndex = 0;
			this.bMaxes.Text = "Maximum Holdings...";
			this.bMaxes.Click += new System.EventHandler(this.bMaxes_Click);
			// 
			// bCarryOver
			// 
			this.bCarryOver.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bCarryOver.Location = new System.Drawing.Point(16, 56);
			this.bCarryOver.Name = "bCarryOver";
			this.bCarryOver.Size = new System.Drawing.Size(336, 23);
			this.bCarryOver.TabIndex = 1;
			this.bCarryOver.Text = "Carry-Over Logic...";
			this.bCarryOver.Click += new System.EventHandler(this.bCarryOver_Click);
			// 
			// bReduction
			// 
			this.bReduction.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bReduction.Location = new System.Drawing.Point(16, 88);
			this.bReduction.Name = "bReduction";
			this.bReduction.Size = new System.Drawing.Size(336, 23);
			this.bReduction.TabIndex = 2;
			this.bReduction.Text = "{0} That Reduce This Type...";
			this.bReduction.Click += new System.EventHandler(this.bReduction_Click);
			// 
			// bInstaCrue
			// 
			this.bInstaCrue.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bInstaCrue.Location = new System.Drawing.Point(16, 120);
			this.bInstaCrue.Name = "bInstaCrue";
			this.bInstaCrue.Size = new System.Drawing.Size(336, 23);
			this.bInstaCrue.TabIndex = 3;
			this.bInstaCrue.Text = "Issue PTO Now...";
			this.bInstaCrue.Click += new System.EventHandler(this.bInstaCrue_Click);
			// 
			// bInstaCarry
			// 
			this.bInstaCarry.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bInstaCarry.Location = new System.Drawing.Point(16, 152);
			this.bInstaCarry.Name = "bInstaCarry";
			this.bInstaCarry.Size = new System.Drawing.Size(336, 23);
			this.bInstaCarry.TabIndex = 4;
			this.bInstaCarry.Text = "Apply Carry Over Now...";
			this.bInstaCarry.Click += new System.EventHandler(this.bInstaCarry_Click);
			// 
			// bClose
			// 
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bClose.Location = new System.Drawing.Point(309, 368);
			this.bClose.Name = "bClose";
			this.bClose.TabIndex = 9;
			this.bClose.Text = "Close";
			this.bClose.Click += new System.EventHandler(this.bClose_Click);
			// 
			// EditType
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.bClose;
			this.ClientSize = new System.Drawing.Size(400, 402);
			this.Controls.Add(this.bClose);
			this.Controls.Add(this.groupOptions);
			this.Controls.Add(this.bSave);
			this.Controls.Add(this.labActive);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtDisplayName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labType);
			this.Controls.Add(this.label9);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditType";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Setup Types of PTO";
			this.Load += new System.EventHandler(this.EditType_Load);
			this.groupOptions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void EditType_Load(object sender, System.EventArgs e)
		{
			// PickType hands on a null type when it was cancelled.
			if (typeid == null || typeid.Trim() == string.Empty)
			{
				Close();
				// Close in Load does not stop this method, so the return keeps the queries below
				// from running without a type.
				return;
			}

			this.labType.Text = typeid;
			// The designer text holds a {0} placeholder for the module's integration-code name.
			// Once it is filled, formatting again leaves the text unchanged.
			this.bReduction.Text = String.Format(bReduction.Text, MainForm.GetIntegrationCodeString(MainForm.Module, true));
			using (SqlCommand cmd = new SqlCommand("SELECT displayname, description FROM ptotypes WHERE typeid=@typeid", MainForm.Connection1))
			{
				cmd.Parameters.AddWithValue("@typeid", typeid);
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					// A typeid with no row leaves both boxes empty. A later save then matches no
					// rows.
					if (dr.Read())
					{
						// Trimmed here, as bSave trims what it writes back, so an unchanged save
						// stores the same values.
						txtDisplayName.Text = dr["displayname"].ToString().Trim();
						txtDescription.Text = dr["description"].ToString().Trim();
					}
				}
			}
		}

		/// <summary>
		/// Writes the display name and description; an empty description makes the type inactive.
		/// </summary>
		private void bSave_Click(object sender, System.EventArgs e)
		{
			// Only the display name is required. An empty description is allowed, because it is
			// what marks the type inactive.
			if (txtDisplayName.Text.Trim() == string.Empty)
			{
				VisualUtils.ShowError("You must enter a display name for this type of PTO.", "Display Name Required");
				return;
			}
			// On failure the error is logged and shown, and the form stays open so the user can
			// try again.
			try
			{
				using (SqlCommand cmd = new SqlCommand("UPDATE ptotypes SET displayname=@displayname, description=@description WHERE typeid=@typeid", MainForm.Connection1))
				{
					cmd.Parameters.AddWithValue("@displayname", txtDisplayName.Text.Trim());
					cmd.Parameters.AddWithValue("@description", txtDescription.Text.Trim());
					cmd.Parameters.AddWithValue("@typeid", typeid);
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error saving the type of PTO " + typeid);
				VisualUtils.ShowError("Professional PTO was unable to save this type of PTO.", "Error Saving Type");
			}
		}

		private void bMaxes_Click(object sender, System.EventArgs e)
		{
			// Each option dialog gets the same typeid, and nothing on this form is reloaded after
			// it closes.
			maxes m = new maxes(typeid);
			m.ShowDialog();
		}

		private void bCarryOver_Click(object sender, System.EventArgs e)
		{
			CarryOver co = new CarryOver(typeid);
			co.ShowDialog();
		}

		/// <summary>
		/// TypeReduction is handed the codes that already reduce this type, trimmed and upper-cased
		/// as it compares them.
		/// </summary>
		private void bReduction_Click(object sender, System.EventArgs e)
		{
			ArrayList reducingTypes = new ArrayList();
			using (SqlCommand cmd = new SqlCommand("SELECT workcode FROM ptousagecodes WHERE ptotypeid=@typeid", MainForm.Connection1))
			{
				cmd.Parameters.AddWithValue("@typeid", typeid);
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					// A null workcode still adds an entry, as an empty string.
					while (dr.Read())
						reducingTypes.Add(dr[0].ToString().Trim().ToUpper());
				}
			}
			TypeReduction tr = new TypeReduction(reducingTypes, typeid);
			tr.ShowDialog();
		}

		private void bInstaCrue_Click(object sender, System.EventArgs e)
		{
			InstaCrue ic = new InstaCrue(typeid);
			ic.ShowDialog();
		}

		private void bInstaCarry_Click(object sender, System.EventArgs e)
		{
			InstaCarry ic = new InstaCarry(typeid);
			ic.ShowDialog();
		}

		/// <summary>
		/// bClose is also the CancelButton with DialogResult.Cancel, so Escape closes the form as
		/// well.
		/// </summary>
		private void bClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
