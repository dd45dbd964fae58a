/*
 * Adjusts one company's vacation and sick accruals using per-employee average-hours-per-week
 * balances. The first call to SetEmployeeCustomData loads a row for every employee into
 * hashtables: dates, employment type, inactive flag, this year's VAC accrual count, last C3
 * accrual date, and the C1/C2/C3 balances. It also builds a list of grandfathered employees. Later
 * calls only switch currentEmpId, so every Get helper reads the cached row of the last employee
 * set. AlterActualHoursIssued rescales accruals by hours per week with a 15-hour floor and, at the
 * new year, writes C3 into C2 through a stored procedure.
 */
using System;
using System.Data.SqlClient;
using Syvetix.CollectionsEx;
using System.Collections;
using System.Collections.Generic;
using Syvetix.GSUtils;
using Syvetix.GSUtils.GreatPlains;

namespace Syvetix.ProPTO.Calculator
{
	public class CallaNorCust : ICustomPTO
	{
		/// <summary>
		/// These ids are the second key into htBalances and htBegBalances, and with an "@" prefix
		/// they become parameter names for ptoupdatetemppto.
		/// </summary>
		private const string BaseAcctVacType = "C1";
		private const string BaseAvgWeekType = "C2";
		private const string IntrAvgWeekType = "C3";
		private const PTOTypes BaseAcctVacptoType = PTOTypes.Custom1;
		private const PTOTypes BaseAvgWeekptoType = PTOTypes.Custom2;
		private const PTOTypes IntrAvgWeekptoType = PTOTypes.Custom3;
        private static List<string> BaseVACTypes = new List<string> { "VAC", BaseAcctVacType };
        private static List<string> BaseSICKTypes = new List<string> { "SICK" };
        /// <summary>
        /// AlterActualHoursIssued tests code.type against these lists: Vacation and Custom1 codes
        /// follow the vacation rules, and Sick codes follow the sick rules.
        /// </summary>
        private static List<PTOTypes> BaseVACptoTypes = new List<PTOTypes> { PTOTypes.Vacation, BaseAcctVacptoType };
        private static List<PTOTypes> BaseSICKptoTypes = new List<PTOTypes> { PTOTypes.Sick };
        /// <summary>
        /// These two fields cache CustomizeTransactionHistDates' result for the most recently
        /// queried employee.
        /// </summary>
        DateTime lastMaxTransEndDateSeen = DateTime.MinValue;
		string lastMaxTransactionDateEmpSeen = null;
		HashDouble htBalances = null;
		HashDouble htBegBalances = null;
		Hashtable htStartDate = null;
		Hashtable htAdjDate = null;
		Hashtable htLastC3AccrueDate = null;
		Hashtable htInactive = null;
		Hashtable htEmpVacAcrlCnts = null;
		Hashtable htEmploymentType = null;
		List<string> listGrandfatheredEmps = null;

	    public override string Name { get { return "AC Moore Customization"; } }

		public override bool RegisterSupport(string dbname, int companyid)
		{
			// Clearing the flag makes the next SetEmployeeCustomData reload all cached employee
			// data and PTO codes.
			gotCustomData = false;
			return companyid == 1265;
		}

		public override bool DoPartialCarryOver { get { return true; } }
		public override bool ApplyPartialMaximums { get { return true; } }

		// Alter Employee's Start date for experience when accruing for a CSV code.
		public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate,
			SqlConnection scon)
		{
			// For CSV codes, a start in June of year Y becomes January 1 of year Y, so experience
			// counts from the start of the hire year.
			if (codeid != null && codeid.ToUpper().StartsWith("CSV"))
				// Jan 1 of current year
				return new DateTime(oldstartdate.Year, 1, 1);
			return oldstartdate;
		}

