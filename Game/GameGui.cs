/*
 * Drives the game's UI panels and the touch input over the player's town. Panels are found by name
 * under the UIPanel container and opened or closed through their GuiController, while OpenedUI and
 * ClosedUI keep mOpenedUI and ActiveUIPanel in step. Network handlers turn connect failures into
 * NetError popups or new reconnect attempts. Press, move and release calls either pan and zoom the
 * main camera, with a glide after release that InputCheck plays out each frame, or select, drag
 * and drop a facility on a grid of 10 by 14 unit cells, tinting it and drawing its attack range
 * marker while it is chosen. Init must succeed before any panel, alert or atlas call, since it
 * fills the container, the alert controller and the shared atlases.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//UI管理器
public class GameGui:KernelSystem
{
    /// <summary>
    /// Only allocates the collections; the scene objects are looked up later by Init.
    /// </summary>
    public GameGui()
    {
        mOpenedUI = new List<EUiPanel>();
        mReconnectTimes = new List<int>();
        mRoot = null;
        mPanelContainer = null;
        ChoiseFacilityBeforeShader = new Dictionary<Material, Shader>();
    }
    /// <summary>
    /// Set by OpenedUI to the panel just reported open, and by ClosedUI to the last entry still
    /// left in mOpenedUI.
    /// </summary>
    public EUiPanel ActiveUIPanel
    {
        get;
        set;
    }
    public StoryController StoryController
    {
        get
        {
            // Looked up by its full scene path on first access and cached; the lookup runs again
            // only while the cached reference is null.
            if (mStoryController == null)
            {
                mStoryController = GameObject.Find("UI Root/UIPanel/Story").GetComponent<StoryController>();
            }
            return mStoryController;
        }
    }

    public bool Init()
    {
        // Returns false at the first missing object: the UI Root, its Camera child or the UIPanel
        // container; the later steps, atlas loading included, are then skipped.
        mRoot = GameObject.Find("UI Root");
        if (mRoot == null)
        {
            return false;
        }
        GameObject camera = XUtility.FindGameObjectInChildrenRecursively(mRoot, "Camera");
        if (camera == null)
        {
            return false;
        }
        // The main camera's position and orthographic size at this moment become the defaults that
        // SetDefaultCameraPosition restores.
        UICamera = camera.GetComponent<Camera>();
        CameraDefaultPosition = Camera.main.transform.position;
        CameraDefaultSize = Camera.main.orthographicSize;

        mPanelContainer = XUtility.FindGameObjectInChildrenRecursively(mRoot, "UIPanel");
        if (mPanelContainer == null)
        {
            return false;
        }

        // The gray atlases are the counterparts that AtlasToGray and AtlasBack swap between; the
        // fields are static, so every instance shares the last loaded set.
        NGUIAtlas = Resources.Load("Gui/Atlases/NGUI", typeof(UIAtlas)) as UIAtlas;
        NGUIAtlas2 = Resources.Load("Gui/Atlases/NGUI2", typeof(UIAtlas)) as UIAtlas;
        NGUIGrayAtlas = Resources.Load("Gui/Atlases/NGUIGray", typeof(UIAtlas)) as UIAtlas;
        NGUIGrayAtlas2 = Resources.Load("Gui/Atlases/NGUI2Gray", typeof(UIAtlas)) as UIAtlas;
        NGUIFacility = Resources.Load("Gui/Atlases/NGUIFacility", typeof(UIAtlas)) as UIAtlas;
        NGUIFacilityGray = Resources.Load("Gui/Atlases/NGUIFacilityGray", typeof(UIAtlas)) as UIAtlas;

        // Needs an Alert panel under the container; AddTips forwards to the controller kept here.
        mAlert = FindUI(EUiPanel.Alert).GetComponent<AlertController>();

        return true;
    }

    public void Update(float elapsed)
    {
        // All per-frame work is the camera glide and the placement highlight done in InputCheck.
        InputCheck();
    }

    public void Quit()
    {
        // Drops the scene references and the open-panel list; the static atlases and camera
        // defaults stay as they are.
        mPanelContainer = null;
        mRoot = null;
        mOpenedUI.Clear();
    }

    public void OnSC_NewAccount(XTable message)
    {
        // ReturnCode 0 and -1 pass silently; any other code opens the one-button window with Type
        // 6 and the code in its attributes.
        int error = message.Int("ReturnCode");
        if (error != 0 && error != -1)
        {
            //弹出警告框
            XTable attr = new XTable();
            attr["Type"] = 6;
            attr["Code"] = message.Int("ReturnCode");
            GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, attr);
            return;
        }
    }
    public void OnCC_ClientConnectSuccess(XTable message)
    {
        // Acts only after at least one failed connect was counted, so a connect with no prior
        // failure does nothing here. A relogin starts unless the Loading panel is open, and any
        // NetError popup is closed.
        if (mReloginCount > 0)
        {
            mReloginCount = 0;
            if (!GameApp.GameGui.IsOpenUi(EUiPanel.Loading))
                GameApp.AccountSystem.ReLogin();

            GameApp.GameGui.CloseUI(EUiPanel.NetError);
        }
    }
    public void OnCC_ClientConnectFail(XTable message)
    {
        // Any exception raised inside is caught and dropped, so the handler then simply ends.
        try
        {
            // When reconnecting is not allowed, the failure is ignored and not counted.
            if (!GameWorld.mIsCanReconnect)
                return;
            mReloginCount++;
            // On the third counted failure while Loading is the active panel, NetError opens with
            // Type 1, no reconnect starts and no timestamp is recorded.
            if (mReloginCount == 3 && ActiveUIPanel == EUiPanel.Loading)
            {
                //弹出连接服务器失败的界面
                XTable attr = new XTable();
                attr["Type"] = 1;
                OpenUI(EUiPanel.NetError, attr);
                return;
            }
            // Keeps at most five timestamps: with five stored, the oldest is dropped before the
            // new one is added.
            if (mReconnectTimes.Count > 4)
            {
                mReconnectTimes.RemoveAt(0);
            }
            // With four or more stored failures whose oldest and newest stamps differ by 60 or
            // less in GameSystemTime units, the popup opens instead of another reconnect. Example:
            // stamps 100, 110, 120, 130 differ by 30, so NetError opens; stamps 100 to 170 differ
            // by 70, so StartReConnect runs. Both branches clear mIsLogin.
            mReconnectTimes.Add(GameApp.GameSystemTime);

            //时间逆向调整，客户端的系统时钟容易被修改，所以可能出现两者相减产生负数的情况
            if (mReconnectTimes.Count >= 4 && (mReconnectTimes[mReconnectTimes.Count - 1] - mReconnectTimes[0]) <= 60)
            {
                //弹出连接服务器失败的界面
                XTable attr = new XTable();
                attr["Type"] = 1;
                OpenUI(EUiPanel.NetError, attr);
                GameApp.msInstance.mIsLogin = false;
            }
            else
            {
                GameApp.msInstance.StartReConnect();
                GameApp.msInstance.mIsLogin = false;
            }
        }
        catch (Exception)
        {  
        }
    }

    /// <summary>
    /// A timeout reuses the NetError panel, with Type 2.
    /// </summary>
    public void OnSC_OperationTimeout(XTable message)
    {
        XTable attr = new XTable();
        attr["Type"] = 2;
        GameApp.GameGui.OpenUI(EUiPanel.NetError, attr);
    }

    public void OnSC_GemTipsShow(XTable message)
    {
        // Only Res equal to 1 enables mIsShowRateAward; any other value disables it.
        int res = message.Int("Res");
        if (res == 1)
            mIsShowRateAward = true;
        else
            mIsShowRateAward = false;
    }
    /// <summary>
    /// Every overload resolves the panel by enum name through FindUI; this one passes an empty
    /// attribute table.
    /// </summary>
    public GameObject OpenUI(EUiPanel uiPanel)
    {
        return OpenUI(uiPanel, new XTable());
    }
    public GameObject OpenUI(EUiPanel uiPanel, XTable uiAttr)
    {
        GameObject obj = FindUI(uiPanel);
        return OpenUI(obj, uiAttr, null, null);
    }
    public GameObject OpenUI(EUiPanel uiPanel, XTable uiAttr, OnClickYes click)
    {
        GameObject obj = FindUI(uiPanel);
        return OpenUI(obj, uiAttr, click, null);
    }
    public GameObject OpenUI(EUiPanel uiPanel, XTable uiAttr, OnClickYesXT click)
    {
        GameObject obj = FindUI(uiPanel);
        return OpenUI(obj, uiAttr, null, click);
    }
    /// <summary>
    /// The attribute table and both callbacks are assigned before Open, so the controller has them
    /// when it opens; a null callback clears one left from an earlier opening. A missing object or
    /// controller yields null and nothing opens.
    /// </summary>
    public GameObject OpenUI(GameObject ui, XTable attr, OnClickYes click, OnClickYesXT clickXt)
    {
        if (ui == null)
        {
            return null;
        }
        GuiController guiController = ui.GetComponent<GuiController>();
        if (guiController == null)
        {
            return null;
        }
        guiController.Attribute = attr;
        guiController.OnClickYes = click;
        guiController.OnClickYesXT = clickXt;
        guiController.Open();
        return ui;
    }
    /// <summary>
    /// Like the main overload, but it carries an extra object in ParamS and does not assign either
    /// callback.
    /// </summary>
    public GameObject OpenUI(EUiPanel uiPanel, XTable attr, System.Object obj)
    {
        GameObject ui = FindUI(uiPanel);
        GuiController guiController = ui.GetComponent<GuiController>();
        if (guiController == null)
        {
            return null;
        }
        guiController.Attribute = attr;
        guiController.ParamS = obj;
        guiController.Open();
        return ui;
    }
    /// <summary>
    /// Records a panel as open without duplicates, so an already listed panel keeps its old place
    /// in the order while still becoming the active panel.
    /// </summary>
    public void OpenedUI(GameObject obj)
    {
        EUiPanel uiPanel = FindUIPanel(obj);
        if (!mOpenedUI.Contains(uiPanel))
        {
            mOpenedUI.Add(uiPanel);
        }
        ActiveUIPanel = uiPanel;
    }
    /// <summary>
    /// Calls the controller's ReOpen with no new attributes or callbacks assigned.
    /// </summary>
    public void ReOpen(EUiPanel uiPanel)
    {
        GameObject ui = FindUI(uiPanel);
        GuiController guiController = ui.GetComponent<GuiController>();
        if (guiController == null)
        {
            return;
        }
        guiController.ReOpen();
    }
    /// <summary>
    /// Removes the panel and makes the last remaining entry active; when none remain, ActiveUIPanel
    /// keeps its old value.
    /// </summary>
    public void ClosedUI(GameObject obj)
    {
        EUiPanel uiPanel = FindUIPanel(obj);
        mOpenedUI.Remove(uiPanel);
        if (mOpenedUI.Count > 0)
        {
            ActiveUIPanel = mOpenedUI[mOpenedUI.Count - 1];
        }
    }
    public void CloseUI(EUiPanel uiPanel)
    {
        GameObject ui = FindUI(uiPanel);
        CloseUI(ui);
    }
    /// <summary>
    /// Only asks the controller to close; mOpenedUI is not touched here, since only ClosedUI
    /// removes entries.
    /// </summary>
    public void CloseUI(GameObject ui)
    {
        if (ui == null)
        {
            return;
        }
        GuiController guiController = ui.GetComponent<GuiController>();
        if (guiController != null)
        {
            guiController.Close();
        }
    }

    /// <summary>
    /// Open means listed by OpenedUI and not yet removed by ClosedUI, not whether the GameObject is
    /// active.
    /// </summary>
    public bool IsOpenUi(EUiPanel uiPanel)
    {
        foreach (EUiPanel panel in mOpenedUI)
        {
            if (uiPanel == panel)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null when no object with the panel's name exists under the container.
    /// </summary>
    public GuiController GetUI(EUiPanel panel)
    {
        GameObject obj = FindUI(panel);
        if (obj == null)
        {
            return null;
        }
        return obj.GetComponent<GuiController>();
    }

    /// <summary>
    /// Collect and Timing are opened and closed as a pair.
    /// </summary>
    public void OpenDynamicPanel()
    {
        OpenUI(EUiPanel.Collect);
        OpenUI(EUiPanel.Timing);
    }
    public void CloseDynamicPanel()
    {
        CloseUI(EUiPanel.Collect);
        CloseUI(EUiPanel.Timing);
    }
    /// <summary>
    /// Needs the Alert controller found by Init.
    /// </summary>
    public void AddTips(ETipsType type)
    {
        mAlert.AddTips(type);
    }
    /// <summary>
    /// Only stores the table on the controller; nothing is opened or refreshed here.
    /// </summary>
    public void SendPanelMessage(EUiPanel uiPanel, XTable panelMsg)
    {
        GameObject ui = FindUI(uiPanel);
        GuiController guiController = ui.GetComponent<GuiController>();
        if (guiController == null)
        {
            return;
        }
        guiController.PanelMsg = panelMsg;
    }
    /// <summary>
    /// Invokes the controller's mEvent delegate if one is set; a panel without a GuiController is
    /// skipped.
    /// </summary>
    public void ExcuteEvent(EUiPanel uiPanel)
    {
        GameObject ui = FindUI(uiPanel);
        GuiController guiController = ui.GetComponent<GuiController>();
        if (guiController == null)
        {
            return;
        }
        if (guiController.mEvent != null)
        {
            guiController.mEvent();
        }
    }
    /// <summary>
    /// Panels are matched by a GameObject name equal to the enum member's name, searched
    /// recursively under the UIPanel container.
    /// </summary>
    private GameObject FindUI(EUiPanel uiPanel)
    {
        return XUtility.FindGameObjectInChildrenRecursively(mPanelContainer, uiPanel.ToString());
    }
    /// <summary>
    /// Inverse of FindUI; Enum.Parse throws ArgumentException when the object's name is not an
    /// EUiPanel member name.
    /// </summary>
    private EUiPanel FindUIPanel(GameObject ui)
    {
        return (EUiPanel)Enum.Parse(typeof(EUiPanel), ui.name);
    }
    /// <summary>
    /// Maps each of the three colored atlases to its gray twin; any other atlas, an already gray
    /// one included, comes back unchanged.
    /// </summary>
    public static UIAtlas AtlasToGray(UIAtlas atlas)
    {
        if (atlas == NGUIAtlas)
        {
            return NGUIGrayAtlas;
        }
        else if (atlas == NGUIAtlas2)
        {
            return NGUIGrayAtlas2;
        }
        else if (atlas == NGUIFacility)
        {
            return NGUIFacilityGray;
        }
        return atlas;
    }

    /// <summary>
    /// Reverse of AtlasToGray: AtlasBack(AtlasToGray(a)) returns a for each of the three colored
    /// atlases.
    /// </summary>
    public static UIAtlas AtlasBack(UIAtlas atlas)
    {
        if (atlas == NGUIGrayAtlas)
        {
            return NGUIAtlas;
        }
        else if (atlas == NGUIGrayAtlas2)
        {
            return NGUIAtlas2;
        }
        else if (atlas == NGUIFacilityGray)
        {
            return NGUIFacility;
        }
        return atlas;
    }
    /// <summary>
    /// Puts the main camera back to what Init captured, undoing pans and zooms.
    /// </summary>
    public static void SetDefaultCameraPosition()
    {
        Camera.main.transform.position = CameraDefaultPosition;
        Camera.main.orthographicSize = CameraDefaultSize;
    }
    //------------移动功能函数
    public Facility ChoisedFacility { get; set; }
    /// <summary>
    /// The grid cell the chosen facility would be saved to; it is updated while dragging and null
    /// after deselection.
    /// </summary>
    public FacilityLocation ChoisedLocation { get; set; }
    /// <summary>
    /// Whether the town accepts ChoisedLocation for the chosen facility; it decides whether a drop
    /// saves or reverts.
    /// </summary>
    public bool IsCanMoveNow { get; set; }
    private Room ChoiseRoomNow { get; set; }
    /// <summary>
    /// Column offset between the touched point and the facility's own column at selection, kept for
    /// the whole drag.
    /// </summary>
    private int ClickColumnsDiff { get; set; }
    /// <summary>
    /// Marker shapes: Circle and Path both draw the round marker, Room marks the whole room, and
    /// SpecifyDirection draws a line along the row.
    /// </summary>
    private enum ERangeType
    {
        Circle,
        Path,
        Room,
        SpecifyDirection
    }
    private void InputCheck()
    {
        //处理惯性
        if (mUnderInertia && mInertiaTimeLeft <= mInertiaSmoothTime)       
        {
            // Glide after release: each frame moves by the current velocity, then pulls it toward
            // zero by a fraction equal to the time elapsed so far, so the slowdown grows. Example:
            // at 0.25 the velocity keeps 75 percent, at 0.5 half of what was left. The glide stops
            // once more than 0.8 has passed.
            MoveCameraXYInertia(mInertiaVelocity);
            mInertiaVelocity = Vector3.Lerp(mInertiaVelocity, Vector3.zero, mInertiaTimeLeft);
            mInertiaTimeLeft += Time.smoothDeltaTime;
        }
        else if (mUnderInertia)
        {
            // End of glide: the timer resets for the next release, and listeners hear that the
            // camera stopped unless a facility is still chosen.
            mUnderInertia = false;
            mInertiaTimeLeft = 0f;
            
            if (OnMoveCamera != null && ChoisedFacility == null)
                OnMoveCamera(false);
        }

        // Every frame the chosen facility shows whether its current spot is allowed.
        if (ChoisedFacility != null)
            ChoisedFacility.ChoiseFacilityIsCanMoveShow(IsCanMoveNow);
    }
    //按下
    public void OnPressDown()
    {
        //判断是否按在基地的建筑上
        if (GameApp.GameWorld.IsPlayersTown && GameApp.BattleSystem.CurrentStage == null)
        {
            // Facility dragging needs the player's own town outside battle and a press on the
            // facility that is already chosen; any other press pans the camera, and selection
            // itself happens on release.
            mClickBeforObject = RayCastALL(CommonSettings.LayerFacility);
            //只有选择了建筑且点击的是被选中的建筑才可以拖动;描述建筑
            if (mClickBeforObject != null && ChoisedFacility != null && mClickBeforObject == ChoisedFacility.GameObject)
            {
                MoveType = EMoveType.Facility;
                
                if (OnMoveCamera != null)
                    OnMoveCamera(true);
            }
            else
            {
                MoveType = EMoveType.Camera;
            }
        }
        else
        {
            MoveType = EMoveType.Camera;
        }

        // A new press stops any glide still running from the last release.
        mUnderInertia = false;

        //如果是拖动视口,则获取视口的信息
        if (MoveType == EMoveType.Camera)
        {
            // Press-time screen, camera and world positions are kept in fields for camera drags.
            mDownScreenPosition = Input.mousePosition;
            mDownCameraPostion = Camera.main.transform.position;
            mDownWorldPosition = Camera.main.ScreenToWorldPoint(mDownScreenPosition);
        }
    }
    //松开
    public void OnPressUp(bool inOnlickTime)
    {
        // A click counts only when inOnlickTime is true; selecting, moving and dropping happen
        // only in the player's own town outside battle.
        if (inOnlickTime && GameApp.GameWorld.IsPlayersTown&&GameApp.BattleSystem.CurrentStage == null)
        {
            GameObject _cliclObj = RayCastALL(CommonSettings.LayerFacility);
            if (NGController.mIsNGing)
            {
                // While NGController.mIsNGing is set, the clicked facility object is also handed
                // to that controller.
                GameApp.msInstance.gameObject.GetComponent<NGController>().mClickGameObject = _cliclObj;
            }

            // The same non-null object under both press and release means a click on a facility.
            if (mClickBeforObject == _cliclObj && _cliclObj != null)
            {
                if (IsBuild)
                {
                    // While building, ChoisedFacility must hold the virtual building; a click on
                    // another facility destroys the virtual one and cancels the build.
                    if (_cliclObj != ChoisedFacility.GameObject)
                    {
                        UnityEngine.GameObject.Destroy(ChoisedFacility.GameObject);
                        CancelVirtualBuilding();
                    }
                }
                else
                {
                    //不是建造中，并且有将要放下的危楼
                    if (ChoisedFacility != null)
                    {
                        // Drops the chosen facility first: it is saved if its spot is allowed and
                        // reverted otherwise.
                        OnSaveFacilityNewLocation();
                    }
                }

                //选择危楼
                OnChoiseFacility();
            }
            else
            {
                // A click on empty ground, or a release off the pressed object, drops a chosen
                // facility unless a virtual building is being placed.
                OnlickOther();
            }
        }

        //移动结束
        if (GameApp.GameWorld.IsPlayersTown&&GameApp.BattleSystem.CurrentStage == null && ChoisedFacility != null && IsCanMoveNow)
        {
            // Any release with a chosen facility on an allowed spot commits ChoisedLocation, even
            // after a camera drag, and the facility stays chosen.
            ChoisedFacility.SaveLocation(ChoisedLocation);
        }

        //点击攻击范围显示
        if ((inOnlickTime && GameApp.GameWorld.IsPlayersTown && GameApp.BattleSystem.CurrentStage != null))
        {

            // In battle, a click on a facility shows its attack range and a click on nothing hides
            // it; the chosen facility is skipped when it is the first hit.
            GameObject _cliclObj = RayCastWithOutChoisedLocation(CommonSettings.LayerFacility);
            if (_cliclObj != null)
            {
                Facility _tempFacility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(_cliclObj);
                if (_tempFacility != null)
                    ShowRange(_tempFacility);//显示攻击范围
            }
            else
            {
                //隐藏攻击范围
                HiddenRange();
            }
        }

        if (MoveType == EMoveType.Camera)
        {
            // Only camera drags glide after release; mInertiaVelocity still holds the last drag
            // step from MoveCameraXY.
            mUnderInertia = true;
        }
    }

    //按下拖动
    public void OnPressMove(Vector2 delta)
    {
        // Pans only when NGController.mIsNGing is false, yet listeners are told the camera moves
        // either way. In facility mode, the chosen facility follows the finger instead.
        if (MoveType == EMoveType.Camera)
        {
            //移动视口...
            if (!NGController.mIsNGing)
            	MoveCameraXY(delta);

            if (OnMoveCamera != null)
                OnMoveCamera(true);
            
        }
        else
        {
           
            //移动建筑...
            OnChoisedFacilityFollowToMousePosition();
        }
    }
    //双击拖动
    public void OnPressDouble(float delta)
    {
        // A two-finger drag zooms by changing the orthographic size.
        MoveCameraZ(delta);
    }
    public void OnPressDoubleUp()
    {
        // Reports that the camera stopped only when no glide is running; otherwise InputCheck
        // reports it when the glide ends.
        if (OnMoveCamera != null && !mUnderInertia)
            OnMoveCamera(false);
    }
    private void OnlickOther()
    {
        // While a virtual building is being placed, clicks elsewhere keep it; otherwise the chosen
        // facility is dropped and its panels close.
        if (!IsBuild)
        {
            OnSaveFacilityNewLocation();
        }
    }

    private void MoveCameraXY(Vector2 delta)
    {
        // The screen delta becomes world units by subtracting the world point of the screen
        // origin, which leaves the drag distance without the camera's position. The z part is
        // dropped, and the camera moves opposite to the finger so the town follows it.
        Vector3 delta3 = Camera.main.ScreenToWorldPoint((Vector3)delta)-Camera.main.ScreenToWorldPoint(Vector3.zero);
        mInertiaVelocity = new Vector3(delta3.x,delta3.y,0);

        Vector3 target = Camera.main.transform.position-mInertiaVelocity;

        int rows = GameApp.GameWorld.PlayerTown.RowsNumber;
        int cols = GameApp.GameWorld.PlayerTown.ColumnsNumber;
        // Bounds run for x from -30 to columns*10+30 and for y from 20 to rows*14+10. Example: 8
        // columns and 5 rows give x in [-30, 110] and y in [20, 80].
        float minX = -30f;
        float maxX = cols * 10 + 30f;
        float minY = 20f;
        float maxY = rows * 14 + 10f;

        if (target.x > maxX)
            target.x = maxX;
        else if (target.x < minX)
            target.x = minX;

        if (target.y > maxY)
            target.y = maxY;
        else if (target.y < minY)
            target.y = minY;

        // The background moves by the offset actually applied after clamping, which can be smaller
        // than the drag.
        Vector3 moveoffset = target-Camera.main.transform.position;
        Camera.main.transform.position = target;

        //每次移动需要根据条件加载背景
        GameApp.GameWorld.CurrentTown.MoveBackGround(moveoffset);
    }

    /// <summary>
    /// Same clamping as MoveCameraXY, with a world-space delta taken from mInertiaVelocity; it
    /// returns without moving when PlayerTown is null.
    /// </summary>
    private void MoveCameraXYInertia(Vector3 delta)
    {
        //检测攻击时防止出错
        if (GameApp.GameWorld.PlayerTown == null)
            return;

        Vector3 target = Camera.main.transform.position - delta;

        int rows = GameApp.GameWorld.PlayerTown.RowsNumber;
        int cols = GameApp.GameWorld.PlayerTown.ColumnsNumber;
        float minX = -30f;
        float maxX = cols * 10 + 30f;
        float minY = 20f;
        float maxY = rows * 14 + 10f;

        if (target.x > maxX)
            target.x = maxX;
        else if (target.x < minX)
            target.x = minX;

        if (target.y > maxY)
            target.y = maxY;
        else if (target.y < minY)
            target.y = minY;

        Vector3 moveoffset = target - Camera.main.transform.position;
        Camera.main.transform.position = target;

        //每次移动需要根据条件加载背景
        GameApp.GameWorld.CurrentTown.MoveBackGround(moveoffset);
    }

    private void MoveCameraZ(float delta)
    {
        // The delta is scaled by 0.7 and the size clamped to 25..80, where a larger size shows
        // more. Example: size 40 with delta 10 gives 47.
        Camera.main.orthographicSize += delta*0.7f;
        
        if (Camera.main.orthographicSize > 80f)
            Camera.main.orthographicSize = 80f;
        else if (Camera.main.orthographicSize < 25f)
            Camera.main.orthographicSize = 25f;
    }
    private void SetCholiseFacility(Facility facility)
    {
        // Any previous selection has its shaders and sprite colors restored and its range hidden
        // before the new one is tinted.
        if (ChoisedFacility != null)
        {
            RemoveChoiseFacility();
        }
        ClickColumnsDiff = 0;
        ChoisedFacility = facility;
        // Original shaders are recorded before they are swapped, so BackChoiseFacilityShader can
        // restore them.
        SaveChoiseFacilityShader(ChoisedFacility);
        // Both the facility's Position and its GameObject move 450 units toward negative z while
        // chosen; the drag code keeps the same -450 offset.
        ChoisedFacility.SetPosition(ChoisedFacility.Position.position + new Vector3(0, 0, -450f));
        ChoisedFacility.GameObject.transform.position += new Vector3(0, 0, -450f);
        IsCanMoveNow = true;
        // Starts at the facility's current cell, so a drop without dragging saves the same place.
        ChoisedLocation = new FacilityLocation(facility.LocationRows, facility.LocationColumns);
    }
    //描述:选择危楼
    private void OnChoiseFacility()
    {
        //描述:点击人物则选中人物
        GameObject clickObj = RayCastWithOutChoisedLocation(CommonSettings.LayerFacility);
        // A click on the already chosen facility changes nothing.
        if (clickObj != null)
        {
            if (ChoisedFacility != null && clickObj == ChoisedFacility.GameObject)
            {
                return;
            }
            // A new facility is chosen after the old one is dropped: the grab offset is recorded,
            // its room id cleared, and the BuildFunction and Arrows panels opened.
            Facility facility = GameApp.GameWorld.CurrentTown.GetFacilityByGameObject(clickObj);
            if (facility != null)
            {
                //危楼保存更改 and 显示可以升级提示
                OnSaveFacilityNewLocation();
                //选中危楼
                SetCholiseFacility(facility);
                SetClickColumnsDiff();
                ChoisedFacility.ClearRoomId();
                //危楼可以移动
                IsCanMoveNow = true;
                
                OpenUI(EUiPanel.BuildFunction);
                OpenUI(EUiPanel.Arrows);
                //显示攻击范围
                ShowRange(facility);

                facility.PlayClickAnimation();
                facility.PlayClickSound();
              

            }
        }
        else
        {
            //取消选择了
            OnSaveFacilityNewLocation();
        }
    }

    /// <summary>
    /// Selects a facility from code with the same steps as a click, but without the animation, the
    /// sound and the check for an already chosen facility; null does nothing.
    /// </summary>
    public void SetCholiseFacilityActive(Facility facility)
    {
        //危楼保存更改 and 显示可以升级提示
        if (facility == null)
    	return;
        OnSaveFacilityNewLocation();
        //选中危楼
        SetCholiseFacility(facility);
        SetClickColumnsDiff();
        ChoisedFacility.ClearRoomId();
        //危楼可以移动
        IsCanMoveNow = true;

        OpenUI(EUiPanel.BuildFunction);
        OpenUI(EUiPanel.Arrows);
        //显示攻击范围
        ShowRange(facility);
    }

    /// <summary>
    /// Ends the current selection in one of three ways: a virtual building is destroyed and the
    /// build cancelled, an allowed spot is saved, or the facility is reverted with ReduceLocation.
    /// The BuildFunction and Arrows panels close in every case.
    /// </summary>
    public void OnSaveFacilityNewLocation()
    {
        if (IsBuild)
        {
            GameObject.Destroy(ChoisedFacility.GameObject);
            CancelVirtualBuilding();
        }
        else if (IsCanMoveNow)
        {
            SaveChoiseFacilitysLocation(ChoisedLocation);
        }
        else
        {
            ReduceLocationChoiseFacilitys();
        }
        CloseUI(EUiPanel.BuildFunction);
        CloseUI(EUiPanel.Arrows);
    }
    /// <summary>
    /// Reverts the chosen facility, if any, and deselects it.
    /// </summary>
    public void ReduceLocationChoiseFacilitys()
    {
        if (ChoisedFacility != null)
        {
            ChoisedFacility.ReduceLocation();
        }
        RemoveChoiseFacility();
    }
    private void OnChoisedFacilityFollowToMousePosition()
    {
        if (ChoisedFacility != null)
        {
            // The depth passed to ScreenToWorldPoint is the camera's negated local z.
            Vector3 screenmouse = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.main.transform.localPosition.z));
            // The int cast truncates toward zero, so 1 is subtracted for negative coordinates to
            // floor them. For example, x = -3 gives 0 - 1 = -1 rather than 0. Cells are 10 wide
            // and 14 tall. ClickColumnsDiff keeps the grab offset so the building does not jump to
            // the finger.
            int column = (int)(screenmouse.x / 10f) - (screenmouse.x < 0 ? 1 : 0) - ClickColumnsDiff;
            int row = (int)(screenmouse.y / 14f) - (screenmouse.y < 0 ? 1 : 0);
            // Example: a touch at x 37, y 30 with ClickColumnsDiff 1 gives column 3 - 1 = 2 and
            // row 2, so the facility is set to (20, 28, -450).
            ChoisedLocation = new FacilityLocation(row, column);
            var newposition = new Vector3(column * 10, row * 14, -450f);    
            ChoisedFacility.SetPosition(newposition);
            // The GameObject gets another -450 on z on top of SetPosition, as in
            // SetCholiseFacility.
            ChoisedFacility.GameObject.transform.position += new Vector3(0, 0, -450f);
            //检测是都可以移动到新位置
            IsCanMoveNow = GameApp.GameWorld.CurrentTown.IsCanMoveToNewLocation(ChoisedFacility, ChoisedLocation);
            //描述:判断是否有相应的range
            if (mRangeObject != null)
            {
                // The range marker is hidden over cells with no room and follows the facility over
                // rooms.
                if (GameApp.GameWorld.CurrentTown.GetRoomByLocation(row, column) == null)
                {
                    mRangeObject.SetActive(false);
                }
                else
                {
                    mRangeObject.SetActive(true);
                    //显示攻击范围
                    MoveRange(ChoisedFacility);
                }
            }

        }
    }
    private void SetClickColumnsDiff()
    {
        Vector3 screenmouse = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.main.transform.localPosition.z));
        // Example: touching x 57 on a facility at column 4 gives 5 - 4 = 1, so during the drag the
        // touched column stays one to the right of the facility's column.
        ClickColumnsDiff = (int)(screenmouse.x / 10f) - ChoisedFacility.LocationColumns;
    }
    private void RemoveChoiseFacility()
    {
        if (ChoisedFacility != null)
        {
            // Shaders are restored before ChoisedFacility is cleared, because
            // BackChoiseFacilityShader does nothing once it is null.
            BackChoiseFacilityShader();
            ChoisedFacility = null;
            ChoisedLocation = null;
            HiddenRange();
        }
    }
    /// <summary>
    /// Saves the new cell on the chosen facility, then deselects it.
    /// </summary>
    private void SaveChoiseFacilitysLocation(FacilityLocation newLocation)
    {
        if (ChoisedFacility != null)
        {
            ChoisedFacility.SaveLocation(newLocation);
        }
        RemoveChoiseFacility();
    }
    /// <summary>
    /// Only one virtual building exists at a time: a pending one is cancelled in the town before
    /// the new one is chosen, and IsBuild is set after SetCholiseFacility.
    /// </summary>
    public void SetVirtualBuildingToChoiseFacility(Facility facility)
    {
        //取消上个虚拟建筑
        if (IsBuild)
        {
            GameApp.GameWorld.CurrentTown.CancelBuild();
        }
        //设置新虚拟建筑--------
        SetCholiseFacility(facility);
        IsBuild = true;
        //打开取消和确定界面
        OpenUI(EUiPanel.BuildOKorNo);
        OpenUI(EUiPanel.Arrows);
        //显示攻击范围
        ShowRange(facility);
    }
    /// <summary>
    /// Reverts and deselects the virtual building, clears IsBuild and closes the confirm and arrow
    /// panels; the callers in this class destroy its GameObject first.
    /// </summary>
    public void CancelVirtualBuilding()
    {
        ReduceLocationChoiseFacilitys();
        BackChoiseFacilityShader();
        ChoisedFacility = null;
        IsBuild = false;
        CloseUI(EUiPanel.BuildOKorNo);
        CloseUI(EUiPanel.Arrows);
        HiddenRange();
    }

    //射线检测:没有检测已经选择的危楼
    private GameObject RayCastWithOutChoisedLocation(int layer)
    {
        // Turns a layer index into a bit mask: layer 8 gives 256.
        LayerMask mask = 1 << layer;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray, CommonSettings.RayDistance, mask.value);
        if (hits != null)
        {
            // With two or more hits, a first hit on the chosen facility is skipped in favor of the
            // second, so a facility under the chosen one can still be clicked.
            if (hits.Length > 1)
            {
                if (ChoisedFacility != null && hits[0].collider.gameObject == ChoisedFacility.GameObject)
                {
                    return hits[1].collider.gameObject;
                }
                else
                {
                    return hits[0].collider.gameObject;
                }
            }
            if (hits.Length > 0)
            {
                return hits[0].collider.gameObject;
            }
        }
        return null;
    }
    //射线检测:死多少检测多少
    private GameObject RayCastALL(int layer)
    {
        // Returns only the hit that Physics.Raycast reports, which can be the chosen facility.
        LayerMask mask = 1 << layer;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo = new RaycastHit();
        if (Physics.Raycast(ray, out hitInfo, CommonSettings.RayDistance, mask.value))
        {
            return hitInfo.collider.gameObject;
        }
        return null;
    }

    private void SaveChoiseFacilityShader(Facility facility)
    {
        // Clears earlier records before tinting.
        ChoiseFacilityBeforeShader.Clear();
        MeshRenderer[] mrs = facility.GameObject.transform.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < mrs.Length; i++)
        {
            // Renderer.materials gives per-renderer material instances; each one's shader is
            // recorded, then replaced by Castle/ColorMix.
            Material[] ms = mrs[i].materials;
            for (int j = 0; j < ms.Length; j++)
            {
                ChoiseFacilityBeforeShader.Add(ms[j], ms[j].shader);
                ms[j].shader = Shader.Find("Castle/ColorMix");
            }
        }
        // Sprites are tinted green and listed so they can be reset later.
        SpriteRenderer[] srs = facility.GameObject.transform.GetComponentsInChildren<SpriteRenderer>();
        foreach (var item in srs)
        {
            ChoiseFacilityBeforeSpriteRenderer.Add(item);
            item.color = Color.green;
        }
    }

    private void BackChoiseFacilityShader()
    {
        // Runs only while ChoisedFacility is set; sprites are reset to white on both their color
        // and their shared material color, not to their earlier colors.
        if (ChoisedFacility != null)
        {
            foreach (Material material in ChoiseFacilityBeforeShader.Keys)
            {
                material.shader = ChoiseFacilityBeforeShader[material];
            }
            ChoiseFacilityBeforeShader.Clear();
            foreach (SpriteRenderer sr in ChoiseFacilityBeforeSpriteRenderer)
            {
                sr.sharedMaterial.color = Color.white; 
                sr.color = Color.white;
            }
            ChoiseFacilityBeforeSpriteRenderer.Clear();
        }
    }
    /// <summary>
    /// Maps each material instance to its shader from before the selection.
    /// </summary>
    Dictionary<Material, Shader> ChoiseFacilityBeforeShader;
    List<SpriteRenderer> ChoiseFacilityBeforeSpriteRenderer = new List<SpriteRenderer>();

    /// <summary>
    /// Chosen on press: a camera drag or a facility drag.
    /// </summary>
    private EMoveType MoveType;
    /// <summary>
    /// True while a virtual building is placed and awaiting confirmation.
    /// </summary>
    public bool IsBuild;

    /// <summary>
    /// Invoked with true when a camera or facility drag begins and with false when camera motion
    /// ends.
    /// </summary>
    public OnMoveCamera OnMoveCamera;

    private Vector3 mDownScreenPosition = Vector3.zero;
    private Vector3 mDownWorldPosition = Vector3.zero;
    private Vector3 mDownCameraPostion = Vector3.zero;
    private GameObject mClickBeforObject;

    private bool mUnderInertia = false;//是否有惯性
    /// <summary>
    /// Seconds of glide elapsed so far, not remaining; reset to zero when a glide ends.
    /// </summary>
    private float mInertiaTimeLeft;
    /// <summary>
    /// Glide length in seconds.
    /// </summary>
    private float mInertiaSmoothTime = 0.8f;
    /// <summary>
    /// The last world-space drag step, reused as the glide velocity.
    /// </summary>
    private Vector3 mInertiaVelocity;
    //变量
    private float FacilityrangeMXScale;
    /// <summary>
    /// Only one range marker exists, since ShowRange destroys the old one first.
    /// </summary>
    private GameObject mRangeObject;
    /// <summary>
    /// Kept after ShowRange so MoveRange knows how to reposition the marker.
    /// </summary>
    private ERangeType mRangeType;
    //攻击范围显示
    private void ShowRange(Facility facility)
    {
        // The previous marker is destroyed before a new one is drawn.
        HiddenRange();
        if (facility.FacilityTemplate.AttackTemplate != null)
        {
            //设置攻击类型
            switch (facility.FacilityTemplate.AttackTemplate.AttackType)
            {
                // AttackType codes map to marker shapes; a code not listed leaves mRangeType as
                // the last call set it.
                case 1://近战
                case 2://远程
                case 3://魔法
                case 5://增加属性-给某一个属性增加一个数值，时间，id或者层数可以设置
                case 6://光环
                case 10:
                case 11:
                    mRangeType = ERangeType.Circle;
                    break;
                case 7://路径攻击
                    mRangeType = ERangeType.Path;
                    break;
                case 8://房间布局
                case 9://地面攻击
                case 13://发射类型
                    mRangeType = ERangeType.Room;
                    break;
                case 4://指定方位
                    mRangeType = ERangeType.SpecifyDirection;
                    break;
                default:
                    break;
            }
            switch (mRangeType)
            {
                case ERangeType.Circle:
                case ERangeType.Path:
                    ShowRangeCircle(facility);
                    break;
                case ERangeType.Room:
                    // The room marker is placed at the room holding the facility, raised by
                    // RangeY, with child Facilityrange4 enabled.
                    mRangeObject = GameApp.InstantiatePrefab("Effect/Prefabs/Facilityrange");
                    Room room = GameApp.GameWorld.CurrentTown.GetRoomByLocation(facility.LocationRows,facility.LocationColumns);
                    mRangeObject.transform.position = room.Position;
                    mRangeObject.transform.position += RangeY;
                    mRangeObject.transform.FindChild("Facilityrange4").gameObject.SetActive(true);
                    break;
                case ERangeType.SpecifyDirection:
                    //获取指定方向
                    string specifyDirection = facility.FacilityTemplate.AttackTemplate.AttackParamTable.String("SpecifyDirection");
                    // Enum.Parse throws when the SpecifyDirection parameter is not an
                    // ESpecifyDirection name.
                    ESpecifyDirection side = (ESpecifyDirection)Enum.Parse(typeof(ESpecifyDirection),specifyDirection);
                    // Only None, drawn as a circle, and Horizontal produce a marker.
                    switch (side)
                    {
                        case ESpecifyDirection.None:
                            ShowRangeCircle(facility);
                            break;
                        case ESpecifyDirection.Horizontal:
                            ShowHorizontal(facility);
                            break;
                        case ESpecifyDirection.Vertical:
                            break;
                        case ESpecifyDirection.LeftHand:
                            break;
                        case ESpecifyDirection.RightHand:
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

           // A branch that draws a marker leaves it in mRangeObject, which receives the
           // GradCubage component here; branches that draw nothing leave it null.
           if (mRangeObject != null)
               mRangeObject.AddComponent<GradCubage>();
        }
    }

    private void ShowRangeCircle(Facility facility)
    {
        // Nothing is drawn when Range is 0 or less.
        if (facility.FacilityTemplate.Range > 0)
        {
            mRangeObject = GameApp.InstantiatePrefab("Effect/Prefabs/Facilityrange");
            mRangeObject.transform.position = facility.GameObject.transform.position;
            // The marker is lifted by RangeY except for Building facilities of type Autoballista.
            if (facility.FacilityTemplate.FacilityCase != EFacilityCase.Building
                || facility.FacilityTemplate.BuildType != EBuildingType.Autoballista)
            {
                mRangeObject.transform.position += RangeY;
            }
            GameObject facilityrange2 = mRangeObject.transform.FindChild("Facilityrange2").gameObject;
            GameObject facilityrange3 = mRangeObject.transform.FindChild("Facilityrange3").gameObject;
            facilityrange2.SetActive(true);
            // Prefab children are scaled relative to a range of 5: Range 15 triples
            // Facilityrange2, and CloseRange 5 leaves Facilityrange3 at prefab size.
            float range2Scale = facility.FacilityTemplate.Range / 5f;
            facilityrange2.transform.localScale = new Vector3(facilityrange2.transform.localScale.x * range2Scale,
                                                                            facilityrange2.transform.localScale.y * range2Scale,
                                                                                facilityrange2.transform.localScale.z * range2Scale);
            if (facility.FacilityTemplate.CloseRange > 0)
            {
                facilityrange3.SetActive(true);
                float range3Scale = facility.FacilityTemplate.CloseRange / 5f;
                facilityrange3.transform.localScale = new Vector3(facilityrange3.transform.localScale.x * range3Scale,
                                                                                facilityrange3.transform.localScale.y * range3Scale,
                                                                                    facilityrange3.transform.localScale.z * range3Scale);
            }
        }
    }
    
    private void ShowHorizontal(Facility facility)
    {
        if (facility.FacilityTemplate.Range > 0)
        {
            int Columns = GameApp.GameWorld.CurrentTown.ColumnsNumber;
            mRangeObject = GameApp.InstantiatePrefab("Effect/Prefabs/Facilityrange");
            Vector3 transformPosition = facility.GameObject.transform.position;
            // The reach spans Range each way from the facility's x and is clipped to the left edge
            // of column 0 and the right edge of the last column in its row.
            float min_X = transformPosition.x - facility.FacilityTemplate.Range;
            float max_X = transformPosition.x + facility.FacilityTemplate.Range;
            Room leftroom = GameApp.GameWorld.CurrentTown.GetRoomByLocation(facility.LocationRows,0);
            Room rightroom = GameApp.GameWorld.CurrentTown.GetRoomByLocation(facility.LocationRows,Columns-1);
            if (min_X < leftroom.PointLT.x)
            {
                min_X = leftroom.PointLT.x;
            }
            if (max_X > rightroom.PointRT.x)
            {
                max_X = rightroom.PointRT.x;
            }
            // The two end pieces take 5 units each, and the middle piece is stretched once per 10
            // remaining units. Example: x 50, Range 30 and row edges 0 and 100 give 20..80 and a
            // scale of (60 - 10) / 10 = 5.
            float rangeScale = (max_X - min_X-5f-5f) /10f;

            GameObject range1 = mRangeObject.transform.FindChild("Facilityrange5").gameObject;
            GameObject range2 = mRangeObject.transform.FindChild("Facilityrange1").gameObject;
            GameObject range3 = mRangeObject.transform.FindChild("Facilityrange6").gameObject;
            range1.SetActive(true);
            range2.SetActive(true);
            range3.SetActive(true);
            // The prefab's original x scale is stored so MoveRange rescales from it rather than
            // from an already stretched value.
            FacilityrangeMXScale = range1.transform.localScale.x;
            range1.transform.localScale = new Vector3(FacilityrangeMXScale * rangeScale, range1.transform.localScale.y, 1f);
            // End pieces sit at min and max relative to the facility's x, and the middle piece
            // starts 5 units right of the left end.
            range2.transform.localPosition = new Vector3(min_X,0f,0f) - new Vector3(facility.GameObject.transform.position.x, 0, 0);
            range3.transform.localPosition = new Vector3(max_X, 0f, 0f) - new Vector3(facility.GameObject.transform.position.x, 0, 0);
            range1.transform.localPosition = range2.transform.localPosition + new Vector3(5f,0f,0f);
            mRangeObject.transform.position = facility.GameObject.transform.position;
            // RangeZ is a zero offset.
            mRangeObject.transform.position += RangeZ;
            
        }
    }

    /// <summary>
    /// Repositions the existing marker during a drag, using the shape from the last ShowRange; with
    /// no marker, nothing happens.
    /// </summary>
    private void MoveRange(Facility facility)
    { 
        switch (mRangeType)
        {
            case ERangeType.Circle:
            case ERangeType.Path:
                if (mRangeObject != null)
                {
                    mRangeObject.transform.position = ChoisedFacility.GameObject.transform.position;
                    if (ChoisedFacility.FacilityTemplate.FacilityCase != EFacilityCase.Building
                        || ChoisedFacility.FacilityTemplate.BuildType != EBuildingType.Autoballista)
                    {
                        mRangeObject.transform.position += RangeY;
                    }
                }
            	break;
            case ERangeType.Room:
                if (mRangeObject != null)
                {
                    // The room marker follows the facility's Position rather than its GameObject.
                    mRangeObject.transform.position = ChoisedFacility.Position.transform.position;
                    mRangeObject.transform.position += RangeY;
                }
            	break;
            case ERangeType.SpecifyDirection:
                if (mRangeObject != null)
                {
                    // The horizontal marker is rebuilt for the row in ChoisedLocation with the
                    // same clipping and scaling as ShowHorizontal.
                    int Columns = GameApp.GameWorld.CurrentTown.ColumnsNumber;
                    Vector3 transformPosition = ChoisedFacility.GameObject.transform.position;
                    float min_X = transformPosition.x - facility.FacilityTemplate.Range;
                    float max_X = transformPosition.x + facility.FacilityTemplate.Range;
                    Room leftroom = GameApp.GameWorld.CurrentTown.GetRoomByLocation(ChoisedLocation.Rows, 0);
                    Room rightroom = GameApp.GameWorld.CurrentTown.GetRoomByLocation(ChoisedLocation.Rows, Columns - 1);
                    if (min_X < leftroom.PointLT.x)
                    {
                        min_X = leftroom.PointLT.x;
                    }
                    if (max_X > rightroom.PointRT.x)
                    {
                        max_X = rightroom.PointRT.x;
                    }
                    float rangeScale = (max_X - min_X - 5f - 5f) / 10f;
                    GameObject range1 = mRangeObject.transform.FindChild("Facilityrange5").gameObject;
                    GameObject range2 = mRangeObject.transform.FindChild("Facilityrange1").gameObject;
                    GameObject range3 = mRangeObject.transform.FindChild("Facilityrange6").gameObject;
                    range1.transform.localScale = new Vector3(FacilityrangeMXScale * rangeScale, range1.transform.localScale.y, 1f);
                    range2.transform.localPosition = new Vector3(min_X, 0f, 0f) - new Vector3(facility.GameObject.transform.position.x, 0, 0);
                    range3.transform.localPosition = new Vector3(max_X, 0f, 0f) - new Vector3(facility.GameObject.transform.position.x, 0, 0);
                    range1.transform.localPosition = range2.transform.localPosition + new Vector3(5f, 0, 0);
                    mRangeObject.transform.position = facility.GameObject.transform.position;
                    mRangeObject.transform.position += RangeZ;
                }
            	break;
            default:
            	break;
        }
    }
    public void HiddenRange()
    {
        if (mRangeObject != null)
        {
            // The field is nulled after Destroy so later checks see no marker.
            GameObject.Destroy(mRangeObject);

            mRangeObject = null;
        }
    }
    Vector3 RangeZ = new Vector3(0,0,0);
    /// <summary>
    /// Vertical lift applied to most markers.
    /// </summary>
    Vector3 RangeY = new Vector3(0, 4f, 0);
    private GameObject mRoot;
    private GameObject mPanelContainer;
    /// <summary>
    /// Open panels in the order first opened, without duplicates.
    /// </summary>
    private List<EUiPanel> mOpenedUI;
    private AlertController mAlert;

    /// <summary>
    /// Static atlas references set by Init and shared by AtlasToGray and AtlasBack.
    /// </summary>
    private static UIAtlas NGUIAtlas;
    private static UIAtlas NGUIAtlas2;
    private static UIAtlas NGUIGrayAtlas;
    private static UIAtlas NGUIGrayAtlas2;
    private static UIAtlas NGUIFacility;
    private static UIAtlas NGUIFacilityGray;
    /// <summary>
    /// Camera component of the UI Root's child named Camera, set by Init.
    /// </summary>
    public static UnityEngine.Camera UICamera;
    /// <summary>
    /// Failed connects since the last success; reset by OnCC_ClientConnectSuccess.
    /// </summary>
    private int mReloginCount;//重连接次数
    /// <summary>
    /// Up to five GameSystemTime stamps of recent failures, oldest first.
    /// </summary>
    private List<int> mReconnectTimes;//保存重新连接的时间
    /// <summary>
    /// Main camera state captured by Init.
    /// </summary>
    private static Vector3 CameraDefaultPosition;
    private static float CameraDefaultSize;
    //保存Story的GameObject
    private StoryController mStoryController;
    /// <summary>
    /// Set by OnSC_GemTipsShow.
    /// </summary>
    public bool mIsShowRateAward;//是否开启评论奖励的接口，默认为false

}
