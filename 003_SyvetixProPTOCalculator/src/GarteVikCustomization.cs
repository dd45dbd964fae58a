/*
 * Sets up two company-specific PTO customizations. GarteVik inherits per-employee carryover dates
 * from IndividualCarryover and changes two things: the start date used for experience, and the
 * date written for accrual and max-adjustment history rows. For those rows it uses the employee's
 * latest capture end date. FenviRel only registers for its company.
 */
using System;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    public class GarteVikCustomization : IndividualCarryover
    {
        public override string Name
        {
            get
            {
                return "GarteViking";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 14719)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Code "VAC2" keeps the incoming date. Every other code uses the adjusted hire date when
        /// it is later than SqlUtils.DateMinValue, and otherwise falls back to the plain hire date.
        /// </summary>
        public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
            if (codeid == "VAC2")
                return oldstartdate;

            return hi.adjHireDate > SqlUtils.DateMinValue ? hi.adjHireDate : hi.hireDate;
        }

        /// <summary>
        /// Only PTOAccrual and MaxAdjustment transactions are redated. Other types, and any lookup
        /// that yields nothing usable, return curTransDate unchanged.
        /// </summary>
        public override DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type, decimal amount, SqlConnection conn)
        {
            switch (transtype)
            {
                case "PTOAccrual":
                case "MaxAdjustment":
                    {
                        string captureCommand = "select MAX(TRANSENDDATE) from ptocapture where EMPLOYEEID = @empid";
                        SqlCommand comm = new SqlCommand(captureCommand, conn);
                        comm.Parameters.AddWithValue("@empid", empid);
                        object o = comm.ExecuteScalar();
                        // When the employee has no capture rows, MAX returns DBNull rather than
                        // null, so that case goes to the parse branch below.
                        if (o == null)
                        {
                            Logger.WriteToLog("Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), no capture data available.  Using standard Date (" + curTransDate + ")");
                            return curTransDate;
                        }
                        else
                        {
                            DateTime capturedate = DateTime.MinValue;
                            if (!DateTime.TryParse(o.ToString(), out capturedate))
                            {
                                Logger.WriteToLog("Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), capture data was corrupted (" + o.ToString() + ").  Using standard Date (" + curTransDate + ")");
                                return curTransDate;
                            }
                            return capturedate;
                        }
                    }
            }
            return curTransDate;
        }
    }

    /// <summary>
    /// Registers for a single company id and overrides nothing else here, so its other behaviour
    /// comes from ICustomPTO.
    /// </summary>
    public class FenviRelCustomization : ICustomPTO
    {
        public override string Name
        {
            get
            {
                return "FenviRel";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 14898)
            {
                return true;
            }
            return false;
        }
    }
}
