using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// A PTO code as the create/edit wizard builds it: its row in ptocodes, its schedules (one per
	/// group of employees, see Schedule), the pay or time codes it accrues on
	/// (ptoeligibleworkcodes) and the employees and classes it applies to (ptoempcodes,
	/// ptoempclasscodes).
	/// </summary>
	public class Code
	{
		public string CodeId;
		public string Description;
		public string TypeId;
		/// <summary>CONST, RATE, YRSXP or AVGRTE.</summary>
		public string RuleTypeId;
		public string StartDateId;
		public decimal StartDateInstance;
		public DateTime CustomStartDate;
		public string EndDateId;
		public decimal EndDateInstance;
		public DateTime CustomEndDate;
		public int StartModifier;
		/// <summary>-1 rolls the code over yearly instead of after a number of days.</summary>
		public int UseStartModifier;
		public decimal HoursPerDay;
		public bool IsIncremental;
		/// <summary>The maximum hours; "0" is no maximum.</summary>
		public string Future1 = "0";
		public string ProRateMinimum = "0";
		/// <summary>Schedule objects, lowest range first.</summary>
		public ArrayList Schedules = new ArrayList();
		/// <summary>Pay or time code ids, trimmed and upper-cased.</summary>
		public ArrayList PayCodes = new ArrayList();
		/// <summary>EmpListItem per employee (ID is the employee id).</summary>
		public ArrayList Emps = new ArrayList();
		/// <summary>EmpListItem per employee class (ID is the class id).</summary>
		public ArrayList EmpClasses = new ArrayList();

		public Code()
		{
			CustomStartDate = DateTime.Today;
			CustomEndDate = DateTime.Today;
		}

		/// <summary>
		/// Sets the earn span controls from the first schedule; with no schedule they are left
		/// alone.
		/// </summary>
		public void InitSpanAndAmount(ComboBox cb, TextBox tb)
		{
			if (Schedules.Count > 0)
				((Schedule)Schedules[0]).InitSpanAndAmount(cb, tb);
		}

		/// <summary>
		/// Writes the code's row, its schedules and its pay codes, replacing what was saved for
		/// this code id before. Throws on a database error.
		/// </summary>
		public void SaveToDB()
		{
			SqlConnection conn = MainForm.Connection1;
			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = conn;
				cmd.CommandText = "SELECT COUNT(*) FROM ptocodes WHERE codeid=@codeid";
				cmd.Parameters.AddWithValue("@codeid", CodeId);
				bool exists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;

				if (exists)
					cmd.CommandText = "UPDATE ptocodes SET description=@description, typeid=@typeid, ruletypeid=@ruletypeid, " +
						"startdateid=@startdateid, startdateinstance=@startdateinstance, customstartdate=@customstartdate, " +
						"enddateid=@enddateid, enddateinstance=@enddateinstance, customenddate=@customenddate, " +
						"startmodifier=@startmodifier, usestartmodifier=@usestartmodifier, hoursperday=@hoursperday, " +
						"isincremental=@isincremental, future1=@future1, prorateminimum=@prorateminimum WHERE codeid=@codeid";
				else
					cmd.CommandText = "INSERT INTO ptocodes (codeid, description, typeid, ruletypeid, startdateid, startdateinstance, customstartdate, " +
						"enddateid, enddateinstance, customenddate, startmodifier, usestartmodifier, hoursperday, isincremental, future1, prorateminimum) " +
						"VALUES (@codeid, @description, @typeid, @ruletypeid, @startdateid, @startdateinstance, @customstartdate, " +
						"@enddateid, @enddateinstance, @customenddate, @startmodifier, @usestartmodifier, @hoursperday, @isincremental, @future1, @prorateminimum)";
				cmd.Parameters.AddWithValue("@description", Syvetix.SqlUtils.PrepVarForSqlParameter(Description));
				cmd.Parameters.AddWithValue("@typeid", Syvetix.SqlUtils.PrepVarForSqlParameter(TypeId));
				cmd.Parameters.AddWithValue("@ruletypeid", Syvetix.SqlUtils.PrepVarForSqlParameter(RuleTypeId));
				cmd.Parameters.AddWithValue("@startdateid", Syvetix.SqlUtils.PrepVarForSqlParameter(StartDateId));
				cmd.Parameters.AddWithValue("@startdateinstance", StartDateInstance);
				cmd.Parameters.AddWithValue("@customstartdate", CustomStartDate.Date);
				cmd.Parameters.AddWithValue("@enddateid", Syvetix.SqlUtils.PrepVarForSqlParameter(EndDateId));
				cmd.Parameters.AddWithValue("@enddateinstance", EndDateInstance);
				cmd.Parameters.AddWithValue("@customenddate", CustomEndDate.Date);
				cmd.Parameters.AddWithValue("@startmodifier", StartModifier);
				cmd.Parameters.AddWithValue("@usestartmodifier", UseStartModifier);
				cmd.Parameters.AddWithValue("@hoursperday", HoursPerDay);
				cmd.Parameters.AddWithValue("@isincremental", IsIncremental);
				cmd.Parameters.AddWithValue("@future1", Syvetix.SqlUtils.PrepVarForSqlParameter(Future1));
				cmd.Parameters.AddWithValue("@prorateminimum", Syvetix.SqlUtils.PrepVarForSqlParameter(ProRateMinimum));
				cmd.ExecuteNonQuery();

				// The wizard always hands over the full set of schedules and pay codes, so the
				// old rows go first.
				cmd.Parameters.Clear();
				cmd.Parameters.AddWithValue("@codeid", CodeId);
				cmd.CommandText = "DELETE FROM ptoschedules WHERE codeid=@codeid";
				cmd.ExecuteNonQuery();
				foreach (Schedule s in Schedules)
				{
					// A failed schedule has already been reported by Schedule.SaveToDB.
					s.SaveToDB(CodeId, RuleTypeId, conn);
				}

				cmd.CommandText = "DELETE FROM ptoeligibleworkcodes WHERE ptocodeid=@codeid";
				cmd.ExecuteNonQuery();
				cmd.CommandText = "INSERT INTO ptoeligibleworkcodes (ptocodeid, workcode) VALUES (@codeid, @workcode)";
				cmd.Parameters.AddWithValue("@workcode", string.Empty);
				foreach (string workcode in PayCodes)
				{
					cmd.Parameters["@workcode"].Value = workcode;
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Writes the employees and classes the code applies to, replacing the saved ones.
		/// </summary>
		public void SaveEmpAssoc()
		{
			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = MainForm.Connection1;
				cmd.Parameters.AddWithValue("@codeid", CodeId);
				cmd.Parameters.AddWithValue("@id", string.Empty);

				cmd.CommandText = "DELETE FROM ptoempcodes WHERE codeid=@codeid";
				cmd.ExecuteNonQuery();
				cmd.CommandText = "INSERT INTO ptoempcodes (codeid, empid) VALUES (@codeid, @id)";
				foreach (EmpListItem emp in Emps)
				{
					cmd.Parameters["@id"].Value = emp.ID;
					cmd.ExecuteNonQuery();
				}

				cmd.CommandText = "DELETE FROM ptoempclasscodes WHERE codeid=@codeid";
				cmd.ExecuteNonQuery();
				cmd.CommandText = "INSERT INTO ptoempclasscodes (codeid, empclassid) VALUES (@codeid, @id)";
				foreach (EmpListItem cls in EmpClasses)
				{
					cmd.Parameters["@id"].Value = cls.ID;
					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Loads a saved code with its schedules, pay codes, employees and classes. Throws when
		/// the code does not exist.
		/// </summary>
		public static Code GetCodeFromDB(string codeid)
		{
			Code c = new Code();
			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = MainForm.Connection1;
				cmd.CommandText = "SELECT * FROM ptocodes WHERE codeid=@codeid";
				cmd.Parameters.AddWithValue("@codeid", codeid);
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					if (!dr.Read())
						throw new Exception("PTO code " + codeid + " does not exist.");
					c.CodeId = dr["codeid"].ToString().Trim();
					c.Description = dr["description"].ToString().Trim();
					c.TypeId = dr["typeid"].ToString().Trim();
					c.RuleTypeId = dr["ruletypeid"].ToString().Trim();
					c.StartDateId = dr["startdateid"].ToString().Trim();
					c.StartDateInstance = ToDecimal(dr["startdateinstance"]);
					c.CustomStartDate = ToDate(dr["customstartdate"]);
					c.EndDateId = dr["enddateid"].ToString().Trim();
					c.EndDateInstance = ToDecimal(dr["enddateinstance"]);
					c.CustomEndDate = ToDate(dr["customenddate"]);
					c.StartModifier = (int)ToDecimal(dr["startmodifier"]);
					c.UseStartModifier = (int)ToDecimal(dr["usestartmodifier"]);
					c.HoursPerDay = ToDecimal(dr["hoursperday"]);
					c.IsIncremental = dr["isincremental"] != DBNull.Value && Convert.ToBoolean(dr["isincremental"]);
					c.Future1 = (dr["future1"] == DBNull.Value) ? "0" : dr["future1"].ToString().Trim();
					c.ProRateMinimum = (dr["prorateminimum"] == DBNull.Value) ? "0" : dr["prorateminimum"].ToString().Trim();
				}

				c.Schedules = Schedule.GetSchedules(codeid);

				cmd.CommandText = "SELECT workcode FROM ptoeligibleworkcodes WHERE ptocodeid=@codeid";
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					while (dr.Read())
						c.PayCodes.Add(dr[0].ToString().Trim().ToUpper());
				}

				// Names as the employee lookup shows them: first name, then last name.
				cmd.CommandText = "SELECT c.empid, LTRIM(RTRIM(e.FRSTNAME)) + ' ' + LTRIM(RTRIM(e.LASTNAME)) FROM ptoempcodes c LEFT JOIN UPR00100 e ON e.EMPLOYID = c.empid WHERE c.codeid=@codeid";
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					while (dr.Read())
						c.Emps.Add(new EmpListItem(dr[0].ToString(), dr[1].ToString()));
				}
				c.Emps.Sort();

				cmd.CommandText = "SELECT empclassid FROM ptoempclasscodes WHERE codeid=@codeid";
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					while (dr.Read())
						c.EmpClasses.Add(new EmpListItem(dr[0].ToString()));
				}
				c.EmpClasses.Sort();
			}
			return c;
		}

		/// <summary>
		/// The display name of a type of PTO, e.g. "Vacation" for VAC.
		/// </summary>
		public static string GetTypeDisplayName(string typeid)
		{
			using (SqlCommand cmd = new SqlCommand("SELECT displayname FROM ptotypes WHERE typeid=@typeid", MainForm.Connection1))
			{
				cmd.Parameters.AddWithValue("@typeid", typeid);
				object o = cmd.ExecuteScalar();
				return (o == null || o == DBNull.Value) ? typeid : o.ToString().Trim();
			}
		}

		private static decimal ToDecimal(object o)
		{
			return (o == null || o == DBNull.Value) ? 0m : Convert.ToDecimal(o);
		}

		private static DateTime ToDate(object o)
		{
			return (o == null || o == DBNull.Value) ? DateTime.Today : Convert.ToDateTime(o);
		}
	}
}
