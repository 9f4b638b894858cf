namespace SocialWrapper
{
	/// <summary>
	/// A friend challenge as its player sees it: Open (sent, waiting for the friend), Pending
	/// (received, not yet taken up), Accepted (taken up, not yet raced).
	/// </summary>
	public enum ChallengeStatus
	{
		Open = 0,
		Pending = 1,
		Accepted = 2
	}
}
