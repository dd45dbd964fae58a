// Crystal Reports stand-in (stubs/CrystalDecisions): the CrystalDecisions.ReportSource types the
// client's Cached* report wrappers implement and read. Not the Crystal Reports library.
namespace CrystalDecisions.ReportSource
{
	using System;
	using CrystalDecisions.Shared;
	using CrystalDecisions.CrystalReports.Engine;

	/// <summary>
	/// A component that hands out new report instances for a report cache.
	/// </summary>
	public interface ICachedReport
	{
		bool IsCacheable { get; set; }
		bool ShareDBLogonInfo { get; set; }
		TimeSpan CacheTimeOut { get; set; }
		ReportDocument CreateReport();
		string GetCustomizedCacheKey(RequestContext request);
	}

	/// <summary>
	/// Defaults for cached reports.
	/// </summary>
	public class CachedReportConstants
	{
		/// <summary>
		/// How long a cached report is kept unless its wrapper says otherwise (this stand-in keeps
		/// no cache; the value is only handed back).
		/// </summary>
		public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromHours(6);
	}
}
