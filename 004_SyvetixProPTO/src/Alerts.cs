using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Lists the alerts a calculation raised, from ptotempalerts for the tentative run or ptoalerts
	/// for the committed ones. Like the count on the calculation page it leaves out alerts that
	/// expire within the hour and the INFORMATIONAL and CALCLOG rows. Picking an alert shows its
	/// body.
	/// </summary>
	public class Alerts : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panAlerts;
		private System.Windows.Forms.ListBox listAlerts;
		private System.Windows.Forms.TextBox txtBody;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button bOK;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labinst;
		private System.Windows.Forms.Splitter splitter1;
		bool useTemp = false;

		public Alerts(bool temp)
		{
			InitializeComponent();
			this.useTemp = temp;
			if (temp)
				labinst.Text = "Professional PTO encountered the problems below while tentatively calculating PTO amounts.  Select an alert to see its details.  If you disagree with the calculations, you should alter your imported data or your PTO codes and re-calculate.";
			else
				labinst.Text = "Professional PTO encountered the problems below while calculating PTO amounts.  Select an alert to see its details.";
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
			this.panAlerts = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.bOK = new System.Windows.Forms.Button();
			this.listAlerts = new System.Windows.Forms.ListBox();
			this.txtBody = new System.Windows.Forms.TextBox();
			this.labinst = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.panAlerts.SuspendLayout();
			this.SuspendLayout();
			// 
			// panAlerts
			// 
			this.panAlerts.BackColor = System.Drawing.Color.AliceBlue;
			this.panAlerts.Controls.Add(this.splitter1);
			this.panAlerts.Controls.Add(this.bOK);
			this.panAlerts.Controls.Add(this.txtBody);
			this.panAlerts.Controls.Add(this.listAlerts);
			this.panAlerts.Controls.Add(this.labinst);
			this.panAlerts.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panAlerts.Location = new System.Drawing.Point(0, 30);
			this.panAlerts.Name = "panAlerts";
			this.panAlerts.Size = new System.Drawing.Size(624, 464);
			this.panAlerts.TabIndex = 0;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.Color.Navy;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(624, 2);
			this.splitter1.TabIndex = 25;
			this.splitter1.TabStop = false;
			// 
			// bOK
			// 
			this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bOK.Location = new System.Drawing.Point(536, 432);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 4;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// listAlerts
			// 
			this.listAlerts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listAlerts.Location = new System.Drawing.Point(16, 64);
			this.listAlerts.Name = "listAlerts";
			this.listAlerts.Size = new System.Drawing.Size(592, 186);
			this.listAlerts.TabIndex = 2;
			this.listAlerts.SelectedIndexChanged += new System.EventHandler(this.listAlerts_SelectedIndexChanged);
			// 
			// txtBody
			// 
			this.txtBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtBody.BackColor = System.Drawing.Color.White;
			this.txtBody.Location = new System.Drawing.Point(16, 256);
			this.txtBody.Multiline = true;
			this.txtBody.Name = "txtBody";
			this.txtBody.ReadOnly = true;
			this.txtBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtBody.Size = new System.Drawing.Size(592, 168);
			this.txtBody.TabIndex = 3;
			this.txtBody.Text = "";
			// 
			// labinst
			// 
			this.labinst.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labinst.Location = new System.Drawing.Point(16, 8);
			this.labinst.Name = "labinst";
			this.labinst.Size = new System.Drawing.Size(600, 48);
			this.labinst.TabIndex = 1;
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label9.ForeColor = System.Drawing.Color.Navy;
			this.label9.Location = new System.Drawing.Point(8, 3);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(208, 24);
			this.label9.TabIndex = 14;
			this.label9.Text = "PTO Alerts";
			// 
			// Alerts
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(624, 494);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.panAlerts);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Alerts";
			this.ShowInTaskbar = false;
			this.Text = "PTO Alerts";
			this.Load += new System.EventHandler(this.Alerts_Load);
			this.panAlerts.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void bOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void Alerts_Load(object sender, System.EventArgs e)
		{
			try
			{
				using(SqlCommand cmd = new SqlCommand())
				{
					cmd.Connection = MainForm.Connection1;
					// Only the table name is spliced into the SQL, and it is one of two fixed
					// names. The filter keeps alerts with no expiry date or one more than an hour
					// past the server's current time. Ordering by alertid after alertdate keeps
					// alerts with equal dates in a fixed order.
					cmd.CommandText = "SELECT alertid, title, body, alertdate, importance FROM " + ((this.useTemp) ? "ptotempalerts" : "ptoalerts") +
						" WHERE (expdate is NULL or expdate > DATEADD(Hour, 1, GetDate())) and importance not in ('INFORMATIONAL','CALCLOG') ORDER BY alertdate, alertid";

					using(SqlDataReader dr = cmd.ExecuteReader())
					{
						while(dr.Read())
						{
							// A null alertdate becomes DateTime.MinValue instead of failing the
							// conversion. Null title, body or importance come through as empty
							// strings. A null alertid throws, and the catch below then closes the
							// form.
							listAlerts.Items.Add(new Alert(Convert.ToInt32(dr["alertid"]), dr["title"].ToString(), dr["body"].ToString(),
								dr["alertdate"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dr["alertdate"]), dr["importance"].ToString()));
						}
					}
				}
				// Selecting the first row raises SelectedIndexChanged, which fills the body. With
				// no rows the list and body stay empty.
				if (listAlerts.Items.Count > 0)
					listAlerts.SelectedIndex = 0;
			}
			catch(Exception ex)
			{
				Logger.WriteToLog("Error displaying PTO alerts.", ex);
				VisualUtils.ShowError("There was an error displaying the PTO alerts.  Please close Professional PTO, check for updates, and try again.  If the problem persists, contact Syvetix Technical Support.", "Error Displaying Alerts");
				// Any failure, including a lost connection, ends with the form closed after the
				// message.
				Close();
			}
		}

		private void listAlerts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedItem is null when nothing is selected, so the body is blanked instead.
			Alert a = listAlerts.SelectedItem as Alert;
			txtBody.Text = (a == null) ? string.Empty : a.Body;
		}
	}
}
