/*
 * Drives a hero's summoning skill. Update refills the hero's energy over the buffed cooldown. When
 * CreatAttack is called, it pauses the hero's movement and AI, plays the skill animation and
 * starts Init. Init waits, finds the room under the hero, runs StartSummon to completion and then
 * re-enables the hero. StartSummon spaces out CreatMonster coroutines. Each one spawns a monster,
 * plays its birth animation, records it for some battle types and later sets it moving.
 */
using UnityEngine;
using System.Collections;

public class HeroAttackDragonfly : HeroAttack
{
	void Start () 
	{
        CdTimeByBuff = BufferManager.GetInstance().GetHeroCdTime(GetComponent<Monster>());
        // The countdown starts at the full cooldown less the buff reduction, and that same total
        // is used as the divisor in Update.
        SkillCDTime = mTemplate.CDTime - CdTimeByBuff;
	}

	void Update () 
	{
        // Energy is the elapsed fraction of the cooldown. With CDTime 10 and a buff of 2, after 2
        // seconds SkillCDTime is 6 and energy is 1 - 6/8 = 0.25. A negative energy stops the
        // countdown.
        if (GetComponent<AttackTarget>().Energy < 1 && GetComponent<AttackTarget>().Energy >= 0)
            SkillCDTime -= Time.deltaTime;
        if (GetComponent<AttackTarget>().Energy < 1 && GetComponent<AttackTarget>().Energy >= 0)
            GetComponent<AttackTarget>().SetHeroEnergy(1 - (SkillCDTime / (mTemplate.CDTime - CdTimeByBuff)));
        // Once energy is full, the countdown is reset and energy is held at exactly 1.
        if (GetComponent<AttackTarget>().Energy >= 1)
        {
            SkillCDTime = mTemplate.CDTime - CdTimeByBuff;
            GetComponent<AttackTarget>().SetHeroEnergy(1);
        }
	}

    public void CreatAttack()
    {
        if (GetComponent<MovementAgent>().IsMoving)
        {
            GetComponent<MovementAgent>().enabled = false;
        }
        GetComponent<AIAgent>().enabled = false;
        if (animation.isPlaying)
        {
            animation.Stop();
        }
        animation.Play("Skill1");
        animation.wrapMode = WrapMode.Once;
        StartCoroutine(Init());
    }

    public IEnumerator Init()
    {
        // Gives the skill animation time to play before anything is summoned.
        yield return new WaitForSeconds(1.5f);

        Room r = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(transform.position);

        yield return StartCoroutine(StartSummon(r));

        yield return new WaitForSeconds(0.5f);

        // Both components are enabled here whether or not MovementAgent was disabled in
        // CreatAttack.
        GetComponent<MovementAgent>().enabled = true;
        GetComponent<AIAgent>().enabled = true;
    }

    public IEnumerator StartSummon(Room r)
    {
        int SummonNumber = 0;
        // With mIsHaveSprite the count doubles, so BoomNumber 3 gives 6 spawns.
        if (GetComponent<Monster>().mIsHaveSprite)
        {
            SummonNumber = mTemplate.BoomNumber * 2;
            }
        else
        {
            SummonNumber = mTemplate.BoomNumber;
        }

      
        for (int i = 0; i < SummonNumber; i++)
        {
            // Spawning is skipped with no settlement or in replays, but the wait still runs. For
            // any count above zero, the loop lasts about one second.
            if (GameApp.BattleSystem.Context.Settlement != null && GameApp.BattleSystem.Context.Settlement.BattleType != EBattleType.Replay)
            StartCoroutine(CreatMonster(r, mTemplate, GetComponent<BattleUnit>().Side));
            yield return new WaitForSeconds(1f / SummonNumber);
        }
    }

    public IEnumerator CreatMonster(Room r, SkillTemplate template, BattleUnitSide side)
    {
        Monster monster = Monster.Create(template.Monstertype, side, CommonSettings.MonsterPosz, r.Rows, r.Columns);
        // Shifts the spawn randomly by up to 5 units either way along x.
        monster.transform.position = new Vector3(monster.transform.position.x + Random.Range(-5.0f, 5.0f), monster.transform.position.y, monster.transform.position.z);
        if (!monster.animation.IsPlaying("Born"))
        {
            monster.animation.Play("Born");
            monster.animation.wrapMode = WrapMode.Once;
        }
        if (GameApp.BattleSystem.Context.Settlement != null)
        {
            if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                GameApp.BattleSystem.Recorder.Record_CreateMonster(monster);
        }
        yield return new WaitForSeconds(1);

        monster.animation.Play("Stand");
        // Staggers the start of movement with a random delay of 0 to 3 seconds.
        yield return new WaitForSeconds(Random.Range(0.0f, 3.0f));
        if (GameApp.BattleSystem.Context.Settlement != null)
        {
            if (GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
                GameApp.BattleSystem.Recorder.Record_StartMove(monster.gameObject.GetComponent<MovementAgent>());
            // With no settlement, the spawned monster's AI and movement are not enabled here.
            monster.gameObject.GetComponent<AIAgent>().enabled = true;
            monster.gameObject.GetComponent<MovementAgent>().enabled = true;
        }
    }
}
