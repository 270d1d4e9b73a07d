/*
 * Chest facility with no panels to show (it returns null) and an empty per-frame update.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 宝箱
/// </summary>
public class Chest : Facility
{
    public Chest()
    {
    }

    public List<EUIPanelBuildFunction> GetChestShowPanels()
    {
        return null;
    }

    public void FixedUpdate(float elapsed)
    {

    }
}
