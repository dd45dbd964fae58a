using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// The core engine. CalculatePTO turns the transactions imported into ptocapture into tentative
    /// results: balances in PTOTEMP, their history in ptotemptransactionhistory, the time not yet
    /// turned into PTO in ptotempunusedtime and alerts in ptotempalerts. ptocommittempdata makes
    /// them final when the user confirms.
    /// </summary>
    public class ProPTOCalculator
    {
        #region Nested types

        /// <summary>
        /// Importance of an alert, stored as text in ptotempalerts.importance.
        /// </summary>
        public enum AlertPriority
        {
            HIGH,
            MEDIUM,
            LOW
        }

        /// <summary>
        /// One ptotypes row: the dates that the maximum and carry-over rules of a PTO type are
        /// measured from.
        /// </summary>
        public class TypeMaxCarryInfo
        {
            /// <summary>
            /// The PTO type (VAC, SICK, C1, ...).
            /// </summary>
            public string typeid;
            /// <summary>
            /// The date each year on which a maximum on PTO earned starts over; None when the
            /// maximum limits the balance.
            /// </summary>
            public PTODates MaxResetDateID;
            /// <summary>
            /// The month and day of a custom reset date.
            /// </summary>
            public DateTime MaxResetCustomDate;
            /// <summary>
            /// The date years of experience are counted from for the maximum brackets.
            /// </summary>
            public PTODates MaxExpStartDateID;
            /// <summary>
            /// The month and day of a custom MaxExpStartDateID.
            /// </summary>
            public DateTime MaxExpCustomDate;
            /// <summary>
            /// The date years of experience are counted from for the carry-over brackets.
            /// </summary>
            public PTODates CarryExpStartDateID;
            /// <summary>
            /// The month and day of a custom CarryExpStartDateID.
            /// </summary>
            public DateTime CarryExpCustomDate;

            /// <summary>
            /// Initializes a new instance of the <see cref="TypeMaxCarryInfo"/> class.
            /// </summary>
            public TypeMaxCarryInfo(string typeid, PTODates maxResetDateID, DateTime maxResetCustomDate, PTODates maxExpStartDateID, DateTime maxExpCustomDate, PTODates carryExpStartDateID, DateTime carryExpCustomDate)
            {
                this.typeid = typeid;
                this.MaxResetDateID = maxResetDateID;
                this.MaxResetCustomDate = maxResetCustomDate;
                this.MaxExpStartDateID = maxExpStartDateID;
                this.MaxExpCustomDate = maxExpCustomDate;
                this.CarryExpStartDateID = carryExpStartDateID;
                this.CarryExpCustomDate = carryExpCustomDate;
            }
        }

        /// <summary>
        /// The steps applied to each employee; ApplyCarry and ApplyMaximum set their order.
        /// </summary>
        private enum Phase
        {
            Carry,
            Earn,
            Reduce,
            Max
        }

        /// <summary>
        /// What the steps need to know of the employee being calculated.
        /// </summary>
        private class EmpRun
        {
            public string empid;
            public string empclass;
            public HireInfo hi;
            /// <summary>
            /// The employee's check date, the end of this run for him.
            /// </summary>
            public DateTime chk;
            /// <summary>
            /// The end of the previous run: dates after it and up to chk are new in this run.
            /// </summary>
            public DateTime lastCarry;
            /// <summary>
            /// His ptocapture rows.
            /// </summary>
            public List<DataRow> caps;
            public bool clearUnused;
        }

        #endregion

        #region Static members

        /// <summary>
        /// The run's check date: the latest transaction end date in ptocapture.
        /// </summary>
        public static DateTime CheckDate;

        /// <summary>
        /// The customization registered for this database and company, or null.
        /// </summary>
        public static ICustomPTO Customization;

        /// <summary>
        /// Hours worked before payroll history began, keyed by the trimmed, upper-cased employee id.
        /// </summary>
        public static Hashtable previousLTDHours = new Hashtable();

        /// <summary>
        /// The codes of the current run, loaded once per run by GetPTOCodes.
        /// </summary>
        private static Hashtable ptoCodes;

        /// <summary>
        /// Gets every PTO code with its schedules, keyed by code id. The codes are read once per
        /// calculation and kept for the rest of the run.
        /// </summary>
        /// <param name="conn">Database connection.</param>
        /// <returns>Hashtable of PTOCode where the key is the codeid.</returns>
        public static Hashtable GetPTOCodes(SqlConnection conn)
        {
            if (ptoCodes != null)
                return ptoCodes;

            Hashtable codes = new Hashtable();
            foreach (DataRow r in SqlUtils.ExecuteReader("select * from ptocodes", conn).Rows)
            {
                PTOCode code = new PTOCode(Text(r["codeid"]), Text(r["description"]), Text(r["typeid"]),
                    Text(r["startdateid"]), Text(r["startmodifier"]), Text(r["usestartmodifier"]),
                    Text(r["hoursperday"]), Text(r["isincremental"]), Text(r["customstartdate"]), Number(r["startdateinstance"]),
                    Text(r["enddateid"]), Text(r["customenddate"]), Number(r["enddateinstance"]), Text(r["future1"]), Text(r["prorateminimum"]));
                codes[code.codeid] = code;
            }
            foreach (DataRow r in SqlUtils.ExecuteReader("select * from ptoschedules order by codeid, ruleamount1", conn).Rows)
            {
                PTOCode code = (PTOCode)codes[Text(r["codeid"])];
                if (code == null)
                    continue;
                code.AddSchedule(new PTOSchedule(code, Text(r["scheduleid"]), Text(r["ruletypeid"]), code.IsIncremental ? "1" : "0",
                    Number(r["ruleamount1"]).ToString(), Number(r["ruleamount2"]).ToString(), Number(r["ruleamount3"]).ToString(),
                    Text(r["rulespan1"]), Text(r["rulerate1"]), Text(r["rulespan2"]), Text(r["rulerate2"]),
                    Number(r["earnamount1"]).ToString(), Number(r["earnamount2"]).ToString(), Text(r["earnspan1"]), Text(r["earnspan2"])));
            }
            ptoCodes = codes;
            return codes;
        }

        #endregion

        #region Run state

        private SqlConnection conn;
        private SqlConnection alertConn;
        private int companyId;
        private bool partial;
        private string lastcarried;
        private DateTime runStart;

        private Dictionary<string, List<DataRow>> capture;
        private Dictionary<string, List<string>> eligible;
        private Dictionary<string, List<string>> usage;
        private Dictionary<string, List<string>> empCodes;
        private Dictionary<string, List<string>> classCodes;
        private Dictionary<string, List<string>> excluded;
        private Dictionary<string, List<string>> empTypes;
        private Dictionary<string, List<DataRow>> initAccrue;
        private Dictionary<string, List<DataRow>> unused;
        private DataTable types;
        private DataTable maxes;
        private DataTable carries;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ProPTOCalculator"/> class.
        /// </summary>
        public ProPTOCalculator()
        {
        }

        /// <summary>
        /// Calculates every employee's PTO from the transactions in ptocapture and leaves the
        /// results in the temp tables. Problems with one employee become alerts; an exception
        /// aborts the run.
        /// </summary>
        /// <param name="conn1">The company database.</param>
        /// <param name="conn2">A second connection to the company database; not needed, as every
        /// table is read whole before anything is written.</param>
        /// <param name="alertConn">The connection alerts are written through.</param>
        /// <param name="stage">Shows the step being done.</param>
        /// <param name="progress">Shows the employees done.</param>
        public void CalculatePTO(SqlConnection conn1, SqlConnection conn2, SqlConnection alertConn, Label stage, ProgressBar progress)
        {
            this.conn = conn1;
            this.alertConn = alertConn;
            ShowStage(stage, "Preparing the calculation");
            ptoCodes = null;
            UnusedTime.emphires = new Hashtable();
            string company = ReadCompanyId();
            MathUtils.TryInt(company, out companyId);
            Customization = CustomPTOs.GetCustomization(conn1.Database, company);

            // Each run starts again from the committed balances, so calculating twice before a
            // confirm does not count anything twice.
            SqlUtils.ExecuteNonQuery("delete from ptotemptransactionhistory; delete from ptotempalerts; delete from ptotempunusedtime; delete from PTOTEMP; " +
                "insert into PTOTEMP (EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3) select EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3 from PTOEMPAV", conn1);
            if (Customization != null)
                Customization.InjectPTOCaptureEntries(conn1);

            ShowStage(stage, "Reading the imported transactions");
            DataTable captured = SqlUtils.ExecuteReader("select * from ptocapture order by transstartdate", conn1);
            if (captured.Rows.Count == 0)
                throw new Exception("No transactions have been imported into ptocapture.");
            CheckDate = DateTime.MinValue;
            runStart = DateTime.MaxValue;
            foreach (DataRow r in captured.Rows)
            {
                if ((DateTime)r["transenddate"] > CheckDate)
                    CheckDate = (DateTime)r["transenddate"];
                if ((DateTime)r["transstartdate"] < runStart)
                    runStart = (DateTime)r["transstartdate"];
            }
            runStart = runStart.AddDays(-1);
            capture = GroupRows(captured, "employeeid");

            partial = false;
            if (Customization != null)
            {
                Customization.InitCheckDates(conn1);
                // Checks of different periods in one run make it a partial pay run.
                bool mixed = false;
                foreach (DataRow r in captured.Rows)
                    mixed |= (DateTime)r["transenddate"] != CheckDate;
                if (mixed && Customization.PromptForPartialCarryOver)
                    partial = MessageBox.Show("Do you want to run this as a partial checkdate pay run?", "Partial Pay Run", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                else if (mixed)
                    partial = Customization.DoPartialCarryOver;
            }

            string applyCarry = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'ApplyCarry'", conn1);
            string applyMaximum = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'ApplyMaximum'", conn1);
            Phase[] order = applyCarry == "After" ? new Phase[] { Phase.Reduce, Phase.Carry, Phase.Earn, Phase.Max }
                : applyMaximum == "Before" ? new Phase[] { Phase.Carry, Phase.Earn, Phase.Max, Phase.Reduce }
                : new Phase[] { Phase.Carry, Phase.Earn, Phase.Reduce, Phase.Max };
            bool skipNonCap;
            bool.TryParse(SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'SkipNonCap'", conn1), out skipNonCap);
            lastcarried = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'lastcarried'", conn1);
            // CheckEligibility reads this setting without a connection, from the cache this fills.
            Utils.GetPTOSetting("AutoAdjustWeeks", conn1);

            ShowStage(stage, "Reading the PTO codes and rules");
            GetPTOCodes(conn1);
            eligible = Group(SqlUtils.ExecuteReader("select ptocodeid, workcode from ptoeligibleworkcodes", conn1), "ptocodeid", "workcode");
            usage = Group(SqlUtils.ExecuteReader("select workcode, ptotypeid from ptousagecodes", conn1), "workcode", "ptotypeid");
            empCodes = Group(SqlUtils.ExecuteReader("select empid, codeid from ptoempcodes", conn1), "empid", "codeid");
            classCodes = Group(SqlUtils.ExecuteReader("select empclassid, codeid from ptoempclasscodes", conn1), "empclassid", "codeid");
            excluded = Group(SqlUtils.ExecuteReader("select codeid, empid from ptoexcludedemps", conn1), "codeid", "empid");
            empTypes = Group(SqlUtils.ExecuteReader("select codeid, emptypeid from ptoemptypecodes", conn1), "codeid", "emptypeid");
            initAccrue = GroupRows(SqlUtils.ExecuteReader("select * from ptoinitaccrue", conn1), "ptocodeid");
            unused = GroupRows(SqlUtils.ExecuteReader("select * from ptounusedtime", conn1), "empid", "ptocodeid");
            types = SqlUtils.ExecuteReader("select * from ptotypes", conn1);
            maxes = SqlUtils.ExecuteReader("select * from ptomaxes", conn1);
            carries = SqlUtils.ExecuteReader("select * from ptocarries", conn1);
            Dictionary<string, List<DataRow>> held = GroupRows(SqlUtils.ExecuteReader("select EMPLOYID from PTOTEMP", conn1), "EMPLOYID");
            DataTable emps = SqlUtils.ExecuteReader("select EMPLOYID, EMPLCLAS, EMPLOYMENTTYPE, STRTDATE, BENADJDATE, INACTIVE from UPR00100 order by EMPLOYID", conn1);

            progress.Minimum = 0;
            progress.Maximum = Math.Max(1, emps.Rows.Count);
            for (int i = 0; i < emps.Rows.Count; i++)
            {
                string empid = Text(emps.Rows[i]["EMPLOYID"]);
                progress.Value = i + 1;
                ShowStage(stage, "Calculating PTO for employee " + empid + " (" + (i + 1) + " of " + emps.Rows.Count + ")");
                try
                {
                    CalculateEmployee(emps.Rows[i], order, skipNonCap, held.ContainsKey(Key(empid)));
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex, "Error while calculating PTO for " + empid);
                    MakeAlert("Calculation Alert", "Professional PTO could not calculate employee #" + empid + "'s PTO.  More information: " + ex.Message, AlertPriority.HIGH, ex);
                }
            }

            // The next run's carry-over starts after this check date once the results are confirmed.
            using (SqlCommand cmd = new SqlCommand("delete from ptosettings where name = 'Templastcarried'; insert into ptosettings (name, val) values ('Templastcarried', @val)", conn1))
            {
                cmd.Parameters.AddWithValue("@val", CheckDate.ToShortDateString());
                cmd.ExecuteNonQuery();
            }
            progress.Value = progress.Maximum;
            ShowStage(stage, "Calculation complete");
        }

        #region Employees

        /// <summary>
        /// Applies carry-over, earning, reductions and maximums to one employee in the given order.
        /// </summary>
        private void CalculateEmployee(DataRow emp, Phase[] order, bool skipNonCap, bool hasBalance)
        {
            EmpRun e = new EmpRun();
            e.empid = Text(emp["EMPLOYID"]);
            if (!capture.TryGetValue(Key(e.empid), out e.caps))
                e.caps = new List<DataRow>();
            bool inactive = emp["INACTIVE"] != DBNull.Value && Convert.ToInt32(emp["INACTIVE"]) != 0;
            // An inactive employee is calculated only for his last checks.
            if (inactive && e.caps.Count == 0)
                return;
            e.clearUnused = inactive && Customization != null && Customization.ClearInactiveEmployeeUnusedTime;
            e.empclass = Text(e.caps.Count > 0 ? e.caps[0]["employeeclassid"] : emp["EMPLCLAS"]);
            if (Customization != null && Customization.UsesCustomizedEmployeeClass)
                e.empclass = Customization.GetCustomizedEmployeeClass(e.empid, e.empclass, conn);
            string emptype = Text(e.caps.Count > 0 ? e.caps[0]["emptypeid"] : emp["EMPLOYMENTTYPE"]);

            // Codes come to him directly or through his class; an exclusion or an employment type
            // the code does not list takes them away.
            List<PTOCode> codes = new List<PTOCode>();
            foreach (PTOCode code in ptoCodes.Values)
            {
                if ((Lookup(empCodes, e.empid).Contains(Key(code.codeid)) || Lookup(classCodes, e.empclass).Contains(Key(code.codeid)))
                    && !Lookup(excluded, code.codeid).Contains(Key(e.empid))
                    && (!empTypes.ContainsKey(Key(code.codeid)) || Lookup(empTypes, code.codeid).Contains(Key(emptype))))
                    codes.Add(code);
            }
            bool uses = e.caps.Exists(delegate(DataRow r) { return usage.ContainsKey(Key(r["workcode"])); });
            if (codes.Count == 0 && !uses && !hasBalance)
                return;
            bool accruable = e.caps.Exists(delegate(DataRow r) { return codes.Exists(delegate(PTOCode c) { return Lookup(eligible, c.codeid).Contains(Key(r["workcode"])); }); });

            e.chk = Customization != null ? Customization.GetIndividualCheckDate(e.empid) : CheckDate;
            // A partial pay run carries only over the employee's own checks.
            string lc = partial && e.caps.Count > 0 ? ((DateTime)e.caps[0]["transstartdate"]).AddDays(-1).ToShortDateString() : lastcarried;
            if (Customization != null)
                lc = Customization.GetIndividualLastCarryDate(e.empid, lc);
            if (lc == null || !MathUtils.TryDate(lc, out e.lastCarry))
                e.lastCarry = e.caps.Count > 0 ? ((DateTime)e.caps[0]["transstartdate"]).AddDays(-1) : runStart;

            e.hi = new HireInfo(e.empid, Text(emp["STRTDATE"]), Text(emp["BENADJDATE"]), inactive, conn);
            UnusedTime.emphires[e.empid] = e.hi;
            using (SqlCommand cmd = new SqlCommand("if not exists (select * from PTOTEMP where EMPLOYID = @empid) " +
                "insert into PTOTEMP (EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3) values (@empid, 0, 0, 0, 0, 0, 0, 0, 0, 0)", conn))
            {
                cmd.Parameters.AddWithValue("@empid", e.empid);
                cmd.ExecuteNonQuery();
            }

            List<KeyValuePair<TypeMaxCarryInfo, MaxRule>> rules = new List<KeyValuePair<TypeMaxCarryInfo, MaxRule>>();
            foreach (DataRow t in types.Rows)
            {
                TypeMaxCarryInfo ti = new TypeMaxCarryInfo(Text(t["typeid"]), EnumHelper.GetPTODateFromString(Text(t["maxresetdateid"])), Date(t["maxresetcustomdate"]),
                    EnumHelper.GetPTODateFromString(Text(t["maxexpstartdateid"])), Date(t["maxexpcustomdate"]),
                    EnumHelper.GetPTODateFromString(Text(t["carryoverexpstartdateid"])), Date(t["carryoverexpcustomdate"]));
                if (EnumHelper.GetPTOTypeFromString(ti.typeid) != PTOTypes.None)
                    rules.Add(new KeyValuePair<TypeMaxCarryInfo, MaxRule>(ti, GetMaxRule(e, ti)));
            }

            foreach (Phase phase in order)
            {
                switch (phase)
                {
                    case Phase.Carry:
                        foreach (KeyValuePair<TypeMaxCarryInfo, MaxRule> rule in rules)
                            Carry(e, rule.Value);
                        break;
                    case Phase.Earn:
                        if (skipNonCap && !accruable)
                            break;
                        foreach (PTOCode code in codes)
                            Earn(e, code);
                        break;
                    case Phase.Reduce:
                        Reduce(e);
                        break;
                    case Phase.Max:
                        if (partial && !Customization.ApplyPartialMaximums)
                            break;
                        foreach (KeyValuePair<TypeMaxCarryInfo, MaxRule> rule in rules)
                            Maximum(e, rule.Key, rule.Value);
                        break;
                }
            }
        }

        #endregion

        #region Earning

        /// <summary>
        /// Adds the employee's eligible time to the code's unused time and turns it into PTO as the
        /// code's schedule says.
        /// </summary>
        private void Earn(EmpRun e, PTOCode code)
        {
            if (code.schedules.Count == 0)
            {
                MakeAlert("Calculation Alert", "The " + code.codeid + " code has no schedule, so employee #" + e.empid + " earned nothing from it.", AlertPriority.MEDIUM, null);
                return;
            }
            UnusedTime ut;
            List<DataRow> saved;
            if (unused.TryGetValue(Key(e.empid) + "|" + Key(code.codeid), out saved))
            {
                DataRow r = saved[0];
                ut = new UnusedTime(e.empid, code.codeid, Text(r["ptoscheduleid"]), Text(r["collectionstartdate"]),
                    Text(r["hoursworked"]), Text(r["daysworked"]), Text(r["weeksworked"]));
            }
            else
            {
                // A new code collects from the employee's first check in this run, or from the
                // code's start when that comes later.
                DateTime from = e.caps.Count > 0 ? ((DateTime)e.caps[0]["transstartdate"]).AddDays(-1) : runStart;
                DateTime codeStart = code.GetStartDate(e.hi, from, true, false, conn);
                ut = new UnusedTime(e.empid, code.codeid, String.Empty, (codeStart > from && codeStart < DateTime.MaxValue) ? codeStart : from);
            }

            CheckEligibility ce = new CheckEligibility(e.empid, code.codeid);
            foreach (DataRow r in e.caps)
            {
                if (Lookup(eligible, code.codeid).Contains(Key(r["workcode"])) && (DateTime)r["transenddate"] > ut.collectionStartDate)
                    ce.AddEligibleHours(Number(r["hours"]), 0, Text(r["workcode"]), Text(r["transstartdate"]), Text(r["transenddate"]), Number(r["daysworked"]), Number(r["weeksworked"]));
            }
            if (Customization != null)
                Customization.AlterCheckEligibility(ce);
            InitialAccrual(e, code, ce);

            DateTime start = code.GetStartDate(e.hi, ut.collectionStartDate, true, false, conn);
            if (start > e.chk || code.GetEndDate(e.hi, conn) <= e.chk)
                return;

            ut.AddUnits(ce.EligibleHours, ce.DaysWorked, ce.WeeksWorked);
            PTOSchedule sch = code.scheduleType == RuleTypes.Constant ? code.FirstSchedule : code.GetAppropriateSchedule(ut, e.chk, conn, ptoCodes, companyId);
            if (ce.EligibleHours != 0 || ce.DaysWorked != 0 || ce.WeeksWorked != 0)
                UnitTransaction(sch == null ? "UnkAccrual" : "SchedAccrual", e, code, sch, ut, ce.EligibleHours, ce.DaysWorked, ce.WeeksWorked);
            if (sch == null)
            {
                MakeAlert("Calculation Alert", "None of the " + code.codeid + " code's schedules applies to employee #" + e.empid + ", so his time was kept without earning PTO.", AlertPriority.LOW, null);
            }
            else if (sch.ReadyForBucket(ut, e.chk))
            {
                ut.scheduleid = sch.scheduleID;
                // "earnamount1 earnspan1 for every earnamount2 earnspan2": whole periods unless the
                // code accrues incrementally.
                decimal worked = ut.GetWorked(sch.EarnSpan2, code);
                decimal periods = sch.EarnAmount2 > 0 ? worked / sch.EarnAmount2 : 0;
                if (!code.IsIncremental)
                    periods = Math.Floor(periods);
                if (periods > 0)
                {
                    decimal amount = periods * TimeConvert.Convert(sch.EarnSpan1, sch.EarnAmount1, TimeSpans.Hours, code.hoursPerDay, e.empid, code, ut.collectionStartDate, e.chk, conn);
                    amount = code.ApplyProRate(amount, e.chk, e.empid, conn);
                    if (Customization != null)
                    {
                        amount = Customization.ApplyProRate(amount, e.chk, e.empid, conn);
                        amount = Customization.AlterActualHoursIssued(amount, code.codeid, e.empid, ut.collectionStartDate, e.chk, sch.EarnAmount1, conn);
                    }
                    if (amount != 0)
                        Move(e, code.type, "PTOAccrual", amount, code.codeid, sch.scheduleID, String.Empty, ce.AmountPaid);

                    // The time turned into PTO leaves the bucket; whole periods move the collection
                    // start on by as much.
                    decimal used = code.IsIncremental || worked == 0 ? 1 : Math.Min(1, periods * sch.EarnAmount2 / worked);
                    decimal h = -ut.hoursWorked * used, d = -ut.daysWorked * used, w = -ut.weeksWorked * used;
                    ut.AddUnits(h, d, w);
                    ut.collectionStartDate = code.IsIncremental ? e.chk : Advance(ut.collectionStartDate, sch.EarnSpan2, periods * sch.EarnAmount2);
                    UnitTransaction("SchedReduction", e, code, sch, ut, h, d, w);
                }
            }
            if (e.clearUnused && (ut.hoursWorked != 0 || ut.daysWorked != 0 || ut.weeksWorked != 0))
            {
                decimal h = -ut.hoursWorked, d = -ut.daysWorked, w = -ut.weeksWorked;
                ut.AddUnits(h, d, w);
                UnitTransaction("Hours Lost", e, code, sch, ut, h, d, w);
            }

            using (SqlCommand cmd = new SqlCommand("insert into ptotempunusedtime (empid, ptocodeid, ptoscheduleid, collectionstartdate, hoursworked, daysworked, weeksworked) " +
                "values (@empid, @codeid, @scheduleid, @start, @hours, @days, @weeks)", conn))
            {
                cmd.Parameters.AddWithValue("@empid", e.empid);
                cmd.Parameters.AddWithValue("@codeid", code.codeid);
                cmd.Parameters.AddWithValue("@scheduleid", ut.scheduleid);
                cmd.Parameters.AddWithValue("@start", ut.collectionStartDate);
                cmd.Parameters.AddWithValue("@hours", ut.hoursWorked);
                cmd.Parameters.AddWithValue("@days", ut.daysWorked);
                cmd.Parameters.AddWithValue("@weeks", ut.weeksWorked);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Grants the code's one-time hours (ptoinitaccrue) when the employee reaches his first
        /// unit span with the company in this run.
        /// </summary>
        private void InitialAccrual(EmpRun e, PTOCode code, CheckEligibility ce)
        {
            List<DataRow> rows;
            if (!initAccrue.TryGetValue(Key(code.codeid), out rows))
                return;
            decimal unit = Number(rows[0]["unit"]);
            string span = Text(rows[0]["span"]).ToUpper();
            decimal hours = Number(rows[0]["hours"]);
            if (Customization != null)
                Customization.CustomizeInitialAccrualWait(code, e.empid, e.hi, new InitAccrualInfo(unit, span, hours), out unit, out span, out hours, conn);

            bool reached;
            if (span == "HOURS")
            {
                decimal before = code.GetHoursWorkedThatApplyToThisCodeFromHistory(e.empid, SqlUtils.DateMinValue, e.lastCarry.AddDays(1), conn);
                reached = before < unit && before + ce.EligibleHours >= unit;
            }
            else
            {
                DateTime due = span == "MONTHS" ? e.hi.hireDate.AddMonths((int)unit) : e.hi.hireDate.AddDays((double)(span == "WEEKS" ? unit * 7 : unit));
                reached = due > e.lastCarry && due <= e.chk;
            }
            if (reached && hours != 0)
                Move(e, code.type, "PTOAccrual", hours, code.codeid, String.Empty, String.Empty, 0);
        }

        /// <summary>
        /// Moves a collection start on by whole earn periods.
        /// </summary>
        private static DateTime Advance(DateTime start, TimeSpans span, decimal amount)
        {
            switch (span)
            {
                case TimeSpans.Years:
                    return start.AddYears((int)amount);
                case TimeSpans.MonXP:
                case TimeSpans.MonEnd:
                    return start.AddMonths((int)amount);
                case TimeSpans.Weeks:
                    return start.AddDays((double)amount * 7);
                case TimeSpans.Days:
                    return start.AddDays((double)amount);
                default:
                    return start;
            }
        }

        #endregion

        #region Reductions, carry-over and maximums

        /// <summary>
        /// Takes the time paid under usage codes off the PTO types they reduce.
        /// </summary>
        private void Reduce(EmpRun e)
        {
            foreach (DataRow r in e.caps)
            {
                foreach (string typeid in Lookup(usage, Text(r["workcode"])))
                {
                    decimal hours = Number(r["hours"]);
                    if (Customization != null)
                        hours = Customization.AlterUsageHours(e.empid, Text(r["workcode"]), (DateTime)r["transstartdate"], hours, conn);
                    PTOTypes type = EnumHelper.GetPTOTypeFromString(typeid);
                    if (type == PTOTypes.None)
                        MakeAlert("Calculation Alert", "Work code " + Text(r["workcode"]) + " reduces the unknown PTO type " + typeid + ", so employee #" + e.empid + "'s use of it was not taken off.", AlertPriority.MEDIUM, null);
                    else if (hours != 0)
                        Move(e, type, "PTOReduction", -hours, String.Empty, String.Empty, Text(r["workcode"]), 0);
                }
            }
        }

        /// <summary>
        /// Finds the maximum and carry-over that apply to the employee for one type: the lowest of
        /// the ptomaxes and ptocarries brackets for his class (or ALL) and years of experience.
        /// </summary>
        private MaxRule GetMaxRule(EmpRun e, TypeMaxCarryInfo ti)
        {
            MaxRule mr = new MaxRule(ti.typeid, e.empid, e.empclass, null, 100, 'P', -1);
            DataRow max = LowestBracket(maxes, ti.typeid, e.empclass, YearsOfExperience(e, ti.MaxExpStartDateID, ti.MaxExpCustomDate), "max");
            if (max != null)
                mr.maxAllowed = Convert.ToDecimal(max["max"]);
            DataRow carry = LowestBracket(carries, ti.typeid, e.empclass, YearsOfExperience(e, ti.CarryExpStartDateID, ti.CarryExpCustomDate), "carryovermax");
            if (carry != null)
            {
                mr.carryDate = EnumHelper.GetPTODateFromString(Text(carry["carryoverdateid"]));
                mr.carryMax = Convert.ToDecimal(carry["carryovermax"]);
                mr.carryMaxType = Text(carry["carryovermaxtype"]).ToUpper() == "P" ? 'P' : 'A';
            }
            if (Customization != null)
                Customization.AlterMaxRule(ti, e.empid, e.empclass, e.hi, mr, conn);
            return mr;
        }

        private decimal YearsOfExperience(EmpRun e, PTODates from, DateTime custom)
        {
            DateTime start = e.hi.GetDateToUse(from == PTODates.None ? PTODates.HireDate : from, null, conn);
            if (from == PTODates.Custom)
            {
                DateTime next = Anniversary(custom, start.Year);
                start = next < start ? next.AddYears(1) : next;
            }
            return Math.Round(EnumHelper.GetPartialYearsBetween(start, e.chk), 2);
        }

        private static DataRow LowestBracket(DataTable brackets, string typeid, string empclass, decimal years, string column)
        {
            DataRow best = null;
            foreach (DataRow r in brackets.Rows)
            {
                if (Key(r["ptotypeid"]) == Key(typeid) && (Key(r["empclassid"]) == Key(empclass) || Key(r["empclassid"]) == "ALL")
                    && Convert.ToDecimal(r["begyear"]) <= years && Convert.ToDecimal(r["endyear"]) >= years
                    && (best == null || Convert.ToDecimal(r[column]) < Convert.ToDecimal(best[column])))
                    best = r;
            }
            return best;
        }

        /// <summary>
        /// Cuts the balance down to what may be carried over when the carry-over date falls in this
        /// run.
        /// </summary>
        private void Carry(EmpRun e, MaxRule mr)
        {
            if (mr.carryDate == PTODates.None)
                return;
            DateTime basis = e.hi.GetDateToUse(mr.carryDate, null, conn);
            DateTime date = Anniversary(basis, e.chk.Year);
            if (date > e.chk)
                date = Anniversary(basis, e.chk.Year - 1);
            if (date <= e.lastCarry)
                return;
            PTOTypes type = EnumHelper.GetPTOTypeFromString(mr.typeid);
            decimal balance = Balance(e.empid, type);
            decimal keep = mr.carryMaxType == 'P' ? balance * mr.carryMax / 100 : Math.Min(balance, mr.carryMax);
            if (balance > 0 && keep < balance)
                Move(e, type, "CarryOverAdj", keep - balance, String.Empty, String.Empty, String.Empty, 0);
        }

        /// <summary>
        /// Takes off what is over the maximum: over the balance, or over the PTO earned since the
        /// yearly reset date when the type has one.
        /// </summary>
        private void Maximum(EmpRun e, TypeMaxCarryInfo ti, MaxRule mr)
        {
            if (mr.maxAllowed < 0)
                return;
            PTOTypes type = EnumHelper.GetPTOTypeFromString(mr.typeid);
            decimal held = Balance(e.empid, type);
            if (ti.MaxResetDateID != PTODates.None)
            {
                DateTime basis = ti.MaxResetDateID == PTODates.Custom ? ti.MaxResetCustomDate : e.hi.GetDateToUse(ti.MaxResetDateID, null, conn);
                DateTime reset = Anniversary(basis, e.chk.Year);
                if (reset > e.chk)
                    reset = Anniversary(basis, e.chk.Year - 1);
                held = 0;
                foreach (string table in new string[] { "ptotransactionhistory", "ptotemptransactionhistory" })
                {
                    using (SqlCommand cmd = new SqlCommand("select coalesce(sum(hours), 0) from " + table + " where empid = @empid and ptotypeid = @typeid " +
                        "and transtype in ('PTOAccrual', 'MaxAdjustment') and transdate >= @reset", conn))
                    {
                        cmd.Parameters.AddWithValue("@empid", e.empid);
                        cmd.Parameters.AddWithValue("@typeid", EnumHelper.GetStringFromPTOType(type));
                        cmd.Parameters.AddWithValue("@reset", reset);
                        held += Convert.ToDecimal(cmd.ExecuteScalar());
                    }
                }
            }
            if (held > mr.maxAllowed)
                Move(e, type, "MaxAdjustment", mr.maxAllowed - held, String.Empty, String.Empty, String.Empty, 0);
        }

        private static DateTime Anniversary(DateTime basis, int year)
        {
            return new DateTime(year, basis.Month, Math.Min(basis.Day, DateTime.DaysInMonth(year, basis.Month)));
        }

        #endregion

        #region Writing results

        /// <summary>
        /// Changes one PTOTEMP balance and records the change in ptotemptransactionhistory.
        /// </summary>
        private void Move(EmpRun e, PTOTypes type, string transtype, decimal hours, string codeid, string scheduleid, string workcode, decimal amountpaid)
        {
            DateTime date = e.chk;
            if (Customization != null)
                date = Customization.CustomizeTransactionHistDates(e.empid, date, transtype, type, hours, conn);
            string column = EnumHelper.GetStringFromPTOType(type, true);
            using (SqlCommand cmd = new SqlCommand("update PTOTEMP set " + column + " = coalesce(" + column + ", 0) + @hours where EMPLOYID = @empid", conn))
            {
                cmd.Parameters.AddWithValue("@hours", hours);
                cmd.Parameters.AddWithValue("@empid", e.empid);
                cmd.ExecuteNonQuery();
            }
            Transaction(transtype, date, e.empid, EnumHelper.GetStringFromPTOType(type), codeid, scheduleid, workcode, amountpaid, hours, 0, 0, Balance(e.empid, type), 0, 0);
        }

        /// <summary>
        /// Records a change to an employee's unused time; the balances are the counters after it.
        /// </summary>
        private void UnitTransaction(string transtype, EmpRun e, PTOCode code, PTOSchedule sch, UnusedTime ut, decimal hours, decimal days, decimal weeks)
        {
            Transaction(transtype, e.chk, e.empid, EnumHelper.GetStringFromPTOType(code.type), code.codeid, sch == null ? ut.scheduleid : sch.scheduleID, String.Empty, 0,
                hours, days, weeks, ut.hoursWorked, ut.daysWorked, ut.weeksWorked);
        }

        private void Transaction(string transtype, DateTime date, string empid, string typeid, string codeid, string scheduleid, string workcode, decimal amountpaid,
            decimal hours, decimal days, decimal weeks, decimal hoursbalance, decimal daysbalance, decimal weeksbalance)
        {
            using (SqlCommand cmd = new SqlCommand("insert into ptotemptransactionhistory (transtype, transdate, empid, ptotypeid, ptocodeid, ptoscheduleid, workcode, amountpaid, " +
                "hours, days, weeks, hoursbalance, daysbalance, weeksbalance, userid) values (@transtype, @transdate, @empid, @typeid, @codeid, @scheduleid, @workcode, @amountpaid, " +
                "@hours, @days, @weeks, @hoursbalance, @daysbalance, @weeksbalance, '')", conn))
            {
                cmd.Parameters.AddWithValue("@transtype", transtype);
                cmd.Parameters.AddWithValue("@transdate", date);
                cmd.Parameters.AddWithValue("@empid", empid);
                cmd.Parameters.AddWithValue("@typeid", typeid);
                cmd.Parameters.AddWithValue("@codeid", codeid);
                cmd.Parameters.AddWithValue("@scheduleid", scheduleid);
                cmd.Parameters.AddWithValue("@workcode", workcode);
                cmd.Parameters.AddWithValue("@amountpaid", amountpaid);
                cmd.Parameters.AddWithValue("@hours", hours);
                cmd.Parameters.AddWithValue("@days", days);
                cmd.Parameters.AddWithValue("@weeks", weeks);
                cmd.Parameters.AddWithValue("@hoursbalance", hoursbalance);
                cmd.Parameters.AddWithValue("@daysbalance", daysbalance);
                cmd.Parameters.AddWithValue("@weeksbalance", weeksbalance);
                cmd.ExecuteNonQuery();
            }
        }

        private decimal Balance(string empid, PTOTypes type)
        {
            string column = EnumHelper.GetStringFromPTOType(type, true);
            using (SqlCommand cmd = new SqlCommand("select coalesce(" + column + ", 0) from PTOTEMP where EMPLOYID = @empid", conn))
            {
                cmd.Parameters.AddWithValue("@empid", empid);
                return Convert.ToDecimal(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Writes an alert for the user to review before confirming.
        /// </summary>
        private void MakeAlert(string title, string body, AlertPriority importance, Exception ex)
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand("insert into ptotempalerts (title, body, alertdate, importance, exceptiontext) values (@title, @body, @alertdate, @importance, @exceptiontext)", alertConn))
                {
                    cmd.Parameters.AddWithValue("@title", title);
                    cmd.Parameters.AddWithValue("@body", body);
                    cmd.Parameters.AddWithValue("@alertdate", DateTime.Now);
                    cmd.Parameters.AddWithValue("@importance", importance.ToString());
                    cmd.Parameters.AddWithValue("@exceptiontext", ex == null ? String.Empty : ex.ToString());
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, "Error while making alert.");
            }
        }

        #endregion

        #region Helpers

        private static void ShowStage(Label stage, string text)
        {
            stage.Text = text;
            Application.DoEvents();
        }

        /// <summary>
        /// The company id customizations register for: the companyid line of gsconfig.ini in the
        /// client's folder.
        /// </summary>
        private static string ReadCompanyId()
        {
            try
            {
                string ini = GeneralProperties.PTOClientPath + "gsconfig.ini";
                if (File.Exists(ini))
                {
                    foreach (string line in File.ReadAllLines(ini))
                    {
                        string[] pair = line.Split('=');
                        if (pair.Length == 2 && pair[0].Trim().ToLower() == "companyid")
                            return pair[1].Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Error while reading the company id from gsconfig.ini.");
            }
            return null;
        }

        /// <summary>
        /// Rows of a table grouped by one or two key columns (trimmed, upper case, joined by "|").
        /// </summary>
        private static Dictionary<string, List<DataRow>> GroupRows(DataTable table, params string[] keys)
        {
            Dictionary<string, List<DataRow>> groups = new Dictionary<string, List<DataRow>>();
            foreach (DataRow r in table.Rows)
            {
                string key = Key(r[keys[0]]) + (keys.Length > 1 ? "|" + Key(r[keys[1]]) : String.Empty);
                if (!groups.ContainsKey(key))
                    groups[key] = new List<DataRow>();
                groups[key].Add(r);
            }
            return groups;
        }

        /// <summary>
        /// The values of the second column of a two-column table, grouped by the first.
        /// </summary>
        private static Dictionary<string, List<string>> Group(DataTable table, string key, string value)
        {
            Dictionary<string, List<string>> groups = new Dictionary<string, List<string>>();
            foreach (DataRow r in table.Rows)
            {
                if (!groups.ContainsKey(Key(r[key])))
                    groups[Key(r[key])] = new List<string>();
                groups[Key(r[key])].Add(Key(r[value]));
            }
            return groups;
        }

        private static List<string> Lookup(Dictionary<string, List<string>> groups, object key)
        {
            List<string> values;
            return groups.TryGetValue(Key(key), out values) ? values : new List<string>();
        }

        private static string Key(object value)
        {
            return Text(value).ToUpper();
        }

        private static string Text(object value)
        {
            return value == DBNull.Value ? String.Empty : Convert.ToString(value).Trim();
        }

        private static decimal Number(object value)
        {
            return value == DBNull.Value ? 0 : Convert.ToDecimal(value);
        }

        private static DateTime Date(object value)
        {
            return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
        }

        #endregion
    }
}
