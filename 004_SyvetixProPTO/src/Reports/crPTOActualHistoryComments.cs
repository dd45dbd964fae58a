/*
 * Wraps an embedded Crystal Reports layout as a typed report class and pairs it with a component
 * that hands out new instances of it for report caching. PTOEmpHistoryComments2 fixes the resource
 * names the ReportClass base uses to find its layout, and exposes the layout's sections and
 * parameter fields by position. CachedPTOEmpHistoryComments2 implements ICachedReport with fixed
 * settings and builds a fresh PTOEmpHistoryComments2 on every CreateReport call. Every property
 * here either returns a constant or reads from the loaded definition, so parameter values are set
 * through the returned fields, not through these properties.
 */
namespace Syvetix.ProPTO.Reports {
    using CrystalDecisions.CrystalReports.Engine;
    using System;
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// Typed handle over the embedded layout; the base class locates the layout by the names below,
    /// and each accessor indexes into its loaded definition.
    /// </summary>
    public class PTOEmpHistoryComments2 : ReportClass {
        public PTOEmpHistoryComments2() {
        }
        
        /// <summary>
        /// Short name of the embedded layout file; if the .rpt is renamed, this and
        /// FullResourceName must change together or the layout will not be found.
        /// </summary>
        public override string ResourceName {
            get {
                return "PTOEmpHistoryComments2.rpt";
            }
            set {
                // A new value cannot be assigned to a strongly typed resource reader.
            }
        }
        
        public override bool NewGenerator {
            get {
                return true;
            }
            set {
                // A new value cannot be assigned to a strongly typed resource reader.
            }
        }
        
        /// <summary>
        /// Namespace-qualified manifest name of the same embedded file, so it also depends on the
        /// assembly's namespace and folder path for the resource.
        /// </summary>
        public override string FullResourceName {
            get {
                return "Syvetix.ProPTO.Reports.PTOEmpHistoryComments2.rpt";
            }
            set {
                // A new value cannot be assigned to a strongly typed resource reader.
            }
        }
        
        /// <summary>
        /// Sections are fetched by position on every read, so these accessors follow the section
        /// order in the layout; DetailSection1 is the fourth entry (index 3), between Section3 and
        /// Section4, and reordering sections in the designer changes what each property returns.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                return ((ReportDocument)(this)).ReportDefinition.Sections[0];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section2 {
            get {
                return ((ReportDocument)(this)).ReportDefinition.Sections[1];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section3 {
            get {
                return ((ReportDocument)(this)).ReportDefinition.Sections[2];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section DetailSection1 {
            get {
                return ((ReportDocument)(this)).ReportDefinition.Sections[3];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section4 {
            get {
                return ((ReportDocument)(this)).ReportDefinition.Sections[4];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section Section5 {
            get {
                return ((ReportDocument)(this)).ReportDefinition.Sections[5];
            }
        }
        
        /// <summary>
        /// Parameter fields are also looked up by position, and the six accessors include names
        /// that differ only in case yet point to different entries: empid is index 0 and EmpId
        /// index 4, begdate 1 and BegDate 5, enddate 2 and EndDate 3, so a caller must fill
        /// whichever entries the layout actually uses.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_empid {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[0];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_begdate {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[1];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_enddate {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[2];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_EndDate {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[3];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_EmpId {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[4];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_BegDate {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[5];
            }
        }
    }

    /// <summary>
    /// Holds no state of its own: each property returns a fixed value and each setter discards what
    /// it is given.
    /// </summary>
    [ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedPTOEmpHistoryComments2 : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedPTOEmpHistoryComments2() {
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                return true;
            }
            set {
            }
        }
        
        /// <summary>
        /// Returns false, so database logon details are not marked for sharing across instances
        /// created by CreateReport.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                return false;
            }
            set {
            }
        }
        
        /// <summary>
        /// Uses the library's default cache timeout; assigning another TimeSpan has no effect
        /// because the setter is empty.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.TimeSpan CacheTimeOut {
            get {
                return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
            }
        }
        
        /// <summary>Mehtod to create the instance of the report which will generate the data</summary>
        public virtual CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // A new report object is built on each call rather than reused, and this component's
            // Site is passed on so the report sits in the same container context.
            PTOEmpHistoryComments2 rpt;
            rpt = new PTOEmpHistoryComments2();
            rpt.Site = this.Site;
            return rpt;
        }
        
        /// <summary>Returns cache key set by the user</summary> 
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            // Always returns null, so no customized cache key is supplied for any request.
            string key = null;
            
            return key;
        }
    }
}
