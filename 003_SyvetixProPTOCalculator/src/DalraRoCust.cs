/*
 * Customizes PTO calculation for one company. Hours accrued under PER codes move into the C1 type
 * in 40-hour blocks, or as the whole balance for employees whose SUTA state is CA. Accrual history
 * is stamped with each employee's payroll end date, and the PER or C2 maximum drops to zero after
 * a year with no accrual. Each override first loads the PER and C2 code lists and a per-employee
 * cache of dates and balances, then reads and updates that cache. CreateEditTransaction writes
 * balances and mirrors them in htBalances, so later moves in a run see earlier ones.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using Syvetix.CollectionsEx;

namespace Syvetix.ProPTO.Calculator
{

	/// <summary>
	/// DalraRo Customization
	/// </summary>
	public class DalraRoCust :	ICustomPTO
	{
		#region Member Variables

		/// <summary>
		/// The code lists stay null until GetPERCodes and GetC2Codes fill them once, so every
		/// override loads them before any lookup.
		/// </summary>
		ArrayList PERcodes;
		bool gotPERCodes;

		ArrayList C2codes;
		bool gotC2Codes;
		
		/// <summary>
		/// Type ids double as the second key into htBalances and, with an @ prefix, as the stored
		/// procedure parameter name in CreateEditTransaction.
		/// </summary>
		const string HourlyAccrualType = "PER";
		const string HourlyIssuedType = "C1";
		const string StaffType = "VAC";
		const string TuitionType = "C2";

		/// <summary>
		/// Cached balance per employee and type id, advanced by each edit transaction so it matches
		/// the value last written.
		/// </summary>
		HashDouble htBalances;

		/// <summary>
		/// Date caches keyed by employee id; a missing or unparsable date is stored as
		/// SqlUtils.DateMinValue, which the overrides test for. The last-accrual tables are also
		/// updated during the run, so AlterMaxRule sees current dates.
		/// </summary>
		Hashtable htHireDates;
		Hashtable htAdjHireDates;
		Hashtable htFirst40hrEditDates;
		Hashtable htLastAccrualDates;
		Hashtable htLastC2AccrualDates;
		Hashtable htPayrollStrDates;
		Hashtable htPayrollEndDates;
		List<string> CAEmps;

		bool gotEmpData;

		#endregion

		#region Constants
		/// <summary>
		/// Block size for the non-CA move: the PER total is divided by this and floored to count
		/// whole blocks.
		/// </summary>
		private const decimal AccrualPeriod = 40;
		#endregion

		#region ICustomPTO Overrides

		public override string Name
		{
			get {return "DalraRoCustomization";}
		}

		/// <summary>
		/// Clears the employee-data and PER-code flags so the next override reloads them; only
		/// company 17633 is supported.
		/// </summary>
		public override bool RegisterSupport(string dbname, int companyid)
		{
			gotEmpData = false;
			gotPERCodes = false;
			return companyid==17633;
		}

		/// <summary>
		/// Sets CA employee accrual/balances and gets PER Codes
		/// </summary>
		/// <param name="aboutToAccrue"></param>
		/// <param name="ptocode"></param>
		/// <param name="empid"></param>
		/// <param name="collectionStart"></param>
		/// <param name="checkEndDate"></param>
		/// <param name="earnAmount1"></param>
		/// <param name="scon"></param>
		/// <returns></returns>
		public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
		{
			// These loads must precede the lookups below. The empid must be one of the loaded
			// rows, since a missing key yields null and the date and decimal casts then throw.
			if(!gotPERCodes)
			{
                GetPERCodes(scon);
			}

			if(!gotC2Codes)
			{
                GetC2Codes(scon);
			}

			if(!gotEmpData)
                GetEmployeeCustomData(scon);

			//State CA Accrual
			if(PERcodes.Contains(ptocode))
			{
				//Update last accrual date
				htLastAccrualDates[empid] = checkEndDate;

				//Check to see if they are a CA employee
				if(CAEmps.Contains(empid))
				{
					//If already issued once or balance + accrual>=40, move the whole balance
					if((DateTime)htFirst40hrEditDates[empid]!=SqlUtils.DateMinValue || aboutToAccrue + (decimal)htBalances[empid, HourlyAccrualType]>=40)
					{
						// CA case: once a first 40-hour edit date exists, or the total reaches 40,
						// the whole PER balance plus this accrual goes to C1. Example: balance 35
						// and accrual 12 move 47, editing PER to -12.
						decimal move = aboutToAccrue + (decimal)htBalances[empid, HourlyAccrualType];
						CreateEditTransaction(empid, HourlyIssuedType, move, scon);
						CreateEditTransaction(empid, HourlyAccrualType, -1*move, scon);
						// Only the first qualifying move is recorded, so every later PER accrual
						// for this employee moves in full regardless of size.
						if((DateTime)htFirst40hrEditDates[empid]==SqlUtils.DateMinValue)
							htFirst40hrEditDates[empid] = checkEndDate;
					}
				}
				else
				{
					if(aboutToAccrue + (decimal)htBalances[empid, HourlyAccrualType]>=40)
					{					
						// Non-CA case moves whole 40-hour blocks only. Example: balance 35 and
						// accrual 12 give 47 / 40 = 1.175, floored to 1, so 40 hours go to C1 and
						// PER is edited to -5.
						decimal totAccrualTemp = ((decimal) htBalances[empid, HourlyAccrualType] + aboutToAccrue)/AccrualPeriod;
						decimal totAccrual = Math.Floor(totAccrualTemp);
						decimal move = totAccrual * 40;
						CreateEditTransaction(empid, HourlyIssuedType, move, scon);
						CreateEditTransaction(empid, HourlyAccrualType, -1*move, scon);
					}
				}


				// The accrual is still returned in full, and the cached balance takes it too.
				htBalances[empid, HourlyAccrualType] = (decimal)htBalances[empid, HourlyAccrualType] + aboutToAccrue;
				// In the examples above the cached PER balance ends at 0 for the CA employee and 7
				// for the other: the edited balance plus this accrual.
				return aboutToAccrue;
			}

			// C2 accruals only refresh the date that AlterMaxRule checks; the amount is left to
			// the base behaviour.
			if(C2codes.Contains(ptocode))
			{
				//Update last accrual date
				htLastC2AccrualDates[empid] = checkEndDate;
			}

			return base.AlterActualHoursIssued (aboutToAccrue, ptocode, empid, collectionStart, checkEndDate, earnAmount1, scon);
		}

		/// <summary>
		/// Set Estimated Accrual dates to the payroll pay period end date
		/// </summary>
		/// <param name="empid"></param>
		/// <param name="curTransDate"></param>
		/// <param name="transtype"></param>
		/// <param name="type"></param>
		/// <param name="amount"></param>
		/// <param name="conn"></param>
		/// <returns></returns>
		public override DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type, decimal amount, SqlConnection conn) 
		{
			// Accrual history rows take the employee's latest eligible capture end date, or the
			// latest capture end over all employees when none exists. Other transaction types, and
			// a date still at the minimum, fall through to the base method, the latter after
			// logging.
			if(!gotPERCodes)
			{
                GetPERCodes(conn);
			}

			if(!gotC2Codes)
			{
                GetC2Codes(conn);
			}

			if(!gotEmpData)
                GetEmployeeCustomData(conn);

			switch(transtype)
			{
				case "PTOAccrual":
					DateTime endDate = (DateTime)htPayrollEndDates[empid];
					if(endDate==SqlUtils.DateMinValue)
					{
						Syvetix.GSUtils.Logger.WriteToLog("Error attempting to customized Accrual ransaction Dates, using current Date Time for " + empid);
					}
					else
					{
						return endDate;
					}
					break;
				default:
					break;
			}

			return base.CustomizeTransactionHistDates (empid, curTransDate, transtype, type, amount, conn);
		}

		/// <summary>
		/// Prevent Infrequent Accruals
		/// </summary>
		/// <param name="ti"></param>
		/// <param name="empid"></param>
		/// <param name="empClass"></param>
		/// <param name="hi"></param>
		/// <param name="mr"></param>
		/// <param name="scon"></param>
		public override void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, HireInfo hi, MaxRule mr, SqlConnection scon)
		{
			// Zeroes the maximum for PER or C2 when the last accrual of that type is over a year
			// before the employee's payroll start date, skipping the base rule.
			if(!gotPERCodes)
			{
                GetPERCodes(scon);
			}

			if(!gotC2Codes)
			{
                GetC2Codes(scon);
			}

			if(!gotEmpData)
                GetEmployeeCustomData(scon);

			if(ti.typeid=="PER")
			{
				//Look at last accrual and stop accrual if last payroll wasn't lest than 1 year ago
				DateTime lastAccrualDate = (DateTime) htLastAccrualDates[empid];

				if(lastAccrualDate.AddYears(1) < (DateTime) htPayrollStrDates[empid])
				{
					mr.maxAllowed = 0;
					return;
				}
			}

			if(ti.typeid==TuitionType)
            {
                if(((DateTime)htLastC2AccrualDates[empid]).AddYears(1) < (DateTime)htPayrollStrDates[empid])
				{
					mr.maxAllowed = 0;
					return;
				}
            }

			base.AlterMaxRule (ti, empid, empClass, hi, mr, scon);
		}

		#endregion
		
		#region Update Methods

		/// <summary>
		/// Get the PER Codes
		/// </summary>
		/// <param name="scon"></param>
		private void GetPERCodes(SqlConnection scon)
		{
			// The flag is set only after the reader finishes, so an exception leaves it false and
			// the next call retries.
			if(!gotPERCodes)
			{
				PERcodes = new ArrayList();

				SqlCommand cmd = new SqlCommand("Select codeid from ptocodes where typeid = 'PER'", scon);				
				SqlDataReader sdr = cmd.ExecuteReader();
				
				while(sdr.Read())
				{
					PERcodes.Add(sdr.GetString(0));
				}
				sdr.Close();

				gotPERCodes = true;
			}
		}

		/// <summary>
		/// Get the C2 codes
		/// </summary>
		/// <param name="scon"></param>
		private void GetC2Codes(SqlConnection scon)
		{
			if(!gotC2Codes)
			{
				C2codes = new ArrayList();

				SqlCommand cmd = new SqlCommand("Select codeid from ptocodes where typeid = 'C2'", scon);				
				SqlDataReader sdr = cmd.ExecuteReader();
				
				while(sdr.Read())
				{
					C2codes.Add(sdr.GetString(0));
				}
				sdr.Close();

				gotC2Codes = true;
			}
		}

		/// <summary>
		/// Get employee state data
		/// </summary>
		/// <param name="scon"></param>
		private void GetEmployeeCustomData(SqlConnection scon)
		{
			if(!gotEmpData)
			{
				// The flag is set before the query runs, so a query that throws is not retried by
				// later calls.
				gotEmpData = true;
				// One row per employee: balances, first C1 edit of 40 hours or more, last PER and
				// C2 accrual dates, and capture range over eligible work codes. A 1=1 join adds
				// the capture range over all employees as fallback. Column order fixes the indexes
				// read below.
				string csql = "Select emp.EMPLOYID, emp.STRTDATE, emp.BENADJDATE, emp.SUTASTAT, tmp40.firstissuedate, tmp.lastaccrualdate, tmp2.lastaccrualdate as lastC2accrualdate, pyrltmp.pyrlstrdate, pyrltmp.pyrlenddate, pto.PER, pto.C1, pto.VAC, pto.C2, transtemp.altStrDate, transtemp.altEndDate FROM UPR00100 emp left join PTOEMPAV pto on emp.EMPLOYID = pto.EMPLOYID left join (Select empid, MIN(transdate) as firstissuedate from ptotransactionhistory where transtype = 'PTOEdit' and ptotypeid = 'C1' and hours >= 40 GROUP BY empid) tmp40 on tmp40.empid = emp.EMPLOYID left join (Select empid, MAX(transdate) as lastaccrualdate from ptotransactionhistory where transtype = 'PTOAccrual' and ptotypeid = 'PER' GROUP BY empid) tmp on tmp.empid = emp.EMPLOYID left join (Select empid, MAX(transdate) as lastaccrualdate from ptotransactionhistory where transtype = 'PTOAccrual' and ptotypeid = 'C2' GROUP BY empid) tmp2 on tmp2.empid = emp.EMPLOYID left join (Select employeeid, MIN(transstartdate) as pyrlstrdate, MAX(transenddate) as pyrlenddate from ptocapture where workcode in (Select workcode from ptoeligibleworkcodes) GROUP BY employeeid) pyrltmp on pyrltmp.employeeid = emp.EMPLOYID left join (Select MIN(transstartdate) as altStrDate, MAX(transenddate) as altEndDate from ptocapture) transtemp on 1=1 ";
			
				htHireDates = new Hashtable();
				htAdjHireDates = new Hashtable();
				htFirst40hrEditDates = new Hashtable();
				htLastAccrualDates = new Hashtable();
				htLastC2AccrualDates = new Hashtable();
				htPayrollStrDates = new Hashtable();
				htPayrollEndDates = new Hashtable();
				CAEmps = new List<string>();

				htBalances = new HashDouble();
				
				SqlCommand cmd = new SqlCommand(csql, scon);
				
				//Run the first query
				using(GSSqlDataReader sdr = (GSSqlDataReader)cmd.ExecuteReader())
				{
					while(sdr.Read())
					{
						string empid = sdr.GetString(0);

						DateTime tdate = SqlUtils.DateMinValue;
						if(!DateTime.TryParse(sdr.GetString(1), out tdate))
							tdate = SqlUtils.DateMinValue;
						// Hashtable.Add throws ArgumentException on a repeated employee id, so the
						// query must return at most one row per employee.
						htHireDates.Add(empid, tdate);

						if(!DateTime.TryParse(sdr.GetString(2), out tdate))
							tdate = SqlUtils.DateMinValue;
						htAdjHireDates.Add(empid, tdate);

						if(sdr.GetString(3).Trim()=="CA")
							CAEmps.Add(empid);

						if(!DateTime.TryParse(sdr.GetString(4), out tdate))
							tdate = SqlUtils.DateMinValue;
						htFirst40hrEditDates.Add(empid, tdate);

						if(!DateTime.TryParse(sdr.GetString(5), out tdate))
							tdate = SqlUtils.DateMinValue;
						htLastAccrualDates.Add(empid, tdate);

						if(!DateTime.TryParse(sdr.GetString(6), out tdate))
							tdate = SqlUtils.DateMinValue;
						htLastC2AccrualDates.Add(empid, tdate);

						// Payroll start and end fall back to the all-employee capture range in
						// columns 13 and 14 before DateMinValue.
						if(!DateTime.TryParse(sdr.GetString(7), out tdate))
						{
							if(!DateTime.TryParse(sdr.GetString(13), out tdate))
								tdate = SqlUtils.DateMinValue;
						}
						htPayrollStrDates.Add(empid, tdate);

						if(!DateTime.TryParse(sdr.GetString(8), out tdate))
						{
							if(!DateTime.TryParse(sdr.GetString(14), out tdate))
								tdate = SqlUtils.DateMinValue;
						}
						htPayrollEndDates.Add(empid, tdate);

						// A balance that does not parse stays 0, since TryParse sets its out value
						// to 0 on failure.
						decimal balance = 0;
						decimal.TryParse(sdr.GetString(9), out balance);
						htBalances.Add(empid, HourlyAccrualType, balance);

						balance = 0;
						decimal.TryParse(sdr.GetString(10), out balance);
						htBalances.Add(empid, HourlyIssuedType, balance);

						balance = 0;
						decimal.TryParse(sdr.GetString(11), out balance);
						htBalances.Add(empid, StaffType, balance);

						balance = 0;
						decimal.TryParse(sdr.GetString(12), out balance);
						htBalances.Add(empid, TuitionType, balance);
					}
				}
			}
		}
	
		/// <summary>
		/// Create a balance edit transaction
		/// </summary>
		/// <param name="empid"></param>
		/// <param name="desttypeid"></param>
		/// <param name="hours"></param>
		/// <param name="scon"></param>
		private void CreateEditTransaction(string empid, string desttypeid, decimal hours, SqlConnection scon)
		{
			// Sends the absolute new balance, cached balance plus hours, under the @type parameter
			// rather than the delta. The cache changes only after the call returns, so a failed
			// call leaves the old value.
			SqlCommand cmd = new SqlCommand("ptoupdatetemppto", scon);

			cmd.CommandType = System.Data.CommandType.StoredProcedure;			
			cmd.Parameters.Add(cmd.CreateParameter());
			cmd.Parameters[0].ParameterName="@empid";
			cmd.Parameters[0].Value=empid;
			
			cmd.Parameters.Add(cmd.CreateParameter());
			cmd.Parameters[1].ParameterName="@" + desttypeid;
			decimal newBalance = (decimal)htBalances[empid, desttypeid] + hours;
			cmd.Parameters[1].Value=newBalance;

			cmd.ExecuteNonQuery();
			htBalances[empid, desttypeid] = newBalance;

		}
		#endregion

	}
}
