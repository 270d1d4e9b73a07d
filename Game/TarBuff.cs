using UnityEngine;

/// <summary>
/// One buff at work, made from a BuffTemplate row. The row's BuffParam is a Lua table with Value,
/// the amount as a fraction of the attribute it changes (negative lowers it, so -0.3 slows a unit by
/// 30%), and Time, the seconds it lasts (0 or missing: it lasts as long as its holder). extraAdd
/// scales the value: 1 normally, more while the hero that gives it has its spirit running.
/// </summary>
public class TarBuff
{
    public BuffTemplate Template;
    public EBufferType BuffType;
    public float Value;
    public float LastTime;
    public float StartTime;

    public TarBuff(BuffTemplate template, float extraAdd)
    {
        Template = template;
        BuffType = (EBufferType)template.BuffType;
        Value = template.BuffParamXTable.Float("Value") * extraAdd;
        LastTime = template.BuffParamXTable.Float("Time");
        StartTime = Time.time;
    }

    /// <summary>
    /// A buff with a time runs out that many seconds after it was made.
    /// </summary>
    public bool IsOver
    {
        get { return LastTime > 0 && Time.time - StartTime >= LastTime; }
    }
}
