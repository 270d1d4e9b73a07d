/// <summary>
/// The player's progress on one achievement type: the points gathered, how many of its tiers
/// (0 to 3) have been claimed, and whether the next tier was just reached and waits to be tipped.
/// </summary>
public class AchievementPoint
{
    public EAchievementType mType;
    public int mPoint;
    public int mReceiveLevel;
    public bool mIsNeedTip;
}
