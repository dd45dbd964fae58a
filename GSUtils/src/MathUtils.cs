namespace Syvetix.GSUtils
{
	using System;

	/// <summary>
	/// Parsing helpers that use the current culture and leave 0 (or MinValue) on failure
	/// </summary>
	public static class MathUtils
	{
		#region Public Methods
		/// <summary>
		/// Parses a decimal; false (and 0) when the text is not a number
		/// </summary>
		public static bool TryDecimal(string s, out decimal d)
		{
			return decimal.TryParse(s, out d);
		}


		/// <summary>
		/// True when the text is a decimal number
		/// </summary>
		public static bool TryDecimal(string s)
		{
			decimal d;
			return decimal.TryParse(s, out d);
		}


		/// <summary>
		/// Parses an integer; false (and 0) when the text is not one
		/// </summary>
		public static bool TryInt(string s, out int i)
		{
			return int.TryParse(s, out i);
		}


		/// <summary>
		/// Parses a date; false (and DateTime.MinValue) when the text is not one
		/// </summary>
		public static bool TryDate(string s, out DateTime d)
		{
			return DateTime.TryParse(s, out d);
		}
		#endregion
	}
}
