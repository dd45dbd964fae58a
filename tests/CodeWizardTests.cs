using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Syvetix;
using Syvetix.ProPTO;
using Syvetix.WizardControl;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The Create or Edit a PTO Code job: the CreateEditCode wizard (CreateFactory's pages) driven in
	/// code on the stand-in's sample company, behind the licence check, as the Code tile opens it.
	/// </summary>
	public class CodeWizardTests : IDisposable
	{
		CreateEditCode form;
		WizardControl wizard;
		/// <summary>
		/// Page names in the order visited. Open adds the first page, Next adds one and Back
		/// removes one, so Path can be compared with the expected route at the end.
		/// </summary>
		readonly ArrayList path = new ArrayList();

		void Open(string module)
		{
			Db.Reset();
			// The row is deleted first so exactly one module setting exists before the form is
			// built.
			Db.Scalar("DELETE FROM ptosettings WHERE name = 'module'");
			Db.Scalar("INSERT INTO ptosettings (name, val) VALUES ('module', @m)", new SqlParameter("@m", module));
			MainForm.Connection1 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.Connection2 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.SetIntegrationModuleFromString(module);
			form = new CreateEditCode();
			wizard = Ui.Field<WizardControl>(form, "wizcon");
			form.Show();
			// Lets the messages queued by Show run before the first page is read.
			Application.DoEvents();
			path.Add(Page.Name);
		}

		public void Dispose()
		{
			form.Dispose();
		}

		WizardPage Page
		{
			// The wizard's current page, read from its field named current. It changes only when a
			// wizard button is handled.
			get { return Ui.Field<WizardPage>(wizard, "current"); }
		}

		T Get<T>(string name) where T : Control
		{
			return Ui.Find<T>(Page, name);
		}

		string Error
		{
			get
			{
				// The search includes child controls. The result is null when the page has no
				// laberr.
				Control[] err = Page.Controls.Find("laberr", true);
				return err.Length > 0 ? err[0].Text : null;
			}
		}

		/// <summary>Clicks a wizard button; a message box it opens is closed and fails the test.</summary>
		void Press(string button)
		{
			string box = null;
			// Closing the box from the timer lets the click return. The test fails only after
			// that, so the wizard is not left blocked.
			WithDialog(() => Ui.Click(wizard, button), d => { box = d.Text; d.Close(); });
			Assert.True(box == null, "a message box opened: " + box);
		}

		void Next()
		{
			string before = Page.Name;
			Press("btnNext");
			// A refused Next leaves the same page, and its error label explains why in the failure
			// message.
			Assert.True(Page.Name != before, "Next refused on " + before + ": " + Error);
			path.Add(Page.Name);
		}

		void Back()
		{
			Press("btnPrev");
			// Needs at least two entries. Going Back from the first page would empty the list and
			// make the index -1.
			path.RemoveAt(path.Count - 1);
			Assert.Equal(path[path.Count - 1], Page.Name);
		}

		string Path
		{
			// Every entry must be a string, or the typed ToArray throws.
			get { return string.Join(" ", (string[])path.ToArray(typeof(string))); }
		}

		/// <summary>Runs a step that opens a modal dialog, handling the dialog from a timer.</summary>
		static void WithDialog(Action open, Action<Form> handle)
		{
			// A Windows Forms timer ticks only while a message loop runs, so here it runs inside
			// the dialog's modal loop and checks every 100 ms.
			Timer t = new Timer { Interval = 100 };
			t.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.Modal)
					{
						// Stopped before handling so the handler runs once, for the first modal
						// form found.
						t.Stop();
						handle(f);
						return;
					}
				}
			};
			t.Start();
			// If open never shows a modal form, handle never runs, and the timer is disposed
			// either way.
			try { open(); }
			finally { t.Dispose(); }
		}

		void General(string id, string description, string typeid)
		{
			Get<TextBox>("txtCode").Text = id;
			Get<TextBox>("txtDesc").Text = description;
			Get<ComboBox>("cbTypes").SelectedValue = typeid;
			Next();
		}

		void RuleType(string name)
		{
			Get<ComboBox>("cbRuleType").SelectedItem = name;
			Next();
		}

		/// <summary>Types the rule sentences' blanks; each filled sentence adds an empty one below.</summary>
		void Sentences(params string[][] rows)
		{
			for (int i = 0; i < rows.Length; i++)
			{
				// The sentence is fetched again on each row because filling one adds another to
				// the list.
				SentenceControl sc = Get<SentencesControl>("sentencesControl1").Sentences[i];
				int n = 0;
				foreach (Control c in sc.Controls)
				{
					// TextBoxes are filled in control order. A row needs at least as many values
					// as the sentence has boxes, or the index overflows.
					if (c is TextBox)
						c.Text = rows[i][n++];
				}
			}
			Next();
		}

		RateControl Rate(int i)
		{
			Control pan = Get<Panel>("panSentences");
			// Counts from the end of the panel, so i = 0 is the last control. With 3 controls,
			// Rate(0) is Controls[2] and Rate(1) is Controls[1].
			return (RateControl)pan.Controls[pan.Controls.Count - 1 - i];
		}

		/// <summary>A Part2 page: the span worked and, per group, the hours earned for it.</summary>
		void Rates(string spanNum, string spanUnit, params string[] earn)
		{
			Get<TextBox>("txtspannum").Text = spanNum;
			Get<ComboBox>("cbSpanUnits").SelectedItem = spanUnit;
			for (int i = 0; i < earn.Length; i++)
			{
				Ui.Find<TextBox>(Rate(i), "tbEarnAmount1").Text = earn[i];
				// Setting Text does not raise Leave, so the handler is called directly to take the
				// amount.
				Ui.Call(Rate(i), "tbEarnAmount1_Leave", null, EventArgs.Empty);
				Ui.Find<ComboBox>(Rate(i), "cbEarnSpan1").SelectedItem = "Hours";
			}
			Next();
		}

		static void Pick(ListBox list, string id)
		{
			foreach (object o in list.Items)
				if (((EmpListItem)o).ID == id)
					list.SelectedItem = o;
		}

		/// <summary>RulesSummary, the earning pay or time code, full-time employees, on to AdditionalDetails.</summary>
		void Associations(string workcode)
		{
			// RulesSummary to CodeAssociation, then EmployeeTypes, then AdditionalDetails, where
			// the caller carries on.
			Next();
			if (workcode != null)
			{
				Pick(Get<ListBox>("listNotApplied"), workcode);
				Ui.Click(Page, "bAdd");
			}
			Next();
			// The first employee type not yet applied. The tests expect it to have emptypeid 1.
			Get<ListBox>("listNotApplied").SelectedIndex = 0;
			Ui.Click(Page, "bAdd");
			Next();
		}

		/// <summary>A lookup (DGLookup) of AssociateEmps, for classes or employees, picking one row.</summary>
		void Lookup(string handler, string id)
		{
			WithDialog(() => Ui.Call(Page, handler, null, EventArgs.Empty), d =>
			{
				DataGrid g = Ui.Find<DataGrid>(d, "grid");
				DataTable dt = (DataTable)g.DataSource;
				for (int i = 0; i < dt.Rows.Count; i++)
					if (dt.Rows[i][0].ToString().Trim() == id)
						g.Select(i);
				Ui.Click(d, "bOK");
			});
		}

		void Finish()
		{
			Press("btnFinish");
			// A finished wizard closes its form.
			Assert.False(form.Visible);
		}

		[Fact]
		public void CreatesARateCodeForAClass()
		{
			Open("P");
			General("RT1", "Rate code", "VAC");
			RuleType("Rate Based");
			Get<ComboBox>("cbRuleRate1").SelectedItem = "Hours/Week";
			Sentences(new[] { "0", "30" }, new[] { "30", "60" });
			Rates("1", "Hours", "0.05", "0.08");
			Associations("HOUR");
			// AdditionalDetails to AssociateEmps, and after the lookup on to InitAccrue.
			Next();
			Lookup("picClasses_Click", "HOURLY");
			Next();
			Get<RadioButton>("radYes").Checked = true;
			Get<TextBox>("txtAmt").Text = "8";
			Get<TextBox>("txtUnit").Text = "1";
			Finish();

			Assert.Equal("GeneralSetup NewRuleType NewRateCode NewRateCodePart2 RulesSummary CodeAssociation EmployeeTypes AdditionalDetails AssociateEmps InitAccrue", Path);
			Code c = Code.GetCodeFromDB("RT1");
			Assert.Equal("Rate code", c.Description);
			Assert.Equal("VAC", c.TypeId);
			Assert.Equal("RATE", c.RuleTypeId);
			Assert.Equal(2, c.Schedules.Count);
			Schedule s = (Schedule)c.Schedules[1];
			// The second sentence, 30 to 60 hours a week. Its earn amount comes from the Rates
			// call, and the second amount and span come from the span 1 Hours.
			Assert.Equal(new object[] { 30m, 60m, "HPW", 0.08m, "hours", 1m, "hours" }, new object[] { s.RuleAmount1, s.RuleAmount2, s.RuleRate1, s.EarnAmount1, s.EarnSpan1, s.EarnAmount2, s.EarnSpan2 });
			Assert.Equal(new object[] { "HOUR" }, c.PayCodes.ToArray());
			Assert.Equal("HOURLY", ((EmpListItem)c.EmpClasses[0]).ID.Trim());
			Assert.Empty(c.Emps);
			Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM ptoemptypecodes WHERE codeid='RT1' AND emptypeid=1"));
			Assert.Equal(8m, Db.Scalar("SELECT hours FROM ptoinitaccrue WHERE ptocodeid='RT1' AND span='HOURS'"));
		}

		[Fact]
		public void ConstantCodeHasOneRuleSentence()
		{
			Open("P");
			General("CN1", "Constant", "SICK");
			RuleType("Constant Accrual");
			ConstControl cc = (ConstControl)Get<Panel>("panSentences").Controls[0];
			Ui.Find<TextBox>(cc, "tbEarnAmount1").Text = "4";
			Ui.Find<TextBox>(cc, "tbEarnAmount2").Text = "1";
			Ui.Call(cc, "tbEarnAmount1_Leave", null, EventArgs.Empty);
			Ui.Find<ComboBox>(cc, "cbEarnSpan2").SelectedItem = "Month End";
			Next();
			// Back to the sentence and on again keeps its spans.
			Back();
			Next();
			Assert.Contains("earn 4 Hours for every 1 Month End worked.", Ui.Find<Panel>(Page, "panrules").Controls[0].Text);
			Associations("SALY");
			Next();
			Next();
			Finish();

			Assert.Equal("GeneralSetup NewRuleType NewConstCode RulesSummary CodeAssociation EmployeeTypes AdditionalDetails AssociateEmps InitAccrue", Path);
			Schedule s = (Schedule)Code.GetCodeFromDB("CN1").Schedules[0];
			Assert.Equal("CONST", Db.Scalar("SELECT scheduleid FROM ptoschedules WHERE codeid='CN1'"));
			Assert.Equal(new object[] { 4m, 1m, "monend" }, new object[] { s.EarnAmount1, s.EarnAmount2, s.EarnSpan2 });
		}

		[Fact]
		public void YearsOfExperienceCodeGroupsByYearsWithTheCompany()
		{
			Open("P");
			General("YR1", "Seniority", "VAC");
			RuleType("Years of Experience");
			Sentences(new[] { "0", "1" }, new[] { "1", "5" });
			Rates("2", "Weeks", "1.5", "3");
			// Back to the rates and on again keeps them as they were.
			Back();
			Next();
			Associations("HOUR");
			Next();
			Next();
			Finish();

			Assert.Equal("GeneralSetup NewRuleType NewYOPCode NewYOPCodePart2 RulesSummary CodeAssociation EmployeeTypes AdditionalDetails AssociateEmps InitAccrue", Path);
			// Each schedule id joins a sentence's two bounds with a dot. Sentence 0 to 1 gives
			// '0.1 YRS' and 1 to 5 gives '1.5 YRS'.
			Assert.Equal(2, Db.Scalar("SELECT COUNT(*) FROM ptoschedules WHERE codeid='YR1' AND scheduleid IN ('0.1 YRS', '1.5 YRS') AND earnamount2=2 AND earnspan2='WEEKS'"));
			Assert.Equal(3m, ((Schedule)Code.GetCodeFromDB("YR1").Schedules[1]).EarnAmount1);
		}

		[Fact]
		public void AverageRateCodeOnHrTimeCodes()
		{
			Open("H");
			General("AV1", "Average", "PER");
			RuleType("Average Rate Accrual");
			Get<ComboBox>("cbRuleRate1").SelectedItem = "Hours/Week";
			Get<TextBox>("txtRuleAmount3").Text = "12";
			Get<ComboBox>("cbRuleSpan1").SelectedItem = "Weeks";
			Sentences(new[] { "0", "20" }, new[] { "20", "40" });
			Rates("1", "Hours", "0.02", "0.04");
			Associations("PERS");
			// The code starts on a custom HR date (EX010130's DATE1_I, labelled in DYNAMICS).
			ComboBox start = Get<ComboBox>("cbStartDateID");
			start.SelectedItem = start.Items.Cast<object>().First(o => o.ToString().Trim() == "Last Review");
			Next();
			Next();
			Finish();

			Assert.Equal("GeneralSetup NewRuleType NewAvgCode NewAvgCodePart2 RulesSummary CodeAssociation EmployeeTypes AdditionalDetails AssociateEmps InitAccrue", Path);
			// Built from the first sentence, 0 to 20 at Hours/Week, averaged over 12 Weeks.
			Assert.Equal("0.20 HPW OVER 12 WEEKS", Db.Scalar("SELECT scheduleid FROM ptoschedules WHERE codeid='AV1' AND earnamount1=0.02"));
			Code c = Code.GetCodeFromDB("AV1");
			Assert.Equal(new object[] { "PERS", "DATE1_I" }, new object[] { c.PayCodes[0], c.StartDateId });
		}

		[Fact]
		public void EditingACodeShowsWhatWasSavedAndSavesTheChanges()
		{
			Open("P");
			// A years-of-experience code saved earlier, for hourly employees, with a first grant.
			Db.Scalar("INSERT INTO ptocodes (codeid, description, typeid, ruletypeid, startdateid, startmodifier, usestartmodifier, hoursperday, isincremental, " +
				"customstartdate, startdateinstance, enddateid, customenddate, enddateinstance, future1, prorateminimum) VALUES " +
				"('ED1', 'Edit me', 'VAC', 'YRSXP', 'ADJHIR', 30, -1, 7.5, 1, '2020-01-01', 0, 'HIRE', '2020-01-01', 99, '120', '0')");
			Db.Scalar("INSERT INTO ptoschedules (codeid, scheduleid, ruletypeid, ruleamount1, ruleamount2, earnamount1, earnamount2, earnspan1, earnspan2) VALUES " +
				"('ED1', '0.2 YRS', 'YRSXP', 0, 2, 1.5, 2, 'HOURS', 'WEEKS'), ('ED1', '2.10 YRS', 'YRSXP', 2, 10, 3, 2, 'HOURS', 'WEEKS')");
			Db.Scalar("INSERT INTO ptoeligibleworkcodes (ptocodeid, workcode) VALUES ('ED1', 'HOUR')");
			Db.Scalar("INSERT INTO ptoempclasscodes (empclassid, codeid) VALUES ('HOURLY', 'ED1')");
			Db.Scalar("INSERT INTO ptoemptypecodes (emptypeid, codeid) VALUES (1, 'ED1')");
			Db.Scalar("INSERT INTO ptoinitaccrue (ptocodeid, unit, span, hours) VALUES ('ED1', 1, 'DAYS', 8)");
			// The code list was filled when the form opened, so it is refilled to include ED1.
			Ui.Call(Page, "FillUpCodes");

			// Choosing an existing code skips NewRuleType and the first rule page, as the path
			// checked at the end shows.
			Get<RadioButton>("radexist").Checked = true;
			Get<ListBox>("listExisting").SelectedValue = "ED1";
			Next();
			// The saved rates, then the first group's raised.
			Assert.Equal(2m, decimal.Parse(Get<TextBox>("txtspannum").Text));
			Assert.Equal("Weeks", Get<ComboBox>("cbSpanUnits").Text);
			Assert.Equal("1.5", Ui.Find<TextBox>(Rate(0), "tbEarnAmount1").Text);
			Assert.Equal("Hours", Ui.Find<ComboBox>(Rate(1), "cbEarnSpan1").Text);
			Ui.Find<TextBox>(Rate(0), "tbEarnAmount1").Text = "2";
			Ui.Call(Rate(0), "tbEarnAmount1_Leave", null, EventArgs.Empty);
			Next();
			Next();
			Assert.Equal(new[] { "HOUR" }, Get<ListBox>("listApplied").Items.Cast<EmpListItem>().Select(e => e.ID).ToArray());
			Pick(Get<ListBox>("listNotApplied"), "OVTM");
			Ui.Click(Page, "bAdd");
			Next();
			// Only the employee type saved with ED1 is applied.
			Assert.Single(Get<ListBox>("listApplied").Items);
			Next();
			Assert.Equal("adjusted hire date", Get<ComboBox>("cbStartDateID").Text);
			Assert.True(Get<CheckBox>("chkUseYear").Checked);
			Assert.Equal("120", Get<TextBox>("txtMaxHours").Text);
			Assert.True(Get<RadioButton>("radIncrementalOn").Checked);
			Next();
			Assert.Equal("HOURLY", Get<ListBox>("empClassList").Text.Trim());
			Lookup("picEmps_Click", "ACKE0001");
			// Excluded employees of the code's classes: the first is excluded.
			WithDialog(() => Ui.Call(Page, "linkExclude_LinkClicked", null, null), d =>
			{
				DataGrid g = Ui.Find<DataGrid>(d, "dgEmps");
				// Sets the first cell of the first row, which excludes that employee.
				g[0, 0] = 1;
				Ui.Click(d, "btnOk");
			});
			Next();
			Assert.True(Get<RadioButton>("radYes").Checked);
			Assert.Equal("Days", Get<ComboBox>("cbSpan").Text);
			Get<TextBox>("txtAmt").Text = "16";
			Finish();

			Assert.Equal("GeneralSetup NewYOPCodePart2 RulesSummary CodeAssociation EmployeeTypes AdditionalDetails AssociateEmps InitAccrue", Path);
			Code c = Code.GetCodeFromDB("ED1");
			Assert.Equal(new object[] { 2, 2m, 3m, "Edit me", "ADJHIR", -1, 7.5m, true, "120" },
				new object[] { c.Schedules.Count, ((Schedule)c.Schedules[0]).EarnAmount1, ((Schedule)c.Schedules[1]).EarnAmount1, c.Description, c.StartDateId, c.UseStartModifier, c.HoursPerDay, c.IsIncremental, c.Future1 });
			Assert.Equal(new object[] { "HOUR", "OVTM" }, c.PayCodes.ToArray().OrderBy(o => o).ToArray());
			Assert.Equal("ACKE0001 Roger Acker", ((EmpListItem)c.Emps[0]).ID.Trim() + " " + ((EmpListItem)c.Emps[0]).Name);
			Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM ptoemptypecodes WHERE codeid='ED1'"));
			Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM ptoexcludedemps WHERE codeid='ED1'"));
			Assert.Equal(16m, Db.Scalar("SELECT hours FROM ptoinitaccrue WHERE ptocodeid='ED1' AND span='DAYS'"));
		}

		[Fact]
		public void GeneralSetupRefusesANewCodeWithoutAnId()
		{
			Open("P");
			Get<TextBox>("txtDesc").Text = "No id";
			Press("btnNext");

			Assert.Equal("GeneralSetup", Page.Name);
			Assert.Equal("You must fill in the Code ID and the Description when creating a new PTO Code.", Error);
			// A refused first page leaves the state without a code, and nothing is written.
			Assert.Null(((CreateState)Ui.Field<WizardState>(wizard, "state")).TheCode);
			Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM ptocodes"));
		}
	}
}
