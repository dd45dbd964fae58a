/*
 * Wizard page that lists target installations found in HKLM and stores the chosen one in the
 * shared MyState. Arriving via Next runs PackageSearch, which clears the list, scans five fixed
 * parent keys through AddPackagesFromParentKey and selects the first hit. Next stays disabled
 * until a Package is selected, either one from the scan or one entered in the packadder dialog.
 * Leaving the page copies the selected Package into MyState.pack.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Syvetix.WizardControl;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for LocatePackage.
	/// </summary>
	public class LocatePackage : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label InstallDirectory;
		private System.Windows.Forms.ListBox listpack;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public LocatePackage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.listpack = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.InstallDirectory = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(472, 56);
			this.label1.TabIndex = 0;
			this.label1.Text = "The following version(s) of Microsoft Great Plains were found on your computer.  " +
				"Please select the installation you wish to use, confirm its installation directo" +
				"ry, and press \'Next\' to continue.  If the version of Great Plains that you use is " +
				"not present in the list below, please use the \'Add Package\' button to enter the i" +
				"nformation manually.";
			// 
			// listpack
			// 
			this.listpack.Location = new System.Drawing.Point(8, 112);
			this.listpack.Name = "listpack";
			this.listpack.Size = new System.Drawing.Size(424, 82);
			this.listpack.TabIndex = 1;
			this.listpack.SelectedIndexChanged += new System.EventHandler(this.listpack_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.Color.Black;
			this.label2.Location = new System.Drawing.Point(8, 208);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(176, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Great Plains Installation Directory:";
			// 
			// InstallDirectory
			// 
			this.InstallDirectory.ForeColor = System.Drawing.Color.Black;
			this.InstallDirectory.Location = new System.Drawing.Point(32, 232);
			this.InstallDirectory.Name = "InstallDirectory";
			this.InstallDirectory.Size = new System.Drawing.Size(408, 40);
			this.InstallDirectory.TabIndex = 3;
			// 
			// button1
			// 
			this.button1.ForeColor = System.Drawing.Color.Black;
			this.button1.Location = new System.Drawing.Point(352, 88);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(80, 23);
			this.button1.TabIndex = 4;
			this.button1.Text = "Add Package";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// LocatePackage
			// 
			this.Controls.Add(this.button1);
			this.Controls.Add(this.InstallDirectory);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.listpack);
			this.Controls.Add(this.label1);
			this.WizDescription = "Confirm Great Plains Information";
			this.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.Name = "LocatePackage";
			this.WizTitle = "Professional PTO Client Installer";
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Only forward arrival triggers a rescan. Next is disabled first and is re-enabled by
		/// PackageSearch only if something is found.
		/// </summary>
		public override void WizPerformPageAction(Syvetix.WizardControl.NavigationDirection nd)
		{
			if (nd == NavigationDirection.Next)
			{
				WizButtonsDisableNext();
				PackageSearch();
			}
		}

		/// <summary>
		/// With no selection this returns false and leaves MyState.pack untouched.
		/// </summary>
		public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			if (listpack.SelectedItems.Count == 0)
				return false;
			MyState s = (MyState)this.State;
			s.pack = (Package)listpack.SelectedItem;
			return true;	
		}

		private void PackageSearch()
		{
			//search for any packages in the registry and populate the list box
			listpack.Items.Clear();
			Microsoft.Win32.RegistryKey localm = Microsoft.Win32.Registry.LocalMachine;

			//Great Plains
			AddPackagesFromParentKey(localm.OpenSubKey("SOFTWARE\\Microsoft\\Great Plains"));

			//Great Plains Dynamics
			AddPackagesFromParentKey(localm.OpenSubKey("SOFTWARE\\Microsoft\\Great Plains\\Dynamics"));

			//Great Plains eEnterprise
			AddPackagesFromParentKey(localm.OpenSubKey("SOFTWARE\\Microsoft\\Great Plains\\eEnterprise"));

			//Microsoft Business Solutions Great Plains
			AddPackagesFromParentKey(localm.OpenSubKey("SOFTWARE\\Microsoft\\Business Solutions\\Great Plains"));

			//Microsoft Business Solutions Dynamics
			AddPackagesFromParentKey(localm.OpenSubKey("SOFTWARE\\Microsoft\\Business Solutions\\Dynamics"));

			// Setting SelectedIndex to 0 also fires listpack_SelectedIndexChanged, which fills the
			// directory label.
			if (listpack.Items.Count > 0)
			{
				listpack.SelectedIndex = 0;
				WizButtonsEnableNext();
			}
			// Lets the list and buttons repaint before control returns.
			Application.DoEvents();
		}

		/// <summary>
		/// Reads each version subkey of one parent key and adds one Package per match. A null key,
		/// meaning the parent is absent, adds nothing, and an exception on one subkey skips only
		/// that subkey.
		/// </summary>
		private void AddPackagesFromParentKey(Microsoft.Win32.RegistryKey rk)
		{
			try
			{
				if (rk == null)
					return;
				foreach (string version in rk.GetSubKeyNames())
				{
					try
					{
						// These children are skipped here because PackageSearch scans each of them
						// as a parent of its own.
						if (version == "Dynamics" || version == "eEnterprise")
							continue;
						decimal vers;
						Microsoft.Win32.RegistryKey inst = rk.OpenSubKey(version + "\\Install");
						// A numeric name with an Install subkey, e.g. "9.0", becomes version 9.0,
						// with AppPath and DatabaseType read from Install. Names below 7 fall
						// through to the cases below.
						if (inst != null && decimal.TryParse(version, out vers))
						{
							if (vers >= 7.0m)
							{
								string instpath = inst.GetValue("AppPath").ToString();
								listpack.Items.Add(new Package("Great Plains", vers, instpath, (string)inst.GetValue("DatabaseType")));
								continue;
							}
						}
						// A DEFAULT subkey is treated as version 9, with AppPath read from
						// DEFAULT\SETUP.
						if (version == "DEFAULT")
						{
							string instpath = rk.OpenSubKey(version + "\\SETUP").GetValue("AppPath").ToString();
							listpack.Items.Add(new Package("Great Plains", 9, instpath, null));
							continue;
						}
						//handle special case with Great Plains 10
						if (version.StartsWith("10"))
						{
							// Reached for names such as "10.0" that have no Install subkey. The
							// path comes from the nested DEFAULT\SETUP key.
							string instpath = rk.OpenSubKey(version + "\\DEFAULT\\SETUP").GetValue("AppPath").ToString();
							listpack.Items.Add(new Package("GreatPlains", 10, instpath, null));
							continue;
						}
                        // "v11.0" fails the decimal parse, so it is matched by name instead. Its
                        // path is read from a fixed 1033 subkey, and a missing key is ignored.
                        if (version == "v11.0")
                        {
                            try
                            {
                                string instpath = rk.OpenSubKey("v11.0\\1033\\DEFAULT\\SETUP").GetValue("AppPath").ToString();
                                listpack.Items.Add(new Package("GP2010", 11, instpath, null));
                            }
                            catch { }
                        }
					}
					catch {}
				}
			}
			catch {}
		}
		/// <summary>
		/// The label is cleared first, so a null selection leaves it blank and returns without
		/// changing Next.
		/// </summary>
		private void listpack_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			InstallDirectory.Text = "";
			Package p = (Package)listpack.SelectedItem;
			if (p == null)
				return;
			InstallDirectory.Text = p.installdir;
			if (listpack.SelectedItems.Count > 0)
				WizButtonsEnableNext();
			else
				WizButtonsDisableNext();
		}

		/// <summary>
		/// Shows the manual-entry dialog modally and appends a non-null selpack. The last item is
		/// selected either way, which refreshes the label and Next through
		/// listpack_SelectedIndexChanged.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
            packadder pack = new packadder();
			pack.ShowDialog();
			if (pack.selpack != null)
				listpack.Items.Add(pack.selpack);
			if (listpack.Items.Count > 0)
				listpack.SelectedIndex = listpack.Items.Count-1;
		}
	}
}
