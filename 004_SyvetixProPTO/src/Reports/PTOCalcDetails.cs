namespace Syvetix.ProPTO.Reports
{
	/// <summary>
	/// Typed wrapper for the embedded PTOCalcDetails.rpt report: the calculation details
	/// (PTODetails' Crystal menu, rows of ptoviewcalcdetails).
	/// </summary>
	public class PTOCalcDetails : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		#region CrystalDecisions.CrystalReports.Engine.ReportClass Members

		public override string ResourceName
		{
			get { return "PTOCalcDetails.rpt"; }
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
			get { return "Syvetix.ProPTO.Reports.PTOCalcDetails.rpt"; }
			set { ; }
		}

		#endregion

		public PTOCalcDetails()
		{
		}
	}
}
