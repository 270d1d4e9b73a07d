/// <summary>
/// A laboratory technology: the Type and Requirement columns of TechnologyTemplate. Numbered from
/// 1, because a Requirement of 0 (ERequirementType.None) means no required technology.
/// </summary>
public enum ETechlonogyType
{
    MagicShield = 1,
    FireBolt = 2,
    MultiArrow = 3,
    Frozen = 4,
    SunderArmor = 5,
    ClusterBomb = 6,
    PoisonSpike = 7,
    Brimstone = 8,
    MagicFire = 9,
    ShockRock = 10,
}
