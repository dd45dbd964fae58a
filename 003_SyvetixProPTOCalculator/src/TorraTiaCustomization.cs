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
            // The *ALL* rows are read here; the dates of the first row are used for the log only.
            capcmd = "select * from ptocapture where workcode like '*ALL*'";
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
                    // With no *ALL* row nothing is deleted or inserted.
                    return;
                }
            }
            // we're going to use the employee's start date and their adjusted benefit start date
            // since bonus relies on both functions.
            capcmd = "DECLARE @ranges TABLE (rstart datetime, rend datetime); " +
                "INSERT INTO @ranges SELECT DISTINCT DATEADD(day, DATEDIFF(day, 0, transstartdate), 0), DATEADD(day, DATEDIFF(day, 0, transenddate), 0) FROM ptocapture WHERE workcode like '*ALL*'; " +
                "DELETE FROM ptocapture WHERE workcode like '*ALL*'; " +
                "INSERT INTO ptocapture " +
                " SELECT em.[EMPLOYID] as employeeid, " +
                "em.[EMPLCLAS] as employeeclassid, " +
                "em.[EMPLOYMENTTYPE] as emptypeid, " +
                "'*ALL*' as workcode, " +
                " em.[STRTDATE] as startdate, " +
                " em.[BENADJDATE] as adjustedstartdate, " +
                " 1 as daysworked, " +
                " 1 as weeksworked, " +
                " 1 as hours, " +
                " r.rstart, " +
                " r.rend, " +
                " 1 " +
                "from UPR00100 em cross join @ranges r where em.INACTIVE = 0";
            // The insert uses the column order of ptocapture, with units of 1 per employee.
            using (SqlTransaction tran = scon.BeginTransaction())
            {
            SqlCommand insertCommand = new SqlCommand(capcmd, scon, tran);
            // Failures are only logged; a failed insert rolls the delete back, keeping the *ALL* rows.
            insertCommand.ExecuteNonQuery();
            tran.Commit();
            }
            Logger.WriteToLog("TorraTia customization injected all active employees into ptocapture from " + startDate.ToShortDateString() + " to " + endDate.ToShortDateString() + ".");

            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Error in TorraTia customization injecting employees into PTOCapture"); 
            }
        }
    }
}
