namespace Syvetix.GSUtils
{
	using System;
	using System.IO;

	/// <summary>
	/// The "advanced logging" archive: keeps time-stamped copies of logs and table dumps
	/// </summary>
	public static class PTOExtraLogger
	{
		#region Public Methods
		/// <summary>
		/// Copies srcDir\srcFileName into destDir as destBaseName_yyyyMMdd_HHmmss plus the
		/// source's extension, e.g. LastCommit_20240131_170502.log
		/// </summary>
		public static void CopyLog(string srcDir, string srcFileName, string destDir, string destBaseName)
		{
			string dest = Path.Combine(destDir, destBaseName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(srcFileName));
			Directory.CreateDirectory(destDir);
			File.Copy(Path.Combine(srcDir, srcFileName), dest, true);
		}
		#endregion
	}
}
