/*
 * Pairs display text with an integer employee type, so a list control shows the text through
 * ToString.
 */
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Globalization; // for shortdatepattern
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	public class EmpTypeListItem
	{
		public string Display;
		public int EmpType;

		public EmpTypeListItem(string Display, int EmpType)
		{
			this.Display = Display;
			this.EmpType = EmpType;
		}

		public override string ToString()
		{
			return Display;
		}
	}
}
