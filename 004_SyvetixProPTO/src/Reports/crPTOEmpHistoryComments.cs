/*
 * Wraps another embedded Crystal Reports layout as a typed report class plus a component that
 * creates instances of it for report caching. PTOEmpHistoryComments names its embedded resource
 * for the ReportClass base and exposes six sections and three parameter fields by position in the
 * loaded definition. CachedPTOEmpHistoryComments implements ICachedReport with constant settings
 * and returns a new PTOEmpHistoryComments from each CreateReport call. It has the same structure
 * as PTOEmpHistoryComments2, but its layout is reached through three parameter accessors instead
 * of six.
 */
namespace Syvetix.ProPTO.Reports {
    using CrystalDecisions.CrystalReports.Engine;
    using System;
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// Typed handle over PTOEmpHistoryComments.rpt; nothing is loaded in the constructor, and the
    /// accessors below read the definition the base class loads.
    /// </summary>
    public class PTOEmpHistoryComments : ReportClass {
        public PTOEmpHistoryComments() {
        }
        
        /// <summary>
        /// Must match the embedded file's name; changing it without FullResourceName leaves the two
        /// pointing at different resources.
        /// </summary>
        public override string ResourceName {
            get {
                return "PTOEmpHistoryComments.rpt";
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
        /// Manifest name of the embedded layout, built from the namespace path plus the file name.
        /// </summary>
        public override string FullResourceName {
            get {
                return "Syvetix.ProPTO.Reports.PTOEmpHistoryComments.rpt";
            }
            set {
                // A new value cannot be assigned to a strongly typed resource reader.
            }
        }
        
        /// <summary>
        /// Each section accessor indexes the layout's section list on every read, so the names
        /// follow position, not content: DetailSection1 is index 3, and Section4 and Section5 come
        /// after it.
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
        /// The parameter order is EndDate at 0, EmpId at 1 and BegDate at 2; code that walks
        /// ParameterFields by index must follow this order, not the begin-then-end order the names
        /// suggest.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_EndDate {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[0];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_EmpId {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[1];
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.Shared.IParameterField Parameter_BegDate {
            get {
                return ((ReportDocument)(this)).DataDefinition.ParameterFields[2];
            }
        }
    }
    
    /// <summary>
    /// Stateless wrapper: every property returns a constant and every setter ignores its value.
    /// </summary>
    [ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedPTOEmpHistoryComments : System.ComponentModel.Component, CrystalDecisions.ReportSource.ICachedReport {
        public CachedPTOEmpHistoryComments() {
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                return true;
            }
            set {
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                return false;
            }
            set {
            }
        }
        
        /// <summary>
        /// Uses the library default timeout; the empty setter means it cannot be tuned per
        /// instance.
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
            // Creates a separate report on each call and copies this component's Site onto it, so
            // callers never share one report object through this method.
            PTOEmpHistoryComments rpt;
            rpt = new PTOEmpHistoryComments();
            rpt.Site = this.Site;
            return rpt;
        }
        
        /// <summary>Returns cache key set by the user</summary> 
        public virtual string GetCustomizedCacheKey(CrystalDecisions.Shared.RequestContext request) {
            // Returns null for every request, so no custom cache key is offered.
            string key = null;
            
            return key;
        }
    }
}
