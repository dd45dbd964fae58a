/*
 * Holds one employee's hire-related dates and picks which one a PTO rule should count from. The
 * constructor parses the hire and adjusted hire dates from text. It then loads the HR custom date
 * columns, the seniority date, the union date and the birth date over the given connection.
 * GetHRColumnsToDates runs first and opens the connection if it is closed, so the later lookups
 * run on an open connection. GetDateToUse maps a PTODates value onto these loaded fields, falls
 * back to the hire date when the chosen date is unset, and lets ProPTOCalculator.Customization,
 * when set, replace the result. A failed lookup leaves its field at DateTime.MinValue instead of
 * throwing.
 */
using System;
using System.Data.SqlClient;
using Syvetix.GSUtils;
using Syvetix.ProPTO;
using System.Collections;

namespace Syvetix.ProPTO.Calculator
{
    public class HireInfo
    {
        /// <summary>
        /// Set by DateTime.Parse in the constructor, which throws on text it cannot parse, so a
        /// constructed instance always has this date from its input.
        /// </summary>
        public DateTime hireDate;
        /// <summary>
        /// Stays DateTime.MinValue when the adjusted hire text is null, cannot be parsed, or
        /// contains the sequence tested with IndexOf in the constructor.
        /// </summary>
        public DateTime adjHireDate;
        public string empid;
        public DateTime seniorityDate;
        public DateTime unionDate;
        public bool inactive;

        /// <summary>
        /// Keys are the column names DATE1_I to DATE5_I, which match PTODates member names so
        /// GetDateToUse can look them up with ptodate.ToString(); null columns have no key at all.
        /// </summary>
        public Hashtable HRColumnsToDates;
        public DateTime birthDate;

        /// <summary>
        /// Shorthand that both falls back to the hire date and applies customization.
        /// </summary>
        public DateTime GetDateToUse(Syvetix.ProPTO.PTODates ptodate, string codeid, SqlConnection scon)
        {
            return GetDateToUse(ptodate, codeid, scon, true, true);
        }

