/*
 * Drives the Settings dialog's tabs against a freshly reset database and checks what reaches the
 * database, the registry or uploaded files. The constructor resets the data and points MainForm's
 * shared connections, user and catalog at it. Open replaces MainForm.settings with a new dialog on
 * a given tab, and each test sets controls through the Ui helpers. Clicks that open modal lookups
 * or message boxes run inside Answering, whose timer drives or closes them while the click blocks;
 * Pick supplies the lookup answer. Registry values changed for the upload test are put back by
 * Machine in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Syvetix.ProPTO;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The Settings dialog's tabs, driven in code on the stand-in's sample company.
	/// </summary>
	public class SettingsTests
	{
		/// <summary>The support server stand-in's port (tests/run.sh starts it) and its uploads folder.</summary>
		static readonly string SupportPort = Environment.GetEnvironmentVariable("PROPTO_SUPPORT_PORT") ?? "8733";
		static readonly string Uploads = Environment.GetEnvironmentVariable("PROPTO_UPLOADS") ?? "/tmp/propto-uploads";

		/// <summary>
		/// xUnit creates a new instance for each test, so this runs before every test and each one
		/// starts from reset data and newly opened connections.
		/// </summary>
		public SettingsTests()
		{
			Db.Reset();
			MainForm.Connection1 = Db.Open();
			MainForm.Connection2 = Db.Open();
			MainForm.UserName = Db.User;
			MainForm.DBCatalog = Db.Company;
		}

		/// <summary>Opens a Settings as MainForm does (the shared one) on the named tab.</summary>
		static Settings Open(string tab)
		{
			// The shared field and the returned dialog are the same object, so disposing the
			// result in a using block also disposes the shared one.
			MainForm.settings = new Settings();
			MainForm.settings.Show();
			Tab(MainForm.settings, tab);
			return MainForm.settings;
		}

		static void Tab(Settings settings, string tab)
		{
			TabControl tabs = Ui.Find<TabControl>(settings, "tabs");
			tabs.SelectedTab = tabs.TabPages[tab];
			// DoEvents lets the tab-change messages be handled before the test reads or sets that
			// tab's controls.
			Application.DoEvents();
		}

		[Fact]
		public void SupervisorOverrideAndConfigurationAreSavedAndReadBack()
		{
			// Declared outside the first using block so the flipped flag can be compared after the
			// dialog is reopened.
			bool terminal;
			using (Settings settings = Open("tabOverride"))
			{
				// Supervisor Overrides: Esposito's GP supervisor is Barrett; Chen becomes the override.
				Answering(() => Ui.Call(settings, "picOld_Click", null, EventArgs.Empty), Pick("ESPO0005"));
				Assert.Equal("BARR0002", Ui.Find<Label>(settings, "lSupID").Text);
				Answering(() => Ui.Call(settings, "picNew_Click", null, EventArgs.Empty), Pick("CHEN0003"));
				// With no drive, every modal window is closed; an empty caption list means no
				// message box appeared during the save.
				Assert.Empty(Answering(() => Ui.Click(settings, "bSaveOverride"), null));

				Tab(settings, "tabConfig");

				// Configuration: the last max/carry order, skip non-capture, keep card balances, the
				// terminal-server flag turned over.
				Ui.Find<Panel>(settings, "panOrderings").Controls.OfType<RadioButton>().Last().Checked = true;
				Ui.Find<CheckBox>(settings, "ckSkipNonCapture").Checked = true;
				Ui.Find<RadioButton>(settings, "radReduceCardBalancesNo").Checked = true;
				// Takes the opposite of the current flag, so the test proves a change is saved
				// whichever value the machine started with.
				terminal = !Ui.Find<RadioButton>(settings, "radTerminalYes").Checked;
				Ui.Find<RadioButton>(settings, terminal ? "radTerminalYes" : "radTerminalNo").Checked = true;
				// Proxy: the password is kept, but not as plain text.
				Ui.Find<CheckBox>(settings, "useproxy").Checked = false;
				Ui.Find<TextBox>(settings, "txtPass").Text = "proxy.pass1";
				Assert.Empty(Answering(() => Ui.Click(settings, "bOK"), null));
			}
			// Read directly from HKLM after the dialog is disposed; the reopened dialog must still
			// show the typed password in txtPass.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SyveTix"))
				Assert.DoesNotContain("proxy.pass1", Convert.ToString(key.GetValue("ProxPass")));

			using (Settings settings = Open("tabOverride"))
			{
				// Picking the same employee again loads that employee's saved override; Trim
				// allows for padding on the stored id.
				Answering(() => Ui.Call(settings, "picOld_Click", null, EventArgs.Empty), Pick("ESPO0005"));
				Assert.Equal("CHEN0003", Ui.Find<Label>(settings, "lOverID").Text.Trim());
				RadioButton order = Ui.Find<Panel>(settings, "panOrderings").Controls.OfType<RadioButton>().Single(r => r.Checked);
				// The last ordering radio was checked before the save, and its Tag's carry and max
				// values both read After.
				Assert.Equal("After", ((MaxCarryOrdering)order.Tag).carryval);
				Assert.Equal("After", ((MaxCarryOrdering)order.Tag).maxval);
				Assert.True(Ui.Find<CheckBox>(settings, "ckSkipNonCapture").Checked);
				Assert.False(Ui.Find<RadioButton>(settings, "radReduceCardBalancesYes").Checked);
				Assert.Equal(terminal, Ui.Find<RadioButton>(settings, "radTerminalYes").Checked);
				Assert.Equal("proxy.pass1", Ui.Find<TextBox>(settings, "txtPass").Text);
			}
		}

		[Fact]
		public void UnreachableLicenceServiceLeavesTheClientUnregistered()
		{
			using (Settings settings = Open("tabRegistration"))
			{
				Ui.Find<TextBox>(settings, "reg1").Text = "ABCDE12345FGHIJ";
				Ui.Click(settings, "bUpdateKey");

				// The key must not be accepted: Valid stays false, PRI stays null, the label
				// reports the failure, and RegKey differs from the typed key (a missing registry
				// key also passes).
				Assert.False(settings.Valid);
				Assert.Null(settings.PRI);
				Assert.Equal("Unable to contact Syvetix' authorization servers.", Ui.Find<Label>(settings, "labregistration").Text);
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\SyveTix\Professional PTO"))
					Assert.NotEqual("ABCDE12345FGHIJ", key == null ? null : key.GetValue("RegKey"));
			}
		}

		[Fact]
		public void RollbackUndoesTheHistoryAfterTheDate()
		{
			// Chen's vacation: +10 forty days ago, +8 twenty days ago, -4 five days ago; 6 hours toward
			// a schedule ten days ago; an earlier calculation's last carry-over date.
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC) values ('CHEN0003', 14)");
			// These rows get transaction ids 1 to 4 in insert order, as the final check assumes;
			// only the first is dated before the rollback date of 30 days ago.
			History("PTOAccrual", -40, 10, 10);
			History("PTOAccrual", -20, 8, 18);
			History("PTOReduction", -5, -4, 14);
			History("SchedAccrual", -10, 6, 16);
			Db.Scalar("insert into ptosettings (name, val) values ('lastcarried', '01/01/2020')");
			Db.Scalar("insert into ptounusedtime (empid, ptocodeid, ptoscheduleid, collectionstartdate, hoursworked) values ('CHEN0003', 'CON', 'SCHED', '2020-01-01', 16)");

			using (Settings settings = Open("tabAdvanced"))
			{
				Ui.Find<DateTimePicker>(settings, "dtRollback").Value = DateTime.Today.AddDays(-30);
				Assert.Equal(new[] { "Rollback completed." }, Answering(() => Ui.Click(settings, "bRollback"), null));
			}

			// Reversing the two later vacation rows gives 14 - 8 + 4 = 10, and reversing the
			// schedule row gives unused hours of 16 - 6 = 10.
			Assert.Equal(10m, Db.Scalar("select VAC from PTOEMPAV where EMPLOYID = 'CHEN0003'"));
			Assert.Equal(10m, Db.Scalar("select hoursworked from ptounusedtime where empid = 'CHEN0003'"));
			// Rolled-back rows keep their id, but their type becomes RB plus the first eight
			// characters of the old type, so PTOReduction becomes RB PTOReduc.
			Assert.Equal(new[] { "PTOAccrual", "RB PTOAccru", "RB PTOReduc", "RB SchedAcc" },
				Enumerable.Range(1, 4).Select(id => Db.Scalar("select transtype from ptotransactionhistory where transactionid = " + id)));
			// lastcarried was set long before the rollback date and must be moved back to that
			// date, in the short date format.
			Assert.Equal(DateTime.Today.AddDays(-30).ToShortDateString(), Db.Scalar("select val from ptosettings where name = 'lastcarried'"));
		}

		[Fact]
		public void UploadReachesTheSupportServer()
		{
			// Clearing the company's upload folder first keeps files from an earlier run from
			// satisfying the checks below.
			string uploads = Path.Combine(Uploads, "_PROPTO_", Db.Company);
			if (Directory.Exists(uploads))
				Directory.Delete(uploads, true);
			string updater = Path.Combine(Path.GetTempPath(), "SyvetixUpdaterTest");
			Directory.CreateDirectory(updater);
			File.WriteAllText(Path.Combine(updater, "SyvetixUpdater.log"), "updater log\n");
			// Points the service at the local server on SupportPort and the updater path at a temp
			// folder with a known log, keeping both old values to restore.
			string oldUrl = Machine("ServiceUrl", "http://127.0.0.1:" + SupportPort + "/propto/proptoservice/webservices.asmx");
			string oldPath = Machine("UpdaterPath", updater);
			try
			{
				using (Settings settings = Open("tabSupport"))
				{
					Ui.Find<CheckBox>(settings, "chkLogsOnly").Checked = false;
					Ui.Find<CheckBox>(settings, "ckHistory").Checked = true;
					Ui.Click(settings, "bUpload");
					Assert.Equal("Upload Completed Successfully", Ui.Find<Label>(settings, "labUpload").Text);
				}
			}
			finally
			{
				// When the old value was null, Machine deletes the entry, so a machine that had
				// none is left without one.
				Machine("ServiceUrl", oldUrl);
				Machine("UpdaterPath", oldPath);
			}

			Assert.Equal("updater log\n", File.ReadAllText(Path.Combine(uploads, "SyvetixUpdater.log")));
			Assert.Contains("ReduceCards\tTrue", File.ReadAllText(Path.Combine(uploads, "ptosettings.dat")));
			Assert.Contains("ESPO0005", File.ReadAllText(Path.Combine(uploads, "UPR00100.dat")));
			Assert.Contains("ESPO0005", File.ReadAllText(Path.Combine(uploads, "UPR30300.dat")));
		}

		/// <summary>A ptotransactionhistory row of Chen's vacation, days from today.</summary>
		static void History(string type, int days, decimal hours, decimal balance)
		{
			// The date and decimals are passed as parameters, so no date format or decimal
			// separator enters the SQL text.
			Db.Scalar("insert into ptotransactionhistory (transtype, transdate, empid, ptotypeid, ptocodeid, ptoscheduleid, hours, hoursbalance) " +
				"values (@type, @date, 'CHEN0003', 'VAC', 'CON', 'SCHED', @hours, @balance)", new SqlParameter("@type", type),
				new SqlParameter("@date", DateTime.Today.AddDays(days)), new SqlParameter("@hours", hours), new SqlParameter("@balance", balance));
		}

		/// <summary>Sets (null: deletes) a value under HKLM Software\Syvetix and returns the one before.</summary>
		static string Machine(string name, string value)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Syvetix"))
			{
				// as string gives null for a missing or non-string value, and DeleteValue with
				// false ignores a missing name.
				string old = key.GetValue(name) as string;
				if (value == null)
					key.DeleteValue(name, false);
				else
					key.SetValue(name, value);
				return old;
			}
		}

		/// <summary>A Lookup answer: selects the employee and clicks Add Selected.</summary>
		static Action<Form> Pick(string employee)
		{
			return form =>
			{
				ListBox list = Ui.Find<ListBox>(form, "dgLookup");
				// The loop has no break, so when several rows match, the last one stays selected;
				// when none match, the selection is unchanged before Add is clicked.
				for (int i = 0; i < list.Items.Count; i++)
					if (((DataRowView)list.Items[i])["ID"].ToString().Trim() == employee)
						list.SelectedIndex = i;
				Ui.Click(form, "bAddChecked");
			};
		}

		/// <summary>
		/// Runs action while a timer answers each modal window it opens: drive gets one that is not a
		/// message box, message boxes are closed. Returns the message boxes' captions.
		/// </summary>
		static List<string> Answering(Action action, Action<Form> drive)
		{
			List<string> captions = new List<string>();
			List<Form> seen = new List<Form>();
			using (Timer timer = new Timer { Interval = 100 })
			{
				timer.Tick += delegate
				{
					// The open forms are copied first because closing one while enumerating
					// Application.OpenForms would change the collection.
					foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
					{
						// seen stops a form that is still open on a later tick from being driven
						// or closed a second time.
						if (!form.Modal || seen.Contains(form))
							continue;
						seen.Add(form);
						// A type name containing MessageBox marks a message box; with drive null,
						// every modal form is closed and its caption recorded.
						if (drive != null && !form.GetType().Name.Contains("MessageBox"))
						{
							drive(form);
							continue;
						}
						captions.Add(form.Text);
						form.Close();
					}
				};
				timer.Start();
				// action blocks in a modal loop, and the timer's ticks run inside that loop, which
				// is how the windows it opens get answered.
				action();
			}
			return captions;
		}
	}
}
