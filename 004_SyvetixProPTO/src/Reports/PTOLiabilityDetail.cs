/*
 * Binds the embedded report PTOLiabilityDetail.rpt to a typed class exposing five sections by
 * position. This report exposes no parameter properties. The cached companion creates new
 * instances for a report cache. Every setter here is empty, so names and flags cannot be changed
 * at run time.
 */
namespace Syvetix.ProPTO.Reports
{
	public class PTOLiabilityDetail : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		#region CrystalDecisions.CrystalReports.Engine.ReportClass Members

		/// <summary>
		/// File name of the report layout. Assignments are ignored.
		/// </summary>
		public override string ResourceName
		{
			get { return "PTOLiabilityDetail.rpt"; }
			set { ; }
		}
		public override bool NewGenerator
		{
			get { return true; }
			set { ; }
		}
		/// <summary>
		/// Fully qualified embedded resource name, which must track the namespace and file name of
		/// the layout.
		/// </summary>
		public override string FullResourceName
		{
			get { return "Syvetix.ProPTO.Reports.PTOLiabilityDetail.rpt"; }
			set { ; }
		}

		#endregion

		public PTOLiabilityDetail()
		{
		}
		#region Report Sections
		/// <summary>
		/// Sections are read by index, with Section1 at 0 and Section5 at 4. A missing section
		/// throws when its property is read.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public CrystalDecisions.CrystalReports.Engine.Section Section1
		{
			get
			{
				return this.ReportDefinition.Sections[0];
			}
		}
		
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public CrystalDecisions.CrystalReports.Engine.Section Section2
		{
			get
			{
				return this.ReportDefinition.Sections[1];
			}
		}
		
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public CrystalDecisions.CrystalReports.Engine.Section Section3
		{
			get
			{
				return this.ReportDefinition.Sections[2];
			}
		}
		
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public CrystalDecisions.CrystalReports.Engine.Section Section4
		{
			get
			{
				return this.ReportDefinition.Sections[3];
			}
		}
		
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public CrystalDecisions.CrystalReports.Engine.Section Section5
		{
			get
			{
				return this.ReportDefinition.Sections[4];
			}
		}
		#endregion
		
	}
	
	/// <summary>
	/// Lets a report cache obtain PTOLiabilityDetail instances, with cache settings fixed by
	/// getters that ignore their setters.
	/// </summary>
	[System.Drawing.ToolboxBitmapAttribute(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
	public class CachedPTOLiabilityDetail : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport
	{
		public CachedPTOLiabilityDetail()
		{
		}

		#region ICachedReport Members
		
		/// <summary>
		/// Cacheable in every case.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public virtual bool IsCacheable
		{
			get { return true; }
			set { ;}
        }

		/// <summary>
		/// Returns false, so no logon information is shared with other reports.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public virtual bool ShareDBLogonInfo
		{
			get { return false; }
			set { ;}
        }

		/// <summary>
		/// The library's default timeout. A set has no effect.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public virtual System.TimeSpan CacheTimeOut
		{
			get { return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT; }
			set { ;}
		}

		/// <summary>
		/// Builds a fresh report on each call and copies this component's Site onto it.
		/// </summary>
		public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport()
		{
			PTOLiabilityDetail rpt = new PTOLiabilityDetail();
			rpt.Site = this.Site;
			return rpt;
		}

		/// <summary>
		/// Always null, so the cache key does not depend on the request.
		/// </summary>
		public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request)
		{
			string key = null;
			return key;
		}

		#endregion
	}
}
