/*
 * Adjusts accruals and maximum-carry rules, active only for company id 16540.
 * AlterActualHoursIssued rescales the accrual of recent hires. AlterMaxRule loads two caches on
 * first use: VAC and SICK balances from PTOEMPAV, and usage hours per type summed from ptocapture.
 * When the current maximum is below the balance, it raises the maximum toward the balance less
 * that usage. RegisterSupport clears both cache flags, so the next AlterMaxRule reloads them.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

using Syvetix.GSUtils;
using Syvetix.ProPTO.APIs;
using Syvetix.ProPTO;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Customization for company #16540
    /// </summary>
    public class SouthwestCustomization : ICustomPTO
    {
        /// <summary>
        /// The caches load once per run; RegisterSupport resets both the balance flag and the
        /// reductions flag.
        /// </summary>
        bool gotTempReductions = false;
        /// <summary>
        /// Trimmed employee id, then PTO type id, mapped to the ptocapture hours whose workcode is
        /// a usage code.
        /// </summary>
        Dictionary<string, Dictionary<string, decimal>> Reductions;
        bool gotBalances = false;
        /// <summary>
        /// Trimmed employee id mapped to its VAC and SICK balances; null until CacheBalances first
        /// runs.
        /// </summary>
        Dictionary<string, Dictionary<string, decimal>> Balances = null;

        /// <summary>
        /// Gets the name of the customization.  For reporting purposes.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Lakeview Medical Group";
            }
        }

        #region ICustomPTO Members

        /// <summary>
        /// Registers the support.
        /// </summary>
        /// <param name="dbname">Name of the database.</param>
        /// <param name="companyid">The companyid from gsconfig.ini.</param>
        /// <returns>true if the customization supports this database</returns>
        public override bool RegisterSupport(string dbname, int companyid)
        {
            gotBalances = false;
            gotTempReductions = false;
            if (companyid == 16540)
                return true;

            return false;
        }

        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
        {
            // Takes the employee's HireInfo from UnusedTime.emphires and asks it for the adjusted
            // hire date for this code.
            HireInfo hi = (HireInfo)UnusedTime.emphires[empid];
            DateTime hiredate = hi.GetDateToUse(PTODates.AdjustedHireDate, ptocode, scon, true, false);
            // Employees hired before this collection period keep the calculator's amount.
            if (hiredate < collectionStart)
                return aboutToAccrue;

            // Day 16 of the check end date's month; hires before it also keep the normal amount.
            DateTime firstTwoWksEligThreshold = new DateTime(checkEndDate.Year, checkEndDate.Month, 16);
            if (hiredate < firstTwoWksEligThreshold) //all of the first two wks/full time employees are from HIRE07 and have been set properly.
                return aboutToAccrue;

            decimal earnAmount2 = 2;

            // The accrual per unit of earnAmount1 is scaled to 2 units. Example: aboutToAccrue of
            // 6 with earnAmount1 of 3 gives 2 per unit and returns 4.
            decimal oneweekhoursPerPP = aboutToAccrue / earnAmount1;

            return oneweekhoursPerPP * earnAmount2;
        }

        public override void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, HireInfo hi, MaxRule mr, SqlConnection scon)
        {
            string log = "Altering Maximum Rule for " + empid + "(" + ti.typeid + ")-";

            // Each cache loads only on its first call after RegisterSupport; later calls return at
            // once.
            CacheBalances(scon);
            CacheReductions(scon);

            // A missing employee or type counts as a zero balance, and likewise as zero reduction
            // below.
            decimal balance = 0;
            if (Balances.ContainsKey(empid))
            {
                Logger.WriteToLog("Found employee Balance List");
                if (Balances[empid].ContainsKey(ti.typeid))
                {
                    Logger.WriteToLog("Found employee Balance");
                    balance = Balances[empid][ti.typeid];
                }
            }
            log += "bal=" + balance;

            decimal reduction = 0;
            if (Reductions.ContainsKey(empid))
            {
                Logger.WriteToLog("Found employee Reductions List");
                if (Reductions[empid].ContainsKey(ti.typeid))
                {
                    Logger.WriteToLog("Found employee Reductions");
                    reduction = Reductions[empid][ti.typeid];
                }
            }
            log += " red=" + reduction;

            Logger.WriteToLog(log);

            // Example: maximum 40, balance 60 and reduction 15 give Math.Max(40, 45) = 45. With a
            // reduction of 30 the maximum stays 40.
            if (mr.maxAllowed < balance)
            {
                //Ok fine don't reduce the user's balance already taken, so don't go below their max
                mr.maxAllowed = Math.Max(mr.maxAllowed, balance - reduction);

                // The alert is written whenever this branch runs, even when Math.Max kept the old
                // maximum. MakeAlert logs its own errors instead of throwing.
                MakeAlert("Maximum Rule Adjustment", "Altered Maximum Rule for " + empid + " for type " + ti.typeid
                    + " to a max of " + mr.maxAllowed + "based on a balance of " + balance + " and reductions of " + reduction, "MED", null, scon);                                
            }
        }

        /// <summary>
        /// Sums hours of one transaction type for the employee from startdate up to but excluding
        /// enddate, counting only rows under 35 hours. It returns 0 when no row is read.
        /// </summary>
        private decimal SumPTOTransactions(string transtype, string empid, DateTime startdate, DateTime enddate, SqlConnection scon)
        {
            SqlCommand c1 = new SqlCommand("select sum(hours) from ptotransactionhistory where empid = @empid and transtype = @transtype and transdate >= @strtDate and transdate < @endDate and hours < 35", scon);
            c1.Parameters.AddWithValue("@empid", empid);
            c1.Parameters.AddWithValue("@transtype", transtype);
            c1.Parameters.AddWithValue("@strtDate", startdate);
            c1.Parameters.AddWithValue("@endDate", enddate);

            using (GSSqlDataReader dr1 = (GSSqlDataReader)c1.ExecuteReader())
                if (dr1.Read())
                    return dr1.GetDecimal(0);

            return 0;
        }

        private void CacheReductions(SqlConnection conn)
        {
            // The flag is set before the query, so a load that throws is not retried in this
            // instance and the dictionary stays as created.
            if (!gotTempReductions)
            {
                gotTempReductions = true;
                Reductions = new Dictionary<string, Dictionary<string, decimal>>();

                // Returns one row per employee and PTO type, holding the summed ptocapture hours
                // whose workcode appears in ptousagecodes.
                SqlCommand cmd = new SqlCommand("select employeeid, ptotypeid, sum(hours) as reduction from ptocapture c join ptousagecodes u on c.workcode = u.workcode group by employeeid, ptotypeid", conn);

                using (SqlDataReader r = cmd.ExecuteReader())
                {
	                while (r.Read())
	                {
                        string empid = r.GetString(r.GetOrdinal("employeeid")).Trim();
                        string typeid = r.GetString(r.GetOrdinal("ptotypeid")).Trim();
                        if (!Reductions.ContainsKey(empid))
                            Reductions.Add(empid, new Dictionary<string, decimal>());

                        Dictionary<string, decimal> temp = Reductions[empid];
                        decimal hours = r.GetDecimal(r.GetOrdinal("reduction"));
                        // After trimming, a later row for the same pair replaces the earlier value
                        // instead of adding to it.
                        if (!temp.ContainsKey(typeid))
                            temp.Add(typeid, hours);
                        else
                            temp[typeid] = hours;
	                }
                }
            }
        }

        private void CacheBalances(SqlConnection conn)
        {
            if (!gotBalances)
            {
                gotBalances = true;
                Balances = new Dictionary<string, Dictionary<string, decimal>>();

                // Each name serves as both a PTOEMPAV column and the type key stored for its
                // balance.
                string[] tocache = new string[] { "VAC", "SICK" };
                string querystr = "EMPLOYID, ";
                foreach (string s in tocache)
                    querystr = querystr + s + ", ";
                // Drops the trailing ", ", giving "EMPLOYID, VAC, SICK".
                querystr = querystr.Remove(querystr.Length - 2);

                using (SqlDataReader reader = new SqlCommand("select " + querystr + " from PTOEMPAV", conn).ExecuteReader())
                {
                    while (reader.Read())
                    {
                       string empid = reader.GetString(reader.GetOrdinal("EMPLOYID")).Trim();
                       if (!Balances.ContainsKey(empid))
                            Balances.Add(empid, new Dictionary<string, decimal>());
                       Dictionary<string, decimal> temp = Balances[empid];

                       foreach (string type in tocache)
                       {
                           decimal hours = reader.GetDecimal(reader.GetOrdinal(type));
                           if (!temp.ContainsKey(type))
	                            temp.Add(type, hours);
	                       else
	                            temp[type] = hours;
                       }

                       // Both keys exist here, because the loop above adds every type in tocache.
                       Logger.WriteToLog("PTO Balances for (" + empid + ") VAC:" + temp["VAC"] + " SICK:" + temp["SICK"]);
                    }
                }
            }
        }

        #endregion
    }
}
