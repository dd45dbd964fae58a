// Crystal Reports stand-in (stubs/CrystalDecisions): the viewer control the client's ReportViewer form
// docks. It renders no .rpt layout: it shows the report's name, its parameters and the rows of the
// table given to the report's SetDataSource, in a grid. Not the Crystal Reports library.
namespace CrystalDecisions.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using CrystalDecisions.Shared;
	using CrystalDecisions.CrystalReports.Engine;

	/// <summary>
	/// Shows a report: a title line, a parameter line and the report's rows.
	/// </summary>
	public class CrystalReportViewer : UserControl
	{
		private Label lblTitle;
		private Label lblParameters;
		private DataGridView grid;
		private object reportSource;
		private ParameterFields parameterFieldInfo = new ParameterFields();

		public CrystalReportViewer()
		{
			InitializeComponent();
			parameterFieldInfo.Changed += new EventHandler(Report_Changed);
			ShowReport();
		}

		/// <summary>
		/// The report shown (a ReportDocument). Its rows may be set before or after.
		/// </summary>
		public object ReportSource
		{
			get { return reportSource; }
			set
			{
				ReportDocument old = reportSource as ReportDocument;
				if (old != null) old.DataSourceChanged -= new EventHandler(Report_Changed);
				reportSource = value;
				ReportDocument report = reportSource as ReportDocument;
				if (report != null) report.DataSourceChanged += new EventHandler(Report_Changed);
				ShowReport();
			}
		}

		/// <summary>
		/// The parameter values the report is run with, as shown on the parameter line.
		/// </summary>
		public ParameterFields ParameterFieldInfo
		{
			get { return parameterFieldInfo; }
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblParameters = new System.Windows.Forms.Label();
			this.grid = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Padding = new System.Windows.Forms.Padding(4, 4, 4, 0);
			this.lblTitle.Size = new System.Drawing.Size(600, 24);
			this.lblTitle.TabIndex = 0;
			// 
			// lblParameters
			// 
			this.lblParameters.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblParameters.Name = "lblParameters";
			this.lblParameters.Padding = new System.Windows.Forms.Padding(4, 2, 4, 2);
			this.lblParameters.Size = new System.Drawing.Size(600, 22);
			this.lblParameters.TabIndex = 1;
			// 
			// grid
			// 
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.Name = "grid";
			this.grid.ReadOnly = true;
			this.grid.TabIndex = 2;
			// 
			// CrystalReportViewer
			// 
			this.Controls.Add(this.grid);
			this.Controls.Add(this.lblParameters);
			this.Controls.Add(this.lblTitle);
			this.Name = "CrystalReportViewer";
			this.Size = new System.Drawing.Size(600, 400);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);
		}

		private void Report_Changed(object sender, EventArgs e)
		{
			ShowReport();
		}

		/// <summary>
		/// Fills the title, parameter line and grid from the report and the parameters.
		/// </summary>
		private void ShowReport()
		{
			ReportDocument report = reportSource as ReportDocument;
			if (report == null)
			{
				lblTitle.Text = "No report";
				grid.DataSource = null;
			}
			else
			{
				string title = report.ReportName;
				if (report.DataSource == null)
					title += ": no data";
				else
					title += ": " + report.DataSource.Rows.Count + (report.DataSource.Rows.Count == 1 ? " row" : " rows");
				if (report.MissingLayout != null)
					title += " (plain table: layout " + report.MissingLayout + " not found)";
				lblTitle.Text = title;
				if (grid.DataSource != report.DataSource) grid.DataSource = report.DataSource;
			}
			string[] parameters = new string[parameterFieldInfo.Count];
			for (int i = 0; i < parameters.Length; i++) parameters[i] = Convert.ToString(parameterFieldInfo[i]);
			lblParameters.Text = String.Join("    ", parameters);
			lblParameters.Visible = parameters.Length > 0;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// A parameter's values may change after it was added.
			if (Visible) ShowReport();
			base.OnVisibleChanged(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReportDocument report = reportSource as ReportDocument;
				if (report != null) report.DataSourceChanged -= new EventHandler(Report_Changed);
				parameterFieldInfo.Changed -= new EventHandler(Report_Changed);
			}
			base.Dispose(disposing);
		}
	}
}
