/*
 * For company 4340, the start date used to measure experience is replaced with the hire record's
 * adjusted hire date, whatever start date was passed in.
 */
using System;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    public class GarnoTixCustomization : ICustomPTO
    {
        public override string Name
        {
            get { return "B&CCustomization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            return companyid == 4340;
        }

        public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
            return hi.adjHireDate;
        }
    }
}
