/*
 * Runs a scripted, resumable step sequence over the scene's UI and town objects. OnStart builds a
 * list of nodes, each an ordered list of steps, and the Begin coroutine walks them from the saved
 * node index. For each step, Begin writes one message into mMessage and then polls until Update
 * clears it. Update performs the action but leaves the message in place on any frame where its
 * condition is not yet met, so waits, clicks, moves and animations hold the sequence back. Every
 * node opens with a wait for resource loading and, except the last, closes with a save of the next
 * node index, which NodeCheck reconciles with the town's buildings before a run. When the last
 * node ends, Update hides the helper objects, restores clicking and disables the component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NG;

public class NGController : MonoBehaviour {
    /// <summary>
    /// Static, so it can be read without a reference to this component. The CanClick and
    /// CannotClick start steps set it, and the teardown in Update sets it back to true. This class
    /// never reads it itself.
    /// </summary>
    public static bool mIsCanClick = true;

    /// <summary>
    /// One-slot handoff between Begin and Update. Begin fills it only after it is null again, and
    /// Update clears it at the end of its switch. A case that returns early leaves it set, so the
    /// same step is handled again next frame and Begin stays blocked.
    /// </summary>
    private Dictionary<string, object> mMessage = null; //信息
    /// <summary>
    /// Click step state. 0 means the target has not been found and hooked yet. 1 means the step is
    /// waiting for the click. 2 means the click was seen: on the next frame the step resets this to
    /// 0 and ends.
    /// </summary>
    private int mIsClick = 0; //是否点击
    /// <summary>
    /// True from the frame a non-looping clip is started until the first frame it is found stopped.
    /// It keeps the play step from restarting the clip every frame.
    /// </summary>
    private bool mIsPlay = false; //是否动画
    /// <summary>
    /// Set by Begin after the last step of the last node. Update runs its teardown once no message
    /// is pending; the teardown disables the component, so it runs only once.
    /// </summary>
    private bool mIsRunOver = false; //是否结束
    /// <summary>
    /// This class only reads this flag and clears it, in the NpcDefenseEnd wait. That wait passes
    /// only after code outside this class sets the flag to true.
    /// </summary>
    public bool mIsBattleDefenseEnd = false; //向导防守战结束
    /// <summary>
    /// Same pattern as the defense flag: this class only reads and clears it in the NpcAttackEnd
    /// wait.
    /// </summary>
    public bool mIsBattleAttackEnd = false; //向导进攻战结束
    /// <summary>
    /// Compared with the current click target while a click step is in state 1. This class never
    /// assigns it, so a click step ends through this field only if other code points it at that
    /// same object.
    /// </summary>
    public GameObject mClickGameObject = null; //点击对象
    /// <summary>
    /// Written by the openBuild step so code outside this class can read which build tab the script
    /// wants. This class does not read it.
    /// </summary>
    public BuildController.BuildType mBuildType = BuildController.BuildType.None; //界面
    /// <summary>
    /// Seconds the current play step has held a looping clip. Zero means that step has not started
    /// the clip yet, so the first frame cross-fades into it.
    /// </summary>
    private float mAnimationLoopTime = 0f; //循环动画计时

    //启动NG
    public void StartNG() {
        // OnStart appends the whole script to nodes, so StopAll clears the list before calling
        // back in. The node indexes saved in LocalSaved line up only with a list built once.
        OnStart();
        // PVE ray hits stay off for the run. The closePve and openPve steps toggle them around one
        // click in node 5, and the teardown turns them back on.
        PveLevelManager.Instances.CloseRayHit();
        // Begin runs over many frames. It hands each step to Update through mMessage and only
        // sends the next one after Update has cleared the slot.
        StartCoroutine("Begin");
    }
    //一直刷新
    void Update () {
        // At most one step is handled per frame. The mIsRunOver teardown runs only on a frame with
        // no pending message.
        if (mMessage != null) { //信息
            // The type key selects the action. The other keys read below are the ones the matching
            // builder method in the text-processing region puts in the dictionary, so a key and
            // its cast here must stay in step with that builder.
            string mn_type = (string)mMessage["type"];
            switch(mn_type) {
            case "save": //保存
                // Stores the node index that Begin passed as i + 1 and writes the file, so a
                // restart resumes at the node after the one just finished. For example, finishing
                // node 3 stores 4.
                LocalSaved.Instance.NG = (int)mMessage["point"];
                LocalSaved.Instance.SavedFile();
                break;
            case "hidden": //隐藏
                // Empty names are skipped and names that are not found are ignored, so this step
                // always ends in the same frame. Because FindObj caches what it finds and
                // GameObject.Find sees only active objects, hiding an object also keeps it
                // reachable for a later show.
                string[] mn_h_objs = (string[])mMessage["objs"];
                for(int i = 0; i < mn_h_objs.Length; i++) {
                    if(mn_h_objs[i].Length > 0) {
                        GameObject mn_h_go = FindObj(mn_h_objs[i]);
                        if(mn_h_go != null) {
                            mn_h_go.SetActive(false);
                        }
                    }
                }
                break;
            case "show": //显示
                // Works like hidden, with the opposite effect. An inactive object can be shown
                // only if FindObj cached it earlier while it was active; otherwise it is skipped
                // without error.
                string[] mn_s_objs = (string[])mMessage["objs"];
                for (int i = 0; i < mn_s_objs.Length; i++) {
                    if(mn_s_objs[i].Length > 0) {
                        GameObject mn_s_go = FindObj(mn_s_objs[i]);
                        if(mn_s_go != null) {
                            mn_s_go.SetActive(true);
                        }
                    }
                }
                break;
            case "click": //点击
                // A click step needs at least three frames: hook the target, see the click, then
                // reset the state and end.
                string mn_c_obj = (string)mMessage["obj"];
                GameObject mn_c_go = FindObj(mn_c_obj);
                // State 0. If the target is not found, the state stays 0 and the step is retried
                // next frame, which lets it wait for a panel to open. Once the target is found,
                // OnClick is added to its UIButton if it has one. Without a UIButton, only the
                // checks in state 1 can end the step.
                if(mIsClick == 0) {
                    if(mn_c_go != null) {
                        if(mn_c_go.GetComponent<UIButton>() != null) {
                            // The added delegate calls OnClick when the button fires. Because this
                            // adds to the existing onClick list, the button's own handlers still
                            // run, so the real action of the button still happens.
                            mn_c_go.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClick));
                        }
                        mIsClick = 1;
                    }
                    return;
                }
                if(mIsClick == 1) {
                    // State 1. The step also ends if mClickGameObject refers to the same object as
                    // the target.
                    if(mClickGameObject != null && mClickGameObject == mn_c_go) {
                        mIsClick = 2;
                    }
                    // ButtonFinishNow has a second exit. Once the town's MonsterPopula reaches 10,
                    // the step counts as clicked even with no recorded click; at 9 it keeps
                    // waiting. This is checked only in state 1, so the button must have been found
                    // first.
                    if(mIsClick == 1 && mn_c_go.name.Equals("ButtonFinishNow")) {
                        if (GameApp.GameWorld.CurrentTown.MonsterPopula < 10) {
                            return;
                        }
                        mIsClick = 2;
                    }
                    return;
                }
                // State 2 resets the state to 0 for the next click step and falls through to clear
                // the message.
                if(mIsClick == 2) {
                    mIsClick = 0;
                }
                break;
            case "play": //播放
                // A play step names the object that holds the Animation component and the clip on
                // it to play.
                string mn_p_obj = (string)mMessage["obj"];
                string mn_p_ani = (string)mMessage["animation"];
                GameObject mn_p_go = FindObj(mn_p_obj);
                // If the object is not found, the step is dropped at once rather than retried,
                // unlike click or move.
                if(mn_p_go != null) {
                    Animation mn_p_ani2 = mn_p_go.GetComponent<Animation>();
                    // A looping clip never stops by itself, so the step holds for a fixed time
                    // instead. CrossFade starts the clip on the first frame, and deltaTime is
                    // summed until it reaches 0.5 seconds, about 30 frames at 60 fps. The timer
                    // then resets to 0 and the step ends with the clip still playing.
                    if(mn_p_ani2.GetClip(mn_p_ani).wrapMode == WrapMode.Loop) { //循环动画
                        if(mAnimationLoopTime == 0f) {
                            mn_p_ani2.CrossFade(mn_p_ani);
                        }
                        mAnimationLoopTime += Time.deltaTime;
                        if(mAnimationLoopTime >= 0.5f) {
                            mAnimationLoopTime = 0f;
                        } else {
                            return;
                        }
                    } else {
                        // Non-looping clips. The first frame starts the clip and returns. Later
                        // frames return while it plays. The frame that finds it stopped clears
                        // mIsPlay and ends the step, so the sequence waits for the whole clip.
                        if(!mIsPlay) {
                            mn_p_ani2.Play(mn_p_ani);
                            mIsPlay = true;
                            return;
                        }
                        if(mIsPlay && !mn_p_ani2.IsPlaying(mn_p_ani)) {
                            mIsPlay = false;
                        } else {
                            return;
                        }
                        
                    }
                }
                break;
            case "say": //聊天
                // Sets the localization key on the object's UILocalize; the shown text is whatever
                // that key maps to. A missing object drops the step, so the text simply stays as
                // it was.
                string mn_say_obj = (string)mMessage["obj"];
                string mn_say_ctt = (string)mMessage["content"];
                GameObject mn_say_go = FindObj(mn_say_obj);
                if(mn_say_go != null) {
                    mn_say_go.GetComponent<UILocalize>().SetKey(mn_say_ctt);
                }
                break;
            case "move": //移动
                // A move step positions the first object relative to the second object: tPosition
                // is an offset and rotation holds Euler angles.
                string mn_m_obj = (string)mMessage["obj"];
                string mn_m_tobj = (string)mMessage["tobj"];
                Vector3 mn_m_tPos = (Vector3)mMessage["tPosition"];
                Vector3 mn_m_rot = (Vector3)mMessage["rotation"];
                GameObject mn_m_go = FindObj(mn_m_obj);
                GameObject mn_m_tgo = FindObj(mn_m_tobj);
                // Both objects must exist. If either is missing, the step returns and retries
                // every frame, so a move also works as a wait for its target to appear.
                if(mn_m_go != null && mn_m_tgo != null) {
                    // A target off the facility layer shares the mover's space, so the offset is
                    // added to its world position. For example, a target at (1, -2, 0) with offset
                    // (0, 0.4, 0) puts the mover at (1, -1.6, 0).
                    if (mn_m_tgo.layer != CommonSettings.LayerFacility) {
                        mn_m_go.transform.position = mn_m_tgo.transform.position + mn_m_tPos;
                    } else {
                        // A facility-layer target is seen through the main camera. Its position is
                        // projected to screen coordinates, then back to world space through the UI
                        // camera, so the mover lands over it on screen. The mover keeps its own z.
                        Vector3 screenPos = Camera.main.WorldToScreenPoint(mn_m_tgo.transform.position);
                        Vector3 tpos = UICamera.currentCamera.ScreenToWorldPoint(screenPos);
                        Vector3 ngPos = new Vector3(tpos.x, tpos.y, mn_m_go.transform.position.z);
                        mn_m_go.transform.position = ngPos + mn_m_tPos;
                    }
                    // The rotation is reset before the step's angles are applied, so rotations
                    // from earlier moves do not add up. For example, (0, 0, 90) turns the arrow a
                    // quarter turn about z.
                    mn_m_go.transform.localRotation = Quaternion.identity;
                    mn_m_go.transform.Rotate(mn_m_rot);
                } else {
                    return;
                }
                break;
            case "openBox": //开启碰撞盒
                // Enables the BoxCollider on each named object; objects that are not found or have
                // no collider are skipped. The script switches colliders on and off to limit which
                // controls respond to taps.
                string[] mn_ob_objs = (string[])mMessage["objs"];
                for (int i = 0; i < mn_ob_objs.Length; i++) {
                    if(mn_ob_objs[i].Length > 0) {
                        GameObject mn_ob_go = FindObj(mn_ob_objs[i]);
                        if(mn_ob_go != null) {
                            BoxCollider mn_ob_go_bx = mn_ob_go.GetComponent<BoxCollider>();
                            if(mn_ob_go_bx != null) {
                                mn_ob_go_bx.enabled = true;
                            }
                        }
                    }
                }
                break;
            case "closeBox": //关闭碰撞盒
                // Disables colliders the same way. A disabled collider leaves the object visible
                // but no longer reached by ray-based input.
                string[] mn_cb_objs = (string[])mMessage["objs"];
                for (int i = 0; i < mn_cb_objs.Length; i++) {
                    if(mn_cb_objs[i].Length > 0) {
                        GameObject mn_cb_go = FindObj(mn_cb_objs[i]);
                        if(mn_cb_go != null) {
                            BoxCollider mn_cb_go_bx = mn_cb_go.GetComponent<BoxCollider>();
                            if(mn_cb_go_bx != null) {
                                mn_cb_go_bx.enabled = false;
                            }
                        }
                    }
                }
                break;
            case "wait": //等待
                // Each wait returns while its condition is unmet, which keeps the message and
                // blocks Begin. A wait type with no case below ends at once.
                WaitType mn_w_t = (WaitType)mMessage["waitType"];
                switch(mn_w_t) {
                case WaitType.LoadingOk:
                    // Passes only when the loader reports progress of exactly 1. Every node starts
                    // with this wait.
                    if (GameApp.ResLoader.Progress != 1) {
                        return;
                    }
                    break;
                case WaitType.CreateAccount: //等待创建账号
                    // Passes once the account is registered and the player town exists and has
                    // finished initializing. The null check comes first, so mIsInitOver is read
                    // only on an existing town.
                    if (!GameApp.AccountSystem.IsRegistered() || GameApp.GameWorld.PlayerTown == null 
                        || (GameApp.GameWorld.PlayerTown != null && !GameApp.GameWorld.PlayerTown.mIsInitOver)) {
                        return;
                    }
                    break;
                case WaitType.CreateMonster: //等待创建士兵
                    // Passes at a population of 8 or more. Node 4 uses it after the finish-now
                    // click, so the node does not end until the trained units exist.
                    if (GameApp.GameWorld.CurrentTown.MonsterPopula < 8) {
                        return;
                    }
                    break;
                case WaitType.ProducingMonster: //等待生产士兵
                    // Adds up the units queued in every barracks; the check below also includes
                    // units already in the town. For example, a population of 3 with queues of 2
                    // and 3 gives 3 + 5 = 8, which passes.
                    int total = 0;
                    foreach (Barracks item in GameApp.GameWorld.CurrentTown.Barracks) {
                        int producingNum = 0;
                        foreach (int num in item.MonstersProducting.Values) {
                            producingNum += num;
                        }
                        total += producingNum;
                    }
                    if((GameApp.GameWorld.CurrentTown.MonsterPopula + total) < 8) {
                        return;
                    }
                    break;
                case WaitType.NpcDefenseEnd: //等待向导防守战结束
                    // These flags are consumed. The frame that sees a flag true resets it, so a
                    // later wait of the same kind needs a fresh signal.
                    if (!mIsBattleDefenseEnd) {
                        return;
                    } else {
                        mIsBattleDefenseEnd = false;
                    }
                    break;
                case WaitType.NpcAttackEnd: //等待向导进攻战结束
                    if(!mIsBattleAttackEnd) {
                        return;
                    } else {
                        mIsBattleAttackEnd = false;
                    }
                    break;
                case WaitType.SendMonster: //等待派出部队小于8
                    // Passes while the first expedition army holds 7 or fewer entries, and blocks
                    // at 8 and above. No step in this script uses this wait.
                    if((int)GameApp.GameWorld.PlayerTown.ExpeditionsArmy[0].Count > 7) {
                        return;
                    }
                    break;
                case WaitType.ChangeBornPosition :  //等待出兵位置资源
                    // mIsChangeBornPosition and mIsSendHero are public statics that this class
                    // only reads and clears here, in the same consume-once way as the battle
                    // flags.
                    if (!mIsChangeBornPosition) {
                        return;
                    } else {
                        mIsChangeBornPosition = false;
                    }
                    break;
                case WaitType.SendHero: //等待派出英雄
                    if (!mIsSendHero) {
                        return;
                    } else {
                        mIsSendHero = false;
                    }
                    break;
                }
                break;
            case "start": //启动
                // Every start action runs once, and its step ends in the same frame.
                StartType mn_s_t = (StartType)mMessage["startType"];
                switch(mn_s_t) {
                case StartType.InputName: //输入名字
                    if (!GameApp.AccountSystem.IsRegistered()) {
                        // Registers with an empty name only when no account exists. The
                        // CreateAccount wait that follows in node 0 blocks until registration and
                        // town setup have finished.
                        GameApp.AccountSystem.RegistAccount(string.Empty);
                    }
                    break;
                case StartType.NpcDefense: //NPC防守战
                    // The NPC manager is prepared before the curtain panel opens. The XTable
                    // passes the battle type to that panel as an int.
                    GameApp.GameWorld.PlayerTown.mNpcManager.InitNGBattle();
                    XTable xtable1 = new XTable();
                    xtable1["BattleType"] = (int)NextScene.BattleNGDefense;
                    GameApp.GameGui.OpenUI(EUiPanel.Curtain, xtable1);
                    break;
                case StartType.NpcAttack: //NPC进攻
                    XTable xtable2 = new XTable();
                    xtable2["BattleType"] = (int)NextScene.BattleNGAttack;
                    GameApp.GameGui.OpenUI(EUiPanel.Curtain, xtable2);
                    break;
                case StartType.CanClick: //允许点击
                    // Only sets the static flag. Pairs of CannotClick and CanClick steps bracket
                    // the parts of the script where other code should block taps.
                    mIsCanClick = true;
                    break;
                case StartType.CannotClick: //禁止点击
                    mIsCanClick = false;
                    break;
                case StartType.ShowBornPosition: //显示可放置位置
                    GameApp.BattleSystem.Assist.ShowCanBornPosition();
                    break;
                }
                break;
            case "openBuild": //打开建造
                BuildController.BuildType mn_ob_bt = (BuildController.BuildType)mMessage["buildType"];
                // Stored for other code; the step ends at once. Each build guide in the script
                // sets it just before the build button click.
                mBuildType = mn_ob_bt;
                break;
            case "ocScrollView": //开启关闭滑动组件
                string mn_os_obj = (string)mMessage["obj"];
                bool mn_os_b = (bool)mMessage["boolValue"];
                GameObject mn_os_go = FindObj(mn_os_obj);
                // A missing object returns and retries, so the step waits for the scroll view to
                // exist. The script disables the view around the item click and enables it again
                // after, which holds the grid still while the arrow points at one item.
                if (mn_os_go == null) return;
                mn_os_go.GetComponent<UIScrollView>().enabled = mn_os_b;
                break;
            case "battlePause": //游戏暂停
                bool mn_bp_b = (bool)mMessage["boolValue"];
                // Pause and Resume come from GameApp. Node 5 pauses during the hero explanation
                // and resumes after the hero is sent.
                if(mn_bp_b) {
                    GameApp.Pause();
                } else {
                    GameApp.Resume();
                }
                break;
            case "waitLabel": //等待文本检测
                string mn_wl_obj = (string)mMessage["obj"];
                int mn_wl_i = (int)mMessage["intValue"];
                GameObject mn_wl_go = FindObj(mn_wl_obj);
                // A missing object returns and retries.
                if (mn_wl_go == null) return;
                UILabel mn_wl_l = mn_wl_go.GetComponent<UILabel>();
                if(mn_wl_l != null) {
                    int num = 0;
                    // The step holds while the label parses as a number at or above intValue. It
                    // ends once the number falls below, or at once if there is no UILabel or the
                    // text is not a number. With intValue 8, a label showing 8 holds and 7 ends
                    // the step.
                    if (int.TryParse(mn_wl_l.text, out num) && num >= mn_wl_i) {
                        return;
                    }
                }
                break;
            case "openPve": //打开PVE
                Debug.Log("openPve");
                // Turns PVE ray hits back on after the click that needed them off.
                PveLevelManager.Instances.StartRayHit();
                break;
            case "closePve": //关闭PVE
                Debug.Log("closePve");
                PveLevelManager.Instances.CloseRayHit();
                break;
            }
            // Reached only by cases that have finished. Clearing the slot lets Begin send the next
            // step.
            mMessage = null;
        } else if (mIsRunOver) {
            // Runs once, after Begin finishes and no message is pending. The helper objects are
            // hidden through the cache before it is cleared, then the static flags are reset and
            // the component disables itself so Update stops running.
            FindObj("HelpArrows").SetActive(false);
            FindObj("NPCtalk").SetActive(false);
            FindObj("NPCtalk2").SetActive(false);
            FindObj("NPCtalk3").SetActive(false);
            mGameObjects.Clear();
            mIsNGing = false;
            mIsCanClick = true;
            enabled = false;
            PveLevelManager.Instances.StartRayHit();
        }
	}
    //停止新手教程
    public void StopAll() {
        // Stops Begin mid-step, then clears the pending message and the node list so StartNG can
        // rebuild the script and start over.
        StopAllCoroutines();
        // Begin calls NodeCheck first, which keeps this value because it is not below the node
        // the town's buildings allow.
        LocalSaved.Instance.NG = 9;
        // Clearing the slot lets the new Begin send its first step instead of waiting on the old
        // one. Nothing on this path calls SavedFile: NodeCheck keeps 9 unchanged, and node 9 has
        // no save step.
        mMessage = null;
        nodes.Clear();
        StartNG();
    }

    //文本处理
    #region --------文本处理--------
    //保存
    void Save(int point) {
        // Each builder below only fills mMessage. Begin calls one only after the slot is empty,
        // and Update reads back exactly the keys set here.
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "save";
        // point is the index of the node to resume from, which Begin passes as i + 1.
        mu_message["point"] = point;
        mMessage = mu_message;
    }
    //隐藏
    void Hidden(string[] objs) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "hidden";
        mu_message["objs"] = objs;
        mMessage = mu_message;
    }
    //显示
    void Show(string[] objs) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "show";
        mu_message["objs"] = objs;
        mMessage = mu_message;
    }
    //点击
    void Click(string obj) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "click";
        // obj is a name or slash-separated path passed to FindObj by the click case.
        mu_message["obj"] = obj;
        mMessage = mu_message;
    }
    //播放
    void Play(string obj, string animationName) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "play";
        // animation is the clip name, looked up on the object's Animation component.
        mu_message["obj"] = obj;
        mu_message["animation"] = animationName;
        mMessage = mu_message;
    }
    //聊天
    void Say(string obj, string content) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "say";
        mu_message["obj"] = obj;
        mu_message["content"] = content;
        mMessage = mu_message;
    }
    //移动
    void Move(string obj, string tobj, Vector3 tPosition, Vector3 rotation) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "move";
        mu_message["obj"] = obj;
        // tobj is the target's name, tPosition is an offset from the target, and rotation holds
        // Euler angles applied after a reset.
        mu_message["tobj"] = tobj;
        mu_message["tPosition"] = tPosition;
        mu_message["rotation"] = rotation;
        mMessage = mu_message;
    }
    //开启碰撞盒
    void OpenBox(string[] objs) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "openBox";
        mu_message["objs"] = objs;
        mMessage = mu_message;
    }
    //关闭碰撞盒
    void CloseBox(string[] objs) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "closeBox";
        mu_message["objs"] = objs;
        mMessage = mu_message;
    }
    //等待
    void Wait(WaitType waitType) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "wait";
        // The enum value is boxed here and cast back to WaitType in Update.
        mu_message["waitType"] = waitType;
        mMessage = mu_message;
    }
    //启动
    void StartEvent(StartType startType) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "start";
        // Boxed the same way and cast back to StartType in Update.
        mu_message["startType"] = startType;
        mMessage = mu_message;
    }
    //打开建立
    void OpenBuild(BuildController.BuildType buildType) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "openBuild";
        mu_message["buildType"] = buildType;
        mMessage = mu_message;
    }
    //开启关闭滑动组件
    void OCScrollView(string obj, bool boolValue) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "ocScrollView";
        mu_message["obj"] = obj;
        mu_message["boolValue"] = boolValue;
        mMessage = mu_message;
    }
    //游戏暂停
    void BattlePause(bool boolValue) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "battlePause";
        mu_message["boolValue"] = boolValue;
        mMessage = mu_message;
    }
    //等待文本检测
    void WaitLabel(string obj, int intValue) {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "waitLabel";
        mu_message["obj"] = obj;
        // intValue is the threshold; the step holds while the label's number is at or above it.
        mu_message["intValue"] = intValue;
        mMessage = mu_message;
    }
    //打开PVE
    void OpenPve() {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        // Carries no data besides its type.
        mu_message["type"] = "openPve";
        mMessage = mu_message;
    }
    //关闭PVE
    void ClosePve() {
        Dictionary<string, object> mu_message = new Dictionary<string, object>();
        mu_message["type"] = "closePve";
        mMessage = mu_message;
    }
    #endregion
    //线程
    #region --------线程--------
    IEnumerator Begin() {
        // Set first, so other code can see that a run is in progress until the teardown clears it.
        mIsNGing = true;
        // Must run before startNode is read, because it may replace the saved value.
        NodeCheck();
        // startNode is a node index. For example, a saved 4 skips nodes 0 to 3 and starts at the
        // first step of node 4, which is that node's load wait.
        int startNode = LocalSaved.Instance.NG;
        for (int i = startNode; i < nodes.Count; i++) {
            Node node_1 = nodes[i];
            for (int j = 0; j < node_1.mChilds.Count; j++) {
                NodeChild node_2 = node_1.mChilds[j];
                Debug.Log(node_2.mType + " , " + node_2.mObj + " , " + node_2.mObjs);
                //等待处理信息
                while (mMessage != null) {
                    yield return new WaitForSeconds(0.01f);
                }
                // The analytics custom area is set before every step: "1" with no town, otherwise
                // the palace level padded to three digits, so level 2 gives "002".
                if (GameApp.GameWorld.PlayerTown == null) {
                    GA.SettingsGA.SetCustomArea("1");
                } else {
                    GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
                }
                // Receives the indexes of the node and the step about to run.
                GAController.Instance.CountNG(i, j);

                switch(node_2.mType) {
                case NodeType.Save://保存
                    // Save steps are the last step of node i, so they store i + 1, the node to
                    // resume from.
                    Save(i + 1);
                    break;
                case NodeType.Hidden://隐藏
                    Hidden(node_2.mObjs);
                    break;
                case NodeType.Show://显示
                    Show(node_2.mObjs);
                    break;
                case NodeType.Click://点击
                    Click(node_2.mObj);
                    break;
                case NodeType.Play://播放
                    Play(node_2.mObj, node_2.mTarget_1);
                    break;
                case NodeType.Say://聊天
                    Say(node_2.mObj, node_2.mTarget_1);
                    break;
                case NodeType.Move://移动
                    Move(node_2.mObj, node_2.mTarget_1, node_2.mVector_1, node_2.mVector_2);
                    break;
                case NodeType.OpenBox://开启碰撞盒
                    OpenBox(node_2.mObjs);
                    break;
                case NodeType.CloseBox://关闭碰撞盒
                    CloseBox(node_2.mObjs);
                    break;
                case NodeType.Wait://等待
                    Wait(node_2.mWaitType);
                    break;
                case NodeType.Start://启动
                    StartEvent(node_2.mStartType);
                    break;
                case NodeType.OpenBuild://打开建造
                    OpenBuild(node_2.mBuildType);
                    break;
                case NodeType.Free://停留
                    // Free is handled here as a plain delay and never touches mMessage. The next
                    // step is sent once the time has passed.
                    yield return new WaitForSeconds(node_2.mFreeTime);
                    break;
                case NodeType.OCScrollView://开启关闭滑动组件
                    OCScrollView(node_2.mObj, node_2.mBoolValue);
                    break;
                case NodeType.BattlePause://游戏暂停
                    BattlePause(node_2.mBoolValue);
                    break;
                case NodeType.WaitLabel://等待文本检测
                    WaitLabel(node_2.mObj, node_2.mIntValue);
                    break;
                case NodeType.OpenPve: //打开PVE
                    OpenPve();
                    break;
                case NodeType.ClosePve://关闭PVE
                    ClosePve();
                    break;
                }
            }            
        }
        // The teardown in Update waits until any message still pending has been cleared. The last
        // wait here only delays the end of the coroutine.
        mIsRunOver = true;
        yield return new WaitForSeconds(1f);
    }
    #endregion

    /// <summary>
    /// Looks the name up in mGameObjects first and falls back to GameObject.Find, which accepts
    /// slash-separated paths and finds only active objects. Found objects are cached, so an object
    /// hidden later can be shown again only if it was looked up while active. A cached entry that
    /// compares equal to null, as a destroyed object does in Unity, is dropped and looked up again;
    /// the second call takes the first branch, so the recursion is one level deep. Names that are
    /// not found are not cached.
    /// </summary>
    private GameObject FindObj(string name) {
        if (!mGameObjects.ContainsKey(name)) {
            GameObject go = GameObject.Find(name);
            if (go != null) {
                mGameObjects.Add(name, go);
            } else {
                return null;
            }
        } else if (mGameObjects[name] == null) {
            mGameObjects.Remove(name);
            return FindObj(name);
        }
        return mGameObjects[name];
    }

    /// <summary>
    /// Added to the target UIButton by the click step. It moves state 1 to 2 and does nothing in
    /// any other state, so taps outside a pending click step are ignored.
    /// </summary>
    private void OnClick() {
        if(mIsClick == 1) {
            mIsClick = 2;
        }
    }

    //新节点
    #region --------新节点--------
    private List<Node> nodes = new List<Node>(); //流程列
    /// <summary>
    /// The node OnStart is currently adding steps to; CreateNewNode replaces it.
    /// </summary>
    private Node node; //节点
    #endregion

    /// <summary>
    /// Name-to-object cache for FindObj, keyed by the exact string used in the script, so the same
    /// object reached by two different paths gets two entries. The teardown clears it.
    /// </summary>
    private Dictionary<string, GameObject> mGameObjects = new Dictionary<string, GameObject>();

    #region --------节点检测--------
    /// <summary>
    /// This derives the resume node from the town's buildings so that a lost or stale save still
    /// lands on a step that matches the world. No town gives 0, the naming node. No autoballista
    /// gives 1, the defence build node. An autoballista without barracks gives 3, the barracks
    /// node. An autoballista with barracks, or a palace above level 1, gives 9, the final node. A
    /// save at or above the lowest node that the buildings allow is kept instead. The saved file is
    /// written only when the result differs.
    /// </summary>
    void NodeCheck() {
        int needNG = LocalSaved.Instance.NG;
        // ng is the node used when the save is replaced, and ngh is the lowest save that is kept.
        // With no town, ngh stays 0, so any positive save is kept; for example, 5 stays 5.
        int ng = 0;
        int ngh = 0;
        Town town = GameApp.GameWorld.PlayerTown;
        if (town != null) {
            bool hasAu = false;
            bool hasBa = false;
            bool hasPa = false;
            // Only facilities of the Building case count. A level is checked only for the palace.
            foreach (var item in town.Facilities.Values) {
                if (item.FacilityTemplate.FacilityCase == EFacilityCase.Building) {
                    if(item.FacilityTemplate.BuildType ==  EBuildingType.Autoballista) {
                        hasAu = true;
                    } else if (item.FacilityTemplate.BuildType == EBuildingType.Barracks) {
                        hasBa = true;
                    } else if(item.FacilityTemplate.BuildType == EBuildingType.Palace) {
                        if(item.FacilityTemplate.Level > 1) {
                            hasPa = true;
                        }
                    }
                }
            }
            // A palace above level 1 outranks every other building, so such a town is sent to 9
            // whatever else it has.
            if(hasPa) {
                ng = 9;
                ngh = 9;
            } else if (hasAu) {
                if (hasBa) {
                    ng = 9;
                    // Autoballista and barracks. A save of 4 to 9 is kept, so a player who left
                    // during node 5 replays it; a lower save becomes 9.
                    ngh = 4;
                } else {
                    ng = 3;
                    // Autoballista without barracks. A save of 2 is kept, so the defense battle
                    // node still runs; a save of 1 becomes 3.
                    ngh = 2;
                }
            } else {
                ng = 1;
                // No autoballista. A save of 1 or more is kept; a save of 0 becomes 1.
                ngh = 1;
            }
        } else {
            ng = 0;
        }
        // A saved value at or above the lowest node the buildings allow is kept. Otherwise the
        // derived value replaces it. For example, a save of 0 with an autoballista and barracks
        // becomes 9.
        ngh = (needNG > 0 && needNG >= ngh) ? needNG : ng;
        // The file is written only when the value changed, so an unchanged save costs no write.
        if (ngh != needNG) {
            LocalSaved.Instance.NG = ngh;
            LocalSaved.Instance.SavedFile();
        }
    }
    #endregion
    #region --------节点添加--------
    /// <summary>
    /// Builds the whole script as ten nodes. The order of the node.Add calls is the order the steps
    /// run, and node boundaries are the only places a run can resume. CreateNewNode adds each
    /// node's leading load wait and the previous node's trailing save, so each region here adds
    /// only its own steps.
    /// </summary>
    void OnStart() {
        #region --------节点0--------
        // Node 0 hides the talk panels and most menu widgets, then registers an account if needed
        // and waits until the town is ready.
        CreateNewNode();

        /**************************************/
        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 隐藏
        // Widget paths from the UI root. An entry that does not match the scene hierarchy is
        // skipped without error, so a wrong path shows up only as a widget left visible.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/BottomLeft",
                "UI Root/UIPanel/MainMenu/TopRight",
                "UI Root/UIPanel/MainMenu/BottomRight",
                
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback"
        }));
        #endregion

        // The InputName start step does not wait; the CreateAccount wait after it holds node 0
        // until the town exists.
        node.Add(NodeChild.Start(StartType.InputName));
        node.Add(NodeChild.Wait(WaitType.CreateAccount));
        #endregion
        #region --------节点1--------
        // Node 1 runs three dialogue sequences, then guides one defense building from the build
        // button through the item grid to the confirm button.
        CreateNewNode();

        #region 隐藏
        // Each node starts by hiding the three talk panels. Doing this while they are active also
        // caches them, which later show steps need because GameObject.Find cannot see inactive
        // objects.
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 显示
        // TopRight is shown while several of its children are hidden in the next step, so only the
        // rest of that group stays visible.
        node.Add(NodeChild.Show(new string[]{"UI Root/UIPanel/MainMenu/TopRight"}));
        #endregion

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/BottomLeft",
                "UI Root/UIPanel/MainMenu/BottomRight",
                
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd"
        }));
        #endregion

        #region 关闭碰撞盒
        // The crystal background stays visible but stops taking taps.
        node.Add(NodeChild.CloseBox(new string[]{"UI Root/UIPanel/MainMenu/TopRight/Crystal/Background"}));
        #endregion

        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        // Talk sequence pattern: set the text key, play a face clip, play the panel's entry clip,
        // wait for a click on the panel's Black object, then play an exit clip. Each play step
        // holds until a non-looping clip ends, or for half a second on a looping one, so the text
        // is in place before the panel animates in.
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk01"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand1"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        // Holds the script until the Black object under NPCtalk is clicked.
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk02"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand2"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk03"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand3"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        // The panel is hidden after its exit clip, and is shown again before its next use.
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));

        /********************************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk2"}));
        // Same pattern on the second panel, which uses the NpcFaceRight object for its face clips.
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk07"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand1"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk08"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand2"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk09"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand3"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk10"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk2"}));

        /**************************************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        // Third sequence of node 1, back on the first panel.
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk11"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk12"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand8"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        #endregion
        #region 提示建造
        /****************提示****************/
        node.Add(NodeChild.Start(StartType.CannotClick));
        // Only the bottom-left group is revealed. Its Builder sprite loses its collider, leaving
        // the build button as the target.
        node.Add(NodeChild.Show(new string[]{"UI Root/UIPanel/MainMenu/BottomLeft"}));
        node.Add(NodeChild.CloseBox(new string[]{"UI Root/UIPanel/MainMenu/BottomLeft/Builder/Sprite"}));
        // The arrow is placed 0.4 units above the build button. The next step records the defense
        // tab for the build panel before the button is clicked.
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.OpenBuild(BuildController.BuildType.Defense));
        // Clicking the build button opens the build panel that the next steps work inside.
        node.Add(NodeChild.Click("UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild"));
        
        /********************************/
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/Build/Black",
                "UI Root/UIPanel/Build/ToggleArmy",
                "UI Root/UIPanel/Build/ToggleDefenses",
                "UI Root/UIPanel/Build/ToggleResources",
                "UI Root/UIPanel/Build/Defenses",
                
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/11ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/12ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/13ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/14ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/15ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/16ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/17ItemAnimation(Clone)/Item",
                
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/11ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/12ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/13ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/14ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/15ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/16ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/17ItemAnimation(Clone)/Item/ButtonInfo",
        }));
        // The preceding step disabled the tabs, the panel backdrop and items 11 to 17 with their
        // info buttons, so the 10ItemAnimation item the arrow points at is the one that still
        // responds.
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/10ItemAnimation(Clone)/Item"
            , new Vector3(0, 0.7f, 0),new Vector3(0, 0, 0)));
        // The scroll view is frozen for the item click and released right after.
        node.Add(NodeChild.OCScrollView("UI Root/UIPanel/Build/Defenses/ScrollView", false));
        node.Add(NodeChild.Click("UI Root/UIPanel/Build/Defenses/ScrollView/Grid/10ItemAnimation(Clone)/Item"));
        node.Add(NodeChild.OCScrollView("UI Root/UIPanel/Build/Defenses/ScrollView", true));

        /********************************/
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/BuildOKorNo/ButtonOK"
            , new Vector3(0.2f, 0.6f, 0), new Vector3(0, 0, 0)));
        // The build button is disabled too, so after confirming, the build panel cannot be
        // reopened before the node ends.
        node.Add(NodeChild.CloseBox(new string[]{
                "UIPanel/BuildOKorNo/ButtonNo",
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
        }));
        // The confirm click ends the build guide. The node's trailing save then stores 2.
        node.Add(NodeChild.Click("UI Root/UIPanel/BuildOKorNo/ButtonOK"));
        // Hides the bottom-left group again along with the arrow. Node 3 shows them again for the
        // next build.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/MainMenu/BottomLeft",
                "HelpArrows"
        }));
        #endregion
        #endregion
        #region --------节点2--------
        // Node 2 runs the scripted defense battle: dialogue, the NpcDefense start, the attack
        // button, a wait for the battle to end, then the go-home button on the result panel.
        CreateNewNode();

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/BottomRight",
                
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd"
        }));
        #endregion

        #region 关闭碰撞盒
        // Disables the crystal background and the builder sprite, as in the other nodes, so
        // neither takes taps during this node.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/Background",
                "UI Root/UIPanel/MainMenu/BottomLeft/Builder/Sprite",
        }));
        #endregion
        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        // Text, face clip and click follow the same talk pattern as node 1.
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk13"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand9"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));

        node.Add(NodeChild.Show(new string[]{"NPCtalk2"}));
        // Two lines on the second panel before the battle starts.
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk14"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand4"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk15"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand5"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk2"}));
        #endregion
        #region 向导一防守战
        /****************向导一防守战****************/
        node.Add(NodeChild.Start(StartType.NpcDefense));
        // Hidden right after the curtain panel opens; node 3 shows these three parts again.
        node.Add(NodeChild.Hidden(new string[]{"UI Root/UIPanel/Curtain/Left", "UI Root/UIPanel/Curtain/Right", "UI Root/UIPanel/Curtain/Icon"}));
        // Half a second passes before the combat widgets listed next are hidden.
        node.Add(NodeChild.Free(0.5f));
        node.Add(NodeChild.Hidden(new string[]{"UI Root/UIPanel/Combat/BottomRight/ButtonAttack", "UI Root/UIPanel/Combat/Top", "UI Root/UIPanel/Combat/BottomLeft/AttackProgress"}));
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk16"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand10"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        // The attack button is shown alone, with the arrow 0.05 units to the right of it and 0.5
        // units above.
        node.Add(NodeChild.Show(new string[]{"UI Root/UIPanel/Combat/BottomRight/ButtonAttack"}));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/Combat/BottomRight/ButtonAttack"
            , new Vector3(0.05f, 0.5f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Click("UI Root/UIPanel/Combat/BottomRight/ButtonAttack"));
        // After the attack click, the combat widgets and the arrow are hidden for the rest of the
        // battle.
        node.Add(NodeChild.Hidden(new string[]{"UI Root/UIPanel/Combat/Top", "UI Root/UIPanel/Combat/BottomRight", "UI Root/UIPanel/Combat/TopRight", "HelpArrows"}));
        // Blocks until code outside this class sets mIsBattleDefenseEnd; the wait then clears it.
        node.Add(NodeChild.Wait(WaitType.NpcDefenseEnd));
        // Trims the result panel so the go-home button is the main control left.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/CombatEnd/TextGet",
                "UI Root/UIPanel/CombatEnd/TextTroops",
                "UI Root/UIPanel/CombatEnd/Botton/ButtonReplay",
                "UI Root/UIPanel/CombatEnd/TextMyhero",
        }));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/CombatEnd/Botton/ButtonGoHome"
            , new Vector3(0, 0.7f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Click("UI Root/UIPanel/CombatEnd/Botton/ButtonGoHome"));
        node.Add(NodeChild.Hidden(new string[]{
                "HelpArrows"
        }));
        // Restores combat widgets hidden earlier in this node. Showing an object that is already
        // active has no further effect.
        node.Add(NodeChild.Show(new string[]{
                "UI Root/UIPanel/Combat/Top", "UI Root/UIPanel/Combat/BottomRight", "UI Root/UIPanel/Combat/Top"
        }));
        #endregion
        #endregion
        #region --------节点3--------
        // Node 3 runs dialogue, restores the curtain pieces, and guides the building of one army
        // building the same way node 1 guided a defense building.
        CreateNewNode();

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/BottomRight",
                
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd"
        }));
        #endregion

        #region 关闭碰撞盒
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/Background",
                "UI Root/UIPanel/MainMenu/BottomLeft/Builder/Sprite",
        }));
        #endregion
        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk2"}));
        // The talk pattern again, first on the second panel, then four lines on the first panel.
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk17"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand6"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk18"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand7"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk2"}));

        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk19"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand11"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk20"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand12"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk21"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand13"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk22"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand14"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        #endregion
        // Restores the curtain pieces hidden during node 2's battle.
        node.Add(NodeChild.Show(new string[]{"UI Root/UIPanel/Curtain/Left", "UI Root/UIPanel/Curtain/Right", "UI Root/UIPanel/Curtain/Icon"}));
        #region 提示建造军营
        /****************提示建造军营****************/
        node.Add(NodeChild.Start(StartType.CannotClick));
        // Re-enables the build button that node 1 disabled before the script points the arrow at
        // it.
        node.Add(NodeChild.OpenBox(new string[]{"UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild", }));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"UI Root/UIPanel/MainMenu/BottomLeft", "HelpArrows"}));
        // Records the army tab for the build panel this time.
        node.Add(NodeChild.OpenBuild(BuildController.BuildType.Amy));
        node.Add(NodeChild.Click("UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild"));
        
        /********************************/
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/Build/Black",
                "UI Root/UIPanel/Build/ToggleArmy",
                "UI Root/UIPanel/Build/ToggleDefenses",
                "UI Root/UIPanel/Build/ToggleResources",
                "UI Root/UIPanel/Build/Army",

                "UI Root/UIPanel/Build/Army/ScrollView/Grid/7ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Army/ScrollView/Grid/8ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Army/ScrollView/Grid/9ItemAnimation(Clone)/Item",

                "UI Root/UIPanel/Build/Army/ScrollView/Grid/7ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Army/ScrollView/Grid/8ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Army/ScrollView/Grid/9ItemAnimation(Clone)/Item/ButtonInfo",
        }));
        // The preceding step disabled the army tabs and items 7 to 9 with their info buttons,
        // leaving the 6ItemAnimation item under the arrow.
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/Build/Army/ScrollView/Grid/6ItemAnimation(Clone)/Item"
            , new Vector3(0, 0.7f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.OCScrollView("UI Root/UIPanel/Build/Army/ScrollView", false));
        node.Add(NodeChild.Click("UI Root/UIPanel/Build/Army/ScrollView/Grid/6ItemAnimation(Clone)/Item"));
        node.Add(NodeChild.OCScrollView("UI Root/UIPanel/Build/Army/ScrollView", true));

        /********************************/
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/BuildOKorNo/ButtonOK"
            , new Vector3(0.2f, 0.55f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.CloseBox(new string[]{
                "UIPanel/BuildOKorNo/ButtonNo",
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
        }));
        // The confirm click ends the build guide; the trailing save stores 4.
        node.Add(NodeChild.Click("UI Root/UIPanel/BuildOKorNo/ButtonOK"));
        node.Add(NodeChild.Hidden(new string[]{
                "HelpArrows"
        }));
        #endregion
        #endregion
        #region --------节点4--------
        // Node 4 guides training. The player taps the barracks, then the train entry, then the
        // first monster icon until enough units are queued, then finish-now, and the node waits
        // for the units to exist.
        CreateNewNode();

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/BottomRight",
                
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd"
        }));
        #endregion

        #region 关闭碰撞盒
        // The build button is disabled from the start of this node, since no build happens here.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/Background",
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
                "UI Root/UIPanel/MainMenu/BottomLeft/Builder/Sprite",
        }));
        #endregion
        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk23"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand15"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk24"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand16"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        #endregion
        #region 提示创建士兵
        /****************提示创建士兵****************/
        node.Add(NodeChild.Start(StartType.CanClick));
        // Every town building named here except Barracks1 loses its collider, so a tap can reach
        // only the barracks. The same list is re-enabled once the barracks menu is open.
        node.Add(NodeChild.CloseBox(new string[]{
                "GameApp/Town/Abattoir1(Clone)",
                "GameApp/Town/WorkerDorm1(Clone)",
                "GameApp/Town/GoldMine1(Clone)",
                "GameApp/Town/Palace1(Clone)",
                "GameApp/Town/Staircase1(Clone)0",
                "GameApp/Town/Staircase1(Clone)1",
                "GameApp/Town/Staircase1(Clone)2",
                "GameApp/Town/Staircase1(Clone)3",
                "GameApp/Town/Staircase2(Clone)4",
                "GameApp/Town/HeroThrone1(Clone)",
                "GameApp/Town/Autoballista1(Clone)",
        }));
        // Town buildings may sit on the facility layer. If so, the move step projects the barracks
        // position through the main camera into UI space before adding the 0.4 offset.
        node.Add(NodeChild.Move("HelpArrows", "GameApp/Town/Barracks1(Clone)"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Click("GameApp/Town/Barracks1(Clone)"));
        // The info and upgrade entries of the building menu stop responding, leaving the train
        // entry.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/BuildFunction/Table/_01Info",
                "UI Root/UIPanel/BuildFunction/Table/_05Upgrade",
        }));
        // Clicking is blocked while the buildings get their colliders back and the arrow moves to
        // the train entry.
        node.Add(NodeChild.Start(StartType.CannotClick));
        node.Add(NodeChild.OpenBox(new string[]{
                "GameApp/Town/Abattoir1(Clone)",
                "GameApp/Town/WorkerDorm1(Clone)",
                "GameApp/Town/GoldMine1(Clone)",
                "GameApp/Town/Palace1(Clone)",
                "GameApp/Town/Staircase1(Clone)0",
                "GameApp/Town/Staircase1(Clone)1",
                "GameApp/Town/Staircase1(Clone)2",
                "GameApp/Town/Staircase1(Clone)3",
                "GameApp/Town/Staircase2(Clone)4",
                "GameApp/Town/HeroThrone1(Clone)",
                "GameApp/Town/Autoballista1(Clone)",
        }));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/BuildFunction/Table/_10Train"
            , new Vector3(0, 0.5f, 0), new Vector3(0, 0, 0)));
        // Clicking the train entry opens the train window used by the rest of this node.
        node.Add(NodeChild.Click("UI Root/UIPanel/BuildFunction/Table/_10Train"));
        node.Add(NodeChild.Start(StartType.CanClick));
        // In the train window, the backdrop, the close button, the train entry and monster icons 2
        // to 8 stop responding, leaving 1MonsterIcon.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/BuildFunction/Table/_10Train",
                "UI Root/UIPanel/Train/Black",
                "UI Root/UIPanel/Train/Window/Window1/ButtonClose",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/2MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/3MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/4MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/5MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/6MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/7MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/8MonsterIcon(Clone)",
        }));
        // Info buttons are hidden rather than disabled, so none of them show during this guide.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/1MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/2MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/3MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/4MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/5MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/6MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/7MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/8MonsterIcon(Clone)/ButtonInfo",
        }));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/Train/Window/Window1/TableMonster/1MonsterIcon(Clone)"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        // This click step ends after the first tap on the icon. The icon stays active, so later
        // taps can queue more units while the wait below runs.
        node.Add(NodeChild.Click("UI Root/UIPanel/Train/Window/Window1/TableMonster/1MonsterIcon(Clone)"));
        node.Add(NodeChild.Free(0.5f));
        // Finish-now and the training queue icon stop responding while units are being queued.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/Train/Window/Window1/ButtonFinishNow",
                "UI Root/UIPanel/Train/Window/Window1/TableTraining/TrainingIcon(Clone)",
        }));
        // Holds until the town's population plus all queued units reaches 8.
        node.Add(NodeChild.Wait(WaitType.ProducingMonster));
        // With enough units queued, the icon stops responding and finish-now becomes the only
        // target.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/1MonsterIcon(Clone)",
        }));
        node.Add(NodeChild.OpenBox(new string[]{
                "UI Root/UIPanel/Train/Window/Window1/ButtonFinishNow",
        }));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/Train/Window/Window1/ButtonFinishNow"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        // Besides a recorded click, this step also ends once the population reaches 10, through
        // the special case in Update.
        node.Add(NodeChild.Click("UI Root/UIPanel/Train/Window/Window1/ButtonFinishNow"));
        node.Add(NodeChild.Hidden(new string[]{"HelpArrows"}));
        // The node does not end until 8 units exist, not just the ones queued.
        node.Add(NodeChild.Wait(WaitType.CreateMonster));
        // Hides the crystal window; the final menu restore in node 8 shows it again.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowUseCrystal",
        }));
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/BuildFunction/Table/_10Train",
        }));
        #endregion
        #endregion
        #region --------节点5--------
        // Node 5 runs the scripted attack battle. It opens the defense menu and the attack button
        // with PVE ray hits briefly off, then guides unit placement, pauses to explain the hero,
        // waits for the hero to be sent, and ends on the result panel.
        CreateNewNode();

        #region 隐藏
        // Clicking is blocked before anything else in this node.
        node.Add(NodeChild.Start(StartType.CannotClick));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd"
        }));
        #endregion

        #region 关闭碰撞盒
        // The build button is disabled again, as in node 4, since this node does not build.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/Background",
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
                "UI Root/UIPanel/MainMenu/BottomLeft/Builder/Sprite",
        }));
        #endregion

        #region 隐藏
        // Hides the train and building menus, which the end of node 4 leaves open.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/Train",
                "UI Root/UIPanel/BuildFunction"
        }));
        #endregion
        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        // The same face clip is used for both lines of this sequence.
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk25"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand17"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk26"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand17"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        #endregion
        // The train panel is hidden again after the dialogue, in case it reappeared.
        node.Add(NodeChild.Hidden(new string[]{"UI Root/UIPanel/Train"}));
        #region 提示npc进攻关卡
        // Only the bottom-right group is revealed, and the arrow points at its defense button.
        node.Add(NodeChild.Show(new string[]{"UI Root/UIPanel/MainMenu/BottomRight"}));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/MainMenu/BottomRight/ButtonDefense"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Click("UI Root/UIPanel/MainMenu/BottomRight/ButtonDefense"));
        node.Add(NodeChild.Hidden(new string[]{
                "HelpArrows"
        }));
        // Hides the other PVE menu entries, so the attack entry is the one left to choose.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/PveMenu/BackHome",
                "UI Root/UIPanel/PveMenu/Multiplayer/Find",
                "UI Root/UIPanel/PveMenu/Multiplayer/Friend",
                "UI Root/UIPanel/PveMenu/Multiplayer/CastleRush",
        }));
        // The multiplayer backdrop stops responding, leaving the attack button.
        node.Add(NodeChild.CloseBox(new string[]{"UI Root/UIPanel/PveMenu/Multiplayer/BG"}));
        node.Add(NodeChild.Move("HelpArrows", "PveMenu/Multiplayer/ButtonAttack"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        // Clicking is allowed and PVE ray hits are off just for the attack click. The OpenPve step
        // right after the click turns them back on.
        node.Add(NodeChild.Start(StartType.CanClick));
        node.Add(NodeChild.ClosePve());
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Click("PveMenu/Multiplayer/ButtonAttack"));
        node.Add(NodeChild.Hidden(new string[]{
                "HelpArrows"
        }));
        node.Add(NodeChild.OpenPve());
        #endregion
        #region 向导二进攻战
        // Opens the curtain with the NPC attack battle type; the wait after it gives the battle
        // scene half a second.
        node.Add(NodeChild.Start(StartType.NpcAttack));
        node.Add(NodeChild.Free(0.5f));
        // Hides most combat widgets, including the hero icon that is shown later in this node.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/Combat/Top",
                "UI Root/UIPanel/Combat/TopRight",
                "UI Root/UIPanel/Combat/TopLeft/TextAvailableloot",
                "UI Root/UIPanel/Combat/TopLeft/Gold",
                "UI Root/UIPanel/Combat/TopLeft/Meat",
                "UI Root/UIPanel/Combat/TopLeft/Medal",
                "UI Root/UIPanel/Combat/BottomRight/ButtonNext",
                "UI Root/UIPanel/Combat/BottomRight/Soldier/Table/01ButtonHeroIcon(Clone)"
        }));
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        // Three dialogue lines before the player places units.
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk27"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand18"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk36"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand14"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk37"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand18"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        // The point marker moves over the Autoballista10 object. The move step keeps retrying
        // until that object exists in the battle scene.
        node.Add(NodeChild.Move("HelpPoint", "GameApp/Town/Autoballista10(Clone)"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Start(StartType.CanClick));
        // Holds while the unit count label reads 8 or more, so placing one unit ends it.
        node.Add(NodeChild.WaitLabel("UI Root/UIPanel/Combat/BottomRight/Soldier/Table/01ButtonIcon(Clone)/Value", 8));
        node.Add(NodeChild.Hidden(new string[]{"HelpPoint"}));
        // Holds while the label reads 7 or more, so a second unit must be placed before the delay
        // and the pause.
        node.Add(NodeChild.WaitLabel("UI Root/UIPanel/Combat/BottomRight/Soldier/Table/01ButtonIcon(Clone)/Value", 7));
        // Four seconds pass between the second placement and the pause.
        node.Add(NodeChild.Free(4));
        // The battle is paused for the dialogue and the hero click, and resumed only after the
        // hero has been sent.
        node.Add(NodeChild.BattlePause(true));
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk48"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand1"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Show(new string[]{"NPCtalk3"}));
        // The third panel uses NpcFaceLift like the first one, and alternates with it here.
        node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "talk49"));
        node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand2"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk3/Black"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk3"}));
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk50"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand1"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Show(new string[]{"NPCtalk3"}));
        node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "talk51"));
        node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand3"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk3/Black"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "talk52"));
        node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand2"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCTalkIn"));
        // The hero icon hidden at the start of the battle is shown while the third panel is still
        // on screen, before the click that closes it.
        node.Add(NodeChild.Show(new string[]{"UI Root/UIPanel/Combat/BottomRight/Soldier/Table/01ButtonHeroIcon(Clone)"}));
        node.Add(NodeChild.Click("NPCtalk3/Black"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk3"}));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/Combat/BottomRight/Soldier/Table/01ButtonHeroIcon(Clone)"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        // The player selects the hero icon. The dialogue after it and the point marker show where
        // to send the hero.
        node.Add(NodeChild.Click("UI Root/UIPanel/Combat/BottomRight/Soldier/Table/01ButtonHeroIcon(Clone)"));
        node.Add(NodeChild.Hidden(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Show(new string[]{"NPCtalk3"}));
        node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "talk53"));
        node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand4"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk3/Black"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk3"}));
        node.Add(NodeChild.Move("HelpPoint", "GameApp/Town/Autoballista10(Clone)"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpPoint"}));
        // Holds until code outside this class sets mIsSendHero; the wait then clears it.
        node.Add(NodeChild.Wait(WaitType.SendHero));
        node.Add(NodeChild.BattlePause(false));
        node.Add(NodeChild.Hidden(new string[]{"HelpPoint"}));
        // Holds until mIsBattleAttackEnd is set, then clears it.
        node.Add(NodeChild.Wait(WaitType.NpcAttackEnd));
        node.Add(NodeChild.Hidden(new string[]{"HelpArrowsAttack"}));
        // Trims the result panel before the closing dialogue.
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/CombatEnd/Botton/ButtonReplay",
                "UI Root/UIPanel/CombatEnd/TextMyhero",
                "UI Root/UIPanel/CombatEnd/TextGet",
                "UI Root/UIPanel/CombatEnd/TextTroops",
                "UI Root/UIPanel/CombatEnd/TextMyhero",
        }));
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk38"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand18"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk39"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand14"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk40"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand14"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/CombatEnd/Botton/ButtonGoHome"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        // The go-home click ends the battle part. Clicking is then blocked for the start of node
        // 6.
        node.Add(NodeChild.Click("UI Root/UIPanel/CombatEnd/Botton/ButtonGoHome"));
        node.Add(NodeChild.Hidden(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Start(StartType.CannotClick));
        #endregion
        #endregion
        #region --------节点6--------
        // Node 6 guides the hero throne: tap the throne, open the station-hero entry, unlock the
        // third hero slot and collect the hero.
        CreateNewNode();

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 显示
        // Brings back the bottom menus and the building menu that earlier nodes hid.
        node.Add(NodeChild.Show(new string[]{
                "UI Root/UIPanel/MainMenu/BottomLeft", 
                "UI Root/UIPanel/MainMenu/BottomRight",
                "UI Root/UIPanel/BuildFunction",
                "UI Root/UIPanel/MainMenu/BottomRight/Combat"
        }));
        #endregion

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd"
        }));
        #endregion

        #region 关闭碰撞盒
        // All bottom-right buttons and the build button stop responding, so only the dialogue and
        // the throne take input.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/Background",
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
                "UI Root/UIPanel/MainMenu/BottomRight/Combat",
                "UI Root/UIPanel/MainMenu/BottomRight/ButtonAttack",
                "UI Root/UIPanel/MainMenu/BottomRight/ButtonDefense",
                "UI Root/UIPanel/MainMenu/BottomRight/CombatBack",
                "UI Root/UIPanel/MainMenu/BottomLeft/Builder/Sprite",
        }));
        #endregion

        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk2"}));
        // Two lines on the second panel, then three on the first.
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk29"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand8"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk2/Sprite/Label", "talk30"));
        node.Add(NodeChild.Play("NPCtalk2/NpcFaceRight", "Stand9"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk2/Black"));
        node.Add(NodeChild.Play("NPCtalk2", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk2"}));

        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk54"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand19"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk55"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand15"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk56"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand15"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));

        #endregion
        #region 基地解锁英雄
        // Clicking is allowed for the throne tap, while every other town building named here loses
        // its collider.
        node.Add(NodeChild.Start(StartType.CanClick));
        node.Add(NodeChild.CloseBox(new string[]{
                "GameApp/Town/Abattoir1(Clone)",
                "GameApp/Town/WorkerDorm1(Clone)",
                "GameApp/Town/GoldMine1(Clone)",
                "GameApp/Town/Barracks1(Clone)",
                "GameApp/Town/Staircase1(Clone)0",
                "GameApp/Town/Staircase1(Clone)1",
                "GameApp/Town/Staircase1(Clone)2",
                "GameApp/Town/Staircase1(Clone)3",
                "GameApp/Town/Autoballista1(Clone)",
                "GameApp/Town/Palace1(Clone)",
        }));
        node.Add(NodeChild.Move("HelpArrows", "GameApp/Town/HeroThrone1(Clone)"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        // The arrow, placed 0.4 units above the throne, is hidden as soon as the throne is tapped.
        node.Add(NodeChild.Click("GameApp/Town/HeroThrone1(Clone)"));
        node.Add(NodeChild.Hidden(new string[]{"HelpArrows"}));
        /*****************************/
        node.Add(NodeChild.Start(StartType.CannotClick));
        // The info entry stops responding, leaving the station-hero entry under the arrow.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/BuildFunction/Table/_01Info",
        }));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/BuildFunction/Table/_52StationHero"
            , new Vector3(0, 0.6f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Click("UI Root/UIPanel/BuildFunction/Table/_52StationHero"));
        node.Add(NodeChild.Hidden(new string[]{"HelpArrows"}));
        /*****************************/
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/HeroThrone/Window/TableHero/Hero(Clone)3/ButtonUnlouck",
        }));
        // The unlock button was disabled just before, so it cannot be pressed while this dialogue
        // plays. It is re-enabled once the arrow is in place.
        node.Add(NodeChild.Show(new string[]{
                "NPCtalk"
        }));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk57"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand19"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{
                "NPCtalk",
        }));
        // The hero window's backdrop, close button and the info of all three hero slots stop
        // responding.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/HeroThrone/Black",
                "UI Root/UIPanel/HeroThrone/Window/ButtonClose",
                "UI Root/UIPanel/HeroThrone/Window/TableHero/Hero(Clone)1/Info",
                "UI Root/UIPanel/HeroThrone/Window/TableHero/Hero(Clone)2/Info",
                "UI Root/UIPanel/HeroThrone/Window/TableHero/Hero(Clone)3/Info",
        }));
        // An offset of (-0.4, 0, 0) with a 90-degree turn about z places the arrow to the left of
        // the unlock button instead of above it.
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/HeroThrone/Window/TableHero/Hero(Clone)3/ButtonUnlouck"
            , new Vector3(-0.4f, 0, 0), new Vector3(0, 0, 90)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.OpenBox(new string[]{
                "UI Root/UIPanel/HeroThrone/Window/TableHero/Hero(Clone)3/ButtonUnlouck",
        }));
        // The click on the unlock button opens the get-hero window handled next.
        node.Add(NodeChild.Click("UI Root/UIPanel/HeroThrone/Window/TableHero/Hero(Clone)3/ButtonUnlouck"));
        node.Add(NodeChild.Hidden(new string[]{"HelpArrows"}));
        /*****************************/
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/HeroThrone/GetHero/Window/ButtonShare",
        }));
        // The collect button starts without a collider and is enabled only after the 1.5-second
        // pause and the arrow placement.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/HeroThrone/GetHero/Window/ButtonGet",
        }));
        node.Add(NodeChild.Free(1.5f));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/HeroThrone/GetHero/Window/ButtonGet"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.OpenBox(new string[]{
                "UI Root/UIPanel/HeroThrone/GetHero/Window/ButtonGet"
        }));
        // Collecting the hero closes out this guide; the hides after it clear the hero screens.
        node.Add(NodeChild.Click("UI Root/UIPanel/HeroThrone/GetHero/Window/ButtonGet"));
        node.Add(NodeChild.Hidden(new string[]{"HelpArrows"}));
        /*****************************/
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/HeroThrone/",
                "UI Root/UIPanel/BuildFunction/Table/_01Info",
                "UI Root/UIPanel/BuildFunction/Table/_51Hero",
                "UI Root/UIPanel/BuildFunction/Table/_54ChangHero",
        }));
        #endregion
        #endregion
        #region --------节点7--------
        // Node 7 guides one resource building with the same build-panel pattern as nodes 1 and 3,
        // after four dialogue blocks.
        CreateNewNode();

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 显示
        node.Add(NodeChild.Show(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight",
        }));
        #endregion

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/BottomRight",

                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd"
        }));
        #endregion

        #region 关闭碰撞盒
        // Only the crystal background is disabled at the start of this node; the build button is
        // re-enabled further down.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/Background",
        }));
        #endregion

        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk3"}));
        // Dialogue opens on the third panel, then moves to the first.
        node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "talk58"));
        node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand1"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk3/Black"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk3/Sprite/Label", "talk59"));
        node.Add(NodeChild.Play("NPCtalk3/NpcFaceLift", "Stand2"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk3/Black"));
        node.Add(NodeChild.Play("NPCtalk3", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk3"}));

        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk60"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand7"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));

        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk61"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand5"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk62"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand6"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        #endregion
        #region 提示建造资源
        // Re-enables the build button disabled in nodes 4 to 6.
        node.Add(NodeChild.OpenBox(new string[]{
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
        }));
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild"
            , new Vector3(0, 0.4f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{
                "UI Root/UIPanel/MainMenu/BottomLeft", 
                "HelpArrows"
        }));
        // Records the resource tab for the build panel.
        node.Add(NodeChild.OpenBuild(BuildController.BuildType.Resource));
        node.Add(NodeChild.Click("UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild"));
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/Build/Black",
                "UI Root/UIPanel/Build/ToggleArmy",
                "UI Root/UIPanel/Build/ToggleDefenses",
                "UI Root/UIPanel/Build/ToggleResources",
                "UI Root/UIPanel/Build/Resources",
                
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/1ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/2ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/4ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/5ItemAnimation(Clone)/Item",
                
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/1ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/2ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/4ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/5ItemAnimation(Clone)/Item/ButtonInfo",
        }));
        // While the build panel is open, every town building named here loses its collider.
        node.Add(NodeChild.CloseBox(new string[]{
                "GameApp/Town/Abattoir1(Clone)",
                "GameApp/Town/WorkerDorm1(Clone)",
                "GameApp/Town/GoldMine1(Clone)",
                "GameApp/Town/Barracks1(Clone)",
                "GameApp/Town/Staircase1(Clone)0",
                "GameApp/Town/Staircase1(Clone)1",
                "GameApp/Town/Staircase1(Clone)2",
                "GameApp/Town/Staircase1(Clone)3",
                "GameApp/Town/Autoballista1(Clone)",
                "GameApp/Town/Palace1(Clone)",
                "GameApp/Town/HeroThrone1(Clone)",
        }));
        // Items 1, 2, 4 and 5 were disabled just before, leaving the 3ItemAnimation item under the
        // arrow.
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/Build/Resources/ScrollView/Grid/3ItemAnimation(Clone)/Item"
            , new Vector3(0, 0.7f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.OCScrollView("UI Root/UIPanel/Build/Resources/ScrollView", false));
        node.Add(NodeChild.Click("UI Root/UIPanel/Build/Resources/ScrollView/Grid/3ItemAnimation(Clone)/Item"));
        node.Add(NodeChild.OCScrollView("UI Root/UIPanel/Build/Resources/ScrollView", true));

        /********************************/
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/BuildOKorNo/ButtonOK"
            , new Vector3(0.2f, 0.55f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.CloseBox(new string[]{
                "UIPanel/BuildOKorNo/ButtonNo",
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
        }));
        // The confirm click ends the build guide; the trailing save stores 8.
        node.Add(NodeChild.Click("UI Root/UIPanel/BuildOKorNo/ButtonOK"));
        node.Add(NodeChild.Hidden(new string[]{
                "HelpArrows"
        }));
        #endregion
        #endregion
        #region --------节点8--------
        // Node 8 shows the achievement button, guides one reward claim, then restores the hidden
        // menus, re-enables their colliders and allows clicking again.
        CreateNewNode();

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{
                "UI Root/UIPanel/WindowAnnouncements",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/BottomRight",

                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd"
        }));
        #endregion

        // The achievement button is shown right after the general hide that includes it, so it is
        // the only top-right button visible.
        node.Add(NodeChild.Show(new string[]{"UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement"}));

        #region 关闭碰撞盒
        // Most main-menu controls stop responding, leaving the achievement button for the guide.
        node.Add(NodeChild.CloseBox(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/Background",
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
                "UI Root/UIPanel/MainMenu/BottomLeft/Builder/Sprite",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/Shield",
        }));
        #endregion
        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        // Two lines before the achievement guide starts.
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk33"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand20"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk34"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand21"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        #endregion
        #region 提示领取成就奖励
        // The arrow is placed to the left of the achievement button, turned 90 degrees as in node
        // 6.
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement"
            , new Vector3(-0.4f, 0, 0), new Vector3(0, 0, 90)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Click("UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement"));
        node.Add(NodeChild.Hidden(new string[]{
                "HelpArrows"
        }));
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk63"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand20"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkOut"));
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk64"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand21"));
        node.Add(NodeChild.Play("NPCtalk", "NPCTalkIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        // The reward button path points into the achievement window that the click above opens.
        // The move keeps retrying until that button exists.
        node.Add(NodeChild.Move("HelpArrows", "UI Root/UIPanel/Achievement/Window/Quest/Flow/SubPanel/Table/QuestGroup(Clone)1/Table/Rewards/ButtonGet"
            , new Vector3(0, 0.3f, 0), new Vector3(0, 0, 0)));
        node.Add(NodeChild.Show(new string[]{"HelpArrows"}));
        node.Add(NodeChild.Click("UI Root/UIPanel/Achievement/Window/Quest/Flow/SubPanel/Table/QuestGroup(Clone)1/Table/Rewards/ButtonGet"));
        node.Add(NodeChild.Hidden(new string[]{
                "HelpArrows"
        }));
        #endregion
        #region 菜单开启节点
        /***************************/
        node.Add(NodeChild.Show(new string[]{
                "UI Root/UIPanel/MainMenu/BottomLeft", 
                "UI Root/UIPanel/MainMenu/BottomRight",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonAchievement",
        }));
        // Shows a broad set of combat, PVE, menu, attack and train widgets that the nodes above
        // hid. Entries for objects that are never found are skipped without error.
        node.Add(NodeChild.Show(new string[]{
                "UI Root/UIPanel/PveMenu/BackHome",
                "UI Root/UIPanel/PveMenu/Multiplayer/Find",
                "UI Root/UIPanel/PveMenu/Multiplayer/Friend",
                "UI Root/UIPanel/PveMenu/Multiplayer/CastleRush",
                "UI Root/UIPanel/WindowUseCrystal",
                "UI Root/UIPanel/MainMenu/TopRight/Meat/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/Gold/BackgroundBox",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/Combat/BottomLeft/AttackProgress",
                "UI Root/UIPanel/MainMenu/BottomLeft/Builder/Sprite",
                "UI Root/UIPanel/CombatEnd/TextGet",
                "UI Root/UIPanel/CombatEnd/TextTroops",
                "UI Root/UIPanel/CombatEnd/Botton/ButtonReplay",
                "UI Root/UIPanel/CombatEnd/TextMyhero",
                "UI Root/UIPanel/Combat/TopRight/ButtonGoHome",
                "UI Root/UIPanel/Combat/Top",
                "UI Root/UIPanel/Combat/TopRight",
                "UI Root/UIPanel/Combat/TopLeft/TextAvailableloot",
                "UI Root/UIPanel/Combat/TopLeft/Gold",
                "UI Root/UIPanel/Combat/TopLeft/Meat",
                "UI Root/UIPanel/Combat/TopLeft/Medal",
                "UI Root/UIPanel/Combat/BottomRight",
                "UI Root/UIPanel/WindowUseCrystal/Window/ButtonClose",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/TopRight/Builder",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback ",

                "UI Root/UIPanel/Attack/ButtonClose",
                "UI Root/UIPanel/Attack/TopLeft",
                "UI Root/UIPanel/Attack/FriendRank",
                "UI Root/UIPanel/Attack/Multiplayer/Anchor/CostValue",
                "UI Root/UIPanel/Attack/Multiplayer/Anchor/GoldIcon",
                "UI Root/UIPanel/Attack/Multiplayer/Anchor/TextMatchCost",

                "UI Root/UIPanel/Train/Window/Window1/TableMonster/MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/1MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/2MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/3MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/4MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/5MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/6MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/7MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/8MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/9MonsterIcon(Clone)/ButtonInfo",

                "UI Root/UIPanel/Attack/TopLeft",
                "UI Root/UIPanel/Attack/FriendRank",
                "UI Root/UIPanel/Attack/Multiplayer/Anchor/TextMatchCost",

                "UI Root/UIPanel/Combat/BottomRight/ButtonNext",
                "UI Root/UIPanel/Combat/BottomRight/ButtonAttack",
        }));
        // Re-enables colliders on the menus, build panels, train window, attack levels and town
        // buildings that the nodes above disabled. Objects that are not found are skipped.
        node.Add(NodeChild.OpenBox(new string[]{
                "UI Root/UIPanel/PveMenu/Multiplayer/BG", 
                "UI Root/UIPanel/MainMenu/BottomLeft/ButtonBuild",
                "UI Root/UIPanel/MainMenu/BottomRight/ButtonDefense",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonEvents",
                "UI Root/UIPanel/Build/Resources",
                
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/1ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/2ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/4ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/5ItemAnimation(Clone)/Item",
                
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/1ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/2ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/4ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Resources/ScrollView/Grid/5ItemAnimation(Clone)/Item/ButtonInfo",
                

                "UI Root/UIPanel/WindowUseCrystal/Black",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonMail",
                "UI Root/UIPanel/MainMenu/TopRight/ButtonRank",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonSetting",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Exp",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Face",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Level",
                "UI Root/UIPanel/MainMenu/PlayerInfo/Medal",
                "UI Root/UIPanel/MainMenu/PlayerInfo/PlayName",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback",
                "UI Root/UIPanel/MainMenu/TopRight/Builder",
                "UI Root/UIPanel/MainMenu/Shield",
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/ButtonAdd",
                "UI Root/UIPanel/MainMenu/PlayerInfo/ButtonFeedback ",

                "UI Root/UIPanel/BuildFunction/Table/_01Info",
                "UI Root/UIPanel/BuildFunction/Table/_02Boost",
                "UI Root/UIPanel/BuildFunction/Table/_05Upgrade",
                "UI Root/UIPanel/BuildFunction/Table/_10Train",
                "UI Root/UIPanel/Train/Black",
                "UI Root/UIPanel/Train/Window/Window1/ButtonClose",

                "UI Root/UIPanel/Build/Black",
                "UI Root/UIPanel/Build/ToggleArmy",
                "UI Root/UIPanel/Build/ToggleDefenses",
                "UI Root/UIPanel/Build/ToggleResources",
                "UI Root/UIPanel/Build/Defenses",

                "UI Root/UIPanel/Train/Window/Window1/TableMonster/1MonsterIcon(Clone)/ButtonInfo",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/1MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/2MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/3MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/4MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/5MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/6MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/7MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/8MonsterIcon(Clone)",
                "UI Root/UIPanel/Train/Window/Window1/TableMonster/9MonsterIcon(Clone)",
                "UIPanel/BuildOKorNo/ButtonNo",

                "UI Root/UIPanel/Attack/ChooseLevel1",
                "UI Root/UIPanel/Attack/ChooseLevel1/Scroll View/A",
                "UI Root/UIPanel/Attack/ChooseLevel1/Scroll View/B",
                "UI Root/UIPanel/Attack/ChooseLevel1/Scroll View/C",
                "UI Root/UIPanel/Attack/ChooseLevel1/Scroll View/D",
                "UI Root/UIPanel/Attack/ChooseLevel1/Scroll View/E",
                "UI Root/UIPanel/Attack/ChooseLevel1/Scroll View/F",
                "UI Root/UIPanel/Attack/ChooseLevel1/Scroll View/S",

                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/11ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/12ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/13ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/14ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/15ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/16ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/17ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Army",

                "UI Root/UIPanel/Build/Army/ScrollView/Grid/7ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Army/ScrollView/Grid/8ItemAnimation(Clone)/Item",
                "UI Root/UIPanel/Build/Army/ScrollView/Grid/9ItemAnimation(Clone)/Item",
                
                "GameApp/Town/Abattoir1(Clone)",
                "GameApp/Town/WorkerDorm1(Clone)",
                "GameApp/Town/GoldMine1(Clone)",
                "GameApp/Town/Barracks1(Clone)",
                "GameApp/Town/Staircase1(Clone)0",
                "GameApp/Town/Staircase1(Clone)1",
                "GameApp/Town/Staircase1(Clone)2",
                "GameApp/Town/Staircase1(Clone)3",
                "GameApp/Town/Autoballista1(Clone)",
                "GameApp/Town/Palace1(Clone)",
                "GameApp/Town/HeroThrone1(Clone)",

                "UI Root/UIPanel/BuildingInfo/Black",
                "UI Root/UIPanel/BuildingInfo/Window/ButtonClose",

                "UI Root/UIPanel/Build/Army/ScrollView/Grid/7ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Army/ScrollView/Grid/8ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Army/ScrollView/Grid/9ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/11ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/12ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/13ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/14ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/15ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/16ItemAnimation(Clone)/Item/ButtonInfo",
                "UI Root/UIPanel/Build/Defenses/ScrollView/Grid/17ItemAnimation(Clone)/Item/ButtonInfo",
        }));

        // Clicking is allowed again before the last dialogue of this node.
        node.Add(NodeChild.Start(StartType.CanClick));

        // The crystal background takes taps again after being disabled since node 1.
        node.Add(NodeChild.OpenBox(new string[]{
                "UI Root/UIPanel/MainMenu/TopRight/Crystal/Background", 
        }));
        #endregion
        #region 显示文本
        /****************文本****************/
        node.Add(NodeChild.Show(new string[]{"NPCtalk"}));
        // The last dialogue of the script, followed by the trailing save that stores 9.
        node.Add(NodeChild.Say("NPCtalk/Sprite/Label", "talk65"));
        node.Add(NodeChild.Play("NPCtalk/NpcFaceLift", "Stand21"));
        node.Add(NodeChild.Play("NPCtalk", "NPCIn"));
        node.Add(NodeChild.Click("NPCtalk/Black"));
        node.Add(NodeChild.Play("NPCtalk", "NPCOut"));
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk"}));
        #endregion
        #endregion

        #region --------节点9--------
        // Node 9 gets the load wait but no trailing save, because no later CreateNewNode call
        // closes it. NodeCheck sends finished towns here, so their run only waits for loading and
        // hides the talk panels before the teardown.
        CreateNewNode();

        #region 隐藏
        node.Add(NodeChild.Hidden(new string[]{"NPCtalk", "NPCtalk2", "NPCtalk3"}));
        #endregion
        #endregion
    }
    /// <summary>
    /// Closes the current node with a save step, then opens a new one. On the first call, node is
    /// null, so node 0 gets no preceding save. The field keeps its value after StopAll, so a
    /// rebuild first appends a save to the previous run's last node, which is no longer in nodes.
    /// </summary>
    void CreateNewNode() {
        if (node != null) {
            node.Add(NodeChild.Save());
        }
        node = new Node();//创建节点
        nodes.Add(node);//添加到流程
        // Every node, including one a run resumes at, starts by waiting for the resource loader to
        // finish.
        node.Add(NodeChild.Wait(WaitType.LoadingOk));//节点第一步是等待加载
    }
    #endregion

    /// <summary>
    /// True from the start of Begin until the teardown in Update. It is static, so other code can
    /// check whether a run is in progress.
    /// </summary>
    public static bool mIsNGing = false;
    /// <summary>
    /// Public static flag that this class only reads and clears, in the ChangeBornPosition wait; no
    /// step in this script uses that wait.
    /// </summary>
    public static bool mIsChangeBornPosition = false;
    /// <summary>
    /// Public static flag that this class only reads and clears, in the SendHero wait of node 5.
    /// </summary>
    public static bool mIsSendHero = false;
}
