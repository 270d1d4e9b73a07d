// Attack parameters read by name from an attack's AttackParam (Enum.Parse), so only the names count.

/// <summary>
/// How an attack's effect is turned along its flight (EffectRoatation).
/// </summary>
public enum ERotationType
{
    None,
    Mirror,
    TimeWise,
}

/// <summary>
/// The direction a facility attacks in (SpecifyDirection).
/// </summary>
public enum ESpecifyDirection
{
    None,
    Horizontal,
    Vertical,
    LeftHand,
    RightHand,
}
