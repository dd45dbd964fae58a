/*
 * Installer hooks for the PTO components. Install writes an updater folder under the machine-wide
 * Software\Syvetix key, then runs the ProPTOCustom form with the dir parameter and turns any
 * failure into an InstallException. Uninstall walks each client subkey and deletes the propto*
 * files in that subkey's Directory. It strips the component's entries from that folder's
 * Dynamics.set through CleanSetFile, then deletes the client key tree.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;

namespace Syvetix.ProPTO
{
	[RunInstaller(true)]
	public class CustomInstaller : System.Configuration.Install.Installer
	{
		public override void Install(IDictionary stateSaver)
		{
			// Any exception in this block, including the InstallException thrown below, is
			// rethrown as an InstallException, so base.Install runs only when none occurs.
			try
			{
                // write the updater path to the shared registry key
                try 
			    {
			        // Registry errors are swallowed, so a failed write of the updater path never
			        // stops the install.
			        RegistryKey rk = Registry.LocalMachine.CreateSubKey("Software\\Syvetix");
        			
			        rk.SetValue( "UpdaterPath", Environment.GetFolderPath( Environment.SpecialFolder.ProgramFiles ) + "\\Syvetix Software\\Syvetix Updater" );
				}
			    catch 
			    {

                }
				
				string dir = Context.Parameters["dir"];
				
				ProPTOCustom Form1 = new ProPTOCustom(dir);
				// Blocks until the form closes; only then is its failed flag read.
				Application.Run ( Form1 );

				if(Form1.failed)
				{
					throw new InstallException("The installation of Professional PTO Components into Great Plains has failed.");								
				}
			}
			catch(Exception value)
			{
				// An InstallException here means the form reported failure; any other exception is
				// reported as a cancellation.
				if(value is InstallException)
				{
					throw new InstallException("The installation of Professional PTO Components into Great Plains has failed.");								
				}
				else
				{
		            throw new InstallException("The installation of Professional PTO Components into Great Plains was cancelled.");					
				}
			}
		    base.Install(stateSaver);
		}

		public override void Uninstall(IDictionary savedState)
		{
			try
			{
				//for each installed program
				// delete the files
				// remove the section from the Dynamics.set file
				RegistryKey rkapp = Registry.LocalMachine.OpenSubKey(@"Software\Syvetix\Professional PTO\PTO Client");
				// If the client key is absent, rkapp is null and the throw lands in the outer
				// catch, which still lets base.Uninstall run.
				string[] names = rkapp.GetSubKeyNames();
				foreach(string name in names)
				{
					string path = (string)rkapp.OpenSubKey(name).GetValue("Directory");
					if(Directory.Exists(path))
					{
						// Matches file names that start with propto in any letter case.
						string[] files = Array.FindAll(Directory.GetFiles(path), f => Path.GetFileName(f).StartsWith("propto", StringComparison.OrdinalIgnoreCase));
						foreach(string f in files)
						{
							if(File.Exists(f))
							{
								try
								{
									File.Delete(f);
								}
								catch{}
							}
						}
						this.CleanSetFile(path + "\\Dynamics.set");
					}
				}
			}
			catch(Exception ex)
			{
				ex.ToString();
			}
		    base.Uninstall(savedState);
			try
			{
			    RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\Syvetix\Professional PTO", true);
			    // Runs after the file cleanup because that loop reads each Directory value from
			    // this tree.
			    rk.DeleteSubKeyTree("PTO Client");
			}
			catch{}
		}

		/// <summary>
		/// The first line is a count that is lowered by one. A line equal to Professional PTO is
		/// dropped together with the line before it, and any line containing /PROPTO is dropped.
		/// For example, a first line of 3 is written back as 2.
		/// </summary>
		private void CleanSetFile(string filename)
		{
			if(!File.Exists(filename))
			{
				return;
			}
			try
			{
			    File.SetAttributes(filename, FileAttributes.Normal);
			}
			catch
			{}

			ArrayList contents = new ArrayList();
			bool moved = false;
			try
			{
				bool changed = false;

				using(StreamReader sr = new StreamReader(filename))
				{
					string str = sr.ReadLine();
					int c = int.Parse(str);
					c--;
					contents.Add(c.ToString());
					while((str = sr.ReadLine()) != null)
					{
						if(str == "Professional PTO")
						{
							changed = true;
							contents.RemoveAt(contents.Count - 1);
							continue;
						}
						if(str.IndexOf("/PROPTO") != -1)
						{
							changed = true;
							continue;
						}
						contents.Add(str);
					}
				}

				// If nothing matched, the file is left untouched and the lowered count is never
				// written.
				if(!changed)
				{
					return;
				}

				try
				{
					if(File.Exists(filename + ".gsbak"))
					{
						File.Delete(filename + ".gsbak");
					}
				}
				catch{}
				try
				{
					// Keeps the original as .gsbak; if the rewrite below throws after this move,
					// the catch copies it back over the file.
					File.Move(filename, filename + ".gsbak");
					moved = true;
				}
				catch{}
				using(StreamWriter sw = new StreamWriter(filename))
				{
					foreach(string str in contents)
					{
						sw.WriteLine(str);
					}
				}
			}
			catch(Exception ex)
			{
				ex.ToString();
				if(moved)
				{
					File.Copy(filename + ".gsbak", filename, true);
				}
			}
		}
	}
}
