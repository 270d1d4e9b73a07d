/*
 * Decoration facility that adds nothing to Facility and shows no panels (it returns null).
 */
using System.Collections.Generic;
/// <summary>
/// 装饰物
/// </summary>
public class Decorate : Facility
{
    public Decorate()
    {
    }

    public List<EUIPanelBuildFunction> GetDecorateShowPanels()
    {
        return null;
    }
}
