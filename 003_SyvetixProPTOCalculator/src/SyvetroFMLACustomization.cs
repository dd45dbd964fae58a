/*
 * Applies FMLA handling for company 15766. It resets the date range on eligible ptocapture rows,
 * replaces the max rule with hours worked in the 12 weeks before the last approval, and reshapes
 * FMLA accruals per employee. The accrual path reads two dates from EX010130 and a per-employee
 * flag from ptoempspecific, then combines four hour totals drawn from UPR30300, PTOEMPAV and
 * ptocapture. Entering or leaving FMLA flips that flag, so the next run takes a different branch.
 * The helpers run on the caller's connection and catch query failures instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    internal class SyvetroFMLACustomization : ICustomPTO
    {
        #region parent class stuffs
        public override string Name
        {
            get { return "SyvetroFMLA"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            return companyid == 15766;
        }

        /// <summary>
        /// Sets every ptocapture row with an eligible work code to one shared begin and end date,
        /// taken from the earliest start and the latest end among those rows.
        /// </summary>
        public override void InjectPTOCaptureEntries(SqlConnection scon)
        {
            try
            {
                // The connection is opened here if needed, because both readers and the update
                // below run on it.
                if (scon.State != ConnectionState.Open)
                    scon.Open();
                DateTime fromdate;
                DateTime enddate;
                SqlCommand sc = scon.CreateCommand();
                sc.CommandType = CommandType.Text;
                sc.CommandText = "Select MIN(transstartdate) from ptocapture where workcode in (select workcode from ptoeligibleworkcodes)";
                using (SqlDataReader sdr = sc.ExecuteReader())
                {
                    // If no rows match, MIN yields NULL and GetDateTime throws. The outer catch
                    // then logs the error and no update runs.
                    if (sdr.Read())
                        fromdate = sdr.GetDateTime(0);
                    else
                    {
                        Logger.WriteToLog("Unable to find a beginning transaction date... not gonna mess with their data..");
                        return;
                    }
                }
                // A fresh command is created for the second query because the first reader has
                // already been disposed.
                sc = scon.CreateCommand();
                sc.CommandType = CommandType.Text;
                sc.CommandText = "Select MAX(transenddate) from ptocapture where workcode in (select workcode from ptoeligibleworkcodes)";
                using (SqlDataReader sdr = sc.ExecuteReader())
                {
                    if (sdr.Read())
                        enddate = sdr.GetDateTime(0);
                    else
                    {
                        Logger.WriteToLog("Unable to find an ending transaction date... not gonna mess with their data..");
                        return;
                    }
                }

                TimeSpan ts = enddate.Subtract(fromdate);
                // ts.Days counts whole days. A span of 8 to 14 days is kept. Anything else, such
                // as 20 or 5 days, moves the start to 8 days before the end date.
                if (ts.Days > 14 || ts.Days < 8) // 1 week to 14 days.
                    fromdate = enddate.Subtract(TimeSpan.FromDays(8));
                // The second command object is reused here. The update has no per-row filter, so
                // all eligible capture rows get the same range.
                sc.CommandText = "Update ptocapture Set transstartdate = @begdate, transenddate = @enddate where workcode in (select workcode from ptoeligibleworkcodes)";
                sc.Parameters.Clear();
                sc.Parameters.AddWithValue("@begdate", fromdate);
                sc.Parameters.AddWithValue("@enddate", enddate);
                sc.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error occured while re-inserting PTO capture data", ex);
            }
        }

        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, Decimal earnAmount1, SqlConnection scon)
        {
            // The comparison is exact and case-sensitive, so any code other than "FMLA" returns
            // the accrual unchanged.
            if (ptocode != "FMLA")
            {
                Logger.WriteToLog("FMLA customization does not apply to ptocode(" + ptocode + ")");
                return aboutToAccrue;
            }

            // A failed date read yields DateTime.MaxValue, and no check end date is later than
            // that. As a result, a missing approval date keeps onFMLA false and a missing end date
            // keeps offFMLA false.
            DateTime LastFMLAapprovalDate = GetCustomDate(FMLACustomDates.LastApprovalDate, empid, scon);
            DateTime FMLAEndDate = GetCustomDate(FMLACustomDates.FMLAEndDate, empid, scon);

            bool currentlyOnFMLA = GetCustomFlag(empid, scon);
            // onFMLA requires the flag to be clear, and offFMLA requires it to be set, so at most
            // one of them can be true.
            bool onFMLA = !currentlyOnFMLA && checkEndDate > LastFMLAapprovalDate;
            bool offFMLA = currentlyOnFMLA && checkEndDate > FMLAEndDate;

            decimal FMLA_current = GetFMLACurrent(empid, scon);
            decimal FMLA_max = GetFMLAMax(empid, LastFMLAapprovalDate, scon);
            decimal FMLA_used = GetFMLAUsed(empid, checkEndDate, scon);
            decimal FMLA_current_used = GetFMLACurrentUsed(empid, scon);

            // This branch is taken exactly when onFMLA is true. Example: max 480, used 100,
            // current 200 and current used 16 give 480 - 100 - 200 + 16 = 196.
            if (!currentlyOnFMLA && onFMLA && !offFMLA)
            {
                Logger.WriteToLog("'" + empid + "' has max(" + FMLA_max + ") used(" + FMLA_used + ") current(" + FMLA_current + ") willuse(" + FMLA_current_used + ")\nThis employee is currently " + (currentlyOnFMLA ? "" : "not ") + "on FMLA.  His FMLA flag will be set.\nLastFMLAapprovalDate(" + LastFMLAapprovalDate.ToShortDateString() + ") FMLAEndDate(" + FMLAEndDate.ToShortDateString() + ")");
                this.SetCustomFlag(empid, true, scon);
                return FMLA_max - FMLA_used - FMLA_current + FMLA_current_used;
            }
            else if (currentlyOnFMLA || onFMLA)
            {
                if (offFMLA)
                {
                    Logger.WriteToLog("'" + empid + "' has max(" + FMLA_max + ") used(" + FMLA_used + ") current(" + FMLA_current + ") willuse(" + FMLA_current_used + ")\nThis employee is currently " + (currentlyOnFMLA ? "" : "not ") + "on FMLA.  His FMLA flag will be cleared.\nLastFMLAapprovalDate(" + LastFMLAapprovalDate.ToShortDateString() + ") FMLAEndDate(" + FMLAEndDate.ToShortDateString() + ")");
                    SetCustomFlag(empid, false, scon);
                    // Leaving FMLA returns the negative of the current balance plus the pending
                    // usage. For example, current 200 and current used 16 give -184.
                    return (-FMLA_current + FMLA_current_used);
                }
                else
                {
                    Logger.WriteToLog("'" + empid + "' has max(" + FMLA_max + ") used(" + FMLA_used + ") current(" + FMLA_current + ") willuse(" + FMLA_current_used + ")\nThis employee is currently " + (currentlyOnFMLA ? "" : "not ") + "on FMLA.\nLastFMLAapprovalDate(" + LastFMLAapprovalDate.ToShortDateString() + ") FMLAEndDate(" + FMLAEndDate.ToShortDateString() + ")");
                    return FMLA_max - FMLA_used - FMLA_current + FMLA_current_used;
                }
            }

            // The fall-through covers an unflagged employee whose check ends on or before the last
            // approval date, and it uses the same formula as entering FMLA.
            Logger.WriteToLog("'" + empid + "' has max(" + FMLA_max + ") used(" + FMLA_used + ") current(" + FMLA_current + ") willuse(" + FMLA_current_used + ")\nThis employee is currently " + (currentlyOnFMLA ? "" : "not ") + "on FMLA.\nLastFMLAapprovalDate(" + LastFMLAapprovalDate.ToShortDateString() + ") FMLAEndDate(" + FMLAEndDate.ToShortDateString() + ")");
            return FMLA_max - FMLA_used - FMLA_current + FMLA_current_used;
        }

        /// <summary>
        /// Only the employee's last approval date matters here. The type, class and hire arguments
        /// are ignored, and the maximum becomes the 12-week hours total.
        /// </summary>
        public override void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, HireInfo hi, MaxRule mr, SqlConnection scon)
        {
            DateTime LastFMLAapprovalDate = GetCustomDate(FMLACustomDates.LastApprovalDate, empid, scon);
            mr.maxAllowed = GetFMLAMax(empid, LastFMLAapprovalDate, scon);
        }
        #endregion parent class stuffs

        #region internal stuffz

        /// <summary>
        /// Picks the EX010130 column named by dateid. An unrecognized value returns MinValue, and a
        /// failed read returns MaxValue.
        /// </summary>
        private DateTime GetCustomDate(FMLACustomDates dateid, string empid, SqlConnection conn)
        {
            SqlCommand comm = new SqlCommand();
            comm.Connection = conn;
            switch (dateid)
            {
                case FMLACustomDates.LastApprovalDate:
                    comm.CommandText = "Select DATE1_I from EX010130 WHERE EMPID_I = @empid";
                    break;
                case FMLACustomDates.FMLAEndDate:
                    comm.CommandText = "Select DATE2_I from EX010130 WHERE EMPID_I = @empid";
                    break;
                default:
                    Logger.WriteToLog(dateid + " not recognized as a valid FMLACustomDate type.");
                    return DateTime.MinValue;
            }
            comm.Parameters.AddWithValue("@empid", empid);
            DateTime returnme;
            try
            {
                // If no row is found or the column is NULL, the cast throws, and the catch maps
                // that to MaxValue.
                returnme = (DateTime)comm.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error occured collecting " + dateid + " for '" + empid + "'", ex);
                returnme = DateTime.MaxValue;
            }
            return returnme;
        }

        private bool GetCustomFlag(string empid, SqlConnection conn)
        {
            SqlCommand comm = new SqlCommand("Select d1 from ptoempspecific where empid = @empid", conn);
            comm.Parameters.AddWithValue("@empid", empid);
            try
            {
                // The value is parsed from its string form, so only text such as "True" or "False"
                // succeeds. A missing row, a NULL, or a value like "1" throws and is treated as
                // false.
                return bool.Parse(comm.ExecuteScalar().ToString());
            }
            catch { return false; }
        }

        /// <summary>
        /// Writes the flag as an upsert: it counts the employee's rows, then updates or inserts. If
        /// the count fails, rowcount stays 0 and an insert is attempted.
        /// </summary>
        private void SetCustomFlag(string empid, bool val, SqlConnection conn)
        {

            SqlCommand comm = new SqlCommand("Select Count(*) from ptoempspecific where empid = @empid", conn);
            comm.Parameters.AddWithValue("@empid", empid);
            int rowcount = 0;
            try
            {
                rowcount = (int)comm.ExecuteScalar();
            }
            catch { }
            if (rowcount > 0)
                comm.CommandText = "Update ptoempspecific set d1 = @val where empid = @empid";
            else
                comm.CommandText = "Insert into ptoempspecific (empid, d1) VALUES(@empid,@val)";

            // The same command is reused, so @empid carries over from the count query and only
            // @val is added.
            comm.Parameters.AddWithValue("@val", val);
            try
            {
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Error setting Custom Flag to " + val + " for '" + empid + "'", ex);
            }
        }

        /// <summary>
        /// Sums payroll hours with FMLA-eligible work codes whose periods fall inside the window
        /// ending at FMLAstart. Work codes are trimmed on both sides before comparing. Any failure,
        /// including the NULL sum that the cast rejects, leaves the result at 0.
        /// </summary>
        private Decimal GetFMLAMax(string empid, DateTime FMLAstart, SqlConnection conn)
        {
            Decimal returnme = 0;
            string fmlaUsedQuery = "Select sum(UNTSTOPY) as hours from UPR30300 where EMPLOYID = @empid and TRXBEGDT >= @lastFMLAdate12 and TRXENDDT <= @lastFMLAdate and RTRIM(LTRIM(PAYROLCD)) in (Select RTRIM(LTRIM(workcode)) from ptoeligibleworkcodes where ptocodeid = 'FMLA')";

            SqlCommand comm = new SqlCommand(fmlaUsedQuery, conn);
            comm.Parameters.AddWithValue("@empid", empid);
            // Going back 84 days makes the window 12 weeks long.
            comm.Parameters.AddWithValue("@lastFMLAdate12", FMLAstart.AddDays(-84));
            comm.Parameters.AddWithValue("@lastFMLAdate", FMLAstart);
            try
            {
                returnme = (Decimal)comm.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Failed to get FMLA maximum for '" + empid + "' assuming zero.", ex);
            }
            return returnme;
        }
        /// <summary>
        /// Reads the employee's FML balance from PTOEMPAV. A missing row or a NULL makes the cast
        /// fail, and the result stays 0.
        /// </summary>
        private Decimal GetFMLACurrent(string empid, SqlConnection conn)
        {
            Decimal returnme = 0;
            string fmlaUsedQuery = "Select FML from PTOEMPAV where EMPLOYID = @empid";

            SqlCommand comm = new SqlCommand(fmlaUsedQuery, conn);
            comm.Parameters.AddWithValue("@empid", empid);
            try
            {
                returnme = (Decimal)comm.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Failed to get FMLA Current for '" + empid + "' assuming zero.", ex);
            }
            return returnme;
        }
        /// <summary>
        /// Sums hours on payroll codes of usage type 'FML' over the year ending at the check end
        /// date. A failure or empty sum yields 0.
        /// </summary>
        private Decimal GetFMLAUsed(string empid, DateTime checkEndDate, SqlConnection conn)
        {
            Decimal returnme = 0;
            string fmlaUsedQuery = "Select sum(UNTSTOPY) as hours from UPR30300 where EMPLOYID = @empid and TRXBEGDT >= @FMLAdate12 and TRXENDDT <= @FMLAdate and RTRIM(LTRIM(PAYROLCD)) in (Select RTRIM(LTRIM(workcode)) from ptousagecodes where ptotypeid = 'FML')";

            SqlCommand comm = new SqlCommand(fmlaUsedQuery, conn);
            comm.Parameters.AddWithValue("@empid", empid);
            comm.Parameters.AddWithValue("@FMLAdate12", checkEndDate.AddYears(-1));
            comm.Parameters.AddWithValue("@FMLAdate", checkEndDate);
            try
            {
                returnme = (Decimal)comm.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Failed to get FMLA used for '" + empid + "' from " + checkEndDate.AddYears(-1).ToShortDateString() + " to " + checkEndDate.ToShortDateString() + " assuming zero.", ex);
            }
            return returnme;
        }
        /// <summary>
        /// Sums every ptocapture row for the employee whose work code maps to usage type 'FML',
        /// with no date limit. A failure or empty sum yields 0.
        /// </summary>
        private Decimal GetFMLACurrentUsed(string empid, SqlConnection conn)
        {
            Decimal returnme = 0;
            string fmlaUsedQuery = "Select sum(hours) as hours from ptocapture where Employeeid = @empid and RTRIM(LTRIM(workcode)) in (Select RTRIM(LTRIM(workcode)) from ptousagecodes where ptotypeid = 'FML')";

            SqlCommand comm = new SqlCommand(fmlaUsedQuery, conn);
            comm.Parameters.AddWithValue("@empid", empid);
            try
            {
                returnme = (Decimal)comm.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Failed to get FMLA current used for '" + empid + "' from ptocapture, assuming zero.", ex);
            }
            return returnme;
        }

        #endregion internal stuffz

        /// <summary>
        /// Selects which EX010130 date column GetCustomDate reads: DATE1_I for the last approval or
        /// DATE2_I for the end date.
        /// </summary>
        private enum FMLACustomDates
        {
            LastApprovalDate,
            FMLAEndDate
        }
    }
}
