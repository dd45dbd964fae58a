namespace Syvetix
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.SqlClient;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using Syvetix.GSUtils;

	/// <summary>
	/// Shortcuts for running SQL on an open connection, and for writing results to text or
	/// to a spreadsheet
	/// </summary>
	public static class SqlUtils
	{
		/// <summary>
		/// The earliest date SQL Server's smalldatetime holds, which Great Plains stores for
		/// "no date"; dates on or before it count as unset
		/// </summary>
		public static readonly DateTime DateMinValue = new DateTime(1900, 1, 1);


		#region Executing
		/// <summary>
		/// Runs the SQL (one batch, any number of statements) and returns the rows affected
		/// </summary>
		public static int ExecuteNonQuery(string sql, SqlConnection conn)
		{
			using (SqlCommand cmd = new SqlCommand(sql, conn))
			{
				return cmd.ExecuteNonQuery();
			}
		}


		/// <summary>
		/// The first column of the first row as returned: null when there is no row, DBNull.Value for NULL
		/// </summary>
		public static object ExecuteScalar(string sql, SqlConnection conn)
		{
			using (SqlCommand cmd = new SqlCommand(sql, conn))
			{
				return cmd.ExecuteScalar();
			}
		}


		/// <summary>
		/// The first column of the first row as text; null when there is no row or it is NULL
		/// </summary>
		public static string ExecuteAndGetString(string sql, SqlConnection conn)
		{
			using (SqlCommand cmd = new SqlCommand(sql, conn))
			{
				return ExecuteScalarString(cmd);
			}
		}


		/// <summary>
		/// As ExecuteAndGetString, with a command timeout in seconds (0: no limit)
		/// </summary>
		public static string ExecuteAndGetString(string sql, int timeout, SqlConnection conn)
		{
			using (SqlCommand cmd = new SqlCommand(sql, conn))
			{
				cmd.CommandTimeout = timeout;
				return ExecuteScalarString(cmd);
			}
		}


		/// <summary>
		/// Runs the command; its first value as text, null when there is none or it is NULL
		/// </summary>
		public static string ExecuteScalarString(SqlCommand cmd)
		{
			object o = cmd.ExecuteScalar();
			return (o == null || o == DBNull.Value) ? null : o.ToString();
		}


		/// <summary>
		/// Runs the command; its first value as a date (throws when there is none)
		/// </summary>
		public static DateTime ExecuteScalarDateTime(SqlCommand cmd)
		{
			object o = cmd.ExecuteScalar();
			if (o == null || o == DBNull.Value)
			{
				throw new InvalidCastException("The query returned no date.");
			}

			return Convert.ToDateTime(o);
		}


		/// <summary>
		/// Runs the SQL and returns all rows of its first result in a DataTable
		/// </summary>
		public static DataTable ExecuteReader(string sql, SqlConnection conn)
		{
			DataTable dt = new DataTable();
			using (SqlCommand cmd = new SqlCommand(sql, conn))
			using (SqlDataAdapter da = new SqlDataAdapter(cmd))
			{
				da.Fill(dt);
			}

			return dt;
		}


		/// <summary>
		/// Runs the SQL and returns a reader over its result; the caller disposes it
		/// </summary>
		public static GSSqlDataReader GetReader(string sql, SqlConnection conn)
		{
			SqlCommand cmd = new SqlCommand(sql, conn);
			return (GSSqlDataReader)cmd.ExecuteReader();
		}


		/// <summary>
		/// Runs a script file: the batches between lines that say GO, one after another
		/// </summary>
		public static void ExecuteSqlFile(string path, SqlConnection conn)
		{
			string script = File.ReadAllText(path);
			foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
			{
				if (batch.Trim().Length > 0)
				{
					ExecuteNonQuery(batch, conn);
				}
			}
		}


		/// <summary>
		/// True when the database has a table or other object of that name
		/// </summary>
		public static bool TableExists(string tableName, SqlConnection conn)
		{
			using (SqlCommand cmd = new SqlCommand("select count(*) from sysobjects where name = @name", conn))
			{
				cmd.Parameters.AddWithValue("@name", tableName);
				return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
			}
		}
		#endregion


		#region Values
		/// <summary>
		/// The text as a quoted SQL literal ('O''Brien'); null gives NULL
		/// </summary>
		public static string SqlPrep(string s)
		{
			return s == null ? "NULL" : "'" + s.Replace("'", "''") + "'";
		}


		/// <summary>
		/// A value for a SqlParameter: null becomes DBNull.Value
		/// </summary>
		public static object PrepVarForSqlParameter(object value)
		{
			return value ?? DBNull.Value;
		}
		#endregion


		#region Connections
		/// <summary>
		/// Opens a new connection with SQL Server login; throws when the server refuses it
		/// </summary>
		public static SqlConnection GetNewConnection(string server, string database, string user, string password)
		{
			SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
			csb.DataSource = server;
			csb.InitialCatalog = database;
			csb.UserID = user;
			csb.Password = password;
			SqlConnection conn = new SqlConnection(csb.ConnectionString);
			conn.Open();
			return conn;
		}


		/// <summary>
		/// The User ID of a connection string
		/// </summary>
		public static string GetUserID(string connectionString)
		{
			return new SqlConnectionStringBuilder(connectionString).UserID;
		}
		#endregion


		#region Output
		/// <summary>
		/// Adds the first column of each row to the combo box
		/// </summary>
		public static void FillCombo(string sql, SqlConnection conn, ComboBox cb)
		{
			FillCombo(sql, conn, cb, null);
		}


		/// <summary>
		/// Adds the placeholder (when not empty, selected) and then the first column of each row
		/// </summary>
		public static void FillCombo(string sql, SqlConnection conn, ComboBox cb, string placeholder)
		{
			if (placeholder != null && placeholder.Length > 0)
			{
				cb.Items.Add(placeholder);
				cb.SelectedIndex = 0;
			}

			using (SqlCommand cmd = new SqlCommand(sql, conn))
			using (SqlDataReader reader = cmd.ExecuteReader())
			{
				while (reader.Read())
				{
					cb.Items.Add(reader.IsDBNull(0) ? string.Empty : reader.GetValue(0).ToString());
				}
			}
		}


		/// <summary>
		/// Writes the result as tab-delimited text, one line per row, after a line of column
		/// names when includeHeader is set
		/// </summary>
		public static void ExecuteToText(string sql, SqlConnection conn, TextWriter writer, bool includeHeader)
		{
			ExecuteToText(sql, conn, writer, includeHeader, 30);
		}


		/// <summary>
		/// As ExecuteToText, with a command timeout in seconds (0: no limit)
		/// </summary>
		public static void ExecuteToText(string sql, SqlConnection conn, TextWriter writer, bool includeHeader, int timeout)
		{
			using (SqlCommand cmd = new SqlCommand(sql, conn))
			{
				cmd.CommandTimeout = timeout;
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					if (reader.FieldCount == 0)
					{
						return;
					}

					string[] cells = new string[reader.FieldCount];
					if (includeHeader)
					{
						for (int i = 0; i < cells.Length; i++)
						{
							cells[i] = reader.GetName(i);
						}

						writer.WriteLine(string.Join("\t", cells));
					}

					while (reader.Read())
					{
						for (int i = 0; i < cells.Length; i++)
						{
							cells[i] = Cell(reader.GetValue(i));
						}

						writer.WriteLine(string.Join("\t", cells));
					}
				}
			}
		}


		/// <summary>
		/// Runs the command and writes its first result to a spreadsheet (see WriteTableToExcel)
		/// </summary>
		public static void ExecuteToExcel(SqlCommand cmd, string fileName, string title, string subtitle)
		{
			ExecuteToExcel(cmd, fileName, title, subtitle, null);
		}


		/// <summary>
		/// As ExecuteToExcel, into the given folder (null: the temp folder)
		/// </summary>
		public static void ExecuteToExcel(SqlCommand cmd, string fileName, string title, string subtitle, string folder)
		{
			DataTable dt = new DataTable();
			using (SqlDataAdapter da = new SqlDataAdapter(cmd))
			{
				da.Fill(dt);
			}

			WriteTable(dt, fileName, title, subtitle, folder);
		}


		/// <summary>
		/// Writes the table as a tab-delimited spreadsheet fileName.xls in the temp folder
		/// (title, subtitle, a blank line, column names, rows) and opens it with the program
		/// that opens .xls files; where there is none, the file is left and the log says so
		/// </summary>
		public static void WriteTableToExcel(DataTable table, string fileName, string title, string subtitle)
		{
			WriteTable(table, fileName, title, subtitle, null);
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// Writes and opens the spreadsheet
		/// </summary>
		private static void WriteTable(DataTable table, string fileName, string title, string subtitle, string folder)
		{
			string path = Path.Combine(folder ?? Path.GetTempPath(), fileName + ".xls");
			using (StreamWriter w = new StreamWriter(path, false, Encoding.Unicode))
			{
				w.WriteLine(title);
				if (subtitle != null)
				{
					w.WriteLine(subtitle);
				}

				w.WriteLine();
				string[] cells = new string[table.Columns.Count];
				for (int i = 0; i < cells.Length; i++)
				{
					cells[i] = table.Columns[i].ColumnName;
				}

				w.WriteLine(string.Join("\t", cells));
				foreach (DataRow row in table.Rows)
				{
					for (int i = 0; i < cells.Length; i++)
					{
						cells[i] = Cell(row[i]);
					}

					w.WriteLine(string.Join("\t", cells));
				}
			}

			try
			{
				Process.Start(path);
			}
			catch (Win32Exception ex)
			{
				Logger.WriteToLog(ex, "No program could open the spreadsheet " + path);
			}
		}


		/// <summary>
		/// A value as one cell of delimited text: NULL is empty, tabs and line breaks become spaces
		/// </summary>
		private static string Cell(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return string.Empty;
			}

			return value.ToString().Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
		}
		#endregion
	}
}
