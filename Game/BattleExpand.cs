/*
 * Adds two per-frame battle helpers: a one-shot destroy-all-buildings routine triggered by
 * CommonSettings.DestoryAllBuildings, and disabling every AIAgent once the player quits
 * voluntarily. The coroutine drops each attackable non-palace building to zero health with its
 * effects, pausing between buildings, then records full destruction and exits some battle types.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 战斗扩展类：摄像机专辑、一键清除所有建筑
/// </summary>
public class BattleExpand : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // The coroutine clears the flag before its first yield, so setting it once starts exactly
        // one run.
        if (CommonSettings.DestoryAllBuildings)
        {
            StartCoroutine(DestoryAllBuildings());
        }

        // Checked every frame, so agents created after the quit are disabled too.
        if (GameApp.BattleSystem.Context.VoluntarilyQuit)
        {
            foreach (AIAgent agent in AIAgent.Instances)
            {
                agent.enabled = false;
            }
        }
    }

    /// <summary>
    /// 协成让所有建筑掉血
    /// </summary>
    /// <returns></returns>
    public IEnumerator DestoryAllBuildings()
    {
        CommonSettings.DestoryAllBuildings = false;
        foreach (Building building in GameApp.GameWorld.CurrentTown.Buildings)
        {
            // Palaces are skipped, and so are buildings already at zero health.
            if (building.FacilityTemplate.CanBeAttacked && building.FacilityTemplate.BuildType != EBuildingType.Palace)
            {
                if (building != null && building.GameObject.transform.GetComponent<AttackTarget>().Health != 0)
                {
                    building.GameObject.transform.GetComponent<AttackTarget>().Health = 0;
                    building.GameObject.transform.GetComponent<Animation>().Play("Death1");

                    if (GameApp.BattleSystem.Context.Settlement != null && GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online)
                    {
                        GameApp.TaskSystem.AddPoint(ETaskType.DestroyBuilding, building.FacilityTemplate.Type, 1);
                    }
                    // Each goldmine or meatmine then spawns 20 effects, choosing variant 1 to 3
                    // since Random.Range with ints excludes 4.
                    building.Destroy();
                    for (int i = 0; i < 20; i++)
                    {
                        if (building.FacilityTemplate.BuildType == EBuildingType.GoldMine)
                        {
                            var name = "Goldwine";
                            name += Random.Range(1, 4);
                            var coin = GameApp.InstantiatePrefab("Effect/Prefabs/" + name);
                            if (coin != null)
                            {
                                // Effects appear 5 units below the building's head point.
                                coin.transform.position = building.GameObject.transform.GetComponent<BattleUnit>().HeadPoint.transform.position + new Vector3(0, -5, 0);
                                coin.AddComponent<CoinFx>();
                            }
                        }
                        if (building.FacilityTemplate.BuildType == EBuildingType.MeatMine)
                        {
                            var name = "Liqueur";
                            name += Random.Range(1, 4);
                            var coin = GameApp.InstantiatePrefab("Effect/Prefabs/" + name);
                            if (coin != null)
                            {
                                coin.transform.position = building.GameObject.transform.GetComponent<BattleUnit>().HeadPoint.transform.position + new Vector3(0, -5, 0);
                                coin.AddComponent<CoinFx>();
                            }
                        }
                    }

                    // 建筑的爆炸弹震效果
                    Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(building.GameObject);

                    // 震动效果
                    if (facility.FacilityTemplate.ShakeID != 0)
                    {
                        // Shake settings come from the facility's ShakeID entry; ID 0 means no
                        // shake.
                        ShakeInfo.shakeInfo.CameraObj.AddComponent<XShake>();
                        XShake mShake = ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>();
                        mShake.TimeLength = ShakeInfo.GetShakeLevelInfo(facility.FacilityTemplate.ShakeID).TimeLength;
                        mShake.ShakeRange = ShakeInfo.GetShakeLevelInfo(facility.FacilityTemplate.ShakeID).ShakeRange;
                        mShake.Frequency = ShakeInfo.GetShakeLevelInfo(facility.FacilityTemplate.ShakeID).Frequency;
                        mShake.Damping = ShakeInfo.GetShakeLevelInfo(facility.FacilityTemplate.ShakeID).Damping;
                    }

                    // Pausing 0.3 s per building spreads the destruction out, e.g. 10 buildings
                    // take about 3 s.
                    yield return new WaitForSeconds(0.3f);
                }
            }
        }
        // Set to full destruction after the loop, then Online, NpcDefense and NpcAttack battles
        // exit immediately.
        GameApp.BattleSystem.DestoryPercent = 1;
        if (GameApp.BattleSystem.Context.Settlement != null)
        {
            if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
            {
                GameApp.BattleSystem.ExitBattle();
            }
        }

    }

}
