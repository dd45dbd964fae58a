namespace Syvetix.GSUtils
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// Message boxes and the single-instance check of the maker's programs
	/// </summary>
	public static class VisualUtils
	{
		/// <summary>
		/// Kept open (and locked) for the life of the process once EnsureSingleInstance has run
		/// </summary>
		private static FileStream instanceLock;


		#region Public Methods
		/// <summary>
		/// Shows the message in a box with the given caption, an OK button and the error icon
		/// </summary>
		public static void ShowError(string message, string caption)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}


		/// <summary>
		/// Shows the message in a box with the given caption, an OK button and the information icon
		/// </summary>
		public static void ShowInfo(string message, string caption)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}


		/// <summary>
		/// Returns true when another instance of this program is already running. Each
		/// instance locks a file named after the program in the temp folder; a lock held
		/// elsewhere means another instance
		/// </summary>
		public static bool EnsureSingleInstance()
		{
			if (instanceLock != null)
			{
				return false;
			}

			Assembly entry = Assembly.GetEntryAssembly();
			string program = entry != null ? Path.GetFileName(entry.Location) : AppDomain.CurrentDomain.FriendlyName;
			FileStream fs = new FileStream(Path.Combine(Path.GetTempPath(), program + ".instance"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			try
			{
				fs.Lock(0, 1);
			}
			catch (IOException)
			{
				fs.Close();
				Logger.WriteToLog("Another instance of " + program + " is already running.");
				return true;
			}

			instanceLock = fs;
			return false;
		}
		#endregion
	}
}
