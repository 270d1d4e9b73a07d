/// <summary>
/// Resource kinds a palace or storage keeps in its CS_Town resource list; the numbers are those
/// of ECurrencyType.Gold and ECurrencyType.Meat, as the default town (GameWorld) writes them.
/// </summary>
public enum EResourceType
{
    Gold_Coin = 3,
    Meat = 4,
}

/// <summary>
/// The resource a collect task counts. Mine casts its building type to it, so the numbers are
/// those of EBuildingType.GoldMine and EBuildingType.MeatMine.
/// </summary>
public enum ETaskCollectResourceType
{
    Gold = 2,
    Meat = 3,
}
