namespace Syvetix
{
	using System.Data.SqlClient;

	/// <summary>
	/// Connections to a Great Plains company database as a GP user
	/// </summary>
	public static class GreatPlains
	{
		#region Public Methods
		/// <summary>
		/// Opens a connection to the company database with the GP user's SQL login; throws
		/// when the server refuses it
		/// </summary>
		public static SqlConnection GetSqlConnection(string server, string database, string user, string password)
		{
			return SqlUtils.GetNewConnection(server, database, user, password);
		}
		#endregion
	}
}
