namespace Syvetix.ProPTO.Reports
{
	/// <summary>
	/// Typed wrapper for the embedded PTODateRangeActivity.rpt report: the PTO Activity Summary
	/// (Reports1's ptoreportdaterangeactivity; its BegDate, EndDate and Inactive parameters come
	/// through the viewer).
	/// </summary>
	public class PTODateRangeActivity : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		#region CrystalDecisions.CrystalReports.Engine.ReportClass Members

		public override string ResourceName
		{
			get { return "PTODateRangeActivity.rpt"; }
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
			get { return "Syvetix.ProPTO.Reports.PTODateRangeActivity.rpt"; }
			set { ; }
		}

		#endregion

		public PTODateRangeActivity()
		{
		}
	}
}
