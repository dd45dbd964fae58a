using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace ProPTO.Tests
{
	/// <summary>
	/// The stand-in SQL Server's company database TWO, as the tests reach it.
	/// </summary>
	public static class Db
	{
		/// <summary>The stand-in's port: 1433, or PROPTO_SQL_PORT where a run has its own copy.</summary>
		public static readonly string Port = System.Environment.GetEnvironmentVariable("PROPTO_SQL_PORT") ?? "1433";
		public static readonly string Server = Port == "1433" ? "127.0.0.1" : "127.0.0.1," + Port;
		public const string Company = "TWO";
		public const string User = "sa";
		public const string Password = "ProPTO.sa1";
		public static readonly string ConnectionString = "Data Source=" + Server + ";Initial Catalog=" + Company + ";User ID=" + User + ";Password=" + Password;

		/// <summary>The checkout's root folder (PROPTO_ROOT where the tests are built outside it).</summary>
		public static string Root
		{
			get
			{
				if (System.Environment.GetEnvironmentVariable("PROPTO_ROOT") != null)
					return System.Environment.GetEnvironmentVariable("PROPTO_ROOT");
				string dir = Path.GetDirectoryName(typeof(Db).Assembly.Location);
				while (!File.Exists(Path.Combine(dir, "ProPTO.sln")))
					dir = Path.GetDirectoryName(dir);
				return dir;
			}
		}

		/// <summary>Puts TWO back to GP's sample company with ProPTOScript.sql loaded.</summary>
		public static void Reset()
		{
			ProcessStartInfo psi = new ProcessStartInfo("bash", "stubs/SqlServer/start.sh " + Port) { WorkingDirectory = Root, UseShellExecute = false };
			using (Process p = Process.Start(psi))
			{
				p.WaitForExit();
				if (p.ExitCode != 0)
					throw new System.Exception("stubs/SqlServer/start.sh failed with " + p.ExitCode);
			}
		}

		public static SqlConnection Open()
		{
			SqlConnection conn = new SqlConnection(ConnectionString);
			conn.Open();
			return conn;
		}

		/// <summary>
		/// Each row as its values joined by spaces (decimals without trailing zeros), sorted unless
		/// the query orders them.
		/// </summary>
		public static string[] Rows(string sql, params SqlParameter[] args)
		{
			List<string> rows = new List<string>();
			using (SqlConnection conn = Open())
			using (SqlCommand cmd = new SqlCommand(sql, conn))
			{
				cmd.Parameters.AddRange(args);
				using (SqlDataReader dr = cmd.ExecuteReader())
					while (dr.Read())
					{
						string[] values = new string[dr.FieldCount];
						for (int i = 0; i < dr.FieldCount; i++)
							values[i] = dr[i] is decimal ? ((decimal)dr[i]).ToString("0.####") : Convert.ToString(dr[i]).Trim();
						rows.Add(string.Join(" ", values));
					}
			}
			if (sql.IndexOf("order by", StringComparison.OrdinalIgnoreCase) < 0)
				rows.Sort(StringComparer.Ordinal);
			return rows.ToArray();
		}

		public static object Scalar(string sql, params SqlParameter[] args)
		{
			using (SqlConnection conn = Open())
			using (SqlCommand cmd = new SqlCommand(sql, conn))
			{
				cmd.Parameters.AddRange(args);
				return cmd.ExecuteScalar();
			}
		}
	}
}