        public DateTime GetDateToUse(Syvetix.ProPTO.PTODates ptodate, string codeid, SqlConnection scon, bool DefaultToHire, bool applyCustomization)
        {
            // Starting at SqlUtils.DateMinValue lets the fallback test after the switch treat as
            // unset every case that assigns nothing, such as Custom, CustomAnniversary, NoEnd or a
            // missing HR column.
            DateTime result = SqlUtils.DateMinValue;
            switch (ptodate)
            {
                case PTODates.AdjustedHireDate:
                case PTODates.AdjustedHireDateAnniversary:
                    result = adjHireDate;
                    break;
                case PTODates.HireDate:
                case PTODates.HireDateAnniversary:
                    result = hireDate;
                    break;
                // None returns at once, skipping both the hire-date fallback and customization.
                case PTODates.None:
                    return DateTime.MinValue;
                case PTODates.HRSeniorityDate:
                    result = seniorityDate;
                    break;
                case PTODates.UnionSeniorityDate:
                    result = unionDate;
                    break;
                case PTODates.YearEnd: //return January 1 of the start year
                    // Adjusted hire wins when it is set, and with DefaultToHire false it is used
                    // even when unset. This case returns directly, so customization runs once here
                    // and the fallback below is skipped.
                    DateTime hireDatetoUse = hireDate;
                    if (adjHireDate > SqlUtils.DateMinValue || !DefaultToHire)
                    {
                        hireDatetoUse = adjHireDate;
                    }
                    if (applyCustomization && ProPTOCalculator.Customization != null)
                    {
                        hireDatetoUse = ProPTOCalculator.Customization.ChangeStartDateForExperience(empid, hireDatetoUse, this, codeid, ptodate, scon);
                    }
                    // For example, an adjusted hire date of 2018-09-14 gives 2018-01-01.
                    return new DateTime(hireDatetoUse.Year,1,1);
                default:
                    // Matches DATE1_I to DATE5_I by enum name; an absent key leaves result unset,
                    // so it falls back to the hire date.
                    if (ptodate.ToString().StartsWith("DATE") && ptodate.ToString().EndsWith("_I"))
                    {
                        if (HRColumnsToDates.Contains(ptodate.ToString()))
                        {
                            result = (DateTime)HRColumnsToDates[ptodate.ToString()];
                        }
                    }
                    else if (ptodate == PTODates.BirthDate || ptodate == PTODates.BirthDateAnniversary)
                    {
                        // Finds the first birthday strictly after the hire date. Hire 2019-06-15
                        // with birth 1990-03-10 gives 2020-03-10, birth 1990-07-02 gives
                        // 2019-07-02, and a birthday on the hire day itself moves to the next
                        // year.
                        if (birthDate.Month < hireDate.Month)
                        {
                            // Math.Min clamps the day to the month length, so a 29 February
                            // birthday becomes 28 February in a non-leap year.
                            result = new DateTime(hireDate.Year + 1, birthDate.Month, Math.Min(DateTime.DaysInMonth(hireDate.Year + 1, birthDate.Month), birthDate.Day));
                        }
                        else if (birthDate.Month == hireDate.Month)
                        {
                            if (birthDate.Day <= hireDate.Day)
                            {
                                result = new DateTime(hireDate.Year + 1, birthDate.Month, Math.Min(DateTime.DaysInMonth(hireDate.Year + 1, birthDate.Month), birthDate.Day));
                            }
                            else 
                            {
                                result = new DateTime(hireDate.Year, birthDate.Month, Math.Min(DateTime.DaysInMonth(hireDate.Year, birthDate.Month), birthDate.Day));
                            }
                        }
                        else 
                        {
                            result = new DateTime(hireDate.Year, birthDate.Month, Math.Min(DateTime.DaysInMonth(hireDate.Year, birthDate.Month), birthDate.Day));
                        }
                        // Birth dates pass through two hooks: this one, and then
                        // ChangeStartDateForExperience after the switch.
                        if (applyCustomization && ProPTOCalculator.Customization != null)
                        {
                            result = ProPTOCalculator.Customization.CustomizeBirthDateStartYear(result, this, codeid, scon);
                        }
                    }
                    break;
            }
            // Any result at or below SqlUtils.DateMinValue counts as unset here.
            if (DefaultToHire && result <= SqlUtils.DateMinValue)//default to hire date
            {
                result = hireDate;
            }
            if (applyCustomization && ProPTOCalculator.Customization != null)
            {
                result = ProPTOCalculator.Customization.ChangeStartDateForExperience(empid, result, this, codeid, ptodate, scon);
            }
            return result;
        }

        public HireInfo(string empid, string hiredate, string adjhiredate, bool inactive, SqlConnection scon)
        {
            this.inactive = inactive;
            this.empid = empid;
            hireDate = DateTime.MinValue;
            adjHireDate = DateTime.MinValue;
            seniorityDate = DateTime.MinValue;
            unionDate = DateTime.MinValue;
            birthDate = DateTime.MinValue;

            // Unlike the adjusted date, a bad hire date is not caught and fails the constructor.
            hireDate = DateTime.Parse(hiredate);
            // A null adjhiredate throws inside this try and, like a parse failure, is swallowed,
            // leaving adjHireDate at MinValue.
            try
            {
                if (adjhiredate.IndexOf("\00") == -1)
                {
                    adjHireDate = DateTime.Parse(adjhiredate);
                }
            }
            catch
            {
            }

            // This call comes first because it opens scon when EX010130 exists and the connection
            // is closed; the three scalar lookups after it never open it themselves.
            HRColumnsToDates = GetHRColumnsToDates(empid, scon);
            seniorityDate = GetSeniorityDate(empid, scon);
            unionDate = GetUnionDate(empid, scon);
            birthDate = GetBirthDate(empid, scon);
        }

