using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Syvetix.ProPTO.Calculator;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The calculation library's engine on the stand-in's sample company: checks of the last pay
	/// period (ending on the Saturday <see cref="periodEnd"/>, paid six days later) imported as
	/// the client imports them, then ProPTOCalculator.CalculatePTO as RunCalculate runs it.
	/// </summary>
	public class CalculatorTests
	{
		private readonly DateTime periodEnd;

		public CalculatorTests()
		{
			Db.Reset();
			periodEnd = (DateTime)Db.Scalar("select max(TRXENDDT) from UPR30300");
		}

		[Fact]
		public void CalculatesImportedChecksWithEachRuleType()
		{
			// CONST: 1 day (8 hours) per 40 hours worked.
			Code("CON", "VAC", "CONST", "HOUR", new object[] { "CONST", 0, 0, 0, null, null, 1, 40, "DAYS", "HOURS" });
			// RATE: by hours per week; 1 hour per 30 hours up to 30 a week, 1 per 20 above.
			Code("RAT", "SICK", "RATE", "HOUR", new object[] { "0.30 HPW", 0, 30, 0, null, "HPW", 1, 30, "HOURS", "HOURS" },
				new object[] { "30.60 HPW", 30, 60, 0, null, "HPW", 1, 20, "HOURS", "HOURS" });
			// YRSXP: 2 hours per 80 hours in the first five years, 6 after.
			Code("YRS", "PER", "YRSXP", "SALY", new object[] { "0.5 YRS", 0, 5, 0, "YEARS", null, 2, 80, "HOURS", "HOURS" },
				new object[] { "5.99 YRS", 5, 99, 0, "YEARS", null, 6, 80, "HOURS", "HOURS" });
			// AVGRTE: by the hours per week of the two weeks before the check date in check history.
			Code("AVG", "FAM", "AVGRTE", "HOUR", new object[] { "0.25 HPW OVER 2 WEEKS", 0, 25, 2, "WEEKS", "HPW", 1, 20, "HOURS", "HOURS" },
				new object[] { "25.99 HPW OVER 2 WEEKS", 25, 99, 2, "WEEKS", "HPW", 2, 20, "HOURS", "HOURS" });
			// CONST in scheduled weeks, at most 30 hours a week: a tenth of Barrett's 40-hour week
			// counts as a tenth of 30 hours, so 3 hours per 80 hours worked.
			Code("SCH", "EDU", "CONST", "SALY", new object[] { "CONST", 0, 0, 0, null, null, 0.1m, 80, "SCHWKS", "HOURS" });
			Db.Scalar("update ptocodes set future1 = '30' where codeid = 'SCH'");
			Assign("CHEN0003", "CON");
			Assign("DAVI0004", "RAT");
			Assign("BARR0002", "SCH");
			Assign("ACKE0001", "YRS");
			Assign("ESPO0005", "AVG");
			Db.Scalar("insert into ptousagecodes values ('VAC', 'VAC')");
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC) values ('CHEN0003', 40)");

			Import();
			Calculate();

			// Chen: 80 hours / 40 = 2 days of 8 hours, on top of 40. Davis: 80 hours in 2 weeks is
			// 40 a week, so 80 / 20 = 4. Acker: 20 years, 80 / 80 * 6 = 6. Esposito: 40 hours in the
			// period before is 20 a week; of his 36 regular hours 20 earn 1 hour, 16 wait; his 4
			// vacation hours come off.
			Assert.Equal(new[] { "ACKE0001 PER 6", "BARR0002 EDU 3", "CHEN0003 VAC 56", "DAVI0004 SICK 4", "ESPO0005 FAM 1", "ESPO0005 VAC -4" },
				Db.Rows("select EMPLOYID, 'VAC', VAC from PTOTEMP where VAC <> 0 union all select EMPLOYID, 'SICK', SICK from PTOTEMP where SICK <> 0 " +
					"union all select EMPLOYID, 'PER', PER from PTOTEMP where PER <> 0 union all select EMPLOYID, 'FAM', FAM from PTOTEMP where FAM <> 0 " +
					"union all select EMPLOYID, 'EDU', EDU from PTOTEMP where EDU <> 0"));
			Assert.Equal(new[] {
				"ACKE0001 PTOAccrual PER YRS 5.99 YRS 6 6", "BARR0002 PTOAccrual EDU SCH CONST 3 3", "CHEN0003 PTOAccrual VAC CON CONST 16 56", "DAVI0004 PTOAccrual SICK RAT 30.60 HPW 4 4",
				"ESPO0005 PTOAccrual FAM AVG 0.25 HPW OVER 2 WEEKS 1 1", "ESPO0005 PTOReduction VAC   -4 -4" },
				Db.Rows("select empid, transtype, ptotypeid, ptocodeid, ptoscheduleid, hours, hoursbalance from ptotemptransactionhistory " +
					"where transtype in ('PTOAccrual', 'PTOReduction')"));
			Assert.Equal(new[] { "ESPO0005 AVG 16" }, Db.Rows("select empid, ptocodeid, hoursworked from ptotempunusedtime where hoursworked <> 0"));
		}

		[Fact]
		public void MaximumCutsTheBalanceBeforeOrAfterReductions()
		{
			Db.Scalar("insert into ptousagecodes values ('VAC', 'VAC')");
			Db.Scalar("insert into ptomaxes values ('VAC', 'ALL', 0, 99, 40)");
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC) values ('ESPO0005', 50)");
			Import();

			// By default maximums come last: 50 - 4 = 46, cut to 40.
			Calculate();
			Assert.Equal(new[] { "PTOReduction -4 46", "MaxAdjustment -6 40" }, History("ESPO0005"));

			// Applied before reductions: 50 cut to 40, then 4 used.
			Db.Scalar("update ptosettings set val = 'Before' where name = 'ApplyMaximum'");
			Calculate();
			Assert.Equal(new[] { "MaxAdjustment -10 40", "PTOReduction -4 36" }, History("ESPO0005"));
		}

		[Fact]
		public void CarryOverCutsBalancesAtTheTurnOfTheYear()
		{
			Db.Scalar("insert into ptocarries values ('VAC', 'ALL', 0, 99, 'CALYR', 40, 'A')");
			Db.Scalar("insert into ptocarries values ('SICK', 'ALL', 0, 99, 'CALYR', 50, 'P')");
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC, SICK) values ('BARR0002', 100, 30)");
			Import();

			// The last run ended on December 31, so January 1 falls in this one: 40 hours of
			// vacation and half of the sick time are kept.
			Db.Scalar("insert into ptosettings values ('lastcarried', @p0)", new SqlParameter("@p0", new DateTime(periodEnd.Year - 1, 12, 31).ToShortDateString()));
			Calculate();
			Assert.Equal(new[] { "BARR0002 CarryOverAdj SICK -15 15", "BARR0002 CarryOverAdj VAC -60 40" },
				Db.Rows("select empid, transtype, ptotypeid, hours, hoursbalance from ptotemptransactionhistory"));
			Assert.Equal(periodEnd.ToShortDateString(), Db.Scalar("select val from ptosettings where name = 'Templastcarried'"));

			// A run after January 1 carries nothing over.
			Db.Scalar("update ptosettings set val = @p0 where name = 'lastcarried'", new SqlParameter("@p0", new DateTime(periodEnd.Year, 1, 1).ToShortDateString()));
			Calculate();
			Assert.Empty(History("BARR0002"));
		}

		[Fact]
		public void VacationPayReducesTheBalance()
		{
			Db.Scalar("insert into ptousagecodes values ('VAC', 'VAC')");
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC, SICK) values ('ACKE0001', 20, 0), ('CHEN0003', 5, 0), ('FORD0006', 0, 10)");
			using (SqlConnection conn = Db.Open())
			using (SqlCommand cmd = new SqlCommand("ptoimportpayroll", conn) { CommandType = CommandType.StoredProcedure })
				cmd.ExecuteNonQuery();

			Calculate();

			// The current batch pays Acker and Chen 8 hours of vacation, which take Chen below 0;
			// Ford's 4 sick hours reduce nothing, as sick pay is not a usage code.
			Assert.Equal(new[] { "ACKE0001 PTOReduction VAC   -8 12", "CHEN0003 PTOReduction VAC   -8 -3" },
				Db.Rows("select empid, transtype, ptotypeid, ptocodeid, ptoscheduleid, hours, hoursbalance from ptotemptransactionhistory"));
			Assert.Equal(new[] { "ACKE0001 12 0", "CHEN0003 -3 0", "FORD0006 0 10" }, Db.Rows("select EMPLOYID, VAC, SICK from PTOTEMP"));
		}

		[Fact]
		public void UnusedTimeCarriesIntoTheNextRun()
		{
			// 1 hour per 30 hours worked, in whole periods only.
			Code("CON", "VAC", "CONST", "HOUR", new object[] { "CONST", 0, 0, 0, null, null, 1, 30, "HOURS", "HOURS" });
			Assign("CHEN0003", "CON");

			// The period before: 72 regular hours earn 2, 12 wait. Confirmed.
			Import(periodEnd.AddDays(-14));
			Calculate();
			Assert.Equal(new[] { "CHEN0003 CON 12" }, Db.Rows("select empid, ptocodeid, hoursworked from ptotempunusedtime"));
			Db.Scalar("exec ptocommittempdata @userid = 'sa'");

			// The last period: 12 + 80 hours earn 3, 2 wait.
			Import(periodEnd);
			Calculate();
			Assert.Equal(new[] { "PTOAccrual 3 5" }, History("CHEN0003"));
			Assert.Equal(new[] { "CHEN0003 CON 2" }, Db.Rows("select empid, ptocodeid, hoursworked from ptotempunusedtime"));
		}

		[Fact]
		public void IneligibleEmployeesEarnNothing()
		{
			Code("CON", "VAC", "CONST", "HOUR", new object[] { "CONST", 0, 0, 0, null, null, 1, 40, "DAYS", "HOURS" });
			// The code is for hourly employees of employment type 1, except Davis; Esposito has it
			// directly but is part-time (type 3). Chen, hourly, earns 80 / 40 days of 8 hours.
			Db.Scalar("insert into ptoempclasscodes values ('HOURLY', 'CON')");
			Db.Scalar("insert into ptoexcludedemps values ('CON', 'DAVI0004')");
			Db.Scalar("insert into ptoemptypecodes values (1, 'CON')");
			Assign("ESPO0005", "CON");
			Import();

			Calculate();

			Assert.Equal(new[] { "CHEN0003 16" }, Db.Rows("select empid, hours from ptotemptransactionhistory where transtype = 'PTOAccrual'"));
		}

		[Fact]
		public void HeldHoursMoveToVacationOnTheAnniversary()
		{
			// Company 15736's customization (gsconfig.ini) holds what C1 codes earn and moves it into
			// vacation when the code's anniversary falls in the run. Chen holds 10 hours and earns 2
			// under each of two codes whose anniversary is the period's last day: 14 hours move.
			Code("HA", "C1", "CONST", "HOUR", new object[] { "CONST", 0, 0, 0, null, null, 1, 40, "HOURS", "HOURS" });
			Code("HB", "C1", "CONST", "HOUR", new object[] { "CONST", 0, 0, 0, null, null, 1, 40, "HOURS", "HOURS" });
			Db.Scalar("update ptocodes set startdateid = 'CUSTOM', customstartdate = @p0", new SqlParameter("@p0", periodEnd));
			Assign("CHEN0003", "HA");
			Assign("CHEN0003", "HB");
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC, c1) values ('CHEN0003', 0, 10)");
			Import();
			string ini = Syvetix.GSUtils.GeneralProperties.PTOClientPath + "gsconfig.ini";
			File.WriteAllText(ini, "companyid=15736");
			try
			{
				Calculate();
			}
			finally
			{
				File.Delete(ini);
			}

			Assert.Equal(new[] { "CHEN0003 14 0" }, Db.Rows("select EMPLOYID, VAC, c1 from PTOTEMP where EMPLOYID = 'CHEN0003'"));
		}

		#region Helpers

		/// <summary>
		/// Imports the checks of the pay period ending on periodEnd (the last one unless given) as
		/// SelectSource does for "Past Checks from History".
		/// </summary>
		private void Import()
		{
			Import(periodEnd);
		}

		private static void Import(DateTime periodEnd)
		{
			using (SqlConnection conn = Db.Open())
			using (SqlCommand cmd = new SqlCommand("ptoimporthistory", conn) { CommandType = CommandType.StoredProcedure })
			{
				cmd.Parameters.AddWithValue("@begdate", periodEnd);
				cmd.Parameters.AddWithValue("@enddate", periodEnd.AddDays(7));
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Runs the engine as RunCalculate does, on three connections, with a label and a progress bar.
		/// </summary>
		private static void Calculate()
		{
			using (SqlConnection conn1 = Db.Open())
			using (SqlConnection conn2 = Db.Open())
			using (SqlConnection alerts = Db.Open())
			using (Label stage = new Label())
			using (ProgressBar progress = new ProgressBar())
			{
				new ProPTOCalculator().CalculatePTO(conn1, conn2, alerts, stage, progress);
				Assert.Equal("Calculation complete", stage.Text);
				Assert.Equal(progress.Maximum, progress.Value);
			}
		}

		/// <summary>
		/// A code with its schedules, saved as the code wizard saves them; each schedule is scheduleid,
		/// ruleamount1..3, rulespan1, rulerate1, earnamount1..2, earnspan1..2.
		/// </summary>
		private static void Code(string codeid, string typeid, string ruletypeid, string workcode, params object[][] schedules)
		{
			Db.Scalar("insert into ptocodes (codeid, description, typeid, ruletypeid, startdateid, startmodifier, usestartmodifier, hoursperday, isincremental, " +
				"startdateinstance, enddateid, enddateinstance) values (@p0, @p0, @p1, @p2, 'HIRE', 0, 0, 8, 0, 0, 'HIRE', 99)",
				new SqlParameter("@p0", codeid), new SqlParameter("@p1", typeid), new SqlParameter("@p2", ruletypeid));
			Db.Scalar("insert into ptoeligibleworkcodes (ptocodeid, workcode) values (@p0, @p1)", new SqlParameter("@p0", codeid), new SqlParameter("@p1", workcode));
			using (SqlConnection conn = Db.Open())
			{
				foreach (object[] s in schedules)
				{
					using (SqlCommand cmd = new SqlCommand("ptosaveschedule", conn) { CommandType = CommandType.StoredProcedure })
					{
						string[] names = { "@scheduleid", "@ruleamount1", "@ruleamount2", "@ruleamount3", "@rulespan1", "@rulerate1", "@earnamount1", "@earnamount2", "@earnspan1", "@earnspan2" };
						cmd.Parameters.AddWithValue("@codeid", codeid);
						cmd.Parameters.AddWithValue("@ruletypeid", ruletypeid);
						for (int i = 0; i < names.Length; i++)
							cmd.Parameters.AddWithValue(names[i], s[i] ?? DBNull.Value);
						cmd.ExecuteNonQuery();
					}
				}
			}
		}

		private static void Assign(string empid, string codeid)
		{
			Db.Scalar("insert into ptoempcodes (empid, codeid) values (@p0, @p1)", new SqlParameter("@p0", empid), new SqlParameter("@p1", codeid));
		}

		/// <summary>
		/// One employee's balance changes of the last calculation: transaction type, hours, balance.
		/// </summary>
		private static string[] History(string empid)
		{
			return Db.Rows("select transtype, hours, hoursbalance from ptotemptransactionhistory where empid = '" + empid + "' and transtype in " +
				"('PTOAccrual', 'PTOReduction', 'MaxAdjustment', 'CarryOverAdj') order by transactionid");
		}


		#endregion
	}
}
