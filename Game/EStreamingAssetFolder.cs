/// <summary>
/// Where ResLoader finds an asset: Master is the StreamingAssets copy shipped with the game, Temp
/// the newer copy downloaded from the server into the persistent data folder.
/// </summary>
public enum EStreamingAssetFolder
{
    Master,
    Temp,
}
