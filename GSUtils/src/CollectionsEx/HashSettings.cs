namespace Syvetix.CollectionsEx
{
	/// <summary>
	/// Named in the client only by an alias (ConfirmPTO's SD); nothing of it is used
	/// </summary>
	public class HashSettings
	{
	}
}
