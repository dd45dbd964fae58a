namespace Syvetix
{
	using System;
	using System.Data.SqlClient;

	/// <summary>
	/// A SqlDataReader whose getters take a column's number or name, convert whatever type
	/// the column has, and are tolerant of NULL
	/// </summary>
	public sealed class GSSqlDataReader : IDisposable
	{
		private SqlDataReader reader;


		#region Constructor
		/// <summary>
		/// Wraps the reader; it is closed with this object
		/// </summary>
		public GSSqlDataReader(SqlDataReader reader)
		{
			this.reader = reader;
		}


		/// <summary>
		/// Lets callers write (GSSqlDataReader)cmd.ExecuteReader()
		/// </summary>
		public static explicit operator GSSqlDataReader(SqlDataReader reader)
		{
			return new GSSqlDataReader(reader);
		}
		#endregion


		#region Public Properties
		/// <summary>
		/// The number of columns of the current result
		/// </summary>
		public int FieldCount
		{
			get
			{
				return this.reader.FieldCount;
			}
		}


		/// <summary>
		/// The raw value of a column of the current row
		/// </summary>
		public object this[int i]
		{
			get
			{
				return this.reader[i];
			}
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Moves to the next row; false when there is none
		/// </summary>
		public bool Read()
		{
			return this.reader.Read();
		}


		/// <summary>
		/// The name of a column
		/// </summary>
		public string GetName(int i)
		{
			return this.reader.GetName(i);
		}


		/// <summary>
		/// Any column as text; null for NULL
		/// </summary>
		public string GetString(int i)
		{
			object o = this.reader.GetValue(i);
			return o == DBNull.Value ? null : o.ToString();
		}


		/// <summary>
		/// Any column as text, by name; null for NULL
		/// </summary>
		public string GetString(string column)
		{
			return this.GetString(this.reader.GetOrdinal(column));
		}


		/// <summary>
		/// A numeric (or numeric text) column as a decimal; 0 for NULL
		/// </summary>
		public decimal GetDecimal(int i)
		{
			object o = this.reader.GetValue(i);
			return o == DBNull.Value ? 0m : Convert.ToDecimal(o);
		}


		/// <summary>
		/// A numeric (or numeric text) column as a decimal, by name; 0 for NULL
		/// </summary>
		public decimal GetDecimal(string column)
		{
			return this.GetDecimal(this.reader.GetOrdinal(column));
		}


		/// <summary>
		/// A date (or date text) column; DateTime.MinValue for NULL
		/// </summary>
		public DateTime GetDate(int i)
		{
			object o = this.reader.GetValue(i);
			return o == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(o);
		}


		/// <summary>
		/// A date (or date text) column, by name; DateTime.MinValue for NULL
		/// </summary>
		public DateTime GetDate(string column)
		{
			return this.GetDate(this.reader.GetOrdinal(column));
		}


		/// <summary>
		/// A datetime column as the reader gives it
		/// </summary>
		public DateTime GetDateTime(int i)
		{
			return this.reader.GetDateTime(i);
		}


		/// <summary>
		/// A numeric column as an int, by name; 0 for NULL
		/// </summary>
		public int GetInt(string column)
		{
			object o = this.reader.GetValue(this.reader.GetOrdinal(column));
			return o == DBNull.Value ? 0 : Convert.ToInt32(o);
		}


		/// <summary>
		/// A bit (or numeric or "True"/"False") column as a bool, by name; false for NULL
		/// </summary>
		public bool GetBool(string column)
		{
			object o = this.reader.GetValue(this.reader.GetOrdinal(column));
			return o != DBNull.Value && Convert.ToBoolean(o);
		}


		/// <summary>
		/// Closes the reader
		/// </summary>
		public void Dispose()
		{
			this.reader.Dispose();
		}
		#endregion
	}
}
