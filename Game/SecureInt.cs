using System;
using System.Globalization;

/// <summary>
/// An int kept XOR-masked in memory, so a memory scanner doesn't find the plain number of the
/// player's crystals, medals or stocks. It reads back through the implicit conversions exactly as
/// written; the default value reads 0.
/// </summary>
public struct SecureInt
{
    private int mMask;
    private int mMasked;

    public SecureInt(int value)
    {
        mMask = Random.Shared.Next(1, int.MaxValue);
        mMasked = value ^ mMask;
    }

    public int Value
    {
        get { return mMasked ^ mMask; }
    }

    public static implicit operator SecureInt(int value)
    {
        return new SecureInt(value);
    }

    public static implicit operator int(SecureInt value)
    {
        return value.Value;
    }

    public static SecureInt operator ++(SecureInt value)
    {
        return new SecureInt(value.Value + 1);
    }

    public override bool Equals(object obj)
    {
        return obj is SecureInt && ((SecureInt)obj).Value == Value;
    }

    public override int GetHashCode()
    {
        return Value;
    }

    public override string ToString()
    {
        return Value.ToString(CultureInfo.InvariantCulture);
    }
}
