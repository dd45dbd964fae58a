using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Shown instead of the update check when the newest .NET Framework on the machine is a 1.x
	/// version: automatic updates need a newer one, and the link opens Microsoft's download page.
	/// </summary>
	public class DotNetUpgrade : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label labinst;
		private System.Windows.Forms.LinkLabel linkDownload;
		private System.Windows.Forms.Button bOK;
		private System.ComponentModel.Container components = null;

		public DotNetUpgrade()
		{
			InitializeComponent();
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
			this.labinst = new System.Windows.Forms.Label();
			this.linkDownload = new System.Windows.Forms.LinkLabel();
			this.bOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label9.ForeColor = System.Drawing.Color.Navy;
			this.label9.Location = new System.Drawing.Point(8, 8);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(384, 24);
			this.label9.TabIndex = 0;
			this.label9.Text = "Please Upgrade the .NET Framework";
			// 
			// labinst
			// 
			this.labinst.Location = new System.Drawing.Point(16, 40);
			this.labinst.Name = "labinst";
			this.labinst.Size = new System.Drawing.Size(376, 64);
			this.labinst.TabIndex = 1;
			this.labinst.Text = "Professional PTO can only check for and install updates automatically when a newer version of the Microsoft .NET Framework is installed on this computer.  Professional PTO will keep working, but it will not be updated until you upgrade.";
			// 
			// linkDownload
			// 
			this.linkDownload.Location = new System.Drawing.Point(16, 112);
			this.linkDownload.Name = "linkDownload";
			this.linkDownload.Size = new System.Drawing.Size(376, 23);
			this.linkDownload.TabIndex = 2;
			this.linkDownload.TabStop = true;
			this.linkDownload.Text = "Click here to download the latest .NET Framework from Microsoft.";
			this.linkDownload.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDownload_LinkClicked);
			// 
			// bOK
			// 
			this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bOK.Location = new System.Drawing.Point(317, 144);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 3;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// DotNetUpgrade
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(408, 178);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.linkDownload);
			this.Controls.Add(this.labinst);
			this.Controls.Add(this.label9);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DotNetUpgrade";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Professional PTO Updates";
			this.ResumeLayout(false);

		}
		#endregion

		private void linkDownload_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Process.Start hands the address to the default browser. A failure is only
				// logged, so the dialog stays open and no message is shown.
				Process.Start("https://dotnet.microsoft.com/download/dotnet-framework");
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Unable to open the .NET Framework download page.");
			}
		}

		/// <summary>
		/// bOK also carries DialogResult.OK, which closes the form when it is shown modally. Close
		/// covers the case where it was shown with Show.
		/// </summary>
		private void bOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
