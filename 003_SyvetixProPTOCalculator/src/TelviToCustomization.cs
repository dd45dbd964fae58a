using System;
using System.Data.SqlClient;

using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Customization for company #596
    /// </summary>
    public class TelviToCustomization : ICustomPTO
    {
        /// <summary>
        /// Gets the name of the customization.  For reporting purposes.
        /// </summary>
        public override string Name
        {
            get
            {
                return "TelviTo";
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
            if (companyid == 596)
                return true;

            return false;
        }

        /// <summary>
        /// Does custom logic to determine average hours per week.
        /// </summary>
        /// <remarks>
        /// Needed because the hours paid don't necessarily match the eligbility criteria.
        /// </remarks>
        /// <returns>-1 if not handled by this to allow the calculator to do its normal behavior.</returns>
        public override decimal CalculateCustomAverageHoursPerWeek(string empid, string codeid, DateTime collectionStartDate, DateTime checkDate, SqlConnection scon1)
        {
            try
            {
                // Quotes are doubled because codeid is concatenated into the SQL below rather than
                // passed as a parameter.
                string safeCodeid = (codeid ?? "").Replace("'", "''");
                decimal earnAmount2 = (decimal) SqlUtils.ExecuteScalar("select top 1 earnamount2 from ptoschedules where codeid = '" + safeCodeid + "'", scon1);
                string earnSpan2 = SqlUtils.ExecuteAndGetString("select top 1 earnspan2 from ptoschedules where codeid = '" + safeCodeid + "'", scon1);

                // The look-back is earnamount2 months, or that many years when the span is YEARS;
                // e.g. 1 YEARS gives 12 months. The decimal is truncated to a whole number.
                int nummonths = (int)earnAmount2 * ((earnSpan2 == "YEARS") ? 12 : 1);

                DateTime eligstart = checkDate.AddMonths(-nummonths);

                // Each row's week count is its inclusive day span divided by 7 with integer
                // division, so a 14-day period counts as 2 weeks and a 6-day period as 0.
                SqlCommand c1 = new SqlCommand("select Sum(UNTSTOPY), SUM(numwks) FROM (" +
                        " select UNTSTOPY, (DATEDIFF(day,hist.TRXBEGDT,TRXENDDT)+1)/7 as numwks" +
                        " from upr30300 hist join ptoeligibleworkcodes ele on hist.PAYROLCD = ele.workcode" +
                        " where ele.PTOcodeid= @codeid and hist.EMPLOYID = @empid and hist.CHEKDATE >= @begdate and hist.CHEKDATE <= @enddate" +
                        ") dat", scon1);

                c1.Parameters.AddWithValue("@codeid", codeid);
                c1.Parameters.AddWithValue("@empid", empid);
                c1.Parameters.AddWithValue("@begdate", eligstart);
                c1.Parameters.AddWithValue("@enddate", checkDate);

                using (GSSqlDataReader dr1 = (GSSqlDataReader)c1.ExecuteReader())
                {
                    dr1.Read();

                    // Both sums come back as DBNull when no rows match; the resulting exception is
                    // caught below and gives -1 rather than 0.
                    decimal hours = dr1.GetDecimal(0);
                    decimal numwks = dr1.GetDecimal(1);
                    if (numwks == 0)
                    {
                        Logger.WriteToLog("Found no actual transactions for employee #" + empid + ", so their average hours worked will be 0.");
                        return 0;
                    }

                    decimal avghrswk = (decimal)hours / numwks;

                    Logger.WriteToLog("Avg Hours/wk for " + empid + "'s checks with checkdates from " + eligstart + " to " + checkDate + " is "
                        + hours + " hours divided by (" + numwks + " different check end dates * 2 weeks) = " + avghrswk);

                    // The per-week average is divided by 8 before it is returned, e.g. 80 hours
                    // over 2 weeks gives 40, then 5.
                    return avghrswk / 8;
                }
            }
            catch (Exception se)
            {
                Logger.WriteToLog(se, "Error while doing avg hours per week customization logic for " + empid);
            }

            return -1;
        }


        #endregion
    }
}
