/*
 * Adjusts an accrual for company 1584 only: the accrual is divided by earnAmount1 to get a
 * quantity that decides the result. Below 30 the accrual becomes zero, above 40 it is capped at
 * forty times earnAmount1, and between those bounds it passes through unchanged.
 */
using System;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    public class DranotixCustom : IndividualCarryover
    {
        public DranotixCustom() {}

        public override string Name { get { return "DranotixCustomization"; } }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 1584)
                return true;
            return false;
        }

        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
        {
            // A zero earnAmount1 gives no hours to measure, so the accrual is left as it is.
            if (earnAmount1 == 0) return aboutToAccrue;
            // Example: with aboutToAccrue 2.5 and earnAmount1 0.05 the quotient is 50, which is
            // over 40, so the result is 0.05 * 40 = 2.0. With a quotient of 25 the result is 0.
            decimal hoursToAlter = aboutToAccrue / earnAmount1;
            if (hoursToAlter < 30) return 0;
            if (hoursToAlter > 40) return (earnAmount1 * 40);
            return aboutToAccrue;
        }
    }
}
