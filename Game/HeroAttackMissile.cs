/*
 * Runs a hero skill that fires missile effects at randomly chosen enemies. Update refills the
 * hero's energy gauge over three seconds during battle, starting from the energy the hero had at
 * Start. CreatAttack stops movement and AI, plays the skill animation and starts Init. After a
 * delay, Init picks targets (or reuses recorded ones in a replay) and launches one tweened effect
 * per pick. Targets and Effects act as parallel queues: each finished tween pops the front pair,
 * damages that unit and destroys that effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroAttackMissile : HeroAttack
{

    public float Cdtime;

    public List<BattleUnit> targets;
    public List<GameObject> Effects;
    public List<int> targetsNum;

    void Start()
    {
        targets = new List<BattleUnit>();
        Effects = new List<GameObject>();
        targetsNum = new List<int>();
        // Seeds the refill offset with the starting energy; Update uses it so the gauge continues
        // from that value instead of from zero.
        Cdtime = GetComponent<AttackTarget>().Energy;
        SkillCDTime = 3f;
    }
 
    void Update()
    {
        if (GameApp.BattleSystem.Context.IsStarted)
        {
            // Energy is 1 + Cdtime - SkillCDTime/3. With Cdtime 0.4, it starts at 0.4 and reaches
            // 1 once SkillCDTime drops to 1.2, after 1.8 s. Negative energy is never refilled
            // here.
            if (this.GetComponent<AttackTarget>().Energy < 1 && this.GetComponent<AttackTarget>().Energy >= 0)
            {
                SkillCDTime -= Time.deltaTime;
                this.GetComponent<AttackTarget>().SetHeroEnergy(1 + Cdtime - SkillCDTime / 3);
            }
            if (this.GetComponent<AttackTarget>().Energy >= 1)
            {
                // Once the gauge is full, Cdtime is zeroed, so later refills take the full three
                // seconds.
                SkillCDTime = 3f;
                this.GetComponent<AttackTarget>().SetHeroEnergy(1);
                Cdtime = 0f;
            }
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
        this.animation.wrapMode = WrapMode.Once;
        StartCoroutine(Init());
    }
    
    public IEnumerator Init()
    {
        // Targets are chosen only 2.15 s after the animation starts.
        yield return new WaitForSeconds(2.15f);
        List<AttackTarget> targetList = SelectMissileTargets();
        List<AttackTarget> tempList = new List<AttackTarget>();
        Vector3 startPoint = GetComponent<BattleUnit>().AttackPoint.transform.position;

        this.GetComponent<MovementAgent>().enabled = true;
        this.GetComponent<AIAgent>().enabled = true;
        // Outside replays the random picks are recorded, and a replay reads them back so it hits
        // the same units in the same order.
        if (GameApp.BattleSystem.Context.Settlement.BattleType != EBattleType.Replay)
        {
            for (int i = 0; i < mTemplate.MagicBulletNumber && targetList.Count > 0; i++)
            {
                // Picks with repeats, so one enemy can take several missiles; an empty target list
                // yields no picks.
                int tempNum = UnityEngine.Random.Range(0, targetList.Count);
                tempList.Add(targetList[tempNum]);
            }
            GameApp.BattleSystem.Recorder.RecordMissileTargets(tempList);
        }
        else
        {
            tempList = GameApp.BattleSystem.Player.mMissleTargets;
        }

        for (int i = 0; i < tempList.Count; i++)
        {
            GameObject movingObj = GameApp.InstantiatePrefab("Effect/Prefabs", "Magicbullet4");
            // Each missile starts at the unit's own position.
            movingObj.transform.position = this.GetComponent<BattleUnit>().transform.position;
            TweenPosition moveTween = movingObj.AddComponent<TweenPosition>();
            moveTween.duration = 0.7f;
            // Both tween ends share the bullet z depth, so the missile moves only in x and y.
            moveTween.from = new Vector3(movingObj.transform.position.x, movingObj.transform.position.y, CommonSettings.ZDepthBullet);
            // The end point is the target's position at launch; the missile does not follow a
            // target that moves afterwards.
            moveTween.to = new Vector3(tempList[i].transform.position.x, tempList[i].transform.position.y, CommonSettings.ZDepthBullet);
            moveTween.onFinished.Add(new EventDelegate(OnMovingFinished));
            targets.Add(tempList[i].GetComponent<BattleUnit>());
            Effects.Add(movingObj);
            // Launches are 0.3 s apart and every tween lasts 0.7 s, so tweens finish in launch
            // order, which matches the front-of-queue handling in OnMovingFinished.
            yield return new WaitForSeconds(0.3f);
        }      
    }

    public void OnMovingFinished()
    {
        // Takes the oldest queued target and effect, on the assumption that the tween that just
        // finished is the oldest one in flight.
        DamgeOnTarget(targets[0].GetComponent<AttackTarget>());
        GameObject.Destroy(Effects[0]);
        targets.Remove(targets[0]);
        Effects.Remove(Effects[0]);
    }
    
}
