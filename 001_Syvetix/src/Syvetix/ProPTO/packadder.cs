/*
 * Lets the user pick one accounting package from a fixed list and record the directory it was
 * installed to. The constructor fills the drop-down, Browse fills the path box, and Finish copies
 * the trimmed path onto the chosen Package, publishes it through selpack, then closes. Cancel sets
 * selpack to null, so the caller reads selpack after the form closes and treats null as no choice.
 */
using System;
using Wizard;
using System.Windows.Forms;
using System.Xml.XPath;
using System.ComponentModel;
using System.Drawing;
using System.Data.SqlClient;
using System.Web.Services.Protocols;
using System.Web.Services;
using System.Web;
using Microsoft.Win32;
using System.Configuration.Install;
using System.IO;
using Syvetix.ProPTO;
using Syvetix.ProPTO.Utilities;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for packadder.
	/// </summary>
	public class packadder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox adddir;
		private System.Windows.Forms.ComboBox combopack;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button addfin;
		private System.Windows.Forms.Button addcan;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by Finish to the list's own Package instance with installdir written onto it, or to
		/// null by Cancel. Closing the window any other way leaves it untouched.
		/// </summary>
		public Package selpack;

		public packadder()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//Legal package list options:
			combopack.Items.AddRange(new object[] {new Package("Dynamics",7.0m,"SQL"),
				new Package("Dynamics",7.50m," SQL"),
				new Package("Dynamics",7.50m,"MSDE"),
				new Package("Great Plains",8.0m,"MSDE"),
				new Package("Great Plains",8.0m,"SQL"),
				new Package("Great Plains",9.0m,"SQL"),
				new Package("Great Plains",10.0m,"SQL"),
				new Package("GP2010",11.0m,"SQL"),
				});
			// Preselecting the first entry, together with the DropDownList style, keeps
			// SelectedItem non-null when Finish casts it.
			combopack.SelectedIndex = 0;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(packadder));
			this.label1 = new System.Windows.Forms.Label();
			this.adddir = new System.Windows.Forms.TextBox();
			this.combopack = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.addfin = new System.Windows.Forms.Button();
			this.addcan = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(368, 40);
			this.label1.TabIndex = 0;
			this.label1.Text = "Choose an additional accounting package that you wish to be included and specify" +
				" its base directory.";
			// 
			// adddir
			// 
			this.adddir.Location = new System.Drawing.Point(16, 144);
			this.adddir.Name = "adddir";
			this.adddir.Size = new System.Drawing.Size(376, 20);
			this.adddir.TabIndex = 1;
			this.adddir.Text = "";
			// 
			// combopack
			// 
			this.combopack.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.combopack.Location = new System.Drawing.Point(16, 64);
			this.combopack.Name = "combopack";
			this.combopack.Size = new System.Drawing.Size(208, 21);
			this.combopack.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 112);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(152, 23);
			this.label2.TabIndex = 3;
			this.label2.Text = "Installation Directory:";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(312, 112);
			this.button1.Name = "button1";
			this.button1.TabIndex = 4;
			this.button1.Text = "Browse";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// addfin
			// 
			this.addfin.Location = new System.Drawing.Point(312, 192);
			this.addfin.Name = "addfin";
			this.addfin.TabIndex = 5;
			this.addfin.Text = "Finish";
			this.addfin.Click += new System.EventHandler(this.addfin_Click);
			// 
			// addcan
			// 
			this.addcan.Location = new System.Drawing.Point(232, 192);
			this.addcan.Name = "addcan";
			this.addcan.TabIndex = 6;
			this.addcan.Text = "Cancel";
			this.addcan.Click += new System.EventHandler(this.addcan_Click);
			// 
			// packadder
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(402, 223);
			this.Controls.Add(this.addcan);
			this.Controls.Add(this.addfin);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.combopack);
			this.Controls.Add(this.adddir);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "packadder";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Manually add an accounting package";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.packadder_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog openbrowse = new FolderBrowserDialog();
			openbrowse.Description = "Select the directory where Great Plains has been installed.";
			if (DialogResult.OK == openbrowse.ShowDialog())
			{
				// The path box changes only when the user confirms the browser, so cancelling
				// keeps any typed path.
				adddir.Text = openbrowse.SelectedPath;
			}
		}

		private void addfin_Click(object sender, System.EventArgs e)
		{
			// A blank or whitespace-only path is rejected and the form stays open. Otherwise the
			// trimmed text is what gets stored.
			if (adddir.Text.Trim()==string.Empty)
			{
				MessageBox.Show("You must specify the directory to which the package was installed.","Incomplete information",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			selpack = (Package)combopack.SelectedItem;
			selpack.installdir = adddir.Text.Trim();
			this.Close();
		}

		private void addcan_Click(object sender, System.EventArgs e)
		{
			selpack = null;
			this.Close();
		}

		private void packadder_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
