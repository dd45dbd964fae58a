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
	/// Lists the employees left with a negative balance of any type of PTO: the tentative balances
	/// of the last calculation (PTOTEMP) or the committed ones (PTOEMPAV).
	/// </summary>
	public class Negatives : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panAlerts;
		private System.Windows.Forms.DataGrid dgAlerts;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button bOK;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labinst;
		private System.Windows.Forms.Splitter splitter1;
		/// <summary>
		/// Read by Negatives_Load, so it is set in the constructor, before the form can load.
		/// </summary>
		bool useTemp = false;

		/// <summary>
		/// When temp is true, the query reads PTOTEMP. Otherwise it reads PTOEMPAV.
		/// </summary>
		public Negatives(bool temp)
		{
			InitializeComponent();
			this.useTemp = temp;
			if (temp)
				labinst.Text = "These PTO holdings reflect the values that were tentatively calculated.  If you disagree with the calculations, you should alter your imported data and re-calculate.  You may also commit this data and then, once the import wizard has completed, edit the amounts by using the Manual Edit screen.";
			else 
				labinst.Text = "One or more employees has a negative PTO balance on record. All employees and their negative balances are listed below. If you would like to edit the PTO for one of these employees, please use the Manual Edit screen.";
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Negatives));
			this.panAlerts = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.bOK = new System.Windows.Forms.Button();
			this.dgAlerts = new System.Windows.Forms.DataGrid();
			this.labinst = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.panAlerts.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgAlerts)).BeginInit();
			this.SuspendLayout();
			// 
			// panAlerts
			// 
			this.panAlerts.BackColor = System.Drawing.Color.AliceBlue;
			this.panAlerts.Controls.Add(this.splitter1);
			this.panAlerts.Controls.Add(this.bOK);
			this.panAlerts.Controls.Add(this.dgAlerts);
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
			this.bOK.TabIndex = 3;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// dgAlerts
			// 
			this.dgAlerts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.dgAlerts.DataMember = "";
			this.dgAlerts.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgAlerts.Location = new System.Drawing.Point(16, 64);
			this.dgAlerts.Name = "dgAlerts";
			this.dgAlerts.ReadOnly = true;
			this.dgAlerts.Size = new System.Drawing.Size(592, 360);
			this.dgAlerts.TabIndex = 2;
			// 
			// labinst
			// 
			this.labinst.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labinst.Location = new System.Drawing.Point(16, 8);
			this.labinst.Name = "labinst";
			this.labinst.Size = new System.Drawing.Size(600, 48);
			this.labinst.TabIndex = 1;
			this.labinst.Text = "One or more employees has a negative PTO balance on record. All employees and thei" +
				"r negative balances are listed below. If you would like to edit the PTO for one o" +
				"f these employees, please use the Manual Edit screen.";
			// 
			// label9
			// 
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label9.ForeColor = System.Drawing.Color.Navy;
			this.label9.Location = new System.Drawing.Point(8, 3);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(208, 24);
			this.label9.TabIndex = 14;
			this.label9.Text = "Negative Balances";
			// 
			// Negatives
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(624, 494);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.panAlerts);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Negatives";
			this.ShowInTaskbar = false;
			this.Text = "Negative Amounts";
			this.Load += new System.EventHandler(this.Negatives_Load);
			this.panAlerts.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgAlerts)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void bOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void Negatives_Load(object sender, System.EventArgs e)
		{
			try
			{
				DataTable dt = new DataTable();

				using(SqlCommand cmd = new SqlCommand())
				{
					// SqlDataAdapter.Fill opens the shared connection if it is closed and closes
					// it again afterwards; a connection that is already open stays open.
					cmd.Connection = MainForm.Connection1;

					// The same test as the count on the calculation page: any of the nine balance
					// columns below zero. The left join keeps an employee missing from UPR00100.
					string sql = "SELECT RTRIM(LTRIM(p.EMPLOYID)) AS EmployeeID, LTRIM(RTRIM(e.LASTNAME)) + ', ' + LTRIM(RTRIM(e.FRSTNAME)) AS Name, ";
					// For an employee missing from UPR00100 the Name column is NULL, because +
					// with a NULL operand gives NULL.
					sql += "p.VAC, p.SICK, p.FAM, p.C1, p.C2, p.C3, p.FML, p.EDU, p.PER ";
					// Only one of two fixed table names can enter the text here, and both need the
					// nine balance columns named above.
					sql += "FROM " + ((this.useTemp) ? "PTOTEMP" : "PTOEMPAV") + " p LEFT JOIN UPR00100 e ON e.EMPLOYID = p.EMPLOYID ";
					sql += "WHERE (p.VAC < 0 OR p.SICK < 0 OR p.FAM < 0 OR p.C1 < 0 OR p.C2 < 0 OR p.C3 < 0 OR p.FML < 0 OR p.EDU < 0 OR p.PER < 0) ORDER BY EmployeeID";

					cmd.CommandText = sql;

					using(SqlDataAdapter adapt = new SqlDataAdapter(cmd))
					{
						adapt.Fill(dt);
					}
				}
				// With no negative balances the grid is bound to an empty table and shows no rows.
				dgAlerts.DataSource = dt;
			}
			catch(Exception ex)
			{
				Logger.WriteToLog("Error displaying negative amounts.", ex);
				VisualUtils.ShowError("There was an error displaying the negative PTO amounts.  Please close Professional PTO, check for updates, and try again.  If the problem persists, contact Syvetix Technical Support.", "Error Displaying Negative PTO");
				// Closing from Load ends the dialog before the list is shown, and the caller's
				// ShowDialog returns.
				Close();
			}
		}

	}
}
