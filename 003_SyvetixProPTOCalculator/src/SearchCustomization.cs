/*
 * Applies to company id 17777 only. It moves the experience start of any code whose id begins with
 * PERC to July 1 of the old start date's year, and every other code keeps its old start date
 * unchanged.
 */
using System;
using Syvetix.GSUtils;
using System.Data.SqlClient;
using Syvetix.ProPTO.Calculator;

namespace Syvetix.ProPTO.Calculator
{
    public class SearchCustomization : ICustomPTO
    {
        #region ICustomPTO Members

        public override string Name
        {
            get { return "Brightfield Customization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if(companyid == 17777)
                return true;
            return false;
        }

        public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate,
            HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
            // ToUpper makes the prefix test case-insensitive, so "perc01" matches too.
            if (codeid.ToUpper().StartsWith("PERC"))
                return new DateTime(oldstartdate.Year, 7, 1); // July 1st
            return oldstartdate;
        }

        #endregion
    }
}
