/*
 * Holds one decimal value for an employee and a named column, with an optional comment. Both
 * constructors set the fields through one helper.
 */
namespace Syvetix.ProPTO
{
	public class EmpCell {
		public string empid;
		public string colname;
		public decimal val;
		public string comment;
		
		/// <summary>
		/// Without a comment argument, the comment is string.Empty rather than null.
		/// </summary>
		public EmpCell(string empid, string colname, decimal val) {
			initData(empid, colname, val, string.Empty);
		}
		
		public EmpCell(string empid, string colname, decimal val, string comment) {
			initData(empid, colname, val, comment);
		}
		
		private void initData(string empid, string colname, decimal val, string comment) {
			this.empid = empid;
			this.colname = colname;
			this.val = val;
			this.comment = comment;
		}
	}
}
