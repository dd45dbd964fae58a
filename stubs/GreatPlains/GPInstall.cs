// A stand-in for a Great Plains installation (GP is the host program and is not rebuilt here).
// It makes what the setup wizard's LocatePackage and ConfigureGP, and the installer's Uninstall,
// look for: a GP folder holding GP's launch file Dynamics.set, and the registry entry of a GP 10
// install (under Mono the registry is kept in files). Usage: mono GPInstall.exe <gp folder>
using System;
using System.IO;
using Microsoft.Win32;

namespace GreatPlainsStandIn
{
	public class GPInstall
	{
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: GPInstall.exe <gp folder>");
				return 2;
			}
			string dir = Path.GetFullPath(args[0]);
			Directory.CreateDirectory(dir);
			// GP's launch file: the number of products, then each product's id and name.
			File.WriteAllText(Path.Combine(dir, "Dynamics.set"), "1\r\n0\r\nMicrosoft Dynamics GP\r\n");
			using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Business Solutions\Great Plains\10.0\DEFAULT\SETUP"))
			{
				rk.SetValue("AppPath", dir);
			}
			Console.WriteLine("Great Plains stand-in installed in " + dir);
			return 0;
		}
	}
}
