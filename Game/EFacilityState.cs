/// <summary>
/// A building's state as the town save stores it: the town writes (int)EBuildingState, so the
/// numbers follow EBuildingState. Restore is read back as Free.
/// </summary>
public enum EFacilityState
{
    Free = 1,
    Work = 2,
    Upgrade = 3,
    Destroyed = 4,
    Restore = 5,
}

/// <summary>
/// What a FinishTaining record finished with crystals, beside the literals its other callers
/// write (1 building upgrade, 2 training, 5 hero evolution, 6 hero healing).
/// </summary>
public enum EFinishType
{
    /// <summary>the laboratory's research</summary>
    Lab = 3,
    /// <summary>the magic room's points, filled at once</summary>
    Palace = 4,
}
