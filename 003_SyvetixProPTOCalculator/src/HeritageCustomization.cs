/*
 * Caps the eligible hours of each check at 80 for one company. Values above 80 are lowered to 80
 * and the change is logged, so 96 becomes 80, while 80 or fewer pass through untouched.
 */
using Syvetix.GSUtils;
using System.Data.SqlClient;

namespace Syvetix.ProPTO.Calculator
{
    public class HeritageCustomization : ICustomPTO
    {
        public override string Name
        {
            get
            {
                return "HeritageCustomization";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if (companyid == 621)
            {
                return true;
            }
            return false;
        }

        public override void AlterCheckEligibility(CheckEligibility ce)
        {


            // The CheckEligibility object is changed in place; nothing is returned.
            if (ce.EligibleHours > 80)
            {
                Logger.WriteToLog("Heritage Customization changed " + ce.EmpID + "'s eligible hours from " + ce.EligibleHours + " to 80.");
                ce.EligibleHours = 80;
            }
        }


    }

}
