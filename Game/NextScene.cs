/// <summary>
/// Where the Curtain panel leads: the number goes into its "BattleType" attribute, and
/// CurtainController.BeforeShow starts the load coroutine 1..14 by that number, so each member
/// keeps the number of its coroutine.
/// </summary>
public enum NextScene
{
    /// <summary>LoadBattleOnline: search an opponent and attack</summary>
    BattleMatch = 1,
    /// <summary>LoadBattleNpc: a PvE battle</summary>
    BattleNpc = 2,
    /// <summary>LoadCombatGoHome: leave a battle</summary>
    CombatToMain = 3,
    /// <summary>LoadCombatEndGoHome: go home from the battle's end panel</summary>
    CombatEndToMain = 4,
    /// <summary>LoadReplay: play the current replay</summary>
    BattleReplay = 5,
    /// <summary>LoadReplayEndNow: leave a replay while it plays</summary>
    Main = 6,
    /// <summary>LoadReplayEnd: go home from the replay's end panel</summary>
    ReplayEndToMain = 7,
    /// <summary>LoadReplayNow: replay the battle just fought</summary>
    BattleReplayNow = 8,
    /// <summary>LoadBattleNGDefense: the tutorial's defence</summary>
    BattleNGDefense = 9,
    /// <summary>LoadBattleNGAttack: the tutorial's attack</summary>
    BattleNGAttack = 10,
    /// <summary>LoadVisit: visit another player's castle</summary>
    Visit = 11,
    /// <summary>LoadVisitGoHome</summary>
    VisitToMain = 12,
    /// <summary>LoadRevenge: attack back a player who attacked</summary>
    Revenge = 13,
    /// <summary>LoadCastleIntrude: the castle intrusion activity</summary>
    CastleIntrude = 14,
}
