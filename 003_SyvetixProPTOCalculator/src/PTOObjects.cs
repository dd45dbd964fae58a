using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// A custom rule used to determine hours that accrue.
    /// </summary>
    public class MaxRule
    {
        /// <summary>
        /// The type ID.
        /// </summary>
        public string typeid;
        /// <summary>
        /// The employee ID.
        /// </summary>
        public string empid;
        /// <summary>
        /// The class ID.
        /// </summary>
        public string empclassid;
        /// <summary>
        /// The carry date.
        /// </summary>
        public PTODates carryDate;
        /// <summary>
        /// The max carry.
        /// </summary>
        public decimal carryMax;
        /// <summary>
        /// The type of carry max.
        /// </summary>
        public char carryMaxType;
        /// <summary>
        /// The max allowed.
        /// </summary>
        public decimal maxAllowed;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaxRule"/> class.
        /// </summary>
        /// <param name="typeid">TypeID.</param>
        /// <param name="empid">EmpID.</param>
        /// <param name="empclasid">EmpClassID.</param>
        /// <param name="carrydate">CarryDate.</param>
        /// <param name="carrymax">CarryMax.</param>
        /// <param name="carrymaxtype">CarryMaxType.</param>
        /// <param name="maxAllowed">MaxAllowed.</param>
        public MaxRule(string typeid, string empid, string empclasid, string carrydate, decimal carrymax, char carrymaxtype, decimal maxAllowed)
        {
            this.typeid = typeid;
            this.empid = empid;
            this.empclassid = empclasid;
            // The carry date text is mapped to a PTODates value.
            this.carryDate = EnumHelper.GetPTODateFromString(carrydate);
            this.carryMax = carrymax;
            this.carryMaxType = carrymaxtype;
            this.maxAllowed = maxAllowed;
        }
    }
    /// <summary>
    /// A simple object representation of the PTOSchedules table.
    /// </summary>
    public class PTOSchedule
    {
        /// <summary>
        /// Schedule ID.
        /// </summary>
        public string scheduleID;
        /// <summary>
        /// Schedule Type.
        /// </summary>
        public RuleTypes scheduleType;
        /// <summary>
        /// Determines whether the rules are incremental (Sum) or Upper Bound.
        /// </summary>
        public bool isIncremental;
        /// <summary>
        /// Rule amount 1.
        /// </summary>
        public decimal ruleAmount1;
        /// <summary>
        /// Rule amount 2.
        /// </summary>
        public decimal ruleAmount2;
        /// <summary>
        /// Rule amount 3.
        /// </summary>
        public decimal ruleAmount3;
        /// <summary>
        /// Rule span 1.
        /// </summary>
        public TimeSpans RuleSpan1;
        /// <summary>
        /// Rule span 2.
        /// </summary>
        public TimeSpans RuleSpan2;
        /// <summary>
        /// Rule rate 1.
        /// </summary>
        public TimeRates RuleRate1;
        /// <summary>
        /// Rule rate 2.
        /// </summary>
        public TimeRates RuleRate2;
        /// <summary>
        /// Earn amount 1.
        /// </summary>
        public decimal EarnAmount1;
        /// <summary>
        /// Earn amount 2.
        /// </summary>
        public decimal EarnAmount2;
        /// <summary>
        /// Earn span 1.
        /// </summary>
        public TimeSpans EarnSpan1;
        /// <summary>
        /// Earn span 2.
        /// </summary>
        public TimeSpans EarnSpan2;
        /// <summary>
        /// The code that this is a schedule for.
        /// </summary>
        public PTOCode code;

        
        public override string ToString() { return scheduleID + " for " + code; }


        /// <summary>
        /// Initializes a new instance of the <see cref="PTOSchedule"/> class.
        /// </summary>
        /// <param name="code">The code that this schedule is used to determine for.</param>
        /// <param name="ScheduleID">ScheduleId field in the file.</param>
        /// <param name="RuleTypeID">RuleTypeID field in the file.</param>
        /// <param name="IsIncremental">IsIncremental field in the file.</param>
        /// <param name="RuleAmount1">RuleAmount1 field in the file.</param>
        /// <param name="RuleAmount2">RuleAmount2 field in the file.</param>
        /// <param name="RuleAmount3">RuleAmount3 field in the file.</param>
        /// <param name="RuleSpan1">RuleSpan1 field in the file.</param>
        /// <param name="RuleRate1">RuleRate1 field in the file.</param>
        /// <param name="RuleSpan2">RuleSpan2 field in the file.</param>
        /// <param name="RuleRate2">RuleRate2 field in the file.</param>
        /// <param name="EarnAmount1">EarnAmount1 field in the file.</param>
        /// <param name="EarnAmount2">EarnAmount2 field in the file.</param>
        /// <param name="EarnSpan1">EarnSpan1 field in the file.</param>
        /// <param name="EarnSpan2">EarnSpan2 field in the file.</param>
        public PTOSchedule(PTOCode code, string ScheduleID, string RuleTypeID, string IsIncremental,
            string RuleAmount1, string RuleAmount2, string RuleAmount3, string RuleSpan1, string RuleRate1, string RuleSpan2, string RuleRate2,
            string EarnAmount1, string EarnAmount2, string EarnSpan1, string EarnSpan2)
        {
            this.code = code;
            this.scheduleID = ScheduleID;
            this.scheduleType = EnumHelper.GetRuleTypeFromString(RuleTypeID);
            // Only the exact string "1" marks a schedule incremental; anything else, including
            // "True", is false.
            this.isIncremental = (IsIncremental == "1");
            this.ruleAmount1 = Decimal.Parse(RuleAmount1);
            this.ruleAmount2 = Decimal.Parse(RuleAmount2);
            this.ruleAmount3 = Decimal.Parse(RuleAmount3);
            this.RuleSpan1 = EnumHelper.GetTimeSpanFromString(RuleSpan1);
            this.RuleSpan2 = EnumHelper.GetTimeSpanFromString(RuleSpan2);
            this.RuleRate1 = EnumHelper.GetTimeRateFromString(RuleRate1);
            this.RuleRate2 = EnumHelper.GetTimeRateFromString(RuleRate2);
            this.EarnAmount1 = Decimal.Parse(EarnAmount1);
            this.EarnAmount2 = Decimal.Parse(EarnAmount2);
            this.EarnSpan1 = EnumHelper.GetTimeSpanFromString(EarnSpan1);
            this.EarnSpan2 = EnumHelper.GetTimeSpanFromString(EarnSpan2);
        }

        /// <summary>
        /// Determines whether the unused time specified in the argument satisfies the 
        /// required amount of units for this schedule to apply.
        /// </summary>
        /// <param name="ut"></param>
        /// <returns></returns>
        public bool ReadyForBucket(UnusedTime ut, DateTime checkend)
        {
            // Years-of-experience and constant schedules always qualify for a bucket, whatever has
            // been worked.
            if (this.scheduleType == RuleTypes.YearsExp || this.scheduleType == RuleTypes.Constant)
                return true;

            if (this.scheduleType == RuleTypes.Rate)
            {
                // The part after "Per" in the rate name is the span that must be completed; at
                // least one whole unit of it must be worked before a bucket is filled.
                TimeSpans span = this.GetRuleSpanUnits();
                switch (span)
                {
                    case TimeSpans.Days:
                        return ut.daysWorked >= 1;
                    case TimeSpans.Hours:
                        return ut.hoursWorked >= 1;
                    case TimeSpans.Weeks:
                        return ut.weeksWorked >= 1;
                    case TimeSpans.Years:
                        // A yearly span needs 365 calendar days between collection start and the
                        // check end, regardless of leap years.
                        return (checkend - ut.collectionStartDate).Days >= 365;
                    case TimeSpans.Life:
                        return true;
                    default:
                        throw new Exception(String.Format("Unexpected Span Length ({0})", span.ToString()));
                }
            }
            if (this.scheduleType == RuleTypes.AverageRate)
            {
                // Average-rate buckets fill once the units worked in RuleSpan1 reach ruleAmount3.
                decimal bucketSpan = this.ruleAmount3;
                decimal units = ut.GetWorked(this.RuleSpan1, this.code);
                return units >= bucketSpan;
            }
            return false;
        }

        /// <summary>
        /// Gets the rule rate units.
        /// </summary>
        /// <returns></returns>
        public TimeSpans GetRuleRateUnits()
        {
            // Relies on TimeRates names of the form "<Units>Per<Span>"; for example HoursPerWeeks
            // yields Hours here and Weeks from GetRuleSpanUnits. A name without "Per" makes
            // Substring throw.
            string timerate = this.RuleRate1.ToString();
            timerate = timerate.Substring(0, timerate.IndexOf("Per"));
            return EnumHelper.GetTimeSpanFromString(timerate);
        }

        /// <summary>
        /// Gets the rule span units.
        /// </summary>
        /// <returns></returns>
        public TimeSpans GetRuleSpanUnits()
        {
            // Takes the text after "Per", which must itself parse as a TimeSpans name.
            string timerate = this.RuleRate1.ToString();
            timerate = timerate.Substring(timerate.IndexOf("Per") + 3);
            return EnumHelper.GetTimeSpanFromString(timerate);
        }
    }

    /// <summary>
    /// Object representation of a code in the PTOCodes. Each PTOCode has a collection of
    /// PTOSchedules.
    /// </summary>
    public class PTOCode
    {
        /// <summary>
        /// CodeId.
        /// </summary>
        public string codeid;
        /// <summary>
        /// Description.
        /// </summary>
        public string desc;
        /// <summary>
        /// Type.
        /// </summary>
        public PTOTypes type;
        /// <summary>
        /// HoursPerDay.
        /// </summary>
        public decimal hoursPerDay;
        /// <summary>
        /// Hashtable of schedules where the key=ScheduleID, Value PTOSchedule.
        /// </summary>
        public Hashtable schedules;
        /// <summary>
        /// Determines whether or not the PTO is incremental.
        /// </summary>
        public bool IsIncremental;

        /// <summary>
        /// Gets the instance of the first schedule where sequentially they are pulled from the database by scheduleid.
        /// </summary>
        public PTOSchedule FirstSchedule
        {
            // Hashtable enumeration order is not insertion or key order, so "first" is whichever
            // schedule the table yields first. This throws when no schedule has been added.
            get { return (PTOSchedule)(new ArrayList(this.schedules.Values))[0]; }
        }

        /// <summary>
        /// scheduleType.
        /// </summary>
        public RuleTypes scheduleType
        {
            // Same selection as FirstSchedule, so it also throws on a code with no schedules.
            get { return ((PTOSchedule)(new ArrayList(this.schedules.Values))[0]).scheduleType; }
        }

        /// <summary>
        /// CustomStartDate.
        /// </summary>
        public DateTime customStartDate;
        /// <summary>
        /// StartDateInstance.
        /// </summary>
        public decimal startDateInstance;
        /// <summary>
        /// StartDate.
        /// </summary>
        public PTODates startDate;
        /// <summary>
        /// EarnModifier.
        /// </summary>
        public int earnmodifier;
        /// <summary>
        /// UseModifier.
        /// </summary>
        public int usemodifier;

        /// <summary>
        /// EndDate.
        /// </summary>
        public PTODates endDate;
        /// <summary>
        /// EndDateInstance.
        /// </summary>
        public decimal endDateInstance;
        /// <summary>
        /// CustomEndDate.
        /// </summary>
        public DateTime customEndDate;

        /// <summary>
        /// AccruableCap.
        /// </summary>
        public int accruableCap;

        /// <summary>
        /// Minimum avg hours/wk to pro-rate PTO.
        /// </summary>
        public decimal ProRateMin;

        public override string ToString()
        {
            return this.codeid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PTOCode"/> class.
        /// </summary>
        /// <param name="CodeID"></param>
        /// <param name="Description"></param>
        /// <param name="TypeID"></param>
        /// <param name="StartDateID"></param>
        /// <param name="earnModifier"></param>
        /// <param name="useModifier"></param>
        /// <param name="HoursPerDay"></param>
        /// <param name="IsIncremental"></param>
        /// <param name="customStartDate"></param>
        /// <param name="startDateInstance"></param>
        /// <param name="endDateID"></param>
        /// <param name="customEndDate"></param>
        /// <param name="endDateInstance"></param>
        /// <param name="accruableCap"></param>
        /// <param name="proRateMin"></param>
        public PTOCode(
            string CodeID, 
            string Description, 
            string TypeID, 
            string StartDateID,  string earnModifier, string useModifier,
            string HoursPerDay, string IsIncremental, string customStartDate, decimal startDateInstance,
            string endDateID, string customEndDate, decimal endDateInstance, string accruableCap, string proRateMin
            )
        {
            this.schedules = new Hashtable();

            // Caps, modifiers and custom dates that fail to parse are left at their defaults of 0
            // or DateTime.MinValue instead of failing construction.
            if (accruableCap != null && accruableCap.ToString() != String.Empty)
            {
                try
                {
                    this.accruableCap = int.Parse(accruableCap);
                }
                catch { }
            }

            Syvetix.GSUtils.MathUtils.TryDecimal(proRateMin, out this.ProRateMin);
            
            this.codeid = CodeID;
            this.desc = Description;
            this.type = EnumHelper.GetPTOTypeFromString(TypeID);
            //parse
            try
            {
                this.usemodifier = int.Parse(useModifier);
            }
            catch { }
            try
            {
                this.earnmodifier = int.Parse(earnModifier);
            }
            catch { }
            this.startDate = EnumHelper.GetPTODateFromString(StartDateID);
            this.startDateInstance = startDateInstance;
            try
            {
                this.customStartDate = (customStartDate != null && customStartDate != String.Empty) ? DateTime.Parse(customStartDate) : DateTime.MinValue;
            }
            catch { }

            this.endDate = EnumHelper.GetPTODateFromString(endDateID);
            this.endDateInstance = endDateInstance;
            try
            {
                this.customEndDate = (customEndDate != null && customEndDate != String.Empty) ? DateTime.Parse(customEndDate) : DateTime.MinValue;
            }
            catch { }
            // Hours per day has no fallback, so a missing or malformed value throws and the code
            // is not loaded.
            this.hoursPerDay = Decimal.Parse(HoursPerDay);

            // Either "True" or "0" marks the code incremental, which is the opposite convention
            // from the schedule flag parsed as "1".
            this.IsIncremental = IsIncremental.Trim() == "True" || IsIncremental.Trim() == "0";
        }

        /// <summary>
        /// Adds a PTOSchedule instance to the collection of Schedules.
        /// </summary>
        /// <param name="sched">The schedule to be added.</param>
        public void AddSchedule(PTOSchedule sched)
        {
            // Schedule IDs must be unique per code; Hashtable.Add throws on a duplicate key.
            this.schedules.Add(sched.scheduleID.ToString(), sched);
        }

        /// <summary>
        /// Gets the appropriate schedule based on initialization of PTOCode class.
        /// </summary>
        /// <param name="ut">UnusedTime.</param>
        /// <param name="checkend">CheckDate.</param>
        /// <param name="con">Database connection.</param>
        /// <param name="codes">Hashtable of codes.</param>
        /// <param name="comp">Company #.</param>
        /// <returns>PTOSchedule</returns>
        public PTOSchedule GetAppropriateSchedule(UnusedTime ut, DateTime checkend, SqlConnection con, Hashtable codes, int comp)
        {
            // Which branch runs depends only on the type of the first schedule; every schedule of
            // a code is assumed to share that type.
            if (this.FirstSchedule.scheduleType == RuleTypes.Rate)
            {
                UnusedTime replacement = null;
                // Lifetime and yearly rate schedules ignore the running totals in ut and re-total
                // eligible payroll history from the database into a fresh UnusedTime.
                if (this.FirstSchedule.GetRuleSpanUnits() == TimeSpans.Life || this.FirstSchedule.GetRuleSpanUnits() == TimeSpans.Years)
                {
                    replacement = new UnusedTime(ut.empid, ut.codeid, ut.scheduleid, ut.collectionStartDate);
                    SqlCommand cmd = new SqlCommand();
                    string str = "select SUM(UNTSTOPY) as UNTSTOPY, SUM(DAYSWRDK) as DAYSWRDK, SUM(WKSWRKD) as WKSWRKD " +
                            "FROM UPR30300 trans inner join ptoeligibleworkcodes ele on trans.PAYROLCD = ele.workcode and ele.ptocodeid = @codeid " +
                            "WHERE EMPLOYID = @empid ";

                    cmd.Parameters.AddWithValue("@codeid", this.codeid);
                    cmd.Parameters.AddWithValue("@empid", ut.empid);
                    // Years totals one year of history after the collection start; both ends are
                    // exclusive, and the extra day lets a check ending exactly one year later
                    // count.
                    if (this.FirstSchedule.GetRuleSpanUnits() == TimeSpans.Years)
                    {
                        str += " AND TRXENDDT > @colStrt";
                        str += " AND TRXENDDT < @colStrtPlus1";
                        cmd.Parameters.AddWithValue("@colStrt", ut.collectionStartDate);
                        cmd.Parameters.AddWithValue("@colStrtPlus1", ut.collectionStartDate.AddYears(1).AddDays(1));
                    }
                    else
                    {
                        str += " AND TRXENDDT < @checkEnd";
                        cmd.Parameters.AddWithValue("@checkEnd", checkend);
                    }

                    cmd.CommandText = str;
                    cmd.Connection = con;
                    using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader())
                    {
                        // SUM returns one row even with no matching history, so Read is not
                        // checked here; with no history the aggregates come back null.
                        dr.Read();
                        replacement.hoursWorked = dr.GetDecimal("UNTSTOPY");
                        replacement.daysWorked = (decimal)dr.GetInt("DAYSWRDK");
                        replacement.weeksWorked = (decimal)dr.GetInt("WKSWRKD");

                        // When days or weeks were not recorded but hours clearly were, they are
                        // derived from hours at 8 hours per day and 40 per week; for example 240
                        // hours with 0 days gives 30 days.
                        if (replacement.daysWorked < 20 && replacement.hoursWorked >= 200)
                        {
                            replacement.daysWorked = replacement.hoursWorked / 8;
                        }
                        if (replacement.weeksWorked < 5 && replacement.hoursWorked >= 500)
                        {
                            replacement.weeksWorked = replacement.hoursWorked / 40;
                        }
                    }

                    // Lifetime totals also add hours carried over from before this history,
                    // converted at the same 8 and 40 hour rates.
                    if (this.FirstSchedule.GetRuleSpanUnits() == TimeSpans.Life)
                    {
                        string employeid = replacement.empid.Trim().ToUpper();
                        if (ProPTOCalculator.previousLTDHours.Contains(employeid))
                        {
                            decimal previousLTD = (decimal)ProPTOCalculator.previousLTDHours[employeid];
                            replacement.hoursWorked += previousLTD;
                            replacement.daysWorked += previousLTD / 8;
                            replacement.weeksWorked += previousLTD / 40;
                        }
                    }
                }
                UnusedTime target = ut;
                if (replacement != null)
                    target = replacement;
                decimal actUnitsWorked = target.GetWorked(this.FirstSchedule.GetRuleRateUnits(), this);
                decimal timeSpanUnits = target.GetWorked(this.FirstSchedule.GetRuleSpanUnits(), this);
                // For yearly schedules the history was already limited to one year, so the divisor
                // is fixed at 1.
                if (this.FirstSchedule.GetRuleSpanUnits() == TimeSpans.Years)
                    timeSpanUnits = 1;

                // Average units per rule span; for example 1040 hours over 52 weeks gives 20. A
                // zero average is bumped just above zero so that a schedule whose lower bound is 0
                // still matches, since the bound test is exclusive.
                decimal unitsPerRateSpan = actUnitsWorked / timeSpanUnits;
                if (unitsPerRateSpan == 0)
                    unitsPerRateSpan = 0.1M; //.1 is arbitrary:   anything > 0 and less than 1 would be sufficient.
                //search schedule
                foreach (PTOSchedule sch in this.schedules.Values)
                {
                    // Bounds are lower-exclusive and upper-inclusive, so a value equal to
                    // ruleAmount1 falls into the previous schedule. The first match in Hashtable
                    // enumeration order wins, which is not ordered by scheduleID, so ranges must
                    // not overlap.
                    if (unitsPerRateSpan > sch.ruleAmount1 && unitsPerRateSpan <= sch.ruleAmount2)
                        return sch;
                }
                return null;
            }
            else if (this.FirstSchedule.scheduleType == RuleTypes.YearsExp)
            {
                // Years-of-experience schedules need a hire record loaded into the static emphires
                // table before calling; a missing record stops the whole calculation with an
                // exception.
                HireInfo hi = (HireInfo)UnusedTime.emphires[ut.empid];
                if (hi == null)
                    throw new Exception("Professional PTO could not accrue employee #" + ut.empid + "'s PTO because it was based on years of experience with the company and he had no listed hire date.");

                DateTime thedate = hi.GetDateToUse(this.startDate, ut.codeid, con);

                DateTime enddate = checkend;
                // For company 15018 only, a check date within seven days after December 1 is
                // measured as if it were December 1, and years are counted from the hire-based
                // date itself instead of one day earlier.
                if (comp == 15018)
                {
                    try
                    {
                        DateTime crazy = new DateTime(checkend.Year, 12, 1);
                        if (crazy <= checkend && crazy >= checkend.AddDays(-7))
                            enddate = new DateTime(checkend.Year, 12, 1);
                    }
                    catch { }
                }

                // Starting one day before the base date makes the anniversary day itself count as
                // a full year.
                decimal yearsBetween = EnumHelper.GetPartialYearsBetween(thedate.AddDays(-1), enddate);
                if (comp == 15018)
                    yearsBetween = EnumHelper.GetPartialYearsBetween(thedate, enddate);
                
                foreach (PTOSchedule sch in this.schedules.Values)
                {
                    // A value equal to a lower bound belongs to the previous schedule, so exact
                    // anniversaries land in the lower tier.
                    if (yearsBetween > sch.ruleAmount1 && yearsBetween <= sch.ruleAmount2)
                        return sch;
                }
                return null;
            }
            else if (this.FirstSchedule.scheduleType == RuleTypes.AverageRate)
            {
                decimal actUnitsWorked = ut.GetWorked(this.FirstSchedule.GetRuleRateUnits(), this);
                decimal timeSpanUnits = ut.GetWorked(this.FirstSchedule.GetRuleSpanUnits(), this);

                // The look-back uses the code named by ut.codeid from codes, which must be
                // present, while the rate units come from this code.
                PTOCode fsc = (PTOCode)codes[ut.codeid];
                DateTime processtime = checkend;
                // ruleAmount3 on the code's first schedule is the look-back length, counted in
                // units of RuleSpan1; for example 3 with Weeks steps back 21 days. Spans not
                // listed leave the window empty.
                int bucketSpan = (int)(fsc.FirstSchedule.ruleAmount3);
                switch (fsc.FirstSchedule.RuleSpan1)
                {
                    case TimeSpans.MonXP:
                    case TimeSpans.MonEnd:
                        for (int i = 0; i < bucketSpan; i++)
                            processtime = processtime.AddMonths(-1);
                        break;
                    case TimeSpans.Days:
                        for (int i = 0; i < bucketSpan; i++)
                            processtime = processtime.AddDays(-1);
                        break;
                    case TimeSpans.Years:
                        for (int i = 0; i < bucketSpan; i++)
                            processtime = processtime.AddYears(-1);
                        break;
                    case TimeSpans.Weeks:
                        for (int i = 0; i < bucketSpan; i++)
                            processtime = processtime.AddDays(-7);
                        break;
                }

                decimal fsactUnitsWorked = fsc.GetHoursWorkedThatApplyToThisCodeFromHistory(ut.empid, processtime, checkend, con);

                // History hours are converted to the rate's units at 8 hours per day before
                // averaging.
                decimal tsUnitsWorked = TimeConvert.Convert(TimeSpans.Hours, fsactUnitsWorked, this.FirstSchedule.GetRuleRateUnits(), 8);

                // The divisor is the window length in the span's units; for Hours it equals the
                // hours worked, so the average is hours over hours. An empty window or zero hours
                // for Hours makes the divisor zero, and decimal division then throws.
                TimeSpan ts = checkend - processtime;
                decimal fsTimeSpanUnits = 0;
                switch (this.FirstSchedule.GetRuleSpanUnits())
                {
                    case TimeSpans.Weeks:
                        fsTimeSpanUnits = (decimal)(ts.TotalDays / 7);
                        break;
                    case TimeSpans.Days:
                        fsTimeSpanUnits = (decimal)(ts.TotalDays);
                        break;
                    case TimeSpans.Hours:
                        fsTimeSpanUnits = fsactUnitsWorked;
                        break;
                    case TimeSpans.MonXP:
                    case TimeSpans.MonEnd:
                        fsTimeSpanUnits = EnumHelper.GetPartialMonthsBetween(processtime, checkend);
                        break;
                    case TimeSpans.Years:
                        fsTimeSpanUnits = EnumHelper.GetPartialYearsBetween(processtime, checkend);
                        break;
                }
                decimal unitsPerRateSpan = tsUnitsWorked / fsTimeSpanUnits;

                //search schedule
                foreach (PTOSchedule sch in this.schedules.Values)
                {
                    // Same exclusive lower and inclusive upper bound, and the same first-match
                    // rule, as for rate schedules.
                    if (unitsPerRateSpan > sch.ruleAmount1 && unitsPerRateSpan <= sch.ruleAmount2)
                        return sch;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Gets the end date
        /// </summary>
        /// <param name="hi">HireInfo.</param>
        /// <returns>DateTime value.</returns>
        public DateTime GetEndDate(HireInfo hi, SqlConnection scon)
        {
            // NoEnd means the code never stops applying.
            if (endDate == PTODates.NoEnd)
                return DateTime.MaxValue;
            else
            {
                try
                {
                    // Any failure to work out the end date is recorded as a low-importance alert
                    // and treated as no end, so the employee keeps accruing.
                    return FigureOutDate(this.codeid, hi.empid, this.endDate, this.customEndDate, hi, endDateInstance, 0, DateTime.MinValue, scon);
                }
                catch(Exception ex)
                {
                    try
                    {
                        if (scon.State != ConnectionState.Open)
                            scon.Open();
                        SqlCommand cmd = new SqlCommand("insert into ptotempalerts (title, body, alertdate, importance, exceptiontext, expdate) VALUES " +
                            "('Calculation Alert', @body, GETDATE(), 'LOW', @exceptiontext, @expdate)", 
                            scon);
                        cmd.Parameters.AddWithValue("@body", "Error while determining if employee #" + hi.empid + " was eligible for the " + this.codeid +
                            " code according to the code's end date.  More information: " + ex.Message);
                        cmd.Parameters.AddWithValue("@exceptiontext", ex.ToString());
                        // Alerts expire seven days after the calculator's check date.
                        cmd.Parameters.AddWithValue("@expdate", ProPTOCalculator.CheckDate.AddDays(7).ToString());
                        cmd.ExecuteNonQuery();
                    }
                    catch { }
                }
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Gets the start date.
        /// </summary>
        /// <param name="hi">HireInfo.</param>
        /// <param name="collectionStartDate">CollectionStartDate.</param>
        /// <param name="earn">Whether the earn modifier is used.</param>
        /// <param name="use">Usage flag.</param>
        /// <param name="scon">Database connection.</param>
        /// <returns>DateTime value.</returns>
        public DateTime GetStartDate(HireInfo hi, DateTime collectionStartDate, bool earn, bool use, SqlConnection scon)
        {
            try
            {
                // The earn or use modifier is passed as the day offset; a negative value rolls the
                // date forward to after collection start, and a positive value on an
                // hours-per-life schedule turns it into an hours threshold.
                return FigureOutDate(this.codeid, hi.empid, this.startDate, this.customStartDate, hi, startDateInstance, 
                    ((earn) ? earnmodifier : usemodifier), collectionStartDate, scon);
            }
            catch (Exception ex)
            {
                try
                {
                    if (scon.State != ConnectionState.Open)
                        scon.Open();
                    SqlCommand cmd = new SqlCommand("insert into ptotempalerts (title, body, alertdate, importance, exceptiontext, expdate) VALUES " +
                        "('Calculation Alert', @body, GETDATE(), 'LOW', @exceptiontext, @expdate)",
                        scon);
                    cmd.Parameters.AddWithValue("@body", "Error while determining if employee #" + hi.empid + " was eligible for the " + this.codeid +
                        " code according to the code's start date.  More information: " + ex.Message);
                    cmd.Parameters.AddWithValue("@exceptiontext", ex.ToString());
                    cmd.Parameters.AddWithValue("@expdate", ProPTOCalculator.CheckDate.AddDays(7).ToString());
                    cmd.ExecuteNonQuery();
                }
                catch { }
                // A start date that cannot be worked out becomes DateTime.MinValue, so the code is
                // treated as already started.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// A UTIL Function used by GetEnddate and GetStartDate.
        /// </summary>
        /// <param name="empid"></param>
        /// <param name="dateID"></param>
        /// <param name="customDate"></param>
        /// <param name="hi"></param>
        /// <param name="years"></param>
        /// <param name="days"></param>
        /// <returns></returns>
        private DateTime FigureOutDate(string codeid, string empid, PTODates dateID, DateTime customDate, HireInfo hi, decimal years, int days, DateTime collectionStartDate, SqlConnection scon)
        {
            DateTime thedate = hi.GetDateToUse(dateID, codeid, scon);
            if (dateID == PTODates.YearEnd)
            {
                // YearEnd starts on January 1 after the adjusted hire date; a hire on January 1
                // maps to that same day because one day is subtracted before taking the year.
                thedate = hi.GetDateToUse(PTODates.AdjustedHireDate, codeid, scon);

                //rollover to the next year
                thedate = new DateTime(thedate.AddDays(-1).Year + 1, 1, 1);
            }
            else if (dateID == PTODates.Custom)
            {
                //move to next specified day
                DateTime foo = thedate;
                // Custom dates advance day by day to the next matching month and day, which may be
                // the start date itself. A custom February 29 can take up to four years to reach.
                while (foo.Month != customDate.Month || foo.Day != customDate.Day)
                    foo = foo.AddDays(1);
                thedate = foo;
            }

            // An unresolved base date stops the calculation here; the caller turns this into an
            // alert.
            if (thedate == DateTime.MinValue)
            {
                throw new Exception("Unable to determine appropriate date.");
            }

            //increment by years worked
            int wholeYears = 0;
            decimal fraction = 0;
            
            // years can be fractional; for example 1.5 adds one whole year and then the months
            // that 0.5 maps to.
            wholeYears = (int)Math.Floor(years);
            fraction = years - wholeYears;

            thedate = thedate.AddYears(wholeYears);
            //increment by fractional part using current month as baseline
            int months = Utils.GetMonthsFromFractionalYear(fraction);
            // When the fraction does not map to whole months, it becomes days of that year's
            // length; for example 0.1 of a non-leap year is 36.5 days.
            if (months == -1)
            {
                double numDays = (double)fraction * (DateTime.IsLeapYear(thedate.Year) ? 366 : 365);
                thedate = thedate.AddDays(numDays);
            }
            else
            {
                thedate = thedate.AddMonths(months);
            }

            //increment by number of days if they correspond to work hours/days/weeks.
            if (days < 0)
            {
                // Negative day offsets mean the next anniversary after collection start; the
                // magnitude of the offset is not used.
                while (thedate <= collectionStartDate)
                    thedate = thedate.AddYears(1);
                return thedate;
            }
            else
            {
                // For hours-per-life schedules a positive offset is a work requirement of offset
                // days times hoursPerDay; for example 90 days at 8 hours needs 720 hours. The
                // result is only a flag: MaxValue when not yet met, MinValue when met.
                if (this.FirstSchedule.RuleRate1 == TimeRates.HoursPerLife && days > 0)
                {
                    decimal hoursReqForCompletion = this.hoursPerDay * days;
                    SqlCommand cmd = new SqlCommand(
                        "select SUM(UNTSTOPY) as UNTSTOPY " +
                            "FROM UPR30300 trans inner join ptoeligibleworkcodes ele on trans.PAYROLCD = ele.workcode and ele.ptocodeid = @codeid " +
                            "WHERE EMPLOYID = @empid AND TRXENDDT >= @basedate", scon);

                    cmd.Parameters.AddWithValue("@codeid", this.codeid);
                    cmd.Parameters.AddWithValue("@empid", empid);
                    cmd.Parameters.AddWithValue("@basedate", thedate);
                    if (scon.State != ConnectionState.Open)
                        scon.Open();
                    decimal hours = 0;
                    try
                    {
                        // With no history the scalar is null or DBNull and the hours stay 0.
                        MathUtils.TryDecimal(cmd.ExecuteScalar().ToString(), out hours);
                    }
                    catch { }

                    string employeid = empid.Trim().ToUpper();
                    if (ProPTOCalculator.previousLTDHours.Contains(employeid))
                    {
                        decimal previousLTD = (decimal)ProPTOCalculator.previousLTDHours[employeid];
                        hours += previousLTD;
                    }

                    cmd.CommandText = "select COALESCE(SUM(hours), 0) as UNTSTOPY " +
                        "FROM ptocapture trans inner join ptoeligibleworkcodes ele on trans.workcode = ele.workcode and ele.ptocodeid = @codeid " +
                        "WHERE employeeid = @empid";
                    // The second query counts all captured hours for the employee with no base
                    // date, so the date parameter is dropped before reuse.
                    cmd.Parameters.Remove(cmd.Parameters["@basedate"]);
                    using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            decimal preCapturedHours = dr.GetDecimal("UNTSTOPY");
                            hours += preCapturedHours;
                        }
                    }

                    if (hours < hoursReqForCompletion)
                        return DateTime.MaxValue;
                    else
                        return DateTime.MinValue;
                }
                else
                {
                    return thedate.AddDays(days);
                }
            }
        }

        /// <summary>
        /// Returns hours worked that apply to this PTOCode type by specified employee if they were paid during time period. 
        /// </summary>
        /// <param name="empid"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public decimal GetHoursWorkedThatApplyToThisCodeFromHistory(string empid, DateTime start, DateTime end, SqlConnection scon)
        {
            decimal h = new decimal(0);
            SqlCommand cmd = new SqlCommand("select SUM(UNTSTOPY) as UNTSTOPY " +
                "FROM UPR30300 trans inner join ptoeligibleworkcodes ele on trans.PAYROLCD = ele.workcode and ele.ptocodeid = @codeid " +
                "WHERE EMPLOYID = @empid AND TRXENDDT >= @start AND TRXENDDT < @end", scon);

            cmd.Parameters.AddWithValue("@codeid", this.codeid);
            cmd.Parameters.AddWithValue("@empid", empid);
            cmd.Parameters.AddWithValue("@start", start);
            cmd.Parameters.AddWithValue("@end", end);
            
            using (GSSqlDataReader dr = (GSSqlDataReader)cmd.ExecuteReader())
            {
                if (dr.Read())
                {
                    h = dr.GetDecimal(0);
                }
            }

            // Carried-in hours are always 0 here, so only payroll history counts.
            decimal prevHours = GetPreviousHoursWorkedFromFile(empid, start);

            return h + prevHours;
        }

        public decimal GetPreviousHoursWorkedFromFile(string empid, DateTime start)
        {
            return new decimal(0);
        }

        public decimal ApplyProRate(decimal amountToProRate, DateTime issueDate, string empid, SqlConnection scon)
        {
            // Pro-rating is off when no minimum is set or when the code has an accrual cap.
            if (this.ProRateMin == 0 || this.accruableCap > 0)
                return amountToProRate;

            bool noDiskLogging;
            if (!Boolean.TryParse(Utils.GetPTOSetting("NoDiskLogging", scon), out noDiskLogging))
            {
                noDiskLogging = false;
            }

            //get avg hours worked for the preceeding 52 weeks.
            decimal hours = GetHoursWorkedThatApplyToThisCodeFromHistory(empid, issueDate.AddYears(-1), issueDate, scon);
            // Average over the previous year divided by a fixed 52 weeks; for example 1560 hours
            // gives 30 per week.
            decimal avgHoursPerWeek = hours / 52;

            // Below the minimum nothing is earned at all, not a reduced amount.
            if (avgHoursPerWeek < this.ProRateMin)
            {
                if (!noDiskLogging)
                    Logger.WriteToLog("Employee " + empid + " did not meet the minimum avg hours/wk of " + this.ProRateMin + " since they only worked an average of " +
                        avgHoursPerWeek.ToString("F2") + ".  Accordingly, they will not actually earn PTO.");
                //terminate there is no need to prorate
                return 0;
            }

            // Scaled against a 40 hour week and never above 1; for example 30 hours per week keeps
            // 75 percent, and 45 hours per week keeps all of it.
            decimal divisor = Math.Min(1, avgHoursPerWeek / 40);

            decimal result = amountToProRate * divisor;
            if (!noDiskLogging)
            {
                Logger.WriteToLog("Employee " + empid + " worked an avg hours/wk of " +
                        avgHoursPerWeek.ToString("F2") + " and therefore had their PTO pro-rated to " + result.ToString("F2"));
            }
            return result;
        }
    }

    /// <summary>
    /// A class used in reporting that determines whether or not an employee meets the
    /// criteria to receive PTO hours.
    /// </summary>
    public class CheckEligibility
    {
        /// <summary>
        /// The employee ID.
        /// </summary>
        public string EmpID;
        /// <summary>
        /// The PTO code.
        /// </summary>
        public string PTOCode;
        /// <summary>
        /// Number of eligible hours.
        /// </summary>
        public decimal EligibleHours;
        /// <summary>
        /// Number of days worked.
        /// </summary>
        public decimal DaysWorked;
        /// <summary>
        /// Number of weeks worked.
        /// </summary>
        public decimal WeeksWorked;
        /// <summary>
        /// List of paycodes that were paid.
        /// </summary>
        public ArrayList PayCodes;
        /// <summary>
        /// List of paycheck date range beginning (earliest).
        /// </summary>
        public DateTime BegCheck;
        /// <summary>
        /// List of paycheck date range ending (latest).
        /// </summary>
        public DateTime EndCheck;
        /// <summary>
        /// List of dollars paid.
        /// </summary>
        public decimal AmountPaid;


        /// <summary>
        /// Initializes a new instance of the <see cref="CheckEligibility"/> class.
        /// </summary>
        /// <param name="EmpID">The employee ID.</param>
        /// <param name="PTOCode">The PTO code.</param>
        public CheckEligibility(string EmpID, string PTOCode)
        {
            this.EmpID = EmpID;
            this.PTOCode = PTOCode;
            this.EligibleHours = 0;
            this.PayCodes = new ArrayList();
            // The range starts inverted, with the earliest date at MaxValue and the latest at
            // MinValue, so the first parsed check sets both bounds.
            this.BegCheck = DateTime.MaxValue;
            this.EndCheck = DateTime.MinValue;
            this.AmountPaid = 0;
            this.DaysWorked = 0;
            this.WeeksWorked = 0;
        }

        /// <summary>
        /// Adds eligible hours.
        /// </summary>
        /// <param name="hoursPaid">Hours paid.</param>
        /// <param name="amountPaid">Dollar amount.</param>
        /// <param name="paycode">Paycode.</param>
        /// <param name="begCheck">Beginning date of the worked time.</param>
        /// <param name="endCheck">Ending date of the worked time.</param>
        /// <param name="DaysWorked">Number of days (if applicable) worked.</param>
        /// <param name="WeeksWorked">Number of weeks (if applicable) worked.</param>
        public void AddEligibleHours(decimal hoursPaid, decimal amountPaid, string paycode, string begCheck, string endCheck, decimal DaysWorked, decimal WeeksWorked)
        {
            if (!this.PayCodes.Contains(paycode))
                this.PayCodes.Add(paycode);
            this.EligibleHours += hoursPaid;
            this.AmountPaid += amountPaid;

            // An unparsable date leaves the bounds unchanged; with MaxValue and MinValue defaults
            // the check below then treats the row as overlapping.
            DateTime b = DateTime.MaxValue;
            DateTime e = DateTime.MinValue;
            DateTime oldEnd = this.EndCheck;
            DateTime oldBeg = this.BegCheck;
            try
            {
                b = DateTime.Parse(begCheck);
                e = DateTime.Parse(endCheck);
                if (b < this.BegCheck)
                    this.BegCheck = b;
                if (e > this.EndCheck)
                    this.EndCheck = e;
            }
            catch { }
            // Checks that do not overlap the range seen so far add their days and weeks.
            // Overlapping checks keep only the larger value, so the same period is not counted
            // twice.
            if (b > oldEnd || e < oldBeg)
            {
                this.DaysWorked += DaysWorked;
                this.WeeksWorked += WeeksWorked;
            }
            else
            {
                this.DaysWorked = Math.Max(this.DaysWorked, DaysWorked);
                this.WeeksWorked = Math.Max(this.WeeksWorked, WeeksWorked);
            }

            string weeks = Utils.GetPTOSetting("AutoAdjustWeeks", (SqlConnection)null);
            bool auto;
            if (bool.TryParse(weeks, out auto))
            {
                if (auto)
                {
                    // When AutoAdjustWeeks is on, weeks are recomputed from the whole date range
                    // with both ends counted, rounding up; for example January 1 to January 14
                    // gives 2. This replaces any weeks added above.
                    this.WeeksWorked = (decimal)Math.Ceiling(((EndCheck.Subtract(BegCheck).TotalDays + 1) / 7));
                }
            }
        }
    }

    /// <summary>
    /// Unused Time object is an object that corresponds to a single rule that will be used to determine accrual (bucket) 
    /// hours for a specified employee.
    /// </summary>
    public class UnusedTime
    {
        /// <summary>
        /// The employee ID.
        /// </summary>
        public string empid;
        /// <summary>
        /// The PTO code.
        /// </summary>
        public string codeid;
        /// <summary>
        /// The schedule that this UnusedTime object corresponds to.
        /// </summary>
        public string scheduleid;
        /// <summary>
        /// Amount of hours worked.
        /// </summary>
        public decimal hoursWorked;
        /// <summary>
        /// Amount of weeks worked.
        /// </summary>
        public decimal weeksWorked;
        /// <summary>
        /// Amount of days worked.
        /// </summary>
        public decimal daysWorked;
        /// <summary>
        /// The start date for beginning collection (if p1=4 is the first ptocode/schedule) or the last check date collected.
        /// </summary>
        public DateTime collectionStartDate;

        /// <summary>
        /// Hire records keyed by employee ID; it must be filled before years-of-experience
        /// schedules are looked up.
        /// </summary>
        public static Hashtable emphires;

        /// <summary>
        /// Units worked.
        /// </summary>
        /// <param name="ts">Time span.</param>
        /// <param name="code">Pto code.</param>
        /// <returns>Units worked.</returns>
        public decimal GetWorked(TimeSpans ts, PTOCode code)
        {
            if (ts == TimeSpans.Days)
                return this.daysWorked;

            if (ts == TimeSpans.Weeks)
                return this.weeksWorked;

            if (ts == TimeSpans.Hours)
                return this.hoursWorked;

            // Month and year spans are measured from collection start to the calculator's global
            // check date, not a date passed in.
            if (ts == TimeSpans.MonXP)
                return EnumHelper.GetPartialMonthsBetween(this.collectionStartDate, ProPTOCalculator.CheckDate);

            if (ts == TimeSpans.MonEnd)
            {
                return (decimal)EnumHelper.GetEndOfMonthsBetween(this.collectionStartDate, ProPTOCalculator.CheckDate);
            }

            if (ts == TimeSpans.Years)
            {
                // Incremental codes with days recorded use days over 365, for example 730 days
                // gives 2 years.
                if (code.IsIncremental && this.daysWorked > 0)
                {
                    return this.daysWorked / 365M;
                }
                else if (code.startDate == PTODates.YearEnd && !code.IsIncremental)
                {
                    // Year-end codes that are not incremental count calendar year boundaries only,
                    // so December 31 to January 1 gives 1.
                    return ProPTOCalculator.CheckDate.Year - (this.collectionStartDate.Year);
                }
                else
                    return EnumHelper.GetPartialYearsBetween(this.collectionStartDate, ProPTOCalculator.CheckDate);
            }
            // A lifetime span counts as exactly one unit, so the rate becomes the lifetime total.
            if (ts == TimeSpans.Life)
                return 1;


            // Any other span counts as zero units.
            return 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnusedTime"/> class.
        /// </summary>
        /// <param name="empid">The employee ID.</param>
        /// <param name="codeid">The PTO code.</param>
        /// <param name="scheduleid">The schedule ID.</param>
        /// <param name="collectionStartDate">The start date for beginning collection (if p1=4 is the first ptocode/schedule) or the last check date collected.</param>
        public UnusedTime(string empid, string codeid, string scheduleid, DateTime collectionStartDate)
        {
            this.empid = empid;
            this.codeid = codeid;
            this.scheduleid = scheduleid;
            this.collectionStartDate = collectionStartDate;
            this.weeksWorked = 0;
            this.daysWorked = 0;
            this.hoursWorked = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnusedTime"/> class.
        /// </summary>
        /// <param name="empid">The employee ID.</param>
        /// <param name="codeid">The PTO code.</param>
        /// <param name="scheduleid">The schedule ID.</param>
        /// <param name="collectionStartDate">The start date for beginning collection (if p1=4 is the first ptocode/schedule) or the last check date collected.</param>
        /// <param name="hoursWorked">Hours worked.</param>
        /// <param name="daysWorked">Days worked.</param>
        /// <param name="weeksWorked">Weeks worked.</param>
        public UnusedTime(string empid, string codeid, string scheduleid, string collectionStartDate, string hoursWorked, string daysWorked, string weeksWorked) :
            this(empid, codeid, scheduleid, DateTime.Parse(collectionStartDate))
        {
            // All three totals must parse as decimals, or construction throws.
            this.weeksWorked = Decimal.Parse(weeksWorked);
            this.daysWorked = Decimal.Parse(daysWorked);
            this.hoursWorked = Decimal.Parse(hoursWorked);
        }

        /// <summary>
        /// Adds units.
        /// </summary>
        /// <param name="hoursWorked">Hours worked.</param>
        /// <param name="daysWorked">Days worked.</param>
        /// <param name="weeksWorked">Weeks worked.</param>
        public void AddUnits(decimal hoursWorked, decimal daysWorked, decimal weeksWorked)
        {
            this.hoursWorked += hoursWorked;
            this.daysWorked += daysWorked;
            this.weeksWorked += weeksWorked;
        }
    }

    /// <summary>
    /// Used to calculate the next day available for PTO of a certain type. (not used in reporting).
    /// </summary>
    public class UsageData
    {
        /// <summary>
        /// Hours used.
        /// </summary>
        public decimal Hours;
        /// <summary>
        /// Usage date.
        /// </summary>
        public DateTime UsageDate;

        public UsageData(decimal hours, DateTime usageDate)
        {
            Hours = hours;
            UsageDate = usageDate;
        }
    }

    /// <summary>
    /// Legacy support.  Do not really use.
    /// </summary>
    public class EmpClassType
    {
        public string Class;
        public short Type;

        public EmpClassType(string dclass, short type)
        {
            this.Class = dclass;
            this.Type = type;
        }
    }
}
