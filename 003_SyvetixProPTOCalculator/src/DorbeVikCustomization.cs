/*
 * Scales the maximum-carry rule by each employee's hours per pay period, read from USERDEF1 in
 * UPR00100, treating 80 hours as the full amount. It is active only for company id 599 and only
 * when the connection's database is RVW. A missing employee, a value that won't parse, or a zero
 * value is logged and leaves the maximum unchanged.
 */
using System;
using System.Data.SqlClient;

using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// This customization exists for an accounting lunacy so that full-time equivilant employees don't get too much maxrule.
    /// </summary>
    public class DorbeVikCustomization : ICustomPTO
    {
        public override string Name
        {
            get
            {
                return "Maple Ridge Care";
            }
        }

        #region ICustomPTO Members

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 599)
                return true;

            return false;
        }

        public override void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, HireInfo hi, MaxRule mr, SqlConnection scon)
        {
            // The name is trimmed and upper-cased, so " rvw " also matches; any other database
            // returns with the maximum untouched.
            if (scon.Database.Trim().ToUpper() != "RVW")
            {
                return;
            }

            using (System.Data.SqlClient.SqlCommand c = scon.CreateCommand())
            {
                c.CommandType = System.Data.CommandType.Text;
                c.CommandText = "SELECT USERDEF1 FROM UPR00100 WHERE EMPLOYID=@empid";
                c.Parameters.AddWithValue("@empid", empid);

                object usefedObj = c.ExecuteScalar();

                // ExecuteScalar gives null when no row matches the employee id.
                if (usefedObj == null)
                {
                    Logger.WriteToLog("Could not find employee in customization AlterMaxRule for employee ID " + empid);
                    return;
                }

                //get the USERDEF1 field out of UPR00100 (40/80 hours)

                decimal hours = 0;
                if (!MathUtils.TryDecimal(usefedObj.ToString().Trim(), out hours))
                {
                    Logger.WriteToLog("Unable to parse Hours/PP in FH maximum customization, continuing without adjusting max (empid:" + empid + " USERFED1:" + usefedObj.ToString() + ")");
                    return;
                }

                if (hours == 0)
                {
                    Logger.WriteToLog("Hours/PP was found to be zero... I'm not going to adjust the max for empid: " + empid);
                    return;
                }

                // Example: a USERDEF1 of 40 gives a ratio of 0.5, so a maximum of 120 becomes 60;
                // a value of 80 leaves the maximum as it is.
                decimal ration = hours / 80;
                mr.maxAllowed = mr.maxAllowed * ration;
            }
        }

        #endregion
    }
}
