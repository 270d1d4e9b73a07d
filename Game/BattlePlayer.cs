/*
 * Replays a recorded battle: Begin unpacks a version-tagged, length-checked, Base64 and
 * LZF-compressed record into an ordered list of keyframe strings, and Update then advances a
 * speed-scaled timer and plays every pending keyframe whose time has passed. Each keyframe starts
 * with a one-character type code and a three-character time, which Play uses to dispatch to a
 * Play_ handler. Handlers parse fixed-width fields after index 4 with Coding.To10Coding and act on
 * the game world. Actors are found by recorded instance id through mActors, which Play_EnterBattle
 * fills for buildings and Play_CreateMonster fills for monsters, so later frames depend on those
 * frames having played first.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePlayer
{
    /// <summary>
    /// 是否正在回放
    /// </summary>
    private bool mIsRunning = false;

    /// <summary>
    /// 计时器
    /// </summary>
    private float mTimer = 0f;

    /// <summary>
    /// 播放速度
    /// </summary>
    private float mSpeed = 1f;

    /// <summary>
    /// Set by Play_EnterBattle from the town's mIsInitOver flag once the replayed town has been
    /// loaded.
    /// </summary>
    private bool mIsFinishBuildTown = false;

    /// <summary>
    /// mFrames holds every decoded keyframe; mFramesStart holds those not yet played, in record
    /// order; mFramesEnd collects the frames played during one Update so they can be removed after
    /// the loop.
    /// </summary>
    private List<string> mFramesStart = new List<string>();
    private string[] mFrames = null;
    private List<string> mFramesEnd = new List<string>();

    /// <summary>
    /// 安放在此的战斗者
    /// </summary>
    private Dictionary<int, BattleUnit> mActors = new Dictionary<int, BattleUnit>();

    //初始化曾经生产过buffer栈
    public List<AttackTarget> mSpringTargets = new List<AttackTarget>();
    /// <summary>
    /// Both lists are rebuilt from instance ids by Play_SpringAttack and Play_MissleTargets;
    /// entries can be null when an id has no registered actor.
    /// </summary>
    public List<AttackTarget> mMissleTargets = new List<AttackTarget>();

    public bool IsRunning
    {
        // True from a successful Begin until End runs or Update finds no pending frames.
        get { return mIsRunning; }
    }

    public float Time
    {
        // Setting this moves playback time: a higher value makes the next Update play every
        // pending frame up to it, but a lower value replays nothing, because played frames are
        // already gone from mFramesStart.
        get { return mTimer; }
        set { mTimer = value; }
    }

    public bool IsFinishBuildTown
    {
        // Exposed for callers; inside this class it is only written, by Play_EnterBattle.
        get { return mIsFinishBuildTown; }
        set { mIsFinishBuildTown = value; }
    }

    public float Length
    {
        get
        {
            // The last keyframe's time is the replay length, since frames are stored in time
            // order.
            if (this.mFrames.Length <= 0)
                return 0;

            // Characters 1 to 3 of a keyframe are its time in hundredths of a second; for example,
            // a decoded value of 4500 gives a length of 45 seconds.
            return Coding.To10Coding(mFrames[mFrames.Length - 1].Substring(1, 3)) / 100f;
        }
    }

    public float Speed
    {
        // Multiplies the elapsed time added in Update; 2 plays the replay at double speed, 0
        // pauses it.
        get { return mSpeed; }
        set { mSpeed = value; }
    }

    /// <summary>
    /// 开始回放
    /// </summary>
    public bool Begin(string battle)
    {
        //检查版本号是否一致
        if (battle.Contains(GameApp.BattleSystem.Recorder.RecordVersion))
        {
            // The record must contain the recorder's current version string; it is stripped out
            // before the rest is parsed, otherwise Begin returns false.
            battle = battle.Replace(GameApp.BattleSystem.Recorder.RecordVersion, string.Empty);
        }
        else
        {
            // The record is left untouched and playback does not start when the version string is
            // missing.
            return false;
        }

        //先解压再回放
        string[] strCompreesLength = battle.Split('*');
        //检查压缩后的字符串长度
        if (strCompreesLength[0].Length.ToString() != strCompreesLength[1])
            return false;

        //解压缩
        battle = string.Empty;
        // After the split, the text before '*' is the compressed payload and the text after it is
        // that payload's character count written in decimal; Begin returns false when they
        // disagree.
        battle = strCompreesLength[0];
        battle = string.Empty;
        battle = strCompreesLength[0];
        // The payload is Base64 text of LZF-compressed UTF-8, so it is decoded in that order
        // before the shortened notation is expanded by RecoveData.
        byte[] bytes = System.Convert.FromBase64String(battle);
        byte[] newb = CLZF2.Decompress(bytes);
        string newconten = System.Text.Encoding.UTF8.GetString(newb, 0, newb.Length);
        battle = string.Empty;
        battle = RecoveData(newconten);

        // The timer restarts at zero, so frame times are measured from the start of the replay.
        mIsRunning = true;
        mTimer = 0f;
        mFrames = null;
        // Keyframes are separated by '^' once RecoveData has restored them.
        mFrames = battle.Split('^');

        mFramesStart.Clear();

        // Makes the first Play_CreateMonster or Play_CreateMagic frame of this replay start the
        // swinging-mace and town-door animations.
        mIsFirstCreat = true;
        for (int i = 0; i < mFrames.Length; i++)
        {
            // Every frame starts as pending; Update removes frames from this list as they play.
            mFramesStart.Add(mFrames[i]);
        } 

        return true;
    }

    /// <summary>
    /// 恢复被精简过的语句
    /// </summary>
    /// <param name="battle"></param>
    /// <returns></returns>
    public string RecoveData(string battle)
    {
        // Each single character here becomes an opening character plus a '<' marker, and the later
        // replacements turn the opening character into a '^' separator and a type code; for
        // example, a backquote becomes "@<", then "^2<", which is a type-2 frame whose time is
        // still to be filled in.
        battle = battle.Replace("`", "@<");//0等于5
        battle = battle.Replace("|", "#<");//1等于6
        battle = battle.Replace(".", "$<");//2等于7
        battle = battle.Replace(">", "%<");//3等于8
        battle = battle.Replace(":", "&<");//4等于9

        battle = battle.Replace("?", "(<");
        battle = battle.Replace("]", ")<");
        battle = battle.Replace("\\", "!<");

        // This step has to run after the first group, because the first group produces the very
        // characters it replaces.
        battle = battle.Replace("@", "^2");
        battle = battle.Replace("#", "^3");
        battle = battle.Replace("$", "^4");
        battle = battle.Replace("%", "^5");
        battle = battle.Replace("&", "^6");

        battle = battle.Replace("(", "^7");
        battle = battle.Replace(")", "^8");
        battle = battle.Replace("!", "^9");

        // Splitting on '^' yields one segment per keyframe.
        string[] temp = battle.Split('^');
        for (int i = 0; i < temp.Length; i++)
        {
            // A segment with '<' is a shortened frame: every occurrence of its character at index
            // 1 is replaced with the previous segment's three time characters, so it shares the
            // time of the frame before it. Segments are handled in order, so that previous segment
            // has already been restored.
            if (temp[i].Contains("<"))
            {
                //字符结尾有小于的 就是缩小了的字符
                temp[i] = temp[i].Replace(temp[i].Substring(1, 1), temp[i - 1].Substring(1, 3));
            }
        }

        battle = string.Empty;
        // The segments are joined again with '^' between them, giving the text that Begin splits
        // into frames.
        for (int i = 0; i < temp.Length; i++)
        {
            battle += temp[i];
            if (i != temp.Length - 1)
            {
                battle += "^";
            }
        }

        return battle;
    }

    /// <summary>
    /// 结束回放
    /// </summary>
    public void End()
    {
        // Marks the battle as quit before the replayed scene is torn down; Play_EnterBattle sets
        // this back to false at the start of the next replay.
        GameApp.BattleSystem.Context.VoluntarilyQuit = true;

        // The door's particle is reached through the door's AnimationController, so it is
        // destroyed before the door itself.
        Object.Destroy(GameApp.GameWorld.CurrentTown.mTownDoor.GetComponent<AnimationController>().Particle);
        Object.Destroy(GameApp.GameWorld.CurrentTown.mTownDoor);

        mFramesStart.Clear();
        // After End, the Length property cannot be read until Begin runs again, because it reads
        // mFrames.
        mFrames = null;

        // Every monster created during playback is removed, along with any live attack objects.
        foreach (Monster monsterPlayer in Monster.Instances)
        {
            Object.Destroy(monsterPlayer.gameObject);
        }

        GameApp.BattleSystem.ClearAttackObjects();
        this.mIsRunning = false;
    }


    /// <summary>
    /// 回放进程
    /// </summary>
    /// <param name="elapse"></param>
    public void Update(float elapse)
    {
        // Does nothing unless Begin has succeeded and playback has not ended.
        if (!mIsRunning)
            return;

        //累加播放计时
        this.mTimer += elapse * mSpeed;

        // When no frames are pending, playback stops on this call without playing anything.
        if (mFramesStart.Count > 0)
        {
            foreach (var frame in mFramesStart)
            {
                // Frames are checked from the front; a frame plays once its time is strictly less
                // than the timer. For example, at speed 1 with a timer of 1.23, frames stamped
                // 1.20 play while a frame stamped 1.23 waits for the next call.
                float keyframeTime = Coding.To10Coding(frame.Substring(1, 3)) / 100f;

                if (keyframeTime < mTimer)
                {
                    Play(frame);
                    mFramesEnd.Add(frame);
                }
                else
                {
                    // Stops at the first frame still in the future; this relies on frames being
                    // stored in time order.
                    break;
                }
            }

            // Played frames are removed after the loop, because removing them from mFramesStart
            // while enumerating it would throw.
            foreach (var frame in mFramesEnd)
            {
                mFramesStart.Remove(frame);
            }
            mFramesEnd.Clear();
        }
        else
        {
            mIsRunning = false;
        }
    }

    public delegate void Playback_CreateBuilding_Func(int instanceId, GameObject building);

    /// <summary>
    /// 向内部安放一个BattleUnit
    /// </summary>
    /// <param name="instanceId"></param>
    /// <param name="battleUnit"></param>
    public void InsertActor(int instanceId, BattleUnit battleUnit)
    {
        // Adds the unit, or replaces any unit already stored under the same id.
        mActors[instanceId] = battleUnit;
    }

    /// <summary>
    /// 通过id查询战斗演员
    /// </summary>
    public T SelectActor<T>(int instanceId) where T : Component
    {
        // Returns null when the id is not registered, or when the stored unit has no component of
        // type T.
        BattleUnit battleUnit = null;
        mActors.TryGetValue(instanceId, out battleUnit);
        if (battleUnit == null) return null;

        return battleUnit.GetComponent<T>();
    }

    /// <summary>
    /// 播放主体函数
    /// </summary>
    private void Play(string keyframe)
    {
        // The first character of a keyframe selects its handler; characters 1 to 3 are its time,
        // so the handlers' own fields begin at index 4.
        string function = keyframe.Substring(0, 1);
        switch (function)
        {
            case "1":
                this.Play_EnterBattle(keyframe);
                break;
            case "2":
                this.Play_CreateMonster(keyframe);
                break;
            case "3":
                this.Play_CreateMagic(keyframe);
                break;
            case "4":
                this.Play_CreateAttack(keyframe);
                break;
            case "5":
                this.Play_StartMove(keyframe);
                break;
            case "6":
                this.Play_StopMove(keyframe);
                break;
            case "7":
                this.Play_Damage(keyframe);
                break;
            case "8":
                this.Play_Death(keyframe);
                break;
            case "9":
                this.Play_StartMoveTo(keyframe);
                break;
            case "a":
                this.Play_EndDelay(keyframe);
                break;
            case "b":
                this.Play_SpringAttack(keyframe);
                break;
            case "c":
                this.Play_HeroSkill(keyframe);
                break;
            case "d":
                this.Play_MissleTargets(keyframe);
                break;
            case "e":
                this.Play_BuffAdd(keyframe);
                break;

            case "f":
                Play_BuffAttackAdd(keyframe);
                break;

            case "g":
                Play_BuffDefenceAdd(keyframe);
                break;

            // Unknown type codes are ignored.
            default:
                break;
        }
    }

    /// <summary>
    /// 进入战斗
    /// </summary>
    private void Play_EnterBattle(string keyframe)
    {
        // Any pending settlement is tagged as a replay, so the result is not treated as a live
        // battle.
        if (GameApp.BattleSystem.Context.Settlement != null)
        {
            GameApp.BattleSystem.Context.Settlement.BattleType = EBattleType.Replay;
        }
        // Everything after the four header characters is Lua table text describing the town to
        // rebuild.
        keyframe = keyframe.Substring(4, keyframe.Length - 4);
        XTable table = XDataExchange.Lua.GetTable(keyframe);
        CS_Town townInformation = Town.GetSCTownByXTable(table);

        Town town = new Town();
        // The handler is attached before LoadTownInfo, so each building it creates that has a
        // BattleUnit is registered under its recorded instance id for later frames to look up.
        town.Playback += (instanceId, building) =>
        {
            var actor = building.GetComponent<BattleUnit>();
            if (actor != null)
            {
                mActors[instanceId] = actor;
            }
        };
        town.LoadTownInfo(townInformation);
        GameApp.GameWorld.SetCurrentTown(town);

        GameApp.BattleSystem.Context.DestoryPercent = 0;
        // The destroy percentage and building weights are reset for the new town, and the alive
        // weight starts equal to the total weight.
        GameApp.BattleSystem.QueryAllBuildingWight();
        GameApp.BattleSystem.Context.AliveWightNum = GameApp.BattleSystem.Context.AllWightNum;
        if (town.mIsInitOver)
        {
            mIsFinishBuildTown = true;
        }
        else
        {
            mIsFinishBuildTown = false;
        }
        // Monsters left over from an earlier scene are removed before any create-monster frame
        // runs.
        Monster.DestroyAll();

        GameApp.BattleSystem.Context.VoluntarilyQuit = false;

    }

    /// <summary>
    /// 创建小怪
    /// </summary>
    private void Play_CreateMonster(string keyframe)
    {
        // This block runs only once per replay and is shared with Play_CreateMagic: whichever of
        // the two plays first starts the looping mace animations and the door's clamped attack
        // animation.
        if (mIsFirstCreat == true)
        {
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
            mIsFirstCreat = false;
        }

        // Layout: template (2 chars), instance id (2), side (1), row (1), then the column
        // in the remaining characters.
        int templateId = Coding.To10Coding(keyframe.Substring(4, 2));
        // For example, a frame with 12 characters has a two-character column field at index 10,
        // while a frame with 11 characters has a one-character column field.
        int instanceId = Coding.To10Coding(keyframe.Substring(6, 2));
        BattleUnitSide ownership = (BattleUnitSide)Coding.To10Coding(keyframe.Substring(8, 1));
        int row = Coding.To10Coding(keyframe.Substring(9, 1));
        int col = Coding.To10Coding(keyframe.Substring(10, keyframe.Length - 10));

        // A hero increments CommonSettings.MonsterPosz both before and after it is created, so it
        // gets a depth value of its own and the next unit starts from a new value too.
        if (MonsterTemplate.GetTemplate(templateId).IsItHero == true)
        {
            CommonSettings.MonsterPosz++;
        }

        Monster monster = Monster.Create(templateId, ownership, CommonSettings.MonsterPosz, row, col, 0, null, false);

        if (MonsterTemplate.GetTemplate(templateId).IsItHero == true)
        {
            CommonSettings.MonsterPosz++;
        }

        //buffer增加属性值
        for (int i = 0; i < BufferManager.GetInstance().AttackBuff.Count; i++)
        {
            if (BufferManager.GetInstance().AttackBuff[i] != null)
            {
                // Only the first target string of each attack buff is read; it is Lua table text
                // whose "Hero" or "Monster" entry is a comma-separated list of monster type
                // numbers.
                string attackTargetStr = BufferManager.GetInstance().AttackBuff[i].Targets[0];
                if (attackTargetStr == null)
                {
                    continue;
                }
                XTable talbe = XDataExchange.Lua.GetTable(attackTargetStr);

                //英雄
                if (MonsterTemplate.GetTemplate(templateId).IsItHero == true)
                {
                    if (talbe.Contains("Hero"))
                    {
                        string str = talbe.String("Hero");
                        string[] strNums = str.Split(',');
                        for (int j = 0; j < strNums.Length; j++)
                        {
                            // Attack buffs are applied only to units on sideB whose monster type
                            // is in the list; int.Parse throws if an entry is not a plain integer.
                            if ((int)(monster.Template).MonsterType == int.Parse(strNums[j]) && ownership == BattleUnitSide.sideB)
                            {
                                BufferManager.GetInstance().AddAttritubte(monster.gameObject, BufferManager.GetInstance().AttackBuff[i], true);
                            }
                        }
                    }
                }
                else
                {
                    if (talbe.Contains("Monster"))
                    {
                        string str = talbe.String("Monster");
                        string[] strNums = str.Split(',');
                        for (int j = 0; j < strNums.Length; j++)
                        {
                            if ((int)(monster.Template).MonsterType == int.Parse(strNums[j]) && ownership == BattleUnitSide.sideB)
                            {
                                BufferManager.GetInstance().AddAttritubte(monster.gameObject, BufferManager.GetInstance().AttackBuff[i], true);
                            }
                        }
                    }
                }
            }
        }
        for (int i = 0; i < BufferManager.GetInstance().DefenceBuff.Count; i++)
        {
            if (BufferManager.GetInstance().DefenceBuff[i] != null)
            {
                string attackTargetStr = BufferManager.GetInstance().DefenceBuff[i].Targets[0];
                if (attackTargetStr == null)
                {
                    continue;
                }
                XTable talbe = XDataExchange.Lua.GetTable(attackTargetStr);

                if (MonsterTemplate.GetTemplate(templateId).IsItHero == true)
                {
                    if (talbe.Contains("Hero"))
                    {
                        string str = talbe.String("Hero");
                        string[] strNums = str.Split(',');
                        for (int j = 0; j < strNums.Length; j++)
                        {
                            // For heroes, defence buffs are applied only to units that are not on
                            // sideB.
                            if ((int)(monster.Template).MonsterType == int.Parse(strNums[j])
                                && ownership != BattleUnitSide.sideB)
                            {
                                BufferManager.GetInstance().AddAttritubte(monster.gameObject, BufferManager.GetInstance().DefenceBuff[i], false);
                            }
                        }
                    }
                }

                else
                {
                    if (talbe.Contains("Monster"))
                    {
                        string str = talbe.String("Monster");
                        string[] strNums = str.Split(',');
                        for (int j = 0; j < strNums.Length; j++)
                        {
                            // For non-hero monsters, defence buffs have no side check, so a
                            // matching type on either side gets the buff.
                            if ((int)(monster.Template).MonsterType == int.Parse(strNums[j]))
                            {
                                BufferManager.GetInstance().AddAttritubte(monster.gameObject, BufferManager.GetInstance().DefenceBuff[i], false);
                            }
                        }
                    }
                }
            }
        }


        // Registered last, so later frames that use this instance id find the new monster's
        // BattleUnit.
        mActors[instanceId] = monster.BattleUnitComp;
    }

    /// <summary>
    /// 创建法术
    /// </summary>
    private void Play_CreateMagic(string keyframe)
    {
        if (mIsFirstCreat == true)
        {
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
            mIsFirstCreat = false;
        }

        // The fields are a two-character template id, then x and y as four characters each in
        // hundredths, then a one-character type; for example, a decoded x of 1250 places the spell
        // at 12.5.
        int templateId = Coding.To10Coding(keyframe.Substring(4, 2));
        Vector2 coordinate = new Vector2(Coding.To10Coding(keyframe.Substring(6, 4)) / 100f, Coding.To10Coding(keyframe.Substring(10, 4)) / 100f);
        int type = Coding.To10Coding(keyframe.Substring(14, 1));

        MagicTemplate magicTemplate = MagicTemplate.GetTemplate(templateId);
        if (magicTemplate != null)
        {
            // Frames whose magic template cannot be found are skipped.
            GameApp.BattleSystem.CreatMagic(coordinate, magicTemplate, type, true);
        }
    }

    /// <summary>
    /// 创建攻击对象
    /// </summary>
    private void Play_CreateAttack(string keyframe)
    {
        int attacker = Coding.To10Coding(keyframe.Substring(4, 2));
        int target;
        int template;
        // The frame length chooses the layout: a 9-character frame has a one-character target id,
        // while any other length has a two-character target id; the attack template id is always
        // the last two characters.
        if (keyframe.Length == 9)
        {
            target = Coding.To10Coding(keyframe.Substring(6, 1));
            template = Coding.To10Coding(keyframe.Substring(7, 2));
        }
        else
        {
            target = Coding.To10Coding(keyframe.Substring(6, 2));
            template = Coding.To10Coding(keyframe.Substring(8, 2));
        }

        AttackCaster attackerAgent = SelectActor<AttackCaster>(attacker);
        AttackTarget targetAgent = SelectActor<AttackTarget>(target);
        AttackTemplate attackTemplete = AttackTemplate.GetTemplate(template);

        // The attack is skipped when the attacker, the target or the template cannot be resolved.
        if (attackerAgent != null && targetAgent != null && attackTemplete != null)
        {
            GameApp.BattleSystem.CreateAttackObject(attackerAgent, targetAgent, attackTemplete, null);
        }
    }

    //回放弹簧弹射攻击
    private void Play_SpringAttack(string keyframe)
    {
        // The previous target list is emptied so that the new frame replaces it rather than adding
        // to it.
        if (mSpringTargets.Count != 0)
        {
            for (int i = 0; i < mSpringTargets.Count; i++)
            {
                mSpringTargets.Remove(mSpringTargets[i]);
            }
            mSpringTargets.Clear();
        }

        int Length = keyframe.Length - 4;
        // Each pair of characters after index 4 is an instance id; for example, a 10-character
        // frame yields three targets, and an odd trailing character is ignored by the integer
        // division.
        for (int i = 0; i < Length / 2; i++)
        {
            mSpringTargets.Add(SelectActor<AttackTarget>(Coding.To10Coding(keyframe.Substring(4 + i * 2, 2))));
        }
    }

    //回放多方向导弹目标坐标
    private void Play_MissleTargets(string keyframe)
    {
        // The previous missile targets are emptied before the new set is read.
        if (mMissleTargets.Count != 0)
        {
            for (int i = 0; i < mMissleTargets.Count; i++)
            {
                mMissleTargets.Remove(mMissleTargets[i]);
            }
            mMissleTargets.Clear();
        }

        int Length = keyframe.Length - 4;
        for (int i = 0; i < Length / 2; i++)
        {
            // Targets are kept in recorded order; an id with no registered actor adds a null
            // entry.
            mMissleTargets.Add(SelectActor<AttackTarget>(Coding.To10Coding(keyframe.Substring(4 + i * 2, 2))));
        }
    }

    /// <summary>
    /// 开始巡逻
    /// </summary>
    private void Play_StartMove(string keyframe)
    {
        // The instance id takes two characters, the row one character, and the column the rest of
        // the frame.
        int instanceId = Coding.To10Coding(keyframe.Substring(4, 2));
        int row = Coding.To10Coding(keyframe.Substring(6, 1));
        int col = Coding.To10Coding(keyframe.Substring(7, keyframe.Length - 7));

        MovementAgent agent = SelectActor<MovementAgent>(instanceId);
        if (agent != null)
        {
            // Same call as Play_StartMoveTo.
            agent.StartMove(row, col, int.MaxValue, 0, null);
        }
    }

    /// <summary>
    /// 开始跳跃
    /// </summary>
    private void Play_StartMoveTo(string keyframe)
    {
        // Same parsing and the same StartMove call as Play_StartMove; only the type code differs.
        int instanceId = Coding.To10Coding(keyframe.Substring(4, 2));
        int row = Coding.To10Coding(keyframe.Substring(6, 1));
        int col = Coding.To10Coding(keyframe.Substring(7, keyframe.Length - 7));

        MovementAgent agent = SelectActor<MovementAgent>(instanceId);
        if (agent != null)
        {
            agent.StartMove(row, col, int.MaxValue, 0, null);
        }
    }

    /// <summary>
    /// 停止巡逻
    /// </summary>
    private void Play_StopMove(string keyframe)
    {
        int instanceId = Coding.To10Coding(keyframe.Substring(4, 2));

        MovementAgent agent = SelectActor<MovementAgent>(instanceId);
        if (agent != null)
        {
            // The unit is snapped to the recorded x, y and z, three characters each in hundredths,
            // so it ends exactly where it stopped in the recording.
            agent.transform.position = new Vector3(Coding.To10Coding(keyframe.Substring(6, 3)) / 100f, Coding.To10Coding(keyframe.Substring(9, 3)) / 100f, Coding.To10Coding(keyframe.Substring(12, 3)) / 100f);
            agent.StopMove();
            agent.gameObject.animation.Stop();
            // The stand animation is set to loop so that the unit idles until its next movement
            // frame.
            agent.gameObject.animation.Play("Stand");
            agent.gameObject.animation.wrapMode = WrapMode.Loop;
        }
        else
        {
            Debug.LogError("Play_StopMove+agent为空");
        }
    }

    /// <summary>
    /// 受到伤害
    /// </summary>
    private void Play_Damage(string keyframe)
    {
        int instanceId = Coding.To10Coding(keyframe.Substring(4, 2));
        // The damage amount takes up the rest of the frame and is decoded as a whole number.
        float damage = Coding.To10Coding(keyframe.Substring(6, keyframe.Length - 6));

        AttackTarget agent = SelectActor<AttackTarget>(instanceId);
        if (agent != null)
        {
            agent.CastDamageForPlayback(damage);
        }
    }

    /// <summary>
    /// 死亡
    /// </summary>
    private void Play_Death(string keyframe)
    {
        int instanceId = Coding.To10Coding(keyframe.Substring(4, 2));
        // The death animation name is a slice of the recorder's AnimationStr: a one-character
        // start index followed by a length in the remaining characters.
        string action = GameApp.BattleSystem.Recorder.AnimationStr.Substring(Coding.To10Coding(keyframe.Substring(6, 1)), Coding.To10Coding(keyframe.Substring(7, keyframe.Length - 7)));

        AttackTarget agent2 = SelectActor<AttackTarget>(instanceId);
        if (agent2 != null)
        {
            agent2.CastDeathForPlayback(action);
        }
    }

    /// <summary>
    /// 结束延时
    /// </summary>
    private void Play_EndDelay(string keyframe)
    {
        // Every monster's status is cleared and its AIAgent is disabled, which freezes units at
        // the end of the replayed battle.
        foreach (Monster monster in Monster.Instances)
        {
            monster.mStatus = MonsterStatus.None;
            monster.GetComponent<AIAgent>().enabled = false;
        }
        // The battle is marked as quit, and the current stage is cleared if one is set.
        GameApp.BattleSystem.Context.VoluntarilyQuit = true;
        if (GameApp.BattleSystem.Context.CurrentStage != null)
        {
            GameApp.BattleSystem.Context.CurrentStage = null;
        }
    }

    private void Play_HeroSkill(string keyframe)
    {
        // One character gives the hero type and one gives the skill level.
        int type = Coding.To10Coding(keyframe.Substring(4, 1));
        int level = Coding.To10Coding(keyframe.Substring(5, 1));

        GameApp.BattleSystem.CreatHeroSkill((EHeroType)type, level);
    }

    private void Play_BuffAdd(string keyframe)
    {
        int attackTemplateId;
        AttackTemplate attackTemplate;

        int instanceId = Coding.To10Coding(keyframe.Substring(4, 2));
        // The target actor and the attack template are used without null checks, so both must
        // resolve for this frame.
        AttackTarget agent = SelectActor<AttackTarget>(instanceId);

        attackTemplateId = Coding.To10Coding(keyframe.Substring(6, 2));
        attackTemplate = AttackTemplate.GetTemplate(attackTemplateId);

        // The buff comes from the attack template, not from the frame itself.
        GameApp.GameWorld.AddBuff(agent.gameObject, attackTemplate.Buff);
    }

    //buffer增加属性值
    private void Play_BuffAttackAdd(string keyframe)
    {
        //清理掉之前的增益技能
        for (int i = 0; i < BufferManager.GetInstance().AttackBuff.Count; i++)
        {
            if (BufferManager.GetInstance().AttackBuff[i] != null)
            {
                // The existing attack buffs are dropped so that this frame's list replaces them.
                BufferManager.GetInstance().AttackBuff.Remove(BufferManager.GetInstance().AttackBuff[i]);
            }
        }
        BufferManager.GetInstance().AttackBuff.Clear();

        // Character 4 is a flag, and each pair after it is a passive skill template id; for
        // example, a 9-character frame gives (9 - 5) / 2 = 2 ids, at index 5 and at index 7.
        int num = (keyframe.Length - 5) / 2;
        for (int i = 0; i < num; i++)
        {
            BufferManager.GetInstance().AttackBuff.Add(PassiveSkillTemplate.GetTemplate(Coding.To10Coding(keyframe.Substring(5 + i * 2, 2))));
            //初始化增益属性
            if (keyframe.Substring(4, 1) == "2")
            {
                PassiveSkill.GetInstance().InitAttackPassiveSkills(PassiveSkillTemplate.GetTemplate(Coding.To10Coding(keyframe.Substring(5 + i * 2, 2))), 1.5f);
            }
            else
            {
                PassiveSkill.GetInstance().InitAttackPassiveSkills(PassiveSkillTemplate.GetTemplate(Coding.To10Coding(keyframe.Substring(5 + i * 2, 2))), 1);
            }
        }
    }

    private void Play_BuffDefenceAdd(string keyframe)
    {
        //清理掉之前的增益技能
        for (int i = 0; i < BufferManager.GetInstance().DefenceBuff.Count; i++)
        {
            // The existing defence buffs are dropped so that this frame's list replaces them;
            // unlike the attack version, null entries are not skipped here.
            BufferManager.GetInstance().DefenceBuff.Remove(BufferManager.GetInstance().DefenceBuff[i]);
        }
        BufferManager.GetInstance().DefenceBuff.Clear();
        // Same layout as Play_BuffAttackAdd: a flag at index 4, then two-character skill ids
        // starting at index 5.
        int num = (keyframe.Length - 5) / 2;
        for (int i = 0; i < num; i++)
        {
            BufferManager.GetInstance().DefenceBuff.Add(PassiveSkillTemplate.GetTemplate(Coding.To10Coding(keyframe.Substring(5 + i * 2, 2))));
            //初始化增益属性
            if (keyframe.Substring(4, 1) == "2")
            {
                PassiveSkill.GetInstance().InitDefencePassiveSkills(PassiveSkillTemplate.GetTemplate(Coding.To10Coding(keyframe.Substring(5 + i * 2, 2))), 1.5f);
            }
            else
            {
                PassiveSkill.GetInstance().InitDefencePassiveSkills(PassiveSkillTemplate.GetTemplate(Coding.To10Coding(keyframe.Substring(5 + i * 2, 2))), 1);
            }
        }
    }

    private static Dictionary<string, int> gj;

    /// <summary>
    /// 是否第一次创建
    /// </summary>
    private bool mIsFirstCreat;
}
