/*
 * Replaces the VAC maximum for employees in the FIRE, FSHIFT and FSD classes with a locked value
 * kept in ptoempspecific.d1, where 0 means no lock. AlterMaxRule reads the employee's balance,
 * stored max and total reductions. It finds this run's check period once per instance, and sets a
 * lock at the rule's max when the max-experience date falls inside that period while the balance
 * is above the max. An active lock sets maxAllowed to balance minus time used; otherwise the
 * stored max applies. GetLockMax and SetLockMax read and upsert the lock.
 */
using System;
using Syvetix.GSUtils;
using System.Data.SqlClient;

namespace Syvetix.ProPTO.Calculator
{
    public class NorroRoCustomization : ICustomPTO
    {
        /// <summary>
        /// Cached on the instance, so the check-period query is retried on later calls only until
        /// it first succeeds.
        /// </summary>
        private DateTime startdate = DateTime.MinValue, enddate = DateTime.MinValue;
        private bool gotDates = false;

        public override string Name
        {
            get
            {
                return "NorroRo Customization";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 3467)
            {
                return true;
            }
            return false;
        }

        public override void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, HireInfo hi, MaxRule mr, SqlConnection scon)
        {
            // The type test ignores case, but the class test below is exact, so "fire" or "FIRE "
            // leaves the rule unchanged.
            if (ti.typeid.ToUpper() != "VAC")
                return;
            // Whole-class test against each class in this string.
            if (Array.IndexOf("FIRE FSHIFT FSD".Split(' '), empClass) == -1)
                return;

            // The PTO type id is used as the column name, so PTOEMPAV holds a balance column per
            // type and PTOTEMP a max column per type.
            SqlCommand getavail = new SqlCommand("select " + ti.typeid + " from PTOEMPAV where employid = @empid", scon);
            getavail.Parameters.AddWithValue("@empid", empid);
            decimal currentBalance = 0;
            try
            {
                // If this fails, including when there is no row and the null cast throws, the
                // balance stays 0 and processing continues.
                currentBalance = (decimal)getavail.ExecuteScalar();
            }
            catch (Exception e)
            {
                Logger.WriteToLog("Could not determine current " + ti.typeid + " balance for '" + empid + "'.  Will not alter current custom Max rule for this employee.", e);
            }

            getavail = new SqlCommand("select " + ti.typeid + " from PTOTEMP where employid = @empid", scon);
            getavail.Parameters.AddWithValue("@empid", empid);
            decimal currentMax = 0;
            try
            {
                // Unlike the balance lookup, a failure here returns and leaves the incoming rule
                // untouched.
                currentMax = (decimal)getavail.ExecuteScalar();
            }
            catch (Exception e)
            {
                Logger.WriteToLog("Could not determine current " + ti.typeid + " balance for '" + empid + "'.  Will not alter current custom Max rule for this employee.", e);
                return;
            }

            getavail = new SqlCommand("select sum(hours) as totReduction from ptotemptransactionhistory where empid = @empid and transtype = 'PTOReduction' and ptotypeid = @type", scon);
            getavail.Parameters.AddWithValue("@empid", empid);
            getavail.Parameters.AddWithValue("@type", ti.typeid);
            decimal currentUsed = 0;
            try
            {
                // SUM over no rows gives DBNull, the cast throws, and used stays 0. The sign is
                // forced positive, so -24 becomes 24.
                currentUsed = (decimal)getavail.ExecuteScalar();
                currentUsed *= (currentUsed < 0) ? -1 : 1;
            }
            catch (Exception e)
            {
                Logger.WriteToLog("Could not determine current " + ti.typeid + " used for '" + empid + "', assuming no time used.", e);
            }

            if (!gotDates)
            {
                // Takes the start/end pair shared by the most ptocapture rows as this run's check
                // period. Ties go to whichever row the server returns first.
                getavail = new SqlCommand("Select top 1 TRANSSTARTDATE, TRANSENDDATE from (select TRANSSTARTDATE, TRANSENDDATE, COUNT(*) as CNT from ptocapture GROUP BY TRANSSTARTDATE, TRANSENDDATE) tmp order by CNT desc", scon);
                getavail.Parameters.Clear();
                try
                {
                    using (GSSqlDataReader dateReader = (GSSqlDataReader)getavail.ExecuteReader())
                    {
                        if (dateReader.Read())
                        {
                            startdate = dateReader.GetDate(0);
                            enddate = dateReader.GetDate(1);
                            gotDates = true;

                            Logger.WriteToLog("NorroRo Customization determined the Check transaction dates to be from " +
                                startdate.ToShortDateString() + " to " + enddate.ToShortDateString() + ".");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog("Could not determine the Check Dates for this PTOCalculate.  Can not alter current custom Max rule for " + empid + ".", ex);
                }
            }

            if (gotDates)
            {
                // A custom date takes its month and day in the period's start year. Any other date
                // is rolled forward a year at a time until it reaches that year, so a June 10
                // anniversary becomes June 10 of the start year.
                DateTime maxExpDate = hi.GetDateToUse(ti.MaxExpStartDateID, null, scon);

                if (ti.MaxExpStartDateID == PTODates.Custom)
                {
                    maxExpDate = new DateTime(startdate.Year, ti.MaxExpCustomDate.Month, ti.MaxExpCustomDate.Day);
                }
                while (maxExpDate.Year < startdate.Year)
                {
                    maxExpDate = maxExpDate.AddYears(1);
                }
                if ((maxExpDate >= startdate && maxExpDate <= enddate) && currentBalance > mr.maxAllowed)
                {
                    SetLockMax(empid,mr.maxAllowed, scon);
                }
            }
            // Read after any lock set above, so a lock created in this call is seen here.
            decimal lockMax = GetLockMax(empid, scon);

            if (lockMax != 0)
            {
                // A lock below the current max is stale. It is cleared when the balance is under
                // the max, and otherwise raised to the max: lock 120, max 160, balance 170 gives
                // lock 160. A failed write returns 0, which leaves no lock.
                if (lockMax < mr.maxAllowed)
                {
                    if (currentBalance < mr.maxAllowed)
                    {
                        lockMax = SetLockMax(empid, 0, scon);
                    }
                    else if (currentBalance >= mr.maxAllowed)
                    {
                        lockMax = SetLockMax(empid, mr.maxAllowed, scon);
                    }
                }
            }

            if (lockMax != 0)
            {
                // With lock 160 and balance 200, used 24 gives a max of 176. Used 50 gives 150,
                // which is below the lock, so the lock is cleared and the stored PTOTEMP max is
                // restored.
                if (currentBalance - currentUsed < lockMax)
                {
                    SetLockMax(empid, 0, scon);
                    mr.maxAllowed = currentMax;
                }
                else
                {
                    mr.maxAllowed = currentBalance - currentUsed;
                }
            }
            else
            {
                mr.maxAllowed = currentMax;
            }

        }

        /// <summary>
        /// A missing row or NULL d1 makes the read throw or fail to parse. That is logged and
        /// returned as 0, meaning no lock.
        /// </summary>
        private decimal GetLockMax(string empid, SqlConnection scon)
        {
            SqlCommand getMax = new SqlCommand();
            getMax.CommandText = "select d1 from ptoempspecific where empid = @empid";
            getMax.Connection = scon;
            getMax.Parameters.AddWithValue("@empid", empid);
            decimal prevLock = 0;
            try
            {
                prevLock = decimal.Parse(getMax.ExecuteScalar().ToString());
            }
            catch (Exception e)
            {
                Logger.WriteToLog("Could not get current custom maximum for '" + empid + "'.  Assuming 0 (zero).", e);
            }
            return prevLock;
        }
        /// <summary>
        /// Count(d1) skips NULLs, so an existing row whose d1 is NULL takes the insert path.
        /// Returns the value written, or 0 when the write fails, so the result is the lock now in
        /// force.
        /// </summary>
        private decimal SetLockMax(string empid, decimal lockMax, SqlConnection scon)
        {

            SqlCommand getCheckEmp = new SqlCommand("Select Count(d1) from ptoempspecific where empid = @empid", scon);
            getCheckEmp.Parameters.AddWithValue("@empid", empid);
            int empSpec = 0;
            try
            {
                // A failed count is swallowed, which leaves 0 and chooses the insert.
                empSpec = (int)getCheckEmp.ExecuteScalar();
            }
            catch { }

            if (empSpec > 0)
            {
                getCheckEmp.CommandText = "update ptoempspecific set d1 = @max where empid = @empid";
            }
            else
            {
                getCheckEmp.CommandText = "insert ptoempspecific (empid, d1) VALUES (@empid, @max)";
            }
            // The @empid parameter added for the count is reused by whichever statement runs.
            getCheckEmp.Parameters.AddWithValue("@max", lockMax);
            try
            {
                getCheckEmp.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error setting Custom Maximum Rule for '"+empid+"' to "+lockMax, ex);
                lockMax = 0;
            }

            return lockMax;
        }
    }
}
