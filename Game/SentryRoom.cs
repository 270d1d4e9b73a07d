/*
 * Garrison building that holds monsters taken from the town pool, counted per monster type, and
 * tracks the population they use against the template's capacity. SendOneMonster and
 * ReduceOneMonster move one monster at a time between the town pool and this room. Each move then
 * recomputes room and town population, rebuilds the monster models and raises the dirty flags. The
 * garrison is loaded from and written to the town facility message. BattleDefenseStart snapshots
 * it for a defence, and BattleDefenseEnd replaces it with the counts returned.
 */
using System.Collections.Generic;
using UnityEngine;

public class SentryRoom : Building
{
    /// <summary>
    /// Monster count per type. SendOneMonster and ReduceOneMonster drop a type once its count
    /// reaches 0.
    /// </summary>
    public Dictionary<EMonsterType, int> mMonsters;
    /// <summary>
    /// Total population of the garrison, kept up to date by CountPopula.
    /// </summary>
    public int mMonstersPopula = 0;
    /// <summary>
    /// True between BattleDefenseStart and BattleDefenseEnd.
    /// </summary>
    private bool mIsStart;
    public SentryRoom()
    {
        mMonsters = new Dictionary<EMonsterType, int>();
    }

    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
        foreach (var item in information.Monsters)
        {
            // Adds to what is already held. A type already present keeps its count, so the first
            // entry wins, and zero counts are skipped.
            if (!mMonsters.ContainsKey((EMonsterType)item.MonsterType) && item.Number != 0)
            {
                mMonsters.Add((EMonsterType)item.MonsterType, item.Number);
            }
        }

        CountPopula();
    }

    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        foreach (var item in mMonsters.Keys)
        {
            var monster = new CS_Town.MonsterInformation();
            monster.MonsterType = (int)item;
            monster.Number = mMonsters[item];

            information.Monsters.Add(monster);
        }
    }

    public override List<EUIPanelBuildFunction> GetShowPanels()
    {
        var list = new List<EUIPanelBuildFunction>();
        list.Add(EUIPanelBuildFunction.Info);
        // Same panels as the other buildings, plus Station while the building is free or working.
        switch (BuildingState)
        {
            case EBuildingState.Free:
            case EBuildingState.Work:
                if (FacilityTemplate.UpdateTo > 0)
                {
                    list.Add(EUIPanelBuildFunction.Upgrade);
                }
                list.Add(EUIPanelBuildFunction.Station);
                break;
            case EBuildingState.Upgrade:
                list.Add(EUIPanelBuildFunction.UpgradeCancel);
                list.Add(EUIPanelBuildFunction.UpgradeFinishNow);
                break;
            case EBuildingState.Destroyed:
                break;
            default:
                break;
        }
        return list;
    }

    public override void FixedUpdate(float elapsed)
    {
        return;
    }

    public void SendOneMonster(EMonsterType type)
    {
        // Needs at least one monster of the type in the town pool and enough spare capacity;
        // otherwise nothing changes.
        if (GameApp.GameWorld.CurrentTown.Monsters.ContainsKey(type))
        {
            //判断残余容量是否可以驻扎
            if (!IsCanStationOneMonster(GameWorld.GetMonsterTemplateByType(type)))
            {
                return;
            }
            var dic = GameApp.GameWorld.CurrentTown.Monsters;
            // Decrements the town pool and drops the type once it reaches 0.
            if (--dic[type] <= 0)
            {
                GameApp.GameWorld.CurrentTown.Monsters.Remove(type);
            }
            if (!mMonsters.ContainsKey(type))
            {
                mMonsters.Add(type, 0);
            }
            mMonsters[type]++;

            //重新计算驻守人口
            CountPopula();
            mTown.CountMonsterPopula();

            //重新生成怪物模型
            mTown.ResetMonstersObject();

            mIsChanged = true;
            mTown.mIsMonsterChanged = true;
        }
    }
    public void ReduceOneMonster(EMonsterType type)
    {
        MonsterTemplate template = GameWorld.GetMonsterTemplateByType(type);
        // Returns the monster to the town pool only if the player town has room for its
        // population. The type must be in the garrison, or the indexer below throws.
        bool isFull = GameApp.GameWorld.PlayerTown.IsFullMonsters(template.Population);
        var dic = GameApp.GameWorld.CurrentTown.Monsters;
        if (!isFull)
        {
            if (!dic.ContainsKey(type))
                dic.Add(type, 0);
            dic[type]++;

            int number;
            if ((number = --mMonsters[type]) <= 0)
            {
                mMonsters.Remove(type);
            }
            //重新计算驻守人口
            CountPopula();
            mTown.CountMonsterPopula();
            //重新生成怪物模型
            mTown.ResetMonstersObject();
            mIsChanged = true;
            mTown.mIsMonsterChanged = true;
        }

    }

    public bool IsCanStationOneMonster(MonsterTemplate template)
    {
        // Capacity 20 with 17 used leaves 3, so a monster of population 3 fits and one of
        // population 4 does not.
        int temp = FacilityTemplate.CapacityPopulation - mMonstersPopula;
        if (temp >= template.Population)
        {
            return true;
        }
        return false;
    }

    public bool IsFull()
    {
        if (mMonstersPopula >=  FacilityTemplate.CapacityPopulation)
        {
            return true;
        }
        return false;
    }

    private void CountPopula()
    {
        int population = 0;
        foreach (var item in mMonsters.Keys)
        {
            MonsterTemplate template;
            
            // Example: 2 monsters of population 3 and 1 of population 5 give 11. Templates are
            // looked up with mTown here.
            template = GameWorld.GetMonsterTemplateByType(item, mTown);
            population += (template.Population * mMonsters[item]);
        }
        mMonstersPopula = population;
    }

    public Dictionary<MonsterTemplate, int> BattleDefenseStart()
    {
        var dic = new Dictionary<MonsterTemplate, int>();
        // Only the first call takes a snapshot, keyed by monster template. A second call before
        // BattleDefenseEnd returns an empty dictionary.
        if (!mIsStart)
        {
            foreach (var item in mMonsters.Keys)
            {
                var template = GameWorld.GetMonsterTemplateByType(item);
                dic.Add(template, mMonsters[item]);
            }
            mIsStart = true;
        }
        return dic;
    }
    public void BattleDefenseEnd(Dictionary<MonsterTemplate, int> list)
    {
        // Ignored unless a defence has started. A null result empties the garrison; otherwise the
        // garrison becomes exactly the returned counts, keyed back by each template's MonsterType.
        if (mIsStart)
        {
            mIsStart = false;
            if (list == null)
            {
                mMonsters.Clear();
            }
            else
            {
                mMonsters.Clear();
                foreach (var item in list.Keys)
                {
                    mMonsters.Add(item.MonsterType, list[item]);
                }
            }
            CountPopula();
        }
    }
}
