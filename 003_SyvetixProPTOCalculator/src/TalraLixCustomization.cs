/*
 * Handles bonus PTO codes for one company. Codes containing BONUS take their experience start date
 * from the HR column DATE1_I when it is present. Their accrual passes through unchanged for
 * employees under 16 years past collectionStart. Longer-serving employees need at least three
 * 40-hour blocks of qualifying pay since collectionStart, or they get 0. Qualifying pay codes are
 * the PAYTYPE 8 codes from UPR40600 plus the work codes linked to the PTO type in ptousagecodes,
 * and UPR30300 pay lines are counted against them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Syvetix.GSUtils;
using System.Data.SqlClient;

namespace Syvetix.ProPTO.Calculator
{
    public class TalraLixCustomization : ICustomPTO
    {
        public override string Name
        {
            get
            {
                return "TalraLix";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 493)
            {
                return true;
            }
            return false;
        }

        public override DateTime ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
        {
            // The BONUS match is case-insensitive and may sit anywhere in the code id.
            if(codeid != null && codeid.ToUpper().IndexOf("BONUS") != -1 && hi.HRColumnsToDates.Contains("DATE1_I"))
            {
               return (DateTime)hi.HRColumnsToDates["DATE1_I"];
            }
            else
            return oldstartdate;
        }


        public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal yearlygoal, SqlConnection scon)
        {
            string description = null;
            string ptotype = null;

            // LIKE lets wildcards in the code id match, and only the first row read is used. An
            // unknown code passes the accrual through untouched.
            SqlCommand codesCommand = new SqlCommand("select * from ptocodes where codeid like @ptocode", scon);
            codesCommand.Parameters.AddWithValue("@ptocode", (object)ptocode ?? "");
            using (GSSqlDataReader codesReader = (GSSqlDataReader)codesCommand.ExecuteReader())
            {
                if (codesReader.Read())
                {
                    description = codesReader.GetString("description");
                    ptotype = codesReader.GetString("typeid");
                }
                else
                    return aboutToAccrue;
            }
            
            if(description.ToUpper().IndexOf("BONUS") == -1)
            {
                // Not the time we deal with in this one.
                return aboutToAccrue;
            }

            // Service runs to the current clock, not checkEndDate, in 365-day years. For example,
            // 5,844 days is about 16.01 years, so the block check applies. Below 16, the full
            // amount accrues.
            TimeSpan employedSpan = DateTime.Now - collectionStart;
            double employedYears = employedSpan.TotalDays / 365;
            if(employedYears < 16)
            {
                return aboutToAccrue;
            }

            string paylist = "";
            List<string> paycodes = new List<string>();
            
            // Build Paylist
            using (GSSqlDataReader paysReader = SqlUtils.GetReader("select PAYRCORD from UPR40600 where PAYTYPE = 8", scon))
            {
                while (paysReader.Read())
                {
                    paycodes.Add(paysReader.GetString(0));
                }
            }
            SqlCommand workCommand = new SqlCommand("select workcode from ptousagecodes where ptotypeid = @ptotype", scon);
            workCommand.Parameters.AddWithValue("@ptotype", (object)ptotype ?? "");
            using (GSSqlDataReader workReader = (GSSqlDataReader)workCommand.ExecuteReader())
            {
                while (workReader.Read())
                {
                    paycodes.Add(workReader.GetString(0));
                }
            }

            // One placeholder per code, so three codes give (@paycode0, @paycode1, @paycode2). The
            // values are bound below in the same order.
            for (int idx = 0; idx < paycodes.Count; idx++)
            {
                paylist += "@paycode" + idx + ", ";
            }

            paylist = "(" + paylist.Substring(0, paylist.Length - 2) + ")";

            int numOfTimesTaken = 0;
            // Only pay lines of at least 40 units that end after collectionStart are counted.
            SqlCommand checkTaken = new SqlCommand("select UNTSTOPY from UPR30300 where TRXENDDT > @colStrtDate and EMPLOYID = @empid AND UNTSTOPY >= 40 and PAYROLCD in " + paylist, scon);
            checkTaken.Parameters.AddWithValue("@colStrtDate", collectionStart);
            checkTaken.Parameters.AddWithValue("@empid", empid);
            for (int idx = 0; idx < paycodes.Count; idx++)
            {
                checkTaken.Parameters.AddWithValue("@paycode" + idx, paycodes[idx]);
            }
            using (GSSqlDataReader checkReader = (GSSqlDataReader)checkTaken.ExecuteReader())
            {
                while (checkReader.Read())
                {
                    // each 40 hours taken counts as a "Time Taken"
                    numOfTimesTaken += (int)(checkReader.GetDecimal(0) / 40);
                }
            }
            
            // Three blocks across all lines is the threshold. Below it the accrual for this code
            // is dropped to 0; at or above it passes unchanged.
            if (numOfTimesTaken < 3)
            {
                
                Logger.WriteToLog("Employee #" + empid + " will not accrue " + aboutToAccrue +
                    " from " + ptocode + " because they have taken off " + numOfTimesTaken + 
                    " 40-hour blocks in the past year.");
                return 0;

            }
            else
            {
                Logger.WriteToLog("Employee #" + empid + " will be allowed to accrue " + aboutToAccrue +
                    " from " + ptocode + " because they have taken off " + numOfTimesTaken +
                    " 40-hour blocks in the past year.");
                return aboutToAccrue;
            }
        }
    }
}
