namespace Syvetix.GSUtils
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using Client_Setup_Part_2.proptoservice1;
	using Microsoft.Win32;

	/// <summary>
	/// What the maker learns about a customer's machine and use of the product
	/// </summary>
	public static class VoyeurUtils
	{
		#region Public Properties
		/// <summary>
		/// The newest installed .NET runtime, e.g. "v4.0.30319": the highest "v" entry among
		/// the registry's NET Framework Setup\NDP keys and the runtime folders beside the
		/// running one, else the running runtime's version. Never null
		/// </summary>
		public static string LatestDotNet
		{
			get
			{
				string best = "v" + Environment.Version.ToString(3);
				try
				{
					using (RegistryKey ndp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP"))
					{
						if (ndp != null)
						{
							foreach (string name in ndp.GetSubKeyNames())
							{
								best = Newer(best, name);
							}
						}
					}

					DirectoryInfo frameworks = new DirectoryInfo(RuntimeEnvironment.GetRuntimeDirectory()).Parent;
					if (frameworks != null)
					{
						foreach (DirectoryInfo dir in frameworks.GetDirectories("v*"))
						{
							best = Newer(best, dir.Name);
						}
					}
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex, "Error while looking for installed .NET versions.");
				}

				return best;
			}
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Reports a use of Professional PTO (the action, e.g. "Calculate", and how many
		/// employees or balances it touched) to the maker's web service (LogUtilityEvent);
		/// throws when the service cannot be reached
		/// </summary>
		public static void ProPTOVoyeur(string action, int companyId, string regKey, int count)
		{
			using (WebServices service = Transmit.NewWebServices())
			{
				service.LogUtilityEvent(companyId.ToString(), regKey, action, count.ToString(), null);
			}
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// The newer of two "v" version names; a name that is not a version is ignored
		/// </summary>
		private static string Newer(string current, string candidate)
		{
			Version c = ParseVersion(candidate);
			if (c == null)
			{
				return current;
			}

			Version b = ParseVersion(current);
			return (b == null || c > b) ? candidate : current;
		}


		/// <summary>
		/// "v4.0.30319" gives 4.0.30319, "v4" gives 4.0; null when it is no version
		/// </summary>
		private static Version ParseVersion(string name)
		{
			if (name == null || !name.StartsWith("v"))
			{
				return null;
			}

			string digits = name.Substring(1);
			if (digits.IndexOf('.') < 0)
			{
				digits += ".0";
			}

			Version v;
			return Version.TryParse(digits, out v) ? v : null;
		}
		#endregion
	}
}
