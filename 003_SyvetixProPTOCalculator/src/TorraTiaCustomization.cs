using System;
using Syvetix.GSUtils;
using System.Data.SqlClient;

namespace Syvetix.ProPTO.Calculator
{
    /// <summary>
    /// Rules for company 14854 that replace the *ALL* capture rows with one row per active
    /// employee.
    /// </summary>
    public class TorraTiaCustomization : ICustomPTO
    {
        public override string Name
        {
            get
            {
                return "TorratiaCustomization";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 14854)
            {
                return true;
            }
            return false;
        }

        public override void InjectPTOCaptureEntries(SqlConnection scon)
        {
            try
            {
            string capcmd = null;
            // One batch reads and deletes the *ALL* rows; the dates come from the first row only.
            capcmd = "select * from ptocapture where workcode like '*ALL*'; delete from ptocapture where workcode like '*ALL*'";
            DateTime startDate, endDate;
            using (GSSqlDataReader sReader = (GSSqlDataReader)SqlUtils.GetReader(capcmd, scon))
            {
                if (sReader.Read())
                {
                    startDate = sReader.GetDate("transstartdate");
                    endDate = sReader.GetDate("transenddate");
                }
                else
                {
                    Logger.WriteToLog("I'm in TorraTia's customization, but i can't find any 'all' entries to dummy up capture data from.");
                    // With no *ALL* row the delete has still run, and nothing is inserted.
                    return;
                }
            }
            // we're going to use the employee's start date and their adjusted benefit start date
            // since bonus relies on both functions.
            capcmd = "INSERT INTO ptocapture " +
                " SELECT em.[EMPLOYID] as employeeid, " +
                "em.[EMPLCLAS] as employeeclassid, " +
                "em.[EMPLOYMENTTYPE] as emptypeid, " +
                "'*ALL*' as workcode, " +
                " em.[STRTDATE] as startdate, " +
                " em.[BENADJDATE] as adjustedstartdate, " +
                " 1 as daysworked, " +
                " 1 as weeksworked, " +
                " 1 as hours, " +
                " @startdate, " +
                " @enddate, " +
                " 1 " +
                "from UPR00100 em where em.INACTIVE = 0";
            // The insert uses the column order of ptocapture, with units of 1 per employee.
            SqlCommand insertCommand = new SqlCommand(capcmd, scon);
            insertCommand.Parameters.AddWithValue("@startdate", startDate.Date);
            insertCommand.Parameters.AddWithValue("@enddate", endDate.Date);
            // Failures are only logged, so a failed insert after the delete leaves no *ALL* rows
            // at all.
            insertCommand.ExecuteNonQuery();
            Logger.WriteToLog("TorraTia customization injected all active employees into ptocapture from " + startDate.ToShortDateString() + " to " + endDate.ToShortDateString() + ".");

            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Error in TorraTia customization injecting employees into PTOCapture"); 
            }
        }
    }
}
