// Crystal Reports stand-in (stubs/CrystalDecisions): the CrystalDecisions.CrystalReports.Engine types
// the client calls. A report keeps the table it is given and its viewer shows that table's rows; the
// .rpt layouts are lost, so sections and report objects exist as the code names them.
// Not the Crystal Reports library.
namespace CrystalDecisions.CrystalReports.Engine
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using CrystalDecisions.Shared;

	/// <summary>
	/// A report: its definition, its parameters and the rows it shows.
	/// </summary>
	public class ReportDocument : Component
	{
		private ReportDefinition reportDefinition = new ReportDefinition();
		private DataDefinition dataDefinition = new DataDefinition();
		private DataTable dataSource;

		/// <summary>
		/// Raised when the report gets new rows, so a viewer showing it can refresh.
		/// </summary>
		internal event EventHandler DataSourceChanged;

		public ReportDocument()
		{
		}

		/// <summary>
		/// The report's sections and the objects in them.
		/// </summary>
		public ReportDefinition ReportDefinition
		{
			get { return reportDefinition; }
		}

		/// <summary>
		/// The report's parameter definitions.
		/// </summary>
		public DataDefinition DataDefinition
		{
			get { return dataDefinition; }
		}

		/// <summary>
		/// Gives the report the rows it shows.
		/// </summary>
		public void SetDataSource(DataTable dataTable)
		{
			dataSource = dataTable;
			if (DataSourceChanged != null) DataSourceChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The rows last given by SetDataSource, or null.
		/// </summary>
		internal DataTable DataSource
		{
			get { return dataSource; }
		}

		/// <summary>
		/// The name the viewer shows for the report.
		/// </summary>
		internal virtual string ReportName
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// The layout file that could not be found, or null when there is none to miss.
		/// </summary>
		internal virtual string MissingLayout
		{
			get { return null; }
		}
	}

	/// <summary>
	/// Base of the generated report classes, which name their embedded .rpt layout.
	/// </summary>
	public class ReportClass : ReportDocument
	{
		private string resourceName;
		private bool newGenerator;
		private string fullResourceName;

		public ReportClass()
		{
		}

		/// <summary>
		/// The .rpt file name.
		/// </summary>
		public virtual string ResourceName
		{
			get { return resourceName; }
			set { resourceName = value; }
		}

		public virtual bool NewGenerator
		{
			get { return newGenerator; }
			set { newGenerator = value; }
		}

		/// <summary>
		/// The manifest name of the embedded .rpt layout in the report class's assembly.
		/// </summary>
		public virtual string FullResourceName
		{
			get { return fullResourceName; }
			set { fullResourceName = value; }
		}

		internal override string ReportName
		{
			get
			{
				string name = ResourceName;
				if (String.IsNullOrEmpty(name)) return base.ReportName;
				return name.EndsWith(".rpt", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
			}
		}

		/// <summary>
		/// The .rpt named by FullResourceName when the report's assembly does not embed it. A found
		/// layout is not rendered either: this stand-in shows rows only.
		/// </summary>
		internal override string MissingLayout
		{
			get
			{
				string name = FullResourceName;
				if (String.IsNullOrEmpty(name)) return null;
				try
				{
					if (GetType().Assembly.GetManifestResourceInfo(name) != null) return null;
				}
				catch (Exception)
				{
				}
				return String.IsNullOrEmpty(ResourceName) ? name : ResourceName;
			}
		}
	}

	/// <summary>
	/// The layout side of a report: its sections.
	/// </summary>
	public class ReportDefinition
	{
		private Sections sections = new Sections();

		public Sections Sections
		{
			get { return sections; }
		}
	}

	/// <summary>
	/// A report's sections, by position or by name. With the layout lost, a section is made when it
	/// is first named and then keeps its settings; position i is the section named "Section{i+1}",
	/// as the generated accessors count them.
	/// </summary>
	public class Sections
	{
		private Dictionary<string, Section> byName = new Dictionary<string, Section>(StringComparer.OrdinalIgnoreCase);

		public Section this[int index]
		{
			get
			{
				if (index < 0) throw new ArgumentOutOfRangeException("index");
				return this["Section" + (index + 1)];
			}
		}

		public Section this[string name]
		{
			get
			{
				Section section;
				if (!byName.TryGetValue(name, out section))
				{
					section = new Section();
					byName.Add(name, section);
				}
				return section;
			}
		}
	}

	/// <summary>
	/// A report section and the objects in it.
	/// </summary>
	public class Section
	{
		private ReportObjects reportObjects = new ReportObjects();

		internal Section()
		{
		}

		public ReportObjects ReportObjects
		{
			get { return reportObjects; }
		}
	}

	/// <summary>
	/// The objects of a section by name, made when first named.
	/// </summary>
	public class ReportObjects
	{
		private Dictionary<string, ReportObject> byName = new Dictionary<string, ReportObject>(StringComparer.OrdinalIgnoreCase);

		public ReportObject this[string name]
		{
			get
			{
				ReportObject obj;
				if (!byName.TryGetValue(name, out obj))
				{
					obj = new ReportObject();
					byName.Add(name, obj);
				}
				return obj;
			}
		}
	}

	/// <summary>
	/// A text, line or field object of a report.
	/// </summary>
	public class ReportObject
	{
		private ObjectFormat objectFormat = new ObjectFormat();

		internal ReportObject()
		{
		}

		public ObjectFormat ObjectFormat
		{
			get { return objectFormat; }
		}
	}

	/// <summary>
	/// How a report object is shown.
	/// </summary>
	public class ObjectFormat
	{
		private bool enableSuppress;

		/// <summary>
		/// True hides the object.
		/// </summary>
		public bool EnableSuppress
		{
			get { return enableSuppress; }
			set { enableSuppress = value; }
		}
	}

	/// <summary>
	/// The data side of a report: its parameter fields.
	/// </summary>
	public class DataDefinition
	{
		private ParameterFields parameterFields = new ParameterFields();

		public ParameterFields ParameterFields
		{
			get { return parameterFields; }
		}
	}
}
