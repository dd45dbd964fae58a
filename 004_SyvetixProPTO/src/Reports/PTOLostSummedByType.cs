/*
 * Binds the embedded report PTOLostSummedByType.rpt to a typed class that returns five sections
 * and two parameters by position. A companion component creates new instances for a report cache.
 * The properties have empty setters, so the resource names and flags are fixed.
 */
namespace Syvetix.ProPTO.Reports
{
	public class PTOLostSummedByType : CrystalDecisions.CrystalReports.Engine.ReportClass
	{
		#region CrystalDecisions.CrystalReports.Engine.ReportClass Members

		/// <summary>
		/// Unqualified file name of the layout. The setter drops its value.
		/// </summary>
		public override string ResourceName
		{
			get { return "PTOLostSummedByType.rpt"; }
			set { ; }
		}
		public override bool NewGenerator
		{
			get { return true; }
			set { ; }
		}
		/// <summary>
		/// Namespace-qualified embedded resource name. Renaming the namespace or the file means
		/// changing this string too.
		/// </summary>
		public override string FullResourceName
		{
			get { return "Syvetix.ProPTO.Reports.PTOLostSummedByType.rpt"; }
			set { ; }
		}

		#endregion

		public PTOLostSummedByType()
		{
		}

		#region Report Sections
		/// <summary>
		/// Section1 to Section5 read indices 0 to 4 of the definition. Fewer sections in the layout
		/// make the later properties throw.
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
		
		#region Exposed Report Parameters
		/// <summary>
		/// Positional lookup: EndDate is parameter 0 and Inactive is parameter 1. If the layout
		/// lists them in another order, each property returns the other field.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public CrystalDecisions.Shared.IParameterField Parameter_EndDate
		{
			get
			{
				return base.DataDefinition.ParameterFields[0];
			}
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public CrystalDecisions.Shared.IParameterField Parameter_Inactive
		{
			get
			{
				return base.DataDefinition.ParameterFields[1];
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Factory used by a report cache to produce PTOLostSummedByType reports. Its cache settings
	/// come from fixed getters.
	/// </summary>
	[System.Drawing.ToolboxBitmapAttribute(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
	public class CachedPTOLostSummedByType : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport
	{
		public CachedPTOLostSummedByType()
		{
		}

		#region ICachedReport Members
		
		/// <summary>
		/// Always true, marking the report as cacheable.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public virtual bool IsCacheable
		{
			get { return true; }
			set { ;}
        }

		/// <summary>
		/// False, so this report keeps its own database logon.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public virtual bool ShareDBLogonInfo
		{
			get { return false; }
			set { ;}
        }

		/// <summary>
		/// Returns the library default. Any assigned timeout is ignored.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public virtual System.TimeSpan CacheTimeOut
		{
			get { return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT; }
			set { ;}
		}

		/// <summary>
		/// Returns a new report each time, carrying over this component's Site.
		/// </summary>
		public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport()
		{
			PTOLostSummedByType rpt = new PTOLostSummedByType();
			rpt.Site = this.Site;
			return rpt;
		}

		/// <summary>
		/// Null for every request, so nothing request-specific goes into the cache key.
		/// </summary>
		public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request)
		{
			string key = null;
			return key;
		}

		#endregion
	}
}
