namespace Syvetix.ProPTO.Reports
{
	/// <summary>
	/// Typed wrapper for the embedded PTOReportAvailableByType.rpt report: PTO available by type
	/// (ReportPicker, rows of ptoreportavailablebytypeo).
	/// </summary>
	public class PTOReportAvailableByType : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		#region CrystalDecisions.CrystalReports.Engine.ReportClass Members

		public override string ResourceName
		{
			get { return "PTOReportAvailableByType.rpt"; }
			set { ; }
		}
		public override bool NewGenerator
		{
			get { return true; }
			set { ; }
		}
		/// <summary>
		/// Must equal the default namespace plus the .rpt file name, or the embedded report cannot
		/// be loaded.
		/// </summary>
		public override string FullResourceName
		{
			get { return "Syvetix.ProPTO.Reports.PTOReportAvailableByType.rpt"; }
			set { ; }
		}

		#endregion

		public PTOReportAvailableByType()
		{
		}
	}
}
