using System;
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
	/// The client's start (MainClass.Main's steps) behind the licence check, on the stand-in's TWO.
	/// </summary>
	public class ClientStartTests
	{

		[Fact]
		public void MainWindowOpensOnTheCompanyWithTheModuleFromItsSettings()
		{
			Db.Reset();
			// The company is set up for HR, as the setup's PickDB writes it.
			Db.Scalar("DELETE FROM ptosettings WHERE name = 'module'");
			Db.Scalar("INSERT INTO ptosettings (name, val) VALUES ('module', 'H')");

			// As Main: three connections through the GP helper, then the module from ptosettings.
			MainForm.Connection1 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.Connection2 = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.AlertConnection = GreatPlains.GetSqlConnection(Db.Server, Db.Company, Db.User, Db.Password);
			MainForm.UserName = Db.User;
			MainForm.DBCatalog = Db.Company;
			using (SqlCommand cmd = new SqlCommand("SELECT val FROM ptosettings WHERE name='module'", MainForm.Connection1))
				MainForm.SetIntegrationModuleFromString(cmd.ExecuteScalar().ToString());

			MainForm.settings = Licence.Passed();

			using (MainForm form = new MainForm("MENU", "False~" + Db.Server + "~" + Db.Company + "~" + Db.User + "~" + Db.Password + "~MENU"))
			{
				form.Show();
				Application.DoEvents();

				// MainForm_Load ran to its end and kept the window: the home screen names the HR
				// module's time codes.
				Assert.False(form.IsDisposed);
				Assert.True(form.Visible);
				Assert.Equal(IntegrationModule.HR, MainForm.Module);
				HomeIcon types = (HomeIcon)form.Controls["homeTypes"];
				Assert.Contains("which timecodes will reduce", types.Desc);
				Assert.Equal(Db.Company, MainForm.Connection1.Database);
			}
		}
	}
}
