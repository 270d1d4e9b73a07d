/*
 * Builds and drives a map of selectable campaign levels, one instantiated marker for each position
 * child under PosList. Update waits until the player town exists, then creates every marker from
 * its level template and lock/star state, draws the progress roads and the boss picture, and
 * attaches the player's own and friends' head pictures. Afterwards ShowPveLevel,
 * UpdatePveLevelInfo and HidePveLevel refresh the markers and the main camera size, while
 * ShowLevel and HideLevel scale markers and heads for zoomed-in or zoomed-out views. Taps are read
 * in CheckRayHit, which opens a level through NpcManager when the tap starts and ends on the same
 * unlocked marker.
 */
using UnityEngine;
using System.Collections.Generic;
public class PveLevelManager : MonoBehaviour
{
    /// <summary>
    /// Static handle to the most recently awakened manager, assigned in Awake so other components
    /// can reach it before Start runs.
    /// </summary>
    public static PveLevelManager Instances = null;
    private void Awake()
    {
        Instances = this;
    }

	/// <summary>
	/// Fills objList from PosList's direct children in hierarchy order, so objList[i - 1] is the
	/// position for template id i. Clearing LoadPveInfo lets Update perform the one-time level
	/// build.
	/// </summary>
	void Start ()
	{
		// Iterating a Transform yields only its immediate children, not deeper descendants.
		foreach (Transform obj in PosList.transform) {
			objList.Add (obj.gameObject);
		}
        // Only a false value here lets the first Update that finds PlayerTown run InitLevels.
        LoadPveInfo = false;

	}
    /// <summary>
    /// Camera used for tap raycasts in CheckRayHit; MainCamera is the one whose orthographic size
    /// is animated.
    /// </summary>
    public Camera mCamera;
    public Camera MainCamera;
    public bool LoadPveInfo = false;
    public GameObject PveLevel;
    public GameObject PosList;
    public GameObject Attack;
    public GameObject Defence;
    public GameObject Introduce;
    public GameObject Story;
    public GameObject Lock;
    public GameObject Collect;
    public Transform LevelTransform;
    /// <summary>
    /// Zero-based index into LevelList of the player's furthest level, set by CheckCurrentProcess
    /// as ForwardLevel() - 1.
    /// </summary>
    public int CurrentProcess;
    public bool IsLockLevelReLock = false;
    /// <summary>
    /// Position markers gathered in Start; index i - 1 supplies the position and name for template
    /// id i.
    /// </summary>
    public List<GameObject> objList = new List<GameObject>();
    /// <summary>
    /// Instantiated level markers in creation order. LevelList[i - 1] matches template id i only
    /// while every id from 1 to objList.Count matches one of the six types handled in InitLevels.
    /// </summary>
    public List<GameObject> LevelList = new List<GameObject>();
    /// <summary>
    /// Maps each instantiated marker back to its template id so a tapped object can be turned into
    /// a level number.
    /// </summary>
    public Dictionary<GameObject, int> levelListDic = new Dictionary<GameObject, int>();
    public List<GameObject> RoadList = new List<GameObject>();
    /// <summary>
    /// Set by ShowPveLevel to run the short camera-growth phase in Update; cleared by HidePveLevel.
    /// </summary>
    public bool ChangeMainCameraSize = false;
    /// <summary>
    /// Seconds left in the camera-growth phase, counted down by Time.deltaTime in Update.
    /// </summary>
    public float MainCameraChangeTime = 0.2f;

