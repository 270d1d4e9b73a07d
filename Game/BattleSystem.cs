using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs every battle: PvP, PvE, the guide's battles, the castle event, and the replays. EnterBattle
/// starts a new context and takes it through the stages of BattleStage.cs (Ready, Fight, Finish,
/// Exit), one Update at a time. The system makes the fighting units sent in, the attacks, spells and
/// hero skills, keeps the live attack objects and moves each through its stages every frame, and
/// counts the loot.
/// </summary>
public class BattleSystem : KernelSystem
{
    public BattleContext Context;
    public BattleRecorder Recorder;
    public BattlePlayer Player;
    public BattleAssist Assist;

    /// <summary>
    /// Made once, so what subscribes to a stage stays subscribed for every battle.
    /// </summary>
    private List<BattleStage> mStages = new List<BattleStage>();

    private List<AttackObject> mAttackObjects = new List<AttackObject>();

    /// <summary>
    /// Set once the first unit or spell of the battle has set the siege animations going.
    /// </summary>
    private bool mIsFacilityAnimationSet;

    public BattleSystem()
    {
        Context = new BattleContext();
        Recorder = new BattleRecorder();
        Player = new BattlePlayer();
        Assist = new BattleAssist();
    }

    #region KernelSystem

    /// <summary>
    /// Links the stages in their order; a battle then runs them with its own context.
    /// </summary>
    public bool Init()
    {
        mStages.Clear();
        mStages.Add(new BattleReadyStage());
        mStages.Add(new BattleFightStage());
        mStages.Add(new BattleFinishStage());
        mStages.Add(new BattleExitStage());
        for (int i = 0; i < mStages.Count; i++)
        {
            mStages[i].Context = Context;
            mStages[i].LastStage = i > 0 ? mStages[i - 1] : null;
            mStages[i].NextStage = i < mStages.Count - 1 ? mStages[i + 1] : null;
        }
        return true;
    }

    /// <summary>
    /// The replay and the battle input go on while the world is paused (the guide pauses a battle
    /// until the player sends a hero); the stages, the recording and the attacks wait.
    /// </summary>
    public void Update(float elapsed)
    {
        Player.Update(elapsed);
        Assist.Update(elapsed);
        if (CommonSettings.Pause)
        {
            return;
        }
        Recorder.Update(elapsed);
        if (Context.CurrentStage != null)
        {
            Context.CurrentStage.Update(elapsed);
        }
        UpdateAttackObjects(elapsed);
    }

    public void Quit()
    {
        ClearAttackObjects();
    }

    #endregion

    #region Counters

    public BattleStage CurrentStage
    {
        get { return Context.CurrentStage; }
        set { Context.CurrentStage = value; }
    }

    public float DestoryPercent
    {
        get { return Context.DestoryPercent; }
        set { Context.DestoryPercent = value; }
    }

    public int EnemyBuildingKilled
    {
        get { return Context.EnemyBuildingKilled; }
        set { Context.EnemyBuildingKilled = value; }
    }

    public int EnemyTargetKilled
    {
        get { return Context.EnemyTargetKilled; }
        set { Context.EnemyTargetKilled = value; }
    }

    public bool IsEnemyPalaceDamaged
    {
        get { return Context.IsEnemyPalaceDamaged; }
        set { Context.IsEnemyPalaceDamaged = value; }
    }

    public bool IsEnemyPalaceDestroyed
    {
        get { return Context.IsEnemyPalaceDestroyed; }
    }

    #endregion

    #region Battle flow

    /// <summary>
    /// Starts a battle of the attacker's army against the defender's town: a fresh context, the
    /// Ready stage (which makes the defender's town the current one and starts the recording), the
    /// weight of the buildings to destroy, and the heroes' passive skills of both sides.
    /// </summary>
    public void EnterBattle(Town attacker, Town defender, BattleSettlement settlement)
    {
        ClearAttackObjects();
        Context = new BattleContext();
        Context.MyTown = attacker;
        Context.TargetTown = defender;
        Context.Settlement = settlement;
        foreach (BattleStage stage in mStages)
        {
            stage.Context = Context;
            stage.Timer = 0;
        }
        mIsFacilityAnimationSet = false;

        Context.CurrentStage = mStages[0];
        Context.CurrentStage.Init();

        QueryAllBuildingWight();
        Context.AliveWightNum = Context.AllWightNum;
        InitBattleBuffs();
    }

