using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Syvetix.ProPTO;
using Syvetix.WizardControl;
using Syvetix.WizardControl.WizardFactories;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The setup job behind the key check: the state KeyandServer leaves, then PickDB, LocatePackage
	/// and ConfigureGP as ProPTOCustom hosts them; then the uninstall.
	/// </summary>
	public class SetupTests
	{
		[Fact]
		public void PickDbLoadsTheScriptConfigureGpSetsUpTheGpFolderAndUninstallRemovesTheAddOnsFiles()
		{
			// The table is dropped so that the module value checked after bProcess can only come
			// from the script PickDB runs.
			Db.Reset();
			Db.Scalar("DROP TABLE ptosettings");
			string installDir = Path.GetDirectoryName(typeof(SetupTests).Assembly.Location);
			string gpDir = Path.Combine(Path.GetTempPath(), "gp-standin");
			// The GP folder starts absent, so the files checked later can only come from
			// ConfigureGP.
			if (Directory.Exists(gpDir))
				Directory.Delete(gpDir, true);
			// Waits for GPInstall.exe to exit so the folder exists before LocatePackage shows it.
			using (Process p = Process.Start(new ProcessStartInfo("mono", "GPInstall.exe \"" + gpDir + "\"") { WorkingDirectory = installDir, UseShellExecute = false }))
				p.WaitForExit();

			MyState state = new MyState { installpath = installDir, server = Db.Server, password = Db.Password };
			state.databases.Add(Db.Company);
			DefaultWizardFactory factory = new DefaultWizardFactory(state);
			factory.AddRange(new WizardPage[] { new PickDB(), new LocatePackage(), new ConfigureGP() });
			using (Form host = new Form())
			{
				WizardControl wc = new WizardControl(factory) { Dock = DockStyle.Fill };
				host.Controls.Add(wc);
				host.Show();

				// Index 0 is Db.Company, the only database added to the state.
				Ui.Find<CheckedListBox>(host, "lbxGPDatabases").SetItemChecked(0, true);
				Ui.Find<RadioButton>(host, "rbHR").Checked = true;
				Ui.Click(host, "bProcess");
				Assert.False(state.failed, Ui.Find<TextBox>(host, "err").Text);
				Assert.Equal("H", Db.Scalar("select val from ptosettings where name = 'module'"));

				Ui.Click(host, "btnNext");
				Assert.Equal(gpDir, Ui.Find<Label>(host, "InstallDirectory").Text);
				Ui.Click(host, "btnNext");
				Assert.False(state.error, Ui.Find<Label>(host, "err").Text);
				Assert.True(File.Exists(Path.Combine(gpDir, "ProPTO8.cnk")));
				// The expected paths use a literal backslash because that is how the file is
				// compared here.
				Assert.Equal(new[] { installDir + "\\PTOClient.exe", installDir + "\\CenterControl.exe" }, File.ReadAllLines(Path.Combine(gpDir, "ProPTOPath.dat")));
			}

			// The installer's Uninstall, as InstallUtil /u runs it, finds the files whatever their case.
			new CustomInstaller().Uninstall(new Hashtable());
			// Uninstall must remove both files ConfigureGP wrote into the GP folder.
			Assert.False(File.Exists(Path.Combine(gpDir, "ProPTO8.cnk")));
			Assert.False(File.Exists(Path.Combine(gpDir, "ProPTOPath.dat")));
		}
	}
}
