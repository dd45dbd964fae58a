/*
 * Form whose single button runs the stored procedure ptoreportavailablebytypeo and loads its rows
 * into a DataTable. The rows are bound to a PTOReportAvailableByType report, which is shown in a
 * new ReportViewer with its EndDate parameter set to the current time.
 */
namespace Syvetix.ProPTO
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	public class ReportPicker : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.ComponentModel.Container components;

		public ReportPicker()
		{
			InitializeComponent();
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
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(152, 80);
			this.button1.Name = "button1";
			this.button1.TabIndex = 0;
			this.button1.Text = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// ReportPicker
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(360, 309);
			this.Controls.Add(this.button1);
			this.Name = "ReportPicker";
			this.Text = "ReportPicker";
			this.ResumeLayout(false);
		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand())
			{
				// Uses the connection held by MainForm. SqlDataAdapter.Fill opens it if it is
				// closed and afterwards leaves it as it found it.
				cmd.Connection = MainForm.Connection1;
				cmd.CommandType = System.Data.CommandType.StoredProcedure;
				cmd.CommandText = "ptoreportavailablebytypeo";
				
				System.Data.DataTable dt = new System.Data.DataTable();
				System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(cmd);
				da.Fill(dt);
				da.Dispose();
				
				Syvetix.ProPTO.Reports.PTOReportAvailableByType rep = new Syvetix.ProPTO.Reports.PTOReportAvailableByType();
				rep.SetDataSource(dt);
				ReportViewer rv = new ReportViewer();
				CrystalDecisions.Shared.ParameterDiscreteValue pdv = new CrystalDecisions.Shared.ParameterDiscreteValue();
				// DateTime.Now includes the time of day, not only today's date.
				pdv.Value = DateTime.Now;
				CrystalDecisions.Shared.ParameterField pf = new CrystalDecisions.Shared.ParameterField();
				pf.ParameterFieldName = "EndDate";
				pf.CurrentValues.Add(pdv);
				rv.Report.ReportSource = rep;
				rv.Report.ParameterFieldInfo.Add(pf);
				// Show returns at once and the viewer stays open after the command is disposed,
				// because the report already holds the filled DataTable.
				rv.Show();
			}
		}
	}
}
