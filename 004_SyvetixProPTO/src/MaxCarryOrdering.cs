/*
 * Builds the three allowed orderings of the carry-over and maximum steps for a combobox. It marks
 * the one that matches the ApplyCarry and ApplyMaximum values stored in ptosettings, and builds
 * SQL that writes a chosen ordering back. GetMaxCarryOrders reads both stored values once and
 * passes them to every option; IsDefault compares against them.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Syvetix.ProPTO
{
	public class MaxCarryOrdering
	{
        public string carryval;
        public string maxval;
		//this is the text that displays in the combobox
		public string displaystring;

        private string dbCarryVal;
        private string dbMaxVal;
        

        //just displaystring, used by combobox for display
		public override string ToString()
		{
			return this.displaystring;
		}

        public MaxCarryOrdering(string carryval, string maxval, string displaystring,
            string dbCarryVal, string dbMaxVal)
		{
			this.carryval = carryval;
			this.maxval = maxval;
			this.displaystring = displaystring;

            this.dbMaxVal = dbMaxVal;
            this.dbCarryVal = dbCarryVal;
            // A null stored value falls back to Before for carry and After for maximum, so the
            // first option then counts as the default.
            if (this.dbMaxVal == null)
            {
                this.dbMaxVal = "After";
            }
            if (this.dbCarryVal == null)
            {
                this.dbCarryVal = "Before";
            }
        }

        public bool IsDefault
        {
            get
            {
                // The string comparison is case-sensitive, so if the stored values match no
                // option, none of the three is the default.
                if (carryval == this.dbCarryVal && maxval == this.dbMaxVal)
                    return true;
                return false;
            }
        }

		public string DBCmd
		{
			get
			{
				// Deletes both setting rows before inserting, so old rows are not kept alongside
				// the new ones; the whole text is one batch for the caller to run.
				return "delete from ptosettings where name in ('ApplyMaximum', 'ApplyCarry'); "
					+ "insert into ptosettings values ('ApplyMaximum', '" + EscapeSql(this.maxval) + "'); "
					+ "insert into ptosettings values ('ApplyCarry', '" + EscapeSql(this.carryval) + "');";
			}
		}

		private static string EscapeSql(string value)
		{
			// Doubles single quotes so a value stays inside its SQL literal; null becomes an empty
			// string.
			return (value ?? string.Empty).Replace("'", "''");
		}


		public static MaxCarryOrdering[] GetMaxCarryOrders(SqlConnection scon)
		{
			string maxval = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'ApplyMaximum'", scon);
			string carryval = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'ApplyCarry'", scon);

			MaxCarryOrdering[] orders = new MaxCarryOrdering[3];
			orders[0] = new MaxCarryOrdering("Before", "After", "Apply carry-over, earn new PTO, reduce used time, and finally apply maxes.",
                carryval, maxval);
			orders[1] = new MaxCarryOrdering("Before", "Before", "Apply carry-over, earn new PTO, apply maximums, then reduce PTO.",
                carryval, maxval);
			orders[2] = new MaxCarryOrdering("After", "After", "Reduce PTO, apply carry-over, earn new PTO, then apply maximums.",
                carryval, maxval);

			return orders;
		}


	}
}
