namespace Syvetix.GSUtils
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;
	using Microsoft.Win32;

	/// <summary>
	/// Install settings of the maker's programs, kept under HKLM\Software\Syvetix, and the
	/// start of the maker's updater program
	/// </summary>
	public static class GeneralProperties
	{
		/// <summary>
		/// The shared key; the setup writes UpdaterPath here and the client its proxy settings
		/// </summary>
		internal const string SyvetixKey = @"Software\Syvetix";

		/// <summary>
		/// The file name of the updater program inside SyvetixUpdaterPath
		/// </summary>
		private const string UpdaterProgram = "SyvetixUpdater.exe";


		#region Public Properties
		/// <summary>
		/// The PTO client's folder, ending with a separator: the InstallPath the setup writes to
		/// HKLM\Software\Syvetix\Professional PTO\PTO Client, else the running program's folder
		/// </summary>
		public static string PTOClientPath
		{
			get
			{
				string path = ReadSetting(SyvetixKey + @"\Professional PTO\PTO Client", "InstallPath");
				if (path == null || path.Trim().Length == 0)
				{
					path = Application.StartupPath;
				}

				char last = path[path.Length - 1];
				return (last == '\\' || last == '/') ? path : path + Path.DirectorySeparatorChar;
			}
		}


		/// <summary>
		/// The folder of the maker's updater: the UpdaterPath the setup writes to
		/// HKLM\Software\Syvetix, else the setup's default folder
		/// </summary>
		public static string SyvetixUpdaterPath
		{
			get
			{
				string path = ReadSetting(SyvetixKey, "UpdaterPath");
				if (path == null || path.Trim().Length == 0)
				{
					path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Syvetix Software\\Syvetix Updater";
				}

				return path;
			}
		}


		/// <summary>
		/// True at the Parks site: the value AtParks under HKLM\Software\Syvetix\Professional PTO is "True"
		/// </summary>
		public static bool AtParks
		{
			get
			{
				return ReadSetting(SyvetixKey + @"\Professional PTO", "AtParks") == "True";
			}
		}


		/// <summary>
		/// The address of the maker's web services (support upload, usage events): the value
		/// ServiceUrl under HKLM\Software\Syvetix; null means the address built into the proxy
		/// </summary>
		internal static string ServiceUrl
		{
			get
			{
				return ReadSetting(SyvetixKey, "ServiceUrl");
			}
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Starts the maker's updater (SyvetixUpdater.exe in SyvetixUpdaterPath) for the product,
		/// with the mode, SQL server and database as its arguments, and does not wait for it.
		/// A failure to start it is logged, and shown only when the user asked (PlayNice)
		/// </summary>
		public static void RunUpdater(string productCode, SilentModes mode, string sqlServer, string database)
		{
			string dir = SyvetixUpdaterPath;
			string program = Path.Combine(dir, UpdaterProgram);
			string arguments = "\"" + productCode + "\" " + mode + " \"" + sqlServer + "\" \"" + database + "\"";
			try
			{
				ProcessStartInfo psi = new ProcessStartInfo(program, arguments);
				psi.UseShellExecute = false;
				psi.WorkingDirectory = dir;
				Process.Start(psi);
				Logger.WriteToLog("Started the updater: " + program + " " + arguments);
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Unable to start the updater " + program);
				if (mode == SilentModes.PlayNice)
				{
					VisualUtils.ShowError("The Syvetix Updater could not be started.  Please make sure that it is installed.", "Updater Not Available");
				}
			}
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// A string value under HKLM, or null when the key or value is missing or unreadable
		/// </summary>
		internal static string ReadSetting(string subKey, string name)
		{
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
				{
					return key == null ? null : key.GetValue(name) as string;
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Unable to read the setting " + subKey + "\\" + name);
				return null;
			}
		}
		#endregion
	}
}
