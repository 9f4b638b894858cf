/// <summary>
/// A player or friend as this game's server knows them: the friend-challenge record and the gear
/// rating sent as "gr".
/// </summary>
public class BRADALINOnlineUser : OnlineUser
{
	public int Wins;
	public int Losses;
	public int Matches;
	public ulong History;
	public int Rating;

	public BRADALINOnlineUser()
	{}

	public new static OnlineUser Factory()
	{
		return new BRADALINOnlineUser();
	}
}
