// "Type" and "Action" numbers that callers hand to the one-button and crystal windows; each
// member keeps the number the window's controller acts on.

/// <summary>
/// WindowUseCrystalController "Type" 7: heal the hero now.
/// </summary>
public enum EUseCrystal
{
    CureHero = 7,
}

/// <summary>
/// WindowUseCrystalController "Type" 5: fill the magic room's points now.
/// </summary>
public enum ECrystalUsingType
{
    Lab = 5,
}

/// <summary>
/// WindowUseCrystalController "Type" 1: buy the missing gold or meat with crystals.
/// </summary>
public enum BuyCrystalType
{
    StockNotEnough = 1,
}

/// <summary>
/// The "Action" a crystal purchase of resources is recorded with (BuyResource): 1 is the gold for
/// an enemy search, as MainMenuController and CombatController write it.
/// </summary>
public enum RechargeSuccessAction
{
    BuyGold = 1,
}

/// <summary>
/// WindowOneButtonController "Type" 5: the replay cannot be played.
/// </summary>
public enum EWindowOneButton
{
    ReplayExist = 5,
}
