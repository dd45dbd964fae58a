/*
 * Redates PTO accrual history entries for one company id to the latest capture period end recorded
 * for the employee. RegisterSupport decides whether the customization applies, and
 * CustomizeTransactionHistDates looks the date up over the caller's open connection. Every other
 * transaction type, and every failed lookup, keeps the date passed in.
 */
using System;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    public class EVNOVIACust : ICustomPTO
    {
        public override string Name
        {
            get
            {
                return "EVNOVIACustomization";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            // Support depends only on the company id; the database name plays no part.
            return companyid == 16472;
        }

        public override DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type, decimal amount, SqlConnection conn)
        {
            switch (transtype)
            {
                case "PTOAccrual":
                    {
                        // MAX over all of the employee's capture rows yields one value: if the
                        // rows end on the 14th and the 28th, the accrual is dated the 28th.
                        string query = "select MAX(TRANSENDDATE) from ptocapture where EMPLOYEEID = @empid";

                        SqlCommand cmd = new SqlCommand(query, conn);
                        cmd.Parameters.AddWithValue("@empid", empid);

                        object obj = cmd.ExecuteScalar();

                        if (obj == null)
                        {
                            Logger.WriteToLog("Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), no capture data available.  Using standard Date (" + curTransDate + ")");
                            return curTransDate;
                        }
                        else
                        {
                            DateTime answDate = DateTime.MinValue;
                            // The scalar is turned into text and parsed back; if parsing fails,
                            // the failure is logged and the caller's date stands.
                            if (!DateTime.TryParse(obj.ToString(), out answDate))
                            {
                                Logger.WriteToLog("Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), capture data was corrupted (" + obj.ToString() + ").  Using standard Date (" + curTransDate + ")");
                                return curTransDate;
                            }

                            return answDate;
                        }
                    }
            }

            return curTransDate;
        }
    }
}