    public GameObject PlayerPosEffect;
    public GameObject BossLevelPicture;
    public GameObject BigPlayerHeadPrefab;
    public GameObject SmallPlayerHeadPrefab;
    public GameObject FriendBigHeadPrefab;
    public GameObject FriendSmallHeadPrefab;
    /// <summary>
    /// Friend head lists are filled in pairs by InitFriendInfo, so index j in the big list matches
    /// index j in the small list.
    /// </summary>
    public List<GameObject> FriendsHeadBigList = new List<GameObject>();
    public List<GameObject> FriendsHeadSmallList = new List<GameObject>();
    /// <summary>
    /// Gates tap handling; toggled from outside through StartRayHit and CloseRayHit.
    /// </summary>
    public bool StartRayHitCheck = true;
    /// <summary>
    /// Ensures the player's own picture is attached by the second Update block at most once.
    /// </summary>
    bool MeAddPicOnce = true;
    public Transform Friends;
    public GameObject Challenge;
    /// <summary>
    /// When set externally, the next Update subscribes friend-picture callbacks and then clears the
    /// flag.
    /// </summary>
    public bool InitFriendsInfo;
    /// <summary>
    /// Runs four independent steps each frame: tap checking, the one-time level build, the
    /// own-picture and friend-picture setup, and the camera-growth phase.
    /// </summary>
    void Update()
    {
        // Taps are handled only when the last UI hit found no collider, the camera is in its Near
        // stage and not changing stage, and StartRayHitCheck is set, so UI clicks and camera moves
        // do not select levels.
        if (UICamera.lastHit.collider == null)
        {
            if (CameraMoveControl.Instance != null)
            {
                if (CameraMoveControl.Instance.CameraStage == CameraMoveControl.CameraStatus.Near)
                {
                    if (!CameraMoveControl.Instance.IsCameraStatusChange)
                    {
                        if (StartRayHitCheck)
                        {
                            CheckRayHit();
                        }

                    }
                }
            }
        }

        // One-time build, delayed until the player town exists because every Init method reads its
        // NpcManager. LoadPveInfo is set at the end so this block does not repeat.
        if (GameApp.GameWorld.PlayerTown != null && !LoadPveInfo)
        {
            InitLevels();
           	// Swaps the challenge marker to its open look when the castle-intrude activity is
           	// open; otherwise it keeps whatever state its prefab has.
           	if (GameApp.ActivitiesSystem.CastleIntrude.mIsOpen)
			{
				Challenge.transform.Find("End").gameObject.SetActive(false);
				Challenge.transform.Find("Open").gameObject.SetActive(true);
			}
			CheckCurrentProcess();
            
            // When the player's picture object exists, the texture is applied now and again on
            // each picture-load callback, so a picture that arrives later still replaces the
            // current one. Without it, both own-head face meshes are hidden.
            if(FBController.mMe !=null)
            {
                OwnPicture =FBController.mMe.mFBPicture;
                AddFace(OwnPicture, BigPlayerHeadPrefab);
                AddFace(OwnPicture, SmallPlayerHeadPrefab);
                FBController.mMe.mLoadPictureDone +=() =>
                {
                    OwnPicture =FBController.mMe.mFBPicture;
                    AddFace(OwnPicture, BigPlayerHeadPrefab);
                    AddFace(OwnPicture, SmallPlayerHeadPrefab);
                };
            }
            else
            {
              BigPlayerHeadPrefab.transform.Find("Friendface").gameObject.SetActive(false);
			  SmallPlayerHeadPrefab.transform.Find("Friendface").gameObject.SetActive(false);
            }

			// Must run after CheckCurrentProcess, because the road count and boss position depend
			// on CurrentProcess.
			ShowProcessRoad();
            LoadPveInfo = true;
        }
        // Handles the case where the player's picture object appears after the one-time build;
        // MeAddPicOnce keeps this from subscribing again on later frames.
        if(FBController.mMe !=null&&MeAddPicOnce)
        {
            OwnPicture =FBController.mMe.mFBPicture;
            AddFace(OwnPicture, BigPlayerHeadPrefab);
            AddFace(OwnPicture, SmallPlayerHeadPrefab);
            FBController.mMe.mLoadPictureDone +=() =>
            {
                OwnPicture =FBController.mMe.mFBPicture;
                AddFace(OwnPicture, BigPlayerHeadPrefab);
                AddFace(OwnPicture, SmallPlayerHeadPrefab);
            };
            MeAddPicOnce = false;
        }
        // Clears the friend head lists, then for each level with friends picks one at random and
        // waits for that friend's picture to load before placing a head at the level. Objects
        // already created from earlier runs are not destroyed here.
        if(InitFriendsInfo)
        {
         FriendsHeadBigList.Clear();
         FriendsHeadSmallList.Clear();
            foreach(int i in GameApp.FriendSystem.mLevelDic.Keys)
            {
               List<Friend> friendList =  GameApp.FriendSystem.mLevelDic[i];
                if(friendList.Count>0)
                {
                    // Random.Range with int arguments excludes the upper bound, so RandomNum is a
                    // valid index from 0 to Count - 1. Both RandomNum and friendList are declared
                    // inside the loop, so each callback captures its own values.
                    int RandomNum = Random.Range(0, friendList.Count);
                    friendList[RandomNum].mPlayer.mLoadPictureDone +=() =>
                    {
                        InitFriendInfo(friendList[RandomNum].mLevelTemplateId,
                             friendList[RandomNum].mPlayer.mFBPicture);
                    };
                }
            }
            InitFriendsInfo = false;
        }
        // Grows the main camera by one orthographic unit per frame, up to 70, until the timer runs
        // out, then refreshes progress and shows the level root. For example, at 60 frames per
        // second a 0.2 second phase lasts about 12 frames and takes the size from 50 to about 62.
        if (ChangeMainCameraSize)
		{
			if (MainCameraChangeTime >= 0)
			{
				MainCameraChangeTime -= Time.deltaTime;
				if (MainCamera.orthographicSize < 70)
				{
					MainCamera.orthographicSize ++;
				}
				// The timer reaches or passes zero on the frame it expires, so this refresh and
				// show happen at the end of the phase.
				if (MainCameraChangeTime <= 0)
				{
                    CheckCurrentProcess();
                    PveLevel.SetActive(true);
				}
			}
		}
    }

    public void StartRayHit()
    {
        StartRayHitCheck = true;
    }

    public void CloseRayHit()
    {
        StartRayHitCheck = false;
    }

    /// <summary>
    /// Picks how many road segments to show and where the boss picture goes from the zero-based
    /// CurrentProcess. Values below 39 give 1, values 39 to 79 give 2, values 80 to 119 give 3, and
    /// anything higher gives 4. For example, CurrentProcess 85 shows three roads and the third
    /// boss.
    /// </summary>
    public void ShowProcessRoad()
    {
        if (CurrentProcess < 39)
        {
            ShowRoad(1);
            ShowBossPicture(1);
        }
        else if (CurrentProcess >= 39 && CurrentProcess < 80)
        {
            ShowRoad(2);
            ShowBossPicture(2);
        }
        else if (CurrentProcess >= 80 && CurrentProcess < 120)
        {
            ShowRoad(3);
            ShowBossPicture(3);
        }
        else
        {
            ShowRoad(4);
            ShowBossPicture(4);
        }
    }

