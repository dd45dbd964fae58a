namespace Syvetix.GSUtils
{
	/// <summary>
	/// How much of itself the updater shows; handed to the updater program as its second argument
	/// </summary>
	public enum SilentModes
	{
		/// <summary>
		/// No window at all (the client's update-only run)
		/// </summary>
		NoProgress,

		/// <summary>
		/// Shows itself only when there is an update (the check at start-up)
		/// </summary>
		Semi,

		/// <summary>
		/// Shows its progress throughout (the user asked for the check)
		/// </summary>
		PlayNice
	}
}
