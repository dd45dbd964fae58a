using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Syvetix;
using Syvetix.ProPTO;
using Syvetix.ProPTO.com.syvetix.www;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The approved time-off requests (the Header's link), and MainForm's launch from GP's pay run,
	/// behind the licence check on the stand-in's TWO.
	/// </summary>
	public class LaunchTests
	{
		/// <summary>As Main after its connections and the module: the client is connected as sa.</summary>
		static void Connected()
		{
			MainForm.Connection1 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.Connection2 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.AlertConnection = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.UserName = Db.User;
			MainForm.DBCatalog = Db.Company;
			MainForm.SetIntegrationModuleFromString("P");
		}

		static void AddRequest(string empid, string start)
		{
			Db.Scalar("INSERT INTO ptorequests (empid, ptotypeid, requestdate, startdate, enddate, hours, status, approvedby, approvedate) " +
				"VALUES (@emp, 'VAC', @start, @start, @start, 8, 'Approved', 'ACKER', @start)",
				new SqlParameter("@emp", empid), new SqlParameter("@start", DateTime.Parse(start)));
		}

		[Fact]
		public void MarkingAnApprovedRequestIncludedLeavesTheOtherListed()
		{
			Db.Reset();
			AddRequest("ACKE0001", "2026-03-02");
			AddRequest("BARR0002", "2026-03-09");
			Connected();

			List<string> boxes = new List<string>();
			using (ClosingModals(boxes))
			using (ApprovedRequests form = new ApprovedRequests())
			{
				form.Show();
				Application.DoEvents();
				Syvetix.GSUtils.DataGridEx grid = Ui.Find<Syvetix.GSUtils.DataGridEx>(form, "gridApproved");
				Assert.Equal(2, ((DataTable)grid.DataSource).Rows.Count);

				// The first row selected, then Complete.
				grid.Select(0);
				Ui.Click(form, "button1");

				DataTable left = (DataTable)grid.DataSource;
				Assert.Equal(1, left.Rows.Count);
				Assert.Equal("BARR0002", left.Rows[0]["EmployeeID"]);
			}
			Assert.Empty(boxes);
			Assert.Equal(Db.User, Db.Scalar("SELECT includedby FROM ptorequests WHERE empid = 'ACKE0001'"));
			Assert.Equal(DateTime.Today, Db.Scalar("SELECT includedate FROM ptorequests WHERE empid = 'ACKE0001'"));
			Assert.Equal(DBNull.Value, Db.Scalar("SELECT includedate FROM ptorequests WHERE empid = 'BARR0002'"));
		}

		[Fact]
		public void PayRunLaunchWaitsUntilGPsCalculateRowsStopChangingThenOpensTheCalculateWizard()
		{
			Db.Reset();
			Connected();
			MainForm.settings = Licence.Passed();

			// GP's pay run is still writing its rows for the user: some now, more after 5 s.
			string insert = "INSERT INTO UPR10209 (USERID, BACHNUMB, EMPLOYID) VALUES ('sa', 'PAYRUN', 'ACKE0001')";
			Db.Scalar(insert);
			DateTime lastRow = DateTime.MaxValue;
			Thread payrun = new Thread(() => { Thread.Sleep(5000); Db.Scalar(insert); lastRow = DateTime.Now; });
			payrun.Start();

			List<string> windows = new List<string>();
			DateTime opened = DateTime.MinValue;
			using (ClosingModals(windows, delegate { opened = DateTime.Now; }))
			using (MainForm form = new MainForm("PAYRUN", "False~" + Db.Server + "~" + Db.Company + "~" + Db.User + "~" + Db.Password + "~PAYRUN"))
			{
				form.Show();
				Application.DoEvents();
				Assert.False(form.IsDisposed);
			}
			payrun.Join();

			Assert.Equal(new[] { "CalculateWizard" }, windows);
			Assert.True(opened > lastRow, "the wizard opened before GP's rows stopped changing");
		}

		/// <summary>
		/// Closes each modal window as it opens (from its own message loop), noting its type and
		/// calling seen, so that no test waits on one.
		/// </summary>
		static System.Windows.Forms.Timer ClosingModals(List<string> types, Action seen = null)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += delegate
			{
				foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>()))
				{
					if (f.Modal)
					{
						types.Add(f.GetType().Name);
						if (seen != null)
							seen();
						f.Close();
					}
				}
			};
			timer.Start();
			return timer;
		}

	}
}
