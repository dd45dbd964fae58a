namespace Syvetix.ProPTO
{
	/// <summary>
	/// Raised by a SentenceControl each time one of its blanks changes; values holds every blank's
	/// current text in order.
	/// </summary>
	public delegate void SentenceChangedHandler(SentenceControl owner, string[] values);
}
