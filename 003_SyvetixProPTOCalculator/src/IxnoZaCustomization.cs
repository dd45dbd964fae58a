/*
 * For company 500, computes an employee's average hours per week from posted payroll lines in the
 * year before a check date, then divides that average by 8. It sums the hours of each pay period
 * whose work code is eligible for the given PTO code and estimates the weeks each period covers.
 * It returns 0 when no weeks are counted and -1 after any exception, which is logged.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    public class IxnoZaCustomization : ICustomPTO
    {
        public override string Name
        {
            get { return "IxnoZa ElroLix's Customization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            return companyid == 500;
        }

        public override Decimal CalculateCustomAverageHoursPerWeek(string empid, string codeid, DateTime collectionStartDate, DateTime checkDate, SqlConnection scon1)
        {
            try
            {
                // Single quotes are doubled because this code id is pasted straight into the two
                // inline queries below. A null code id becomes an empty string.
                string safeCodeId = (codeid ?? "").Replace("'", "''");
                decimal weeks = (decimal)Syvetix.SqlUtils.ExecuteScalar("select top 1 earnamount2 from ptoschedules where codeid = '" + safeCodeId + "'", scon1);
                string weekspan = Syvetix.SqlUtils.ExecuteAndGetString("select top 1 earnspan2 from ptoschedules where codeid = '" + safeCodeId + "'", scon1);

                // The window covers the full year ending on the check date, with both ends
                // inclusive in the query.
                DateTime datebegin = checkDate.AddYears(-1);
                DateTime dateend = checkDate;

                SqlCommand sc = new SqlCommand();
                sc.Connection = scon1;
                // Rows are grouped into one row per check and pay period. Before the fixed cutoff
                // date a period counts as 2 weeks if its REG hours exceed 40, else as 1 week.
                // After the cutoff it counts as days divided by 7, and because DATEDIFF returns an
                // integer this division truncates. For example, a 14-day period gives 2 weeks and
                // a 10-day period gives 1.
                sc.CommandText = @"Select Sum(totHours) as tHours, sum(numwks) as numweeks FROM (
                                    Select *, (CASE WHEN TRXENDDT < '2008/09/22' THEN (CASE WHEN regHours > 40.0 THEN 2 ELSE 1 END) ELSE (DATEDIFF(day,TRXBEGDT,TRXENDDT)+1)/7 END) as numwks, 
                                    DATEDIFF(day,TRXBEGDT,TRXENDDT)+1 as rawdays
                                    FROM (
                                    select EMPLOYID, CHEKDATE, TRXBEGDT, TRXENDDT, SUM(UNTSTOPY) as totHours, 
                                    SUM(CASE WHEN PAYROLCD = 'REG' THEN UNTSTOPY ELSE 0 END) as regHours
                                    FROM UPR30300 where 
                                    EMPLOYID = @empid
                                    and CHEKDATE >= @begdate and CHEKDATE <= @enddate 
                                    and PAYROLCD in (Select workcode from ptoeligibleworkcodes where ptocodeid = @codeid)
                                    Group by EMPLOYID, CHEKDATE, TRXBEGDT, TRXENDDT
                                    ) dat ) dat2";
                sc.Parameters.AddWithValue("@codeid", codeid);
                sc.Parameters.AddWithValue("@empid", empid);
                sc.Parameters.AddWithValue("@begdate", datebegin);
                sc.Parameters.AddWithValue("@enddate", dateend);
                using (GSSqlDataReader gs = (GSSqlDataReader)sc.ExecuteReader())
                {
                    // The outer query is a bare aggregate, so it returns a single row of totals.
                    gs.Read();
                    Decimal totalHoursWorked = gs.GetDecimal(0);
                    Decimal totalWeeksWorked = gs.GetDecimal(1);
                    
                    // Zero weeks can occur when rows exist but every post-cutoff period is shorter
                    // than 7 days, which the truncating division turns into 0 weeks.
                    if (totalWeeksWorked == 0)
                    {
                        Logger.WriteToLog("Found no actual transactions for employee #" + empid + ", so their average hours worked will be 0.");
                        return 0;
                    }

                    Decimal hoursPerWeek = totalHoursWorked / totalWeeksWorked;

                    Logger.WriteToLog("Avg Hours/wk for " + empid + "'s checks with checkdates from " + datebegin + " to " + dateend + " is " + totalHoursWorked + " hours divided by (" + totalWeeksWorked + " weeks worked) = " + hoursPerWeek);
                    // Example: 80 hours over 2 weeks gives 40 per week, which is returned as 5.
                    return hoursPerWeek / 8; // convert this to days!
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, "Error while doing avg hours per week customization logic for " + empid);
            }
            // Reached only after an exception, so -1 marks a failure and stays distinct from the
            // logged zero-hours result.
            return -1;
        }
    }
}
