/*
 * Gives customizations per-employee carryover dates in place of one global check date.
 * InitCheckDates must run first. It loads each employee's latest capture end date and earliest
 * capture start date into two dictionaries keyed on the trimmed id. The check-date and last-carry
 * lookups read those dictionaries and fall back to ProPTOCalculator.CheckDate or the caller's
 * lastcarried value when no date is found. Partial carryover is turned on, with no prompt.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Syvetix.GSUtils;
using System.Data;

namespace Syvetix.ProPTO.Calculator
{
    public abstract class IndividualCarryover : ICustomPTO
    {
        /// <summary>
        /// Keyed by trimmed employee id. Both dictionaries stay null until InitCheckDates runs.
        /// </summary>
        Dictionary<string, DateTime> TransEndDateIndividual;
        Dictionary<string, DateTime> TransStartDateIndividual;
        
        public override void InitCheckDates(SqlConnection scon)
        {
            // Fresh dictionaries are built on each call, so dates from an earlier run are dropped.
            // If the query fails, both stay empty and every lookup falls back.
            TransEndDateIndividual = new Dictionary<string, DateTime>();
            TransStartDateIndividual = new Dictionary<string, DateTime>();

            try
            {
            using (GSSqlDataReader reader = SqlUtils.GetReader("select employeeid, max(transenddate), min(transstartdate) from ptocapture group by employeeid", scon))
            {
                while (reader.Read())
                {
                    // Assigning through the indexer means ids that become equal after trimming
                    // overwrite each other instead of throwing; the last row read wins.
                    TransEndDateIndividual[reader.GetString(0).Trim()] = reader.GetDate(1);
                    TransStartDateIndividual[reader.GetString(0).Trim()] = reader.GetDate(2);

                }
            }

            }
            catch(Exception ex)
            {
                GSUtils.Logger.WriteToLog(ex, "Error while getting individual check dates (max trans) from this payrun");
            }
        }

        public override DateTime GetIndividualCheckDate(string empid)
        {
            try
            {
            if (TransEndDateIndividual != null && empid != null && TransEndDateIndividual.ContainsKey(empid.Trim()))
            {
                DateTime tmpCheckDate = TransEndDateIndividual[empid.Trim()];
                // A date at or below SqlUtils.DateMinValue counts as missing and falls through to
                // the global CheckDate.
                if (tmpCheckDate > SqlUtils.DateMinValue)
                    return tmpCheckDate;
            }
            }
            catch (Exception e)
            {
                GSUtils.Logger.WriteToLog(e, "Error while getting check end date for " + empid + ", using Global CheckDate.");
            }
            return ProPTOCalculator.CheckDate;
        }

        public override string GetIndividualLastCarryDate(string empid, string lastcarried)
        {
            try
            {
                if (TransStartDateIndividual != null && empid != null && TransStartDateIndividual.ContainsKey(empid.Trim()))
                {
                    DateTime tmpCheckDate = TransStartDateIndividual[empid.Trim()];
                    if (tmpCheckDate > SqlUtils.DateMinValue)
                    {
                        // Returns the day before the earliest capture start, as a short date
                        // string in the current culture. A start of March 1 gives the last day of
                        // February.
                        return tmpCheckDate.AddDays(-1).ToShortDateString();
                    }
                }
            }
            catch (Exception e)
            {
                GSUtils.Logger.WriteToLog(e, "Error while getting check start date for " + empid + ", using existing lastcarried date.");
            }
            // The fallback keeps the existing lastcarried date.
            return lastcarried;
        }

        public override bool DoPartialCarryOver
        {
            get
            {
                return true;
            }
        }

        public override bool PromptForPartialCarryOver
        {
            get
            {
                return false;
            }
        }
    }
}
