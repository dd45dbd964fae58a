namespace Syvetix.GSUtils
{
	using System;
	using System.Collections;
	using System.Data.SqlClient;
	using System.IO;
	using Client_Setup_Part_2.proptoservice1;

	/// <summary>
	/// Collects files and query results for a support upload and sends them to the maker's
	/// web service (UploadTable), at the address of the ServiceUrl setting
	/// </summary>
	public static class Transmit
	{
		private static ArrayList uploads = new ArrayList();


		#region Public Methods
		/// <summary>
		/// Starts a new upload: forgets the queued files and empties the folder that holds
		/// query results
		/// </summary>
		public static void StartCollectingUploads()
		{
			uploads.Clear();
			string dir = CollectFolder;
			if (Directory.Exists(dir))
			{
				Directory.Delete(dir, true);
			}

			Directory.CreateDirectory(dir);
		}


		/// <summary>
		/// Queues an existing file
		/// </summary>
		public static void AddUploadFile(string filePath)
		{
			if (!File.Exists(filePath))
			{
				throw new FileNotFoundException("No such file to upload.", filePath);
			}

			uploads.Add(filePath);
		}


		/// <summary>
		/// Runs the query and queues its result, as tab-delimited text with a header line,
		/// under the given file name; throws when the query fails
		/// </summary>
		public static void AddUploadFile(string sql, string fileName, SqlConnection conn)
		{
			Directory.CreateDirectory(CollectFolder);
			string path = Path.Combine(CollectFolder, fileName);
			using (StreamWriter writer = new StreamWriter(path, false))
			{
				SqlUtils.ExecuteToText(sql, conn, writer, true);
			}

			uploads.Add(path);
		}


		/// <summary>
		/// Sends every queued file to the service under remoteFolder (the service's compname),
		/// gzip-compressed when compress is set, in parts of at most maxBytes bytes; a file
		/// sent in several parts is named "name.partN". The files are deleted afterwards when
		/// deleteAfterUpload is set. Throws at the first part the service does not take
		/// </summary>
		public static void PerformUploads(string remoteFolder, bool deleteAfterUpload, bool compress, int maxBytes)
		{
			using (WebServices service = NewWebServices())
			{
				foreach (string path in uploads)
				{
					byte[] data;
					using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
					{
						data = new byte[fs.Length];
						int read = 0;
						while (read < data.Length)
						{
							read += fs.Read(data, read, data.Length - read);
						}
					}

					string name = Path.GetFileName(path);
					if (compress)
					{
						data = Crypto.Compress(data);
						name += ".gz";
					}

					int parts = Math.Max(1, (data.Length + maxBytes - 1) / maxBytes);
					for (int part = 0; part < parts; part++)
					{
						byte[] chunk = new byte[Math.Min(maxBytes, data.Length - part * maxBytes)];
						Array.Copy(data, part * maxBytes, chunk, 0, chunk.Length);
						service.UploadTable(remoteFolder, parts == 1 ? name : name + ".part" + (part + 1), chunk);
					}

					Logger.WriteToLog("Uploaded " + path + " to " + remoteFolder + " in " + parts + " part(s).");
				}

				if (deleteAfterUpload)
				{
					foreach (string path in uploads)
					{
						File.Delete(path);
					}
				}
			}

			uploads.Clear();
		}
		#endregion


		#region Internal Methods
		/// <summary>
		/// The maker's web-service proxy, pointed at the ServiceUrl setting when there is one
		/// </summary>
		internal static WebServices NewWebServices()
		{
			WebServices service = new WebServices();
			string url = GeneralProperties.ServiceUrl;
			if (url != null && url.Trim().Length > 0)
			{
				service.Url = url;
			}

			return service;
		}
		#endregion


		#region Private Properties
		/// <summary>
		/// Where query results wait for the upload
		/// </summary>
		private static string CollectFolder
		{
			get
			{
				return Path.Combine(Path.GetTempPath(), "SyvetixUploads");
			}
		}
		#endregion
	}
}
