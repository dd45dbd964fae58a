/*
 * Replaces the experience start date for PTO codes whose start date is Custom or CustomAnniversary
 * with January 1 of the year stored in DATE2_I of EX010130. It is active only for company id
 * 14942. When the resulting date is on or before 1900-01-01, it is moved a hundred years ahead so
 * the employee accrues nothing.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Syvetix.GSUtils;
using Syvetix.ProPTO;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Customization for experience date of employees only from pay classes.
    /// </summary>
    public class JalvibexCustomization : ICustomPTO
    {
        #region ICustomPTO Members

        public override string Name
        {
            get
            {
                return "Jalvibex";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 14942)
                return true;

            return false;
        }


        public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
                Hashtable codes = ProPTOCalculator.GetPTOCodes(scon);
                PTOCode code = (PTOCode)codes[codeid];
                DateTime modifiedhiredate = oldstartdate;
                if (code.startDate == PTODates.Custom || code.startDate == PTODates.CustomAnniversary)
                {
                    SqlCommand cmd5 = new SqlCommand("Select DATE2_I from EX010130 where EMPID_I = @empid", scon);
                    cmd5.CommandType = System.Data.CommandType.Text;
                    cmd5.Parameters.AddWithValue("@empid", empid);
                    // Convert.ToString turns a null or DBNull scalar into an empty string. That
                    // fails TryParse below and keeps oldstartdate.
                    string customdatestr = Convert.ToString(cmd5.ExecuteScalar());

                    DateTime t;
                    // An empty or unparsable value leaves oldstartdate. A parsable one keeps only
                    // its year, so a stored 2015-08-14 yields 2015-01-01.
                    if (customdatestr != null && DateTime.TryParse(customdatestr, out t))
                        modifiedhiredate = new DateTime(t.Year, 1, 1);
                }

                // This also applies to an oldstartdate that no custom date replaced. The result is
                // January 1 of the year one hundred years after the current year.
                if (modifiedhiredate <= new DateTime(1900, 1, 1))
                {
                    Logger.WriteToLog("Custom Start date was empty, therefore empid " + empid + "'s start date will be set in the future so they will not accrue any PTO.");
                    DateTime now = DateTime.Now;
                    modifiedhiredate = new DateTime(now.Year + 100, 1, 1);
                }
                Logger.WriteToLog("Custom Experience Date Set to " + modifiedhiredate + " for emp " + empid);

            return modifiedhiredate;
        }
        #endregion
    }

}
