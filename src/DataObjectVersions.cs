/// <summary>
/// Static version numbers for each saved data type. A loader compares the stored number against its
/// entry here, as PlayerData does, and throws OldVersionException on a mismatch.
/// </summary>
public class DataObjectVersions
{
    public static readonly float MasterLocalDataVersion = 6;
    public static readonly float MasterLocalClientVersion = 1;
    public static readonly float LevelEventDataVersion = 5;
    public static readonly float LevelResultStatsVersion = 5;
    public static readonly float PlayerDataVersion = 6;
    public static readonly float GhostDataVersion = 6;
    public static readonly float CampaignDataVersion = 1;
	public static readonly float EventDataVersion = 1;
	public static readonly float AchievementDataVersion = 1;
	public static readonly float TutorialDataVersion = 1;
	public static readonly float UnlockablesDataVersion = 1;
	
}