        /// <summary>
        /// Returns the latest union seniority date for the employee. It returns MinValue when
        /// HR2UNI01 is absent, when the value does not parse as a date, or when the query fails.
        /// </summary>
        private DateTime GetUnionDate(string empid, SqlConnection scon)
        {
            try
            {
                string testvalue = null;
                if (SqlUtils.TableExists("HR2UNI01", scon))
                {
                    SqlCommand cmdUnionDate = new SqlCommand("select max(SENIORITYDATE_I) from HR2UNI01 where EMPID_I = @empid", scon);
                    cmdUnionDate.Parameters.AddWithValue("@empid", empid);
                    testvalue = cmdUnionDate.ExecuteScalar().ToString();
                }
                DateTime result = DateTime.MinValue;
                if (testvalue != null && MathUtils.TryDate(testvalue, out result))
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Logging is skipped only when the NoDiskLogging setting parses as true; a missing
                // or unparseable setting still logs.
                bool noDisk = false;
                if (!bool.TryParse(Utils.GetPTOSetting("NoDiskLogging", scon), out noDisk))
                {
                    noDisk = false;
                }
                if (!noDisk)
                {
                    Syvetix.GSUtils.Logger.WriteToLog(ex, "Error while getting union date for " + empid);
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Unlike the other lookups, this one queries UPR00100 without a table check and logs every
        /// failure unconditionally. When the employee has no row, ExecuteScalar returns null,
        /// ToString throws, and the catch leads to MinValue.
        /// </summary>
        private DateTime GetBirthDate(string empid, SqlConnection scon)
        {
            try
            {
                string testvalue = null;
                SqlCommand cmdBirthDate = new SqlCommand("select BRTHDATE from UPR00100 where EMPLOYID = @empid", scon);
                cmdBirthDate.Parameters.AddWithValue("@empid", empid);
                testvalue = cmdBirthDate.ExecuteScalar().ToString();
                DateTime result = DateTime.MinValue;
                if (testvalue != null && MathUtils.TryDate(testvalue, out result))
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                Syvetix.GSUtils.Logger.WriteToLog(ex, "Error while getting Birth date for " + empid);
            }
            return DateTime.MinValue;
        }
        
        /// <summary>
        /// Returns the latest seniority date among the employee's active TATM1030 rows (INACTIVE =
        /// 0), with the same MinValue and logging rules as GetUnionDate.
        /// </summary>
        private DateTime GetSeniorityDate(string empid, SqlConnection scon)
        {
            try
            {
                string testvalue = null;
                if (SqlUtils.TableExists("TATM1030", scon))
                {
                    SqlCommand cmdSent = new SqlCommand("select max(SENIORITYDATE_I) from TATM1030 where INACTIVE = 0 and EMPID_I = @empid", scon);
                    cmdSent.Parameters.AddWithValue("@empid", empid);
                    testvalue = cmdSent.ExecuteScalar().ToString();
                }
                DateTime result = DateTime.MinValue;
                if (testvalue != null && MathUtils.TryDate(testvalue, out result))
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                bool noDisk = false;
                if (!bool.TryParse(Utils.GetPTOSetting("NoDiskLogging", scon), out noDisk))
                {
                    noDisk = false;
                }
                if (!noDisk)
                {
                    Syvetix.GSUtils.Logger.WriteToLog(ex, "Error while getting seniority date for " + empid);
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns an empty table when EX010130 does not exist or has no row for the employee; only
        /// the first row read is used.
        /// </summary>
        public Hashtable GetHRColumnsToDates(string empid, SqlConnection scon)
        {
            Hashtable retht = new Hashtable();//keyed with column name ("DATE5_I") with value of the result
            if (SqlUtils.TableExists("EX010130", scon))
            {
                string hrsql = "SELECT DATE1_I, DATE2_I, DATE3_I, DATE4_I, DATE5_I FROM EX010130 WHERE EMPID_I=@empid";
                if (scon.State != System.Data.ConnectionState.Open)
                {
                    scon.Open();
                }
                using (SqlCommand cmd = scon.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = hrsql;
                    cmd.Parameters.AddWithValue("@empid", empid);
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        if (rd.Read())
                        {
                            string colname = string.Empty;
                            for (int i = 1; i <= 5; i++)
                            {
                                colname = "DATE" + i + "_I";
                                // Null columns are skipped, so GetDateToUse finds no key for them
                                // and falls back to the hire date.
                                if (rd.IsDBNull(rd.GetOrdinal(colname)))
                                {
                                    continue;
                                }
                                retht.Add(colname, rd.GetDateTime(rd.GetOrdinal(colname)));
                            }//for
                        }//if read
                    }//reader
                }//command
            }//if exists
            return retht;
        }
    }
}
