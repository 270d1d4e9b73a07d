using System;
using System.Globalization;

/// <summary>
/// A float kept XOR-masked in memory (see SecureInt); it reads back through the implicit
/// conversions exactly as written, and the default value reads 0.
/// </summary>
public struct SecureFloat
{
    private int mMask;
    private int mMasked;

    public SecureFloat(float value)
    {
        mMask = Random.Shared.Next(1, int.MaxValue);
        mMasked = BitConverter.SingleToInt32Bits(value) ^ mMask;
    }

    public float Value
    {
        get { return BitConverter.Int32BitsToSingle(mMasked ^ mMask); }
    }

    public static implicit operator SecureFloat(float value)
    {
        return new SecureFloat(value);
    }

    public static implicit operator float(SecureFloat value)
    {
        return value.Value;
    }

    public override string ToString()
    {
        return Value.ToString(CultureInfo.InvariantCulture);
    }
}
