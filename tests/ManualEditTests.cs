using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;
using Syvetix;
using Syvetix.ProPTO;
using Syvetix.ProPTO.com.syvetix.www;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// Manually Edit PTO Amounts (MainForm's homeManual tile): ManuallyEdit's grid of balances,
	/// the edit comments and SaveEdits, behind the licence check on the stand-in's TWO.
	/// </summary>
	public class ManualEditTests
	{
		public ManualEditTests()
		{
			Db.Reset();
			Db.Scalar("insert into PTOEMPAV (EMPLOYID, VAC, SICK) values ('ACKE0001', 40, 10), ('BARR0002', 20, 5)");
			MainForm.Connection1 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.Connection2 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.UserName = Db.User;
			MainForm.DBCatalog = Db.Company;
			MainForm.Module = IntegrationModule.Payroll;
			MainForm.settings = Licence.Passed();
		}

		/// <summary>
		/// Runs the action while a timer answers each modal dialog it opens with the given answer.
		/// </summary>
		static void WithDialogs(Action action, Action<Form> answer)
		{
			using (Timer timer = new Timer { Interval = 100 })
			{
				timer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms)
					{
						if (open.Modal)
						{
							answer(open);
							break;
						}
					}
				};
				timer.Start();
				action();
			}
		}

		/// <summary>Types a value into an employee's balance cell and leaves it, as a user does.</summary>
		static void Edit(DataGridView grid, string empid, string column, string text)
		{
			int row = 0;
			while (grid.Rows[row].Cells[0].Value.ToString().Trim() != empid)
				row++;
			int col = 0;
			while (grid.Columns[col].DataPropertyName != column)
				col++;
			grid.CurrentCell = grid[col, row];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.CurrentCell = grid[0, row];
			Application.DoEvents();
		}

		/// <summary>Answers the comment dialog, keeping the comment for the following edits.</summary>
		static void Comment(Form dialog)
		{
			Ui.Find<TextBox>(dialog, "txtComment").Text = "Hours found in the old system";
			Ui.Find<CheckBox>(dialog, "ckLock").Checked = true;
			Ui.Click(dialog, "bOK");
		}


		[Fact]
		public void EditsAreSavedWithHistoryAndComment()
		{
			Db.Scalar("insert into ptosettings values ('EditCommentsOn', 'True')");
			using (ManuallyEdit form = new ManuallyEdit())
			{
				form.Show();
				Application.DoEvents();
				DataGridView grid = Ui.Find<DataGridView>(form, "gridvEdit");
				// The first edit asks for a comment, kept for the next one.
				WithDialogs(() =>
				{
					Edit(grid, "ACKE0001", "VAC", "48");
					Edit(grid, "BARR0002", "SICK", "2.5");
				}, Comment);
				// A filter with a wildcard in it that hides every row, then Save and close.
				Ui.Find<TextBox>(form, "txtFilter").Text = "Z*z";
				Assert.Equal(0, grid.Rows.Count);
				WithDialogs(() => Ui.Call(form, "menuSave_Click", null, null), dialog => Ui.Click(dialog, "bSave"));
				Assert.DoesNotContain("*", form.Text);
				form.Close();
			}
			Assert.Equal(new[] { "ACKE0001 48 10", "BARR0002 20 2.5" }, Db.Rows("select EMPLOYID, VAC, SICK from PTOEMPAV order by EMPLOYID"));
			Assert.Equal(new[] { "ACKE0001 VAC 8 48 sa Hours found in the old system", "BARR0002 SICK -2.5 2.5 sa Hours found in the old system" },
				Db.Rows("select h.empid, h.ptotypeid, h.hours, h.hoursbalance, h.userid, c.comment from ptotransactionhistory h " +
					"left join ptoeditcomments c on c.transactionid = h.transactionid where h.transtype = 'PTOEdit' order by h.empid"));
		}

		[Fact]
		public void SavingUpdatesTheMappedCardColumnsInHundredths()
		{
			// An HR company: vacation goes to the HR time code too.
			Db.Scalar("insert into ptosettings values ('module', 'H')");
			MainForm.Module = IntegrationModule.HR;
			using (ManuallyEdit form = new ManuallyEdit())
			{
				form.Show();
				Application.DoEvents();
				Edit(Ui.Find<DataGridView>(form, "gridvEdit"), "ACKE0001", "VAC", "48.25");
				WithDialogs(() => Ui.Call(form, "menuSave_Click", null, null), dialog =>
				{
					Ui.Find<CheckBox>(dialog, "ckSaveToCards").Checked = true;
					Ui.Find<ComboBox>(dialog, "cbVacationUpdate").Text = "VAC";
					Ui.Find<ComboBox>(dialog, "cbSickUpdate").Text = "SICK";
					Ui.Click(dialog, "bSave");
				});
			}
			// Employees with balances get them in hundredths of hours; the others keep theirs.
			Assert.Equal(new[] { "ACKE0001 4825 1000", "BARR0002 2000 500", "CHEN0003 4000 1600" },
				Db.Rows("select EMPLOYID, VACAVLBL, SIKTIMAV from UPR00100 where EMPLOYID < 'D' order by EMPLOYID"));
			Assert.Equal(new[] { "ACKE0001 4825", "BARR0002 2000", "CHEN0003 4000" },
				Db.Rows("select EMPID_I, HOURSAVAILABLE_I from TATM1030 where TIMECODE_I = 'VAC' and EMPID_I < 'D' order by EMPID_I"));
		}

		[Fact]
		public void AnEmployeeWithoutBalancesGetsARowAndOneHistoryRow()
		{
			Db.Scalar("insert into ptosettings values ('EditCommentsOn', 'True')");
			using (ManuallyEdit form = new ManuallyEdit())
			{
				form.Show();
				Application.DoEvents();
				WithDialogs(() => Edit(Ui.Find<DataGridView>(form, "gridvEdit"), "CHEN0003", "SICK", "16"), Comment);
				WithDialogs(() => Ui.Call(form, "menuSave_Click", null, null), dialog => Ui.Click(dialog, "bSave"));
			}
			// SaveEdits writes the history row itself and the comment goes with it; ptoupdatepto
			// then adds the balance row and no second history row.
			Assert.Equal(new[] { "CHEN0003 0 16" }, Db.Rows("select EMPLOYID, VAC, SICK from PTOEMPAV where EMPLOYID = 'CHEN0003'"));
			Assert.Equal(new[] { "CHEN0003 SICK 16 16 sa Hours found in the old system" },
				Db.Rows("select h.empid, h.ptotypeid, h.hours, h.hoursbalance, h.userid, c.comment from ptotransactionhistory h " +
					"left join ptoeditcomments c on c.transactionid = h.transactionid"));
		}

		[Fact]
		public void NotANumberIsRefused()
		{
			using (ManuallyEdit form = new ManuallyEdit())
			{
				form.Show();
				Application.DoEvents();
				DataGridView grid = Ui.Find<DataGridView>(form, "gridvEdit");
				Edit(grid, "ACKE0001", "VAC", "forty");

				// The grid keeps the cell in edit until the text is a number; nothing is recorded.
				Assert.True(grid.IsCurrentCellInEditMode);
				Assert.Equal("VAC", grid.Columns[grid.CurrentCell.ColumnIndex].DataPropertyName);
				Assert.Equal(40m, (decimal)((System.Data.DataRowView)grid.CurrentRow.DataBoundItem)["VAC"]);
				Assert.Empty(Ui.Field<System.Collections.ArrayList>(form, "changedCells"));
				Assert.DoesNotContain("*", form.Text);
			}
		}
	}
}
