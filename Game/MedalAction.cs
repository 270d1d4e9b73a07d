/// <summary>
/// The star count that CombatController hands to GameWorld.MedalCount to show what an attack can
/// win and lose: the medals of a three-star win, and of a failed attack (no star).
/// </summary>
public static class MedalAction
{
    public const int Attack = 3;
    public const int BeAttack = 0;
}
