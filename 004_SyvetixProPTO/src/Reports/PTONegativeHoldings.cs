namespace Syvetix.ProPTO.Reports
{
	/// <summary>
	/// Typed wrapper for the embedded PTONegativeHoldings.rpt report: negative PTO holdings
	/// (created by CachedPTONegativeHoldings).
	/// </summary>
	public class PTONegativeHoldings : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		#region CrystalDecisions.CrystalReports.Engine.ReportClass Members

		public override string ResourceName
		{
			get { return "PTONegativeHoldings.rpt"; }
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
			get { return "Syvetix.ProPTO.Reports.PTONegativeHoldings.rpt"; }
			set { ; }
		}

		#endregion

		public PTONegativeHoldings()
		{
		}
	}
}
