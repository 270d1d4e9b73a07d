/// <summary>
/// What a monster is doing in its own town. None (0) is the state of a new monster.
/// </summary>
public enum MonsterStatus
{
    None,
    Stand,
    Wander,
    FindHome,
    Sleep,
    Happy,
    Death,
}
