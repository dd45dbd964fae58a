/*
 * Starts the PTO client by collecting six positional launch arguments from the command line or
 * from a login dialog: update-only flag, server, catalog, user, password and launch source. It
 * then logs component file versions and either runs the updater silently and exits, or opens three
 * SQL connections and shows MainForm. MainForm gets its connections, user name and catalog through
 * static members, which must be set before the form is built. ReportDef records a report's stored
 * procedure, output file and the filter options its screen may offer. GetRealPassword and the
 * lastpass.dat helpers choose between a password as given and its encrypted form.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Syvetix.GSUtils;
using GPCrypto;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Describes one report: its display name, stored procedure, report name and type, output file
	/// name, and flags for which filters and options apply; ToString returns the name so list
	/// controls show it.
	/// </summary>
	public class ReportDef
	{
		public string name;
		public string spname;
		public string reportName;
		public string reportType;
		public bool allowLiability;
		public bool allowDate;
		public bool allowActiveonly;
		public bool allowAmountFilter;
		public bool allowAdditionalColumns;
		public bool allowEmpID;
		public bool needEmpID;
		public string fileName;
		public bool breakoutStuffs;
        public bool allowSort;

		public override string ToString()
		{
			return name;
		}

		public ReportDef(
			string name,
			string spname,
			string reportName,
			string reportType,
			bool allowLiability,
			bool allowDate,
			bool allowActiveOnly,
			bool allowAmountFilter,
			bool allowAdditionalColumns,
			bool allowEmpID,
			bool needEmpID,
			string fileName,
			bool breakoutStuffs,
            bool allowSort)
		{
			this.name = name;
			this.spname = spname;
			this.reportName = reportName;
			this.reportType = reportType;
			this.allowLiability = allowLiability;
			this.allowDate = allowDate;
			this.allowActiveonly = allowActiveOnly;
			this.allowAmountFilter = allowAmountFilter;
			this.allowAdditionalColumns = allowAdditionalColumns;
			this.allowEmpID = allowEmpID;
			this.needEmpID = needEmpID;
			this.fileName = fileName;
			this.breakoutStuffs = breakoutStuffs;
            this.allowSort = allowSort;
		}

	}

	public class MainClass
	{
		[STAThread]
		static void Main(string[] args)
		{
            
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.DoEvents();

		    // First reading of the update-only flag, used only to choose the log file name; it is
		    // read again once the argument count has been checked.
		    bool isCheckForUpdatesOnly = args != null && args.Length > 0 ? args[0].ToUpper() == "TRUE" : false;

			// if no args, then launch dialog

			string logfilepostfix = "\\ProPTO.log";
			if(isCheckForUpdatesOnly)
				logfilepostfix = "\\ProPTOUO.log";

			Syvetix.GSUtils.Logger.StartLogging(Application.StartupPath + logfilepostfix, true);

			// With no arguments, the login dialog supplies them; if it returns no connection
			// string, server or catalog, the program ends before anything else runs.
			if(args.Length == 0)
			{
				Syvetix.Login l = new Syvetix.Login();
				l.ShowDialog();
				if(l.ConnectionString == null && l.Server == null && l.Catalog == null) return;
				args = new string[] {"False", l.Server, l.Catalog, l.Username, l.Password, "MENU"};
			}
			string argsString = null;

			// Builds a '~'-joined copy of the arguments for MainForm, with "NONE" and empty values
			// both written as "NONE"; for example {"False","srv","","sa","pw","MENU"} gives
			// "False~srv~NONE~sa~pw~MENU". The loop also rewrites each "NONE" element in args to
			// an empty string.
			for(var i = 0; i < args.Length; ++i) 
			{
				if(args[i] == "NONE") args[i] = string.Empty;
				if(args[i] == string.Empty) 
				{
					argsString += "NONE~";
				}
				else 
				{
					argsString += args[i] + "~";
				}
			}
				
			if(argsString != null) 
			{
				// Removes the trailing '~' left by the loop; argsString is still null only when
				// args is empty.
				argsString = argsString.Substring(0, argsString.Length - 1);
			}
			else 
			{
				argsString = string.Empty;
			}

			// Exactly six arguments are required, because each is read below by its fixed
			// position.
			if(args.Length != 6)
			{
				VisualUtils.ShowError("Syvetix Professional PTO Client is intended to be launched from within Great Plains only.", "Improper Launch");
				return;
			}
			


			isCheckForUpdatesOnly = args[0].ToUpper() == "TRUE";
			string servername = args[1];
			string DBCatalog = args[2];
			string username = args[3];
			string password = args[4];
			string launchsource = args[5];

			Logger.WriteToLog("ProPTO Client started at " + DateTime.Now.ToString());
            try
            {
                // Logs the file version of each listed component found beside the executable, and
                // logs any that is missing; a failure here is logged and startup goes on.
                string[] dllsToCheck = {"PTOClient.exe", "PTOCalcLibrary.dll", "GSUtils.dll", "GPConnNet.dll"}; 
                for(int i=0; i<dllsToCheck.Length; i++)
                {
                    string versionPath = string.Format("{0}\\{1}",
                        Path.GetDirectoryName(Application.ExecutablePath), dllsToCheck[i]);

                    if(File.Exists(versionPath))
                    {
                        FileVersionInfo version = FileVersionInfo.GetVersionInfo(versionPath);
                        Logger.WriteToLog(string.Format("{0} Version is: {1}.{2}.{3}.{4}", 
                            dllsToCheck[i],version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart ));
                    }
                    else
                    {
                        Logger.WriteToLog(string.Format("Unable to locate {0} to determine Version", dllsToCheck[i]));
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.WriteToLog(ex, "error while getting versions of dlls.");
            }
            try
            {
                // Arguments are passed through Crypto.EncryptArgs before logging; if that throws,
                // only the error is written.
                Logger.WriteToLog("Args:\r\n" + Crypto.EncryptArgs(args));
            }
            catch(Exception ex)
            {
                Logger.WriteToLog(ex, "error encrypting args");
            }
            
			Logger.WriteToLog("Update Only is " + isCheckForUpdatesOnly + "\r\nOur launch source was " + launchsource);

			// Startup stops when EnsureSingleInstance returns true.
			if (VisualUtils.EnsureSingleInstance()) return;

			// Auto-update defaults to on, and stays on when the registry read throws.
			bool silentUpgrades = true;

			try
			{
				Microsoft.Win32.RegistryKey opto = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Syvetix\\Professional PTO", true);
				if (opto != null)
				{
                    // A missing AutoUpdate value is written as "True" and treated that way; only
                    // the exact string "True" enables silent upgrades, so "true" or "False" turn
                    // them off.
                    string silentupgrades = (string)opto.GetValue("AutoUpdate");
                    if (silentupgrades == null)
                    {
                        opto.SetValue("AutoUpdate", "True");
                        silentupgrades = "True";
                    }

					silentUpgrades = silentupgrades == "True";
				}
			}
			catch (Exception er)
			{
				Logger.WriteToLog("Error while detecting if we're doing autoupdates.  Will be assuming that auto-updates are enabled.", er);
			}


			// Update-only runs never show a window: the updater runs only when silent upgrades are
			// on and the newest .NET is not 1.x, and then the program returns either way.
			if(isCheckForUpdatesOnly)
			{
				try
				{
					if(silentUpgrades)
					{
						if(VoyeurUtils.LatestDotNet.StartsWith("v1"))
						{
							Logger.WriteToLog("We're supposed to be updating silently, but they're on version 1.x of .net");
						}
						else
						{
							Logger.WriteToLog("We were told to update only and the autoupdates are enabled; running updater.");
							GeneralProperties.RunUpdater("PROPTO", SilentModes.NoProgress, servername, DBCatalog);
						}
					}

				}
				catch(Exception exccc)
				{
					Logger.WriteToLog("Unable to run the updater in silent mode.", exccc);
				}

				Logger.WriteToLog("Terminating ProPTO without showing window.");

				return;
			}

			// A blank or null password means the login dialog is shown and its values replace all
			// six arguments; argsString stays as built from the earlier arguments.
			if(password == null || password.Trim() == string.Empty)
			{
				Logger.WriteToLog("password argument was blank or null, getting login information from dialog.");

				Syvetix.Login l = new Syvetix.Login();
				l.ShowDialog();
				if(l.ConnectionString == null) 
				{
					return; 
				}

                args = new string[] { "False", l.Server, l.Catalog, l.Username, l.Password, "MENU" };
                isCheckForUpdatesOnly = args[0].ToUpper() == "TRUE";

                servername = args[1];
                DBCatalog = args[2];
                username = args[3];
                password = args[4];
                launchsource = args[5];
                try
                {
                    Logger.WriteToLog("Dialog Args:\r\n" + Crypto.EncryptArgs(args));
                }
                catch (Exception ex)
                {
                    Logger.WriteToLog(ex, "error encrypting args from Dialog");
                }
			}
			else
			{
				Logger.WriteToLog("password argument is not null/blank.  Proceeding normally and skipping Login Dialog.");
			}
			
			// Counts the connections opened, so the failure log shows which of the three could not
			// be made.
			int connectionsMade = 0;
			try
			{
				MainForm.Connection1 = GreatPlains.GetSqlConnection(servername, DBCatalog, username, password);
				connectionsMade = 1;
				MainForm.Connection2 = GreatPlains.GetSqlConnection(servername, DBCatalog, username, password);
				connectionsMade = 2;
                MainForm.AlertConnection = GreatPlains.GetSqlConnection(servername, DBCatalog, username, password);
				connectionsMade = 3;
				Logger.WriteToLog("Successfully made a connection to " + DBCatalog + " on " + servername + " as " + username);
			}
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Failed to connect to db. Number of connections that succeeded: " + connectionsMade + ".");
                // The error box and early return happen only for a "MENU" launch; other launch
                // sources go on without connections, and the settings query below then fails and
                // returns.
                if (!isCheckForUpdatesOnly && args[5] == "MENU")
                {
                    VisualUtils.ShowError("Professional PTO was unable to establish a connection to your database.  If your database is on another computer, please make sure that you are connected to your office network and try again.", "Connection Error");
                    return;
                }
            }

			MainForm.UserName = username;
			MainForm.DBCatalog = DBCatalog;

			// Reads the integration module code from ptosettings; a missing row or empty value
			// falls back to "P". Any failure ends the program, with a message only for a "MENU"
			// launch.
			try // get database integration module setting
			{
				using(SqlCommand sqlcomm = new SqlCommand())
				{
					sqlcomm.Connection = MainForm.Connection1;
					sqlcomm.CommandText = "SELECT val FROM ptosettings WHERE name=\'module\'";

					object result = sqlcomm.ExecuteScalar();

					string dbmodule = "P";

					if(result != null && result.ToString() != string.Empty)
						dbmodule = result.ToString();

					MainForm.SetIntegrationModuleFromString(dbmodule);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Unable to obtain integration module from database.");
				if(!isCheckForUpdatesOnly && args[5] == "MENU")
				{
					VisualUtils.ShowError("Professional PTO was unable to obtain configuration data from the database.  Please ensure that your Great Plains Server is currently running and try again.", "Error Loading Data");
				}
				return;
			}

            
			// Any exception that escapes the form's message loop is logged and reported as a
			// critical error before the program ends.
			try
			{
				MainForm frm;

				frm = new MainForm(launchsource, argsString);

				System.Windows.Forms.Application.Run(frm);
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex, "Overall Critical Error! ");
				VisualUtils.ShowError("A critical error occurred within Professional PTO and it must close.  If this problem persists, please contact Syvetix for support.", "Critical Error");
			}
			return;
		}

        /// <summary>
        /// Tries connecting with the password as given and with its
        /// SQLPasswordMethodClass-encrypted form, returning the first that connects, or null when
        /// both fail. When lastpass.dat last said "Plain", the given password is tried first;
        /// otherwise the encrypted one is. The form that worked is recorded for the next call. An
        /// empty or null password skips encryption, so both attempts use the same empty string.
        /// </summary>
        private static string GetRealPassword(string fakepassword, string username, string db, string servername)
        {
            if (fakepassword == null)
                fakepassword = string.Empty;

            var wasPlain = ReadLastPass() == "Plain";

            string decrypted = fakepassword;
            string encrypted = fakepassword;

            try
            {
                if (decrypted != string.Empty)
                {
                    // If encryption throws, encrypted keeps the given password and both attempts
                    // use the same value.
                    var method = new SQLPasswordMethodClass();
                    encrypted = method.Encrypt(decrypted);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(ex, "Error while decrypting password using the GPCrypto functionality.  Only passed password will be tried.");
            }
            
            string dbg = string.Empty;

            string first = decrypted;
            string second = encrypted;

            if (!wasPlain)
            {
                dbg += "Trying decrypted password first...\r\n";
                first = encrypted;
                second = decrypted;
            }


            try
            {
                SqlUtils.GetNewConnection(servername, db, username, first);
                // Records "Plain" when the given password was the one that connected, so it is
                // tried first next time.
                WriteLastPass(first == decrypted);

                dbg += "First try succeeded.";
                Logger.WriteToLog(dbg);
                return first;
            }
            catch { }

            try
            {
                SqlUtils.GetNewConnection(servername, db, username, second);
                WriteLastPass(second == decrypted);

                dbg += "Second try succeeded";
                Logger.WriteToLog(dbg);
                return second;
            }
            catch { }

            dbg += "Neither password succeeded... returning null";
            Logger.WriteToLog(dbg);
            return null;
        }

        /// <summary>
        /// Writes "Plain" or "Enc" to lastpass.dat in the executing assembly's folder, replacing
        /// the file; write errors are ignored.
        /// </summary>
        static void WriteLastPass(bool wasplain)
        {
            try
            {
                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                              @"\lastpass.dat";
                using (StreamWriter writer = new StreamWriter(path))
                {
                    writer.WriteLine(wasplain ? "Plain" : "Enc");
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the first line of lastpass.dat, or null when the file is missing or cannot be
        /// read; any value other than "Plain" makes GetRealPassword try the encrypted password
        /// first.
        /// </summary>
        static string ReadLastPass()
        {
            try
            {
                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) +
                              @"\lastpass.dat";
                if (File.Exists(path))
                {
                    using (StreamReader reader = new StreamReader(path))
                    {
                        return reader.ReadLine();
                    }
                }
            }
            catch { }
            return null;
        }
	}

}
