using System;
using System.Data.SqlClient;

using Syvetix.GSUtils;
using Syvetix.ProPTO.APIs;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Customization for company #15018
    /// </summary>
    public class EvteToCustomization : ICustomPTO
    {
        /// <summary>
        /// Gets the name of the customization.  For reporting purposes.
        /// </summary>
        public override string Name
        {
            get
            {
                return "EvteTo";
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
            if (companyid == 15018 )
                return true;

            return false;
        }

        /// <summary>
        /// Alerts when sick time usage exceeds the yearly maximum, then keeps the default transaction date.
        /// </summary>
        /// <param name="empid">The empid.</param>
        /// <param name="curTransDate">The cur trans date.</param>
        /// <param name="transtype">The transtype.</param>
        /// <param name="type">The type.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="conn">The conn.</param>
        public override DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type, decimal amount, SqlConnection conn)
        {
            //in custom pto 3 we need to alert on sick time usage over the maximum

            const string SICKTIMEUSAGEACCUMULATORTYPE = "Custom3";
            // Alerts only for the Custom3 type, and only for the usage that reaches this hook; the
            // returned date is never changed.
            if (type.ToString() == SICKTIMEUSAGEACCUMULATORTYPE)
            {
                MakeAlert("MaxUsage", "Employee " + empid + " has exceed the maximum allowable usage this year for his Sick Time by " + amount.ToString("0.00") + " hours.", "HIGH", null, conn); 
            }

            return base.CustomizeTransactionHistDates(empid, curTransDate, transtype, type, amount, conn);
        }

        public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
            // Codes other than VACH count experience from the raw hire date, ignoring the
            // previously calculated date.
            if (codeid != "VACH")
                return hi.hireDate;

            //On December 1 of every year (if VAC B is met - but not VAC A OR if VAC A is met
            //just not B since they are spread out throughout the year)
            //And after our company computes Benefit eligibility

            DateTime vacBStart = new DateTime(hi.hireDate.Year, 12, 1);
            // The start is the first December 1 on or after hire, e.g. a hire on 12/5/2010 gives
            // 12/1/2011.
            if (vacBStart < hi.hireDate)
                vacBStart = vacBStart.AddYears(1);

            return vacBStart;
        }

        /// <summary>
        /// The earnAmount1 argument arrives here under the name yearlygoal and is treated as the
        /// yearly target.
        /// </summary>
        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid,
            DateTime collectionStart, DateTime checkEndDate, decimal yearlygoal, SqlConnection scon)
        {
        	//Accrual of 6.4 hours after 6 months 
        	//Accrual of 12.8 after 12 months of service

            Logger.WriteToLog("(HBCust)Starting Check for Custom Accrual for Redfield Dining for employee: "+empid);
            
            if (ptocode!="VACH")
            {
                Logger.WriteToLog("(HBCust)Custom logic ignored incorrect PTO type.");
                return aboutToAccrue;
            }
            Logger.WriteToLog("(HBCust)Passed ptocode check.");
            
            bool nearJune1=false;
            bool nearDec1=false;
            DateTime startAfter = new DateTime(checkEndDate.Year, 6, 1);
            DateTime startAfter2 = new DateTime(checkEndDate.Year, 12, 1);
            DateTime evenUpStartingFromDate = DateTime.MinValue;
            // When both dates fall in the period, the December check runs second and its
            // evening-up start wins.
            if (collectionStart.Date <= startAfter && startAfter <= checkEndDate.Date)
            {
                nearJune1 = true;
                evenUpStartingFromDate = startAfter.AddMonths(-5);
            }
            if (collectionStart.Date <= startAfter2 && startAfter2 <= checkEndDate.Date)
            {
                nearDec1 = true;
                evenUpStartingFromDate = startAfter2.AddMonths(-6);
            }

            if(!nearJune1 && !nearDec1)
            {
                Logger.WriteToLog("(HBCust)We are not near our evening up dates.");
            	return aboutToAccrue;
            }
            
            decimal currBalance = 0;
            
            SqlCommand c1 = new SqlCommand("select top 1 hoursbalance from ptotransactionhistory where transtype in ('PTOAccrual', 'PTOReduction','PTOEdit') AND ptotypeid = 'VAC' " +
            		" and empid = @empid order by transactionid desc", scon);
            c1.Parameters.AddWithValue("@empid", empid);
            using (GSSqlDataReader dr1 = (GSSqlDataReader)c1.ExecuteReader())
            {
                if (dr1.Read())
                {
                    currBalance = dr1.GetDecimal(0);
                }
            }
            
            decimal yearlygoalAdjusted = yearlygoal;
            
            // The command is reused, so @empid from the first query is still bound here.
            c1.CommandText = "select sum(UNTSTOPY) from UPR30300 where TRXENDDT > @eveningupfrom and PAYROLCD = 'V' AND UNTSTOPY >= 40 AND TRXENDDT = TRXBEGDT AND EMPLOYID = @empid";
            c1.Parameters.AddWithValue("@eveningupfrom", evenUpStartingFromDate);
            decimal hrsWorkedForRange  = 0;
            object hrsWorkedObj = c1.ExecuteScalar();
            // ExecuteScalar gives DBNull when no rows match, which is kept as 0.
            if (hrsWorkedObj != System.DBNull.Value)
            {
                hrsWorkedForRange = (decimal) hrsWorkedObj;
            }
            
            if (nearJune1)
            {
                // At June 1, half of the yearly goal is the target.
                yearlygoalAdjusted = yearlygoal / 2;
            }
            
            //Additionally the employee had sick time used that must be subtracted
            //(until sick time is not allowed, then it should also be not counted against current balance allowed to gain here)
            decimal usagesincejan = 0;
            // Reductions are negated to give a positive usage; the Jan 1 bound uses the current
            // clock year, not the check year.
            c1.CommandText = "select -sum(hours) from ptotransactionhistory where transdate > @Jan1 and transtype = 'PTOReduction' AND empid= @empid and ptotypeid = 'VAC'";
            c1.Parameters.Clear();
            c1.Parameters.AddWithValue("@Jan1", new DateTime(DateTime.Now.Year, 1, 1));            
            c1.Parameters.AddWithValue("@empid", empid);
            using (GSSqlDataReader dr1 = (GSSqlDataReader)c1.ExecuteReader())
                if (dr1.Read())
                    usagesincejan = dr1.GetDecimal(0);
            
            decimal usedJan_1 = usagesincejan;
            decimal modifiedForHoursWrkPP = yearlygoalAdjusted - usedJan_1;
            // The check is set to reach the goal minus usage minus the current balance, e.g. 80 -
            // 8 - 50 = 22; the result can be negative.
            decimal adjustCheckBy = modifiedForHoursWrkPP - currBalance;
            Logger.WriteToLog("Employee About to accrue:"+aboutToAccrue + ", but we are evening up to a yearly goal of:" + yearlygoal + " near " + (nearJune1 ? "June 1" : "Dec 1") + ".  Modifing accrual to:"+adjustCheckBy);
            
            return adjustCheckBy;
        }


        private decimal SumPTOTransactions(string transtype, string empid, DateTime startdate, DateTime enddate, SqlConnection scon)
        {
            SqlCommand c1 = new SqlCommand("select sum(hours) from ptotransactionhistory where empid = @empid and transtype = @transtype " +
                "and transdate >= @strtDate and transdate < @endDate and hours < 35", scon);
            c1.Parameters.AddWithValue("@empid", empid);
            c1.Parameters.AddWithValue("@transtype", transtype);
            c1.Parameters.AddWithValue("@strtDate", startdate);
            // One day is added so the end date is inclusive, unlike the query's exclusive bound.
            c1.Parameters.AddWithValue("@endDate", enddate.AddDays(1));

            using (GSSqlDataReader dr1 = (GSSqlDataReader)c1.ExecuteReader())
                if (dr1.Read())
                    return dr1.GetDecimal(0);

            return 0;
        }
        #endregion
    }
}
