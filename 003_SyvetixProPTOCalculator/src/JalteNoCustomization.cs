/*
 * Adjusts PTO accrual for one company. It swaps in an alternate employee class read from a
 * user-defined employee field. It caps accruals at the carry-over maximum matched by type, class
 * and years of service. It also moves hours held in the C1 and C2 accumulator balances into VAC
 * and SICK once the yearly start date computed from the PTO code falls due. On its first accrual
 * call it caches balances, last accrual dates, accumulator code ids, PTO codes and the capture
 * period, and AlterActualHoursIssued and CustomizeTransactionHistDates then keep those cached
 * balances running. RegisterSupport sets the flag that makes the alternate class map reload on its
 * next use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Collections;
using System.Data;
using Syvetix.GSUtils;
using Syvetix.ProPTO.Contracts;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Holds per-instance caches that are filled lazily from the connection passed into each call.
    /// The max and carry-over tables are static, so every instance in the process shares them.
    /// </summary>
    public class JalteNoCustomization : ICustomPTO
    {
        /// <summary>
        /// Accumulator and accrual types are paired by list position: C1 feeds VAC and C2 feeds
        /// SICK. Changing the order or the count of either list changes which balance receives the
        /// transferred hours.
        /// </summary>
        static List<string> PTOAccumulatorTypes = new List<string> { "C1", "C2" };
        static List<string> PTOAccrualTypes = new List<string> { "VAC", "SICK" };

        /// <summary>
        /// The alternate employee class is read from this column of this table.
        /// InjectPTOCaptureEntries repeats the same names as literals in its SQL, so a change here
        /// must be made there too.
        /// </summary>
        private const string hrEmployeeClassField = "USERDEF1";
        private const string hrEmployeeClassTable = "UPR00100";
        /// <summary>
        /// Maps the trimmed employee id to its trimmed alternate class. Employees with no row get
        /// their current class added on the first miss, so the alert is raised only once per
        /// employee.
        /// </summary>
        private Dictionary<string, string> altEmployeeClasses;

        /// <summary>
        /// Earliest capture start and latest capture end in ptocapture, set once by FillCachedData.
        /// DateTime.MinValue means the value could not be read, and callers then fall back to the
        /// dates passed in.
        /// </summary>
        private DateTime transStart;
        private DateTime transEnd;


        #region Cached Data 
        /// <summary>
        /// Indicator of whether the class-level cached data has been filled.
        /// </summary>
        private bool cached = false;

        /// <summary>
        /// Contains all employees organized by employeeid for quick reference
        /// </summary>
        private Dictionary<string, EmployeeData> empData;

        /// <summary>
        /// Contains codeids for Codes that are used by PTO Type Rules.
        /// </summary>
        private List<string> PTOAccumulatorCodeIDs;

        /// <summary>
        /// Copied from the Hashtable returned by ProPTOCalculator.GetPTOCodes and keyed by code id.
        /// AlterActualHoursIssued indexes it directly.
        /// </summary>
        private Dictionary<string, PTOCode> PTOcodes;

        /// <summary>
        /// Loaded once per process on first use and ordered ascending by max and carryovermax. The
        /// first filtered row is therefore the smallest matching cap.
        /// </summary>
        private static DataTable ptomaxes;
        private static DataTable ptocarries;

        #endregion Cached Data

        /// <summary>
        /// A snapshot of one employee row plus the PTO balances this customization tracks. The
        /// calculation methods update the balances in place as hours are issued or adjusted.
        /// </summary>
        internal class EmployeeData
        {
            public string EmployeeID;
            public int HrsPerYear;
            public string EmployeeClass;
            public int EmploymentType;
            public bool Inactive;
            public DateTime HireDate;
            public DateTime AdjHireDate;

            /// <summary>
            /// Current balance for types. 
            /// Key = ptodatafield/ptotypeid (vac/sick/c1/c2)
            /// Value = balance (decimal)
            /// </summary>
            public Dictionary<string, decimal> Balances;

            /// <summary>
            /// Last dates the employee accrued PTO for PTO Type.
            /// Key = ptotypeid (VAC, SICK, etc)
            /// Value = lastaccruedate (LastAccrue)
            /// </summary>
            public Dictionary<string, DateTime> LastAccrualDates;

            /// <summary>
            /// Each column is read only if its name appears in fields, and its position in that
            /// list is taken as the reader ordinal. The list must therefore match the SELECT column
            /// order exactly. Columns left out of the list keep their default values.
            /// </summary>
            public EmployeeData(SqlDataReader sdr, List<string> fields)
            {
                string value = string.Empty;
                int index = -1;
                if ((index = fields.IndexOf("EMPLOYID")) != -1)
                {
                    // Trimmed so that it matches the trimmed ids used by the alternate class map
                    // and the accrual history lookup.
                    value = sdr.GetString(index).Trim();
                    this.EmployeeID = value ?? string.Empty;
                }
                index = -1;
                if ((index = fields.IndexOf("EMPLCLAS")) != -1)
                {
                    // Not trimmed, unlike the employee id.
                    value = sdr.GetString(index);
                    this.EmployeeClass = value ?? string.Empty;
                }
                index = -1;
                if ((index = fields.IndexOf("EMPLOYMENTTYPE")) != -1)
                {
                    short res = (sdr.GetInt16(index));
                    value = res.ToString();
                    if(!Int32.TryParse(value, out EmploymentType)) {
                        EmploymentType = -1;
                    }
                }
                index = -1;
                if ((index = fields.IndexOf("WKHRPRYR")) != -1)
                {
                    value = sdr.GetInt16(index).ToString();
                    if (!Int32.TryParse(value, out HrsPerYear))
                    {
                        HrsPerYear = 2080;
                    }
                }

                index = -1;
                if ((index = fields.IndexOf("STRTDATE")) != -1)
                {
                    // The date is turned into a string and parsed back. DateTime.MaxValue is the
                    // fallback when parsing fails.
                    DateTime res = (sdr.GetDateTime(index));
                    value = res.ToString();
                    if (!DateTime.TryParse(value, out HireDate))
                    {
                        HireDate = DateTime.MaxValue;
                    }
                }

                index = -1;
                if ((index = fields.IndexOf("BENADJDATE")) != -1)
                {
                    value = sdr.GetDateTime(index).ToString();
                    if (!DateTime.TryParse(value, out AdjHireDate))
                    {
                        AdjHireDate = DateTime.MaxValue;
                    }
                }

                index = -1;
                if ((index = fields.IndexOf("INACTIVE")) != -1)
                {
                    value = sdr.GetByte(index).ToString();
                    // Any byte other than 1 counts as active.
                    Inactive = (value == "1");
                }

                // Every tracked type (VAC, SICK, C1, C2) starts at 0. The zero stays when the
                // column is missing or NULL, for example when the left join finds no PTOEMPAV row
                // for the employee.
                Balances = new Dictionary<string, decimal>();
                List<string> ptoTypeBalances = new List<string>(PTOAccrualTypes);
				ptoTypeBalances.AddRange(PTOAccumulatorTypes);
                foreach (string acctype in ptoTypeBalances)
                {
                    this.Balances.Add(acctype, 0);
                    if ((index = fields.IndexOf(acctype)) != -1 && !sdr.IsDBNull(index))
                    {
                        
                        value = sdr.GetDecimal(index).ToString();
                        decimal res = 0;
                        if (Decimal.TryParse(value, out res))
                        {
                            Balances[acctype] = res;
                        }
                        else
                        {
                            Balances[acctype] = 0;
                        }
                    }
                }
                // Starts empty. FillLastAccumulatorAccrueDates fills it after all employees are
                // loaded.
                this.LastAccrualDates = new Dictionary<string, DateTime>();
            }
        }




        #region ICustomPTO Members

        /// <summary>
        /// Registers the customization.
        /// </summary>
        /// <param name="dbname">The dbname.</param>
        /// <param name="companyid">The companyid.</param>
        public override bool RegisterSupport(string dbname, int companyid)
        {
            //if we need to check for arguments, this is a valid place
            resetCache = true;
            // Registration succeeds only for this one company id. resetCache is set before the
            // check, so any registration attempt marks the class map for reload.
            if (companyid == 15736)
                return true;
            else
                return false;
        }

        public override string Name
        {
            get
            {
                return "JalteNo";
            }
        }


        #region Calculator Section
        /// <summary>
        /// True at construction and again after RegisterSupport. GetAlternateEmployeeClasses
        /// reloads the map only while this is set and then clears it.
        /// </summary>
        private bool resetCache = true;

        /// <summary>
        /// Gets the customized employee class.
        /// </summary>
        /// <param name="empid">The empid.</param>
        /// <param name="oldEmpClass">The old emp class.</param>
        /// <param name="scon">The scon.</param>
        public override string GetCustomizedEmployeeClass(string empid, string oldEmpClass, SqlConnection scon)
        {
            
            // Loads or reuses the alternate class map, depending on resetCache.
            GetAlternateEmployeeClasses(scon);

            string newClass = oldEmpClass;
            // The lookup needs an exact match with the trimmed EMPLOYID, so an untrimmed empid
            // misses here.
            if (this.altEmployeeClasses.ContainsKey(empid))
            {
                newClass = this.altEmployeeClasses[empid];
            }
            else
            {
                this.MakeAlert("Customization Error", "Unable to locate alternate PTO employee class for employee:" + empid + ".  Current employee class(" + oldEmpClass + ") will be used.", "MEDIUM", null, scon);
                // Caching the current class means later calls for this employee return it silently
                // instead of alerting again.
                this.altEmployeeClasses.Add(empid, oldEmpClass);
            }

            
            return newClass;
        }

        /// <summary>
        /// Injects the PTO capture entries.
        /// </summary>
        /// <param name="scon">The scon.</param>
        public override void InjectPTOCaptureEntries(SqlConnection scon)
        {
            // The join is on ptocapture.employeeid = UPR00100.EMPLOYID. Rows with no match keep
            // their existing employeeclassid.
            string updatePTOCapture =
                "Update ptocapture set employeeclassid = CASE WHEN USERDEF1 is null THEN employeeclassid ELSE USERDEF1 END from ptocapture left join UPR00100 on ptocapture.employeeid = UPR00100.EMPLOYID";
            // Runs a single set-based UPDATE over all capture rows and does not read the affected
            // row count.
            SqlCommand cmd = new SqlCommand(updatePTOCapture, scon);
            cmd.ExecuteNonQuery();
            return;
        }

        private void GetAlternateEmployeeClasses(SqlConnection conn)
        {
            // The map is cleared and refilled instead of replaced. This keeps the existing
            // dictionary instance and drops the fallback entries added on earlier misses.
            if (resetCache)
            {
                if (this.altEmployeeClasses == null)
                {
                    this.altEmployeeClasses = new Dictionary<string, string>();
                }
                else
                {
                    this.altEmployeeClasses.Clear();
                }
				// Both names are constants of this class, so no user input enters this SQL text.
				string query = "Select EMPLOYID, " + hrEmployeeClassField + " from " + hrEmployeeClassTable;
				SqlCommand dcmd = new SqlCommand(query, conn);
                using (GSSqlDataReader reader = (GSSqlDataReader)dcmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Keys and values are trimmed. Add throws if two rows trim to the same
                        // employee id.
                        this.altEmployeeClasses.Add(reader.GetString(0).Trim(), reader.GetString(1).Trim());
                    }
                }
                // Cleared only after the read finishes, so an exception during the read leaves the
                // flag set and the next call tries again.
                this.resetCache = false;
            }
        }
		#endregion Calculator Section

        #region Finalize Section

		/// <summary>
        /// Gets the maximum rule.
        /// </summary>
        /// <param name="ptotype">The ptotype.</param>
        /// <param name="empid">The empid.</param>
        private MaxRule GetMaxRule(PTOTypes ptotype, string empid, string empClass, SqlConnection scon)
        {
            // Builds the rule in three steps. It reads the type's date settings from ptotypes,
            // reads the employee's hire data, and then looks up year bands in the cached max and
            // carry-over tables. It returns null when the type or hire data cannot be read, or
            // when neither table has a matching band.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = scon;
            // Columns are read by ordinal below, so the position of each selected column decides
            // which variable gets it.
            cmd.CommandText = "Select typeid, maxresetdateid, maxexpcustomdate, maxexpstartdateid, maxexpcustomdate, carryoverexpstartdateid, carryoverexpcustomdate from ptotypes where typeid = @ptotype";
            cmd.Parameters.AddWithValue("@ptotype", EnumHelper.GetStringFromPTOType(ptotype));
            ProPTOCalculator.TypeMaxCarryInfo info = null;
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                //if there is more than 1 record returned this is a problem. The return value of this method can be changed
                //to a list of MaxRule objects and any configuration issues should be figured out.
                try
                {
                    // Only the first row is used.
                    if (dr.Read())
                    {
                        string typeid = string.Empty;
                        // Each column has its own try, so a NULL or badly formatted value leaves
                        // that one field at its default (empty string or DateTime.MinValue) and
                        // reading goes on.
                        try { typeid = dr.GetString(0); }
                        catch { }
                        string maxresetdate = string.Empty;
                        try { maxresetdate = dr.GetString(1); }
                        catch { }
                        DateTime maxresetcustomdate = DateTime.MinValue;
                        try { maxresetcustomdate = DateTime.Parse(dr.GetString(2)); }
                        catch { }
                        string maxexpstartdate = string.Empty;
                        try { maxexpstartdate = dr.GetString(3); }
                        catch { }
                        DateTime maxexpcustomdate = DateTime.MinValue;
                        try { maxexpcustomdate = DateTime.Parse(dr.GetString(4)); }
                        catch { }
                        string carryoverexpstartdate = string.Empty;
                        try { carryoverexpstartdate = dr.GetString(5); }
                        catch { }
                        DateTime carryoverexpcustomdate = DateTime.MinValue;
                        try { carryoverexpcustomdate = DateTime.Parse(dr.GetString(6)); }
                        catch { }

                        info = new ProPTOCalculator.TypeMaxCarryInfo(typeid, EnumHelper.GetPTODateFromString(maxresetdate), maxresetcustomdate, EnumHelper.GetPTODateFromString(maxexpstartdate), maxexpcustomdate, EnumHelper.GetPTODateFromString(carryoverexpstartdate), carryoverexpcustomdate);
                    }
                }
                catch { }
            }

            if (info == null)
            {
                this.MakeAlert("Custimaztion Error", "Unable to determine PTO Type Info for: " + ptotype + ". Will be unable to determine if overall Maximum applies to Employee: " + empid, "High", null, scon);
                return null;
            }

            // The same command object is reused, so the old parameter must be cleared before the
            // new one is added.
            cmd.CommandText = "Select STRTDATE, BENADJDATE, INACTIVE from UPR00100 where EMPLOYID = @empid";
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@empid", empid);
            HireInfo hi = null;
            List<string> hireInfo = new List<string>();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                try
                {
                    if (dr.Read())
                    {
                        // Dates are passed on as short date strings because HireInfo takes
                        // strings. A NULL in any of these columns throws and is swallowed, which
                        // leaves fewer than three entries.
                        hireInfo.Add(dr.GetDateTime(0).ToShortDateString());
                        hireInfo.Add(dr.GetDateTime(1).ToShortDateString());
                        hireInfo.Add(dr.GetByte(2).ToString());
                    }
                }
                catch { }
            }
            // Fewer than three values means the row was missing or one column failed to read.
            if(hireInfo.Count < 3) {
                this.MakeAlert("Custimaztion Error", "Unable to collect Employee Hire Info for employee: " + empid +". Unable to determine if overall Maximum applies.", "MEDIUM", null, scon);
                return null;
            }
            hi = new HireInfo(empid, hireInfo[0], hireInfo[1], hireInfo[2] == "1" ? true : false, scon);

            bool foundOne = false;

            MaxRule mr = null;
            try
            {
                // The DataTable loads below need an open connection.
                if (scon.State != ConnectionState.Open)
                {
                    scon.Open();
                }
                // Only ptomaxes is checked, and both tables are filled together, so they load as a
                // pair once for the process.
                if (JalteNoCustomization.ptomaxes == null)
                {
                    JalteNoCustomization.ptomaxes = Syvetix.SqlUtils.ExecuteReader("select * from ptomaxes order by max", scon);
                    JalteNoCustomization.ptocarries = Syvetix.SqlUtils.ExecuteReader("select * from ptocarries order by carryovermax", scon);
                }

                // With no carry-over match, carryMax keeps the -1 given here, which
                // AlterActualHoursIssued reads as having no cap.
                mr = new MaxRule(info.typeid, empid, empClass, null, 100, 'P', -1);
                DateTime dt = this.GetExpStartDate(hi, info.typeid, empid, info.MaxExpStartDateID, info.MaxExpCustomDate, scon);
                // f is the partial years of service from the maximum's start date to the check
                // date. It goes into the filter with two decimals, for example 3.50, which matches
                // a band with begyear 3 and endyear 5.
                decimal f = EnumHelper.GetPartialYearsBetween(dt, ProPTOCalculator.CheckDate);

                // Values are escaped because DataTable.Select takes a filter expression string.
                // Rows for the given class or for ALL both match, and the sort by max puts the
                // smallest cap first.
                DataRow[] rows = JalteNoCustomization.ptomaxes.Select("ptotypeid = '" + EscapeFilterValue(info.typeid) + "' and (empclassid = '" + EscapeFilterValue(empClass) + "' or empclassid = 'ALL') and begyear <= " + f.ToString("F2") + " and endyear >= " + f.ToString("F2"), "max");
                if (rows.Length > 0)
                {
                    foundOne = true;
                    try
                    {
                        // The column may come back as a double or an int depending on its database
                        // type. The double cast is tried first and the int cast is used on
                        // failure.
                        mr.maxAllowed = (decimal)((double)rows[0]["max"]);
                    }
                    catch (Exception e)
                    {
                        GSUtils.Logger.WriteToLog("Error collecting Maximum Information, attempting alternate cast.", e);
                        mr.maxAllowed = ((int)rows[0]["max"]);
                    }
                }

                // The carry-over band is measured from its own start date setting, which can
                // differ from the maximum's start date.
                dt = GetExpStartDate(hi, info.typeid, empid, info.CarryExpStartDateID, info.CarryExpCustomDate, scon);
                f = EnumHelper.GetPartialYearsBetween(dt, ProPTOCalculator.CheckDate);
                rows = JalteNoCustomization.ptocarries.Select("ptotypeid = '" + EscapeFilterValue(info.typeid) + "' and (empclassid = '" + EscapeFilterValue(empClass) + "' or empclassid = 'ALL') and begyear <= " + f.ToString("F2") + " and endyear >= " + f.ToString("F2"), "carryovermax");
                if (rows.Length > 0)
                {
                    foundOne = true;
                    // Both string casts throw on a NULL value, and that lands in the outer catch.
                    // foundOne is already true at that point, so a partly filled rule is still
                    // returned.
                    mr.carryDate = EnumHelper.GetPTODateFromString((string)rows[0]["carryoverdateid"]);
                    mr.carryMaxType = ((string)rows[0]["carryovermaxtype"])[0];
                    try
                    {
                        mr.carryMax = (decimal)((double)rows[0]["carryovermax"]);
                    }
                    catch (Exception e)
                    {
                        GSUtils.Logger.WriteToLog("Error collecting Maximum Information, attempting alternate cast.", e);
                        mr.carryMax = ((int)rows[0]["carryovermax"]);
                    }
                    mr.ToString();
                }
            }
            catch (Exception e)
            {
                // Any failure in the lookups is logged and alerted. The return value then depends
                // only on whether a band was matched before the failure.
                String errorstr = "Error Identifying Maximum value for PTO Type " + info.typeid + " for " + empid + ". No Maximum was applied.";
                GSUtils.Logger.WriteToLog(errorstr);
                this.MakeAlert("Indeterminant Maximum Rule", errorstr, "MEDIUM", e, scon);
            }
            // A type with neither a max band nor a carry-over band yields null, and callers raise
            // their own alert.
            if (!foundOne)
            {
                return null;
            }
            return mr;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted DataTable filter literal. For
        /// example, O'Neil becomes O''Neil. Null passes through unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

		/// <summary>
        /// Gets the expected start date for applying the rule.
        /// </summary>
        /// <param name="hi">The hireinfo of the employee.</param>
        /// <param name="typeid">The PTO Typeid that is being used</param>
        /// <param name="empid">The employee being accessed.</param>
        /// <param name="startDateID">The start date that will be used.</param>
        /// <param name="customDate">If start date is custom, then this is the value associated to the start date.</param>
        /// <param name="scon">The SQL connection to use if accessing the database</param>
        private DateTime GetExpStartDate(HireInfo hi, string typeid, string empid, PTODates startDateID, DateTime customDate, SqlConnection scon)
        {
            // The base date comes from HireInfo for the chosen start date id. Only the Custom id
            // changes it further.
            DateTime dt = hi.GetDateToUse(startDateID, null, scon);
            if (startDateID == PTODates.Custom)
            {
                // The custom month and day are applied in the year of the base date. If the result
                // falls before the base date it moves to the next year. Example: a base of
                // 6/1/2020 with custom 3/15 gives 3/15/2021.
                DateTime newDT = new DateTime(dt.Year, customDate.Month, customDate.Day);
                if (newDT < dt)
                {
                    newDT = newDT.AddYears(1);
                }
                dt = newDT;
            }
            // The alert is only informational. The unusable date is still returned, and the caller
            // computes years of service from it.
            if (dt <= Syvetix.SqlUtils.DateMinValue)
            {
                this.MakeAlert("Calculation Alert", "Error while determining if employee #" + empid + " needed a maximum or carry-over rule applied for " + typeid + ".  The employee''s hire date could not be determined.", "LOW", null, scon);
            }
            return dt;
        }

        /// <summary>
        /// Gets the accumulated during period.
        /// </summary>
        /// <param name="aboutToAccrue">The amount of time about to be accrued.</param>
        /// <param name="ptocode">The ptocode.</param>
        /// <param name="empid">The empid.</param>
        /// <param name="collectionStart">The collection start.</param>
        /// <param name="checkEndDate">The check end date.</param>
        /// <param name="earnAmount1">The earn amount1.</param>
        /// <param name="scon">The scon.</param>
        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
        {
            // res starts as the engine's proposed hours and may be reduced by the carry-over cap.
            // It is also the amount folded into the cached balances below, so the cache tracks
            // what is actually issued.
            decimal res = aboutToAccrue;
            // The cache must be loaded before PTOcodes and empData are used. It loads only once
            // per instance.
            FillCachedData(scon);
            PTOCode pcode = this.PTOcodes[ptocode];
            GetAlternateEmployeeClasses(scon);
            // These fall back to the engine's dates when the capture period could not be read,
            // which FillCachedData marks with MinValue.
            DateTime startDate = this.transStart == DateTime.MinValue ? collectionStart : this.transStart;
            DateTime endDate = this.transEnd == DateTime.MinValue ? checkEndDate : this.transEnd;
            // An employee missing from the alternate map gets an empty class, which matches only
            // rule rows whose class is ALL.
            MaxRule mr = this.GetMaxRule(pcode.type, empid, this.altEmployeeClasses.ContainsKey(empid) ? this.altEmployeeClasses[empid] : string.Empty, scon);
            // This is the cached balance before anything in this call changes it. It throws for an
            // employee not found in empData.
            decimal currentBal = this.empData[empid].Balances[EnumHelper.GetStringFromPTOType(pcode.type)];
            if (mr != null)
            {
                // carryMax defaults to -1 when only a maximum row matched and no carry-over row
                // did. In that case no carry-over cap is applied.
                if (mr.carryMax >= 0 && (aboutToAccrue+currentBal) > mr.carryMax)
                {
                    // Example: a balance of 70, an accrual of 10 and a carryMax of 72 give the
                    // 2 hours of headroom below the cap.
                    res = Math.Max(0m, mr.carryMax - currentBal);
                }
            }
            else {
                this.MakeAlert("Customization Error", "Unable to determine " + pcode.type.ToString() + " absolute Maximum for employee: " + empid + ". Employee may have accrued time in excess of the appropriate absolute maximum.", "Medium", null, scon);
            }

            try
            {
                // Accumulator codes (types C1 and C2) take the transfer path. Every other code
                // only adds res to its cached balance.
                if (PTOAccumulatorCodeIDs.Contains(ptocode) && empData.ContainsKey(empid))
                {
                    string accumulatorBalanceType = EnumHelper.GetStringFromPTOType(pcode.type);
                    // Maps the accumulator to its paired accrual type by list position, for
                    // example C1 to VAC.
                    string accrualBalanceType = PTOAccrualTypes[PTOAccumulatorTypes.IndexOf(accumulatorBalanceType)];
                    decimal currentHoursToZero;
                    EmployeeData ed = this.empData[empid];
                    // The start date comes from the PTO code's own rules, fed with the cached hire
                    // dates. The two flags tell it whether earn and use modifiers are set.
                    DateTime benApplicableDate = pcode.GetStartDate(new HireInfo(empid, ed.HireDate.ToShortDateString(), ed.AdjHireDate.ToShortDateString(), ed.Inactive, scon), collectionStart, (pcode.earnmodifier > 0 ? true : false), (pcode.usemodifier > 0 ? true : false), scon);
                    DateTime now = benApplicableDate;

                    // The loop always runs at least once, so the result is the first yearly repeat
                    // after the computed date that is also on or after startDate. Example: a
                    // computed date of 3/1/2015 and a startDate of 6/1/2020 give 3/1/2021.
                    while (benApplicableDate < startDate || benApplicableDate <= now)
                    {
                        benApplicableDate = benApplicableDate.AddYears(1);
                    }
                    

                    TimeSpan accLagTime = new TimeSpan(0);
                    if (ed.LastAccrualDates.ContainsKey(accumulatorBalanceType))
                    {
                        // accLagTime is startDate minus the last accrual date for this
                        // accumulator, and it stays zero when no accrual history exists. A gap of
                        // at most one day either way counts as no lag.
                        accLagTime = startDate.Subtract(ed.LastAccrualDates[accumulatorBalanceType]);
                    }
                    

                    // The transfer runs when the yearly date falls inside the period. It also runs
                    // when the lag is more than a day but under 366 days, the last accrual was on
                    // or after the previous yearly date, and that previous date is on or before
                    // startDate.
                    if ((startDate <= benApplicableDate && benApplicableDate <= endDate) ||
                        ((accLagTime.TotalDays < -1 || accLagTime.TotalDays > 1) &&
                        accLagTime.TotalDays < 366 &&
                        ed.LastAccrualDates.ContainsKey(accumulatorBalanceType) &&
                        ed.LastAccrualDates[accumulatorBalanceType] >= benApplicableDate.AddYears(-1) &&
                        benApplicableDate.AddYears(-1) <= startDate))
                    {
                        // Moves the whole accumulator balance plus this period's hours. Example:
                        // C1 at 30, res 5 and VAC at 40 send VAC=75 and C1=-5 to the procedure.
                        // After res is added below, the cached C1 is back to 0.
                        currentHoursToZero = this.empData[empid].Balances[accumulatorBalanceType] + res;
                        
                        // These must run before the cache updates, because
                        // CreateAccrualTransaction sends the cached balance plus hours as the new
                        // absolute value.
                        this.CreateAccrualTransaction(empid, accrualBalanceType, currentHoursToZero, scon);
                        this.CreateAccrualTransaction(empid, accumulatorBalanceType, -1*currentHoursToZero, scon);
                        this.empData[empid].Balances[accrualBalanceType] += currentHoursToZero;
                        this.empData[empid].Balances[accumulatorBalanceType] -= currentHoursToZero;
                    }
                    else if ((accLagTime.TotalDays < -1 || accLagTime.TotalDays > 1) &&
                        accLagTime.TotalDays >= 366 &&
                        ed.LastAccrualDates.ContainsKey(accumulatorBalanceType) &&
                        ed.LastAccrualDates[accumulatorBalanceType] >= benApplicableDate.AddYears(-1) &&
                        benApplicableDate.AddYears(-1) <= startDate)
                    {
                        decimal toZero = empData[empid].Balances[accumulatorBalanceType];
                        if (toZero > 0)
                        {
                            CreateAccrualTransaction(empid, accumulatorBalanceType, -1 * toZero, scon);
                            empData[empid].Balances[accumulatorBalanceType] -= toZero;
                        }
                    }
                    // The engine adds res to the holding balance after this returns.
                    this.empData[empid].Balances[accumulatorBalanceType] += res;
                }
                else
                {
                    if (this.empData.ContainsKey(empid))
                    {
                        //this is a sick/vac transaction. increase their recorded balance by the about to add amount and return
                        this.empData[empid].Balances[EnumHelper.GetStringFromPTOType(pcode.type)] += res;
                    }
                }
            }
            catch (Exception e)
            {
                GSUtils.Logger.WriteToLog("Customization logic to alter hours failed for employee["+empid + "] for ptocode[" + ptocode + "]", e);
                this.MakeAlert("Customization Error", "Customization logic to alter hours failed for employee[" + empid + "] for ptocode[" + ptocode + "]", "HIGH", e, scon);
            }


            return res;
        }

        /// <summary>
        /// For the three adjustment types, the engine's adjustment amount is added to the cached
        /// balance, so later accrual calls in the run cap and transfer against the adjusted figure.
        /// The transaction date is returned unchanged in every case.
        /// </summary>
        public override DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type,
            decimal amount, SqlConnection conn)
        {
            switch (transtype)
            {
                case "CarryOverAdj":
                case "PTOReduction":
                case "MaxAdjustment":
                    if (this.empData.ContainsKey(empid))
                    {
                        this.empData[empid].Balances[EnumHelper.GetStringFromPTOType(type)] += amount;
                    }
                    return curTransDate;
                default:
                    return curTransDate;
            }
        }

        private void CreateAccrualTransaction(string empid, string desttypeid, decimal hours, SqlConnection scon)
        {
            try
            {
                SqlCommand createTempTrans = new SqlCommand("ptoupdatetemppto", scon);
                createTempTrans.CommandType = CommandType.StoredProcedure;
                createTempTrans.Parameters.AddWithValue("@empid", empid);
                createTempTrans.Parameters.AddWithValue("@" + desttypeid, empData[empid].Balances[desttypeid] + hours);
                createTempTrans.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                GSUtils.Logger.WriteToLog("(Cust) failed to update temp transactions for [" + empid + "] adding " + hours + " hours to " + desttypeid + " balance.", e);
                this.MakeAlert("Customization Error", "(Cust) failed to update temp transactions for [" + empid + "] adding " + hours + " hours to " + desttypeid + " balance.", "HIGH", e, scon);
            }
        }

		#endregion Finalize Section

        #region Utility Methods
        /// <summary>
        /// Fills the cached data.
        /// </summary>
        /// <param name="conn">The conn.</param>
        private void FillCachedData(SqlConnection conn)
        {
            // After the first call the flag stays set, so later calls in this instance reuse the
            // loaded data.
            if (!this.cached)
            {
                // Employee data comes first so that the last accrual dates loaded inside it have
                // employees to attach to.
                FillEmployeeData(conn);
                FillPTOCodeData(conn);
                Hashtable ht = ProPTOCalculator.GetPTOCodes(conn);
                this.PTOcodes = new Dictionary<string, PTOCode>();
                foreach (string key in ht.Keys)
                {
                    if (this.PTOcodes.ContainsKey(key))
                    {
                        PTOcodes[key] = (PTOCode)ht[key];
                    }
                    else
                    {
                        PTOcodes.Add(key, (PTOCode)ht[key]);
                    }
                }

                SqlCommand c = new SqlCommand("Select Min(transstartdate) from ptocapture", conn);
                // An empty ptocapture returns NULL, whose string form fails to parse. That leaves
                // MinValue and raises an alert.
                if (!DateTime.TryParse(c.ExecuteScalar().ToString(), out this.transStart))
                {
                    this.transStart = DateTime.MinValue.Date;
                    this.MakeAlert("Indeterminate Date", this.Name + ": Customization failed to determine Period start date from capture.", "HIGH", null, conn);
                }

                c.CommandText = "Select Max(transenddate) from ptocapture";
                if (!DateTime.TryParse(c.ExecuteScalar().ToString(), out this.transEnd))
                {
                    this.transEnd = DateTime.MinValue.Date;
                    this.MakeAlert("Indeterminate Date", this.Name + ": Customization failed to determine Period end date from capture.", "HIGH", null, conn);
                }


                this.cached = true;
            }
        }

        /// <summary>
        /// Fills the PTO code data.
        /// </summary>
        /// <param name="conn">The conn.</param>
        private void FillPTOCodeData(SqlConnection conn)
        {
            // Rebuilt from scratch on each call.
            PTOAccumulatorCodeIDs = new List<string>();
            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }
            if (JalteNoCustomization.PTOAccumulatorTypes.Count > 0)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                // The resulting text looks like "typeid = @typeid0 or typeid = @typeid1 ", one
                // parameter per accumulator type. The Count check above prevents an empty WHERE
                // clause.
                cmd.CommandText = "Select codeid from ptocodes where ";
                for (int i = 0; i < JalteNoCustomization.PTOAccumulatorTypes.Count; i++)
                {
                    string val = JalteNoCustomization.PTOAccumulatorTypes[i];
                    string param = "@typeid" + i;
                    cmd.CommandText += (i > 0 ? "or " : "") + "typeid = " + param + " ";
                    cmd.Parameters.AddWithValue(param, val);
                }
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        string cid = dr.GetString(dr.GetOrdinal("codeid"));
                        // A code id is stored once even if several rows return it.
                        if (!PTOAccumulatorCodeIDs.Contains(cid))
                        {
                            PTOAccumulatorCodeIDs.Add(cid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the employee data.
        /// </summary>
        /// <param name="conn">The conn.</param>
        private void FillEmployeeData(SqlConnection conn)
        {
            this.empData = new Dictionary<string, EmployeeData>();

            if (conn.State != System.Data.ConnectionState.Open)
            {
                conn.Open();
            }

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            // The left join keeps employees with no PTOEMPAV row. Their balance columns come back
            // NULL and stay at 0.
            cmd.CommandText = "Select emp.EMPLOYID, emp.EMPLCLAS, emp.EMPLOYMENTTYPE, emp.WKHRPRYR, emp.STRTDATE, emp.BENADJDATE, emp.INACTIVE, pto.VAC, pto.SICK, pto.PER, pto.FML, pto.FAM, pto.c1, pto.c2, pto.c3 from UPR00100 emp left join PTOEMPAV pto on emp.EMPLOYID = pto.EMPLOYID";
            // Names and order must match the SELECT list, because EmployeeData uses each name's
            // position here as the column ordinal. Only VAC, SICK, C1 and C2 are turned into
            // balances.
            List<String> fields = new List<String>
            {
                "EMPLOYID",
                "EMPLCLAS",
                "EMPLOYMENTTYPE",
                "WKHRPRYR",
                "STRTDATE",
                "BENADJDATE",
                "INACTIVE",
                "VAC",
                "SICK",
                "PER",
                "FML",
                "FAM",
                "C1",
                "C2",
                "C3"
            };

            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                while (dr.Read())
                {
                    EmployeeData ed = new EmployeeData(dr, fields);
                    // If an employee id appears more than once, the last row read wins.
                    if (empData.ContainsKey(ed.EmployeeID))
                    {
                        empData[ed.EmployeeID] = ed;
                    }
                    else
                    {
                        empData.Add(ed.EmployeeID, ed);
                    }
                }
            }
            // Must run after empData is filled. A history row for an unknown employee is
            // skipped.
            this.FillLastAccumulatorAccrueDates(conn);
        }

        /// <summary>
        /// For every PTO type, stores each employee's latest PTOAccrual transaction date, keyed by
        /// the type's string id. AlterActualHoursIssued looks these up with the accumulator type
        /// string to measure the lag.
        /// </summary>
        private void FillLastAccumulatorAccrueDates(SqlConnection conn)
        {
            foreach (PTOTypes t in Enum.GetValues(typeof(PTOTypes)))
            {
                // None has no type id.
                if (t == PTOTypes.None)
                    continue;
                string ptoTypeID = EnumHelper.GetStringFromPTOType(t);
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "Select empid, Max(transdate) as LastAccrueDate from ptotransactionhistory where transtype = 'PTOAccrual' and ptotypeid = @typeid GROUP BY empid";
                cmd.Parameters.AddWithValue("@typeid", ptoTypeID);
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Trimmed so that it matches the trimmed keys in empData.
                        string empid = dr.GetString(0).Trim();
                        DateTime lastAccDate = dr.GetDateTime(1);
                        if (this.empData.ContainsKey(empid))
                        {
                            this.empData[empid].LastAccrualDates[ptoTypeID] = lastAccDate;
                        }
                    }
                }

            }
        }

        #endregion Utiltiy
        #endregion

    }
}
