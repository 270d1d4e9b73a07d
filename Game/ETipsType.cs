/// <summary>
/// The short hints that GameGui.AddTips pops up; a hint shows the text of the game tip named like
/// the member (TipsInfo.InitInfo).
/// </summary>
public enum ETipsType
{
    AlreadyRevenge,
    BuildMax,
    CannotBuild,
    CannotBuyRepeat,
    CannotUnlock,
    ChallengeLevelNotOpen,
    EnemyOnline,
    EnemyPruducting,
    MagicWrongSet,
    MonsterWrongSet,
    NoMoreBlood,
    NoMoreGold,
    NoMoreHeart,
    NoMoreMagic,
    NoMoreMeat,
    NoMoreMonster,
    NoMorePopular,
    NoMoreTraining,
    NoSpace,
    NotUnlock,
    ProcessNotReachThisLevel,
    WaitMore,
    WrongPostion,
}
