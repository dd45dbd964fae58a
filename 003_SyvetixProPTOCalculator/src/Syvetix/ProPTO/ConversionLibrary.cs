/*
 * Converts the short codes stored for PTO settings into enum values and back, measures spans
 * between dates in whole or fractional years and months, and converts time amounts between units.
 * TimeConvert converts in two steps. GetUniversals turns the source amount into days; for the
 * AvgWks and SchWks units it uses weekly hours from payroll or schedule queries, expressed as
 * 8-hour days. GetUnits then turns those days into the target unit. Most code parsers throw on an
 * unknown code, while the PTO type parser returns None and the label translator returns its input.
 * The enums at the end are the values these parsers produce.
 */
using System;
using Syvetix.ProPTO;
using Syvetix.ProPTO.Calculator;

namespace Syvetix.ProPTO
{
    /// <summary>
    /// Static code parsers and date-difference helpers that keep no state.
    /// </summary>
    public class EnumHelper
    {
        /// <summary>
        /// Counts completed anniversaries. Earlier 2015-03-10 to Later 2020-03-09 gives 4, and to
        /// 2020-03-10 gives 5. A 29 February start completes a year only on 1 March in non-leap
        /// years.
        /// </summary>
        public static int GetWholeYearsBetween(DateTime Earlier, DateTime Later)
        {
            if (Later.Month > Earlier.Month || (Later.Month == Earlier.Month && Later.Day >= Earlier.Day))
            {
                return Later.Year - Earlier.Year;
            }
            else
            {
                return Later.Year - Earlier.Year - 1;
            }
        }

        /// <summary>
        /// Returns whole years plus the day-of-year gap over 365, so the result is fractional and a
        /// negative gap is subtracted.
        /// </summary>
        public static decimal GetPartialYearsBetween(DateTime Earlier, DateTime Later)
        {
            // Drops the leap day from Later's day-of-year when Later is past February in a leap
            // year after Earlier's year. Earlier 2019-01-01 and Later 2020-07-01 give 1 + (182 -
            // 1) / 365, about 1.4959. Earlier is never adjusted, even when it falls in a leap
            // year.
            if ((Later.Month > 2) && (Earlier.Year < Later.Year) && (DateTime.IsLeapYear(Later.Year)))
            {
                Later = Later.AddDays(-1);
            }
            if (Later.DayOfYear >= Earlier.DayOfYear)
            {
                return (decimal)(Later.Year - Earlier.Year) +
                    ((decimal)(Later.DayOfYear - Earlier.DayOfYear) / 365m);
            }
            else
            {
                // For example, Earlier 2019-12-01 (day 335) and Later 2020-01-31 (day 31) give 1 -
                // 304/365, about 0.1671.
                return (decimal)(Later.Year - Earlier.Year) -
                    ((decimal)(Earlier.DayOfYear - Later.DayOfYear) / 365m);
            }
        }

        /// <summary>
        /// Counts month-end days after Earlier up to and including Later, stepping one day at a
        /// time. 2020-01-31 to 2020-03-31 gives 2 (29 February and 31 March). It returns 0 when
        /// Later is not after Earlier, and Earlier's time of day stays on the counter for the final
        /// comparison.
        /// </summary>
        public static int GetEndOfMonthsBetween(DateTime Earlier, DateTime Later)
        {
            int MonthCount = 0;
            for (DateTime counter = Earlier.AddDays(1); counter <= Later; counter = counter.AddDays(1))
            {
                if (counter.Day == DateTime.DaysInMonth(counter.Year, counter.Month))
                {
                    MonthCount++;
                }
            }
            return MonthCount;
        }

