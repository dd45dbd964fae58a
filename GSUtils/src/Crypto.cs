namespace Syvetix.GSUtils
{
	using System;
	using System.IO;
	using System.IO.Compression;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// Compression and encryption for local files and the log. Encryption is the system's
	/// data protection for the current user (DPAPI; Mono keeps the user's key under
	/// ~/.config/.mono/keypairs), so no key is kept here
	/// </summary>
	public static class Crypto
	{
		#region Public Methods
		/// <summary>
		/// The command-line arguments, joined with "~" and encrypted, as base64 text for the log
		/// (the arguments hold the SQL password)
		/// </summary>
		public static string EncryptArgs(string[] args)
		{
			byte[] plain = Encoding.UTF8.GetBytes(string.Join("~", args));
			return Convert.ToBase64String(ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser));
		}


		/// <summary>
		/// Compresses and then encrypts the data; DecompressToBytes reverses it
		/// </summary>
		public static byte[] CompressToBytes(byte[] data)
		{
			return ProtectedData.Protect(Compress(data), null, DataProtectionScope.CurrentUser);
		}


		/// <summary>
		/// Reads a file written from CompressToBytes and returns the original data, with its length
		/// </summary>
		public static byte[] DecompressToBytes(string filePath, out int length)
		{
			byte[] compressed = ProtectedData.Unprotect(File.ReadAllBytes(filePath), null, DataProtectionScope.CurrentUser);
			using (GZipStream gz = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress))
			using (MemoryStream plain = new MemoryStream())
			{
				gz.CopyTo(plain);
				byte[] data = plain.ToArray();
				length = data.Length;
				return data;
			}
		}
		#endregion


		#region Internal Methods
		/// <summary>
		/// gzip of the data
		/// </summary>
		internal static byte[] Compress(byte[] data)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
				{
					gz.Write(data, 0, data.Length);
				}

				return ms.ToArray();
			}
		}
		#endregion
	}
}
