/*
 * Turns on the calculator's prompt asking whether to run a partial checkdate pay run, and
 * registers only for company id 984. Every other customization hook keeps its base default.
 */
using System.Data.SqlClient;

using Syvetix.GSUtils;
using Syvetix.ProPTO.APIs;
using Syvetix.ProPTO.Calculator;

namespace Syvetix.ProPTO.Calculator
{
    public class TalveliaCustomization : ICustomPTO
    {
        #region ICustomPTO Members

        public override string Name
        {
            get
            {
                return "Talvelia";
            }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            return (companyid == 984);
        }

        #endregion


        public override bool PromptForPartialCarryOver
        {
            get
            {
                return true;
            }
        }
    }
}
