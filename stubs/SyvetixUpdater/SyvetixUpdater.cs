// A stand-in for the maker's updater program SyvetixUpdater.exe (a separate program, with the maker's
// update server behind it, that is not rebuilt here). GeneralProperties.RunUpdater starts it from the folder
// named by HKLM Software\Syvetix UpdaterPath with: "<product>" <mode> "<sql server>" "<database>".
// It updates nothing: it appends how it was started (time, arguments, working folder) to SyvetixUpdater.log
// beside itself and ends. Usage: mono SyvetixUpdater.exe <product> <mode> <sql server> <database>
using System;
using System.IO;

namespace SyvetixUpdaterStandIn
{
	public class SyvetixUpdater
	{
		public static int Main(string[] args)
		{
			string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyvetixUpdater.log");
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\tstarted with " + args.Length + " argument(s): "
				+ string.Join(" | ", args) + "\tin " + Environment.CurrentDirectory + Environment.NewLine;
			File.AppendAllText(log, line);
			Console.Write(line);
			return 0;
		}
	}
}
