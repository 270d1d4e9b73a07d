/// <summary>
/// Groups four unsigned 32-bit words, A through D, as one value type.
/// </summary>
internal struct ABCDStruct
{
    public uint A;
    public uint B;
    public uint C;
    public uint D;
}

/// <summary>
/// Holds no state and has only an empty public constructor.
/// </summary>
internal class dd
{
    public dd()
    {
    }
}
