/// <summary>
/// The rank list asked of the server (CS_RANK RankType) and named in its answer.
/// </summary>
public enum ERankType
{
    Top100 = 1,
    Friend = 2,
}

/// <summary>
/// The tab the Rank panel opens on ("Type"): 1 is the top 100, any other number the friends.
/// </summary>
public enum RankType
{
    FriendRank = 2,
}

/// <summary>
/// The Curtain's "VisitType": 1 visits a friend (CS_VISITFRIEND), 2 another player
/// (CS_VISITSTRANGER). A visit from a rank list is 2: the curtain waits for the visited town in
/// GameWorld.mEnemyTown, which only the SC_VISITSTRANGER answer fills.
/// </summary>
public enum EVisitType
{
    Personal = 2,
}
