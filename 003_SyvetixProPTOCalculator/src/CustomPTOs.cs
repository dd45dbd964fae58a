using System;
using System.Data.SqlClient;
using System.Reflection;

using Syvetix.GSUtils;
using Syvetix.ProPTO.APIs;
using Syvetix.ProPTO.Calculator;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Tracks all of the customization and can link it up
    /// </summary>
    public class CustomPTOs
    {
        /// <summary>
        /// Gets the customization for this database.
        /// </summary>
        /// <param name="dbname">Name of the database.</param>
        /// <param name="scompanyid">The companyid from gsconfig.ini.</param>
        /// <returns>null if no customization exists for this</returns>
        public static ICustomPTO GetCustomization(string dbname, string scompanyid)
        {
            // A company id that fails to parse leaves companyid at 0, so only a customization that
            // registers for 0 would match.
            int companyid = 0;
            MathUtils.TryInt(scompanyid, out companyid);

            //this gets us all of the types in this assembly
            Type[] types = Assembly.GetExecutingAssembly().GetTypes();

            //See which customizations register that they should apply
            foreach (Type t in types)
            {
                // Abstract types are skipped because Activator cannot construct them; every
                // concrete subclass needs a public parameterless constructor or CreateInstance
                // throws here.
                if (typeof(ICustomPTO).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    // Each candidate is built before it is asked, so RegisterSupport runs on a new
                    // instance and constructors should do no work that depends on the company.
                    ICustomPTO ptoCust = (ICustomPTO)Activator.CreateInstance(t);

                    // The first match in reflection order wins, and that order is not defined, so
                    // two customizations claiming the same company id would give an unpredictable
                    // result.
                    if (ptoCust.RegisterSupport(dbname, companyid))
                    {
                        Logger.WriteToLog("Found customization: " + ptoCust.Name);
                        return ptoCust;
                    }
                }
            }

            //return null if none match
            return null;
        }
    }

    /// <summary>
    /// Interface for customizing the behavior of the ProPTO calculator
    /// Built to modularly fit into the PTO calculator to do customizations
    /// generally as the gsconfig.ini sets them up.
    /// </summary>
    public abstract class ICustomPTO : IComparable
    {
        /// <summary>
        /// Enumerations of levels of inclusion possible
        /// </summary>
        public enum InclusionLevel
        {
            /// <summary>
            /// The order of these members fixes their underlying values (None is 0), so reordering
            /// changes any stored or compared numeric value.
            /// </summary>
            None,
            Partial,
            All,
            AllPositiveSmallNegative
        }

        /// <summary>
        /// Gets the name of the customization.  For reporting purposes.
        /// </summary>
        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// Registers the support.
        /// </summary>
        /// <param name="dbname">Name of the database.</param>
        /// <param name="companyid">The companyid from gsconfig.ini.</param>
        /// <returns>true if the customization supports this database</returns>
        public abstract bool RegisterSupport(string dbname, int companyid);

        /// <summary>
        /// Do any custom alterations to the CheckEligibility rules
        /// </summary>
        /// <param name="ce">The ce.</param>
        public virtual void AlterCheckEligibility(CheckEligibility ce)
        {
        }

        /// <summary>
        /// Do code that needs to happen after the capture data has normally been inserted. 
        /// </summary>
        /// <param name="scon">The scon.</param>
        public virtual void InjectPTOCaptureEntries(SqlConnection scon)
        {
        }

        /// <summary>
        /// Changes the start date for experience.  Allows customization to run on a per employee basis.
        /// </summary>
        /// <param name="empid">The employee id to do the logic on.</param>
        /// <param name="oldstartdate">The previously calculated start date.</param>
        /// <param name="hi">The HireInfo object holding some info on this employee.</param>
        /// <param name="codeid">The ptocode id.</param>
        /// <param name="startdate">The start date.</param>
        /// <param name="scon">The SQL connection.</param>
        public virtual DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
            // Each default implementation hands back its input unchanged, so a subclass overrides
            // only the hooks it needs and the calculator behaves normally for the rest.
            return oldstartdate;
        }

        /// <summary>
        /// Alters the actual hours issued.
        /// </summary>
        /// <param name="aboutToAccrue">The hours that the calculator is about to accrue.</param>
        /// <param name="ptocode">The ptocode.</param>
        /// <param name="empid">The empID for who we are accruing.</param>
        /// <param name="collectionStart">The collection start date.</param>
        /// <param name="checkEndDate">The check end date.</param>
        /// <param name="earnAmount1">The earn amount1.</param>
        /// <param name="scon">The SQL connection.</param>
        public virtual decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
        {
            return aboutToAccrue;
        }

        /// <summary>
        /// Applies the ProRate from the given date for the PTO type.
        /// </summary>
        /// <param name="amountToProRate">The amount to pro rate.</param>
        /// <param name="issueDate">The issue date.</param>
        /// <param name="empid">The employee id.</param>
        /// <param name="scon">The SQL connection.</param>
        public virtual decimal ApplyProRate(decimal amountToProRate, DateTime issueDate, string empid, SqlConnection scon)
        {
            return amountToProRate;
        }

        /// <summary>
        /// Alter the usage hours based on given data to count
        /// </summary>
        /// <param name="empid">The employee id.</param>
        /// <param name="paycode">The paycode.</param>
        /// <param name="date">The date.</param>
        /// <param name="hours">The hours.</param>
        /// <param name="scon">The SQL connection.</param>
        public virtual decimal AlterUsageHours(string empid, string paycode, DateTime date, decimal hours, SqlConnection scon)
        {
            return hours;
        }

        /// <summary>
        /// Alters the max rule bubbled up
        /// </summary>
        /// <param name="ti">The ti.</param>
        /// <param name="empid">The empid.</param>
        /// <param name="empClass">The emp class.</param>
        /// <param name="hi">The hi.</param>
        /// <param name="mr">The mr.</param>
        /// <param name="scon">The scon.</param>
        public virtual void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, HireInfo hi, MaxRule mr, SqlConnection scon)
        {
        }

        /// <summary>
        /// Calculates the custom average hours per week. scon1 is not guaranteed to be opened.
        /// </summary>
        /// <param name="empid">The empid.</param>
        /// <param name="codeid">The codeid.</param>
        /// <param name="collectionStartDate">The collection start date.</param>
        /// <param name="checkDate">The check date.</param>
        /// <param name="scon1">The scon1.</param>
        /// <returns>-1 if not handled by this to allow the calculator to do its normal behavior.</returns>
        public virtual decimal CalculateCustomAverageHoursPerWeek(string empid, string codeid, DateTime collectionStartDate, DateTime checkDate, SqlConnection scon1)
        {
            // -1 is the sentinel meaning "not handled"; an override must return -1, not 0, to fall
            // back, because 0 is a real average.
            return -1;
        }

        /// <summary>
        /// Gets a value indicating whether PTO calculator should prompt the user during partial checkdate runs
        /// for "Do you want to run this as a partial checkdate pay run?"
        /// </summary>
        /// <value>
        ///   <c>true</c> if [prompt for partial carry over]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool PromptForPartialCarryOver
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Whether to clear inactive employees unused time on each employee's last checkdate
        /// </summary>
        public virtual bool ClearInactiveEmployeeUnusedTime
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Inits the check dates when they are in mixed phase.
        /// </summary>
        /// <param name="scon">The scon.</param>
        public virtual void InitCheckDates(SqlConnection scon)
        {
        }

        /// <summary>
        /// Gets the individual check date.
        /// </summary>
        /// <param name="empid">The empid.</param>
        public virtual DateTime GetIndividualCheckDate(string empid)
        {
            // By default every employee shares the run-wide check date; only overrides give
            // per-employee dates.
            return ProPTOCalculator.CheckDate;
        }

        /// <summary>
        /// Gets the individual last carry date.
        /// </summary>
        /// <param name="empid">The empid.</param>
        /// <param name="lastcarried">The lastcarried.</param>
        public virtual string GetIndividualLastCarryDate(string empid, string lastcarried)
        {
            return lastcarried;
        }

        /// <summary>
        /// Gets a value indicating whether do the program should do partial carry over (only carry from first transaction date to last)
        /// </summary>
        public virtual bool DoPartialCarryOver
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Customizes the trans hist dates.
        /// </summary>
        /// <param name="empid">The empid.</param>
        /// <param name="curTransDate">The cur trans date.</param>
        /// <param name="transtype">The transtype.</param>
        /// <param name="type">The type.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="conn">The conn.</param>
        public virtual DateTime CustomizeTransactionHistDates(string empid, DateTime curTransDate, string transtype, PTOTypes type, decimal amount, SqlConnection conn)
        {
            return curTransDate;
        }

        /// <summary>
        /// Determines if it's necessary to edit the initial accrual wait data.
        /// </summary>
        /// <param name="ptocode">The PTO code being acted upon.</param>
        /// <param name="empid">The EmployeeID being accrued for.</param>
        /// <param name="hi">The HireInfo being used</param>
        /// <param name="iai">The initial accrual unit/span/hours data.</param>
        /// <param name="unit">The unit of the initial accrual warmup</param>
        /// <param name="span">The time span of the initial accrual warmup</param>
        /// <param name="hours">The hours the employee has to work before accruing</param>
        /// <param name="scon">The researching sql connection.</param>
        virtual public void CustomizeInitialAccrualWait(PTOCode ptocode, string empid, HireInfo hi, InitAccrualInfo iai, out decimal unit, out string span, out decimal hours, SqlConnection scon)
        {
            //don't make any changes unless there's a need for a customization.
            unit = iai.unit;
            // Out parameters must all be assigned before return, so overrides that change only one
            // value must still copy the other two.
            span = iai.span;
            hours = iai.hours;
        }

        public virtual DateTime CustomizeBirthDateStartYear(DateTime defaultVal, HireInfo hi, string codeid, SqlConnection scon)
        {
            return defaultVal;
        }

        /// <summary>
        /// Gets a value indicating whether a customized employee class is used.
        /// </summary>
        /// <returns>whether or not the code has been verified as customized.  If true, GetCustomizedEmployeeClass will be invoked</returns>
        public virtual bool UsesCustomizedEmployeeClass
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the customized employee class.
        /// </summary>
        /// <param name="empid">The empid.</param>
        /// <param name="oldEmpClass">The empid's current payclass.</param>
        /// <param name="scon">The scon.</param>
        /// <returns>the employee's new employee class. The payclass to be used for the PTO cacluations.</returns>
        public virtual string GetCustomizedEmployeeClass(string empid, string oldEmpClass, SqlConnection scon)
        {
            return oldEmpClass;
        }

        /// <summary>
        /// Makes an alert.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="body">The body.</param>
        /// <param name="importance">The importance.</param>
        /// <param name="se">The exception, if any.</param>
        /// <param name="alertConnection">The alert connection.</param>
        public virtual void MakeAlert(string title, string body, string importance, Exception se, SqlConnection alertConnection)
        {
            try
            {
                // The caller may pass a closed connection, so it is opened here; it is left open
                // afterward.
                if (alertConnection.State != System.Data.ConnectionState.Open)
                {
                    alertConnection.Open();
                }

                // exceptiontext is always sent as a string, never DBNull, so a missing exception
                // is stored as an empty string.
                string exceptionStr = "";
                if (se != null)
                {
                    exceptionStr = se.ToString();
                }

                System.Data.SqlClient.SqlCommand alertCmd = new System.Data.SqlClient.SqlCommand(
                    "insert into ptotempalerts (title, body, alertdate, importance, exceptiontext) VALUES (@title, @body, @alertdate, @importance, @exceptiontext)", alertConnection);
                alertCmd.Parameters.AddWithValue("@title", (object)title ?? DBNull.Value);
                alertCmd.Parameters.AddWithValue("@body", (object)body ?? DBNull.Value);
                // The date is sent as text formatted by the current culture, so the stored value
                // depends on the machine's regional settings.
                alertCmd.Parameters.AddWithValue("@alertdate", System.DateTime.Now.ToString());
                alertCmd.Parameters.AddWithValue("@importance", (object)importance ?? DBNull.Value);
                alertCmd.Parameters.AddWithValue("@exceptiontext", exceptionStr);

                alertCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Alert failures are only logged, so a failed alert never interrupts the PTO
                // calculation that raised it.
                Logger.WriteToLog(e, "Error while making alert.");
            }
        }

        /// <summary>
        /// Gets a value indicating whether to apply partial maximums.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [apply partial maximums]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool ApplyPartialMaximums
        {
            get
            {
                return false;
            }
        }

        #region IComparable Members

        /// <summary>
        /// Ordering is by Name, and a plain string may be compared against it as well; anything
        /// else throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            ICustomPTO PTOCust = obj as ICustomPTO;
            if (PTOCust != null)
            {
                return Name.CompareTo(PTOCust.Name);
            }
            else
            {
                string strObj = obj as string;
                if (strObj != null)
                {
                    return Name.CompareTo(strObj);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("obj", obj, "Argument is not of a comparable type for ICustomPTO");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A class to hold on to unit, span, and hours when talking about initial accrual warmup times.
    /// </summary>
    public class InitAccrualInfo
    {
        public decimal unit;
        public string span;
        public decimal hours;

        /// <summary>
        /// Initializes a new instance of the <see cref="InitAccrualInfo"/> class.
        /// </summary>
        /// <param name="Unit">The unit.</param>
        /// <param name="Span">The span.</param>
        /// <param name="Hours">The hours.</param>
        public InitAccrualInfo(decimal Unit, string Span, decimal Hours)
        {
            unit = Unit;
            span = Span;
            hours = Hours;
        }
    }
}
