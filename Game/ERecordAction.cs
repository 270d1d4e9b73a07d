/// <summary>
/// Codes of the player's actions that GameWorld.AddRecordAction logs as "code[,args]" and the
/// town save sends to the server in RecordAction. GameWorld.GetRecordAction writes three codes
/// itself, which no member may take: 1 (trained monsters), 3 (enemy searches) and 13 (cancelled
/// training).
/// </summary>
public enum ERecordAction
{
    UpgradeBuilding = 2,
    CancelUpgrade = 4,
    CancelBuild = 5,
    /// <summary>time left, what was finished (1 building, 2 training, EFinishType, 5 evolution, 6 heal), id</summary>
    FinishTaining = 6,
    BuyResource = 7,
    Collect = 8,
    UpgradeMonster = 9,
    PVEBattle = 10,
    PVPBattle = 11,
    BuyProtect = 12,
    ReceiveRewardAchievement = 14,
    ReceiveRewardDaily = 15,
    ReceiveRewardDailyQuest = 16,
    ReceiveRewardSystemMail = 17,
    FirstPay = 18,
    LikeFB = 19,
    Rate = 20,
    BEHAVIOUR_UPGRADEHERO = 21,
    BEHAVIOUR_UNLOCKHERO = 22,
    BEHAVIOUR_FORGETSKILL = 23,
    BEHAVIOUR_REFREASHSKILL = 24,
    BEHAVIOUR_SOCIALSHARE = 25,
    BEHAVIOUR_CASTLECHALLENGE = 26,
}
