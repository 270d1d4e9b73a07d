/*
 * Runs a taunt skill that makes the hero tougher and draws the fire of nearby turret buildings for
 * the length of a buff. The cooldown and energy refill work as in the geyser skill: the template
 * CDTime is shortened by a buff fraction. Init spawns a shell effect on the hero and shakes the
 * camera. It then redirects targets found within BuffRange and raises PhysicalDefense. After the
 * buff it restores movement, plays the effect's end state and finally resets defense and destroys
 * the effect. Its three waits add up to BuffTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroAttackTaunt : HeroAttack
{
    public List<AttackTarget> Targets;
    public GameObject EffectMagic;
    void Start()
    {        
        CdTimeByBuff = BufferManager.GetInstance().GetHeroCdTime(this.GetComponent<Monster>());
        SkillCDTime = mTemplate.CDTime*(1-CdTimeByBuff);
    }
    
    void Update()
    {        
        if (this.GetComponent<AttackTarget>().Energy < 1 && this.GetComponent<AttackTarget>().Energy >= 0)
        {
            SkillCDTime -= Time.deltaTime;
            this.GetComponent<AttackTarget>().SetHeroEnergy(1 - SkillCDTime / (mTemplate.CDTime * (1 - CdTimeByBuff)));
        }
        if (this.GetComponent<AttackTarget>().Energy >= 1)
        {
            SkillCDTime = mTemplate.CDTime * (1 - CdTimeByBuff);
            this.GetComponent<AttackTarget>().SetHeroEnergy(1);
        }
        
    } 

    public void CreatAttack()
    {
        if (this.GetComponent<MovementAgent>().IsMoving)
        {
            this.GetComponent<MovementAgent>().enabled = false;
        }
        this.GetComponent<AIAgent>().enabled = false;

        if (this.animation.isPlaying)
        {
            this.animation.Stop();
        }
        this.animation.Play("Skill1");
        // Loop mode keeps the skill animation cycling through the buff instead of playing it once.
        this.animation.wrapMode = WrapMode.Loop;
        StartCoroutine(Init());
    }
    
    public IEnumerator Init()
    {
        EffectMagic = GameApp.InstantiatePrefab("Effect/Prefabs", "Tortoisefx");
        // Parenting the effect to the hero makes it follow the hero while the taunt lasts.
        EffectMagic.transform.parent = this.transform;
        EffectMagic.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 10980.0f - 11330);
        yield return new WaitForSeconds(0.15f);
        if (ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>() == null)
        {
            ShakeInfo.shakeInfo.CameraObj.AddComponent<XShake>();
        }
        XShake mShake = ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>();
        mShake.TimeLength = ShakeInfo.GetShakeLevelInfo(4).TimeLength;
        mShake.ShakeRange = ShakeInfo.GetShakeLevelInfo(4).ShakeRange;
        mShake.Frequency = ShakeInfo.GetShakeLevelInfo(4).Frequency;
        mShake.Damping = ShakeInfo.GetShakeLevelInfo(4).Damping;
        Animator animator = EffectMagic.transform.FindChild("Tortoisefxmd").GetComponent<Animator>();
        animator.SetBool("PlayStand", true);

        Targets = SelectTauntTargets(this.gameObject.transform.position, mTemplate.BuffRange);
        StartEffect(Targets);

        // A unit with mIsHaveSprite gets double base defense plus the bonus. A base of 20 and a
        // bonus of 15 give 55 instead of 35.
        if (this.GetComponent<Monster>().mIsHaveSprite)
        {
            this.GetComponent<AttackTarget>().PhysicalDefense = this.GetComponent<Monster>().Template.PhysicalDefense * 2 + Template.DefenceValue;
        }
        else
        {
            this.GetComponent<AttackTarget>().PhysicalDefense = this.GetComponent<Monster>().Template.PhysicalDefense + Template.DefenceValue;
        }
        // With BuffTime 5 this waits 3.8 s, so 0.15 + 3.8 + 1.05 = 5 s in total.
        yield return new WaitForSeconds(mTemplate.BuffTime - 0.15f - 1.05f);
        // Movement and AI return only if the battle was not quit and the hero is alive. The
        // effect's end state and the defense reset happen in either case.
        if (!GameApp.BattleSystem.Context.VoluntarilyQuit && this.GetComponent<AttackTarget>().Health > 0)
        {
            this.GetComponent<MovementAgent>().enabled = true;
            this.GetComponent<AIAgent>().enabled = true;
        }
        animator.SetBool("PlayDeath", true);
        yield return new WaitForSeconds(1.05f);
        // Defense goes back to the template base value, not to whatever value it held before the
        // taunt.
        this.GetComponent<AttackTarget>().PhysicalDefense = this.GetComponent<Monster>().Template.PhysicalDefense;
        GameObject.Destroy(EffectMagic.gameObject);
    }

    /// <summary>
    /// Only Autoballista, Cannon and MagicStand buildings are affected. Other buildings and
    /// non-building targets in the list are left unchanged.
    /// </summary>
    public void StartEffect(List<AttackTarget> templist)
    {
        foreach (AttackTarget t in templist)
        {            
            if (t.GetComponent<BattleUnit>().Type == BattleUnitType.Building)
            {
                Facility FacilityTarget = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(t.gameObject);
                if (FacilityTarget.FacilityTemplate.BuildType == EBuildingType.Autoballista ||
                    FacilityTarget.FacilityTemplate.BuildType == EBuildingType.Cannon ||
                    FacilityTarget.FacilityTemplate.BuildType == EBuildingType.MagicStand)
                {
                    
                    for (int i = 0; i < t.GetComponent<AIAgent>().AttackTargets.Count; i++)
                    {
                        t.GetComponent<AIAgent>().AttackTargets.Remove(t.GetComponent<AIAgent>().AttackTargets[i]);
                    }
                    // After the list is emptied, the hero becomes the building's only attack
                    // target.
                    t.GetComponent<AIAgent>().AttackTargets.Clear();
                    t.GetComponent<AIAgent>().AttackTargets.Insert(0, this.GetComponent<AttackTarget>());
                    
                }
            }
            
        }
    }  
}
