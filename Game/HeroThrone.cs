/*
 * Lets a throne station one of the town's heroes. The hero is kept both as a Hero object and as
 * its template ID: the ID is saved to and loaded from FacilityInformation, and a change of hero
 * spawns or replaces a Monster model on the throne's grid cell. Each frame the model is put to
 * sleep or set wandering according to the hero's mState. A looping upgrade effect marks a hero
 * whose evolution is Ready. Stationing a hero first removes it from any other throne and refreshes
 * buffs.
 */
using UnityEngine;
using System.Collections.Generic;


public class HeroThrone : Building
{
    /// <summary>驻扎的英雄</summary>
    private Hero pmStationHero;
    /// <summary>驻扎的英雄模板ID</summary>
    private int pmHeroTemplateId;

    private Monster mHeroGameObject;

    private GameObject mEvolutionTipsObj;

    /// <summary>
    /// A real change respawns the model through ShowHero and asks the town to update evolution
    /// tips. This setter does not raise the change flag. The template ID setter does.
    /// </summary>
    public Hero mStationHero
    {
        get
        {
            return pmStationHero;
        }
        set
        {
            if (pmStationHero != value)
            {
                pmStationHero = value;
                ShowHero();
                mTown.UpdateEvolutionTips();
            }
        }
    }

    /// <summary>驻扎的英雄模板ID</summary>
    public int mHeroTemplateId
    {
        get
        {
            return pmHeroTemplateId;
        }
        set
        {
            if (pmHeroTemplateId != value)
            {
                mIsChanged = true;
            }

            pmHeroTemplateId = value;
        }
    }

    /// <summary>
    /// Writes the backing fields directly, so no change flag is raised, no model is spawned and no
    /// tips are updated. The hero is looked up by its template's HeroType. If the town has no hero
    /// of that type, the ID is kept but no hero is set. HeroId 0 means no hero.
    /// </summary>
    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
        pmHeroTemplateId = information.HeroId;

