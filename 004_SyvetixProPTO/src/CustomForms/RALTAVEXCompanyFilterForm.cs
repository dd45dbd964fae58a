/*
 * Asks whether a calculation should run for one company when several are found. The constructor
 * fills a drop-down list with the given names and selects the first one. The OK handler then
 * stores the chosen name, or null for everyone, in ChosenCompany and closes the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syvetix.ProPTO.CustomForms
{
	public class RALTAVEXCompanyFilterForm : System.Windows.Forms.Form
	{        

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbCompanies;
		private System.Windows.Forms.Button bOK;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.RadioButton radYes;
		private System.Windows.Forms.RadioButton radNo;
		/// <summary>
		/// Stays null if the form is closed without pressing OK, which reads the same as answering
		/// No.
		/// </summary>
		public string ChosenCompany;

		public RALTAVEXCompanyFilterForm(ArrayList companies)
		{
			InitializeComponent();
			// Each element is cast to string, so a non-string entry throws InvalidCastException.
			foreach(string s in companies)
			{
				cbCompanies.Items.Add(s);
			}

			// The list needs at least one name, because setting index 0 on an empty combo box
			// throws.
			cbCompanies.SelectedIndex = 0;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RALTAVEXCompanyFilterForm));
			this.label1 = new System.Windows.Forms.Label();
			this.radYes = new System.Windows.Forms.RadioButton();
			this.radNo = new System.Windows.Forms.RadioButton();
			this.cbCompanies = new System.Windows.Forms.ComboBox();
			this.bOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 32);
			this.label1.TabIndex = 0;
			this.label1.Text = "Multiple companies were found in your data source.  Would you like to run the ca" +
				"lculation for only one of these companies?";
			// 
			// radYes
			// 
			this.radYes.Checked = true;
			this.radYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radYes.Location = new System.Drawing.Point(16, 48);
			this.radYes.Name = "radYes";
			this.radYes.Size = new System.Drawing.Size(344, 24);
			this.radYes.TabIndex = 1;
			this.radYes.TabStop = true;
			this.radYes.Text = "Yes, I want to calculate PTO for only the following company:";
			// 
			// radNo
			// 
			this.radNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radNo.Location = new System.Drawing.Point(16, 112);
			this.radNo.Name = "radNo";
			this.radNo.Size = new System.Drawing.Size(296, 24);
			this.radNo.TabIndex = 2;
			this.radNo.Text = "No, I want to calculate PTO for everyone.";
			// 
			// cbCompanies
			// 
			this.cbCompanies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCompanies.Location = new System.Drawing.Point(64, 72);
			this.cbCompanies.Name = "cbCompanies";
			this.cbCompanies.Size = new System.Drawing.Size(121, 21);
			this.cbCompanies.TabIndex = 3;
			// 
			// bOK
			// 
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bOK.Location = new System.Drawing.Point(288, 160);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 4;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// RALTAVEXCompanyFilterForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(376, 190);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.cbCompanies);
			this.Controls.Add(this.radNo);
			this.Controls.Add(this.radYes);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RALTAVEXCompanyFilterForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RALTAVEXCompanyFilterForm";
			this.ResumeLayout(false);
		}
		#endregion

		private void bOK_Click(object sender, System.EventArgs e)
		{
			if(radYes.Checked)
				ChosenCompany = cbCompanies.Text;
			else
				ChosenCompany = null;

			this.Close();
		}
	}
}
