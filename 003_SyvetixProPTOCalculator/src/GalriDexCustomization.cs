/*
 * Adjusts accrual, experience dates and maximums for company id 17695, centred on an accumulator
 * type C1 that can spill into vacation VAC, and a float type PER. Each override first calls
 * FillCachedData. That loads, once per registration, employee data, the code ids of the C1 and PER
 * types, and the PTO code table. Experience for C1 and PER codes is counted from January 1. C1
 * accrual is prorated in an employee's first calendar year, and when the pay period crosses a year
 * boundary the C1 balance plus the accrual moves to VAC through the stored procedure. SICK
 * maximums are scaled by the employee's yearly hours against 2080.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using Syvetix.ProPTO.Calculator;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    public class GalriDexCustomization : IndividualCarryover
    {
        /// <summary>
        /// Type ids whose maximum AlterMaxRule scales by the employee's yearly hours.
        /// </summary>
        private static List<string> CustomMaxTypes = new List<string>(new string[] { "SICK" });

        /// <summary>
        /// EmploymentType values used by the first-year proration. A value in neither list gets no
        /// proration.
        /// </summary>
        private static List<int> ExemptTypes = new List<int>(new int[] { 1 });
        private static List<int> NonExemptTypes = new List<int>(new int[] { 2, 3, 4, 5, 6 });

        /// <summary>
        /// Every balance type loaded per employee. Each name is both a Balances key and a field
        /// name looked up in the column list passed to EmployeeData.
        /// </summary>
        private static List<string> PTOTypes = new List<string>(new string[] { "VAC", "SICK", "PER", "FML", "FAM", "C1", "C2", "C3" });


        /// <summary>
        /// Cleared by RegisterSupport and set only once all three caches have loaded.
        /// </summary>
        private bool cached = false;
        private const string PTOFloatType = "PER";
        private const string PTOAccumulatorType = "C1";
        private const string PTOAccrualType = "VAC";

        /// <summary>
        /// Keyed by trimmed employee id, where a later duplicate row replaces an earlier one.
        /// </summary>
        private Dictionary<string, EmployeeData> EmpDat;
        /// <summary>
        /// Code ids whose type is C1 or PER, filled by FillPTOCodeData and used to pick which codes
        /// the overrides act on.
        /// </summary>
        private List<string> PTOAccumulatorCodeIDs;
        private List<string> PTOFloatCodeIDs;
        private Dictionary<string, PTOCode> PTOcodes;


        public override string Name
        {
            get { return "Harborline Mission PTO Customization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            cached = false;
            return companyid == 17695;
        }

        /// <summary>
        /// Codes of the C1 or PER types count experience from January 1 of the old start date's
        /// year, so a mid-year start counts from the first of that year. Other codes defer to the
        /// base class.
        /// </summary>
        public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
            FillCachedData(scon);

            if (PTOAccumulatorCodeIDs.Contains(codeid) || PTOFloatCodeIDs.Contains(codeid))
            {
                return new DateTime(oldstartdate.Year, 1, 1);
            }

            return base.ChangeStartDateForExperience(empid, oldstartdate, hi, codeid, startdate, scon);
        }

        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
        {
            decimal ToReturn = aboutToAccrue;
            FillCachedData(scon);

            // Only C1 codes for cached employees are altered. Any other code, or an unknown
            // employee, is logged and gets aboutToAccrue back unchanged.
            if (PTOAccumulatorCodeIDs.Contains(ptocode) && EmpDat.ContainsKey(empid))
            {
                //Un/Ex first year employees get this year pro rated.
                if (EmployeeInFirstCalYear(empid, ptocode, collectionStart, checkEndDate, scon))
                {
                    //for EXEMPT employees we add the hours back, since it was subtracted
                    //for NON-EX employees we remove the hours since we don't get these hours
                    int NumberOfMonths = 0;
                    // This month count holds the whole months spanned, counting both the start and
                    // end months. It is also the divisor below, so a value of zero would throw.
                    int numberOfMonthsInYear = 12 * (checkEndDate.Year - collectionStart.Year) + checkEndDate.Month - collectionStart.Month + 1;

                    // Exempt employees count Feb, Jul and Oct from the start month to the end month,
                    // December at most. Non-exempt employees count Apr and Oct. Any other
                    // employment type counts nothing and keeps the accrual unchanged.
                    for (int month = collectionStart.Month; (month <= Math.Min(12, 12 * (checkEndDate.Year - collectionStart.Year) + checkEndDate.Month)); month++)
                    {
                        if (ExemptTypes.Contains(EmpDat[empid].EmploymentType) && (month == 2 || month == 7 || month == 10))
                        {
                            NumberOfMonths += 1;
                        }
                        else if (NonExemptTypes.Contains(EmpDat[empid].EmploymentType) && (month == 4 || month == 10))
                        {
                            NumberOfMonths += 1;
                        }
                    }

                    // For a period spanning January through December of one year, an exempt
                    // employee counts 3 months, giving aboutToAccrue × (1 + 3/12) = × 1.25. A
                    // non-exempt employee counts 2, giving × (1 − 2/12). A single-month period in
                    // April gives a non-exempt employee 0.
                    if (ExemptTypes.Contains(EmpDat[empid].EmploymentType))
                    {
                        ToReturn = aboutToAccrue + ((aboutToAccrue / numberOfMonthsInYear) * NumberOfMonths);
                    }
                    else if (NonExemptTypes.Contains(EmpDat[empid].EmploymentType))
                    {
                        ToReturn = aboutToAccrue - ((aboutToAccrue / numberOfMonthsInYear) * NumberOfMonths);
                    }
                }

                // When the period crosses into a new year, the loaded C1 balance plus this accrual
                // moves to VAC. With C1 loaded at 20 and ToReturn 4, d is 24, so VAC is sent as
                // its loaded balance + 24 and C1 as 20 − 24 = −4. ToReturn is still returned as
                // the accrual.
                if (collectionStart.Year < checkEndDate.Year)
                {
                    decimal d = EmpDat[empid].Balances[PTOAccumulatorType] + ToReturn;

                    CreateAccrualTransaction(empid, PTOAccrualType, d, scon);
                    CreateAccrualTransaction(empid, PTOAccumulatorType, -1 * d, scon);
                }
            }
            else
            {
                Logger.WriteToLog("Customization logic to alter hours did not fire for employee[" + empid + "] for ptocode[" + ptocode + "]");
            }


            return ToReturn;
        }

        /// <summary>
        /// For SICK types the rule is changed in place: maxAllowed × HrsPerYear / 2080, so a
        /// maximum of 80 for 1560 yearly hours becomes 60. Other types, and employees missing from
        /// the cache, keep the rule unchanged, and a missing employee also raises an alert.
        /// </summary>
        public override void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, 
            HireInfo hi, MaxRule mr, SqlConnection scon)
        {
            FillCachedData(scon);

            if (CustomMaxTypes.Contains(ti.typeid))
            {
                if (EmpDat.ContainsKey(empid))
                {
                    mr.maxAllowed = ((decimal)EmpDat[empid].HrsPerYear / (decimal)2080) * mr.maxAllowed;
                }
                else
                {
                    Logger.WriteToLog("(Cust) failed to update Max Rule for [" + empid + "] no Employee Data avaialble.");
                    this.MakeAlert("Max Rule Adjustment failed", "(Cust) failed to update Max Rule for [" + empid + "] no Employee Data avaialble.", "High", null, scon);
                }
            }
        }

        /// <summary>
        /// Sends the new absolute balance to the stored procedure: the balance loaded with the
        /// cache plus hours. Balances is not updated here, so every call builds on the loaded
        /// values. Failures are logged and swallowed, and the caller carries on.
        /// </summary>
        private void CreateAccrualTransaction(string empid, string desttypeid, decimal hours, SqlConnection scon)
        {
            //create a temp capture batch with just this data; use desttype in it; save to ptohist
            try
            {
                SqlCommand dcom = new SqlCommand("ptoupdatetemppto", scon);
                dcom.CommandType = CommandType.StoredProcedure;
                dcom.Parameters.AddWithValue("@empid", empid);
                // Balances holds an entry for every type in PTOTypes, so the C1 and VAC lookups
                // made by the caller always find a key.
                dcom.Parameters.AddWithValue("@" + desttypeid, EmpDat[empid].Balances[desttypeid] + hours);
                dcom.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("(Cust) failed to update temp transactions for [" + empid + "] adding " + hours + " hours to balance.", ex);
            }
        }

        /// <summary>
        /// An employee is in the first calendar year when the code's start date, computed with both
        /// modifiers enabled, falls in the same year as the period end. An employee missing from
        /// the cache counts as not first-year.
        /// </summary>
        private bool EmployeeInFirstCalYear(string empid, string codeid, DateTime collectionStart /*start*/, DateTime periodEnd /*end*/, SqlConnection conn)
        {
            PTOCode pc = this.PTOcodes[codeid];

            if (!EmpDat.ContainsKey(empid))
            {
                Logger.WriteToLog("No Employee Data found for [" + empid + "].  Unable to determine 1st year status.");
                return false;
            }

            EmployeeData ed = EmpDat[empid];
            HireInfo hi = new HireInfo(empid, ed.HireDate.ToShortDateString(), ed.AdjHireDate.ToShortDateString(), ed.Inactive, conn);

            return (pc.GetStartDate(hi, collectionStart, true, true, conn).Year == periodEnd.Year);
        }

        private void FillCachedData(SqlConnection conn)
        {
            if (!cached)
            {
                FillEmployeeData(conn);
                FillPTOCodeData(conn);

                // The Hashtable is copied into a typed dictionary so later lookups need no cast. A
                // value that is not a PTOCode makes the cast throw, and the flag then stays unset.
                Hashtable temp = ProPTOCalculator.GetPTOCodes(conn);
                PTOcodes = new Dictionary<string, PTOCode>();

                foreach (string key in temp.Keys)
                {
                    if (PTOcodes.ContainsKey(key))
                    {
                        PTOcodes[key] = (PTOCode)temp[key];
                    }
                    else
                    {
                        PTOcodes.Add(key, (PTOCode)temp[key]);
                    }
                }

                cached = true;
            }
        }

        /// <summary>
        /// Runs one command twice, first for the accumulator type and then for the float type by
        /// changing the parameter value. Repeated code ids are dropped. The connection is opened if
        /// needed and is left open.
        /// </summary>
        private void FillPTOCodeData(SqlConnection conn)
        {
            PTOAccumulatorCodeIDs = new List<string>();
            PTOFloatCodeIDs = new List<string>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            SqlCommand scom = new SqlCommand();
            scom.Connection = conn;

            scom.CommandText = "Select codeid from ptocodes where typeid = @typeid";

            scom.Parameters.AddWithValue("@typeid", PTOAccumulatorType);
            using (SqlDataReader reader = scom.ExecuteReader())
            {
                while (reader.Read())
                {
                    String tmp = reader.GetString(reader.GetOrdinal("codeid"));

                    if (!PTOAccumulatorCodeIDs.Contains(tmp))
                    {
                        PTOAccumulatorCodeIDs.Add(tmp);
                    }
                }

            }

            // Reusing the command keeps the same text and parameter, and each reader closes before
            // the next executes.
            scom.Parameters["@typeid"].Value = PTOFloatType;
            using (SqlDataReader reader = scom.ExecuteReader())
            {
                while (reader.Read())
                {
                    String tmp = reader.GetString(reader.GetOrdinal("codeid"));

                    if (!PTOFloatCodeIDs.Contains(tmp))
                    {
                        PTOFloatCodeIDs.Add(tmp);
                    }
                }

            }
        }

        /// <summary>
        /// Reads every employee with a left join, so an employee without a PTOEMPAV row still loads
        /// with NULL balances. svals lists the column names in the same order as the SELECT, and
        /// EmployeeData finds each ordinal by name through it, so a new column must be added at the
        /// same position in both.
        /// </summary>
        private void FillEmployeeData(SqlConnection conn)
        {
            EmpDat = new Dictionary<string, EmployeeData>();

            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }

            SqlCommand scom = new SqlCommand();
            scom.Connection = conn;

            scom.CommandText = "Select emp.EMPLOYID, emp.EMPLCLAS, emp.EMPLOYMENTTYPE, " +
            "emp.WKHRPRYR, emp.STRTDATE, emp.BENADJDATE, emp.INACTIVE, pto.VAC, pto.SICK, pto.PER, pto.FML, " +
            "pto.FAM, pto.c1, pto.c2, pto.c3 from UPR00100 emp left join PTOEMPAV pto on emp.EMPLOYID = pto.EMPLOYID";

            List<string> svals = new List<string>();
            svals.Add("EMPLOYID");
            svals.Add("EMPLCLAS");
            svals.Add("EMPLOYMENTTYPE");
            svals.Add("WKHRPRYR");
            svals.Add("STRTDATE");
            svals.Add("BENADJDATE");
            svals.Add("INACTIVE");
            svals.Add("VAC");
            svals.Add("SICK");
            svals.Add("PER");
            svals.Add("FML");
            svals.Add("FAM");
            svals.Add("C1");
            svals.Add("C2");
            svals.Add("C3");

            using (SqlDataReader reader = scom.ExecuteReader())
            {
                while (reader.Read())
                {
                    string empID = reader.GetString(0).Trim();
                    EmployeeData ed = new EmployeeData(reader, svals);

                    if (EmpDat.ContainsKey(ed.EmployeeID))
                    {
                        EmpDat[ed.EmployeeID] = ed;
                    }
                    else
                    {
                        EmpDat.Add(ed.EmployeeID, ed);
                    }
                }
            }
        }

        /// <summary>
        /// Built from one reader row. A field whose name is missing from the list keeps its default
        /// value, such as 0, null or DateTime.MinValue.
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

            public Dictionary<string, decimal> Balances;

            public EmployeeData(SqlDataReader sdr, List<string> fields)
            {
                string tmp = String.Empty;
                int fieldnum = -1;

                if ((fieldnum = fields.IndexOf("EMPLOYID")) != -1)
                {
                    tmp = sdr.GetString(fieldnum).Trim(); this.EmployeeID = (tmp == null ? String.Empty : tmp);
                }

                fieldnum = -1;
                if ((fieldnum = fields.IndexOf("EMPLCLAS")) != -1)
                {
                    tmp = sdr.GetString(fieldnum); this.EmployeeClass = (tmp == null ? String.Empty : tmp);
                }

                fieldnum = -1;
                if ((fieldnum = fields.IndexOf("EMPLOYMENTTYPE")) != -1)
                {
                    Int16 inter = sdr.GetInt16(fieldnum); 
                    tmp = inter.ToString();

                    if (!int.TryParse(tmp, out this.EmploymentType))
                    {
                        this.EmploymentType = -1;
                    }
                }

                fieldnum = -1;
                if ((fieldnum = fields.IndexOf("WKHRPRYR")) != -1)
                {
                    // A yearly-hours value that does not parse falls back to 2080, which leaves
                    // the SICK maximum unscaled in AlterMaxRule.
                    tmp = sdr.GetInt16(fieldnum).ToString();
                    if (!int.TryParse(tmp, out this.HrsPerYear))
                    {
                        this.HrsPerYear = 2080;
                    }
                }

                fieldnum = -1;
                if ((fieldnum = fields.IndexOf("STRTDATE")) != -1)
                {
                    // A start date that does not round-trip through text becomes
                    // DateTime.MaxValue.
                    DateTime temp = sdr.GetDateTime(fieldnum);
                    tmp = temp.ToString();
                    if (!DateTime.TryParse(tmp, out this.HireDate))
                    {
                        this.HireDate = DateTime.MaxValue;
                    }
                }

                fieldnum = -1;
                if ((fieldnum = fields.IndexOf("BENADJDATE")) != -1)
                {
                    tmp = sdr.GetDateTime(fieldnum).ToString();
                    if (!DateTime.TryParse(tmp, out this.AdjHireDate))
                    {
                        this.AdjHireDate = DateTime.MaxValue;
                    }
                }

                fieldnum = -1;
                if ((fieldnum = fields.IndexOf("INACTIVE")) != -1)
                {
                    // INACTIVE is read as a byte and is true only for 1.
                    tmp = sdr.GetByte(fieldnum).ToString();
                    this.Inactive = (tmp == "1");
                }

                // Every type is pre-filled with 0, so a NULL column, such as one from an employee
                // with no PTOEMPAV row, or a value that fails to parse leaves that balance at 0.
                Balances = new Dictionary<string, decimal>();
                foreach (string ptotypestring in PTOTypes)
                {
                    decimal toAdd = 0;
                    Balances.Add(ptotypestring, 0);

                    fieldnum = -1;
                    if ((fieldnum = fields.IndexOf(ptotypestring)) != -1)
                    {
                        if (!sdr.IsDBNull(fieldnum))
                        {
                            tmp = sdr.GetDecimal(fieldnum).ToString();

                            if (decimal.TryParse(tmp, out toAdd))
                            {
                                Balances[ptotypestring] = toAdd;
                            }
                            else
                            {
                                Balances[ptotypestring] = 0;
                            }
                        }
                    }//found field index
                }//foreach type
            }
        }
    }
}
