/// <summary>
/// CRC-32 (the IEEE polynomial, as zip and zlib use) of the bytes added so far; ResLoader compares
/// Crc32Value with the decimal crc that the server lists for a downloaded asset.
/// </summary>
public class Crc32
{
    private System.IO.Hashing.Crc32 mHash = new System.IO.Hashing.Crc32();

    public void AddData(byte[] data)
    {
        mHash.Append(data);
    }

    public uint Crc32Value
    {
        get { return mHash.GetCurrentHashAsUInt32(); }
    }
}