        /// <summary>
        /// Counts monthly anniversaries of Earlier's day up to Later, then adds a fraction for the
        /// partial month. Earlier 2020-01-15 and Later 2020-03-20 count 15 February and 15 March,
        /// stop at 15 April, and add (30 - 26) / 30, for about 2.1333.
        /// </summary>
        public static decimal GetPartialMonthsBetween(DateTime Earlier, DateTime Later)
        {
            Earlier = Earlier.Date;
            Later = Later.Date;

            decimal MonthCount = 0;
            DateTime counter = new DateTime(Earlier.Year, Earlier.Month, 1);
            DateTime monthdate;
            while (true)
            {
                // Clamps the anniversary day to short months, so a 31 January start uses 29
                // February in 2020.
                int day = Math.Min(DateTime.DaysInMonth(counter.Year, counter.Month), Earlier.Day);
                monthdate = new DateTime(counter.Year, counter.Month, day);

                // Adding the month's length moves counter to the first of the next month.
                counter = counter.AddDays(DateTime.DaysInMonth(counter.Year, counter.Month));

                // Only the first pass lands here, because its anniversary equals Earlier; when
                // Earlier equals Later, that day counts as one month.
                if (monthdate <= Earlier)
                {
                    if (Earlier == Later) MonthCount += 1;
                }
                else
                {
                    if (monthdate > Later) break;
                    else MonthCount += 1;
                }
            }
            TimeSpan ts = monthdate - Later;
            // Math.Max keeps the fraction at zero when the next anniversary is 30 or more days
            // beyond Later.
            MonthCount += Math.Max(0, (30 - (decimal)ts.Days) / 30);
            return MonthCount;
        }

        /// <summary>
        /// Matching ignores case but not whitespace; null, empty or unknown codes return None
        /// rather than throwing.
        /// </summary>
        public static PTOTypes GetPTOTypeFromString(string val)
        {
            if (val == null || val == string.Empty) return PTOTypes.None;
            switch (val.ToUpper())
            {
                case "SICK":
                    return PTOTypes.Sick;
                case "VAC":
                    return PTOTypes.Vacation;
                case "PER":
                    return PTOTypes.Personal;
                case "FAM":
                    return PTOTypes.Family;
                case "FML":
                    return PTOTypes.FamilyMedicalLeave;
                case "EDU":
                    return PTOTypes.Educational;
                case "C1":
                    return PTOTypes.Custom1;
                case "C2":
                    return PTOTypes.Custom2;
                case "C3":
                    return PTOTypes.Custom3;
                default:
                    return PTOTypes.None;
            }
        }

        public static string GetStringFromPTOType(PTOTypes pto)//for backward compat
        {
            return GetStringFromPTOType(pto, false);
        }

        /// <summary>
        /// Inverse of GetPTOTypeFromString. cased lowercases only the three custom codes, and None
        /// throws because it has no code.
        /// </summary>
        public static string GetStringFromPTOType(PTOTypes pto, bool cased)
        {
            switch (pto)
            {
                case PTOTypes.Sick:
                    return "SICK";
                case PTOTypes.Vacation:
                    return "VAC";
                case PTOTypes.Personal:
                    return "PER";
                case PTOTypes.Family:
                    return "FAM";
                case PTOTypes.FamilyMedicalLeave:
                    return "FML";
                case PTOTypes.Educational:
                    return "EDU";
                case PTOTypes.Custom1:
                    if (cased)
                        return "c1";
                    else
                        return "C1";
                case PTOTypes.Custom2:
                    if (cased)
                        return "c2";
                    else
                        return "C2";
                case PTOTypes.Custom3:
                    if (cased)
                        return "c3";
                    else
                        return "C3";
                default:
                    throw new Exception("Unknown PTO Type: " + pto.ToString());
            }
        }

