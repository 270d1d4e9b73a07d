/// <summary>
/// Base class whose LoadDataSheet and Clear do nothing; ToFloat forwards to CommonSettings.ToFloat.
/// </summary>
public class IConfigTemplate
{
    public virtual void LoadDataSheet(string configData)
    {
    }

    public virtual void Clear()
    {
    }

    public static float ToFloat(string floatStr)
    {
        return CommonSettings.ToFloat(floatStr);
    }
}
