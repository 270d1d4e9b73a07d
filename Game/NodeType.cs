// The steps of the scripted tutorial and stories (Story/Story.cs, NGController, StoryController).

/// <summary>
/// Kind of one step of a tutorial or story node.
/// </summary>
public enum NodeType
{
    Save,
    Hidden,
    Show,
    Click,
    Play,
    Say,
    Move,
    OpenBox,
    CloseBox,
    Wait,
    Start,
    OpenBuild,
    Free,
    OCScrollView,
    BattlePause,
    WaitLabel,
    OpenPve,
    ClosePve,
}

/// <summary>
/// What a Wait step waits for.
/// </summary>
public enum WaitType
{
    LoadingOk,
    CreateAccount,
    CreateMonster,
    ProducingMonster,
    NpcDefenseEnd,
    NpcAttackEnd,
    SendMonster,
    ChangeBornPosition,
    SendHero,
}

/// <summary>
/// What a Start step starts.
/// </summary>
public enum StartType
{
    InputName,
    NpcDefense,
    NpcAttack,
    CanClick,
    CannotClick,
    ShowBornPosition,
}
