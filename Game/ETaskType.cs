/// <summary>
/// The goal of a task or daily quest: the Type column of TaskTemplate and DailyQuestTemplate holds
/// these numbers. Numbered from 1, so 0 matches no task type.
/// </summary>
public enum ETaskType
{
    GetStarByPVP = 1,
    GetStarByPVE = 2,
    UpgradeBuildingTo = 3,
    StorageResources = 4,
    ShareFB = 5,
    PassPVELevel = 6,
    CollectResource = 7,
    TrainingMonster = 8,
    IviteFriend = 9,
    UseMagicPVP = 10,
    UseMagicPVE = 11,
    UseMagicAny = 12,
    DestroyBuilding = 13,
    CrossBuilding = 14,
    TriggerTrap = 15,
    PlaySPVE = 16,
    UpgradeBuildingCount = 17,
    Rename = 18,
    HasHero = 19,
    EvolutionHeroTo = 20,
    UpgradeHeroTo = 21,
    GetPassiveSkill = 22,
    ForgetPassiveSkill = 23,
}
