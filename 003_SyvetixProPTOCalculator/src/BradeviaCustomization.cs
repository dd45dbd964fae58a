/*
 * Removes the maximum-carry cap for employees hired before 2007 when the latest transaction end
 * date in ptocapture is on or before 1-1-2009. It is active only for company id 15722, and every
 * other maximum stays as the calculator set it.
 */
using System;
using System.Data.SqlClient;

using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    public class BradeviaCustomization : ICustomPTO
    {
        #region ICustomPTO Members

        public override string Name
        {
            get { return "Bradevia Iowa Customization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 15722)
                return true;

            return false;
        }

        public override void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, HireInfo hi, MaxRule mr, SqlConnection scon)
        {
            // Latest transaction end date over all captured rows for this run.
            DateTime firstPTOcheck = (DateTime)SqlUtils.ExecuteScalar("select max(transenddate) from ptocapture", scon);

            //hired before 2007 AND paid on pay runs up to 1/1/2009
            if (hi.hireDate < DateTime.Parse("1-1-2007") && firstPTOcheck <= DateTime.Parse("1-1-2009"))
            {
                // With int.MaxValue as the cap, no practical maximum is left on the carried
                // balance.
                mr.maxAllowed = int.MaxValue;
            }
        }

        #endregion
    }
}
