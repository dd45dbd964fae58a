using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Syvetix;
using Syvetix.ProPTO;
using Syvetix.ProPTO.Calculator;
using Syvetix.ProPTO.com.syvetix.www;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The PTO reports job (Reports1, as MainForm's "Create a PTO Report" tile opens it) behind the
	/// licence check, on the stand-in's sample company after a confirmed calculation: Acker has 20
	/// hours of vacation, Chen 8 of sick time, and Esposito's 50 hours of vacation lose the 4 he was
	/// paid in the last pay period.
	/// </summary>
	public class ReportsTests
	{
		public ReportsTests()
		{
			Db.Reset();
			Db.Scalar("insert into ptousagecodes values ('VAC', 'VAC')");
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC, SICK) values ('ACKE0001', 20, 0), ('CHEN0003', 0, 8), ('ESPO0005', 50, 0)");
			DateTime periodEnd = (DateTime)Db.Scalar("select max(TRXENDDT) from UPR30300");
			using (SqlConnection conn = Db.Open())
			using (SqlCommand cmd = new SqlCommand("ptoimporthistory", conn) { CommandType = CommandType.StoredProcedure })
			{
				cmd.Parameters.AddWithValue("@begdate", periodEnd);
				cmd.Parameters.AddWithValue("@enddate", periodEnd.AddDays(7));
				cmd.ExecuteNonQuery();
			}
			using (SqlConnection conn1 = Db.Open())
			using (SqlConnection conn2 = Db.Open())
			using (SqlConnection alerts = Db.Open())
				new ProPTOCalculator().CalculatePTO(conn1, conn2, alerts, new Label(), new ProgressBar());
			Db.Scalar("exec ptocommittempdata @userid = 'sa'");

			// As Main leaves it, with what a passed licence check leaves in Settings.
			MainForm.Connection1 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.Connection2 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.UserName = Db.User;
			MainForm.DBCatalog = Db.Company;
			MainForm.settings = Licence.Passed();
		}

		[Fact]
		public void MasterAvailableReportGoesToExcel()
		{
			using (Reports1 form = new Reports1())
			{
				form.Show();
				Application.DoEvents();
				Assert.Equal("PTO Available Per Employee Per Type", Ui.Find<ComboBox>(form, "cbReports").Text);
				Assert.True(Ui.Find<RadioButton>(form, "radExcel").Checked);

				string[] lines = MakeToFile(form, "ptoavailable");

				// Title, the employee line (none chosen), a blank line, the columns, then one row per
				// employee and type in use, by type.
				Assert.Equal(new[] { "PTOAvail", "", "", "EmployeeID\tLastName\tFirstName\tPTOType\tTypeName\tHours\tLiability\tClass\tDepartment\tPosition\tSupervisor\tHireDate" },
					new[] { lines[0], lines[1], lines[2], lines[3] });
				Assert.Equal(4 + 3 * 6, lines.Length);
				Assert.Equal(new[] { "CHEN0003 SICK 8", "ACKE0001 VAC 20", "ESPO0005 VAC 46" }, Held(lines));
				Assert.StartsWith("ESPO0005\tEsposito\tTony\tVAC\tVacation\t46", lines[lines.Length - 1]);
				Assert.Contains("\tPARTTIME\tSALES\tREP\tBARRETT\t", lines[lines.Length - 1]);
			}
		}

		[Fact]
		public void CrystalReportShowsTheProceduresRowsInTheViewer()
		{
			using (Reports1 form = new Reports1())
			{
				form.Show();
				Application.DoEvents();
				Ui.Find<RadioButton>(form, "radEmployee").Checked = true;
				Assert.Equal("PTO History Report", Ui.Find<ComboBox>(form, "cbReports").Text);
				Assert.True(Ui.Find<RadioButton>(form, "radCrystal").Enabled);
				Ui.Find<RadioButton>(form, "radCrystal").Checked = true;
				Ui.Find<TextBox>(form, "txtEmpID").Text = "ESPO0005";

				Ui.Click(form, "bMakeReport");

				using (ReportViewer viewer = OpenViewer())
				{
					DataGridView grid = (DataGridView)viewer.Report.Controls["grid"];
					DataTable rows = (DataTable)grid.DataSource;
					Assert.Equal(1, rows.Rows.Count);
					Assert.Equal("ESPO0005 Vacation PTOReduction -4 46", string.Join(" ", rows.Rows[0]["EmployeeID"], rows.Rows[0]["PTOType"],
						rows.Rows[0]["TransType"], ((decimal)rows.Rows[0]["Hours"]).ToString("0.##"), ((decimal)rows.Rows[0]["Balance"]).ToString("0.##")));
					Assert.Equal(new[] { "BegDate", "EndDate", "EmpId" }, ParameterNames(viewer));
				}
			}
		}

		[Fact]
		public void ReportPickerShowsTheTotalsPerTypeUpToToday()
		{
			using (ReportPicker picker = new ReportPicker())
			{
				picker.Show();
				Ui.Click(picker, "button1");

				using (ReportViewer viewer = OpenViewer())
				{
					DataTable rows = (DataTable)((DataGridView)viewer.Report.Controls["grid"]).DataSource;
					Assert.Equal(new[] { "SICK 8", "VAC 66" }, rows.Rows.Cast<DataRow>().Where(r => (decimal)r["Hours"] != 0)
						.Select(r => r["PTOType"] + " " + ((decimal)r["Hours"]).ToString("0.##")));
					Assert.Equal(new[] { "EndDate" }, ParameterNames(viewer));
				}
			}
		}

		[Fact]
		public void EmployeeReportRefusesToRunWithoutAnEmployee()
		{
			string path = Path.Combine(Path.GetTempPath(), "emphistory.xls");
			File.Delete(path);
			using (Reports1 form = new Reports1())
			{
				form.Show();
				Application.DoEvents();
				Ui.Find<RadioButton>(form, "radEmployee").Checked = true;
				Ui.Find<TextBox>(form, "txtEmpID").Text = " ";

				Assert.Equal("Employee ID Required", ClickThroughModal(form));
				Assert.False(File.Exists(path));
			}
		}

		[Fact]
		public void BreakoutReportKeepsTheChosenSupervisorsEmployees()
		{
			using (Reports1 form = new Reports1())
			{
				form.Show();
				Application.DoEvents();
				Ui.Find<RadioButton>(form, "radBreakout").Checked = true;
				ComboBox group = Ui.Find<ComboBox>(form, "cbGroupBy");
				ComboBox show = Ui.Find<ComboBox>(form, "cbShow");
				Assert.Equal(new[] { "-----------", "HOURLY", "SALARY", "PARTTIME" }, Items(show));
				group.SelectedItem = "Supervisors";
				Assert.Equal(new[] { "-----------", "Roger Acker", "Lisa Barrett" }, Items(show));

				// Without a choice the report is not made.
				Assert.Equal("More Information Required", ClickThroughModal(form));

				// The supervisor's name is shown; the procedure filters on the supervisor's code.
				show.SelectedItem = "Roger Acker";
				Assert.Equal(new[] { "CHEN0003 SICK 8" }, Held(MakeToFile(form, "ptoavailable")));
				show.SelectedItem = "Lisa Barrett";
				Assert.Equal(new[] { "ESPO0005 VAC 46" }, Held(MakeToFile(form, "ptoavailable")));
			}
		}

		#region Helpers

		/// <summary>
		/// Makes the report chosen on the form and returns the lines of the spreadsheet it writes.
		/// </summary>
		private static string[] MakeToFile(Reports1 form, string fileName)
		{
			string path = Path.Combine(Path.GetTempPath(), fileName + ".xls");
			File.Delete(path);
			Ui.Click(form, "bMakeReport");
			Assert.True(File.Exists(path), "no spreadsheet " + path);
			return File.ReadAllLines(path);
		}

		/// <summary>
		/// The rows of a master report's spreadsheet with hours other than 0, as "employee type hours".
		/// </summary>
		private static string[] Held(string[] lines)
		{
			List<string> held = new List<string>();
			for (int i = 4; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split('\t');
				if (decimal.Parse(cells[5]) != 0)
					held.Add(cells[0] + " " + cells[3] + " " + decimal.Parse(cells[5]).ToString("0.##"));
			}
			return held.ToArray();
		}

		/// <summary>
		/// Clicks Make Report where the form answers with a message box; closes the box and returns its caption.
		/// </summary>
		private static string ClickThroughModal(Reports1 form)
		{
			string caption = null;
			using (Timer timer = new Timer { Interval = 100 })
			{
				timer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms)
					{
						if (open.Modal)
						{
							caption = open.Text;
							open.Close();
							break;
						}
					}
				};
				timer.Start();
				Ui.Click(form, "bMakeReport");
			}
			return caption;
		}

		/// <summary>The report window that the last click opened.</summary>
		private static ReportViewer OpenViewer()
		{
			ReportViewer viewer = null;
			foreach (Form open in Application.OpenForms)
				viewer = open as ReportViewer ?? viewer;
			Assert.NotNull(viewer);
			return viewer;
		}

		private static string[] ParameterNames(ReportViewer viewer)
		{
			List<string> names = new List<string>();
			foreach (CrystalDecisions.Shared.ParameterField field in viewer.Report.ParameterFieldInfo)
				names.Add(field.ParameterFieldName);
			return names.ToArray();
		}

		private static string[] Items(ComboBox cb)
		{
			List<string> items = new List<string>();
			foreach (object item in cb.Items)
				items.Add(item.ToString());
			return items.ToArray();
		}

		#endregion
	}
}