    /// <summary>
    /// Re-reads progress and rewrites the state of every existing marker without creating new ones.
    /// It applies the same per-type rules as the Init methods, except that Collect and Story
    /// markers are also re-activated when no longer locked.
    /// </summary>
    public void UpdatePveLevelInfo()
    {
        CheckCurrentProcess();
        Debug.Log ("CurrentProcess" + CurrentProcess);
        // GetCurrentLevel can rewrite CurrentProcess from -1 to 159 before indexing, so the player
        // effect and both heads sit on the current marker.
        PlayerPosEffect.transform.localPosition = GetCurrentLevel().transform.localPosition;
        BigPlayerHeadPrefab.transform.localPosition = GetCurrentLevel().transform.localPosition;
        SmallPlayerHeadPrefab.transform.localPosition = GetCurrentLevel().transform.localPosition;
		if (GameApp.ActivitiesSystem.CastleIntrude.mIsOpen)
		{
			Challenge.transform.Find("End").gameObject.SetActive(false);
			Challenge.transform.Find("Open").gameObject.SetActive(true);
		}
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        ShowProcessRoad();
        // Loop runs from 1, so template id i pairs with LevelList[i - 1].
        for (int i = 1; i <= LevelList.Count; i++)
        {
            GameObject obj = LevelList[i - 1];
            // Attack and defense markers use the template's Levels[0] and Levels[1] as the big and
            // small level numbers. A locked big level hides the marker; otherwise the small-level
            // lock chooses between the End mark and the action icon.
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.PlayerDefense)
            {
                LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
                int Big = mLevelTemplate.Levels[0];
                int Small = mLevelTemplate.Levels[1];

                int star = mNpcManager.GetStar(Big, Small);
                ShowStar(star, obj);
                if (mNpcManager.IsLockBigLevel(Big))
                {
                    obj.SetActive(false);
                }
                else if (mNpcManager.IsLockSmallLevel(Big, Small))
                {
                    ShowStateOflevelDefense(obj, true);
                }
                else
                {
                    ShowStateOflevelDefense(obj, false);
                }
            }
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.PlayerAttack)
            {
                LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
                int Big = mLevelTemplate.Levels[0];
                int Small = mLevelTemplate.Levels[1];
                int star = mNpcManager.GetStar(Big, Small);
                ShowStar(star, obj);
                if (mNpcManager.IsLockBigLevel(Big))
                {
                    obj.SetActive(false);
                }
                else if (mNpcManager.IsLockSmallLevel(Big, Small))
                {
                    ShowStateOflevelAttack(obj, true);
                }
                else
                {
                    ShowStateOflevelAttack(obj, false);
                }
            }
            // Introduce markers stay visible; only their Crystal child is shown while the
            // unbattled level is still locked.
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.Introduce)
            {
                if (mNpcManager.IsLockUnBattleLevel(i))
                {
                    obj.transform.Find("Crystal").gameObject.SetActive(true);
                }
                else
                {
                    obj.transform.Find("Crystal").gameObject.SetActive(false);

                }
            }

            // Collect markers show Open while any reward tier is reached and unclaimed, show End
            // otherwise, and show complete once all three tiers are claimed. For example, NeedStar
            // {10, 20, 30}, 25 stars and IsReceive {true, false, false} show Open because tier two
            // is claimable.
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.Collect)
            {
                LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
                int Big = mLevelTemplate.Levels[0];
                int star = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(Big);
                if (mNpcManager.IsLockedByLevelId(i))
                {
                    obj.SetActive(false);
                }
                else
                {
                    obj.SetActive(true);
                }
                CollectLevel mLevel = GameApp.GameWorld.PlayerTown.mNpcManager.GetCollectLevel(Big);
                // The && binds tighter than ||, so each tier's pair is tested together and any one
                // true pair is enough.
                if (!mLevel.IsReceive[0] && star >= mLevel.NeedStar[0]
                    || (!mLevel.IsReceive[1] && star >= mLevel.NeedStar[1]
                        || (!mLevel.IsReceive[2] && star >= mLevel.NeedStar[2])))
                {
                    obj.transform.Find("End").gameObject.SetActive(false);
                    obj.transform.Find("Open").gameObject.SetActive(true);
                    obj.transform.Find("complete").gameObject.SetActive(false);
                }
                else
                {
                    obj.transform.Find("End").gameObject.SetActive(true);
                    obj.transform.Find("Open").gameObject.SetActive(false);
                    obj.transform.Find("complete").gameObject.SetActive(false);
                }
                // Runs after the Open/End choice, so full collection always overrides it.
                if(mLevel.IsReceive[0]&&mLevel.IsReceive[1]&&mLevel.IsReceive[2])
                {
                    obj.transform.Find("End").gameObject.SetActive(false);
                    obj.transform.Find("Open").gameObject.SetActive(false);
                    obj.transform.Find("complete").gameObject.SetActive(true);
                }
            }

            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.Story)
            {
                LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
                int Big = mLevelTemplate.Levels[0];
                if (mNpcManager.IsLockedByLevelId(i))
                {
                    obj.SetActive(false);
                }
                else
                {
                    obj.SetActive(true);
                }
            }

            // UnLock markers hide with their big level, and their Lock or Unlock child follows the
            // lock state of their own level id.
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.UnLock)
            {
                LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
                int Big = mLevelTemplate.Levels[0];
                if (mNpcManager.IsLockBigLevel(Big))
                {
                    obj.SetActive(false);
                }
                else
                {
                    obj.SetActive(true);
                }
                if (mNpcManager.IsLockedByLevelId(i))
                {
                    obj.transform.Find("Unlock").gameObject.SetActive(false);
                    obj.transform.Find("Lock").gameObject.SetActive(true);
                }
                else
                {
                    obj.transform.Find("Unlock").gameObject.SetActive(true);
                    obj.transform.Find("Lock").gameObject.SetActive(false);
                }
            }

        }
    }

    /// <summary>
    /// Same refresh as the parameterless overload, limited to the single marker for template id
    /// num, which must be from 1 to LevelList.Count.
    /// </summary>
    public void UpdatePveLevelInfo(int num)
    {
        CheckCurrentProcess();
        Debug.Log ("CurrentProcess" + CurrentProcess);
        PlayerPosEffect.transform.localPosition = GetCurrentLevel().transform.localPosition;
        BigPlayerHeadPrefab.transform.localPosition = GetCurrentLevel().transform.localPosition;
        SmallPlayerHeadPrefab.transform.localPosition = GetCurrentLevel().transform.localPosition;
		if (GameApp.ActivitiesSystem.CastleIntrude.mIsOpen)
		{
			Challenge.transform.Find("End").gameObject.SetActive(false);
			Challenge.transform.Find("Open").gameObject.SetActive(true);
		}
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        ShowProcessRoad();
        GameObject obj = LevelList[num - 1];
        if (LevelTemplate.GetTemplate(num).LevelType == LevelType.PlayerDefense)
        {
            LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(num);
            int Big = mLevelTemplate.Levels[0];
            int Small = mLevelTemplate.Levels[1];

            int star = mNpcManager.GetStar(Big, Small);
            ShowStar(star, obj);
            if (mNpcManager.IsLockBigLevel(Big))
            {
                obj.SetActive(false);
            }
            else if (mNpcManager.IsLockSmallLevel(Big, Small))
            {
                ShowStateOflevelDefense(obj, true);
            }
            else
            {
                ShowStateOflevelDefense(obj, false);
            }
        }
        if (LevelTemplate.GetTemplate(num).LevelType == LevelType.PlayerAttack)
        {
            LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(num);
            int Big = mLevelTemplate.Levels[0];
            int Small = mLevelTemplate.Levels[1];
            int star = mNpcManager.GetStar(Big, Small);
            ShowStar(star, obj);
            if (mNpcManager.IsLockBigLevel(Big))
            {
                obj.SetActive(false);
            }
            else if (mNpcManager.IsLockSmallLevel(Big, Small))
            {
                ShowStateOflevelAttack(obj, true);
            }
            else
            {
                ShowStateOflevelAttack(obj, false);
            }
        }
        if (LevelTemplate.GetTemplate(num).LevelType == LevelType.Introduce)
        {
            if (mNpcManager.IsLockUnBattleLevel(num))
            {
                obj.transform.Find("Crystal").gameObject.SetActive(true);
            }
            else
            {
                obj.transform.Find("Crystal").gameObject.SetActive(false);

            }
        }

        if (LevelTemplate.GetTemplate(num).LevelType == LevelType.Collect)
        {
            LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(num);
            int Big = mLevelTemplate.Levels[0];
            int star = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(Big);
            if (mNpcManager.IsLockedByLevelId(num))
            {
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
            }
            CollectLevel mLevel = GameApp.GameWorld.PlayerTown.mNpcManager.GetCollectLevel(Big);
            // Checks the same three reward tiers as the other Collect branches, with each pair's
            // operands in the reverse order; the result is the same.
            if (star >= mLevel.NeedStar[0] && !mLevel.IsReceive[0]
                || (star >= mLevel.NeedStar[1] && !mLevel.IsReceive[1]
                    || (star >= mLevel.NeedStar[2] && !mLevel.IsReceive[2])))
            {
                obj.transform.Find("End").gameObject.SetActive(false);
                obj.transform.Find("Open").gameObject.SetActive(true);
                obj.transform.Find("complete").gameObject.SetActive(false);
            }
            else
            {
                obj.transform.Find("End").gameObject.SetActive(true);
                obj.transform.Find("Open").gameObject.SetActive(false);
                obj.transform.Find("complete").gameObject.SetActive(false);
            }
            if(mLevel.IsReceive[0]&&mLevel.IsReceive[1]&&mLevel.IsReceive[2])
            {
                obj.transform.Find("End").gameObject.SetActive(false);
                obj.transform.Find("Open").gameObject.SetActive(false);
                obj.transform.Find("complete").gameObject.SetActive(true);
            }
        }

        if (LevelTemplate.GetTemplate(num).LevelType == LevelType.Story)
        {
            LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(num);
            int Big = mLevelTemplate.Levels[0];
            if (mNpcManager.IsLockedByLevelId(num))
            {
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
            }
        }

        if (LevelTemplate.GetTemplate(num).LevelType == LevelType.UnLock)
        {
            LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(num);
            int Big = mLevelTemplate.Levels[0];
            if (mNpcManager.IsLockBigLevel(Big))
            {
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
            }
            if (mNpcManager.IsLockedByLevelId(num))
            {
                obj.transform.Find("Unlock").gameObject.SetActive(false);
                obj.transform.Find("Lock").gameObject.SetActive(true);
            }
            else
            {
                obj.transform.Find("Unlock").gameObject.SetActive(true);
                obj.transform.Find("Lock").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// ForwardLevel appears to be one-based, so subtracting one gives a LevelList index. For
    /// example, ForwardLevel 5 gives CurrentProcess 4, and CheckRayHit then allows taps on ids 1 to
    /// 5.
    /// </summary>
    public void CheckCurrentProcess()
    {
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        CurrentProcess =  mNpcManager.ForwardLevel() -1;
       
    }

    /// <summary>
    /// A CurrentProcess of -1, from ForwardLevel returning 0, is rewritten to 159 and stored, so
    /// the 160th marker is treated as current. The lookup throws if LevelList has fewer entries
    /// than the index.
    /// </summary>
    public GameObject GetCurrentLevel()
    {
        if (CurrentProcess == -1)
        {
            CurrentProcess = 159;
        }
        return LevelList[CurrentProcess];
    }
    /// <summary>
    /// Creates one marker for each position in objList, choosing the prefab by the template's
    /// LevelType. Because markers are appended as they are made, the order of ids here fixes
    /// LevelList's indexing.
    /// </summary>
    public void InitLevels()
    {
        for (int i = 1; i <= objList.Count; i++)
        {
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.PlayerDefense)
            {
                InitDefenceLevel(i);
            }
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.PlayerAttack)
            {
                InitAttackLevel(i);
            }
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.Story)
            {
                InitStroyLevel(i);
            }
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.Introduce)
            {
                InitIntroduceLevel(i);
            }
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.Collect)
            {
                InitCollectLevel(i);
            }
            if (LevelTemplate.GetTemplate(i).LevelType == LevelType.UnLock)
            {
                InitLockLevel(i);
            }

        }
    }

    /// <summary>
    /// Places a big and a small friend head over the marker for level id i and stores them as a
    /// pair, so ShowLevel and HideLevel can switch them together. The id must already have a marker
    /// in LevelList.
    /// </summary>
    public void InitFriendInfo(int i,Texture2D texture)
    {
        Debug.Log("初始化头像信息+i"+i);
        GameObject BigObj = Instantiate(FriendBigHeadPrefab) as GameObject;

        // Assigning parent keeps world position, but localPosition is set just after, so the head
        // ends up at the marker's local coordinates under Friends.
        BigObj.transform.parent =Friends;
        BigObj.transform.localPosition = LevelList[i-1].transform.localPosition;

        GameObject SmallObj = Instantiate(FriendSmallHeadPrefab) as GameObject;

        SmallObj.transform.parent =Friends;
        SmallObj.transform.localPosition =LevelList[i-1].transform.localPosition;

        FriendsHeadBigList.Add(BigObj);
        FriendsHeadSmallList.Add(SmallObj);

        AddFace(texture,BigObj);
        AddFace(texture,SmallObj);
    }

    /// <summary>
    /// Instantiates an attack marker at position i, shows its stars, applies the big/small lock
    /// rule and registers it in both LevelList and levelListDic. A duplicate marker in levelListDic
    /// would make Dictionary.Add throw, so each id must be built once.
    /// </summary>
    public void InitAttackLevel(int i)
    {
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        GameObject mLevelPrefab = Instantiate(Attack) as GameObject;
        mLevelPrefab.transform.parent = LevelTransform;
        mLevelPrefab.transform.position = objList[i - 1].transform.position;
        mLevelPrefab.name = objList[i - 1].name;
        LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
        int Big = mLevelTemplate.Levels[0];
        int Small = mLevelTemplate.Levels[1];
        int star = mNpcManager.GetStar(Big, Small);
        ShowStar(star, mLevelPrefab);
        if (mNpcManager.IsLockBigLevel(Big))
        {
            mLevelPrefab.SetActive(false);
        }
        else if (mNpcManager.IsLockSmallLevel(Big, Small))
        {
            ShowStateOflevelAttack(mLevelPrefab, true);
        }
        else
        {
            ShowStateOflevelAttack(mLevelPrefab, false);
        }
        LevelList.Add(mLevelPrefab);
        levelListDic.Add(mLevelPrefab, i);
    }

    public void InitDefenceLevel(int i)
    {
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        GameObject mLevelPrefab = Instantiate(Defence) as GameObject;
        mLevelPrefab.transform.parent = LevelTransform;
        mLevelPrefab.transform.position = objList[i - 1].transform.position;
        mLevelPrefab.name = objList[i - 1].name;
        LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
        int Big = mLevelTemplate.Levels[0];
        int Small = mLevelTemplate.Levels[1];
        int star = mNpcManager.GetStar(Big, Small);
        ShowStar(star, mLevelPrefab);
        if (mNpcManager.IsLockBigLevel(Big))
        {
            mLevelPrefab.SetActive(false);
        }
        else if (mNpcManager.IsLockSmallLevel(Big, Small))
        {
            ShowStateOflevelDefense(mLevelPrefab, true);
        }
        else
        {
            ShowStateOflevelDefense(mLevelPrefab, false);
        }
        LevelList.Add(mLevelPrefab);
        levelListDic.Add(mLevelPrefab, i);
    }

    /// <summary>
    /// Story markers are first shown or hidden by their level-id lock, then hidden as well if their
    /// big level is locked, so either lock keeps them hidden.
    /// </summary>
    public void InitStroyLevel(int i)
    {
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        GameObject mLevelPrefab = Instantiate(Story) as GameObject;
        mLevelPrefab.transform.parent = LevelTransform;
        mLevelPrefab.transform.position = objList[i - 1].transform.position;
        mLevelPrefab.name = objList[i - 1].name;
        if (mNpcManager.IsLockedByLevelId(i))
        {
            mLevelPrefab.SetActive(false);
        }
        else
        {
            mLevelPrefab.SetActive(true);
        }
        LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
        int Big = mLevelTemplate.Levels[0];
        if (mNpcManager.IsLockBigLevel(Big))
        {
            mLevelPrefab.SetActive(false);
        }

        LevelList.Add(mLevelPrefab);
        levelListDic.Add(mLevelPrefab, i);
    }

    /// <summary>
    /// Introduce markers are only placed and registered here; their Crystal state is set by the
    /// UpdatePveLevelInfo overloads.
    /// </summary>
    public void InitIntroduceLevel(int i)
    {
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        GameObject mLevelPrefab = Instantiate(Introduce) as GameObject;
        mLevelPrefab.transform.parent = LevelTransform;
        mLevelPrefab.transform.position = objList[i - 1].transform.position;
        mLevelPrefab.name = objList[i - 1].name;
        LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
        int Big = mLevelTemplate.Levels[0];
        LevelList.Add(mLevelPrefab);
        levelListDic.Add(mLevelPrefab, i);
    }

    /// <summary>
    /// Builds a Collect marker and sets its End, Open or complete child from the three reward
    /// tiers, using the same rules as the refresh methods.
    /// </summary>
    public void InitCollectLevel(int i)
    {
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        GameObject mLevelPrefab = Instantiate(Collect) as GameObject;
        mLevelPrefab.transform.parent = LevelTransform;
        mLevelPrefab.transform.position = objList[i - 1].transform.position;
        mLevelPrefab.name = objList[i - 1].name;
        LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
        int Big = mLevelTemplate.Levels[0];
        if (mNpcManager.IsLockedByLevelId(i))
        {
            mLevelPrefab.SetActive(false);
        }
        else
        {
            mLevelPrefab.SetActive(true);
        }
        int star = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(Big);
        CollectLevel mLevel = GameApp.GameWorld.PlayerTown.mNpcManager.GetCollectLevel(Big);
        if (!mLevel.IsReceive[0] && star >= mLevel.NeedStar[0]
            || (!mLevel.IsReceive[1] && star >= mLevel.NeedStar[1]
                || (!mLevel.IsReceive[2] && star >= mLevel.NeedStar[2])))
        {
            mLevelPrefab.transform.Find("End").gameObject.SetActive(false);
            mLevelPrefab.transform.Find("Open").gameObject.SetActive(true);
            mLevelPrefab.transform.Find("complete").gameObject.SetActive(false);
        }
        else
        {
            mLevelPrefab.transform.Find("End").gameObject.SetActive(true);
            mLevelPrefab.transform.Find("Open").gameObject.SetActive(false);
            mLevelPrefab.transform.Find("complete").gameObject.SetActive(false);
        }
        if(mLevel.IsReceive[0]&&mLevel.IsReceive[1]&&mLevel.IsReceive[2])
        {
            mLevelPrefab.transform.Find("End").gameObject.SetActive(false);
            mLevelPrefab.transform.Find("Open").gameObject.SetActive(false);
            mLevelPrefab.transform.Find("complete").gameObject.SetActive(true);
        }
        LevelList.Add(mLevelPrefab);
        levelListDic.Add(mLevelPrefab, i);
    }

    /// <summary>
    /// Unlike the attack and defense markers, an UnLock marker that is not big-level locked is left
    /// active as instantiated rather than explicitly shown.
    /// </summary>
    public void InitLockLevel(int i)
    {
        NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
        GameObject mLevelPrefab = Instantiate(Lock) as GameObject;
        mLevelPrefab.transform.parent = LevelTransform;
        mLevelPrefab.transform.position = objList[i - 1].transform.position;
        mLevelPrefab.name = objList[i - 1].name;
        LevelTemplate mLevelTemplate = LevelTemplate.GetTemplate(i);
        int Big = mLevelTemplate.Levels[0];
        if (mNpcManager.IsLockBigLevel(Big))
        {
            mLevelPrefab.SetActive(false);
        }
        if (mNpcManager.IsLockedByLevelId(i))
        {
            mLevelPrefab.transform.Find("Lock").gameObject.SetActive(true);
            mLevelPrefab.transform.Find("Unlock").gameObject.SetActive(false);
        }
        else
        {
            mLevelPrefab.transform.Find("Lock").gameObject.SetActive(false);
            mLevelPrefab.transform.Find("Unlock").gameObject.SetActive(true);
        }
        LevelList.Add(mLevelPrefab);
        levelListDic.Add(mLevelPrefab, i);
    }

    /// <summary>
    /// Moves the boss picture half a unit above a fixed position per chapter. Chapters 1 to 3 use
    /// index i*40-2 (38, 78, 118), and chapter 4 uses index 159, so objList needs at least 160
    /// entries.
    /// </summary>
    public void ShowBossPicture(int i)
    {
        Vector3 vector = new Vector3();
        if (i == 4)
        {
            vector = objList[i * 40 - 1].transform.position;
        }
        else
        {
            vector = objList[i * 40 - 2].transform.position;
        }
        BossLevelPicture.transform.position = new Vector3(vector.x,
                                                          vector.y + 0.5f, vector.z);
    }

    /// <summary>
    /// Turns on the first n roads and never turns any off, so a later call with a smaller n leaves
    /// the extra roads visible.
    /// </summary>
    public void ShowRoad(int n)
    {

        for (int i = 0; i < n; i++)
        {
            RoadList[i].SetActive(true);
        }
    }

    /// <summary>
    /// Values 1 to 3 show exactly one of the Star1 to Star3 children; any other value, including 0
    /// or negative, hides all three.
    /// </summary>
    public void ShowStar(int num, GameObject obj)
    {
        if (num == 1)
        {
            obj.transform.Find("Star1").gameObject.SetActive(true);
            obj.transform.Find("Star2").gameObject.SetActive(false);
            obj.transform.Find("Star3").gameObject.SetActive(false);
        }
        else if (num == 2)
        {
            obj.transform.Find("Star1").gameObject.SetActive(false);
            obj.transform.Find("Star2").gameObject.SetActive(true);
            obj.transform.Find("Star3").gameObject.SetActive(false);
        }
        else if (num == 3)
        {
            obj.transform.Find("Star1").gameObject.SetActive(false);
            obj.transform.Find("Star2").gameObject.SetActive(false);
            obj.transform.Find("Star3").gameObject.SetActive(true);
        }
        else
        {
            obj.transform.Find("Star1").gameObject.SetActive(false);
            obj.transform.Find("Star2").gameObject.SetActive(false);
            obj.transform.Find("Star3").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the marker first, since a big-level lock may have hidden it, then shows the End
    /// mark instead of the attack icon when isLock is true.
    /// </summary>
    public void ShowStateOflevelAttack(GameObject obj, bool isLock)
    {
        obj.SetActive(true);
        if (isLock)
        {
            obj.transform.Find("attack").gameObject.SetActive(false);
            obj.transform.Find("End").gameObject.SetActive(true);
        }
        else
        {
            obj.transform.Find("attack").gameObject.SetActive(true);
            obj.transform.Find("End").gameObject.SetActive(false);
        }
    }

    public void ShowStateOflevelDefense(GameObject obj, bool isLock)
    {
        obj.SetActive(true);
        if (isLock)
        {
            obj.transform.Find("defense").gameObject.SetActive(false);
            obj.transform.Find("End").gameObject.SetActive(true);
        }
        else
        {
            obj.transform.Find("defense").gameObject.SetActive(true);
            obj.transform.Find("End").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Zoomed-in view: the player effect appears, heads switch to their small form, the boss
    /// shrinks to scale 3, and every marker grows to scale 10 over 0.2 seconds.
    /// </summary>
    public void ShowLevel()
    {
        PlayerPosEffect.SetActive(true);
        PlayerHeadChangeToSmall(BigPlayerHeadPrefab, SmallPlayerHeadPrefab);
        for(int j=0;j<FriendsHeadBigList.Count;j++)
        {
            PlayerHeadChangeToSmall(FriendsHeadBigList[j], FriendsHeadSmallList[j]);
        }
        BossHeadChangeToSmall(BossLevelPicture);
        for (int i = 0; i < LevelList.Count; i++)
        {
            ChangeBig(LevelList[i]);
        }
    }

    /// <summary>
    /// Zoomed-out view, the reverse of ShowLevel: markers shrink to 0.01, the boss grows to 10,
    /// small heads hide and big heads grow back.
    /// </summary>
    public void HideLevel()
    {
        PlayerPosEffect.SetActive(false);
        PlayerHeadChangeToBig(BigPlayerHeadPrefab, SmallPlayerHeadPrefab);
        for(int j=0;j<FriendsHeadBigList.Count;j++)
        {
            PlayerHeadChangeToBig(FriendsHeadBigList[j], FriendsHeadSmallList[j]);
        }
        BossHeadChangeToBig(BossLevelPicture);
        for (int i = 0; i < LevelList.Count; i++)
        {
            ChangeSmall(LevelList[i]);
        }
    }
    public void BossHeadChangeToBig(GameObject obj)
    {
        TweenScale tweener = TweenScale.Begin(obj, .2f,new Vector3(10.0f,10.0f,10.0f));
    }

    public void BossHeadChangeToSmall(GameObject obj)
    {
        TweenScale tweener = TweenScale.Begin(obj, .2f,new Vector3(3.0f,3.0f,3.0f));
    }
    /// <summary>
    /// Starts the big head from 0.01 so it always tweens up from almost nothing rather than from
    /// its current scale.
    /// </summary>
    public void PlayerHeadChangeToBig(GameObject BigObj, GameObject SmallObj)
    {
        SmallObj.SetActive(false);
        BigObj.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        TweenScale tweener = TweenScale.Begin(BigObj, .2f, new Vector3(10.0f, 10.0f, 10.0f));
    }

    /// <summary>
    /// The big head shrinks away only when the camera is in its Far stage; otherwise only the small
    /// head is shown and the big head keeps its scale.
    /// </summary>
    public void PlayerHeadChangeToSmall(GameObject BigObj, GameObject SmallObj)
    {
        SmallObj.SetActive(true);
        if(CameraMoveControl.Instance.CameraStage==CameraMoveControl.CameraStatus.Far)
        {
            BigObj.transform.localScale = new Vector3(10.0f, 10.0f, 10.0f);
            TweenScale tweener = TweenScale.Begin(BigObj, .2f, new Vector3(0.01f, 0.01f, 0.01f));
        }

    }

    /// <summary>
    /// Puts the texture on the object's Friendface mesh, switches its shader to the built-in
    /// Unlit/Texture, and makes the face visible. The object must have a Friendface child with a
    /// MeshRenderer.
    /// </summary>
    public void AddFace(Texture2D texture, GameObject obj)
    {
        obj.transform.Find("Friendface").GetComponent<MeshRenderer>().material.mainTexture = texture;
		obj.transform.Find("Friendface").GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("Unlit/Texture");
		obj.transform.Find("Friendface").gameObject.SetActive(true);
    }

    public Texture2D OwnPicture;

    public void ChangeBig(GameObject obj)
    {
        TweenScale tweener = TweenScale.Begin(obj, .2f, new Vector3(10.0f, 10.0f, 10.0f));
    }

    public void ChangeSmall(GameObject obj)
    {
        TweenScale tweener = TweenScale.Begin(obj, .2f, Vector3.one * 0.01f);
    }

    /// <summary>
    /// Kept as fields because the touch Began and Ended phases arrive on different frames, and a
    /// tap counts only when both raycasts hit the same object.
    /// </summary>
    private GameObject SelectObjBegin;
    private GameObject SelectObjEnd;

    /// <summary>
    /// Handles single-finger taps only. The Challenge tag opens the castle-intrude activity or
    /// shows a not-open tip. The Level tag opens the tapped level through NpcManager if it is
    /// reached, then plays a 10 to 15 to 10 scale pulse on it.
    /// </summary>
    public void CheckRayHit()
    {
        if (CameraMoveControl.Input.Touches.Count == 1)
        {
            if (CameraMoveControl.Input.Touches[0].Phase == XTouchPase.Began)
            {
                Ray ray = mCamera.ScreenPointToRay(CameraMoveControl.Input.Touches[0].Position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {

                    SelectObjBegin = hit.transform.gameObject;

                }
            }
            if (CameraMoveControl.Input.Touches[0].Phase == XTouchPase.Ended)
            {
                Ray ray = mCamera.ScreenPointToRay(CameraMoveControl.Input.Touches[0].Position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    SelectObjEnd = hit.transform.gameObject;
					if(SelectObjEnd.tag =="Challenge" && SelectObjEnd == SelectObjBegin)
					{
						if(!GameApp.ActivitiesSystem.CastleIntrude.mIsOpen)
						{
							GameApp.GameGui.AddTips(ETipsType.ChallengeLevelNotOpen);
							return;
						}
						else
						{
							GameApp.ActivitiesSystem.CastleIntrude.OnEnterCastleIntrude();
						}
					}
                    if (SelectObjEnd.tag == "Level" && SelectObjEnd == SelectObjBegin)
                    {
                            // The indexer throws if a Level-tagged object was not registered by an
                            // Init method.
                            int num = levelListDic[SelectObjEnd];
                            NpcManager mNpcManager = GameApp.GameWorld.PlayerTown.mNpcManager;
							// Checked before the progress test. Only attack and defense levels are
							// refused for a locked small level; other types fall through to the
							// progress check.
							if (mNpcManager.IsLockSmallLevel(
								LevelTemplate.GetTemplate(num).Levels[0],
								LevelTemplate.GetTemplate(num).Levels[1]))
							{
								if (LevelTemplate.GetTemplate(num).LevelType == LevelType.PlayerAttack ||
								    LevelTemplate.GetTemplate(num).LevelType == LevelType.PlayerDefense)
								{
									GameApp.GameGui.AddTips(ETipsType.ProcessNotReachThisLevel);
									return;
								}
							}

                            // num is one-based and CurrentProcess zero-based, so levels up to
                            // CurrentProcess + 1 may open. For example, CurrentProcess 4 lets ids
                            // 1 to 5 through.
                            if (num > CurrentProcess + 1)
                            {
                                GameApp.GameGui.AddTips(ETipsType.ProcessNotReachThisLevel);
                                return;
                            }
                            mNpcManager.OnclickLevelIcon(num);
                            // Removes any running scale tween before adding a new one, so repeated
                            // taps do not stack tweens on the marker.
                            if (SelectObjEnd.GetComponent<TweenScale>() != null)
                                Destroy(SelectObjEnd.GetComponent<TweenScale>());
                            TweenScale tween = SelectObjEnd.AddComponent<TweenScale>();
                            tween.from = new Vector3(10f, 10f, 10f);
                            tween.to = new Vector3(15f, 15f, 15f);
                            tween.duration = 0.2f;
                            tween.method = UITweener.Method.EaseInOut;
                            // Chains the shrink-back step; SelectObjEnd must still point at this
                            // marker when the tween finishes.
                            tween.AddOnFinished(SelectSizeChangeToSmall);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Second half of the tap pulse, which tweens SelectObjEnd from 15 back to 10 and then cleans
    /// up.
    /// </summary>
    public void SelectSizeChangeToSmall()
    {
        if (SelectObjEnd.GetComponent<TweenScale>() != null)
            Destroy(SelectObjEnd.GetComponent<TweenScale>());
        TweenScale tween = SelectObjEnd.AddComponent<TweenScale>();
        tween.from = new Vector3(15f, 15f, 15f);
        tween.to = new Vector3(10f, 10f, 10f);
        tween.duration = 0.2f;
        tween.method = UITweener.Method.EaseInOut;
        tween.AddOnFinished(SelectSizeChangeToSmallFinished);
    }

    

    /// <summary>
    /// Removes leftover tween components so the marker's next ChangeBig or ChangeSmall starts
    /// clean.
    /// </summary>
    public void SelectSizeChangeToSmallFinished()
    {
        if (SelectObjEnd.GetComponent<TweenScale>() != null)
            Destroy(SelectObjEnd.GetComponent<TweenScale>());
        if (SelectObjEnd.GetComponent<TweenRotation>() != null)
            Destroy(SelectObjEnd.GetComponent<TweenRotation>());

    }

    /// <summary>
    /// Centres the camera on the current marker, offset 22 units along z, using the same
    /// CurrentProcess index rule as GetCurrentLevel.
    /// </summary>
    public void CameraToCurrentProcess()
    {
        Vector3 vector3 = GetCurrentLevel().transform.position;
        CameraMoveControl.Instance.CameraToSizeAny(vector3.x, vector3.z - 22.0f);

    }
    /// <summary>
    /// Starts the 0.2 second camera-growth phase handled in Update, which shows PveLevel when it
    /// ends. Marker refresh runs here only after the one-time build has happened.
    /// </summary>
    public void ShowPveLevel()
    {
        ChangeMainCameraSize = true;
        MainCameraChangeTime  = 0.2f;
        GameApp.GameGui.CloseDynamicPanel();
        if (LoadPveInfo)
        {
            UpdatePveLevelInfo();
        }
    }

    /// <summary>
    /// Hides the level root at once and resets the main camera to size 50, the point from which
    /// ShowPveLevel's growth starts again.
    /// </summary>
    public void HidePveLevel()
    {
        PveLevel.SetActive(false);
        ChangeMainCameraSize = false;
        MainCameraChangeTime = 0.0f;
        MainCamera.orthographicSize = 50;
    }
    private void OnGUI()
    {

    }
}
