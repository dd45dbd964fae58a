// Stand-in for Great Plains' own GPCrypto COM library (the host's, not this project's), which
// turns a GP user's password into the password of that user's SQL login. GP is not here; the
// stand-in's logins use the password as entered, so Encrypt hands it back unchanged.

namespace GPCrypto
{
	/// <summary>
	/// GP's SQL password method
	/// </summary>
	public class SQLPasswordMethodClass
	{
		/// <summary>
		/// The SQL login password for a GP password: here the same text
		/// </summary>
		public string Encrypt(string password)
		{
			return password;
		}
	}
}
