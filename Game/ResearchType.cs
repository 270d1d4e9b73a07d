/// <summary>
/// What the laboratory researches (CS_Town TypeResearch, an int).
/// </summary>
public static class ResearchType
{
    public const int None = 0;
    public const int Monster = 1;
    public const int Magic = 2;
}

/// <summary>
/// A technology's Requirement column (an int): 0 means it needs no other technology.
/// </summary>
public static class ERequirementType
{
    public const int None = 0;
}
