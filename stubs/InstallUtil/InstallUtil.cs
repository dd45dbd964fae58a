// A stand-in for InstallUtil, the host that runs an assembly's installers. Mono's own installutil
// neither parses /name=value parameters nor gives the installers an InstallContext, so an installer
// that reads Context.Parameters (as the setup assembly's CustomInstaller does) cannot run under it.
// This host does what InstallUtil does: it runs each [RunInstaller(true)] Installer of the assembly
// with a context built from the command line.
// Usage: mono InstallUtil.exe [/u] [/name=value ...] <assembly>
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

namespace InstallUtilStandIn
{
	public class InstallUtil
	{
		public static int Main(string[] args)
		{
			List<string> options = new List<string>();
			string assembly = null;
			bool uninstall = false;
			foreach (string arg in args)
			{
				if (arg == "/u" || arg == "/uninstall" || arg == "-u")
					uninstall = true;
				else if (arg.StartsWith("/") && arg.Contains("="))
					options.Add(arg.Substring(1)); // Mono's InstallContext keeps a leading '/' in the name
				else
					assembly = arg;
			}
			if (assembly == null)
			{
				Console.Error.WriteLine("usage: InstallUtil.exe [/u] [/name=value ...] <assembly>");
				return 2;
			}
			foreach (Type t in Assembly.LoadFrom(assembly).GetTypes())
			{
				RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(t, typeof(RunInstallerAttribute));
				if (!t.IsSubclassOf(typeof(Installer)) || run == null || !run.RunInstaller)
					continue;
				Installer installer = (Installer)Activator.CreateInstance(t);
				installer.Context = new InstallContext(null, options.ToArray());
				Hashtable state = new Hashtable();
				try
				{
					if (uninstall)
					{
						installer.Uninstall(state);
					}
					else
					{
						installer.Install(state);
						installer.Commit(state);
					}
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(t.FullName + ": " + e.Message);
					if (!uninstall)
						installer.Rollback(state);
					return 1;
				}
				Console.WriteLine(t.FullName + (uninstall ? ": uninstalled" : ": installed"));
			}
			return 0;
		}
	}
}
