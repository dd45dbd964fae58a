using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// The strip across the top of the home screen. Its links open the Settings dialog (the shared
	/// MainForm.settings) and the list of approved PTO requests.
	/// </summary>
	public class Header : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.LinkLabel linkSettings;
		private System.Windows.Forms.LinkLabel linkRequests;
		private System.ComponentModel.Container components = null;

		public Header()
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.linkSettings = new System.Windows.Forms.LinkLabel();
			this.linkRequests = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// linkSettings
			// 
			this.linkSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.linkSettings.BackColor = System.Drawing.Color.Transparent;
			this.linkSettings.LinkColor = System.Drawing.Color.Navy;
			this.linkSettings.Location = new System.Drawing.Point(632, 2);
			this.linkSettings.Name = "linkSettings";
			this.linkSettings.Size = new System.Drawing.Size(56, 16);
			this.linkSettings.TabIndex = 1;
			this.linkSettings.TabStop = true;
			this.linkSettings.Text = "Settings";
			this.linkSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSettings_LinkClicked);
			// 
			// linkRequests
			// 
			this.linkRequests.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.linkRequests.BackColor = System.Drawing.Color.Transparent;
			this.linkRequests.LinkColor = System.Drawing.Color.Navy;
			this.linkRequests.Location = new System.Drawing.Point(512, 2);
			this.linkRequests.Name = "linkRequests";
			this.linkRequests.Size = new System.Drawing.Size(112, 16);
			this.linkRequests.TabIndex = 0;
			this.linkRequests.TabStop = true;
			this.linkRequests.Text = "Approved Requests";
			this.linkRequests.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkRequests_LinkClicked);
			// 
			// Header
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.linkRequests);
			this.Controls.Add(this.linkSettings);
			this.Name = "Header";
			this.Size = new System.Drawing.Size(696, 20);
			this.ResumeLayout(false);

		}
		#endregion

		private void linkSettings_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Every click shows the same shared instance. ShowDialog hides a form when it
				// closes rather than disposing it, so it can be shown again.
				MainForm.settings.ShowDialog();
			}
			catch (Exception err)
			{
				// Failures are logged and reported here, so they do not reach the home screen and
				// the header stays usable.
				Logger.WriteToLog("Settings Error", err);
				VisualUtils.ShowError("The Professional PTO settings page encountered an unexpected error and had to close.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
			}
		}

		private void linkRequests_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Unlike the settings dialog, a new ApprovedRequests is created on every click.
				ApprovedRequests requests = new ApprovedRequests();
				requests.ShowDialog();
			}
			catch (Exception err)
			{
				Logger.WriteToLog("Approved Requests Error", err);
				VisualUtils.ShowError("The approved PTO requests page encountered an unexpected error and had to close.  If this problem persists, please contact Syvetix for technical assistance.", "Unexpected Error");
			}
		}
	}
}
