using System;
using System.Data.SqlClient;
using System.Collections.Generic;

using Syvetix.GSUtils;
using Syvetix.GSUtils.GSBridge;
using Syvetix.ProPTO.APIs;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Customization for company #3483
    /// </summary>
    public class RalvofenCustomization : ICustomPTO
    {
        /// <summary>
        /// Keyed by trimmed employee id; both maps stay null until InitCheckDates runs, and the
        /// lookups below then fall back to the defaults.
        /// </summary>
        Dictionary<string, DateTime> CheckDateIndividual;
        Dictionary<string, DateTime> TransStartDateIndividual;

        /// <summary>
        /// Gets the name of the customization.  For reporting purposes.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Ralvofen";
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
            if (companyid == 3483)
                return true;

            return false;
        }

        /// <summary>
        /// Gets the individual check date.
        /// </summary>
        /// <param name="empid">The empid.</param>
        public override DateTime GetIndividualCheckDate(string empid)
        {
            try
            {
                if (CheckDateIndividual != null && empid != null && CheckDateIndividual.ContainsKey(empid.Trim()))
                {
                    DateTime checkDate = CheckDateIndividual[empid.Trim()];
                    // A stored minimum date means no real value for this employee, so the run-wide
                    // check date is used.
                    if (checkDate > SqlUtils.DateMinValue)
                        return checkDate;
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, "Error while getting check date for " + empid);
            }
            
            return ProPTOCalculator.CheckDate;
        }

        /// <summary>
        /// Inits the check dates when they are in mixed phase.
        /// </summary>
        /// <param name="scon">The scon.</param>
        public override void InitCheckDates(SqlConnection scon)
        {
            // New maps are created before the query, so a failed read leaves them empty and every
            // employee falls back to the defaults.
            CheckDateIndividual = new Dictionary<string, DateTime>();
            TransStartDateIndividual = new Dictionary<string, DateTime>();
            
            try
            {
                // Per employee, column 1 is the latest transaction end and column 2 the earliest
                // transaction begin in the current capture.
                using (GSSqlDataReader dr = SqlUtils.GetReader("select employeeid, max(transenddate), min(transstartdate) from ptocapture group by employeeid", scon))
                {
                    while (dr.Read())
                    {
                        // A later row for the same trimmed id overwrites the earlier one instead
                        // of throwing.
                        CheckDateIndividual[dr.GetString(0).Trim()] = dr.GetDate(1);
                        TransStartDateIndividual[dr.GetString(0).Trim()] = dr.GetDate(2);
                    }
                }
            }
            catch (Exception se)
            {
                Logger.WriteToLog(se, "Error while getting individual check dates (max trans) from this payrun");
            }
        }

        /// <summary>
        /// Gets the individual last carry date.
        /// </summary>
        /// <param name="empid">The empid.</param>
        /// <param name="lastcarried">The lastcarried.</param>
        public override string GetIndividualLastCarryDate(string empid, string lastcarried)
        {
            try
            {
                if (TransStartDateIndividual != null && empid != null && TransStartDateIndividual.ContainsKey(empid.Trim()))
                {
                    DateTime transstart = TransStartDateIndividual[empid.Trim()];
                    // The last carry date is the day before the employee's first transaction, e.g.
                    // a first transaction on 3/15 gives "3/14" in the current culture's short date
                    // format.
                    if (transstart > SqlUtils.DateMinValue)
                        return transstart.AddDays(-1).ToShortDateString();
                }
            }
            catch (Exception e)
            {
                Logger.WriteToLog(e, "Error while getting check date for " + empid);
            }

            return lastcarried;
        }

        public override bool DoPartialCarryOver
        {
            get
            {
                return true;
            }
        }


        #endregion
    }
}
