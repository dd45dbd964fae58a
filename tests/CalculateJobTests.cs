using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Syvetix;
using Syvetix.ProPTO;
using Syvetix.ProPTO.com.syvetix.www;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The Calculate PTO job as a payroll clerk runs it: CalculateWizard (the home screen's tile)
	/// through SelectSource, RunCalculate, ReviewPTO and ConfirmPTO, driven in code behind the
	/// licence on the stand-in's sample company. Chen (hourly) earns by the code CON, 1 day of 8
	/// hours per 40 hours worked, on top of 40 committed vacation hours.
	/// </summary>
	public class CalculateJobTests
	{
		/// <summary>The SMTP server's Maildir (README: python3-aiosmtpd on 127.0.0.1:25).</summary>
		private static readonly string MailDir = Environment.GetEnvironmentVariable("PROPTO_MAILDIR") ?? "/tmp/propto-mail";

		private readonly DateTime periodEnd;

		public CalculateJobTests()
		{
			Db.Reset();
			periodEnd = (DateTime)Db.Scalar("select max(TRXENDDT) from UPR30300");

			// As Main, then what a passed licence check leaves in the shared Settings.
			MainForm.Connection1 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.Connection2 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.AlertConnection = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.UserName = Db.User;
			MainForm.DBCatalog = Db.Company;
			MainForm.SetIntegrationModuleFromString("P");
			MainForm.settings = Licence.Passed();

			Db.Scalar("insert into ptocodes (codeid, description, typeid, ruletypeid, startdateid, startmodifier, usestartmodifier, hoursperday, isincremental, " +
				"startdateinstance, enddateid, enddateinstance) values ('CON', 'Hourly vacation', 'VAC', 'CONST', 'HIRE', 0, 0, 8, 0, 0, 'HIRE', 99)");
			Db.Scalar("insert into ptoeligibleworkcodes (ptocodeid, workcode) values ('CON', 'HOUR')");
			Db.Scalar("exec ptosaveschedule @codeid = 'CON', @scheduleid = 'CONST', @ruletypeid = 'CONST', @earnamount1 = 1, @earnamount2 = 40, @earnspan1 = 'DAYS', @earnspan2 = 'HOURS'");
			Db.Scalar("insert into ptoempcodes (empid, codeid) values ('CHEN0003', 'CON'), ('DAVI0004', 'CON')");
			Db.Scalar("insert into ptousagecodes values ('VAC', 'VAC')");
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC) values ('CHEN0003', 40)");
			// The GP card's vacation field shows the VAC balance; e-mails go through the local server.
			Db.Scalar("insert into ptosettings (name, val) values ('updatecards', 'yes'), ('vacationmapping', 'VAC'), ('sendemail', 'yes'), " +
				"('smtp', '127.0.0.1'), ('sender', 'payroll@fabrikam.example')");
		}

		[Fact]
		public void CommitsTheCalculatedChecksToBalancesHistoryCardsAndEmails()
		{
			string[] mailBefore = Mails();
			using (CalculateWizard wizard = new CalculateWizard())
			{
				wizard.Show();
				Import(wizard, periodEnd, null);
				Calculate(wizard);
				Ui.Click(wizard, "btnNext");

				// Review: Chen and Davis earn 80 / 40 days of 8 hours; Esposito took 4 hours of vacation.
				Assert.Equal(3, CalculateWizard.numBalancesChanged);
				Ui.Click(wizard, "btnNext");

				// Back from the last page commits nothing.
				Assert.Empty(Answering(() => Ui.Click(wizard, "btnPrev"), null));
				Assert.Empty(Db.Rows("select * from ptotransactionhistory"));
				Ui.Click(wizard, "btnNext");

				Assert.Contains("Commit Successful", Answering(() => Ui.Click(wizard, "btnFinish"), null));
			}

			Assert.Equal(new[] { "CHEN0003 56", "DAVI0004 16", "ESPO0005 -4" }, Db.Rows("select EMPLOYID, VAC from PTOEMPAV"));
			Assert.Equal(new[] { "CHEN0003 PTOAccrual VAC CON 16 56 sa", "DAVI0004 PTOAccrual VAC CON 16 16 sa", "ESPO0005 PTOReduction VAC  -4 -4 sa" },
				Db.Rows("select empid, transtype, ptotypeid, ptocodeid, hours, hoursbalance, userid from ptotransactionhistory where transtype in ('PTOAccrual', 'PTOReduction')"));
			Assert.Equal(new[] { "CHEN0003 5600", "DAVI0004 1600", "ESPO0005 -400" },
				Db.Rows("select EMPLOYID, VACAVLBL from UPR00100 where EMPLOYID in ('CHEN0003', 'DAVI0004', 'ESPO0005')"));
			Assert.Empty(Db.Rows("select * from ptotemptransactionhistory"));

			// Each employee whose balance changed gets an e-mail with the new holdings.
			List<string> sent = new List<string>();
			foreach (string mail in Mails())
			{
				if (Array.IndexOf(mailBefore, mail) < 0)
					sent.Add(File.ReadAllText(mail));
			}
			string chen = sent.Find(m => m.Contains("wei.chen@fabrikam.example"));
			Assert.NotNull(chen);
			Assert.Contains("Subject: PTO Updated", chen);
			Assert.Contains("<TD>Vacation</TD><TD>56.00</TD>", chen);
			Assert.Contains("maria.davis@fabrikam.example", string.Join("\n", sent));
		}

		[Fact]
		public void TheCheckWorkTableGetsTheNewBalancePlusThisRunsVacationPay()
		{
			using (CalculateWizard wizard = new CalculateWizard())
			{
				wizard.Show();
				Ui.Find<ComboBox>(wizard, "listSources").SelectedIndex = 0;
				Ui.Click(wizard, "btnNext");
				Calculate(wizard);
				Ui.Click(wizard, "btnNext");
				Ui.Click(wizard, "btnNext");
				Answering(() => Ui.Click(wizard, "btnFinish"), null);
			}

			// The current checks pay Chen 8 hours of vacation (UPR10203), which GP takes off the work table's balance.
			Assert.Equal(new[] { "CHEN0003 4800 5600", "DAVI0004 1600 1600" },
				Db.Rows("select e.EMPLOYID, e.VACAVLBL, w.VACAVLBL from UPR00100 e join UPR10202 w on w.EMPLOYID = e.EMPLOYID where e.EMPLOYID in ('CHEN0003', 'DAVI0004')"));
		}

		[Fact]
		public void ARangeWithoutChecksKeepsTheWizardOnSelectSource()
		{
			using (CalculateWizard wizard = new CalculateWizard())
			{
				wizard.Show();
				Import(wizard, periodEnd.AddYears(-5), null);

				Assert.NotNull(Ui.Find<Control>(wizard, "listSources"));
				Assert.Equal("No checks that would have effected PTO holdings were found in the selected source.", Ui.Find<Label>(wizard, "laberr").Text);
				Assert.Equal(0, Db.Scalar("select count(*) from ptocapture"));
			}
		}

		[Fact]
		public void TheEmployeeFilterImportsAndCalculatesOneEmployee()
		{
			using (CalculateWizard wizard = new CalculateWizard())
			{
				wizard.Show();
				Import(wizard, periodEnd, "CHEN0003");
				Calculate(wizard);
			}

			Assert.Equal(new[] { "CHEN0003" }, Db.Rows("select distinct employeeid from ptocapture"));
			Assert.Equal(new[] { "CHEN0003 16" }, Db.Rows("select empid, hours from ptotemptransactionhistory where transtype = 'PTOAccrual'"));
		}

		[Fact]
		public void AnAmountChangedInPTODetailsSurvivesTheCommit()
		{
			// Ford has a balance and no code, so only the full list shows him.
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC) values ('FORD0006', 8)");
			using (CalculateWizard wizard = new CalculateWizard())
			{
				wizard.Show();
				Import(wizard, periodEnd, null);
				Calculate(wizard);
				Ui.Click(wizard, "btnNext");

				// ReviewPTO opens PTODetails: Chen's vacation is set to 100 hours instead of 56.
				string details = null;
				Answering(() => Ui.Click(wizard, "bDetails"), form =>
				{
					DataGrid grid = Ui.Find<DataGrid>(form, "empGrid");
					for (int i = 0; i < ((DataTable)grid.DataSource).Rows.Count; i++)
						if (grid[i, 0].ToString().Trim() == "CHEN0003")
							grid.CurrentCell = new DataGridCell(i, 0);
					Ui.Find<ComboBox>(form, "cbType").SelectedValue = "VAC";
					Ui.Find<TextBox>(form, "txtAmount").Text = "100";
					Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
					// From the last row of the full list to the shorter list of changed balances,
					// which opens on its first row, Chen's.
					grid.CurrentCell = new DataGridCell(((DataTable)grid.DataSource).Rows.Count - 1, 0);
					Ui.Find<RadioButton>(form, "rbViewChanged").Checked = true;
					details = Ui.Find<RichTextBox>(form, "rtbTransactionDetails").Text;
					Ui.Call(form, "bDone_Click", null, EventArgs.Empty);
				});
				Assert.Contains("VAC PTOEdit: 44.00 hours, balance 100.00", details);

				Ui.Click(wizard, "btnNext");
				Answering(() => Ui.Click(wizard, "btnFinish"), null);
			}

			Assert.Equal(100m, Db.Scalar("select VAC from PTOEMPAV where EMPLOYID = 'CHEN0003'"));
			Assert.Equal(new[] { "PTOAccrual 16 56", "PTOEdit 44 100" },
				Db.Rows("select transtype, hours, hoursbalance from ptotransactionhistory where empid = 'CHEN0003' and transtype like 'PTO%' order by transactionid"));
			Assert.Equal(10000, Convert.ToInt32(Db.Scalar("select VACAVLBL from UPR00100 where EMPLOYID = 'CHEN0003'")));
		}

		#region Helpers

		/// <summary>
		/// SelectSource: past checks from history paid in the week after the period (optionally only
		/// one employee's), then Next, which imports them.
		/// </summary>
		private static void Import(CalculateWizard wizard, DateTime periodEnd, string employee)
		{
			Ui.Find<ComboBox>(wizard, "listSources").SelectedIndex = 1;
			Ui.Find<DateTimePicker>(wizard, "dtStart").Value = periodEnd;
			Ui.Find<DateTimePicker>(wizard, "dtEnd").Value = periodEnd.AddDays(7);
			if (employee != null)
			{
				Ui.Find<CheckBox>(wizard, "cbEmployeefIlter").Checked = true;
				ComboBox employees = Ui.Find<ComboBox>(wizard, "cbEmployees");
				employees.SelectedIndex = employees.FindString(employee);
			}
			Ui.Click(wizard, "btnNext");
		}

		/// <summary>RunCalculate: the Calculate button, which must leave the run successful.</summary>
		private static void Calculate(CalculateWizard wizard)
		{
			Ui.Click(wizard, "bCalculate");
			Assert.Equal("Calculation Successful", Ui.Find<Label>(wizard, "labStage").Text);
		}

		/// <summary>
		/// Runs action while a timer answers each modal window it opens, one tick after the window
		/// is seen (so that its modal loop runs): drive gets each one that is not a message box, then
		/// every window is closed. Returns the windows' captions.
		/// </summary>
		private static List<string> Answering(Action action, Action<Form> drive)
		{
			List<string> captions = new List<string>();
			List<Form> seen = new List<Form>(), done = new List<Form>();
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach (Form form in new List<Form>(FormsOpen()))
					{
						if (!form.Modal || !form.Visible || done.Contains(form))
							continue;
						if (!seen.Contains(form))
						{
							seen.Add(form);
							continue;
						}
						done.Add(form);
						captions.Add(form.Text);
						if (drive != null && !form.GetType().Name.Contains("MessageBox"))
							drive(form);
						form.Close();
					}
				};
				timer.Start();
				action();
			}
			return captions;
		}

		private static IEnumerable<Form> FormsOpen()
		{
			foreach (Form form in Application.OpenForms)
				yield return form;
		}

		private static string[] Mails()
		{
			return Directory.Exists(Path.Combine(MailDir, "new")) ? Directory.GetFiles(Path.Combine(MailDir, "new")) : new string[0];
		}


		#endregion
	}
}