        if (information.HeroId != 0)
        {
            EHeroType type = MonsterTemplate.GetTemplate(information.HeroId).HeroType;

            if (mTown.Heroes.ContainsKey(type))
            {
                pmStationHero = mTown.Heroes[type];
            }
        }
    }

    /// <summary>
    /// HeroId is written only while a hero is stationed. Otherwise the field is left as the caller
    /// set it.
    /// </summary>
    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        if (mStationHero != null)
        {
            information.HeroId = mHeroTemplateId;
        }
    }

    public override List<EUIPanelBuildFunction> GetShowPanels()
    {
        List<EUIPanelBuildFunction> list = new List<EUIPanelBuildFunction>();

        list.Add(EUIPanelBuildFunction.Info);

        // Info is always offered. In Free or Work, the panels depend on whether a hero is
        // stationed. Heal appears only below full life (1.0). Spirit appears only when the town
        // has spirit and the hero's SpiritStartTime is 0. None and Destroyed offer Info alone.
        switch (BuildingState)
        {
            case EBuildingState.Free:
            case EBuildingState.Work:
                if (FacilityTemplate.UpdateTo > 0)
                {
                    list.Add(EUIPanelBuildFunction.Upgrade);
                }

                if (mStationHero == null)
                {
                    list.Add(EUIPanelBuildFunction.StationHero); // 任命
                }
                else
                { 
                    list.Add(EUIPanelBuildFunction.Hero);           // 属性
                    list.Add(EUIPanelBuildFunction.ChangeHero);     // 更换
                    if (mStationHero.mHpLife < 1.0f)
                    {
                        list.Add(EUIPanelBuildFunction.Heal);       // 医疗
                    }

                    if (mTown.Spirit > 0 && mStationHero.SpiritStartTime == 0)
                    {
                        list.Add(EUIPanelBuildFunction.Spirit);     // 召唤战灵
                    }
                }
                break;

            case EBuildingState.Upgrade:
                list.Add(EUIPanelBuildFunction.UpgradeCancel);
                list.Add(EUIPanelBuildFunction.UpgradeFinishNow);
                break;

            case EBuildingState.Destroyed:
                break;
        }

        return list;
    }

    public override void FixedUpdate(float elapsed)
    {
        if (mHeroGameObject != null)
        {
            // mState 1 shows the hero asleep, and any other value shows it wandering. An animation
            // is re-issued only when the status differs, so it is not restarted every frame.
            // FindHome counts as already wandering.
            if (mStationHero.mState == 1)
            {
                if (mHeroGameObject.mStatus != MonsterStatus.Sleep)
                {
                    mHeroGameObject.PlaySleep();
                }
            }
            else
            {
                if (mHeroGameObject.mStatus != MonsterStatus.Wander
                    && mHeroGameObject.mStatus != MonsterStatus.FindHome)
                {
                    mHeroGameObject.PlayWanderFx();
                }
            }
        }

        if (mEvolutionTipsObj != null)
        {
            // Keeps the evolution effect on the throne each frame.
            mEvolutionTipsObj.transform.position = Position.position;
        }
    }

    /// <summary>
    /// Setting the hero to null makes ShowHero destroy the model, and resetting the ID raises the
    /// change flag. The tips are refreshed even when no hero was stationed.
    /// </summary>
    public void CancelStationHero()
    {
        if (mStationHero != null)
        {
            mStationHero = null;
            mHeroTemplateId = 0;

            BufferManager.GetInstance().RefreshSelfAllBuff();
        }

        mTown.UpdateEvolutionTips();
    }

    /// <summary>
    /// Returns false when the type maps to null or when that hero is already here. Example: moving
    /// a hero from throne A to throne B first cancels it on A, then sets it on B and refreshes
    /// buffs.
    /// </summary>
    public bool StationHero(EHeroType type)
    {
        Hero newOne = mTown.Heroes[type];

        if (newOne == null)
        {
            return false;
        }

        if (mStationHero != newOne)
        {
            HeroThrone throne = mTown.GetHeroSationThrone(newOne);
            if (throne != null)
            {
                throne.CancelStationHero();
            }

            mStationHero = newOne;
            mHeroTemplateId = mStationHero.mMonsterTemplate.TemplateID;

            BufferManager.GetInstance().RefreshSelfAllBuff();

            return true;
        }

        return false;
    }

    /// <summary>
    /// An existing model is kept when it already matches the stationed hero's template. Otherwise
    /// it is destroyed and, if a hero is set, a new one is created on the throne's rows and columns
    /// with its facility ID.
    /// </summary>
    public void ShowHero()
    {
        if (mStationHero != null &&
            mHeroGameObject != null &&
            mHeroGameObject.Template == mStationHero.mMonsterTemplate)
        {
            return;
        }

        if (mHeroGameObject != null)
        {
            Object.Destroy(mHeroGameObject.gameObject);
        }

        mHeroGameObject = null;

        if (mStationHero != null)
        {
            Monster monster = Monster.Create(mStationHero.mMonsterTemplate, BattleUnitSide.None, CommonSettings.MonsterPosz, this.LocationRows, this.LocationColumns, base.FacilityId, null, false);
            monster.PlayWanderFx();
            mHeroGameObject = monster;
        }
    }

    /// <summary>
    /// Only the reference to the hero model is dropped, and its GameObject is not destroyed here.
    /// The evolution effect is destroyed outright.
    /// </summary>
    public void DestroyHero()
    {
        mHeroGameObject = null;

        if (mEvolutionTipsObj != null)
        {
            GameObject.Destroy(mEvolutionTipsObj);
            mEvolutionTipsObj = null;
        }
    }

    /// <summary>
    /// A stationed hero defends only with mState 0. With mState 1, which FixedUpdate shows as
    /// sleep, null is returned.
    /// </summary>
    public Hero GetDefenseHero()
    {
        if (mStationHero != null && mStationHero.mState == 0)
        {
            return mStationHero;
        }

        return null;
    }

    /// <summary>
    /// A Ready hero gets one looping effect, created only once. In any other case, or with no hero,
    /// an existing effect is released through DisplayBuildingUpgrade and forgotten.
    /// </summary>
    public void UpdateEvolutionTips()
    {
        if (mStationHero != null)
        {
            EHeroEvolutionStateType state = mStationHero.GetEvolutionState();

            if (state == EHeroEvolutionStateType.Ready)
            {
                if (mEvolutionTipsObj == null)
                {
                    mEvolutionTipsObj = Building.PlayBuildingUpgrade(FacilityTemplate.Tile, Position.position, true);
                }
            }
            else
            {
                if (mEvolutionTipsObj != null)
                {
                    Building.DisplayBuildingUpgrade(mEvolutionTipsObj);
                    mEvolutionTipsObj = null;
                }
            }
        }
        else
        {
            if (mEvolutionTipsObj != null)
            {
                Building.DisplayBuildingUpgrade(mEvolutionTipsObj);
                mEvolutionTipsObj = null;
            }
        }
    }
}
