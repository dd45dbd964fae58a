namespace Syvetix.GSUtils
{
	using System;
	using System.IO;

	/// <summary>
	/// Writes time-stamped lines to the program's log file. The file is opened for each
	/// line and closed again, so that it can be copied or uploaded while the program runs
	/// </summary>
	public static class Logger
	{
		private static string logFilePath;
		private static readonly object logLock = new object();


		#region Public Methods
		/// <summary>
		/// Starts logging to the given file, creating its folder if needed. With append
		/// false an existing log is emptied first
		/// </summary>
		public static void StartLogging(string logFilePath, bool append)
		{
			lock (logLock)
			{
				Logger.logFilePath = logFilePath;
				try
				{
					string dir = Path.GetDirectoryName(logFilePath);
					if (dir != null && dir.Length > 0 && !Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}

					if (!append && File.Exists(logFilePath))
					{
						File.Delete(logFilePath);
					}
				}
				catch
				{
				}
			}

			WriteToLog("Logging started");
		}


		/// <summary>
		/// Writes one message; never throws, and writes nothing before StartLogging
		/// </summary>
		public static void WriteToLog(string message)
		{
			lock (logLock)
			{
				if (logFilePath == null)
				{
					return;
				}

				try
				{
					File.AppendAllText(logFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message + "\r\n");
				}
				catch
				{
				}
			}
		}


		/// <summary>
		/// Writes the message followed by the full text of the exception
		/// </summary>
		public static void WriteToLog(Exception ex, string message)
		{
			WriteToLog(message + "\r\n" + (ex == null ? "(no exception)" : ex.ToString()));
		}


		/// <summary>
		/// Writes the message followed by the full text of the exception
		/// </summary>
		public static void WriteToLog(string message, Exception ex)
		{
			WriteToLog(ex, message);
		}
		#endregion
	}
}