        public static PTODates GetPTODateFromString(string val)
        {
            // Only the exact text NULL is treated as empty here; other spellings of it reach the
            // switch and throw.
            if (val == null || val == string.Empty || val == "NULL") return PTODates.None;
            // This test is case-sensitive and untrimmed, while Enum.Parse ignores case; a
            // DATE..._I name with no matching member makes Enum.Parse throw.
            if (val.StartsWith("DATE") && val.EndsWith("_I"))//an hr table date column.
            {
                return (PTODates)Enum.Parse(typeof(PTODates), val, true);
            }
            // The remaining codes are trimmed and upper-cased; ADJHIRE and ADJHIR both map to
            // AdjustedHireDate.
            switch (val.ToUpper().Trim())
            {
                case "NONE":
                    return PTODates.None;
                case "HIRE":
                    return PTODates.HireDate;
                case "ADJHIRE":
                    return PTODates.AdjustedHireDate;
                case "ADJHIR":
                    return PTODates.AdjustedHireDate;
                case "CALYR":
                    return PTODates.YearEnd;
                case "HIRANN":
                    return PTODates.HireDateAnniversary;
                case "ADJANN":
                    return PTODates.AdjustedHireDateAnniversary;
                case "CUSTOM":
                    return PTODates.Custom;
                case "CUSTANN":
                    return PTODates.CustomAnniversary;
                case "SEN":
                    return PTODates.HRSeniorityDate;
                case "UNSEN":
                    return PTODates.UnionSeniorityDate;
                case "BIRTH":
                        return PTODates.BirthDate;
                case "BRTANN":
                    return PTODates.BirthDateAnniversary;
                default:
                    throw new Exception("Unknown PTO Date Encountered :" + val);
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive; unknown non-empty codes throw.
        /// </summary>
        public static RuleTypes GetRuleTypeFromString(string val)
        {
            if (val == null || val == string.Empty) return RuleTypes.None;
            switch (val)
            {
                case "CONST":
                    return RuleTypes.Constant;
                case "RATE":
                    return RuleTypes.Rate;
                case "YRSXP":
                    return RuleTypes.YearsExp;
                case "AVGRTE":
                    return RuleTypes.AverageRate;
                default:
                    throw new Exception("Unknown Schedule Type Encountered: " + val);
            }
        }

        /// <summary>
        /// Uses the same exact, case-sensitive matching as GetRuleTypeFromString.
        /// </summary>
        public static TimeRates GetTimeRateFromString(string val)
        {
            if (val == null || val == string.Empty) return TimeRates.None;
            switch (val)
            {
                case "HPH":
                    return TimeRates.HoursPerHour;
                case "HPD":
                    return TimeRates.HoursPerDay;
                case "HPW":
                    return TimeRates.HoursPerWeek;
                case "HPA":
                    return TimeRates.HoursPerPayPeriod;
                case "DPD":
                    return TimeRates.DaysPerDay;
                case "DPW":
                    return TimeRates.DaysPerWeek;
                case "DPA":
                    return TimeRates.DaysPerPayPeriod;
                case "DPM":
                    return TimeRates.DaysPerMonth;
                case "DPY":
                    return TimeRates.DaysPerYear;
                case "WPY":
                    return TimeRates.WeeksPerYear;
                case "HPY":
                    return TimeRates.HoursPerYear;
                case "APY":
                    return TimeRates.PayPeriodsPerYear;
                case "HPL":
                    return TimeRates.HoursPerLife;
                default:
                    throw new Exception("Unknown Time Rate Encountered: " + val);
            }
        }

        /// <summary>
        /// Turns a rate code into a display label; unknown codes come back upper-cased rather than
        /// throwing.
        /// </summary>
        public static string GetEnglishFromSpanString(string val)
        {
            if (val == null || val == string.Empty) return null;
            val = val.ToUpper();
            switch (val)
            {
                case "HPH":
                    return "Hours/Hour";
                case "HPD":
                    return "Hours/Day";
                case "HPW":
                    return "Hours/Week";
                case "HPA":
                    return "Hours/PayPeriod";
                case "DPD":
                    return "Days/Day";
                case "DPW":
                    return "Days/Week";
                case "DPA":
                    return "Days/PayPeriod";
                case "DPM":
                    return "Days/Month";
                case "DPY":
                    return "Days/Year";
                case "WPY":
                    return "Weeks/Year";
                case "HPY":
                    return "Hours/Year";
                case "APY":
                    return "Pay Periods/Year";
                case "HPL":
                    return "Hours/Life";
                case "YEARS":
                    return "Years with the Company";
                case "":
                    return "Years with the Company";
                default:
                    return val;
            }
        }

        /// <summary>
        /// Reverses GetEnglishFromSpanString for the rate labels only; Hours/Life and Years with
        /// the Company have no entry here and throw.
        /// </summary>
        public static string GetSpanStringFromEnglish(string val)
        {
            if (val == null || val == string.Empty) return null;
            val = val.ToUpper();
            val = val.Replace("/", "/");
            switch (val)
            {
                case "HOURS/HOUR":
                    return "HPH";
                case "HOURS/DAY":
                    return "HPD";
                case "HOURS/WEEK":
                    return "HPW";
                case "HOURS/PAYPERIOD":
                    return "HPA";
                case "DAYS/DAY":
                    return "DPD";
                case "DAYS/WEEK":
                    return "DPW";
                case "DAYS/PAYPERIOD":
                    return "DPA";
                case "DAYS/MONTH":
                    return "DPM";
                case "DAYS/YEAR":
                    return "DPY";
                case "WEEKS/YEAR":
                    return "WPY";
                case "HOURS/YEAR":
                    return "HPY";
                case "PAY PERIODS/YEAR":
                    return "APY";
                default:
                    throw new Exception("Unknown Time Rate Encountered: " + val);
            }
        }

        public static TimeSpans GetTimeSpanFromString(string val)
        {
            if (val == null || val == string.Empty) return TimeSpans.None;
            val = val.ToUpper().Trim();
            // Appends S so singular input matches: HOUR becomes HOURS, MONXP becomes MONXPS and
            // LIFE becomes LIFES, while codes starting with MONEND are left as they are.
            if ((!val.EndsWith("S")) && (!val.StartsWith("MONEND"))) val += "S";

            switch (val)
            {
                case "HOURS":
                    return TimeSpans.Hours;
                case "DAYS":
                    return TimeSpans.Days;
                case "WEEKS":
                    return TimeSpans.Weeks;
                case "MONEND":
                    return TimeSpans.MonEnd;
                case "MONXPS":
                    return TimeSpans.MonXP;
                case "YEARS":
                    return TimeSpans.Years;
                case "LIFES":
                    return TimeSpans.Life;
                case "AVGWKS":
                    return TimeSpans.AvgWks;
                case "SCHWKS":
                    return TimeSpans.SchWks;
                default:
                    throw new Exception("Unknown TimeSpan Type Encountered: " + val);
            }
        }
    }

    public class TimeConvert
    {
        public static decimal DaysInPayPeriod;

        /// <summary>
        /// Passes nulls and DateTime.Now, so it fits only Hours, Days, Weeks and Years as source
        /// units; AvgWks and SchWks throw for lack of a PTOCode.
        /// </summary>
        public static decimal Convert(TimeSpans srcUnit, decimal srcAmount, TimeSpans dstUnit, decimal hoursperday)
        {
            return Convert(srcUnit, srcAmount, dstUnit, hoursperday, null, null, DateTime.Now, DateTime.Now, null);
        }

        /// <summary>
        /// this is the main gateway for conversion
        /// </summary>
        public static decimal Convert(TimeSpans srcUnit, decimal srcAmount, TimeSpans dstUnit, decimal hoursperday, string empid, PTOCode code, DateTime collectionStartDate, DateTime checkDate, System.Data.SqlClient.SqlConnection scon1)
        {
            // Every conversion passes through days: 40 Hours at 8 hours per day become 5 days,
            // which GetUnits turns into 1 Weeks.
            decimal universals = GetUniversals(srcUnit, srcAmount, hoursperday, empid, code, collectionStartDate, checkDate, scon1);
            return GetUnits(universals, dstUnit, hoursperday);
        }

        /// <summary>
        /// Targets other than Hours, Days, Weeks and Years are logged and yield 0, so callers
        /// cannot tell an unsupported unit from a zero amount.
        /// </summary>
        private static decimal GetUnits(decimal uniAmount, TimeSpans dstUnit, decimal hoursperday)
        {
            switch (dstUnit)
            {
                case TimeSpans.Hours:
                    return uniAmount * hoursperday;
                case TimeSpans.Days:
                    return uniAmount;
                case TimeSpans.Weeks:
                    // A week counts as 5 days here, while a year counts as 365.
                    return uniAmount / 5;
                case TimeSpans.Years:
                    return uniAmount / 365;
                default:
                    Syvetix.GSUtils.Logger.WriteToLog("Couldn't convert universals to a unit (" + dstUnit + ").");
                    return 0;
            }
        }

        /// <summary>
        /// Returns the employee's scheduled weekly hours as 8-hour days: a WKHRPRYR of 2080 gives
        /// 2080 / 52 = 40 hours, so the result is 5. Any error, including a missing row or an
        /// unparseable value, is logged and returns 0.
        /// </summary>
        private static decimal GetSchedHoursPerWeekForEmployee(string empid, PTOCode code, System.Data.SqlClient.SqlConnection scon1)
        {
            try
            {
                System.Data.SqlClient.SqlCommand cmdSched = new System.Data.SqlClient.SqlCommand("SELECT WKHRPRYR FROM UPR00100 WHERE EMPLOYID = @empid", scon1);
                cmdSched.Parameters.AddWithValue("@empid", empid);
                decimal result = decimal.Parse(cmdSched.ExecuteScalar().ToString());
                decimal final = result / 52;
                // With an accruableCap of 32, a 40-hour week is credited 32 / 8 = 4.
                if ((code.accruableCap > 0) && (final > (decimal)code.accruableCap))
                {
                    Syvetix.GSUtils.Logger.WriteToLog("Employee " + empid + " had an average scheduled week of " + final + " but will only be given credit for the maximum of " + code.accruableCap);
                    // The cap is divided by 8 like the normal result.
                    return (decimal)code.accruableCap / 8;
                }
                // The ProRateMin floor applies only when a positive cap is also set; below the
                // floor the employee gets 0.
                if ((code.accruableCap > 0) && (code.ProRateMin > 0) && (final < code.ProRateMin))
                {
                    Syvetix.GSUtils.Logger.WriteToLog("Employee " + empid + " had an average scheduled week of " + final + ", but will not accrue PTO for those hours because it was below the minimum threshhold of " + code.ProRateMin);
                    return 0;
                }
                return final / 8;
            }
            catch (Exception ex)
            {
                Syvetix.GSUtils.Logger.WriteToLog("Error while calculating a scheduled week for " + empid, ex);
            }
            return 0;
        }

        /// <summary>
        /// Returns the average weekly hours worked on codes eligible for this PTO code, divided by
        /// 8 to express them in days.
        /// </summary>
        private static decimal GetAvgHoursPerWeekForEmployee(string empid, string codeid, DateTime collectionStartDate, DateTime checkDate, System.Data.SqlClient.SqlConnection scon1)
        {
            try
            {
                // The customization returns -1 to mean no custom value; any other value is used as
                // is.
                if (ProPTOCalculator.Customization != null)
                {
                    decimal temp=ProPTOCalculator.Customization.CalculateCustomAverageHoursPerWeek(empid, codeid, collectionStartDate, checkDate, scon1);
                    if (temp != -1)
                    {
                        return temp;
                    }
                }
                // set the local variable in here because "real" PTO calculator uses the one passed to this function and modifies it later.
                DateTime goToDate = checkDate;

                // When checkDate falls within 16 days of one year after collectionStartDate, the
                // window snaps to exactly one year. A start of 2023-01-01 and a check of
                // 2024-01-05 give an end of 2024-01-01.
                TimeSpan timeSinceLastAnniversary = checkDate.AddYears(-1) - collectionStartDate;
                if (System.Math.Abs(timeSinceLastAnniversary.Days) <= 16)
                {
                    goToDate = collectionStartDate.AddYears(1);
                }

                // Sums UNTSTOPY over payroll lines whose PAYROLCD is listed in
                // ptoeligibleworkcodes for this code.
                System.Data.SqlClient.SqlCommand cmdDrvBal = new System.Data.SqlClient.SqlCommand("select SUM(UNTSTOPY) as UNTSTOPY FROM UPR30300 trans inner join ptoeligibleworkcodes ele on trans.PAYROLCD = ele.workcode and ele.ptocodeid = @codeid WHERE EMPLOYID = @empid AND TRXENDDT >= @colStrtDate AND TRXENDDT < @endDate", scon1);
                cmdDrvBal.Parameters.AddWithValue("@codeid",codeid);
                cmdDrvBal.Parameters.AddWithValue("@empid", empid);
                cmdDrvBal.Parameters.AddWithValue("@colStrtDate", collectionStartDate);

                // The upper bound is exclusive, so adding a day includes transactions ending on
                // goToDate itself.
                cmdDrvBal.Parameters.AddWithValue("@endDate", goToDate.AddDays(1));
                decimal TotalHours = 0;
                using (Syvetix.GSSqlDataReader rdDrvBal = (Syvetix.GSSqlDataReader)cmdDrvBal.ExecuteReader())
                {
                    if (rdDrvBal.Read())
                    {
                        TotalHours = rdDrvBal.GetDecimal(0);
                    }
                }


                TimeSpan ts = goToDate - collectionStartDate;
                decimal numberOfWeeks =(decimal)ts.Days / 7;
                // A window of 362 to 368 days counts as exactly 52 weeks. For example, 1976 hours
                // over 365 days give 1976 / 52 / 8 = 4.75.
                if (System.Math.Abs(ts.Days - 365) <= 3)
                {
                    // use exactly 52 weeks here since 365 / 7 = 52.1
                    numberOfWeeks = 52m;
                }
                // A window of zero or negative length, such as a checkDate before
                // collectionStartDate, returns 0 instead of dividing.
                if (numberOfWeeks > 0)
                {
                    return (decimal)TotalHours / (decimal)numberOfWeeks / 8;
                }

                return 0;
            }
            catch (Exception ex)
            {
                Syvetix.GSUtils.Logger.WriteToLog(ex,"Error calculating average week");
                return 0;
            }
        }

        /// <summary>
        /// Converts a source amount into days. Hours divide by hoursperday, which throws
        /// DivideByZeroException when it is zero. Other units are logged and give 0.
        /// </summary>
        public static decimal GetUniversals(TimeSpans srcUnit, decimal srcAmount, decimal hoursperday, string empid, PTOCode code, DateTime collectionStartDate, DateTime checkDate, System.Data.SqlClient.SqlConnection scon1)
        {
            switch (srcUnit)
            {
                case TimeSpans.Hours:
                    return srcAmount / hoursperday;
                case TimeSpans.Days:
                    return srcAmount;
                case TimeSpans.Weeks:
                    return srcAmount * 5;
                case TimeSpans.Years:
                    return srcAmount * 365;
                // AvgWks and SchWks multiply the amount by the employee's weekly hours expressed
                // in 8-hour days, so 2 AvgWks at 40 average hours give 10 days. Both require a
                // PTOCode.
                case TimeSpans.AvgWks:
                    if (code == null) throw new Exception("Can not convert these units without all parameters.");
                    return srcAmount * GetAvgHoursPerWeekForEmployee(empid,code.codeid,collectionStartDate,checkDate, scon1);
                case TimeSpans.SchWks:
                    if (code == null) throw new Exception("Can not convert these units without all parameters.");
                    return srcAmount * GetSchedHoursPerWeekForEmployee(empid, code, scon1);
                default:
                    Syvetix.GSUtils.Logger.WriteToLog("Asked to get universals for an unknown unit: " + srcUnit);
                    return 0;
            }
        }
    }

    public class PTOFullDate
    {
        public PTODates date;
        public int modifier;

        public PTOFullDate(PTODates date, int modifier)
        {
            this.date = date;
            this.modifier = modifier;
        }
    }

    public enum PTODates
    {
        None, 
        HireDate, 
        AdjustedHireDate,
        YearEnd, 
        HireDateAnniversary, 
        AdjustedHireDateAnniversary, 
        Custom,
        CustomAnniversary,
        HRSeniorityDate, 
        UnionSeniorityDate, 
        /// <summary>
        /// These member names must stay equal to the HR column names, because HireInfo uses their
        /// ToString() as Hashtable keys and GetPTODateFromString parses them by name.
        /// </summary>
        DATE1_I, 
        DATE2_I, 
        DATE3_I, 
        DATE4_I, 
        DATE5_I,
        BirthDate,
        BirthDateAnniversary,
        NoEnd
    }

    public enum RuleTypes
    {
        None, 
        Constant, 
        Rate, 
        YearsExp, 
        AverageRate
    }

    public enum TimeRates
    {
        None, 
        HoursPerHour, 
        HoursPerDay, 
        HoursPerWeek, 
        HoursPerPayPeriod, 
        DaysPerDay, 
        DaysPerWeek, 
        DaysPerPayPeriod, 
        DaysPerMonth, 
        DaysPerYear, 
        WeeksPerYear, 
        PayPeriodsPerYear, 
        HoursPerLife, 
        HoursPerYear
    }

    /// <summary>
    /// GetUnits produces only Hours, Days, Weeks and Years, while GetUniversals also accepts AvgWks
    /// and SchWks as sources.
    /// </summary>
    public enum TimeSpans
    {
        None, 
        Hours, 
        Days, 
        Weeks, 
        MonXP, 
        MonEnd, 
        Years, 
        Life, 
        AvgWks, 
        SchWks
    }

    public enum PTOTypes
    {
        None, 
        Sick, 
        Vacation, 
        Personal, 
        Family, 
        FamilyMedicalLeave, 
        Educational, 
        Custom1, 
        Custom2, 
        Custom3
    }

    public enum CarryOverTypes
    {
        None,
        Percentage,
        Hours
    }
}
