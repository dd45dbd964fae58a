using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Syvetix;
using Syvetix.ProPTO;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The "Setup Types of PTO" job behind the licence check: PickType, then EditType and the
	/// dialogs its buttons open (maxes, CarryOver, TypeReduction, InstaCrue, InstaCarry, Lookup),
	/// on the stand-in's sample company of a payroll install.
	/// </summary>
	public class TypeSetupTests : IDisposable
	{
		/// <summary>Captions of the message boxes answered with OK while a test ran.</summary>
		private readonly List<string> messages = new List<string>();
		private readonly Timer boxes = new Timer { Interval = 50 };

		public TypeSetupTests()
		{
			Db.Reset();
			Db.Scalar("DELETE FROM ptosettings WHERE name = 'module'");
			Db.Scalar("INSERT INTO ptosettings (name, val) VALUES ('module', 'P')");
			// As Main sets them up once the licence is checked.
			MainForm.Connection1 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.Connection2 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.UserName = Db.User;
			MainForm.DBCatalog = Db.Company;
			MainForm.SetIntegrationModuleFromString("P");
			boxes.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
					if (f.GetType().Name == "MessageBoxForm")
					{
						messages.Add(f.Text);
						f.Close();
					}
			};
			boxes.Start();
		}

		public void Dispose()
		{
			boxes.Stop();
			boxes.Dispose();
		}

		/// <summary>
		/// Runs open (which shows a T with ShowDialog), drives the T with drive once it is shown,
		/// then closes it if drive left it open and disposes it.
		/// </summary>
		static void Modal<T>(Action open, Action<T> drive) where T : Form
		{
			Exception failed = null;
			T shown = null;
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
					if (shown != null || form == null)
						return;
					shown = form;
					try { drive(form); }
					catch (Exception e) { failed = e; }
					if (!form.IsDisposed)
						form.Close();
				};
				timer.Start();
				open();
			}
			Assert.True(shown != null, typeof(T).Name + " was not shown");
			// Left to the finalizer, a form is disposed on its thread, which Mono's forms do not survive.
			shown.Dispose();
			if (failed != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failed).Throw();
		}

		/// <summary>PickType, as the tile opens it, then EditType for the picked type.</summary>
		static EditType OpenType(string typeid)
		{
			string picked;
			using (PickType pick = new PickType())
			{
				pick.Show();
				ListBox types = Ui.Find<ListBox>(pick, "listTypes");
				types.SelectedItem = types.Items.Cast<EmpListItem>().First(i => i.ID == typeid);
				Ui.Click(pick, "bOK");
				picked = pick.Type;
			}
			EditType edit = new EditType(picked);
			edit.Show();
			Application.DoEvents();
			return edit;
		}

		/// <summary>Picks the class whose id, as GP pads it, is id.</summary>
		static void Pick(ComboBox classes, string id)
		{
			classes.SelectedIndex = ((DataTable)classes.DataSource).Rows.IndexOf(((DataTable)classes.DataSource).Rows.Cast<DataRow>().First(r => r["ID"].ToString().Trim() == id));
		}


		[Fact]
		public void MaximumAndReductionCodeForVacationAreSavedAndShownAgain()
		{
			using (EditType edit = OpenType("VAC"))
			{
				Modal<maxes>(() => Ui.Click(edit, "bMaxes"), m =>
				{
					Pick(Ui.Find<ComboBox>(m, "cbEmpClass"), "HOURLY");
					Ui.Find<TextBox>(m, "txtMinYears").Text = "0";
					Ui.Find<TextBox>(m, "txtMaxYears").Text = "5";
					Ui.Find<TextBox>(m, "txtMaxHours").Text = "80";
					Ui.Click(m, "btnAdd");
					Ui.Click(m, "btnOk");
				});
				Modal<TypeReduction>(() => Ui.Click(edit, "bReduction"), r =>
				{
					ListBox notReduce = Ui.Find<ListBox>(r, "listNotReduce");
					notReduce.ClearSelected();
					notReduce.SelectedItem = notReduce.Items.Cast<EmpListItem>().First(i => i.ID == "VAC");
					Ui.Click(r, "bAdd");
				});
				Assert.Empty(messages);
				Assert.Equal(new[] { "VAC HOURLY 0 5 80" }, Db.Rows("select * from ptomaxes"));
				Assert.Equal(new[] { "VAC VAC" }, Db.Rows("select * from ptousagecodes"));

				// Opened again, both dialogs show what was saved.
				Modal<maxes>(() => Ui.Click(edit, "bMaxes"), m =>
				{
					DataRow row = ((DataTable)Ui.Find<DataGrid>(m, "dgMaxes").DataSource).Rows.Cast<DataRow>().Single();
					Assert.Equal("HOURLY 0 5 80", string.Join(" ", row.ItemArray.Select(v => v.ToString().Trim())));
				});
				Modal<TypeReduction>(() => Ui.Click(edit, "bReduction"), r =>
					Assert.Equal(new[] { "VAC" }, Ui.Find<ListBox>(r, "listReduce").Items.Cast<EmpListItem>().Select(i => i.ID)));
			}
			Assert.Empty(messages);
		}

		/// <summary>Checks the entries of a Lookup whose ids, as GP pads them, are ids, and adds them.</summary>
		static void Choose(Lookup lookup, params string[] ids)
		{
			ListBox list = Ui.Find<ListBox>(lookup, "dgLookup");
			list.ClearSelected();
			for (int i = 0; i < list.Items.Count; i++)
				if (ids.Contains(((DataRowView)list.Items[i])["ID"].ToString().Trim()))
					list.SetSelected(i, true);
			Ui.Click(lookup, "bAddChecked");
		}

		[Fact]
		public void IssuingPtoAddsTheHoursToEachChosenEmployeeWithAHistoryRow()
		{
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC) values ('CHEN0003', 40)");
			using (EditType edit = OpenType("VAC"))
				Modal<InstaCrue>(() => Ui.Click(edit, "bInstaCrue"), ic =>
				{
					Modal<Lookup>(() => Ui.Call(ic, "picEmps_Click", null, EventArgs.Empty), lu => Choose(lu, "CHEN0003", "DAVI0004"));
					Assert.Equal(new[] { "CHEN0003", "DAVI0004" }, Ui.Find<ListBox>(ic, "lbEmployees").Items.Cast<string>());
					Ui.Find<TextBox>(ic, "txtIssue").Text = "8";
					Ui.Click(ic, "bIssue");
				});

			// Chen had 40 hours, Davis had no balance yet.
			Assert.Equal(new[] { "Success" }, messages);
			Assert.Equal(new[] { "CHEN0003 48", "DAVI0004 8" }, Db.Rows("select EMPLOYID, VAC from PTOEMPAV order by EMPLOYID"));
			Assert.Equal(new[] { "CHEN0003 PTOAccrual VAC 8 48 sa", "DAVI0004 PTOAccrual VAC 8 8 sa" },
				Db.Rows("select empid, transtype, ptotypeid, hours, hoursbalance, userid from ptotransactionhistory where transdate = @p0 order by empid", new SqlParameter("@p0", DateTime.Today)));
		}

		[Fact]
		public void CarryingOverNowKeepsAPercentOfEachBalanceInTheChosenClass()
		{
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC, SICK) values ('CHEN0003', 40, 12), ('DAVI0004', 10, 0), ('ACKE0001', 100, 0)");
			using (EditType edit = OpenType("VAC"))
				Modal<InstaCarry>(() => Ui.Click(edit, "bInstaCarry"), ic =>
				{
					Modal<Lookup>(() => Ui.Call(ic, "picClasses_Click", null, EventArgs.Empty), lu => Choose(lu, "HOURLY"));
					Ui.Find<TextBox>(ic, "txtCarry").Text = "50";
					Ui.Find<ComboBox>(ic, "cbCarryType").SelectedItem = "Percent";
					Ui.Click(ic, "bApplyLogic");
				});

			// Half of the hourly employees' vacation is kept; Gray has no balance, Acker is salaried
			// and sick time is another type.
			Assert.Equal(new[] { "Success" }, messages);
			Assert.Equal(new[] { "ACKE0001 100 0", "CHEN0003 20 12", "DAVI0004 5 0" }, Db.Rows("select EMPLOYID, VAC, SICK from PTOEMPAV order by EMPLOYID"));
			Assert.Equal(new[] { "CHEN0003 CarryOverAdj VAC -20 20", "DAVI0004 CarryOverAdj VAC -5 5" },
				Db.Rows("select empid, transtype, ptotypeid, hours, hoursbalance from ptotransactionhistory order by empid"));
		}

		[Fact]
		public void CarryOverLimitsAreKeptPerClassAndYearsAndCanBeDeleted()
		{
			using (EditType edit = OpenType("SICK"))
			{
				Modal<CarryOver>(() => Ui.Click(edit, "bCarryOver"), co =>
				{
					// Up to 40 hours for every class in the first five years, half after that for
					// salaried employees, both at the turn of the calendar year.
					foreach (string[] rule in new[] { new[] { "ALL", "0", "5", "40", "A" }, new[] { "SALARY", "5", "99", "50", "P" } })
					{
						Pick(Ui.Find<ComboBox>(co, "cbEmpClass"), rule[0]);
						Ui.Find<TextBox>(co, "txtMinYears").Text = rule[1];
						Ui.Find<TextBox>(co, "txtMaxYears").Text = rule[2];
						Ui.Find<ComboBox>(co, "cbCarryDateID").SelectedValue = "CALYR";
						Ui.Find<TextBox>(co, "txtMaxHours").Text = rule[3];
						Ui.Find<ComboBox>(co, "cbCarryType").SelectedValue = rule[4];
						Ui.Click(co, "btnAdd");
					}
					Ui.Find<ComboBox>(co, "cbCarryExpDateId").SelectedValue = "CALYR";
					Ui.Click(co, "btnOk");
				});
				Assert.Equal(new[] { "SICK ALL 0 5 CALYR 40 A", "SICK SALARY 5 99 CALYR 50 P" }, Db.Rows("select * from ptocarries order by begyear"));
				Assert.Equal("CALYR", Db.Scalar("select carryoverexpstartdateid from ptotypes where typeid = 'SICK'"));

				// Opened again, the rules are shown with their date and kind; the first is deleted.
				Modal<CarryOver>(() => Ui.Click(edit, "bCarryOver"), co =>
				{
					DataGrid grid = Ui.Find<DataGrid>(co, "dgMaxes");
					Assert.Equal(new[] { "ALL 0 5 Calendar Year 40 Hours", "SALARY 5 99 Calendar Year 50 Percent" },
						((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Select(v => v.ToString().Trim()))).OrderBy(r => r));
					int first = ((DataTable)grid.DataSource).Rows.IndexOf(((DataTable)grid.DataSource).Rows.Cast<DataRow>().First(r => r["empclassid"].ToString() == "ALL"));
					grid.CurrentCell = new DataGridCell(first, 0);
					Ui.Click(co, "btnDelete");
					Assert.Equal("CALYR", Ui.Find<ComboBox>(co, "cbCarryExpDateId").SelectedValue);
				});
				Assert.Equal(new[] { "SICK SALARY 5 99 CALYR 50 P" }, Db.Rows("select * from ptocarries"));
			}
			Assert.Empty(messages);
		}
	}
}