    /// <summary>
    /// A PvE attack: the level's fractions are added to the castle's buildings (Health 0.5 turns 200
    /// health into 300, and so on for defence and damage), as Monster.Create adds them to units.
    /// </summary>
    public void EnterBattle(Town attacker, Town defender, BattleSettlement settlement, LevelTemplate levelTemplate)
    {
        EnterBattle(attacker, defender, settlement);
        foreach (Building building in defender.Buildings)
        {
            AttackTarget target = building.GameObject.GetComponent<AttackTarget>();
            if (target != null)
            {
                target.HealthMax = target.HealthMax + target.HealthMax * levelTemplate.Health;
                target.Health = target.Health + target.Health * levelTemplate.Health;
                target.PhysicalDefense = target.PhysicalDefense + target.PhysicalDefense * levelTemplate.PhysicalDefense;
                target.MagicalDefense = target.MagicalDefense + target.MagicalDefense * levelTemplate.MagicDefense;
            }
            AttackCaster caster = building.GameObject.GetComponent<AttackCaster>();
            if (caster != null)
            {
                caster.PhysicalDamage = caster.PhysicalDamage + caster.PhysicalDamage * levelTemplate.PhysicalDamage;
                caster.MagicalDamage = caster.MagicalDamage + caster.MagicalDamage * levelTemplate.MagicDamage;
            }
        }
    }

    public BattleStage FindStage(BattleStageNames name)
    {
        return mStages.Find(stage => stage.Name == name);
    }

    /// <summary>
    /// The fight begins: the first unit sent, the first spell, or the attack button of a defence.
    /// </summary>
    public void StartBattle()
    {
        Context.IsStarted = true;
        Context.BattleStart = true;
        Context.IsMonsterColorChange = true;
    }

    /// <summary>
    /// The player leaves the battle. The stages see it: a battle that had begun goes on to its
    /// settlement, one that had not goes straight home.
    /// </summary>
    public void ExitBattle()
    {
        Context.VoluntarilyQuit = true;
    }

    /// <summary>
    /// The player has seen the result; the Finish stage moves on.
    /// </summary>
    public void ConfirmBattleResult()
    {
        Context.ConfirmBattleResult = true;
    }

