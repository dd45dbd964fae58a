/*
 * Registers a customization for company id 17757 only, and inherits all its carryover behaviour
 * from IndividualCarryover without overriding anything else.
 */
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
    public class DorsavoCustomization : IndividualCarryover
    {
        #region ICustomPTO Members

        public override string Name
        {
            get { return "Dorsavo Care Customization"; }
        }

        public override bool RegisterSupport(string dbname, int companyid)
        {
            if(companyid == 17757)
                return true;
            return false;
        }

        #endregion
    }
}
