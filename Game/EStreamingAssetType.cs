/// <summary>
/// The kind of a StreamingAssets file: a datasheet (*Template.dat) or a Lua script (Config.dat,
/// Language.dat).
/// </summary>
public enum EStreamingAssetType
{
    Datasheet,
    Lua,
}
