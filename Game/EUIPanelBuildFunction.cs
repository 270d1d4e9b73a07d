/// <summary>
/// The buttons that the building function panel (BuildFunctionController) offers for the chosen
/// facility; each facility lists its own in GetShowPanels.
/// </summary>
public enum EUIPanelBuildFunction
{
    Boost,
    Collect,
    Create,
    Defense,
    Info,
    Mail,
    MyLeague,
    Packing,
    PlayNow,
    PlayWithLeague,
    RecruitHero,
    RequestNow,
    RequestTroops,
    Research,
    Station,
    Technology,
    Train,
    Upgrade,
    UpgradeCancel,
    UpgradeFinishNow,
    FullNow,
    Hero,
    StationHero,
    ChangeHero,
    BoostUpgrade,
    Heal,
    Spirit,
}
