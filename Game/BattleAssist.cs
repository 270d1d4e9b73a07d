/*
 * Runs battle-time input, deployment markers and the NPC defense script for the player's town.
 * Update calls Init until PlayerTown exists; Init hooks OnReady, OnFighting and OnFinish to the
 * battle stages. OnReady caches the BattleSettlement, clears sent heroes, loads defense rules and
 * creates the highlight and entrance effects. CheckInput turns short single taps into Onclick,
 * which sends the unit or casts the magic chosen earlier through SetChoseCombatUnit. OnFinish
 * stops input and destroys the effects. BloodBar is a separate health-bar component with a lagging
 * red bar and auto-hide.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战斗辅助类，主要是： 检测输入、战斗准备以及与GUI的接口、实现辅助战斗功能
/// </summary>
public class BattleAssist
{
    //战斗结算类
    private BattleSettlement mBattleSettlement;

    //出生点
    private GameObject BornPointPVE;
    /// <summary>
    /// Each ShowSendMonsterPosition call overwrites this reference with a new Entrance2 instance,
    /// and OnFinish destroys the one it holds at that time.
    /// </summary>
    private GameObject BornPointPVP;

    //是否初始化了
    private bool mIsInit;
    //是否能检测输入
    public bool mIsCanCheckInput;

    //点击时间间隔
    private float mOnclickTimeLeft;

    //所有可部署的亮点特效
    private List<GameObject> mLatticegowList = new List<GameObject>();

    //选择的是英雄还是魔法
    private ECombatUnitType mChoseCombatUnitType;

    /// <summary>
    /// For Hero units its HeroType indexes PlayerTown.Heroes and mSendHeroType.
    /// </summary>
    private MonsterTemplate mMonsterTemplate;
    private MagicTemplate mMagicTemplate;

    //防御的规则
    private List<Rule> mNPCDefenseRules;

    //英雄是否已经出兵
    private List<EHeroType> mSendHeroType = new List<EHeroType>();

    //记录规则类
    public DenfeseRules ruleAction;

    //可以放置怪物的数量计数
    public int mCanSendMonsterCount;

    /// <summary>
    /// 构造
    /// </summary>
    public BattleAssist()
    {
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Returning here leaves mIsInit false, so the next Update tries again.
        if (GameApp.GameWorld.PlayerTown == null)
        {
            return;
        }
        mIsInit = true;
        // Because mIsInit guards the call from Update, these three subscriptions happen once for
        // the object's lifetime.
        GameApp.BattleSystem.FindStage(BattleStageNames.Ready).OnInit += OnReady;
        GameApp.BattleSystem.FindStage(BattleStageNames.Finish).OnInit += OnFinish;
        GameApp.BattleSystem.FindStage(BattleStageNames.Fight).OnInit += OnFighting;
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="elapse"></param>
    public void Update(float elapse)
    {
        if (!mIsInit) Init();
        if (mIsCanCheckInput)
        {
            CheckInput(elapse);
        }
        // Runs every frame after Init regardless of input; it returns at once unless an NpcDefense
        // battle is in its Fight stage with rules left.
        UpdateDefenseAI();
    }

    /// <summary>
    /// 英雄是否已经出过兵了
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsSendHero(EHeroType type)
    {
        // True only for hero types added by Onclick after a successful SendAUnit since the last
        // OnReady.
        return mSendHeroType.Contains(type);
    }

    /// <summary>
    /// 设置选择的部队单位
    /// </summary>
    /// <param name="type"></param>
    /// <param name="monsterTemplate"></param>
    /// <param name="magicTemplate"></param>
    public void SetChoseCombatUnit(ECombatUnitType type, MonsterTemplate monsterTemplate, MagicTemplate magicTemplate)
    {
        // Onclick reads these fields: Hero and Monster use monsterTemplate, Magic uses
        // magicTemplate, so the other template may be passed as null.
        mChoseCombatUnitType = type;
        mMonsterTemplate = monsterTemplate;
        mMagicTemplate = magicTemplate;
    }

    /// <summary>
    /// 初始血条
    /// </summary>
    /// <param name="isEnemy"></param>
    /// <returns></returns>
    public BloodBar InitBloodBar(bool isEnemy)
    {
        // Each call creates a new Blood prefab; InitObject runs before returning because
        // UpdateBlood needs the child bars it looks up.
        var bloodUI = GameApp.InstantiatePrefab("Effect/Prefabs/Blood");
        var bloodBar = bloodUI.AddComponent<BloodBar>();
        bloodBar.InitObject(isEnemy);
        return bloodBar;
    }

    #region Check Input and set born point
    /// <summary>
    /// 检查输入
    /// </summary>
    private void CheckInput(float elapse)
    {
        // Input is ignored while the UI camera's last hit has a rigidbody or NGController
        // disallows clicks.
        if (UICamera.lastHit.rigidbody != null || NGController.mIsCanClick == false) return;
        // NGDefense is absent from this list, so taps never reach Onclick in that battle type.
        if (mBattleSettlement.BattleType == EBattleType.Online 
            || mBattleSettlement.BattleType == EBattleType.NGAttack
            || mBattleSettlement.BattleType == EBattleType.NpcDefense
            || mBattleSettlement.BattleType == EBattleType.NpcAttack
            || mBattleSettlement.BattleType == EBattleType.CastleIntrude)
        {
            // Only single-touch frames are handled; with two or more fingers the timer is neither
            // reset nor advanced.
            if (GameApp.Input.Touches.Count == 1)
            {
                if (GameApp.Input.Touches[0].Phase == XTouchPase.Began)
                {
                    mOnclickTimeLeft = 0;
                }
                else if (GameApp.Input.Touches[0].Phase == XTouchPase.Ended
                    && mOnclickTimeLeft < 0.2f)
                {
                    // The touch position is converted from screen to world space before Onclick
                    // looks up the room.
                    this.Onclick(Camera.main.ScreenToWorldPoint(GameApp.Input.Touches[0].Position));
                }
                // Added after the phase checks, so the frame of Began leaves the timer at that
                // frame's elapse.
                mOnclickTimeLeft += elapse;
            }
        }
    }

    /// <summary>
    /// 添加可以部队的建筑出生点
    /// </summary>
    private void InitCanBornPosition()
    {
        // One looping highlight is placed on each room where units may be deployed.
        List<Room> rooms = GameApp.GameWorld.CurrentTown.CanBornRooms;
        foreach (Room room in rooms)
        {
            GameObject latticegow = GameApp.InstantiatePrefab("Effect/Prefabs/Latticegow2");
            latticegow.transform.position = room.Position;
            latticegow.SetActive(true);
            Animation anim = latticegow.GetComponentInChildren<Animation>();
            anim.wrapMode = WrapMode.Loop;
            anim.Play();
            mLatticegowList.Add(latticegow);
        }

        // An extra, larger highlight at 1.5 × BornDefaultPosition marks the base;
        // isOnclickDefaultPosition uses the same factor for its hit area.
        GameObject centerGo = GameApp.InstantiatePrefab("Effect/Prefabs/Latticegow2");
        centerGo.transform.position = GameApp.GameWorld.PlayerTown.BornDefaultPosition * 1.5f;
        centerGo.transform.localScale = new Vector3(3.1f, 2.5f, 1.0f);
        centerGo.SetActive(true);
        Animation animation = centerGo.GetComponentInChildren<Animation>();
        animation.wrapMode = WrapMode.Loop;
        animation.Play();
        mLatticegowList.Add(centerGo);
    }
    /// <summary>
    /// Called after a wrong placement: switching each highlight to Once replays its animation a
    /// single time.
    /// </summary>
    public void ShowCanBornPosition()
    {
        foreach (GameObject latticegow in mLatticegowList)
        {
            Animation anim = latticegow.GetComponentInChildren<Animation>();
            anim.wrapMode = WrapMode.Once;
            anim.Play();
        }
    }

    /// <summary>
    /// 显示出怪物的位置
    /// </summary>
    /// <param name="pos"></param>
    public void ShowSendMonsterPosition(Vector3 pos)
    {
        // A new marker is instantiated on every call; only the latest stays referenced in
        // BornPointPVP.
        BornPointPVP = GameApp.InstantiatePrefab("Effect/Prefabs/Entrance2");
        BornPointPVP.gameObject.SetActive(true);
        BornPointPVP.transform.position = pos;
    }

    /// <summary>
    /// 设置ai进攻
    /// </summary>
    private void UpdateDefenseAI()
    {
        // Nothing happens outside NpcDefense, before a stage exists, or once every rule has fired.
        if (GameApp.BattleSystem.CurrentStage == null || mBattleSettlement.BattleType != EBattleType.NpcDefense || mNPCDefenseRules == null || mNPCDefenseRules.Count == 0) return;
        if (GameApp.BattleSystem.CurrentStage.Name == BattleStageNames.Fight)
        {
            float time = GameApp.BattleSystem.CurrentStage.Timer;
            // Fired rules are collected here and removed after the loop, since removing from
            // mNPCDefenseRules while enumerating it would throw.
            List<Rule> rules = new List<Rule>();
            foreach (Rule rule in mNPCDefenseRules)
            {
                // A rule fires on the first Fight frame whose stage Timer reaches TriggerTime;
                // with TriggerTime 10 it fires once Timer ≥ 10.
                if (time >= rule.TriggerTime)
                {
                    switch (rule.DefenseRuleType)
                    {
                        case NpcDefenseRuleType.NoMagic:
                        case NpcDefenseRuleType.NoHero:
                            if (ruleAction != null)
                            {
                                ruleAction(rule);
                            }
                            break;
                        case NpcDefenseRuleType.ReleaseMagic:
                            // Values[0] is cast to the building type to target and Values[1] is
                            // the magic template id.
                            EBuildingType buildingType = (EBuildingType)rule.Values[0];
                            int magicId = rule.Values[1];
                            //爆破规则
                            foreach (Facility facility in GameApp.GameWorld.CurrentTown.Facilities.Values)
                            {
                                // Every facility of that building type gets the magic at its
                                // center, not just the first match.
                                if (facility.FacilityTemplate.BuildType == buildingType)
                                {
                                    Debug.Log ("Magic to :" + facility.FacilityTemplate.Names [1]);
                                    GameApp.BattleSystem.CreatMagic (facility.GetFacilityCenterPostion (), MagicTemplate.GetTemplate (magicId), 0, false);
                                }
                            }
                            break;
                        case NpcDefenseRuleType.SendMagic:
                            // Values[0] is the magic template id, cast at the free room nearest
                            // the palace.
                            int artillery = rule.Values[0];
                            List<Room> freeRooms = GameApp.GameWorld.CurrentTown.FreeRooms;
                            Palace palace = GameApp.GameWorld.CurrentTown.Palace;
                            int row = palace.LocationRows;
                            int columns = palace.LocationColumns;
                            Room room = FindFreeRoom(freeRooms, row, columns);
                            if (room != null)
                            {
                                GameApp.BattleSystem.CreatMagic(room.Position, MagicTemplate.GetTemplate(artillery), 0, false);
                            }
                            break;
                        case NpcDefenseRuleType.SendMonster:
                            List<Room> canBornRooms = GameApp.GameWorld.CurrentTown.CanBornRooms;
                            Palace p = GameApp.GameWorld.CurrentTown.Palace;
                            // With no born rooms the town falls back to a null BornCurrentRoom and
                            // the marker is left where it is.
                            if (canBornRooms.Count == 0)
                            {
                                GameApp.GameWorld.CurrentTown.BornCurrentRoom = null;
                            }
                            else
                            {
                                int row1 = p.LocationRows;
                                int columns1 = p.LocationColumns;
                                // Chooses the born room nearest the palace and moves the entrance
                                // marker there.
                                Room room1 = FindFreeRoom(canBornRooms, row1, columns1);
                                GameApp.GameWorld.CurrentTown.BornCurrentRoom = room1;
                                //出生点的特效显示
                                BornPointPVE.transform.position = room1.Position;
                            }
                            break;
                        case NpcDefenseRuleType.SendStart:
                            // Resets spawning to the default point, using the same (-4, 0, 0)
                            // offset as OnReady.
                            GameApp.GameWorld.CurrentTown.BornCurrentRoom = null;
                            BornPointPVE.transform.position = GameApp.GameWorld.PlayerTown.BornDefaultPosition + new Vector3(-4, 0, 0);
                            break;
                    }
                    // Every fired rule is queued for removal, including types the switch does not
                    // handle.
                    rules.Add(rule);
                }
            }
            foreach (Rule rule in rules)
            {
                mNPCDefenseRules.Remove(rule);
            }
        }
    }

    /// <summary>
    /// Returns the room with the smallest GetRoomsDistanceCount to (row, columns); ties keep the
    /// earlier room, e.g. distances 5, 3, 3 pick the second. Empty input or all distances ≥ 1000
    /// give null.
    /// </summary>
    private Room FindFreeRoom(List<Room> rooms, int row, int columns)
    {
        Room resultRoom = null;
        int count = 1000;
        Town currentTown = GameApp.GameWorld.CurrentTown;
        foreach (Room room in rooms)
        {
            int c = currentTown.GetRoomsDistanceCount(room.Rows, room.Columns, row, columns);
            if (c < count)
            {
                resultRoom = room;
                count = c;
            }
        }
        return resultRoom;
    }
    #endregion

    #region Events
    /// <summary>
    /// 战斗Reday状态
    /// </summary>
    private void OnReady()
    {
        // Resets per-battle state before anything else reads it during the Ready stage.
        mSendHeroType.Clear();
        mIsCanCheckInput = true;
        mBattleSettlement = GameApp.GameWorld.PlayerTown.BattleSettlement;
        // Cleared so no spawn-point effect shows until a room is chosen.
        GameApp.GameWorld.CurrentTown.BornCurrentRoom = null;//保证初始的时候不显示相应的出生点的特效
        // NpcDefense is excluded, so no deployment highlights are created there; Onclick also
        // refuses unit placement in that type.
        if (mBattleSettlement.BattleType == EBattleType.Online
            || mBattleSettlement.BattleType == EBattleType.NGAttack
            || mBattleSettlement.BattleType == EBattleType.NpcAttack
            || mBattleSettlement.BattleType == EBattleType.CastleIntrude
            || mBattleSettlement.BattleType == EBattleType.NGDefense)
        {
            InitCanBornPosition();
        }

        // Both defense types get the entrance marker, but only NpcDefense loads scripted rules,
        // keyed by the current NPC level template.
        if (mBattleSettlement.BattleType == EBattleType.NpcDefense || mBattleSettlement.BattleType == EBattleType.NGDefense)
        {
			if(mBattleSettlement.BattleType == EBattleType.NpcDefense)
			{
                mNPCDefenseRules = NpcManager.GetRulesDic(GameApp.GameWorld.PlayerTown.mNpcManager.mCurrentLevel.TemplateID);
			}
            BornPointPVE = GameApp.InstantiatePrefab("Effect/Prefabs/Entrance");
            BornPointPVE.transform.position = GameApp.GameWorld.PlayerTown.BornDefaultPosition + new Vector3(-4, 0, 0);
        }
    }

    /// <summary>
    /// 开始战斗
    /// </summary>
    private void OnFighting()
    {
        // Switching the loop to Once lets each highlight finish its current cycle and then stop
        // when the fight starts.
        foreach (GameObject latticegow in mLatticegowList)
        {
            Animation anim = latticegow.GetComponentInChildren<Animation>();
            anim.wrapMode = WrapMode.Once;
            anim.Play();
        }
    }

    /// <summary>
    /// 战斗结束
    /// </summary>
    private void OnFinish()
    {
        // Disables input and clears both templates, so the next battle needs a fresh
        // SetChoseCombatUnit call before placing anything.
        mIsCanCheckInput = false;
        mMonsterTemplate = null;
        mMagicTemplate = null;
        if (BornPointPVE != null)
        {
            Object.Destroy(BornPointPVE);
        }
        if (BornPointPVP != null)
        {
            Object.Destroy(BornPointPVP);
        }
        // The highlights are destroyed and the list is emptied, so the next OnReady starts with a
        // fresh set.
        foreach (GameObject latticegow in mLatticegowList)
        {
            UnityEngine.Object.Destroy(latticegow);
        }
        mLatticegowList.Clear();
    }

    /// <summary>
    /// 点击事件
    /// </summary>
    /// <param name="position"></param>
    private void Onclick(Vector3 position)
    {
        // Returns when nothing is chosen and the tap landed on a UI collider.
        if (mMonsterTemplate == null && mMagicTemplate == null && UICamera.lastHit.collider != null) return;
        if (GameApp.BattleSystem.Context.VoluntarilyQuit) return;
        // Null when the point is outside every room; the branches below treat that case
        // separately.
        Room room = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(position);
        switch (mChoseCombatUnitType)
        {
            //放置怪物
            case ECombatUnitType.Hero:
            case ECombatUnitType.Monster:
                // In NpcDefense units cannot be placed by tapping.
                if (mBattleSettlement.BattleType == EBattleType.NpcDefense) break;
                if (room != null) 
                {
                    if (GameApp.GameWorld.CurrentTown.CanBornRooms.Contains(room))
                    {
                        GameApp.GameWorld.CurrentTown.BornCurrentRoom = room;
                        float heroLift = 1.0f;
                        // Heroes start at their stored mHpLife except in NGAttack, which uses 1.0
                        // and flags NGController; monsters always use 1.0.
                        if (mChoseCombatUnitType == ECombatUnitType.Hero)
                        {
                            if (mBattleSettlement.BattleType == EBattleType.NGAttack)
                            {
                                heroLift = 1.0f;
                                NGController.mIsSendHero = true;
                            }
                            else
                            {
                                heroLift = GameApp.GameWorld.PlayerTown.Heroes[mMonsterTemplate.HeroType].mHpLife;
                            }
                        }
                        // The marker and hero bookkeeping happen only when SendAUnit accepts the
                        // unit.
                        if (mBattleSettlement.SendAUnit(mChoseCombatUnitType, mMonsterTemplate, heroLift))
                        {
                            if (mChoseCombatUnitType == ECombatUnitType.Hero)
                            {
                                // A hero type already recorded returns here, so no new marker is
                                // shown for it.
                                if(mSendHeroType.Contains(mMonsterTemplate.HeroType))
                                {
                                    return;
                                }
                                mSendHeroType.Add(mMonsterTemplate.HeroType);
                            }
                            ShowSendMonsterPosition(room.Position);
                        }
                    }
                    else
                    {
                        GameApp.GameGui.AddTips(ETipsType.MonsterWrongSet);
                        ShowCanBornPosition();
                    }
                }
                else if (isOnclickDefaultPosition (position)) //支持点击大本营出兵
                {
                    // Tapping the base area spawns with no room, and the marker goes at
                    // BornDefaultPosition.
                    GameApp.GameWorld.CurrentTown.BornCurrentRoom = null;
                    float heroLift = 1.0f;
                    if (mChoseCombatUnitType == ECombatUnitType.Hero)
                    {
                        if (mBattleSettlement.BattleType == EBattleType.NGAttack)
                        {
                            heroLift = 1.0f;
                            NGController.mIsSendHero = true;
                        }
                        else
                        {
                            heroLift = GameApp.GameWorld.PlayerTown.Heroes[mMonsterTemplate.HeroType].mHpLife;
                        }
                    }
                    if (mBattleSettlement.SendAUnit(mChoseCombatUnitType, mMonsterTemplate, heroLift))
                    {
                        if (mChoseCombatUnitType == ECombatUnitType.Hero)
                        {
                            if(mSendHeroType.Contains(mMonsterTemplate.HeroType))
                            {
                                return;
                            }
                            mSendHeroType.Add(mMonsterTemplate.HeroType);
                        }
                        ShowSendMonsterPosition(GameApp.GameWorld.PlayerTown.BornDefaultPosition);
                    }
                }
                else //setMonster wrong
                {
                    // Taps outside both rooms and the base show a tip and replay the highlights.
                    GameApp.GameGui.AddTips(ETipsType.MonsterWrongSet);
                    ShowCanBornPosition();
                }
                break;
            case ECombatUnitType.Magic:
                if(room != null)
                {
                    // A result of -3 or -2 shows a tip; any other result counts as a cast for the
                    // PVP or PVE task, plus the any-battle task.
                    int startMagicResult = mBattleSettlement.StartMagic(mMagicTemplate, position);
                    if(startMagicResult == -3)
                    {
                        GameApp.GameGui.AddTips(ETipsType.NoMoreMagic);
                    }
                    else if(startMagicResult == -2)
                    {
                        GameApp.GameGui.AddTips(ETipsType.WrongPostion);
                    }
                    else if (mBattleSettlement.BattleType == EBattleType.Online)
                    {
                        GameApp.TaskSystem.AddPoint(ETaskType.UseMagicPVP, (int)mMagicTemplate.MagicType, 1);
                        GameApp.TaskSystem.AddPoint(ETaskType.UseMagicAny, (int)mMagicTemplate.MagicType, 1);
                    }
                    else if(mBattleSettlement.BattleType == EBattleType.NpcAttack || mBattleSettlement.BattleType == EBattleType.NpcDefense)
                    {
                        GameApp.TaskSystem.AddPoint(ETaskType.UseMagicPVE, (int)mMagicTemplate.MagicType, 1);
                        GameApp.TaskSystem.AddPoint(ETaskType.UseMagicAny, (int)mMagicTemplate.MagicType, 1);
                    }
                }
                else
                {
                    GameApp.GameGui.AddTips(ETipsType.MagicWrongSet);
                }
                break;
        }
    }

    /// <summary>
    /// 检测是否点击的是否是默认出生点
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    private bool isOnclickDefaultPosition(Vector3 position)
    {
        // The hit box's corner is 1.5 × BornDefaultPosition, 31 wide and 35 high, ignoring z; e.g.
        // default (10, 20, 0) gives x in [15, 46] and y in [30, 65].
        Vector3 centerPos = GameApp.GameWorld.PlayerTown.BornDefaultPosition * 1.5f;
        if (position.x >= centerPos.x
            && position.x <= centerPos.x + 31
            && position.y >= centerPos.y
            && position.y <= centerPos.y + 35)
        {
            return true;
        }
        return false;
    }
    #endregion
}

/// <summary>
/// 血条类
/// </summary>
public class BloodBar : MonoBehaviour
{
    /// <summary>
    /// These eight child bars stay null until InitObject runs.
    /// </summary>
    private GameObject mBloodbase;
    private GameObject mBloodblue;
    private GameObject mBloodgray;
    private GameObject mBloodgreen;
    private GameObject mBloodlightblue;
    private GameObject mBloodred;
    private GameObject mBloodviolet;
    private GameObject mBloodyellow;

    /// <summary>
    /// Kept by UpdateBlood so the red bar can later snap to the same ratio.
    /// </summary>
    private float mBeforeBlood;  //血先前减少前的值
    private float mBeforBloodMax;//血的最大值

    /// <summary>
    /// Counts down from mRedBloodTimeShow after each hit.
    /// </summary>
    private float mRedBloodTimeLeft;//血下跌到下一个值红条逐渐下跌的时间
    private float mRedBloodTimeShow = 0.5f;//每次降血按照次时间来逐渐变化红血条

    private bool mIsCountRed;   //计算红条下跌
    private float mHiddenTimeLeft;      //隐藏血条的时间
    private float mHiddenTime = 3.0f;     //看默认配置
    /// <summary>
    /// True while the bar is active; Update uses it to hide the bar once.
    /// </summary>
    private bool mIsShow;   //是否显示的状态

    /// <summary>
    /// 更新
    /// </summary>

    private void Update()
    {
        // Each UpdateBlood restarts the 0.5 s delay, so the red bar trails the green one and
        // catches up only after hits stop.
        if (mRedBloodTimeLeft > 0)
        {
            mRedBloodTimeLeft -= UnityEngine.Time.deltaTime;
        }
        if (mIsCountRed && mRedBloodTimeLeft <= 0)
        {
            mBloodred.transform.localScale = new Vector3(mBeforeBlood / mBeforBloodMax, 1, 1);
            mIsCountRed = false;
        }

        if (mHiddenTimeLeft > 0)
        {
            mHiddenTimeLeft -= UnityEngine.Time.deltaTime;
        }
        // After 3 s without an UpdateBlood call the whole bar deactivates until the next hit.
        if (mIsShow && mHiddenTimeLeft <= 0)
        {
            gameObject.SetActive(false);
            mIsShow = false;
        }
    }

    /// <summary>
    /// 初始化血条显示
    /// </summary>
    /// <param name="isEnemy"></param>
    public void InitObject(bool isEnemy)
    {
        // Each named child must exist, since .gameObject is read from the result directly.
        mBloodbase = transform.FindChild("Bloodbase").gameObject;
        mBloodblue = transform.FindChild("Bloodblue").gameObject;
        mBloodgray = transform.FindChild("Bloodgray").gameObject;
        mBloodgreen = transform.FindChild("Bloodgreen").gameObject;
        mBloodlightblue = transform.FindChild("Bloodlightblue").gameObject;
        mBloodred = transform.FindChild("Bloodred").gameObject;
        mBloodviolet = transform.FindChild("Bloodviolet").gameObject;
        mBloodyellow = transform.FindChild("Bloodyellow").gameObject;

        mBloodbase.SetActive(true);
        mBloodgray.SetActive(false);
        mBloodblue.SetActive(false);
        mBloodred.SetActive(true);
        mBloodviolet.SetActive(false);
        mBloodyellow.SetActive(false);

        // Enemies use the green fill and own units the light-blue fill; the other stays hidden.
        if (isEnemy)
        {
            mBloodgreen.SetActive(true);
            mBloodlightblue.SetActive(false);
        }
        else
        {
            mBloodgreen.SetActive(false);
            mBloodlightblue.SetActive(true);
        }
    }

    /// <summary>
    /// 跟新血条
    /// </summary>
    /// <param name="blood"></param>
    /// <param name="bloodMax"></param>
    public void UpdateBlood(float blood, int bloodMax)
    {
        if (!mIsShow)
        {
            mIsShow = true;
            gameObject.SetActive(true);
        }
        // Blood at or below zero deactivates the bar, though the values below are still stored.
        if (blood <= 0)
        {
            gameObject.SetActive(false);
        }
        // The fill's x scale is the health ratio, e.g. 30 of 120 gives 0.25; the other fill copies
        // it.
        mBloodgreen.transform.localScale = new Vector3(blood / bloodMax, 1, 1);
        mBloodlightblue.transform.localScale = mBloodgreen.transform.localScale;
        mBeforeBlood = blood;
        mBeforBloodMax = bloodMax;
        // Every call restarts both timers, delaying the red catch-up and the auto-hide.
        mRedBloodTimeLeft = mRedBloodTimeShow;
        mHiddenTimeLeft = mHiddenTime;
        mIsCountRed = true;
    }
}
