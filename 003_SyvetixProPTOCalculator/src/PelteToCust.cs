/*
 * Customizes the PTO calculator for one company id in three ways: it patches capture data, redates
 * accrual history, and moves accumulator balances into accrual types at each anniversary.
 * InjectPTOCaptureEntries runs on its own, copying the most common salaried capture pattern onto
 * active salaried employees who have no capture rows. AlterActualHoursIssued first fills a
 * per-instance cache (employee balances and last accrual dates, accumulator code ids, all PTO
 * codes) and the static period dates. CustomizeTransactionHistDates reads that cache, so it relies
 * on an earlier AlterActualHoursIssued call. Cached balances are kept in step with the stored
 * procedure writes, so later postings carry correct absolute values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Collections;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{

    public class PelteToCust : ICustomPTO
    {
        #region Fields
        /// <summary>
        /// Parallel to PTOAccrualTypes by index: accumulator C1 pairs with VAC, C2 with SICK and C3
        /// with PER, which is how AlterActualHoursIssued finds where an accumulator balance goes.
        /// </summary>
        private static List<string> PTOAccumulatorTypes = new List<string>() { "C1", "C2", "C3" };
        private static List<string> PTOAccrualTypes = new List<string>() { "VAC", "SICK", "PER" };
        private static List<int> ExemptTypes = new List<int>() { 1 };

        /// <summary>
        /// Types of employees treated as non-exempt for purposes of PelteTo customization.
        /// </summary>
        /// <remarks>Hourly (5) and Temporary (6) are treated as non-exempt for right now.</remarks>
        private static List<int> NonExemptTypes = new List<int>() { 2, 3, 4
                                                                , 5, 6 };
        /// <summary>
        /// Lists every type for which EmployeeData keeps a balance and a last accrual date; a type
        /// string not listed here makes the Balances indexer throw.
        /// </summary>
        private static List<string> PTOTypes = new List<string>() { "VAC", "SICK", "PER",
                                                                  "FML", "FAM", "C1",
                                                                  "C2", "C3" };

        /// <summary>
        /// Static, so the period bounds found by one instance are seen by all; DateTime.MinValue
        /// means undetermined, and AlterActualHoursIssued then falls back to the dates it is given.
        /// </summary>
        private static DateTime transStart = DateTime.MinValue;
        private static DateTime transEnd = DateTime.MinValue;

        /// <summary>
        /// False until FillCachedData has loaded everything once; RegisterSupport resets it so each
        /// registration reloads the cache on next use.
        /// </summary>
        private bool cached;

        /// <summary>
        /// Cached data for employees
        /// </summary>
        private Dictionary<string, EmployeeData> EmpDat;
        /// <summary>
        /// Code ids whose PTO type is one of PTOAccumulatorTypes; only these codes take the
        /// balance-moving path in AlterActualHoursIssued.
        /// </summary>
        private List<string> PTOAccumulatorCodeIDs;
        /// <summary>
        /// All PTO codes by code id, copied from ProPTOCalculator.GetPTOCodes; indexing with an id
        /// that is not present throws, which AlterActualHoursIssued catches and reports.
        /// </summary>
        private Dictionary<string, PTOCode> PTOcodes;
        #endregion

        public override string Name
        {
            get
            {
                return "PelteToCustomization";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            // Clearing the flag forces FillCachedData to reload employees, codes and period dates
            // on the next AlterActualHoursIssued call.
            cached = false;
            return companyid == 16313;
        }

        /// <summary>
        /// To ensure full carryover - which implies non-zero minimum PTO balances from year to year, this must be true.
        /// </summary>
        public override bool DoPartialCarryOver
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Create capture records for Salaried employees Off leave.  
        /// These records are injected with capture to make the system act as if a salary
        /// record were included in the automated downloaded to treat the employee properly
        /// </summary>
        public override void InjectPTOCaptureEntries(SqlConnection scon)
        {
            // Holds any failure from reading the template row so that the alert is raised only
            // after the reader is closed.
            Exception err = null;


            // Employees are gathered first and inserted afterwards, because the reader must be
            // closed before the same connection can run the inserts.
            List<List<String>> noTransEmps = new List<List<String>>();

            string salaryHiWorkCode = string.Empty;
            decimal sdays = 0, sweeks = 0, shours = 0;

            DateTime currDate = DateTime.Now;
            DateTime transperiodstart = currDate.Date, transperiodend = currDate.Date;

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = scon;
                //This query looks for the most common work code for Salaried employees
                cmd.CommandText = "Select top 1 * from (Select employeeclassid, workcode, max(daysworked) as daysworked, max(weeksworked) as weeksworked, max(hours) as hours, MIN(transstartdate) as transstartdate, MAX(transenddate) as transenddate, COUNT(employeeID) as cnt from (Select employeeid, employeeclassid, workcode, sum(daysworked) as daysworked, sum(weeksworked) as weeksworked, sum(hours) as hours, MIN(transstartdate) as transstartdate, MAX(transenddate) as transenddate from ptocapture where employeeclassid = @empclass GROUP BY employeeid, employeeclassid, workcode) t GROUP BY employeeclassid, workcode) t2 order by cnt desc";
                // The inner query sums days, weeks and hours per salaried employee and work code.
                // The outer query groups by work code, keeping the largest sums, the widest date
                // span and the number of employees, and the top row is the work code shared by the
                // most employees. Example: if 30 employees carry one work code and 2 carry
                // another, the first code's totals become the template.
                cmd.Parameters.AddWithValue("@empclass", "SALARY");

                using (SqlDataReader sdr = cmd.ExecuteReader())
                {
                    // With no salaried capture rows there is no template, so nothing is inserted.
                    if (sdr.Read())
                    {
                        try
                        {
                            //pull most common work code for salaried employees as the record to emulate
                            salaryHiWorkCode = sdr.GetString(1);
                            sdays = sdr.GetDecimal(2);
                            sweeks = sdr.GetDecimal(3);
                            shours = sdr.GetDecimal(4);
                            transperiodstart = sdr.GetDateTime(5).Date;
                            transperiodend = sdr.GetDateTime(6).Date;
                        }
                        catch (Exception ex)
                        {
                            err = ex;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                if (err != null)
                {
                    MakeAlert("Customization Error", "Error creating salary template transaction for creating faux PTO capture entries for Salaried employees on unpaid leave.  If this is not a calculate for salaried employees, or no employees are on unpaid leave for this transaction period this error can be ignored.", "MEDIUM", err, scon);
                    return;
                }



                //find all Salaried Employees with no capture record
                cmd.CommandText = "Select distinct emp.EMPLOYID, emp.EMPLOYMENTTYPE, emp.STRTDATE, emp.BENADJDATE from UPR00100 emp left join ptocapture cap on emp.EMPLOYID = cap.employeeid where emp.INACTIVE = 0 and emp.EMPLCLAS = @empclass and cap.employeeid is null";


                // The left join with a null capture id keeps only active SALARY employees from
                // UPR00100 who have no ptocapture row at all; each one's id, employment type,
                // start date and benefit-adjusted date are stored as text.
                using (SqlDataReader sdr = cmd.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        List<String> rec = new List<string>();

                        rec.Add(sdr.GetString(0));
                        // Employment type is read as a 16-bit integer and later parsed back into
                        // the int parameter.
                        rec.Add(sdr.GetInt16(1).ToString());
                        rec.Add(sdr.GetDateTime(2).ToShortDateString());
                        rec.Add(sdr.GetDateTime(3).ToShortDateString());

                        noTransEmps.Add(rec);
                    }
                }

                //insert capture records for each salaried employee missing capture

                cmd.CommandText = "insert into ptocapture (employeeid, employeeclassid, emptypeid, workcode, startdate, adjustedstartdate, daysworked, weeksworked, hours, transstartdate, transenddate, updated) VALUES(@empid, @empclass, @emptype, @workcode, @hiredate, @adjhiredate, @days, @weeks, @hours, @trxstart, @trxend, 1)";
                // Clearing drops the @empclass added for the first query, so it is added again
                // along with the shared template values; the four per-employee parameters are
                // declared without values and set inside the loop.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@empclass", "SALARY");
                cmd.Parameters.AddWithValue("@workcode", salaryHiWorkCode);
                cmd.Parameters.AddWithValue("@days", sdays);
                cmd.Parameters.AddWithValue("@weeks", sweeks);
                cmd.Parameters.AddWithValue("@hours", shours);
                cmd.Parameters.AddWithValue("@trxstart", transperiodstart);
                cmd.Parameters.AddWithValue("@trxend", transperiodend);
                //these parameters will be replaced by values from list.
                cmd.Parameters.Add("@empid", SqlDbType.VarChar, 15);
                cmd.Parameters.Add("@emptype", SqlDbType.Int);
                cmd.Parameters.Add("@hiredate", SqlDbType.DateTime);
                cmd.Parameters.Add("@adjhiredate", SqlDbType.DateTime);

                // Each employee gets one row carrying the template work code, totals and period
                // dates plus their own id, type and hire dates, with updated set to 1.
                foreach (List<String> rec in noTransEmps)
                {
                    if (rec.Count >= 4)
                    {
                        cmd.Parameters["@empid"].Value = rec[0];
                        if (rec[1] != null && rec[1].Trim().Length > 0)
                        {
                            int outint = 0;
                            if (int.TryParse(rec[1], out outint))
                            {
                                cmd.Parameters["@emptype"].Value = outint;
                            }
                            else
                            {
                                cmd.Parameters["@emptype"].Value = null;
                            }
                        }
                        if (rec[2] != null && rec[2].Trim().Length > 0)
                        {
                            DateTime dummy = DateTime.Now.Date;

                            if (DateTime.TryParse(rec[2], out dummy))
                            {
                                cmd.Parameters["@hiredate"].Value = DateTime.Parse(rec[2]);
                            }
                            else
                            {
                                cmd.Parameters["@hiredate"].Value = null;
                            }
                        }
                        if (rec[3] != null && rec[3].Trim().Length > 0)
                        {
                            DateTime dummy = DateTime.Now.Date;

                            if (DateTime.TryParse(rec[3], out dummy))
                            {
                                cmd.Parameters["@adjhiredate"].Value = DateTime.Parse(rec[3]);
                            }
                            else
                            {
                                cmd.Parameters["@adjhiredate"].Value = null;
                            }
                        }

                        // A failed insert raises a HIGH alert for that employee, and the loop
                        // carries on with the rest.
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            MakeAlert("Customization Error", "Error creating salary entry for Salaried employee(" + rec[0] + "), who does not have transaction in the current payroll data.  This employee will not have had time accrued properly while on leave.", ProPTOCalculator.AlertPriority.HIGH.ToString(), ex, scon);
                        }
                    }
                    else
                    {
                        MakeAlert("Customization Error", "Error creating salary entry for Salaried employee(" + rec[0] + "), customization did not collect sufficient information to create salary entry.  This employee will not have had time accrued properly while on leave.", ProPTOCalculator.AlertPriority.HIGH.ToString(), null, scon);
                    }
                }
            }
        }

        /// <summary>
        /// Change the transaction date to reflect the End of the transaction period.
        /// Also do some accounting on the values used when arbitrating date-range pto activity.
        /// </summary>
        public override DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type, decimal amount, SqlConnection conn)
        {
            // carry-over, reduction and max adjustments only update the cached balance and keep their date
            switch (transtype)
            {
                case "CarryOverAdj":
                case "PTOReduction":
                case "MaxAdjustment":
                    // EmpDat is filled only by FillCachedData, so an AlterActualHoursIssued call
                    // must have run first; the key is the string EnumHelper gives for the type and
                    // must be one of PTOTypes.
                    if (EmpDat.ContainsKey(empid))
                    {
                        EmpDat[empid].Balances[EnumHelper.GetStringFromPTOType(type)] += amount;
                    }
                    return curTransDate;

                // Accruals are redated to the latest capture period end for the employee; each
                // failure keeps the incoming date and is both logged and raised as a MED alert.
                case "PTOAccrual":
                    {
                        string query = "select MAX(TRANSENDDATE) from ptocapture where EMPLOYEEID = @empid";

                        SqlCommand cmd = new SqlCommand(query, conn);
                        cmd.Parameters.AddWithValue("@empid", empid);

                        object obj = cmd.ExecuteScalar();

                        if (obj == null)
                        {
                            Logger.WriteToLog("Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), no capture data available.  Using standard Date (" + curTransDate + ")");
                            MakeAlert("Customization Alert", "Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), no capture data available.  Using standard Date (" + curTransDate + ")", "MED", null, conn);
                            return curTransDate;
                        }
                        else
                        {
                            DateTime answDate = DateTime.MinValue;
                            if (!DateTime.TryParse(obj.ToString(), out answDate))
                            {
                                Logger.WriteToLog("Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), capture data was corrupted (" + obj.ToString() + ").  Using standard Date (" + curTransDate + ")");
                                MakeAlert("Customization Alert", "Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), capture data was corrupted (" + obj.ToString() + ").  Using standard Date (" + curTransDate + ")", "MED", null, conn);
                                return curTransDate;
                            }

                            return answDate;
                        }
                    }
            }
            // Any other transaction type keeps its date and leaves the cache untouched.
            return curTransDate;
        }

        /// <summary>
        /// Ignore out of period accruals in last pay period, re-allocate monies erroneously accrued in C1 + C2.
        /// </summary>
        /// <returns>the amount that should be returned to the caller.</returns>
        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
        {
            // The amount passed in is returned unchanged on every path; the method's effect comes
            // from the stored procedure calls and the cache updates.
            decimal ReturnResult = aboutToAccrue;
            try
            {
                // Loads the cache only once per registration, so later calls reuse balances that
                // earlier calls have adjusted.
                FillCachedData(scon);
                // Period bounds from capture take precedence; the call's own dates are used only
                // when the capture dates could not be determined.
                DateTime calcstart = (transStart == DateTime.MinValue ? collectionStart : transStart);
                DateTime calcend = (transEnd == DateTime.MinValue ? checkEndDate : transEnd);
                //for accumulator codes of known employees: when the next anniversary falls within the calc range,
                //move the accumulator balance over to the matching accrual type
                if (PTOAccumulatorCodeIDs.Contains(ptocode) && EmpDat.ContainsKey(empid))
                {
                    PTOCode cod = PTOcodes[ptocode];
                    string destType = EnumHelper.GetStringFromPTOType(cod.type);
                    // destType is the code's accumulator type, e.g. C1, and srcType is the accrual
                    // type at the same index, e.g. VAC; the balance moves out of destType into
                    // srcType.
                    string srcType = PTOAccrualTypes[PTOAccumulatorTypes.IndexOf(destType)];

                    EmployeeData e = EmpDat[empid];

                    // Hire dates go in as short date strings built from the cached EmployeeData,
                    // and each of the code's modifiers is passed as a flag that is true when
                    // greater than zero.
                    DateTime nxdate = cod.GetStartDate(new HireInfo(empid, e.HireDate.ToShortDateString(), e.AdjHireDate.ToShortDateString(), e.Inactive, scon)
                                                                , collectionStart, (cod.earnmodifier > 0), (cod.usemodifier > 0), scon);
                    // prevdate keeps the first date, so the loop below always advances at least
                    // one year.
                    DateTime prevdate = nxdate;
                    TimeSpan diff = new TimeSpan(0);

                    // Steps by whole years to the first anniversary after the GetStartDate result
                    // that is not before calcstart. Example: a date in March of year Y with
                    // calcstart in June of Y+2 goes to March Y+1, then March Y+2 (still before
                    // June), then stops at March Y+3.
                    for (; nxdate < calcstart || nxdate <= prevdate; nxdate = nxdate.AddYears(1)) ;

                    if (e.LastAccrualDates.ContainsKey(destType))
                    {
                        // diff is calcstart minus the last PTOAccrual date for this accumulator
                        // type; it stays zero when no date was loaded, and zero fails the
                        // more-than-a-day tests below.
                        diff = calcstart.Subtract(e.LastAccrualDates[destType]);
                    }

                    // The move fires in two cases. The first is when the next anniversary lies
                    // inside the period. The second is when the last accumulator accrual is more
                    // than a day but under 366 days from calcstart and falls on or after nxdate
                    // minus one year, which itself is not after calcstart.
                    if (((calcstart <= nxdate && nxdate <= calcend)
                            || (((diff.TotalDays < -1.0 || diff.TotalDays > 1.0) && (diff.TotalDays < 366.0 && e.LastAccrualDates.ContainsKey(destType) && e.LastAccrualDates[destType] >= nxdate.AddYears(-1) && nxdate.AddYears(-1) <= calcstart)))))
                    {
                        // The amount includes what is about to accrue: a cached C1 of 12 with 3
                        // about to accrue gives 15.
                        decimal amt = EmpDat[empid].Balances[destType] + aboutToAccrue;


                        // Both postings run before the cache changes, because
                        // CreateAccrualTransaction writes the cached balance plus the hours as an
                        // absolute value. With the example above, a VAC of 40 is posted as 55 and
                        // C1 as -3, and the cache is then moved to match.
                        CreateAccrualTransaction(empid, srcType, amt, scon);
                        CreateAccrualTransaction(empid, destType, (-1 * amt), scon);

                        EmpDat[empid].Balances[srcType] += amt;
                        EmpDat[empid].Balances[destType] -= amt;


                        Logger.WriteToLog("Customization logic to alter hours fired for employee[" + empid + "] for ptocode[" + ptocode + "]");
                    }
                    else if (((diff.TotalDays < -1.0 || diff.TotalDays > 1.0) && (diff.TotalDays >= 366.0 && e.LastAccrualDates.ContainsKey(destType) && e.LastAccrualDates[destType] >= nxdate.AddYears(-1) && nxdate.AddYears(-1) <= calcstart)))
                    {
                        //The purpose of this block is to handle mid-year hires AFTER conversion date, but make the C1 - PER mismatch less visible, otherwise it will be visible on some period end reports.
                        decimal amt = EmpDat[empid].Balances[destType];

                        // This branch uses the same date test but with the last accrual 366 or
                        // more days back. A positive accumulator balance is posted as zero (the
                        // cached value minus itself) and cleared in the cache; a zero or negative
                        // balance is left alone.
                        if (amt > 0)
                        {
                            CreateAccrualTransaction(empid, destType, (-1 * amt), scon); //kill the rubbish balance
                            EmpDat[empid].Balances[destType] -= amt;
                        }
                    }
                }
                else
                {
                    Logger.WriteToLog("Customization logic to alter hours did not fire for employee[" + empid + "] for ptocode[" + ptocode + "]");

                    // Codes outside the accumulator path still add the amount to the cached
                    // balance of their type, so later absolute postings stay in step; an unknown
                    // ptocode throws on this lookup and ends in the catch below.
                    if (EmpDat.ContainsKey(empid))
                    {
                        PTOCode cod = PTOcodes[ptocode];

                        EmpDat[empid].Balances[EnumHelper.GetStringFromPTOType(cod.type)] += aboutToAccrue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing cache key, is logged and raised as a HIGH
                // alert, and the caller still receives the original amount.
                Logger.WriteToLog("Customization logic to alter hours failed for employee[" + empid + "] for ptocode[" + ptocode + "]", ex);

                MakeAlert("Customization Error", "Customization logic to alter hours failed for employee[" + empid + "] for ptocode[" + ptocode + "]", ProPTOCalculator.AlertPriority.HIGH.ToString(), ex, scon);
            }
            return ReturnResult;
        }

        #region private Methods
        private void CreateAccrualTransaction(string empid, string desttypeid, decimal hours, SqlConnection scon)
        {
            string updTransCmd = "ptoupdatetemppto";

            try
            {
                SqlCommand cmd = new SqlCommand(updTransCmd, scon);

                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@empid", empid);

                cmd.Parameters.AddWithValue("@" + desttypeid, EmpDat[empid].Balances[desttypeid] + hours);

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                Logger.WriteToLog("(Cust) failed to update temp transactions for [" + empid + "] adding " + hours + " hours to " + desttypeid + " balance.", ex);
                MakeAlert("Customization Error", "(Cust) failed to update temp transactions for [" + empid + "] adding " + hours + " hours to " + desttypeid + " balance.", ProPTOCalculator.AlertPriority.HIGH.ToString(), ex, scon);
            }
        }

        /// <summary>
        /// Loads every cache once, until cached is set: employees with their balances and last
        /// accrual dates, accumulator code ids, the PTO code table, and then the period bounds.
        /// </summary>
        private void FillCachedData(SqlConnection conn)
        {
            if (!cached)
            {
                FillEmployeeData(conn);
                FillPTOCodeData(conn);

                // Codes arrive in a Hashtable keyed by code id; keys are cast to string and values
                // to PTOCode, and a repeated key overwrites rather than throws.
                Hashtable usePTO = ProPTOCalculator.GetPTOCodes(conn);
                PTOcodes = new Dictionary<string, PTOCode>();

                foreach (string str in usePTO.Keys)
                {
                    if (PTOcodes.ContainsKey(str))
                    {
                        PTOcodes[str] = (PTOCode)usePTO[str];
                    }
                    else
                    {
                        PTOcodes.Add(str, (PTOCode)usePTO[str]);
                    }
                }

                //we need the dates of the pay period to determine is the next accrual is inside it or not.
                using (SqlCommand cmd = new SqlCommand("Select Min(transstartdate) from ptocapture", conn))
                {
                    // MIN and MAX over an empty ptocapture give NULL, which ExecuteScalar returns
                    // as DBNull; its empty text fails to parse, so the bound becomes
                    // DateTime.MinValue and a HIGH alert is raised.
                    if (!DateTime.TryParse(cmd.ExecuteScalar().ToString(), out transStart))
                    {
                        transStart = DateTime.MinValue.Date;
                        MakeAlert("Indeterminate Date", this.Name + ": Customization failed to determine Period start date from capture.", ProPTOCalculator.AlertPriority.HIGH.ToString(), null, conn);
                    }

                    cmd.CommandText = "Select Max(transenddate) from ptocapture";

                    if (!DateTime.TryParse(cmd.ExecuteScalar().ToString(), out transEnd))
                    {
                        transEnd = DateTime.MinValue.Date;
                        MakeAlert("Indeterminate Date", this.Name + ": Customization failed to determine Period end date from capture.", ProPTOCalculator.AlertPriority.HIGH.ToString(), null, conn);
                    }

                    // The flag is set even when a bound failed, so the lookup is not retried until
                    // RegisterSupport clears it.
                    cached = true;
                }
            }
        }

        /// <summary>
        /// Fill the list of accumulator codes whose balances get moved to the accrual types.
        /// </summary>
        /// <param name="conn"></param>
        private void FillPTOCodeData(SqlConnection conn)
        {
            // Rebuilt from scratch on each fill; the connection is opened here if it is not
            // already open, and it is left open.
            PTOAccumulatorCodeIDs = new List<string>();
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            // With no accumulator types the WHERE clause would be empty, so the query is skipped
            // and the list stays empty.
            if (PTOAccumulatorTypes.Count > 0)
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;
	                cmd.CommandText = "Select codeid from ptocodes where ";

	                for (int i = 0; i < PTOAccumulatorTypes.Count; i++)
	                {
	                    string t = PTOAccumulatorTypes[i];
	                    string p = "@typeid" + i;
	                    // Builds one OR term per type with a numbered parameter; e.g. three types
	                    // give typeid = @typeid0 or typeid = @typeid1 or typeid = @typeid2.
	                    cmd.CommandText = cmd.CommandText + (i > 0 ? "or " : "") + "typeid = " + p + " ";
	                    cmd.Parameters.AddWithValue(p, t);
	                    
	                }

	                using (SqlDataReader sdr = cmd.ExecuteReader())
	                {
	                    while (sdr.Read())
	                    {
	                        string code = sdr.GetString(sdr.GetOrdinal("codeid"));

	                        // A code id returned more than once is kept only once.
	                        if (!PTOAccumulatorCodeIDs.Contains(code))
	                        {
	                            PTOAccumulatorCodeIDs.Add(code);
	                        }

	                    }
	
	                }
                }
            }
        }

        /// <summary>
        /// Cache the data of interest for all employees for transaction history date work.
        /// </summary>
        private void FillEmployeeData(SqlConnection conn)
        {
            // Replaced wholesale on each fill, so cached balances from a previous load are
            // discarded.
            EmpDat = new Dictionary<string, EmployeeData>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            SqlCommand cmd = new SqlCommand();

            cmd.Connection = conn;

            // Includes inactive employees; the left join leaves the balance columns NULL for
            // employees with no PTOEMPAV row, and EmployeeData reads those as zero.
            cmd.CommandText = "Select emp.EMPLOYID, emp.EMPLCLAS, emp.EMPLOYMENTTYPE, emp.WKHRPRYR, emp.STRTDATE, emp.BENADJDATE, emp.INACTIVE, pto.VAC, pto.SICK, pto.PER, pto.FML, pto.FAM, pto.c1, pto.c2, pto.c3 from UPR00100 emp left join PTOEMPAV pto on emp.EMPLOYID = pto.EMPLOYID";

            // EmployeeData finds each value by the field's position in this list and uses that
            // position as the column ordinal. The list order must therefore match the SELECT
            // column order exactly, while the names need not match the column case (c1 versus C1).
            List<string> fieldslist = new List<string>();

            fieldslist.Add("EMPLOYID");
            fieldslist.Add("EMPLCLAS");
            fieldslist.Add("EMPLOYMENTTYPE");
            fieldslist.Add("WKHRPRYR");
            fieldslist.Add("STRTDATE");
            fieldslist.Add("BENADJDATE");
            fieldslist.Add("INACTIVE");
            fieldslist.Add("VAC");
            fieldslist.Add("SICK");
            fieldslist.Add("PER");
            fieldslist.Add("FML");
            fieldslist.Add("FAM");
            fieldslist.Add("C1");
            fieldslist.Add("C2");
            fieldslist.Add("C3");

            using (SqlDataReader sdr = cmd.ExecuteReader())
            {
                while (sdr.Read())
                {
                    //this is so x can be garbage yet used without compiler complaint.
                    string x = sdr.GetString(0).Trim(); //Just here to make sure to exclude empty id

                    EmployeeData data = new EmployeeData(sdr, fieldslist);

                    // A repeated employee id replaces the earlier entry, so the last row read
                    // wins.
                    if (EmpDat.ContainsKey(data.EmployeeID))
                    {
                        EmpDat[data.EmployeeID] = data;
                    }
                    else
                    {
                        EmpDat.Add(data.EmployeeID, data);
                    }
                }
            }

            // Runs after EmpDat is complete, because it only records dates for ids already
            // present.
            FillLastAccumulatorAccrueDates(conn);
        }

        /// <summary>
        /// This expensive data grab lets us know if we're crossing a year boundary with source accumulators.
        /// </summary>
        /// <param name="conn"></param>
        private void FillLastAccumulatorAccrueDates(SqlConnection conn)
        {
            // Runs one query per PTO type, eight in all, each returning the latest PTOAccrual
            // transaction date per employee for that type.
            foreach (string accumCode in PTOTypes)
            {
                SqlCommand cmd = new SqlCommand();

                cmd.Connection = conn;

                cmd.CommandText = "Select empid, Max(transdate) as LastAccrueDate from ptotransactionhistory where transtype = 'PTOAccrual' and ptotypeid = @typeid GROUP BY empid";

                cmd.Parameters.AddWithValue("@typeid", accumCode);

                using (SqlDataReader sdr = cmd.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        string empid = sdr.GetString(0).Trim();
                        DateTime accrDate = sdr.GetDateTime(1);

                        // History rows for ids that are not in EmpDat are skipped.
                        if (EmpDat.ContainsKey(empid))
                        {
                            // Keyed by the type string, e.g. C1, which is the key
                            // AlterActualHoursIssued looks up for an accumulator code.
                            EmpDat[empid].LastAccrualDates[accumCode] = accrDate;
                        }
                    }
                }
            }
        }
        #endregion private methods




        #region private structures

        /// <summary>
        /// This is a private structure representing the fields in the master record we are interested in
        /// It also holds currently tabulated data about like PTO balances.
        /// </summary>
        internal class EmployeeData
        {
            public string EmployeeID;
            public int HrsPerYear;
            public string EmployeeClass;
            public int EmploymentType;
            public bool Inactive;
            public DateTime HireDate;
            public DateTime AdjHireDate;
            /// <summary>
            /// Holds an entry for every PTOTypes value from construction on and is adjusted in
            /// place as transactions are posted.
            /// </summary>
            public Dictionary<string, decimal> Balances;
            /// <summary>
            /// Empty after construction; FillLastAccumulatorAccrueDates fills it with the latest
            /// PTOAccrual date per type.
            /// </summary>
            public Dictionary<string, DateTime> LastAccrualDates;

            /// <summary>
            /// Note: If you execute a query that does not return a value for a specific field it will throw.
            /// 
            /// This call could be used multiple times to map servaral different data sets
            /// </summary>
            /// <param name="sdr"></param>
            public EmployeeData(SqlDataReader sdr, List<string> fields)
            {
                // Each field is read only if its name is in the list, at the list position used as
                // the column ordinal, and fields not listed keep their defaults. The typed getters
                // throw on NULL in these columns, so only the balance columns are checked for
                // DBNull.
                string value = string.Empty;

                int index = -1;
                if ((index = fields.IndexOf("EMPLOYID")) != -1)
                {
                    value = sdr.GetString(index).Trim();
                    EmployeeID = value == null ? string.Empty : value;
                }
                index = -1;
                if ((index = fields.IndexOf("EMPLCLAS")) != -1)
                {
                    value = sdr.GetString(index);
                    EmployeeClass = value == null ? string.Empty : value;
                }
                index = -1;
                if ((index = fields.IndexOf("EMPLOYMENTTYPE")) != -1)
                {
                    // Employment type round-trips through text into an int, and -1 marks a failed
                    // parse.
                    short shortValue = sdr.GetInt16(index);
                    value = shortValue.ToString();
                    if (!int.TryParse(value, out EmploymentType))
                    {
                        EmploymentType = -1;
                    }
                }
                index = -1;
                if ((index = fields.IndexOf("WKHRPRYR")) != -1)
                {
                    // Hours per year falls back to 2080 when the parse fails.
                    value = sdr.GetInt16(index).ToString();
                    if (!int.TryParse(value, out HrsPerYear))
                    {
                        HrsPerYear = 2080;
                    }
                }
                index = -1;
                if ((index = fields.IndexOf("STRTDATE")) != -1)
                {
                    // Start and benefit-adjusted dates fall back to DateTime.MaxValue if the text
                    // round trip fails to parse.
                    DateTime dateValue = sdr.GetDateTime(index);
                    value = dateValue.ToString();
                    if (!DateTime.TryParse(value, out HireDate))
                    {
                        HireDate = DateTime.MaxValue;
                    }
                }
                index = -1;
                if ((index = fields.IndexOf("BENADJDATE")) != -1)
                {
                    value = sdr.GetDateTime(index).ToString();
                    if (!DateTime.TryParse(value, out AdjHireDate))
                    {
                        AdjHireDate = DateTime.MaxValue;
                    }
                }
                index = -1;
                if ((index = fields.IndexOf("INACTIVE")) != -1)
                {
                    // INACTIVE is read as a byte, and only the value 1 counts as inactive.
                    value = sdr.GetByte(index).ToString();
                    Inactive = (value == "1");
                }

                //Accumulator things-----------

                Balances = new Dictionary<string, decimal>();

                // Every PTO type gets a zero entry first, so a missing or NULL column still leaves
                // a usable balance; e.g. an employee without a PTOEMPAV row has all eight types at
                // 0.
                foreach (string field in PelteToCust.PTOTypes)
                {
                    Balances.Add(field, new decimal(0));
                    if ((index = fields.IndexOf(field)) != -1 && !sdr.IsDBNull(index))
                    {
                        value = sdr.GetDecimal(index).ToString();
                        decimal decValue = new decimal(0);
                        if (decimal.TryParse(value, out decValue))
                        {
                            Balances[field] = decValue;
                        }
                        else
                        {
                            Balances[field] = new decimal(0);
                        }
                    }
                }

                //Transaction History ----------
                LastAccrualDates = new Dictionary<string, DateTime>();
            }
        }

        #endregion
    }
}
