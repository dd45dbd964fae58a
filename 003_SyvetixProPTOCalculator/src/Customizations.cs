/*
 * Supplies per-company overrides of ICustomPTO that the calculator plugs into its accrual run.
 * Each class opts in through RegisterSupport by company id and overrides only the hooks it needs.
 * PeltatixCustomization rebuilds ptocapture from recent pay history plus the current check, turns
 * the hours into fractional weeks worked, and opens a details report for the user. SolteBex and
 * RALVELINCustomization rewrite the period fields of capture rows, CYRIRIOCustomization and
 * TALLEVIOCustomization adjust a start date and a prompt flag, and LorneLin replaces K-time
 * accruals with amounts computed per elapsed period from overtime codes. Database work goes
 * through the caller's SqlConnection; only SolteBex and RALVELINCustomization open it themselves
 * when it is closed.
 */
using System;
using System.IO;
using System.Text;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Its RegisterSupport always returns false, so this class claims no company through that
    /// check. Its hooks swap usage hours for check hours and rebuild capture rows.
    /// </summary>
    public class PeltatixCustomization : ICustomPTO
    {
        public override string Name
        {
            get { return "PeltatixCustomization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            return false;
        }

        /// <summary>
        /// Replaces the requested hours with UNTSTOPY from the UPR10203 row whose employee and pay
        /// code match by LIKE and whose begin date equals date. If several rows match,
        /// ExecuteScalar gives the first row's value. When no row matches, ExecuteScalar returns
        /// null and ToString throws, so the catch logs and the caller's hours come back unchanged.
        /// </summary>
        public override decimal AlterUsageHours(string empid, string paycode, DateTime date, decimal hours, SqlConnection scon)
        {
            try
            {
                decimal untsToPay = 0;

                SqlCommand cmd = new SqlCommand("select UNTSTOPY from UPR10203 where EMPLOYID LIKE @empid AND PAYRCORD like @paycode and TRXBEGDT = @date", scon);
                cmd.Parameters.AddWithValue("@empid", empid);
                cmd.Parameters.AddWithValue("@paycode", paycode);
                cmd.Parameters.AddWithValue("@date", date);

                Syvetix.GSUtils.MathUtils.TryDecimal(cmd.ExecuteScalar().ToString(), out untsToPay);

                return untsToPay;
            }
            catch(Exception err)
            {
                Logger.WriteToLog(err, "Error while altering usage hours for " + empid + "," + paycode);
            }
            return hours;
        }


        /// <summary>
        /// Prefers the latest seniority date among active TATM1030 rows, but only when that table
        /// exists and the value parses as a date. Otherwise, or after any error there, it falls
        /// back to the employee's STRTDATE in upr00100. The fallback query sits outside the try, so
        /// its failures reach the caller. A missing employee row, for example, makes the cast of
        /// null throw.
        /// </summary>
        private DateTime GetSeniorityOrHireDate(string empid, SqlConnection scon)
        {
            try
            {
                string seniorityDate = null;

                if (SqlUtils.TableExists("TATM1030", scon))
                {
                    SqlCommand comm = new SqlCommand("select max(SENIORITYDATE_I) from TATM1030 where INACTIVE = 0 and EMPID_I = @empid", scon);
                    comm.Parameters.AddWithValue("@empid", empid);
                    seniorityDate = comm.ExecuteScalar().ToString();
                }
                DateTime seniority = DateTime.MinValue;
                if(seniorityDate != null && Syvetix.GSUtils.MathUtils.TryDate(seniorityDate, out seniority))
                {
                    return seniority;
                }
            }
            catch (Exception err)
            {
                Syvetix.GSUtils.Logger.WriteToLog(err, "Error while getting seniority date for " + empid);
            }
            SqlCommand cmd = new SqlCommand("select STRTDATE from upr00100 where employid = @empid", scon);
            cmd.Parameters.AddWithValue("@empid", empid);
            return (DateTime)cmd.ExecuteScalar();
        }

        /// <summary>
        /// Decides whether an employee has been around long enough to have hours averaged: the
        /// seniority or hire date must fall strictly before 21 days prior to the check's
        /// transaction end date. A date 22 days earlier passes. A date exactly 21 days earlier
        /// equals the marker and fails; explanation then carries a tab-separated sentence for the
        /// details report, and otherwise it stays null.
        /// </summary>
        private bool ShouldEmployeeBeProRated(string empid, DateTime currentCheckRunTransEndDate, SqlConnection scon, out string explanation)
        {
            explanation = null;
            DateTime hireOrSeniorityDate = GetSeniorityOrHireDate(empid, scon);
            DateTime marker = currentCheckRunTransEndDate.AddDays(-21);
            bool shouldBeProRated = (hireOrSeniorityDate < marker);
            if(!shouldBeProRated)
                explanation = empid + "\t had a Seniority/Hire Date of " + hireOrSeniorityDate.ToShortDateString() + " which was less than three weeks before the current check's transaction end date of " + currentCheckRunTransEndDate.ToShortDateString() + ".  This employee will not be pro-rated.";

            return shouldBeProRated;
        }

        /// <summary>
        /// Runs in two passes over ptocapture. The first pass sums each active employee's eligible
        /// work-code hours from pay history in a window before the latest capture end date, adds
        /// the hours on the current check, and updates or inserts one capture row per employee and
        /// code. The second pass reads every capture row back, converts its hours into weeks worked
        /// capped at 1, and writes a line per employee to a report file. Errors are logged and
        /// rethrown.
        /// </summary>
        public override void InjectPTOCaptureEntries(SqlConnection scon)
        {
            try
            {
                // currPayrollTransEndDate drives the 21-day proration test, while
                // thisWeeksCaptureEndDate anchors the history window and the transaction dates of
                // inserted rows.
                DateTime currPayrollTransEndDate = (DateTime)SqlUtils.ExecuteScalar("select max(trxenddt) from upr10203", scon);
                DateTime thisWeeksCaptureEndDate = (DateTime)SqlUtils.ExecuteScalar("select max(transenddate) from ptocapture", scon);

                // With a capture end date E, history covers check dates from E-27 through E-6
                // inclusive, which is 22 days. The query's upper bound is the start of E-5,
                // exclusive. Together with the current check's hours, the second pass treats this
                // total as four weeks.
                DateTime startingfourWeekIncludedDate = thisWeeksCaptureEndDate.AddDays(-27);
                DateTime endingFourWeekIncludedDate = thisWeeksCaptureEndDate.AddDays(-6);

                // Groups pay history by employee and pay code, keeping only active employees and
                // codes listed in ptoeligibleworkcodes. The checks subquery is a left join, so
                // CheckHours is DBNull when the current check has no hours for that code.
                string query = "select hist.EMPLOYID, hist.PAYROLCD, sum(hist.UNTSTOPY) as HistHours, max(checks.UNTSTOPY) as CheckHours, max(emps.EMPLCLAS) as EmplClas, max(emps.STRTDATE) as StartDate, max(emps.BENADJDATE) as BENADJDATE ,(select top 1 hist2.TRXBEGDT from upr30300 hist2 where hist2.EMPLOYID = hist.EMPLOYID order by hist2.TRXENDDT) as FirstCheck from UPR30300  hist inner join UPR00100 emps on hist.EMPLOYID = emps.EMPLOYID left join (select EMPLOYID, PAYRCORD, sum(UNTSTOPY) as UNTSTOPY from upr10203 group by EMPLOYID, PAYRCORD) checks on checks.EMPLOYID = hist.EMPLOYID and checks.PAYRCORD = hist.PAYROLCD where hist.CHEKDATE >= @startdate and hist.CHEKDATE < @enddate and exists(select * from ptoeligibleworkcodes ele where hist.PAYROLCD = ele.workcode ) and emps.INACTIVE = 0 group by hist.EMPLOYID, hist.PAYROLCD order by hist.EMPLOYID";

                SqlCommand queryCmd = new SqlCommand(query, scon);
                queryCmd.Parameters.AddWithValue("@startdate", startingfourWeekIncludedDate.Date);
                // Adding a day and taking Date makes the exclusive bound include every time of day
                // on the window's last day.
                queryCmd.Parameters.AddWithValue("@enddate", endingFourWeekIncludedDate.AddDays(1).Date);
                System.Data.DataTable dt = new System.Data.DataTable();
                // The reader is loaded into a DataTable and closed before the loop. The loop
                // issues further commands on the same connection, which an open reader would block
                // unless MARS is enabled.
                using (SqlDataReader queryReader = queryCmd.ExecuteReader())
                {
                    dt.Load(queryReader);
                }
                foreach(System.Data.DataRow dr in dt.Rows)
                {
                    //its a four week period!

                    //we'll count up the check hours from the latest check along with the history to total
                    //the hours and put those in the employee pto capture lists for bulk processing

                    string empid = (string)dr[0];
                    string workcode = (string)dr[1];
                    decimal histhours = (decimal)dr[2];
                    object checkHours = dr[3];
                    string emplclas = dr[4].ToString();
                    string strtdate = dr[5].ToString();
                    string benadjdate = dr[6].ToString();

                    string prorationExplanation;
                    // Employees failing the 21-day test get no history-based update here. Any
                    // capture row they already have keeps its hours and is handled as a new
                    // employee in the second pass.
                    if (!ShouldEmployeeBeProRated(empid, currPayrollTransEndDate, scon, out prorationExplanation))
                    {
                        Syvetix.GSUtils.Logger.WriteToLog("An employee found in PTO capture was brand new; we won't be inflating his weeks.");
                        continue;
                    }

                    // Compares the trimmed code with trimmed eligible codes by LIKE, so codes
                    // differing only by padding still count; a zero count skips the row.
                    SqlCommand countCmd = new SqlCommand("select count(*) from ptoeligibleworkcodes where ltrim(rtrim(workcode)) like @workcode", scon);
                    countCmd.Parameters.AddWithValue("@workcode", workcode.Trim());
                    int count = (int)countCmd.ExecuteScalar();
                    if (count == 0)
                    {
                        continue;
                    }

                    decimal thisweekCheckHours = new decimal(0);
                    // DBNull from the left join fails the is-decimal test, leaving 0 so history
                    // alone is used.
                    if (checkHours is decimal)
                        thisweekCheckHours = (decimal)checkHours;

                    decimal totalHours = histhours + thisweekCheckHours;


                    // Whether a row already exists for this employee and code decides update
                    // versus insert, so a rerun refreshes hours instead of duplicating rows.
                    SqlCommand cmd = new SqlCommand("select count(*) from ptocapture where employeeid = @empid and workcode = @workcode", scon);
                    cmd.Parameters.AddWithValue("@empid", empid);
                    cmd.Parameters.AddWithValue("@workcode", workcode);
                    int count2 = (int)cmd.ExecuteScalar();

                    if (count2 > 0)
                    {
                        //update existing 
                        Logger.WriteToLog("Updating PTOCapture; updating " + histhours + " from history + " + thisweekCheckHours + " from check for employee #" + empid + " for " + workcode);

                        cmd = new SqlCommand("update ptocapture set hours = @totalhours where employeeid = @empid and workcode = @workcode", scon);
                        cmd.Parameters.AddWithValue("@totalhours", totalHours);
                        cmd.Parameters.AddWithValue("@empid", empid);
                        cmd.Parameters.AddWithValue("@workcode", workcode);
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        //insert new!
                            Logger.WriteToLog("Updating PTOCapture; inserting " + histhours + " from history + " + thisweekCheckHours + " from check for employee #" + empid + " for " + workcode);

                            // New rows get fixed values (emptypeid 1, 5 days, 1 week, updated 1)
                            // and a one-week transaction span ending at the capture end date.
                            // weeksworked is recomputed in the second pass. Start dates are passed
                            // as strings taken from the DataRow, leaving their conversion to SQL
                            // Server.
                            cmd = new SqlCommand("insert into ptocapture (employeeid, employeeclassid, emptypeid, workcode, startdate, adjustedstartdate, daysworked, weeksworked, hours, transstartdate, transenddate, updated) values (@empid,@empclass, 1,@workcode,@start,@adjstart, 5,1,@tothours,@transstart,@transend, 1)", scon);
                            cmd.Parameters.AddWithValue("@empid", empid);
                            cmd.Parameters.AddWithValue("@empclass", emplclas);
                            cmd.Parameters.AddWithValue("@workcode", workcode);
                            cmd.Parameters.AddWithValue("@start", strtdate);
                            cmd.Parameters.AddWithValue("@adjstart", benadjdate);
                            cmd.Parameters.AddWithValue("@tothours", totalHours);
                            cmd.Parameters.AddWithValue("@transstart", thisWeeksCaptureEndDate.AddDays(-6));
                            cmd.Parameters.AddWithValue("@transend", thisWeeksCaptureEndDate);
                            cmd.ExecuteNonQuery();
                    }
                }

                //update hours for something like new employees
                {
                    // The report file, named Details and placed beside the executable, is
                    // rewritten each run because append is false. Below, it is copied to a .txt
                    // name for viewing.
                    string path = System.Windows.Forms.Application.StartupPath + "\\Details";
                    StreamWriter writer = new StreamWriter(path, false);
                    // The finally disposes the writer, releasing the file before the copy, even if
                    // a row fails; the exception still reaches the outer catch.
                    try
                    {
                        writer.WriteLine("Employees will not have their time averaged out if their seniority date is less than 3 weeks before the current check's transaction end date.");
                        writer.WriteLine();
                        writer.WriteLine();

                        // Reads every capture row, not only those touched above, so rows added by
                        // other means are converted to weeks as well.
                        System.Data.DataTable dtCapture = SqlUtils.ExecuteReader("select pc.*, (select top 1 hist2.TRXBEGDT from upr30300 hist2 where hist2.EMPLOYID = pc.employeeid order by hist2.TRXENDDT) as FirstCheck from ptocapture pc", scon); 
                        foreach (System.Data.DataRow dr in dtCapture.Rows)
                        {
                            //pc.EmployeeId, pc.startdate, pc.hours
                            string empid = (string)dr["EmployeeId"];
                            DateTime startDate = (DateTime)dr["startdate"];
                            string ptocode = (string)dr["workcode"];
                            decimal hoursConsideredWorked = (decimal)dr["hours"];

                            decimal adjustedWeeksWorked = new decimal(1);

                            string prorationExplanation;
                            // The proration test is repeated per row, so an employee with several
                            // work codes is looked up once per code.
                            if (!ShouldEmployeeBeProRated(empid, currPayrollTransEndDate, scon, out prorationExplanation))
                            {
                                // A new employee's hours count against a single 36-hour week: 18
                                // hours gives 0.5 weeks, and 45 hours gives 1.25 before the cap.
                                adjustedWeeksWorked = hoursConsideredWorked / new decimal(36);
                                if(adjustedWeeksWorked > new decimal(0))
                                {
                                    writer.WriteLine(prorationExplanation + "  He/She worked " + hoursConsideredWorked.ToString("F2") + " hours which will count for " + adjustedWeeksWorked.ToString("F2") + " weeks worked.");
                                    Syvetix.GSUtils.Logger.WriteToLog("Employee " + empid + " was new and thus will be pro-rated off of this week only.");
                                }
                            }
                            else
                            {
                                // An established employee's total is first averaged over four
                                // weeks: 72 hours gives 18 per week and 0.5 weeks, and 144 hours
                                // gives 36 per week and exactly 1.
                                decimal avgHoursPerWeek = hoursConsideredWorked / new decimal(4);
                                adjustedWeeksWorked = avgHoursPerWeek / new decimal(36);
                                if (avgHoursPerWeek > new decimal(0))
                                {
                                    writer.WriteLine(empid + "\tworked " + avgHoursPerWeek.ToString("F2") + " over the past 4 weeks.  He/she will receive credit for working " + adjustedWeeksWorked.ToString("F2") + " week(s) with this payroll.");
                                }
                            }
                            // Caps credit at one week. Zero hours give 0 weeks and no report line,
                            // since both report branches write only for positive values.
                            adjustedWeeksWorked = Math.Min(adjustedWeeksWorked, new decimal(1));
                            Syvetix.GSUtils.Logger.WriteToLog("Updating PTO Capture weeks; employee " + empid + " for workcode " + ptocode + " had " + hoursConsideredWorked + " hours which means they only worked " + adjustedWeeksWorked + " weeks.");


                            // Updates every capture row for this employee and code, so duplicate
                            // rows all receive the same fraction.
                            SqlCommand cmd = new SqlCommand("update ptocapture set weeksworked = @fraction  where employeeid = @empid and workcode = @workcode", scon);
                            cmd.Parameters.AddWithValue("@fraction", adjustedWeeksWorked);
                            cmd.Parameters.AddWithValue("@empid", empid);
                            cmd.Parameters.AddWithValue("@workcode", ptocode);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    finally
                    {
                        writer.Dispose();
                    }
                    // Tries Details0.txt through Details9.txt, overwriting any existing copy, and
                    // keeps the first copy that succeeds, for example when an earlier copy is
                    // still open elsewhere. If all ten fail, path still points at the
                    // extensionless Details file.
                    for (int i = 0; i < 10; i++)
                    {
                        try
                        {
                            System.IO.File.Copy(path, path + i.ToString() + ".txt", true);
                            path += i.ToString() + ".txt";
                            break;
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        // Asks the shell to start excel with the report path as its argument. If
                        // that throws, Notepad opens the file instead, and a Notepad failure
                        // escapes to the outer catch.
                        System.Diagnostics.Process.Start("excel", path);
                    }
                    catch
                    {
                        System.Diagnostics.Process.Start("notepad.exe", path);
                    }
                }
            }
            catch(Exception err)
            {
                // Rethrowing lets the caller stop the run. Capture rows written before the error
                // stay written, since no transaction wraps these statements.
                Logger.WriteToLog(err, "Error in Peltatix Customization updating hours worked in the capture table.");
                throw;
            }
        }
    }

    /// <summary>
    /// Normalises capture rows to the most common pay period and can add default rows for employees
    /// missing from capture. RegisterSupport accepts only company id 14703.
    /// </summary>
    public class SolteBex : ICustomPTO
    {
        public override string Name
        {
            get { return "SolteBex"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 14703)
                return true;
            return false;
        }

        /// <summary>
        /// Reuses one command for every statement and disposes it in the finally. Errors are logged
        /// and swallowed, so a failure keeps whatever statements already ran.
        /// </summary>
        public override void InjectPTOCaptureEntries(SqlConnection scon)
        {
            try
            {
                if (scon.State != System.Data.ConnectionState.Open)
                    scon.Open();
                SqlCommand cmd = scon.CreateCommand();
                try
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // Counts capture rows per combination of start date, end date, days and weeks
                    // worked, and keeps the combination with the highest count. On a tie several
                    // rows come back and only the first one read is used. If 30 rows share one
                    // period and 2 share another, the 30-row period wins.
                    cmd.CommandText = "Select * from (select transstartdate,transenddate, daysworked, weeksworked, count(employeeid) as num from PTOCAPTuRE group by transstartdate, transenddate, daysworked, weeksworked) as tots1 Where num in (Select max(num) as maxnum from (select transstartdate,transenddate, daysworked, weeksworked, count(employeeid) as num from PTOCAPTuRE group by transstartdate, transenddate, daysworked, weeksworked) as tots2)";
                    DateTime transStartDate;
                    DateTime transEndDate;
                    decimal daysWorked;
                    decimal weeksWorked;
                    using (SqlDataReader r = cmd.ExecuteReader())
                    {
                        // An empty ptocapture yields no row, so the method logs and leaves the
                        // data alone. GetDecimal needs non-null decimal values in daysworked and
                        // weeksworked; otherwise the exception lands in the outer catch.
                        if (r.Read())
                        {
                            transStartDate = r.GetDateTime(0);
                            transEndDate = r.GetDateTime(1);
                            daysWorked = r.GetDecimal(2);
                            weeksWorked = r.GetDecimal(3);
                        }
                        else
                        {
                            Logger.WriteToLog("Unable to find a beginning and ending transaction dates... not gonna mess with their data..");
                            return;
                        }
                    }
                    // Blocks on a Windows Forms dialog, so this hook needs an interactive session.
                    System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Would you like to accrue time to everyone who has not yet accrued regardless of whether they are in this batch?", "Accrue All Employees", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                    if (dr == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Adds a REG row with 40 hours and the dominant period for each qualifying
                        // active employee. The employee must have no PTO transaction dated today
                        // and no capture row yet, and must appear in ptoempcodes or have a class
                        // in ptoempclasscodes. Day, month and year are compared separately so any
                        // time today matches.
                        cmd.CommandText = "INSERT INTO ptocapture(employeeid, employeeclassid, emptypeid, workcode, startdate, adjustedstartdate, daysworked, weeksworked, hours, transstartdate, transenddate, updated) SELECT EMPLOYID, EMPLCLAS, EMPLOYMENTTYPE, 'REG', STRTDATE, BENADJDATE, @daysworked, @weeksworked, 40, @begdate, @enddate, 1 FROM UPR00100 WHERE INACTIVE=0 and EMPLOYID NOT IN( (SELECT empid FROM ptotransactionhistory WHERE DAY(transdate)=DAY(GETDATE()) AND MONTH(transdate)=MONTH(GETDATE()) AND YEAR(transdate)=YEAR(GETDATE())) UNION (SELECT employeeid FROM ptocapture)) AND (EMPLOYID IN (SELECT empid FROM ptoempcodes) OR EMPLCLAS IN (SELECT empclassid FROM ptoempclasscodes))";
                        // Clearing is needed because the same command object is reused for each
                        // statement.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@daysworked", daysWorked);
                        cmd.Parameters.AddWithValue("@weeksworked", weeksWorked);
                        cmd.Parameters.AddWithValue("@begdate", transStartDate);
                        cmd.Parameters.AddWithValue("@enddate", transEndDate);
                        cmd.ExecuteNonQuery();
                    }
                    // Runs whether or not rows were inserted, moving every eligible-work-code row
                    // onto the dominant period and its days and weeks.
                    cmd.CommandText = "Update ptocapture Set transstartdate = @begdate, transenddate = @enddate, daysworked = @days, weeksworked = @weeks where workcode in (select workcode from ptoeligibleworkcodes)";
                    
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@begdate", transStartDate);
                    cmd.Parameters.AddWithValue("@enddate", transEndDate);
                    cmd.Parameters.AddWithValue("@days", daysWorked);
                    cmd.Parameters.AddWithValue("@weeks", weeksWorked);
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    cmd.Dispose();
                }
            }
            catch (Exception err)
            {
                Logger.WriteToLog("Error occured while re-inserting PTO capture data", err);
            }
        }
    }
    public class RALVELINCustomization : ICustomPTO
    {
        //Accruals are fixed at 10 days worked per two weeks.
        //When set up to multiply by the number of payrolls, the numbers are a bit deceiving if using a weird pay frequency or an off month
        public override string Name
        {
            get { return "RALVELIN Customization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 15245)
                return true;
            return false;            
        }

        /// <summary>
        /// The update has no WHERE clause, so every capture row is overwritten regardless of work
        /// code. There is no try/catch, so failures reach the caller.
        /// </summary>
        public override void InjectPTOCaptureEntries(SqlConnection scon)
        {
            if (scon.State != System.Data.ConnectionState.Open)
                scon.Open();

            string quer = "update ptocapture set daysworked = 10, weeksworked = 2";
            SqlCommand cmd = new SqlCommand(quer, scon);
            cmd.ExecuteNonQuery();
        }
    }
    public class CYRIRIOCustomization : ICustomPTO
    {
        public override string Name
        {
            get { return "Riverbend Medical Customization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 15871)
                return true;
            return false;
        }

        /// <summary>
        /// Uses the adjusted hire date as the experience start only when the start-date setting is
        /// Custom and an adjusted date later than SqlUtils.DateMinValue exists. Otherwise the
        /// incoming start date is returned unchanged.
        /// </summary>
        public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
            DateTime value = oldstartdate;
            if (startdate == PTODates.Custom && hi.adjHireDate > SqlUtils.DateMinValue)
            {
                value = hi.adjHireDate;
            }
            return value;
        }

    }


    public class TALLEVIOCustomization : ICustomPTO
    {
        public override string Name
        {
            get { return "Lakeside Staffing Customization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 7892)
                return true;
            return false;
        }

        /// <summary>
        /// Always true, so the partial carry-over prompt applies whenever the calculator consults
        /// this flag.
        /// </summary>
        public override bool PromptForPartialCarryOver
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// This customization is used with the kronos accrual system; it handles the timing for K-time.
    /// </summary>
    public class LorneLin : ICustomPTO
    {
        public override string Name
        {
            get { return "HarborviewCountyCustomization"; }
        }

        /// <summary>
        /// RegisterSupport accepts only company id 14954; the K-time hooks below apply only to the
        /// KTIME1 and KTIME4 codes.
        /// </summary>
        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 14954)
                return true;
            return false;
        }

        /// <summary>
        /// Reads the last confirmed period end for KTIME4 or KTIME1 from ptosettings. The code's
        /// period marker is preloaded, so a missing row or an unparseable value silently falls back
        /// to it. Any other code throws before the query runs.
        /// </summary>
        private DateTime GetLastConfirmedDate(string ptocode, SqlConnection conn)
        {
            DateTime lastConfirmedEnd = new DateTime();

            SqlCommand cmd = new SqlCommand("select val from ptosettings where name = @name", conn);

            switch (ptocode)
            {
                case "KTIME4":
                    cmd.Parameters.AddWithValue("@name", "ASPClast4wkEnd");
                    lastConfirmedEnd = periodMarker4wk;
                    break;
                case "KTIME1":
                    cmd.Parameters.AddWithValue("@name", "ASPClast1wkEnd");
                    lastConfirmedEnd = periodMarker1wk;
                    break;
                default:
                    throw new ArgumentException(ptocode + " is not a valid ptocode for use with the Harborview County Customization.");
            }
            try
            {
                string reader = SqlUtils.ExecuteScalarString(cmd);
                lastConfirmedEnd = DateTime.Parse(reader);
            }
            catch
            {
            }
            return lastConfirmedEnd;
        }

        /// <summary>
        /// Stores the new period end under Temp-prefixed setting names, which differ from the names
        /// GetLastConfirmedDate reads. The update only changes an existing row; if that name is
        /// absent, nothing is written.
        /// </summary>
        private void SetLastConfirmedDate(string ptocode, DateTime val, SqlConnection conn)
        {
            //this is the last used date... whatever that happens to be
            SqlCommand cmd = new SqlCommand("update ptosettings set val = @value where name = @name", conn);
            switch (ptocode)
            {
                case "KTIME4":
                    cmd.Parameters.AddWithValue("@name", "TempASPClast4wkEnd");
                    break;
                case "KTIME1":
                    cmd.Parameters.AddWithValue("@name", "TempASPClast1wkEnd");
                    break;
                default:
                    throw new ArgumentException(ptocode + " is not a valid ptocode for use with the Harborview County Customization.");
            }
            cmd.Parameters.AddWithValue("@value", val);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Fixed anchors for the 1-week and 4-week period grids. TimeToAccrue steps forward from
        /// them, and GetLastConfirmedDate returns them when no stored date is available.
        /// </summary>
        private DateTime periodMarker1wk = new DateTime(2008,3,15);
        private DateTime periodMarker4wk = new DateTime(2008,3,17);
        
        /// <summary>
        /// Finds the latest grid-aligned period end before the newest K-time capture date and
        /// reports whether it lies after the last confirmed end. Any error returns false, with both
        /// dates set to DateTime.MinValue.
        /// </summary>
        private bool TimeToAccrue(string ptocode, string empid, out DateTime LastEndDate, out DateTime currentEndDate, SqlConnection conn)
        {
            try
            {
                LastEndDate = GetLastConfirmedDate(ptocode, conn);
                currentEndDate = periodMarker4wk;

                DateTime perdate = DateTime.MinValue;
                // The one-year limit ignores end dates further out. If the read fails, perdate
                // stays at DateTime.MinValue.
                SqlCommand cmd = new SqlCommand("select max(TRANSENDDATE) from ptocapture where transenddate < @translimit and WORKCODE in (Select WORKCODE from ptoeligibleworkcodes where PTOCODEID in ('KTIME1','KTIME4'))", conn);
                cmd.Parameters.AddWithValue("@translimit", DateTime.Now.AddMonths(12));
                try
                {
                    perdate = SqlUtils.ExecuteScalarDateTime(cmd);
                }
                catch
                {
                }
                //we just force them into one of the period markers
                if (perdate.Day <= 15)
                    perdate = new DateTime(perdate.Year, perdate.Month, 16);
                else
                    perdate = new DateTime(perdate.Year, perdate.Month, 1);

                //how many days is our threshold?
                int daycount = 28;
                // By this point perdate has been snapped: a day up to 15 moves to the 16th of that
                // month, and a later day moves back to the 1st, so the 10th becomes the 16th and
                // the 20th becomes the 1st. KTIME1 uses the 1-week marker with 7-day steps; other
                // codes keep the 4-week marker and 28 days.
                if (ptocode == "KTIME1")
                {
                    currentEndDate = periodMarker1wk;
                    daycount = 7;
                }

                //this loop determines how many days past our max record (max record of KTIME1 and KTIME4) which is either in the future within a year
                //AND is less than our project last period check
                while(currentEndDate.AddDays(daycount) < perdate)
                {
                    // Steps while the next period end is still before perdate, leaving
                    // currentEndDate as the last grid point whose successor is not earlier. With
                    // 7-day steps and perdate 20 days past the marker, it stops at marker+14,
                    // because marker+21 is not earlier than perdate.
                    currentEndDate = currentEndDate.AddDays(daycount);
                }

                //otherwise, we should accrue!
                return currentEndDate > LastEndDate;
            }
            catch (Exception err)
            {
                Syvetix.GSUtils.Logger.WriteToLog(err, "There was an error figuring out if it was time to accrue K-Time for " + empid);
                LastEndDate = DateTime.MinValue;
                currentEndDate = DateTime.MinValue;
                return false;
            }
        }

        /// <summary>
        /// Returns the K-time balance change for one period. Hours for the four codes come from
        /// ptocapture and posted UPR30300 history in the window, with identical rows counted once,
        /// and are summed per code. OVTPAY and SCHHRS together are the contributing hours. Earned
        /// OVTKTE first fills any shortfall to otValue at 1:1, the rest earns at 1.5:1, and used
        /// OVTKTT is subtracted. Example with otValue 40: contributing 36, OVTKTE 10 and OVTKTT 2
        /// give a shortfall of 4 at 1:1, plus 6×1.5 = 9, total 13, minus 2 = 11.
        /// </summary>
        private decimal CalculateTimeAdjustment(string empid, decimal otValue, DateTime StartDate, DateTime EndDate, SqlConnection scon)
        {
            string reason = "Calculating K-time adjustment for " + empid + " from " + StartDate + " to " + EndDate + "...\r\n";
            string query2 = "Select workcode, sum(hours) as tothours from (Select distinct * from (select workcode, employeeid, transstartdate, transenddate, hours from ptocapture where workcode in ('OVTKTE','OVTKTT','OVTPAY','SCHHRS') and employeeid = @employeeid and transstartdate >= @sdate and transenddate <= @edate union select PAYROLCD, EMPLOYID, TRXBEGDT,\tTRXENDDT, UNTSTOPY from UPR30300 where PAYROLCD in ('OVTKTE','OVTKTT','OVTPAY','SCHHRS') and employid = @employeeid and TRXBEGDT >= @sdate and TRXENDDT <= @edate) temp1) temp2 group by workcode";

            SqlCommand cmd2 = new SqlCommand(query2, scon);
            cmd2.Parameters.AddWithValue("@employeeid", empid);
            cmd2.Parameters.AddWithValue("@sdate", StartDate);
            cmd2.Parameters.AddWithValue("@edate", EndDate);

            // Codes absent from the results keep 0, so an employee with no earned K-time gets 0,
            // or a negative value when only used time exists.
            using (Syvetix.GSSqlDataReader reader = (Syvetix.GSSqlDataReader)cmd2.ExecuteReader())
            {
                decimal ovtkte = new decimal(0);
                decimal ovtktt = new decimal(0);
                decimal ovt = new decimal(0);
                decimal scheduled = new decimal(0);

                while (reader.Read())
                {
                    string paycode = reader.GetString("workcode");
                    decimal hours = reader.GetDecimal("tothours");

                    switch (paycode)
                    {
                        case "OVTKTE":
                            ovtkte = hours;
                            break;
                        case "OVTKTT":
                            ovtktt = hours;
                            break;
                        case "OVTPAY":
                            ovt += hours;
                            break;
                        case "SCHHRS":
                            ovt += hours;
                            break;
                    }
                }
                // When contributing hours already reach otValue, scheduled stays 0 and every
                // earned K-time hour counts at 1.5:1.
                if (ovt < otValue)
                {
                    reason += "\tTotal contributing hours: " + ovt + " is less than the 1.5:1 threshold: " + otValue + ".\r\n";
                    // If the shortfall covers all earned K-time, for example a shortfall of 10
                    // with 6 earned, all 6 go in at 1:1 and nothing remains for 1.5:1.
                    if (otValue - ovt >= ovtkte)
                    {
                        reason += "\tThe earned K-Time (" + ovtkte + ") is insufficient to reach the threshold, all K-time will earn at 1:1.\r\n";
                        scheduled = ovtkte;
                    }
                    else
                    {
                        reason += "\tThe earned K-Time (" + ovtkte + ") exceeds the threshold. " + (otValue - ovt) + " will accrue at 1:1.\r\n";
                        scheduled = otValue - ovt;
                    }
                }
                else
                {
                    reason += "\tTotal contributing hours: " + ovt + " exceeds the 1.5:1 threshold: " + otValue + " all time will earn at 1.5:1.\r\n";
                }

                //remove the time that counted at 1 to 1... we cannot start earning 1.5:1 until the threshold is reached!
                ovtkte = ovtkte - scheduled;

                //calculate the 1.5:1 hours
                if (ovtkte > new decimal(0))
                {
                    reason += "\tRemaining K-time (" + ovtkte + ") will be earned at 1.5:1 for a total accrual of " + scheduled + ".\r\n";
                    scheduled = scheduled + ((ovtkte) * new decimal(1.5));
                }
                //reduce the overall balance by the OVTKTT (1:1)
                scheduled = scheduled - ovtktt;
                reason += "\tFinal adjustment for used K-time(" + ovtktt + "), final balance adjustment: " + scheduled + ".\r\n";

                Syvetix.GSUtils.Logger.WriteToLog(reason);

                return scheduled;
            }
        }

        /// <summary>
        /// Only KTIME1 and KTIME4 are altered; other codes return aboutToAccrue untouched. For
        /// K-time the incoming amount is discarded. When a new period has ended, the result is the
        /// sum of CalculateTimeAdjustment over each whole period since the last confirmed end;
        /// otherwise it is 0.
        /// </summary>
        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal yearlygoal, SqlConnection scon)
        {
            if (ptocode == "KTIME1" || ptocode == "KTIME4")
            {
                DateTime LastEndDate;
                DateTime currentEndDate;
                if (TimeToAccrue(ptocode, empid, out LastEndDate, out currentEndDate, scon))
                {
                    int daycount = 28;
                    // These are the thresholds passed as otValue: 171 hours per 28-day period for
                    // KTIME4 and 40 hours per 7-day period for KTIME1.
                    int workHours = 171;
                    if (ptocode == "KTIME1")
                    {
                        daycount = 7;
                        workHours = 40;
                    }

                    //normal ktime req.
                    TimeSpan bstran = currentEndDate.Subtract(LastEndDate);
                    int differ = bstran.Days;
                    // Integer division drops a partial period. For example, 60 days since the last
                    // end with 28-day periods gives 2 periods, summed over the windows last to
                    // last+28 and last+28 to last+56.
                    int numperiods = differ / daycount;

                    DateTime transStartDate = LastEndDate;
                    DateTime transEndDate = LastEndDate.AddDays(daycount);

                    decimal total = new decimal(0);

                    for (int i = 0; i < numperiods; i++)
                    {
                        total += CalculateTimeAdjustment(empid, workHours, transStartDate, transEndDate, scon);
                        transStartDate = transEndDate;
                        transEndDate = transStartDate.AddDays(daycount);
                    }
                    Syvetix.GSUtils.Logger.WriteToLog("Final Total for all K-time periods for " + empid + " is " + total + ".");
                    // Records currentEndDate after all periods are summed. It is written even when
                    // numperiods is 0 because the gap was shorter than one period.
                    SetLastConfirmedDate(ptocode, currentEndDate, scon);

                    return total;
                }
                else
                    return new decimal(0);
            }
            return aboutToAccrue;
        }
    }


}
