/*
 * Sweeps hours from an intermediary type, C2, into vacation, VAC, for company id 15137, and keeps
 * its own running copy of each employee's VAC and C2 balances. On first use, SetEmployeeCustomData
 * loads hire dates, the inactive flag, starting VAC and C2 balances and the PTO code table. The
 * code then reuses them until RegisterSupport clears the flag. CustomizeTransactionHistDates
 * updates the running balances as reductions, carryover and max adjustments are recorded, and
 * dates those entries at the employee's latest capture end date. AlterActualHoursIssued reads the
 * same balances to decide when to move C2 into VAC. It writes each move through
 * CreateAccrualTransaction, which updates the stored procedure and the cache together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Syvetix.GSUtils;
using System.Data;


namespace Syvetix.ProPTO.Calculator
{
    public class GARRADEXCust : IndividualCarryover
    {
        private const string BaseVACType = "VAC";
        private const string IntrVACType = "C2";

        private const PTOTypes BaseVACptoType = PTOTypes.Vacation;
        private const PTOTypes IntrVACptoType = PTOTypes.Custom2;

        /// <summary>
        /// Keyed by trimmed employee id. It holds balances loaded once and then moved by
        /// AdjustBalance as transactions are made, so within one run it reflects changes the
        /// database query alone would not show.
        /// </summary>
        private Dictionary<string, EmpData> EmployeeExtraData;
        /// <summary>
        /// Cleared by RegisterSupport and set only after both caches load, so a load that throws is
        /// retried on the next call.
        /// </summary>
        private bool gotCustomData = false;
        /// <summary>
        /// PTOCode objects keyed by code id, as returned by ProPTOCalculator.GetPTOCodes;
        /// AlterActualHoursIssued casts entries on lookup.
        /// </summary>
        private Hashtable PTOcodes;

        public override string Name
        {
            get
            {
                return "GARRADEXCustomization";
            }
        }


        /// <summary>
        /// Besides matching the company, this forces the employee and code caches to reload on the
        /// next customization call.
        /// </summary>
        public override bool RegisterSupport(string dbname, int companyid)
        {
            this.gotCustomData = false;
            return companyid == 15137;
        }


        public override bool ApplyPartialMaximums
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Returns the date to stamp on a history transaction. As a side effect it keeps the cached
        /// balance in step with the transaction amount.
        /// </summary>
        public override DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type, decimal amount, SqlConnection conn)
        {
            try
            {
                SetEmployeeCustomData(conn);

                // PTOReduction and CarryOverAdj add the amount; MaxAdjustment adds its negation,
                // so a MaxAdjustment of 8 lowers the cached balance by 8. PTOAccrual changes no
                // balance but still gets the capture date. Any other type returns curTransDate at
                // once, without querying.
                switch ((transtype))
                {
                    case "PTOReduction":
                    case "CarryOverAdj":
                        // An employee missing from the cache gets no balance change, but the
                        // capture date is still looked up below.
                        if (EmployeeExtraData.ContainsKey(empid.Trim()))
                        {
                            // The enum is turned into the same string key that EmpData uses, such
                            // as the VAC or C2 type string.
                            EmployeeExtraData[empid.Trim()].AdjustBalance(EnumHelper.GetStringFromPTOType(type), amount);
                        }
                        break;
                    case "MaxAdjustment":
                        if (EmployeeExtraData.ContainsKey(empid.Trim()))
                        {
                            EmployeeExtraData[empid.Trim()].AdjustBalance(EnumHelper.GetStringFromPTOType(type), (-1 * amount));
                        }
                        break;
                    case "PTOAccrual":
                        break;
                    default:
                        return curTransDate;
                }

                // MAX over no matching rows still returns one row holding NULL. ExecuteScalar then
                // yields DBNull rather than null, its text is empty, and the parse check below
                // logs it and falls back to curTransDate.
                string sql = "select MAX(TRANSENDDATE) from ptocapture where EMPLOYEEID = @empid";

                SqlCommand scom = new SqlCommand(sql, conn);
                scom.Parameters.AddWithValue("@empid", empid);
                object dob = scom.ExecuteScalar();

                if (dob == null)
                {
                    Logger.WriteToLog("Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), no capture data available.  Using standard Date (" + curTransDate + ")");
                    return curTransDate;
                }

                DateTime dt = DateTime.MinValue;

                if (!DateTime.TryParse(dob.ToString(), out dt))
                {
                    Logger.WriteToLog("Error attempting to customize transaction history date for '" + empid + "' transtype(" + transtype + "), capture data was corrupted (" + dob.ToString() + ").  Using standard Date (" + curTransDate + ")");
                    return curTransDate;
                }

                return dt;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(String.Format("Error determining custom transaction history date for '{0}' transtype({1}).", empid, transtype), ex);
                
                MakeAlert("Customization Failure", 
                    String.Format("Error determining custom transaction history date for '{0}' transtype({1}). Transaction history will use current date({2}).", empid, transtype, curTransDate.ToShortDateString()),
                    "MED", ex, conn);
                
                return curTransDate;
            }
        }

        /// <summary>
        /// Returns the hours to accrue for this code and pay period. For C2 and VAC codes it may
        /// also move the C2 balance into VAC before returning.
        /// </summary>
        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode,
          string empid, DateTime collectionStart, /*starting date*/
          DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
        {
            try
            {
                // Loads the caches on the first call after registration, because both the code
                // table and employee balances are read below.
                SetEmployeeCustomData(scon);

                // An unknown code yields null, and an employee missing from the cache throws
                // KeyNotFoundException. Both end in the catch below, which returns the unchanged
                // aboutToAccrue.
                PTOCode pc = (PTOCode)this.PTOcodes[ptocode];

                HireInfo hi = new HireInfo(empid, EmployeeExtraData[empid].HireDate.ToShortDateString(), EmployeeExtraData[empid].AdjHireDate.ToShortDateString(),
                    EmployeeExtraData[empid].Inactive, scon);

                if (pc.type == PTOTypes.Custom2) // INT VAC
                {
                    // Only the month and day of this start date are used, to place this year's
                    // anniversary.
                    DateTime dt = pc.GetStartDate(hi, collectionStart, pc.earnmodifier > 0, pc.usemodifier > 0, scon);
                    
                    // A January anniversary takes the check end year, so a period running from
                    // late December into January finds it in the new year. Any other month takes
                    // the collection start year.
                    int year = (dt.Month == 1 ? checkEndDate.Year : collectionStart.Year);
                    
                    // The day is clamped to the month length, so a February 29 anniversary becomes
                    // February 28 in a non-leap year.
                    DateTime adjanniv = new DateTime(year, dt.Month, Math.Min(dt.Day, DateTime.DaysInMonth(year, dt.Month)));

                    // vaccur is the running C2 balance, the hours waiting to be moved into VAC.
                    decimal vaccur = this.EmployeeExtraData[empid].GetAdjBalance(IntrVACType);
                    decimal sickcur = this.EmployeeExtraData[empid].GetAdjBalance(BaseVACType);
 
                    // The move happens only when this year's anniversary falls inside the pay
                    // period. dt < adjanniv skips it when the computed start date is this
                    // anniversary itself.
                    if (collectionStart <= adjanniv && adjanniv <= checkEndDate && dt < adjanniv) // going to do the shift this pay period
                    {
                        // The whole part is kept and the fraction is snapped. A fraction from .4
                        // to .6 becomes .5, .9 or more becomes 1, and .1 or less becomes 0; any
                        // other fraction stays. So 37.42 becomes 37.5, 12.93 becomes 13, 8.07
                        // becomes 8 and 5.25 stays 5.25.
                        decimal floor = Math.Floor(vaccur);
                        decimal remainder = decimal.Remainder(vaccur, 1);

                        if (Math.Abs(remainder - (decimal).5) <= (decimal).1)
                            remainder = (decimal).5;
                        else if (remainder >= (decimal).9)
                            remainder = 1;
                        else if (remainder <= (decimal).1)
                            remainder = 0;

                        floor = floor + remainder;

                        // VAC is credited with the rounded amount while C2 is debited by the exact
                        // amount, so C2 ends at zero. For example, C2 at 37.42 gives VAC +37.5 and
                        // C2 −37.42. The order matters only for the cache, since each call reads
                        // the cached balance first.
                        this.CreateAccrualTransaction(empid, BaseVACType, floor, scon);
                        this.CreateAccrualTransaction(empid, IntrVACType, (-1 * vaccur), scon);
                    } 
                    else 
                    {
                        // The beginning balance is the C2 value loaded with the cache and is never
                        // changed afterwards.
                        decimal begVac = this.EmployeeExtraData[empid].GetBegBalance(IntrVACType);

                        // Once C2 has moved away from its loaded value, for example a loaded 10
                        // swept to 0, this call returns no C2 accrual.
                        if (vaccur != begVac) // If our intermediary type is not the start amount, ignore we cant have been accruing
                        {
                            aboutToAccrue = 0;
                        }
                    }
                } 

                // Each VAC accrual call also sweeps any positive C2 balance into VAC, using the
                // same rounding as the anniversary move. aboutToAccrue itself is returned
                // unchanged.
                if (pc.type == PTOTypes.Vacation) // VAC
                {
                    decimal vaccur = this.EmployeeExtraData[empid].GetAdjBalance(IntrVACType);
                    decimal sickcur = this.EmployeeExtraData[empid].GetAdjBalance(BaseVACType);
                    decimal begVac = this.EmployeeExtraData[empid].GetBegBalance(IntrVACType);

                    if (vaccur > 0)
                    {
                        decimal floor = Math.Floor(vaccur);
                        decimal remainder = decimal.Remainder(vaccur, 1);

                        if (Math.Abs(remainder - (decimal).5) <= (decimal).1)
                            remainder = (decimal).5;
                        else if (remainder >= (decimal).9)
                            remainder = 1;
                        else if (remainder <= (decimal).1)
                            remainder = 0;

                        floor = floor + remainder;

                        this.CreateAccrualTransaction(empid, BaseVACType, floor, scon);
                        this.CreateAccrualTransaction(empid, IntrVACType, (-1 * vaccur), scon);
                    }
                }
            }
            catch (Exception ex)
            {
                MakeAlert("Customization Failure", Name + " encountered an error attempting to alter Accrual for emp:" + empid + " for code:" + ptocode, "HIGH", ex, scon);
                Logger.WriteToLog(ex, Name + " encountered an error attempting to alter Accrual for emp:" + empid + " for code:" + ptocode);
            }

            return aboutToAccrue;
        }

        /// <summary>
        /// The stored procedure takes the new absolute balance, not the delta, under a parameter
        /// named after the type. The cache is updated only after the procedure succeeds. Failures
        /// are logged and rethrown so the calling method's catch raises the alert.
        /// </summary>
        private void CreateAccrualTransaction(string empid, string desttypeid, decimal hours, SqlConnection scon)
        {
            //create a temp capture batch with just this data; use desttype in it; save to ptohist
            try
            {
                SqlCommand dcom = new SqlCommand("ptoupdatetemppto", scon);
                dcom.CommandType = CommandType.StoredProcedure;
                dcom.Parameters.AddWithValue("@empid", empid);

                // With VAC cached at 40 and hours of 37.5, @VAC is sent as 77.5, and the cache
                // then also reads 77.5.
                decimal toCreditBal = this.EmployeeExtraData[empid].GetAdjBalance(desttypeid) + hours;
                dcom.Parameters.AddWithValue("@" + desttypeid, toCreditBal);

                dcom.ExecuteNonQuery();

                this.EmployeeExtraData[empid].AdjustBalance(desttypeid, hours);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("error attempting to update " + empid + " " + desttypeid + " balance to " + hours + " in GARRADEX Custom module.", ex);
                throw;
            }
        }

        /// <summary>
        /// Loads every employee, using a left join so employees without a PTOEMPAV row still get an
        /// entry. Column order must match the positions read in the EmpData constructor.
        /// </summary>
        private void GetEmployeeCustomData(SqlConnection scon)
        {
            string sql =
                "Select emp.EMPLOYID, STRTDATE, BENADJDATE, INACTIVE, pto.VAC, pto.C2 " +
                "FROM UPR00100 emp left join PTOEMPAV pto on emp.EMPLOYID = pto.EMPLOYID ";

            // The dictionary is replaced, not merged, so balance changes made before a reload are
            // discarded.
            this.EmployeeExtraData = new Dictionary<string, EmpData>();

            SqlCommand scom = new SqlCommand(sql, scon);
            using (GSSqlDataReader sdr = (GSSqlDataReader)scom.ExecuteReader())
            {

                while (sdr.Read())
                {
                    string tempKey = sdr.GetString(0).Trim();

                    // Dictionary.Add throws if two rows share the same trimmed id, which aborts
                    // the whole load.
                    this.EmployeeExtraData.Add(tempKey, new EmpData(sdr));
                }
            }
        }

        private void SetEmployeeCustomData(SqlConnection scon)
        {
            // Employee data loads before the code table, and the flag is set only after both loads
            // succeed.
            if (!this.gotCustomData)
            {
                this.GetEmployeeCustomData(scon);
                this.PTOcodes = ProPTOCalculator.GetPTOCodes(scon);
                this.gotCustomData = true;
            }
        }

        /// <summary>
        /// Per-employee cache. The decimal dictionaries hold the working balances, and the string
        /// dictionaries mirror them as text. The beginning-balance dictionaries are written only in
        /// the constructor, so they keep the loaded values.
        /// </summary>
        private class EmpData
        {
            private string empid;
            private string sHiredate;
            private DateTime dtHiredate;
            private string sAdjhiredate;
            private DateTime dtAdjhiredate;
            private string sInactive;
            private bool bInactive;
            private Dictionary<string, string> sBalances;
            private Dictionary<string, decimal> dBalances;
            private Dictionary<string, string> sBegBalances;
            private Dictionary<string, decimal> dBegBalances;

            public string EmployeeID
            {
                get
                {
                    return this.empid;
                }
            }

            public DateTime HireDate
            {
                get
                {
                    return this.dtHiredate;
                }
                set
                {
                    this.dtHiredate = value;
                    this.sHiredate = value.ToShortDateString();
                }
            }

            public DateTime AdjHireDate
            {
                get
                {
                    return this.dtAdjhiredate;
                }
                set
                {
                    this.dtAdjhiredate = value;
                    this.sAdjhiredate = value.ToShortDateString();
                }
            }

            public bool Inactive
            {
                get
                {
                    return this.bInactive;
                }
                set
                {
                    this.bInactive = value;
                    this.sInactive = (value ? "1" : "0");
                }
            }

            /// <summary>
            /// A type whose column did not parse at load has no entry and reports 0.
            /// </summary>
            public decimal GetBegBalance(string type)
            {
                if (this.dBegBalances.ContainsKey(type))
                    return this.dBegBalances[type];

                return 0;
            }

            public decimal GetAdjBalance(string type)
            {
                if (this.dBalances.ContainsKey(type))
                    return this.dBalances[type];
                else
                    return 0;
            }

            /// <summary>
            /// A type with no entry starts from the amount, the same as adding to 0. The string
            /// mirror is rewritten from the decimal value after every change.
            /// </summary>
            public void AdjustBalance(string type, decimal amount)
            {
                if (!this.dBalances.ContainsKey(type))
                    this.dBalances.Add(type, amount);
                else
                    this.dBalances[type] = this.GetAdjBalance(type) + amount;

                if (!this.sBalances.ContainsKey(type))
                    this.sBalances.Add(type, this.dBalances[type].ToString());
                else
                    this.sBalances[type] = this.dBalances[type].ToString();
            }

            /// <summary>
            /// Reads columns by position: 0 id, 1 start date, 2 benefit-adjusted date, 3 inactive
            /// flag, 4 VAC, 5 C2. A date that does not parse is left at DateTime.MinValue with a
            /// null string.
            /// </summary>
            public EmpData(GSSqlDataReader sdr)
            {
                this.empid = sdr.GetString(0).Trim();

                if (DateTime.TryParse(sdr.GetString(1), out this.dtHiredate))
                    this.sHiredate = sdr.GetString(1);

                if (DateTime.TryParse(sdr.GetString(2), out this.dtAdjhiredate))
                    this.sAdjhiredate = sdr.GetString(2);

                // Inactive is true only when the column text is exactly "1".
                this.bInactive = sdr.GetString(3) == "1" ? true : false; 
                this.sInactive = sdr.GetString(3);

                this.sBalances = new Dictionary<string, string>();
                this.dBalances = new Dictionary<string, decimal>();
                this.sBegBalances = new Dictionary<string, string>();
                this.dBegBalances = new Dictionary<string, decimal>();

                string tmp = sdr.GetString(4);
                decimal inter = 0;

                // A balance that does not parse gets no entry in any of the four dictionaries, so
                // the getters return 0 and AdjustBalance starts from the amount.
                if (decimal.TryParse(tmp, out inter))
                {
                    this.sBalances.Add(BaseVACType, tmp);
                    this.dBalances.Add(BaseVACType, inter);
                    this.sBegBalances.Add(BaseVACType, tmp);
                    this.dBegBalances.Add(BaseVACType, inter);
                }

                tmp = sdr.GetString(5);
                inter = 0;

                if (decimal.TryParse(tmp, out inter))
                {
                    this.sBalances.Add(IntrVACType, tmp);
                    this.dBalances.Add(IntrVACType, inter);
                    this.sBegBalances.Add(IntrVACType, tmp);
                    this.dBegBalances.Add(IntrVACType, inter);
                }
            }
        }
    }

}
