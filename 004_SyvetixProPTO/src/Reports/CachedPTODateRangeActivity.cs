/*
 * Component that lets the report engine cache the PTODateRangeActivity report. Its properties
 * return fixed values and ignore assignments: it is cacheable, does not share database logon, and
 * uses the shared default timeout.
 */
namespace Syvetix.ProPTO.Reports {
using System;
using System.Resources;
using System.ComponentModel;
using System.Drawing;
using CrystalDecisions.Shared;
using CrystalDecisions.ReportSource;
using CrystalDecisions.CrystalReports.Engine;

	[ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
	public class CachedPTODateRangeActivity : Component, ICachedReport {
		public CachedPTODateRangeActivity() : base() {
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable {
			get { return true; }
			set { }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool ShareDBLogonInfo {
			get { return false; }
			set { }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual TimeSpan CacheTimeOut {
			get { return CachedReportConstants.DEFAULT_TIMEOUT; }
			set { }
		}

		public virtual ReportDocument CreateReport() {
			PTODateRangeActivity rpt = new PTODateRangeActivity();
			// Passes this component's Site on to each newly created report.
			rpt.Site = Site;
			return rpt;
		}

		public virtual string GetCustomizedCacheKey(RequestContext request) {
			string key = null;
			// Returns null whatever the request holds.
			return key;
		}
	}

}
