/*
 * Gives company 1549 an average weekly hours figure derived from a year of paid hours before the
 * collection period.
 */
using System;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
	/// <summary>
	/// RenbeRel Customization
	/// </summary>
	public class RenbeRelCust :	ICustomPTO
	{
		#region ICustomPTO Overrides

		public override string Name
		{			
			get {return "RenbeRelCustomization";}
		}

		public override bool RegisterSupport(string dbname, int companyid)
		{
			return companyid==1549;
		}


		public override decimal CalculateCustomAverageHoursPerWeek(string empid, string codeid, DateTime collectionStartDate, DateTime checkDate, SqlConnection scon1)
		{
			// The window is the year ending 14 days before collection start; endDate is the
			// earlier bound and is passed as @startDate.
			DateTime startDate = collectionStartDate.AddDays(-14);
			DateTime endDate = startDate.AddYears(-1);

			// Sums regular pay units per check date for eligible work codes, then divides the
			// total by twice the number of checks.
			string sqlHrsPaid = "select tothrs/(pp*2) from (Select Count(CHEKDATE) as pp , SUM(hrs) as tothrs from (Select CHEKDATE, sum(UNTSTOPY) as hrs from UPR30300 where EMPLOYID = @empid and PYRLRTYP = 1 and PAYROLCD in (Select workcode from ptoeligibleworkcodes where ptocodeid = @codeid) and TRXBEGDT >= @startDate and TRXENDDT < @endDate GROUP BY CHEKDATE) tmp) tmp2";
			
			SqlCommand cmd = new SqlCommand(sqlHrsPaid, scon1);
			cmd.Parameters.AddWithValue("@empid", empid);
			cmd.Parameters.AddWithValue("@codeid", codeid);
			cmd.Parameters.AddWithValue("@startDate", endDate);
			cmd.Parameters.AddWithValue("@endDate", startDate);

			decimal avgHrsPerMonth = 0M;
			
			try
			{
				decimal.TryParse(cmd.ExecuteScalar().ToString(), out avgHrsPerMonth);
			}
			catch
			{
				Logger.WriteToLog("Error calculating Custom Average Hours per week for " + empid);				
				MakeAlert("Calculation Alert", "Error calculating Custom Average Hours per week for " + empid + " AvgHours set to zero.", "MEDIUM", null, scon1);
				return 0M;
			}

			Logger.WriteToLog("Calculated Custom Average Hours per week (" + codeid + ") from " + endDate.ToShortDateString() + " to " + startDate.ToShortDateString() + "for " + empid + " as " + avgHrsPerMonth);

			// Example: 2080 hours over 26 checks gives 2080 / 52 = 40, returned as 40 / 8 = 5. A
			// non-numeric scalar yields 0 with no alert; a query error or null scalar goes to the
			// catch.
			return avgHrsPerMonth / 8M;
		}

		#endregion
	}
}
