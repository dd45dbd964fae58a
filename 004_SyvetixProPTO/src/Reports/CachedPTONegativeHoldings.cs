/*
 * Supplies PTONegativeHoldings report instances to a Crystal Reports caching host through the
 * ICachedReport members, with fixed caching settings.
 */
namespace Syvetix.ProPTO.Reports
{
	using System;
	using CrystalDecisions.Shared;
	using CrystalDecisions.ReportSource;
	using CrystalDecisions.CrystalReports.Engine;
	
	[global::System.Drawing.ToolboxBitmap(typeof(global::CrystalDecisions.Shared.ExportOptions), "report.bmp")]
	public class CachedPTONegativeHoldings : global::System.ComponentModel.Component, ICachedReport
	{
		public CachedPTONegativeHoldings()
		{
		}
		
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable
		{
			// Always reports the report as cacheable. The setter discards assignments, and the
			// other two property setters do the same.
			get
			{
				return true;
			}
			set
			{
			}
		}
		
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public virtual bool ShareDBLogonInfo
		{
			get
			{
				// Database logon information is never shared.
				return false;
			}
			set
			{
			}
		}
		
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public virtual System.TimeSpan CacheTimeOut
		{
			get
			{
				// The timeout comes from the shared CachedReportConstants value rather than a
				// per-report setting.
				return CachedReportConstants.DEFAULT_TIMEOUT;
			}
			set
			{
			}
		}
		
		public virtual ReportDocument CreateReport()
		{
			// Each call builds a new report and gives it this component's Site.
			PTONegativeHoldings rpt = new PTONegativeHoldings();
			rpt.Site = this.Site;
			return rpt;
		}
		
		public virtual string GetCustomizedCacheKey(RequestContext request)
		{
			// Returns null for every request, so no customised cache key is produced.
			string key = null;
			return key;
		}
	}
}
