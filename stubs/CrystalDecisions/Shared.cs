// Crystal Reports stand-in (stubs/CrystalDecisions): the CrystalDecisions.Shared types the client
// calls. Written from the client's call sites; not the Crystal Reports library.
namespace CrystalDecisions.Shared
{
	using System;
	using System.Collections.ObjectModel;

	/// <summary>
	/// Export settings. The client names this type only in its ToolboxBitmap attributes; nothing
	/// exports through it.
	/// </summary>
	public class ExportOptions
	{
	}

	/// <summary>
	/// The request a cached report is asked for; only a parameter type in the client.
	/// </summary>
	public class RequestContext
	{
	}

	/// <summary>
	/// A parameter of a report, as the typed report accessors return it.
	/// </summary>
	public interface IParameterField
	{
	}

	/// <summary>
	/// A single value given to a report parameter.
	/// </summary>
	public class ParameterDiscreteValue
	{
		private object val;

		public ParameterDiscreteValue()
		{
		}

		/// <summary>
		/// The value handed to the report.
		/// </summary>
		public object Value
		{
			get { return val; }
			set { val = value; }
		}
	}

	/// <summary>
	/// The values given to one parameter.
	/// </summary>
	public class ParameterValues : Collection<ParameterDiscreteValue>
	{
	}

	/// <summary>
	/// A named report parameter with its current values.
	/// </summary>
	public class ParameterField : IParameterField
	{
		private string name;
		private ParameterValues currentValues = new ParameterValues();

		public ParameterField()
		{
		}

		/// <summary>
		/// The parameter's name in the report.
		/// </summary>
		public string ParameterFieldName
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// The values the report is run with.
		/// </summary>
		public ParameterValues CurrentValues
		{
			get { return currentValues; }
		}

		/// <summary>
		/// "Name: value, value", dates without a midnight time.
		/// </summary>
		public override string ToString()
		{
			string[] texts = new string[currentValues.Count];
			for (int i = 0; i < texts.Length; i++)
			{
				object v = currentValues[i] == null ? null : currentValues[i].Value;
				if (v is DateTime && ((DateTime)v).TimeOfDay == TimeSpan.Zero)
					texts[i] = ((DateTime)v).ToShortDateString();
				else
					texts[i] = Convert.ToString(v);
			}
			return name + ": " + String.Join(", ", texts);
		}
	}

	/// <summary>
	/// The parameters of a report or of a viewer. Tells its owner when it changes, so a shown viewer
	/// lists parameters added after it opened.
	/// </summary>
	public class ParameterFields : Collection<ParameterField>
	{
		internal event EventHandler Changed;

		protected override void InsertItem(int index, ParameterField item)
		{
			base.InsertItem(index, item);
			OnChanged();
		}

		protected override void SetItem(int index, ParameterField item)
		{
			base.SetItem(index, item);
			OnChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			OnChanged();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			OnChanged();
		}

		private void OnChanged()
		{
			if (Changed != null) Changed(this, EventArgs.Empty);
		}
	}
}