    /// <summary>
    /// Side B's units still in the fight: the living ones and the ones not yet sent (none are left
    /// to send once a PvE monster limit is used up).
    /// </summary>
    public int CensusSurvivalsCountForSideB()
    {
        int count = 0;
        foreach (Monster monster in Monster.Instances)
        {
            if (monster.BattleUnitComp.Side == BattleUnitSide.sideB && monster.AttackTargetComp.Health > 0)
            {
                count++;
            }
        }
        BattleSettlement settlement = Context.Settlement;
        if (settlement.ExpeditionsArmy != null)
        {
            foreach (KeyValuePair<ECombatUnitType, List<CombatUnit>> army in settlement.ExpeditionsArmy)
            {
                if (army.Key == ECombatUnitType.Monster && settlement.mMonsterMax == 0)
                {
                    continue;
                }
                foreach (CombatUnit unit in army.Value)
                {
                    count += unit.Count;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// The battles that are recorded for replays.
    /// </summary>
    private bool IsRecording
    {
        get
        {
            return Context.Settlement != null
                && (Context.Settlement.BattleType == EBattleType.Online
                    || Context.Settlement.BattleType == EBattleType.NpcDefense
                    || Context.Settlement.BattleType == EBattleType.NpcAttack);
        }
    }

    /// <summary>
    /// The battle types in which the player attacks.
    /// </summary>
    private bool IsPlayerAttacking
    {
        get
        {
            EBattleType type = Context.Settlement.BattleType;
            return type == EBattleType.Online || type == EBattleType.NGAttack
                || type == EBattleType.NpcAttack || type == EBattleType.CastleIntrude;
        }
    }

    #endregion

    #region Units

    /// <summary>
    /// Sends one unit of the battle's army (the player's, or the NPC waves of a defence) onto side B,
    /// in the born room chosen (or at the camp beside the castle when none is), with bloodPoint of its
    /// health. False when the army has no such unit left. The first unit begins the fight.
    /// </summary>
    public bool CreateCombatUnit(ECombatUnitType type, int templateId, LevelTemplate levelTemplate, float bloodPoint)
    {
        CombatUnit combatUnit = null;
        List<CombatUnit> units;
        if (Context.Settlement.ExpeditionsArmy != null && Context.Settlement.ExpeditionsArmy.TryGetValue(type, out units))
        {
            combatUnit = units.Find(unit => unit.MonsterTemplate.TemplateID == templateId && unit.Count > 0);
        }
        if (combatUnit == null)
        {
            return false;
        }

        if (!Context.IsStarted)
        {
            StartBattle();
        }
        if (!mIsFacilityAnimationSet)
        {
            SetFacilityAnimation();
        }

        Room room = GameApp.GameWorld.CurrentTown.BornCurrentRoom;
        int row = room != null ? room.Rows : 0;
        int column = room != null ? room.Columns : -1;
        MonsterTemplate template = combatUnit.MonsterTemplate;
        // Heroes take a depth slot before and after, as the sentry room's heroes do.
        if (template.IsItHero)
        {
            CommonSettings.MonsterPosz++;
        }
        Monster monster = Monster.Create(template, BattleUnitSide.sideB, CommonSettings.MonsterPosz, row, column, 0, levelTemplate, combatUnit.IsSpiriteUsed);
        if (template.IsItHero)
        {
            CommonSettings.MonsterPosz++;
        }
        combatUnit.Count = combatUnit.Count - 1;

        monster.AttackTargetComp.HealthPercent = bloodPoint;
        if (template.IsItHero)
        {
            monster.AttackTargetComp.SetHeroEnergy(template.SkillTemplate.InitCDRatio);
        }
        AddPassiveSkills(monster);
        monster.AIAgentComp.enabled = true;
        if (IsRecording)
        {
            Recorder.Record_CreateMonster(monster);
        }
        monster.ShowAppearFx();
        return true;
    }

    /// <summary>
    /// The heroes' passive skills of the battle that name this unit's monster type, as the replay
    /// puts them on a unit it makes: the attack ones on side B heroes and monsters, the defence ones
    /// on the heroes of the other side and on monsters of either side.
    /// </summary>
    private void AddPassiveSkills(Monster monster)
    {
        BufferManager buffers = BufferManager.GetInstance();
        bool isHero = monster.Template.IsItHero;
        bool isSideB = monster.BattleUnitComp.Side == BattleUnitSide.sideB;
        foreach (PassiveSkillTemplate skill in buffers.AttackBuff)
        {
            if (isSideB && IsPassiveSkillTarget(skill, monster))
            {
                buffers.AddAttritubte(monster.gameObject, skill, true);
            }
        }
        foreach (PassiveSkillTemplate skill in buffers.DefenceBuff)
        {
            if ((!isHero || !isSideB) && IsPassiveSkillTarget(skill, monster))
            {
                buffers.AddAttritubte(monster.gameObject, skill, false);
            }
        }
    }

    /// <summary>
    /// The skill's first target is a Lua table listing monster types under Hero and Monster, as
    /// "1,2".
    /// </summary>
    private bool IsPassiveSkillTarget(PassiveSkillTemplate skill, Monster monster)
    {
        if (skill.Targets[0] == null)
        {
            return false;
        }
        XTable targets = XDataExchange.Lua.GetTable(skill.Targets[0]);
        string key = monster.Template.IsItHero ? "Hero" : "Monster";
        if (!targets.Contains(key))
        {
            return false;
        }
        foreach (string monsterType in targets.String(key).Split(','))
        {
            if ((int)monster.Template.MonsterType == int.Parse(monsterType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The passive skills that work in battle: those of the player's heroes in the army when the
    /// player attacks, and those of the heroes stationed in the defending town. A hero with its
    /// spirit running gives them times the spirit's passive skill rate (which a replay reads from its
    /// "2" mark as half again). Both sets go into the recording.
    /// </summary>
    private void InitBattleBuffs()
    {
        BufferManager buffers = BufferManager.GetInstance();
        PassiveSkill passiveSkill = PassiveSkill.GetInstance();
        buffers.AttackBuff.Clear();
        buffers.DefenceBuff.Clear();
        buffers.ClearHeroBuffs();
        passiveSkill.AttactPassiveSkillTarBuffDic.Clear();
        passiveSkill.DefencePassiveSkillTarBuffDic.Clear();

        List<int> attackIds = new List<int>();
        bool isAttackSpirit = false;
        List<CombatUnit> heroes;
        if (IsPlayerAttacking && Context.Settlement.ExpeditionsArmy != null
            && Context.Settlement.ExpeditionsArmy.TryGetValue(ECombatUnitType.Hero, out heroes))
        {
            foreach (CombatUnit unit in heroes)
            {
                Hero hero;
                if (!Context.MyTown.Heroes.TryGetValue(unit.MonsterTemplate.HeroType, out hero))
                {
                    continue;
                }
                isAttackSpirit = isAttackSpirit || unit.IsSpiriteUsed;
                foreach (int skillId in hero.mPassiveSkillLists)
                {
                    PassiveSkillTemplate skill = PassiveSkillTemplate.GetTemplate(skillId);
                    if (skill != null && skill.EnableInBattle)
                    {
                        buffers.AttackBuff.Add(skill);
                        passiveSkill.InitAttackPassiveSkills(skill, unit.IsSpiriteUsed ? CommonSettings.SpiritEffects.f_PassiveSkill : 1f);
                        attackIds.Add(skillId);
                    }
                }
            }
        }

        List<int> defenceIds = new List<int>();
        bool isDefenceSpirit = false;
        foreach (HeroThrone heroThrone in Context.TargetTown.HeroThrones)
        {
            Hero hero = heroThrone.mStationHero;
            if (hero == null)
            {
                continue;
            }
            isDefenceSpirit = isDefenceSpirit || hero.SpiritStartTime > 0;
            foreach (int skillId in hero.mPassiveSkillLists)
            {
                PassiveSkillTemplate skill = PassiveSkillTemplate.GetTemplate(skillId);
                if (skill != null && skill.EnableInBattle)
                {
                    buffers.DefenceBuff.Add(skill);
                    passiveSkill.InitDefencePassiveSkills(skill, hero.SpiritStartTime > 0 ? CommonSettings.SpiritEffects.f_PassiveSkill : 1f);
                    defenceIds.Add(skillId);
                }
            }
        }

        if (IsRecording)
        {
            CommonSettings.ReplayAttackSprite = isAttackSpirit ? 2 : 1;
            CommonSettings.ReplayDefenceSprite = isDefenceSpirit ? 2 : 1;
            Recorder.Record_AddHeroAttackBuff(attackIds);
            Recorder.Record_AddHeroDefenceBuff(defenceIds);
        }
    }

    /// <summary>
    /// The siege starts moving: the swinging maces swing and the castle's door plays its attack.
    /// </summary>
    public void SetFacilityAnimation()
    {
        mIsFacilityAnimationSet = true;
        foreach (Facility facility in GameApp.GameWorld.CurrentTown.Facilities.Values)
        {
            if (facility.FacilityTemplate.BuildType == EBuildingType.SwingingMace)
            {
                facility.GameObject.animation.wrapMode = WrapMode.Loop;
                facility.GameObject.animation.Play("Attack1");
            }
        }
        GameApp.GameWorld.CurrentTown.mTownDoor.GetComponent<Animation>().Play("Attack1");
        GameApp.GameWorld.CurrentTown.mTownDoor.GetComponent<Animation>().wrapMode = WrapMode.ClampForever;
    }

    /// <summary>
    /// The living door of the current town in that cell, or null.
    /// </summary>
    public GameObject GetAliveDoor(int row, int column)
    {
        foreach (Building door in GameApp.GameWorld.CurrentTown.Doors)
        {
            if (door.LocationRows == row && door.LocationColumns <= column
                && column < door.LocationColumns + door.FacilityTemplate.Tile && door.GameObject != null)
            {
                AttackTarget target = door.GameObject.GetComponent<AttackTarget>();
                if (target != null && target.Health > 0)
                {
                    return door.GameObject;
                }
            }
        }
        return null;
    }

    #endregion

    #region Attacks

    /// <summary>
    /// Makes the attack of the template's attack type and starts it; the system then moves it on
    /// every frame until it ends.
    /// </summary>
    public void CreateAttackObject(AttackCaster caster, AttackTarget target, AttackTemplate template, XTable attribute)
    {
        AttackObject attack;
        switch ((AttackType)template.AttackType)
        {
            case AttackType.ChopAttack:
                attack = new ChopAttack(caster, target);
                break;
            case AttackType.LineAttack:
                attack = new LineAttack(caster, target);
                break;
            case AttackType.FollowAttack:
                attack = new FollowAttack(caster, target);
                break;
            case AttackType.PenetrateAttack:
                attack = new PenetrateAttack(caster, target);
                break;
            case AttackType.CurveAttack:
                attack = new CurveAttack(caster, target);
                break;
            case AttackType.ParabolaAttack:
                attack = new ParabolaAttack(caster, target);
                break;
            case AttackType.RollingStoneAttack:
                attack = new RollingStoneAttack(caster, target);
                break;
            case AttackType.RoomAttack:
                attack = new RoomAttack(caster, target);
                break;
            case AttackType.SpringAttack:
                attack = new SpringAttack(caster, target);
                break;
            case AttackType.CircleShoot:
                attack = new CircleShootAttack(caster, target);
                break;
            case AttackType.CannonAttack:
                attack = new CannonAttack(caster, target);
                break;
            case AttackType.SuicideAttack:
                attack = new SuicideAttack(caster, target);
                break;
            case AttackType.RoomContiniousAttack:
                attack = new RoomContiniousAttack(caster, target);
                break;
            default:
                return;
        }
        attack.Template = template;
        attack.Attribute = attribute;
        caster.AliveAttack++;
        mAttackObjects.Add(attack);
        attack.Start();
        if (IsRecording)
        {
            Recorder.Record_CreateAttack(attack);
        }
    }

    /// <summary>
    /// Each attack gets the hook of its stage. One that has done its End stage, or is back to None,
    /// is over and leaves its caster.
    /// </summary>
    private void UpdateAttackObjects(float elapsed)
    {
        foreach (AttackObject attack in mAttackObjects.ToArray())
        {
            if (!mAttackObjects.Contains(attack))
            {
                continue;
            }
            bool isEnding = attack.Stage == AttackStage.End;
            switch (attack.Stage)
            {
                case AttackStage.BeforeReady:
                    attack.BeforeReady(elapsed);
                    break;
                case AttackStage.Ready:
                    attack.DoReady(elapsed);
                    break;
                case AttackStage.BeforeFly:
                    attack.BeforeFly(elapsed);
                    break;
                case AttackStage.Fly:
                    attack.DoFly(elapsed);
                    break;
                case AttackStage.BeforeHit:
                    attack.BeforeHit(elapsed);
                    break;
                case AttackStage.Hit:
                    attack.DoHit(elapsed);
                    break;
                case AttackStage.BeforeEnd:
                    attack.BeforeStop();
                    break;
                case AttackStage.End:
                    attack.DoStop();
                    break;
            }
            if (isEnding || attack.Stage == AttackStage.None)
            {
                RemoveAttackObject(attack);
            }
        }
    }

    private void RemoveAttackObject(AttackObject attack)
    {
        if (mAttackObjects.Remove(attack) && attack.Caster != null)
        {
            attack.Caster.AliveAttack--;
        }
    }

    /// <summary>
    /// Ends every live attack at once, with its effects.
    /// </summary>
    public void ClearAttackObjects()
    {
        AttackObject[] attacks = mAttackObjects.ToArray();
        foreach (AttackObject attack in attacks)
        {
            RemoveAttackObject(attack);
        }
        foreach (AttackObject attack in attacks)
        {
            attack.DoStop();
        }
    }

    #endregion

    #region Spells and hero skills

    /// <summary>
    /// Casts a spell at position. A spell of type 1 is cast by the attackers and strikes the town's
    /// side, one of type 2 is cast for the town on side B. A replay gives the recorded type; else
    /// byPlayer tells whether the player casts it (type 1 when the player attacks) or the NPC does
    /// (the other side). The player's spells get the player's passive skill buffs.
    /// </summary>
    public void CreatMagic(Vector3 position, MagicTemplate template, float type, bool byPlayer)
    {
        int magicType = (int)type;
        if (magicType == 0)
        {
            magicType = byPlayer == IsPlayerAttacking ? 1 : 2;
        }

        GameObject magicObject = new GameObject("Magic" + template.TemplateID);
        magicObject.transform.position = position;
        Magic magic;
        switch (template.MagicType)
        {
            case EMagicType.LightningStorm:
                magic = magicObject.AddComponent<MagicLightningStrom>();
                break;
            case EMagicType.FreezingSpell:
                magic = magicObject.AddComponent<MagicFreezingSpell>();
                break;
            case EMagicType.RemoveTrap:
                magic = magicObject.AddComponent<MagicRemoveTrap>();
                break;
            case EMagicType.EnergeticShield:
                magic = magicObject.AddComponent<MagicEnergeticShield>();
                break;
            case EMagicType.Summon:
                magic = magicObject.AddComponent<MagicSummon>();
                break;
            default:
                Object.Destroy(magicObject);
                return;
        }
        magic.mOwnMagic = magicObject;
        magic.mTemplate = template;
        magic.mPostion = position;
        magic.mType = magicType;
        if (byPlayer)
        {
            BufferManager buffers = BufferManager.GetInstance();
            magic.BuffDamage = buffers.GetSelfBuffValue(EBufferType.SkillMagicDamageBuff);
            magic.BuffMonsterNum = buffers.GetSelfBuffValue(EBufferType.SkillArcaneNumBuff);
            magic.BuffTime = buffers.GetSelfBuffValue(EBufferType.SkillAddMagicTimeBuff);
        }
        if (!mIsFacilityAnimationSet && !Player.IsRunning)
        {
            SetFacilityAnimation();
        }
        if (IsRecording)
        {
            Recorder.Record_CreateMagic(position, template, magicType);
        }
    }

    /// <summary>
    /// Fires the active skill of a hero in the field: level 2 for a hero of the attack, 1 for one of
    /// the defence. Its energy is spent.
    /// </summary>
    public void CreatHeroSkill(EHeroType heroType, int level)
    {
        Dictionary<EHeroType, Monster> heroes = level == 2 ? Monster.AttackHeroDic : Monster.DefenceHeroDic;
        Monster hero;
        if (!heroes.TryGetValue(heroType, out hero) || hero == null)
        {
            return;
        }
        CheckSkillTypeAndAddSkill(hero, 0);
        hero.AttackTargetComp.SetHeroEnergy(0f);
        if (IsRecording)
        {
            Recorder.RecordHeroSkill(heroType, level);
        }
    }

    /// <summary>
    /// Gives the hero the skill component of its skill type (once; it then charges the energy) with
    /// its skill template and side, and fires it. A side B hero strikes the town's side (2), any
    /// other strikes side B (1).
    /// </summary>
    public void CheckSkillTypeAndAddSkill(Monster monster, int index)
    {
        SkillTemplate skill = monster.Template.SkillTemplate;
        int type = monster.BattleUnitComp.Side == BattleUnitSide.sideB ? 2 : 1;
        switch (skill.SkillType)
        {
            case EHeroSkillType.PowerGeyser:
                HeroAttackPowerGeyser powerGeyser = GetOrAddSkill<HeroAttackPowerGeyser>(monster, skill, type);
                powerGeyser.CreatAttack();
                break;
            case EHeroSkillType.Taunt:
                HeroAttackTaunt taunt = GetOrAddSkill<HeroAttackTaunt>(monster, skill, type);
                taunt.CreatAttack();
                break;
            case EHeroSkillType.Dragonfly:
                HeroAttackDragonfly dragonfly = GetOrAddSkill<HeroAttackDragonfly>(monster, skill, type);
                dragonfly.CreatAttack();
                break;
            case EHeroSkillType.Missile:
                HeroAttackMissile missile = GetOrAddSkill<HeroAttackMissile>(monster, skill, type);
                missile.CreatAttack();
                break;
        }
    }

    private T GetOrAddSkill<T>(Monster monster, SkillTemplate skill, int type) where T : HeroAttack
    {
        T attack = XUtility.FindOrCreateComponent<T>(monster.gameObject);
        attack.mTemplate = skill;
        attack.mType = type;
        return attack;
    }

    #endregion

    #region Loot

    /// <summary>
    /// Gold held by the target: the stock of a mine, a storage or the palace.
    /// </summary>
    public int QueryGoldAmount(AttackTarget target)
    {
        Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(target.gameObject);
        if (facility is Mine)
        {
            return (int)((Mine)facility).GoldStock;
        }
        if (facility is Storage)
        {
            return ((Storage)facility).GoldStock;
        }
        if (facility is Palace)
        {
            return ((Palace)facility).GoldStock;
        }
        return 0;
    }

    public int QueryMeatAmount(AttackTarget target)
    {
        Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(target.gameObject);
        if (facility is Mine)
        {
            return (int)((Mine)facility).MeatStock;
        }
        if (facility is Storage)
        {
            return ((Storage)facility).MeatStock;
        }
        if (facility is Palace)
        {
            return ((Palace)facility).MeatStock;
        }
        return 0;
    }

    /// <summary>
    /// The share of the target's stock that can be taken: a mine's output not yet collected lies in
    /// the open and goes whole, while a storage or the palace gives up a fifth of what it keeps.
    /// </summary>
    public float ComputePlunderRatio(AttackTarget target)
    {
        Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(target.gameObject);
        if (facility is Mine)
        {
            return 1f;
        }
        if (facility is Storage || facility is Palace)
        {
            return 0.2f;
        }
        return 0f;
    }

    /// <summary>
    /// Takes the target's loot: its share of gold and meat, in the part of its health that is gone
    /// (all of it once destroyed). For example 1000 gold at a ratio of 0.2 with 40% health left gives
    /// 120. The loot goes to the settlement, and its facility into the loot record.
    /// </summary>
    public void Plunder(AttackTarget target)
    {
        BattleSettlement settlement = Context.Settlement;
        float lost = 1f - target.HealthPercent;
        int gold = (int)(target.GoldAmount * target.GoldRatio * lost);
        int meat = (int)(target.MeatAmount * target.MeatRatio * lost);
        settlement.AcquireGold = settlement.AcquireGold + gold;
        settlement.AcquireMeat = settlement.AcquireMeat + meat;
        Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(target.gameObject);
        if (facility != null)
        {
            settlement.AddLootGold(facility.FacilityId, gold);
            if (target.MeatAmount > 0)
            {
                settlement.AddLootMeat(facility.FacilityId, meat);
            }
        }
    }

    /// <summary>
    /// The weight of all the current town's buildings that can be destroyed; the destroyed share of
    /// it is the battle's destruction.
    /// </summary>
    public void QueryAllBuildingWight()
    {
        int weight = 0;
        foreach (Building building in GameApp.GameWorld.CurrentTown.Buildings)
        {
            if (building.FacilityTemplate.CanBeAttacked)
            {
                weight += building.FacilityTemplate.DestroyWeight;
            }
        }
        Context.AllWightNum = weight;
    }

    /// <summary>
    /// The palace has fallen: the whole town is destroyed.
    /// </summary>
    public void DestoryPalace()
    {
        Context.IsEnemyPalaceDestroyed = true;
        Context.DestoryPercent = 1f;
        CommonSettings.DestoryAllBuildings = true;
    }

    #endregion
}