		// when we're doing a carryover, reduction, max adjustment or accrual, we don't want the normal transaction date.
		// instead, we use the latest capture end date for the employee.  If no capture data exists, the
		// standard date is used.
		public override DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type, 
			decimal amount, SqlConnection conn)
		{
			// Only these four transaction types are redated; all others keep the date they came
			// with.
			if (transtype != "CarryOverAdj" && transtype != "PTOReduction" && transtype != "MaxAdjustment" && transtype != "PTOAccrual")
			{
				return curTransDate;
			}


			DateTime retVal;
			// if we're doing the same employee as last time, then just return the maxtransdate we saw the last time we ran.
			if (empid == lastMaxTransactionDateEmpSeen)
			{
				retVal = lastMaxTransEndDateSeen;
			}
			else
			{
				// The cache key is cleared before querying, so if ExecuteScalar throws, the next
				// call re-queries instead of reusing the previous employee's date.
				lastMaxTransactionDateEmpSeen = null;
				string cmdtext = "select MAX(TRANSENDDATE) from ptocapture where EMPLOYEEID = @empid";
				SqlCommand cmd = new SqlCommand(cmdtext, conn);
				cmd.Parameters.AddWithValue("@empid", empid);
				object tmpMaxTransDate = cmd.ExecuteScalar();
				// MAX over no rows yields NULL, which arrives as DBNull. The fallback date is
				// cached too, so consecutive calls for this employee alert only once.
				if (tmpMaxTransDate == null || tmpMaxTransDate == DBNull.Value)
				{
					MakeAlert("CallaNorCust", string.Format("Error attempting to customize transaction history date for '{0}' transtype({1}), no capture data available.  Using standard Date ({2})", empid, transtype, curTransDate),
						"CALCLOG", null, conn);
					retVal = curTransDate;
				}
				else
				{
					retVal = (DateTime)tmpMaxTransDate;
				}

				lastMaxTransactionDateEmpSeen = empid;
				lastMaxTransEndDateSeen = retVal;
			}

			return retVal;
		}

		public override decimal CalculateCustomAverageHoursPerWeek(string empid, string codeid, DateTime collectionStartDate, DateTime checkDate, SqlConnection scon1)
		{
			SetEmployeeCustomData(empid, checkDate, scon1);
			PTOCode code = (PTOCode)PTOcodes[codeid];
			// Logs the raw cached C2 string alongside its parsed value, which is 0 when it is
			// missing or unparsable.
			MakeAlert("CallaNorCust", "Stored Custom Avg Hours is: " + (string)htBalances[empid, BaseAvgWeekType] + " Get Function Returned: " + GetEmployeeBalance(BaseAvgWeekType), "CALCLOG", null, scon1);
			// The C2 weekly hours become days per week: for example, 30 hours with an 8-hour day
			// gives 3.75.
			decimal retVal = GetEmployeeBalance(BaseAvgWeekType) / code.hoursPerDay;
			return retVal;
		}

		private string currentEmpId = null;
		private bool gotCustomData = false;

		Hashtable PTOcodes = null;

		public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart,
DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
		{
			// Any exception raises a HIGH alert and returns aboutToAccrue as modified up to the
			// point of failure.
			try
			{
				SetEmployeeCustomData(empid, checkEndDate, scon);
				PTOCode code = (PTOCode)PTOcodes[ptocode];
				HireInfo hi = new HireInfo(empid, GetEmployeeStartDate(), GetEmployeeAdjDate(), GetEmployeeInactive(), scon);
				// The year-boundary branches fire only when January 1 after collectionStart's year
				// falls on or before checkEndDate.
				DateTime StartNewYear = new DateTime(collectionStart.Year + 1, 1, 1);
				decimal AvgHoursWorkedPerWeek = GetEmployeeBalance(BaseAvgWeekType);
				decimal IntrHoursWorkedPerWeek = GetEmployeeBalance(IntrAvgWeekType);

				// When no C3 accrual exists, the query's 1/1/1900 default parses and satisfies the
				// first condition. The writes below do not touch htBalances, so the rest of this
				// run keeps using the loaded C2 and C3 values.
				if (PTOTypes.Custom3 == code.type)
				{
					DateTime C3LastAccrueDate = DateTime.MinValue;
					if (!DateTime.TryParse(GetEmployeeLastC3AccrueDate(), out C3LastAccrueDate))
					{
						C3LastAccrueDate = collectionStart;
					}

					if (C3LastAccrueDate <= StartNewYear && StartNewYear <= checkEndDate)
					{
						CreateAccrualTransaction(empid, BaseAvgWeekType, IntrHoursWorkedPerWeek, scon);
						CreateAccrualTransaction(empid, IntrAvgWeekType, 0, scon);
					}
				}

				// A vacation code counts as a gap hire if it runs from the hire or adjusted hire
				// date and is non-incremental, or if its first schedule is years-of-experience
				// with ruleAmount2 of 1. Only the second case also counts as a first accrual.
				if (BaseVACptoTypes.Contains(code.type))
				{
					bool IsFirstAccrual = false;
					bool IsGapHire = false;
					if ((code.startDate == PTODates.AdjustedHireDate ||
						code.startDate == PTODates.HireDate) &&
						(code.FirstSchedule.ruleAmount2 == 1) &&
						code.FirstSchedule.scheduleType == RuleTypes.YearsExp)
					{
						IsFirstAccrual = true;
						IsGapHire = true;
					}

					if ((code.startDate == PTODates.AdjustedHireDate ||
						code.startDate == PTODates.HireDate))
					{
						if (!code.IsIncremental)
						{
							IsGapHire = true;
						}
					}

					// At the new year the amount is rescaled from C2 hours to C3 hours. For
					// example, 40 at C2=30 and C3=20 gives 26.67, which rounds to 27 for Vacation.
					// If C2 is 0 there is no rescale, but C3 under 15 still zeroes it.
					if (!IsGapHire && collectionStart <= StartNewYear && StartNewYear <= checkEndDate)
					{
						if (AvgHoursWorkedPerWeek != 0)
						{
							decimal perHour = aboutToAccrue / AvgHoursWorkedPerWeek;
							aboutToAccrue = perHour * IntrHoursWorkedPerWeek;
						}

						if (IntrHoursWorkedPerWeek < 15)
						{
							aboutToAccrue = 0;
						}
					}
					else if (IsFirstAccrual)
					{
						decimal combinedHours = AvgHoursWorkedPerWeek + IntrHoursWorkedPerWeek;
						combinedHours = combinedHours > 40 ? 40 : combinedHours;

						if (AvgHoursWorkedPerWeek != 0)
						{
							decimal perHour = aboutToAccrue / AvgHoursWorkedPerWeek;
							aboutToAccrue = perHour * combinedHours;
						}
						if (combinedHours < 15)
						{
							aboutToAccrue = 0;
						}
					}
					// for this next section, we're applying the 15 rule based upon the most
					// recent avgHours stored instead of the coresponding accrued amount.
					// we can't base it upon the amount because if an accrual is about to happen
					// on the due date, the coresponding balance hasn't been updated, yet.
					// if the accrual's not on the 1st, then we know that AvgHoursWorkedPerWeek was
					// stored before this accrual would have happened.
					else if (AvgHoursWorkedPerWeek < 15)
					{
						// Gap hires that are not first accruals, and any accrual outside the
						// new-year window, only get the plain 15-hour check against C2.
						aboutToAccrue = 0;
					}

					if (PTOTypes.Custom1 == code.type)
					{
						// Custom1 is zeroed for part-time or temp part-time employees who are not
						// grandfathered and have no VAC accrual in the loaded year.
						if ((GetEmployeeType() == EmploymentType.PartTime ||
							GetEmployeeType() == EmploymentType.TempPT) &&
							!isGrandfatheredEmp() &&
							GetEmpVacAcrlCnt() <= 0)
						{
							aboutToAccrue = 0;
						}
					}
				}

				if (BaseSICKptoTypes.Contains(code.type))
				{
					bool IsFirstAccrual = false;
					// Sick codes have no gap-hire case; a first accrual is recognised by a
					// years-of-experience first schedule with ruleAmount2 of .5.
					if ((code.startDate == PTODates.AdjustedHireDate ||
						code.startDate == PTODates.HireDate) &&
						(code.FirstSchedule.ruleAmount2 == .5M) &&
						code.FirstSchedule.scheduleType == RuleTypes.YearsExp)
					{
						IsFirstAccrual = true;
					}

					if (!IsFirstAccrual && collectionStart <= StartNewYear && StartNewYear <= checkEndDate)
					{
						if (AvgHoursWorkedPerWeek != 0)
						{
							decimal perHour = aboutToAccrue / AvgHoursWorkedPerWeek;
							aboutToAccrue = perHour * IntrHoursWorkedPerWeek;
						}

						if (IntrHoursWorkedPerWeek < 15)
						{
							aboutToAccrue = 0;
						}
					}
					else if (IsFirstAccrual)
					{
						// If C2 is 0, combinedHours stays 0 and the result is 0. For example,
						// C2=10, C3=6 and 5 to accrue give perHour .5 and combined 16; doubled
						// that is 32, which is at least 15, so the result is .5*16*2=16.
						decimal perHour = 0;
						decimal combinedHours = 0;
						if (AvgHoursWorkedPerWeek != 0)
						{
							perHour = aboutToAccrue / AvgHoursWorkedPerWeek;
							combinedHours = AvgHoursWorkedPerWeek + IntrHoursWorkedPerWeek;
							combinedHours = combinedHours > 20 ? 20 : combinedHours;
						}

						if (combinedHours * 2 >= 15)
						{
							aboutToAccrue = perHour * combinedHours * 2; // times 2 because we're only 
																		 // accruing 1/2 an hour instead of 1.
						}
						else
						{
							aboutToAccrue = 0;
						}
					}
				}

				// Decimal.Round rounds to the nearest whole hour, with halves going to the even
				// number. Custom1 and Custom3 amounts are left unrounded.
				if ((BaseVACptoTypes.Contains(code.type) && PTOTypes.Custom1 != code.type) ||
					BaseSICKptoTypes.Contains(code.type))
				{
					aboutToAccrue = Decimal.Round(aboutToAccrue);
				}
			}
			catch (Exception e)
			{
				MakeAlert("Customization Failure", this.Name + " encountered an error attempting to alter Accrual for emp:" + empid + " for code:" + ptocode,
					"HIGH", e, scon);
			}
			return aboutToAccrue;
		}

		private void CreateAccrualTransaction(string empid, string desttypeid, decimal hours, SqlConnection scon)
		{
			try
			{
				// The balance type is passed as the parameter name, so the same stored procedure
				// sets either C2 or C3.
				SqlCommand scomm = new SqlCommand("ptoupdatetemppto", scon);
				scomm.CommandType = System.Data.CommandType.StoredProcedure;
				scomm.Parameters.AddWithValue("@empid", empid);
				scomm.Parameters.AddWithValue("@" + desttypeid, hours);
				scomm.ExecuteNonQuery();
			}
			catch (Exception ex1)
			{
				// Failures never reach the caller. They go to the disk log unless the
				// NoDiskLogging setting parses as true, and they always raise a HIGH alert.
				bool noDiskLogging = false;
				if (!bool.TryParse(Utils.GetPTOSetting("NoDiskLogging", scon), out noDiskLogging))
					noDiskLogging = false;

				if (!noDiskLogging)
					Logger.WriteToLog("error attempting to update " + empid + " " + desttypeid + " balance to " + hours + " in AC Moore Custom module.", ex1);
				MakeAlert("Customization Error", "Error updating " + empid + " " + desttypeid + " balance to " + hours + ".  Avg Week calculation may be suspect.", "HIGH", ex1, scon);
			}
		}

		#region Employee Data Methods
		/// <summary>
		/// A missing employee or an unparsable string gives 0. All these helpers read currentEmpId,
		/// so SetEmployeeCustomData must run first.
		/// </summary>
		decimal GetEmployeeBalance(string type)
		{
			decimal retVal = 0;
			try
			{
				string strVal = (string)htBalances[currentEmpId, type];
				decimal.TryParse(strVal, out retVal);
			}
			catch (Exception)
			{
				// do nothing
			}
			return retVal;
		}

		decimal GetEmployeeBegBalance(string type)
		{
			decimal retVal = 0;
			try
			{
				// Unlike GetEmployeeBalance this uses Parse, but the empty catch still turns a
				// missing or bad value into 0.
				retVal = decimal.Parse((string)htBegBalances[currentEmpId, type]);
			}
			catch { }
			return retVal;
		}

		string GetEmployeeStartDate()
		{
			return (string)htStartDate[currentEmpId];
		}

		string GetEmployeeAdjDate()
		{
			return (string)htAdjDate[currentEmpId];
		}

		string GetEmployeeLastC3AccrueDate()
		{
			return (string)htLastC3AccrueDate[currentEmpId];
		}

		bool GetEmployeeInactive()
		{
			bool retVal = false;
			try
			{
				// Any nonzero number means inactive; a missing or unparsable value means active.
				retVal = int.Parse((string)htInactive[currentEmpId]) == 0 ? false : true;
			}
			catch { }
			return retVal;
		}

		int GetEmpVacAcrlCnt()
		{
			int retVal = 0;
			// A missing key yields null, which fails TryParse and gives 0.
			if (!int.TryParse(((string)htEmpVacAcrlCnts[currentEmpId]), out retVal))
			{
				retVal = 0;
			}
			return retVal;
		}

		EmploymentType GetEmployeeType()
		{
			EmploymentType retVal = 0;
			try
			{
				// Enum.Parse accepts either a member name or a numeric string; anything else
				// leaves the enum value 0.
				retVal = (EmploymentType)Enum.Parse(typeof(EmploymentType), (string)htEmploymentType[currentEmpId]);
			}
			catch { }
			return retVal;
		}

		bool isGrandfatheredEmp()
		{
			return listGrandfatheredEmps.Contains(currentEmpId);
		}

		void GetEmployeeCustomData(SqlConnection scon, DateTime chkEndDate)
		{
			// The query returns one row per UPR00100 employee, with left joins for balances. trx
			// counts this year's VAC PTOAccrual rows (default 0), and trx2 finds the latest C3
			// accrual up to this year (default 1/1/1900).
			string cmdText = "Select emp.EMPLOYID, STRTDATE, BENADJDATE, EMPLOYMENTTYPE, isnull(trx.cnt, 0) as cnt, "
				+ "isnull(trx2.lastC3AccrueDate, '1/1/1900'), INACTIVE, pto.C2, pto.C3, pto.C1 "
				+ "FROM UPR00100 emp left join PTOEMPAV pto on emp.EMPLOYID = pto.EMPLOYID "
				+ "left join (select empid, count(*) as cnt from ptotransactionhistory where YEAR(transdate) = @year and ptotypeid = 'VAC' and transtype = 'PTOAccrual' GROUP BY empid) trx "
				+ "on trx.empid = emp.EMPLOYID "
				+ "left join (select empid, MAX(transdate) as LastC3AccrueDate from ptotransactionhistory where YEAR(transdate) <= @year and ptotypeid = 'C3' "
				+ "and transtype = 'PTOAccrual' GROUP BY empid) trx2 " 
				+ "on trx2.empid = emp.EMPLOYID ";

			htBalances = new HashDouble();
			htBegBalances = new HashDouble();
			htStartDate = new Hashtable();
			htAdjDate = new Hashtable();
			htLastC3AccrueDate = new Hashtable();
			htEmploymentType = new Hashtable();
			htEmpVacAcrlCnts = new Hashtable();
			htInactive = new Hashtable();
			listGrandfatheredEmps = new List<string>();

			SqlCommand scomm = new SqlCommand(cmdText, scon);
			scomm.Parameters.Clear();
			scomm.Parameters.AddWithValue("@year", chkEndDate.Year);
			scomm.CommandTimeout = 300;

			using (GSSqlDataReader sdr = (GSSqlDataReader)scomm.ExecuteReader())
			{
				while (sdr.Read())
				{
					// Ids are trimmed before use as keys, and Hashtable.Add throws on a duplicate,
					// so a repeated employee id aborts the load.
					string employeeid = sdr.GetString(0).Trim();
					htStartDate.Add(employeeid, sdr.GetString(1));
					htAdjDate.Add(employeeid, sdr.GetString(2));
					htEmploymentType.Add(employeeid, sdr.GetString(3));
					htEmpVacAcrlCnts.Add(employeeid, sdr.GetString(4));
					htLastC3AccrueDate.Add(employeeid, sdr.GetString(5));
					htInactive.Add(employeeid, sdr.GetString(6));

					// these are new balances the customization uses 
					htBalances.Add(employeeid, BaseAvgWeekType, sdr.GetString(7));
					htBalances.Add(employeeid, IntrAvgWeekType, sdr.GetString(8));
					htBalances.Add(employeeid, BaseAcctVacType, sdr.GetString(9));

					// these are the original balances before any real padding
					htBegBalances.Add(employeeid, BaseAvgWeekType, sdr.GetString(7));
					htBegBalances.Add(employeeid, IntrAvgWeekType, sdr.GetString(8));
					htBegBalances.Add(employeeid, BaseAcctVacType, sdr.GetString(9));
				}
			}

			// An employee is grandfathered when assigned a VAC code that is linked to emptypeid 3
			// or 4 and to neither 1 nor 2.
			cmdText = "Select empid from ptoempcodes where codeid in (Select codeid from ptocodes where typeid = 'VAC') "
				+ "and codeid in (Select codeid from ptoemptypecodes where emptypeid in (3,4)) "
				+ "and not(codeid in (select codeid from ptoemptypecodes where emptypeid in (1,2)))";

			scomm.CommandText = cmdText;
			scomm.Parameters.Clear();

			using (GSSqlDataReader sdr = (GSSqlDataReader)scomm.ExecuteReader())
			{
				while (sdr.Read())
				{
					listGrandfatheredEmps.Add(sdr.GetString(0));
				}
			}

		}

		private void SetEmployeeCustomData(string empid, DateTime chkEndDate, SqlConnection scon)
		{
			// The load runs once per RegisterSupport cycle, using the first caller's check end
			// date for @year. Every later employee in the run shares that snapshot.
			if (!gotCustomData)
			{
				GetEmployeeCustomData(scon, chkEndDate);
				PTOcodes = ProPTOCalculator.GetPTOCodes(scon);
				gotCustomData = true;
			}

			currentEmpId = empid;
		}
		#endregion
	}
}
