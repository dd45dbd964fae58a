/*
 * Wizard page that installs the client into the chosen target directory. It copies a
 * version-specific project file, writes a path file naming two client executables, and records the
 * install under HKLM. WizSetupPage runs first and shows a disabled Finish button.
 * WizPerformPageAction then does the work in order, reading pack and installpath from the shared
 * MyState, and enables Finish only after every step succeeds. Any failure stops the sequence and
 * puts a message in the err label.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using Microsoft.Win32;
using Syvetix.WizardControl;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for ConfigureGP.
	/// </summary>
	public class ConfigureGP : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label overall;
		private System.Windows.Forms.Label status;
		private System.Windows.Forms.Label err;
		private System.Windows.Forms.ProgressBar prog;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConfigureGP()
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
			this.overall = new System.Windows.Forms.Label();
			this.status = new System.Windows.Forms.Label();
			this.err = new System.Windows.Forms.Label();
			this.prog = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// overall
			// 
			this.overall.Location = new System.Drawing.Point(8, 16);
			this.overall.Name = "overall";
			this.overall.Size = new System.Drawing.Size(384, 32);
			this.overall.TabIndex = 0;
			this.overall.Text = "Please wait while Professional PTO is installed into your Great Plains solution." +
				"";
			// 
			// status
			// 
			this.status.Location = new System.Drawing.Point(16, 64);
			this.status.Name = "status";
			this.status.Size = new System.Drawing.Size(240, 23);
			this.status.TabIndex = 2;
			this.status.Text = "Copying Components...";
			// 
			// err
			// 
			this.err.ForeColor = System.Drawing.Color.Red;
			this.err.Location = new System.Drawing.Point(24, 120);
			this.err.Name = "err";
			this.err.Size = new System.Drawing.Size(360, 56);
			this.err.TabIndex = 3;
			// 
			// prog
			// 
			this.prog.Location = new System.Drawing.Point(24, 96);
			this.prog.Name = "prog";
			this.prog.Size = new System.Drawing.Size(360, 16);
			this.prog.TabIndex = 4;
			// 
			// ConfigureGP
			// 
			this.Controls.Add(this.prog);
			this.Controls.Add(this.err);
			this.Controls.Add(this.status);
			this.Controls.Add(this.overall);
			this.WizDescription = "Configuring Great Plains";
			this.Name = "ConfigureGP";
			this.Size = new System.Drawing.Size(408, 304);
			this.WizTitle = "Professional PTO Client Installer";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Resets the page on each entry by clearing any earlier message and showing Finish
		/// disabled, so it cannot be pressed until WizPerformPageAction reaches its end.
		/// </summary>
		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			err.Text = "";
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.DisplayButtons = Syvetix.WizardControl.WizardButtonSets.StandardButtonsWithFinish;
			this.WizardControl.ChangeButton(Syvetix.WizardControl.WizardButton.Finish, new Syvetix.WizardControl.WizardButtonState(false));
		}

		public override void WizPerformPageAction(Syvetix.WizardControl.NavigationDirection nd)
		{
			MyState state = (MyState)this.State;
			// The bar reads 1 of 5 at the start and 2 once the files are written, then jumps
			// straight to 5 on success.
			prog.Maximum = 5;
			prog.Value = 1;
			// One trailing backslash is trimmed so names beginning with a backslash can be
			// appended, e.g. "C:\App\" becomes "C:\App" and the copy goes to "C:\App\ProPTO.cnk".
			string path = state.pack.installdir;
			//make sure the path doesn't end with a trailing slash
			if (path[path.Length-1] == '\\')
				path = path.Remove(path.Length-1, 1);
			//copy over the right VBA project
			try
			{
				string vbafilename=null;
				// Versions below 8 (e.g. 7.5) get ProPTO.cnk, and 8 and above get ProPTO8.cnk. The
				// copy overwrites any existing file and then resets its attributes to Normal.
				if (state.pack.version < 8)
					vbafilename = "\\ProPTO.cnk";
				else
					vbafilename = "\\ProPTO8.cnk";
				System.IO.File.Copy(state.installpath + vbafilename, path + vbafilename, true);
				System.IO.File.SetAttributes(path + vbafilename, FileAttributes.Normal);
                //now write the appropriate path file
                string pathfilename = "\\ProPTOPath.dat";
                // Attributes are reset before deleting so a read-only old path file can be
                // removed. Any failure here is ignored, leaving the write below to succeed or fail
                // on its own.
                try
                {
                    if (System.IO.File.Exists(path + pathfilename ))
                    {
                        System.IO.File.SetAttributes(path + pathfilename, System.IO.FileAttributes.Normal);
                        System.IO.File.Delete(path + pathfilename);
                    }
                }
                catch
                {
                }
                // Writes two lines, each a full path under installpath, one per executable.
                using (StreamWriter w = new StreamWriter(path + pathfilename))
                {
                    w.WriteLine(state.installpath + "\\PTOClient.exe");
                    w.WriteLine(state.installpath + "\\CenterControl.exe");
                }
		    }
			catch (Exception ex)
			{
				// A copy or write failure only shows the message and stops, so state.error is not
				// set and Finish stays disabled.
				err.ForeColor = System.Drawing.Color.Red;
				err.Text = "Error while copying components into Great Plains directory: " + ex.Message;
				this.Cursor = System.Windows.Forms.Cursors.Default;
				return;
			}
			prog.Value += 1;
			//register the installation in the registry
			try
			{
				// Stores InstallPath under the product key, then writes the package's name,
				// version, database type and directory under a subkey named by the package's
				// ToString. CreateSubKey opens keys that already exist, so a rerun overwrites
				// these values.
				RegistryKey rk = Registry.LocalMachine.CreateSubKey("Software\\Syvetix\\Professional PTO\\PTO Client");
				rk.SetValue("InstallPath", state.installpath);
			    rk = rk.CreateSubKey(state.pack.ToString());
			    rk.SetValue("Name", state.pack.name);
			    rk.SetValue("Version", state.pack.version);
			    rk.SetValue("DB", state.pack.db);
			    rk.SetValue("Directory", state.pack.installdir);
			}
			catch (Exception ex)
			{
				ex.ToString(); //throwaway
				err.ForeColor = System.Drawing.Color.Red;
				err.Text = "Error while registering components.  Please close, ensure that you have adequate permissions, and then attempt to reinstall.";
				this.Cursor = System.Windows.Forms.Cursors.Default;
				// A registry failure sets state.error, relabels Back as Close and disables Finish.
				state.error = true;
				this.WizardControl.ChangeButton(Syvetix.WizardControl.WizardButton.Back, new Syvetix.WizardControl.WizardButtonState(true, "Close"));
				this.WizButtonsDisableFinish();
				return;
			}
			//Return prog to full, show we're done
			prog.Value = prog.Maximum;
			this.Cursor = System.Windows.Forms.Cursors.Default;
			status.Text = "Finished";
			err.ForeColor = System.Drawing.Color.Black;
			this.WizardControl.ChangeButton(Syvetix.WizardControl.WizardButton.Finish, new Syvetix.WizardControl.WizardButtonState(true));
			err.Text = "Great Plains has been successfully configured.  Press 'Finish' to complete the Great Plains setup process.";
			state.error=false;
		}
	}
}
