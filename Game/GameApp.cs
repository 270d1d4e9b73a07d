/*
 * Runs the game client from one Unity component: it creates the kernel systems in the constructor,
 * initializes them in Awake, updates them every frame and shuts them down in reverse order on
 * quit. Network traffic passes through it both ways. Outgoing tables have their long field names
 * swapped for short wire keys before being serialized and sent. Each incoming message from
 * ShareBuffer is parsed, has its short keys expanded back, and is dispatched by its ProtoName to
 * the handlers registered in InitMsgHandler. Most state is static, so the systems, client, loader
 * and key tables are reachable without the instance, while msInstance points at the live component
 * once Awake has run. It also wraps prefab and audio loading, Lua config access, pause and resume
 * handling with a reload after long pauses, and the FB login and device binding request loops.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameApp : MonoBehaviour 
{
	/// <summary>
	/// Null until Awake assigns it; static helpers that use msInstance, such as PlayMusic,
	/// PlaySound, SetMusicVolume and StopMusic, need Awake to have run first.
	/// </summary>
	public static GameApp msInstance = null;
    public static ELanguage msLanguage;
    private static GameDelegate msGameDelegate;
    private static XInput msInput;
    /// <summary>
    /// Keyed by the short class name from typeof(T).Name, for example "GameGui"; each typed
    /// accessor below looks its system up with the same key.
    /// </summary>
    private static Dictionary<string, KernelSystem> msKernelSystems;
    private static EGameState msGameState;
    /// <summary>
    /// Holds the batch fetched from ShareBuffer in the latest Update and is cleared after dispatch.
    /// </summary>
    private static List<string> msMessages;
    private static NetClient msClient;
    private static XTable msGameTips;
    /// <summary>
    /// Stores the server time minus the whole seconds since startup, so the GameSystemTime getter
    /// can add the current elapsed seconds back.
    /// </summary>
    private static int msGameSystemTime;
    private static ResLoader msResLoader;
    private static WWWFileHandle msWWWFileHandle;
    private static Pay msPay;
    private static WindowsPhonePush.PushHandle PushHandle;
    /// <summary>
    /// Maps a ProtoName to a handler delegate that may combine several handlers; it is built by
    /// InitMsgHandler and read by Update.
    /// </summary>
    private Dictionary<string, MsgHandlerDelegate> msMsgHanlderDictionary;

    /// <summary>
    /// Creates every kernel system and both key tables up front, so the typed accessors and the key
    /// mapping already work before Awake, which later calls Init on the systems.
    /// </summary>
    private GameApp()
    {
        msInstance = null;
        msLanguage = ELanguage.English;
		msGameState = EGameState.Initial;
        msKernelSystems = new Dictionary<string, KernelSystem>();
        msClient = new NetClient();
        msInput = new XInput();

        msKernelSystems[typeof(GameGui).Name] = new GameGui();
		msKernelSystems[typeof(AccountSystem).Name] = new AccountSystem();
        msKernelSystems[typeof(RankSystem).Name] = new RankSystem();
        msKernelSystems[typeof(AchievementSystem).Name] = new AchievementSystem();
        msKernelSystems[typeof(DailyQuestSystem).Name] = new DailyQuestSystem();
        msKernelSystems[typeof(ReplaySystem).Name] = new ReplaySystem();
        msKernelSystems[typeof(MailSystem).Name] = new MailSystem();
		msKernelSystems[typeof(GameWorld).Name] = new GameWorld();
        msKernelSystems[typeof(BattleSystem).Name] = new BattleSystem();
        msKernelSystems[typeof(ActivitiesSystem).Name] = new ActivitiesSystem();
        msKernelSystems[typeof(FriendSystem).Name] = new FriendSystem();
        msKernelSystems[typeof(TaskSystem).Name] = new TaskSystem();

		msGameDelegate = new GameDelegate();
        // Both key dictionaries must exist before SetNewKeyCS and SetNewKeySC fill them.
        msNewKeyCS = new Dictionary<string, string>();
        msNewKeySC = new Dictionary<string, string>();

        SetNewKeyCS();
        SetNewKeySC();
    }
        
    public static bool mIsNewVersion = false;
	/// <summary>
	/// The XInput created in the constructor; Awake calls its Init and Update ticks it every frame.
	/// </summary>
	public static XInput Input
	{
		get{return msInput;}
	}

    /// <summary>
    /// Every system accessor looks up the instance created in the constructor, so the key is always
    /// present and the as-cast returns that same object.
    /// </summary>
    public static AccountSystem AccountSystem
    {
        get { return (msKernelSystems[typeof(AccountSystem).Name] as AccountSystem); }
    }

    public static RankSystem RankSystem
    {
        get { return (msKernelSystems[typeof(RankSystem).Name] as RankSystem); }
    }

    public static AchievementSystem AchievementSystem
    {
        get { return (msKernelSystems[typeof(AchievementSystem).Name] as AchievementSystem); }
    }

    public static DailyQuestSystem DailyQuestSystem
    {
        get { return (msKernelSystems[typeof(DailyQuestSystem).Name] as DailyQuestSystem); }
    }

    public static TaskSystem TaskSystem
    {
        get { return (msKernelSystems[typeof(TaskSystem).Name] as TaskSystem); }
    }

    public static FriendSystem FriendSystem
    {
        get { return (msKernelSystems[typeof(FriendSystem).Name] as FriendSystem); }
    }

    public static ReplaySystem ReplaySystem
    {
        get { return (msKernelSystems[typeof(ReplaySystem).Name] as ReplaySystem); }
    }

    public static MailSystem MailSystem
    {
        get { return (msKernelSystems[typeof(MailSystem).Name] as MailSystem); }
    }

	public static GameGui GameGui
	{
        get { return (msKernelSystems[typeof(GameGui).Name] as GameGui); }
	}

	public static GameWorld GameWorld
	{
		get{ return (msKernelSystems[typeof(GameWorld).Name] as GameWorld);}
	}

    public static BattleSystem BattleSystem
    {
        get { return msKernelSystems[typeof(BattleSystem).Name] as BattleSystem; }
    }

    public static ActivitiesSystem ActivitiesSystem
    {
        get { return msKernelSystems[typeof(ActivitiesSystem).Name] as ActivitiesSystem; }
    }

	/// <summary>
	/// Settable so that ReConnect can replace the disposed client with a new NetClient.
	/// </summary>
	public static NetClient ClientSocket
	{
		get { return msClient;}
		set{ msClient = value;}
	}

    /// <summary>
    /// Null until Awake copies the ResLoader component from this GameObject.
    /// </summary>
    public static ResLoader ResLoader
    {
        get { return msResLoader; }
    }

    /// <summary>
    /// Works as an offset over real time: setting 1000000 when realtimeSinceStartup is 100 stores
    /// 999900, and reading at 130.7 seconds returns 999900 + 130 = 1000030. Both sides truncate to
    /// whole seconds, and the value ignores Time.timeScale.
    /// </summary>
    public static int GameSystemTime
    {
        get { return msGameSystemTime + (int)Time.realtimeSinceStartup; }
        set { msGameSystemTime = value - (int)Time.realtimeSinceStartup; }
    }

    public static WWWFileHandle WWWFileHandle
    {
        get { return msWWWFileHandle; }
        set
        {
            msWWWFileHandle = value;
        }
    }

    public static Pay Pay
    {
        get
        {
            return msPay;
        }
        set
        {
            msPay = value;
        }
    }

    public static string PushChannelURI = string.Empty;

    /// <summary>
    /// Returns the short wire key for a long field name, or the sentinel "end" when the name has no
    /// mapping, in which case ModifyNetKeyCS keeps the key unchanged.
    /// </summary>
    public static string GetNewKeyNetCS(string str)
    {
        if (msNewKeyCS.ContainsKey(str))
            return msNewKeyCS[str];
        return "end";
    }

    /// <summary>
    /// Reverse lookup for received keys, using the same "end" sentinel when a short key is unknown.
    /// </summary>
    public static string GetNewKeyNetSC(string str)
    {
        if (msNewKeySC.ContainsKey(str))
            return msNewKeySC[str];
        return "end";
    }

	/// <summary>
	/// Copies each top-level entry of xtablein into xtableout, renaming the keys that have a
	/// mapping, so "AccountId" becomes "d". An unmapped key, such as a numeric index, is copied
	/// with its original key object. Values, nested tables included, are assigned as they are, so
	/// this loop does not rename keys inside nested tables.
	/// </summary>
	public static void ModifyNetKeyCS(ref XTable xtableout,XTable xtablein)
	{
		foreach(KeyValuePair<object,object>node in xtablein.Nodes)
		{
            // ToString lets non-string keys go through the lookup; they come back as "end" unless
            // their text matches a mapped name.
            string newkey = GetNewKeyNetCS(node.Key.ToString());

            if (newkey != "end")
            {
                xtableout[newkey] = node.Value;
            }
            else
            {
                xtableout[node.Key] = node.Value;
            }
		}
	}

    /// <summary>
    /// Mirror of ModifyNetKeyCS for received data, turning "d" back into "AccountId"; Update needs
    /// this to find "ProtoName", which arrives as "cv".
    /// </summary>
    public static void ModifyNetKeySC(ref XTable xtableout, XTable xtablein)
    {
        foreach (KeyValuePair<object, object> node in xtablein.Nodes)
        {
            string newkey = GetNewKeyNetSC(node.Key.ToString());

            if (newkey != "end")
            {
                xtableout[newkey] = node.Value;
            }
            else
            {
                xtableout[node.Key] = node.Value;
            }
        }
    }

	/// <summary>
	/// The startup order matters: msInstance is set before anything that uses it, handlers are
	/// registered, saved local data is loaded before the systems' Init, and the start page opens
	/// last.
	/// </summary>
	void Awake() 
	{
		// The new_user design event is sent only while GAController reports that its file has not
		// been created, and it is sent right after SaveFile.
		if (!GAController.Instance.mIsCreateFile) {
			GAController.Instance.SaveFile();
            GA.API.Design.NewEvent("new_user");
		}
		msInstance = this;

        InitPush();
		// Handlers bind to the system instances made in the constructor, so they can be registered
		// before those systems' Init runs.
		InitMsgHandler();

		msInput.Init();
        LocalSaved.Instance.LoadFile();
        
		// On first start msResLoader is still unset at this point, so a system's Init cannot rely
		// on GameApp.ResLoader.
		foreach(KernelSystem kernelSystem in msKernelSystems.Values)
		{
			kernelSystem.Init();
		}

        // ResLoader, WWWFileHandle and Pay must sit on the same GameObject as GameApp;
        // GetComponent returns null otherwise.
        msResLoader = gameObject.GetComponent<ResLoader>();
        msWWWFileHandle = gameObject.GetComponent<WWWFileHandle>();
        msPay = gameObject.GetComponent<Pay>();
        
        InitAudio();
        // ShowStartPage connects the client and opens the Loading panel, so it runs only after the
        // systems and audio are ready.
        ShowStartPage();

        // Caps rendering at 30 frames per second.
        Application.targetFrameRate = 30;
	}
	
	void Update()
	{
        // Time.deltaTime is scaled by Time.timeScale, so at 30 real frames per second with
        // DoubleSpeed on this reads about 15.
        fps = 1.0f / Time.deltaTime;
        
        // OnApplicationQuit sets Quiting first, which stops input, the systems and dispatch from
        // running while they are being shut down.
        if (msGameState == EGameState.Quiting)
        {
            return;
        }

        msInput.Update(Time.deltaTime);

        foreach (KernelSystem kernelSystem in msKernelSystems.Values)
        {
            kernelSystem.Update(Time.deltaTime);
        }
        
		// Messages come in through ShareBuffer rather than straight from msClient; a null or empty
		// result means there is nothing to dispatch this frame.
		msMessages = ShareBuffer.ReceiveMessage();

        //发送流
        ClientSocket.Send(false);    

		if (msMessages != null && msMessages.Count > 0)
		{
			foreach (string message in msMessages)
			{
				// Each message is a serialized Lua table with short keys; after ModifyNetKeySC the
				// "cv" entry has become "ProtoName", so the lookup below can find it.
				XTable temp = XDataExchange.Lua.GetTable(message);
                XTable table = new XTable();
                ModifyNetKeySC(ref table, temp);
                string tableString = XDataExchange.Lua.GetString(table);
                Debug.Log("OnMessage Lua:" + tableString);
                string protoString = table.String("ProtoName");

				// A ProtoName with no registered handler is dropped without notice. A combined
				// entry, such as SC_NEWACCOUNT, calls its handlers in the order they were
				// registered.
				if (msMsgHanlderDictionary.ContainsKey(protoString))
				{
					msMsgHanlderDictionary[protoString](table);
				}
			}
			// Clearing the list after dispatch empties the batch that msMessages still refers to.
			msMessages.Clear();
		}
	}

    /// <summary>
    /// The GameSystemTime, in seconds, recorded at the last pause and compared against on resume.
    /// </summary>
    private int mPauseTime;
    /// <summary>
    /// On pause, player data is saved, pending sends are flushed and the time is recorded. On
    /// resume, a payment, a rating or an FB connection in progress skips the reload; otherwise a
    /// gap of more than 5 seconds reloads the main scene.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        Debug.Log("OnApplicationPause : " + isPause);
        if (!isPause)
        {
            //付款中...
            if (GameWorld.mIsPaying || GameWorld.mIsRate || FBController.isConnect)
            {
                //记录应用开启的时间和状态
                //不reload
                GameWorld.mLastHandleTime = GameSystemTime;
                // Both flags are cleared, so the next resume goes through the elapsed-time check
                // again unless one of these actions is once more in progress.
                GameWorld.mIsPaying = false;
                GameWorld.mIsRate = false;

                GameWorld.mIsCanReconnect = true;
            }
            else
            {
                //时间差 超过5s reload
                if (GameSystemTime - mPauseTime > 5)
                {
                    // Reached only when more than 5 seconds have passed. Pausing at 1000 and
                    // resuming at 1006 gives 6 and reloads, while resuming at 1005 gives 5 and
                    // play continues. Reconnecting is turned off and player info is saved before
                    // the scene reloads.
                    GameWorld.mIsCanReconnect = false;
                    AccountSystem.SavePlayerInfoToServer();
                    ReloadLevel();
                }
            }
        }
        else
        {
            // Player data is saved and the outgoing stream flushed while the app is still running,
            // then the pause time is recorded for the resume check.
            AccountSystem.SavePlayerInfoToServer();
            ClientSocket.Send(false);
            GameWorld.SaveUpgradeBuildings();
            mPauseTime = GameSystemTime;
        }
    }
    
    /// <summary>
    /// Shutdown mostly runs in reverse of Awake: it marks the state, saves and sends, stops input,
    /// quits the systems, then the loader and finally the socket.
    /// </summary>
    public void OnApplicationQuit()
    {
        msGameState = EGameState.Quiting;
        AccountSystem.SavePlayerInfoToServer();
        ClientSocket.Send(true);
        msInput.Quit();

        // The values are copied into a list and reversed so the systems quit in the opposite order
        // to the one in which Awake enumerated them for Init.
        List<KernelSystem> systems = new List<KernelSystem>(msKernelSystems.Values);
        systems.Reverse();
        foreach (KernelSystem system in systems)
        {
            system.Quit();
        }

        msResLoader.Quit();
        msClient.Dispose();
    }
    
    /// <summary>
    /// A null message or a null client drops the request without error. Keys are shortened, for
    /// example ProtoName to "cv", before the table is serialized as a Lua string.
    /// </summary>
    public static void SendServerXtable(XTable message)
    {
        if (message != null && msClient != null)
        {
            XTable temp = new XTable();
            ModifyNetKeyCS(ref temp, message);
            msClient.Send(XDataExchange.Lua.GetString(temp));
        }
    }
        
    /// <summary>
    /// Loads the tips table on first use. It returns empty for a null or empty id or for an id not
    /// in the table; otherwise it returns the column named after msLanguage, such as "English" for
    /// ELanguage.English.
    /// </summary>
    public static string GetGameTip(string gameTip)
    {
        if (string.IsNullOrEmpty (gameTip)) {
			return string.Empty;
		}
        
		if (msGameTips == null)
		{
			LoadGameTips();
		}
        
		XTable tip = msGameTips[gameTip] as XTable;
		if (tip == null)
		{
			return string.Empty;
		}
        
		return tip.String (msLanguage.ToString());
	}

    /// <summary>
    /// Returns null when the prefab cannot be loaded, so callers must check before using the
    /// instance.
    /// </summary>
    public static GameObject InstantiatePrefab(string prfabPath)
    {
        Object prfab = LoadPrefab(prfabPath);
        if (prfab != null)
        {
            return Instantiate(prfab) as GameObject;
        }
        return null;
    }

    public static GameObject InstantiatePrefab(string groupName, string prfabName)
    {
        Object prfab = LoadPrefab(groupName, prfabName);
        if (prfab != null)
        {
            return Instantiate(prfab) as GameObject;
        }
        return null;
    }

    /// <summary>
    /// Splits the path at its last '/': "UI/Panels/Main" gives the group "UI/Panels/" and the name
    /// "Main". A path without '/' gives index -1, an empty group and the whole path as the name. A
    /// trailing '/' leaves an empty name, for which the next overload returns null.
    /// </summary>
    public static Object LoadPrefab(string prfabPath)
    {
        int index = prfabPath.LastIndexOf('/');
        string groupName = prfabPath.Substring(0, index + 1);
        string prfabName = prfabPath.Substring(index + 1);
        return LoadPrefab(groupName, prfabName);
    }

    public static Object LoadPrefab(string groupName, string prfabName)
    {
        if (string.IsNullOrEmpty(prfabName))
        {
            return null;
        }

        // An empty groupName is left as it is, so a path without '/' loads from the Resources
        // root.
        if (groupName.Length > 0 && groupName[groupName.Length - 1] != '/')
        {
            groupName += "/";
        }

        Object prfab = Resources.Load(groupName + prfabName);

        if (prfab != null)
        {
            // The direct cast requires the loaded resource to be a GameObject; any other asset
            // type throws here.
            GameObject temp = (GameObject)prfab;
            if (temp.animation != null)
            {
                // This changes the loaded prefab asset itself, so every instance made from it
                // starts with automatic animation playback turned off.
                temp.animation.playAutomatically = false;
            }
            return temp;
        }

        return null;
    }


	/// <summary>
	/// Config.dat is imported again on every call before the named Lua function is invoked with
	/// args.
	/// </summary>
	public static object InvokeFunction(string functionName, params object[] args)
	{
        XLuaHolder.ImportString(msResLoader.GetLuaFile("Config.dat"));
		return XLuaHolder.Invoke(functionName, args);
	}
    
	/// <summary>
	/// Config.dat is imported again in the same way, then the method returns the table that
	/// XLuaHolder.Execute yields for tableName.
	/// </summary>
	public static XTable LoadConfigTable(string tableName)
	{
        XLuaHolder.ImportString(msResLoader.GetLuaFile("Config.dat"));
		return XLuaHolder.Execute(tableName);
	}

    public void StartReConnect()
    {
        StartCoroutine("ReConnect");
    }

    /// <summary>
    /// Disposes the current client, waits three seconds of scaled time (1.5 real seconds under
    /// DoubleSpeed), then creates and connects a new client through the ClientSocket setter.
    /// </summary>
    IEnumerator ReConnect()
    {
        ClientSocket.Dispose();

        yield return new WaitForSeconds(3);

        ClientSocket = new NetClient();
        ClientSocket.Connect();
    }

	public NGController GetNGController()
	{
		return gameObject.GetComponent<NGController>();
	}

	/// <summary>
	/// Loads the "main" scene and clears NGController.mIsNGing; both the pause handler and the FB
	/// login results 3 and 7 come through here.
	/// </summary>
	public static void ReloadLevel()
	{
		Application.LoadLevel("main");
		NGController.mIsNGing = false;
	}

    /// <summary>
    /// Only sets CommonSettings.Pause; Time.timeScale is left unchanged, so Unity time keeps
    /// running.
    /// </summary>
    public static void Pause()
    {
        CommonSettings.Pause = true;
    }

    public static void Resume()
    {
        CommonSettings.Pause = false;
    }

    /// <summary>
    /// A timeScale of 2 doubles Time.deltaTime, so each kernel system's Update moves twice as far
    /// per frame, while GameSystemTime, which uses real time, is unaffected.
    /// </summary>
    public static void DoubleSpeed()
    {
        Time.timeScale = 2.0f;
    }

    public static void NormalSpeed()
    {
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Music plays from an AudioSource on the GameApp object and effects from one on its child
    /// named "Sound"; both start at the saved volumes.
    /// </summary>
    private void InitAudio()
    {
        //背景音乐
        AudioSource music = XUtility.FindOrCreateComponent<AudioSource>(msInstance.gameObject);
        music.volume = LocalSaved.Instance.MusicVolume;


        //音效
        GameObject soundRoot = XUtility.FindGameObjectInChildren(gameObject, "Sound");
        AudioSource sound = XUtility.FindOrCreateComponent<AudioSource>(soundRoot);
        sound.volume = LocalSaved.Instance.SoundVolume;
    }

    /// <summary>
    /// A missing clip leaves the current music as it is; otherwise the single music source switches
    /// to the new clip and starts it.
    /// </summary>
    public static void PlayMusic(string musicName, bool loop = true)
    {
        AudioSource music = XUtility.FindOrCreateComponent<AudioSource>(msInstance.gameObject);

        AudioClip clip = Resources.Load("Audio/Music/" + musicName) as AudioClip;
        if (clip != null)
        {
            music.loop = loop;
            music.clip = clip;
            music.Play();
        }
    }

    /// <summary>
    /// Applies the volume and saves it in one step, writing the save file on every call.
    /// </summary>
    public static void SetMusicVolume(float volume)
    {
        AudioSource music = XUtility.FindOrCreateComponent<AudioSource>(msInstance.gameObject);
        music.volume = volume;
        LocalSaved.Instance.MusicVolume = volume;
        LocalSaved.Instance.SavedFile();
    }

    public static void StopMusic()
    {
        AudioSource music = XUtility.FindOrCreateComponent<AudioSource>(msInstance.gameObject);
        music.Stop();
    }

    /// <summary>
    /// The last real-time start of each sound name, used by PlaySound to limit repeats.
    /// </summary>
    private static Dictionary<string, float> msSounds = new Dictionary<string, float>();
    /// <summary>
    /// The same sound does not restart until its clip length has passed since its last play. With a
    /// 0.5 second clip played at 10.0, a request at 10.3 gives 0.3 and is skipped, while one at
    /// 10.6 plays and stores 10.6. Nothing plays if the "Sound" child or the clip is missing.
    /// </summary>
    public static void PlaySound(string soundName)
    {
        GameObject root = XUtility.FindGameObjectInChildren(msInstance.gameObject, "Sound");

        if (root != null)
        {
            AudioSource sound = XUtility.FindOrCreateComponent<AudioSource>(root);

            AudioClip clip = Resources.Load("Audio/" + soundName) as AudioClip;
            if (clip != null)
            {
                float current = Time.realtimeSinceStartup;
                float last = 0;
                float dis = 0f;
                if (msSounds.TryGetValue(soundName, out last))
                {
                    dis = current - last;
                    // A skipped request leaves the stored time unchanged, so the wait is measured
                    // from the last sound that actually played.
                    if (dis > clip.length)
                    {
                        msSounds[soundName] = current;
                        sound.PlayOneShot(clip);
                    }
                }
                else
				{
					msSounds[soundName] = current;
                    sound.PlayOneShot(clip);
                }
            }
        }
    }

    /// <summary>
    /// Unlike PlaySound, this does not check that the "Sound" child exists before using it.
    /// </summary>
    public static void SetSoundVolume(float volume)
    {
        GameObject root = XUtility.FindGameObjectInChildren(msInstance.gameObject, "Sound");
        AudioSource sound = XUtility.FindOrCreateComponent<AudioSource>(root);
        sound.volume = volume;
        LocalSaved.Instance.SoundVolume = volume;
        LocalSaved.Instance.SavedFile();
    }

    /// <summary>
    /// The coroutine runs on this component, and the callback receives the texture once the request
    /// has finished.
    /// </summary>
    public void DownLoadImg(string imgURL, Action<Texture2D> action)
    {
        StartCoroutine(LoadImg(imgURL, action));
    }

    /// <summary>
    /// The texture starts at 56 by 56 and LoadImageIntoTexture fills it from the downloaded bytes;
    /// the callback runs after the request completes.
    /// </summary>
    IEnumerator LoadImg(string urlIcon, Action<Texture2D> action)
    {
        WWW request = new WWW(urlIcon);
        Texture2D textFb2 = new Texture2D(56, 56, TextureFormat.DXT1, false);
        yield return request;
        request.LoadImageIntoTexture(textFb2);

        if (action != null)
        {
            action(textFb2);
        }
    }
    
    public void DownLoadText(string textURL, Action<string> action)
    {
        StartCoroutine(LoadText(textURL, action));
    }
    
    /// <summary>
    /// yield return on the WWW already waits for the request to finish; the loop then polls every
    /// 0.1 seconds as an extra wait before the text is passed to the callback.
    /// </summary>
    IEnumerator LoadText(string textURL, Action<string> action)
    {
        WWW upload = new WWW(textURL);
        
        yield return upload;
        while(!upload.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (action != null)
        {
            action(upload.text);
        }
    }

    /// <summary>
    /// Called at the end of Awake: it connects the client, allows reconnects, opens the Loading
    /// panel and starts fetching the notice list.
    /// </summary>
    void ShowStartPage()
    {
        msClient.Connect();
        GameWorld.mIsCanReconnect = true;
        GameGui.OpenUI(EUiPanel.Loading);
        LoadNotice();
    }

	/// <summary>
	/// Language.dat must define GameTips; the result is cached in msGameTips for GetGameTip.
	/// </summary>
	static void LoadGameTips()
	{
        XLuaHolder.ImportString(msResLoader.GetLuaFile("Language.dat"));
		msGameTips = XLuaHolder.Execute("GameTips");
	}

    /// <summary>
    /// Clearing the flag before starting the loop makes SendFBLogin keep resending until the next
    /// SC_FBLOGIN reply is processed.
    /// </summary>
    public void FBLogin()
    {
        mIsResponseFBLogin = false;

        StartCoroutine(SendFBLogin());
    }

    /// <summary>
    /// Set by OnSC_FBLogin once a reply has been handled; it ends the resend loop and makes later
    /// duplicate replies be ignored.
    /// </summary>
    private bool mIsResponseFBLogin = false;

    /// <summary>
    /// The request is resent every 7 seconds of scaled time until a reply is handled, so a lost
    /// request is retried. Each resend can produce another reply, and the flag check in
    /// OnSC_FBLogin filters those out.
    /// </summary>
    IEnumerator SendFBLogin()
    {
        while (!mIsResponseFBLogin)
        {
            XTable msg = new XTable();
            msg["ProtoName"] = "CS_FBLOGIN";
            msg["FBUserId"] = FB.UserId;
            msg["AccountId"] = AccountSystem.mAccountId;
            SendServerXtable(msg);
            yield return new WaitForSeconds(7);
        }
    }

    /// <summary>
    /// Result 1 shows the login tips with Res 1 and loads FB info. Result 2 shows tips with Res 2
    /// and logs out of FB. Results 3 and 7 store the returned account, check string and region,
    /// then reload. Result 4 shows tips carrying that account data. Result 5 loads FB info. Result
    /// 6 starts binding. Any other result logs out of FB.
    /// </summary>
    public void OnSC_FBLogin(XTable message)
    {
        if (message == null) return;
        //如果已经响应过，则不需要再处理
        if (mIsResponseFBLogin) return;

        int result = message.Int("Result");
        if (result == 1)
        {
            XTable xtablelist = new XTable();
            xtablelist["Res"] = 1;
            GameGui.OpenUI(EUiPanel.WindowLoginTips, xtablelist);
            //关闭请求时出现的屏蔽框
            GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
            FBController.LoadMeInfo();
        }
        else if (result == 2)
        {
            XTable xtablelist = new XTable();
            xtablelist["Res"] = 2;
            GameGui.OpenUI(EUiPanel.WindowLoginTips, xtablelist);
            //关闭请求时出现的屏蔽框
            GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
            FBController.Logout();
        }
        else if (result == 3)
        {
            // The reply's account fields are written both into AccountSystem and into
            // Account/AccountInfo.data, then NGController is stopped before the scene reloads.
            XTable table = new XTable();
            table["AccountId"] = message.Int("AccountId");
            table["CheckString"] = message.String("CheckString");
            table["RegionName"] = message.String("RegionName");
            AccountSystem.mAccountId = message.Int("AccountId");
            AccountSystem.mCheckString = message.String("CheckString");
            AccountSystem.mRegionName = message.String("RegionName");
            XFile.CreatePersisitentFile("Account/AccountInfo.data", XDataExchange.Lua.GetString(table));
            GetNGController().StopAll();
            ReloadLevel();
        }
        else if (result == 4)
        {
            XTable xtablelist = new XTable();
            xtablelist["Res"] = 4;
            xtablelist["AccountId"] = message.Int("AccountId");
            xtablelist["CheckString"] = message.String("CheckString");
            xtablelist["RegionName"] = message.String("RegionName");
            GameGui.OpenUI(EUiPanel.WindowLoginTips, xtablelist);
            //关闭请求时出现的屏蔽框
            GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
        }
        else if (result == 5)
        {
            //关闭请求时出现的屏蔽框
            GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
            //请求FB数据
            FBController.LoadMeInfo();
        }
        else if (result == 6)
        {
            //请求绑定
            StartCoroutine("BindingFBAccount");
            //关闭请求时出现的屏蔽框
            GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
        }
        else if (result == 7) //解除FB绑定
        {
            XTable table = new XTable();
            table["AccountId"] = message.Int("AccountId");
            table["CheckString"] = message.String("CheckString");
            table["RegionName"] = message.String("RegionName");
            AccountSystem.mAccountId = message.Int("AccountId");
            AccountSystem.mCheckString = message.String("CheckString");
            AccountSystem.mRegionName = message.String("RegionName");
            XFile.CreatePersisitentFile("Account/AccountInfo.data", XDataExchange.Lua.GetString(table));
            GetNGController().StopAll();
            ReloadLevel();
        }
        else
        {
            //关闭请求时出现的屏蔽框
            GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
            FBController.Logout();
        }

        // For result 6 this line runs before BindingFBAccount gets past its first yield; that
        // coroutine's later FBLogin call clears the flag again, so its follow-up reply is handled.
        mIsResponseFBLogin = true;
    }

    IEnumerator BindingFBAccount()
    {
        // Wait one frame so the current reply handling finishes before a new request starts.
        yield return null;
        // Polls every 5 seconds until AccountSystem holds a nonzero account id, then shows the
        // waiting box and restarts the FB login request loop.
        while (AccountSystem.mAccountId == 0)
        {
            yield return new WaitForSeconds(5);
        }

        GameGui.OpenUI(EUiPanel.BoxColliderWaitting);
        FBLogin();
    }

    /// <summary>
    /// Does nothing on Android; on other platforms it starts the coroutine that sends one binding
    /// request.
    /// </summary>
    public void BindDevice()
    {
        if (Application.platform != RuntimePlatform.Android)
            StartCoroutine("BindingDevice");
    }

    IEnumerator BindingDevice()
    {
        // An account id of 0 means there is no account yet, so the loop polls every 5 seconds
        // until one is set.
        while (AccountSystem.mAccountId == 0)
        {
            yield return new WaitForSeconds(5);
        }

        if (LocalSaved.Instance.IsBindDevice == 0)
        {
            XTable xtBindDevice = new XTable();
            xtBindDevice["ProtoName"] = "CS_BINDDEVICE";
            xtBindDevice["AccountId"] = AccountSystem.mAccountId;
            xtBindDevice["CheckString"] = AccountSystem.mCheckString;
            xtBindDevice["DeviceId"] = SystemInfo.deviceUniqueIdentifier;

            SendServerXtable(xtBindDevice);

            // The flag is saved right after sending, so later BindDevice calls send nothing while
            // IsBindDevice stays 1; OnSC_BindDevice leaves the reply unused.
            LocalSaved.Instance.IsBindDevice = 1;
            LocalSaved.Instance.SavedFile();
        }
    }

    public void OnSC_BindDevice(XTable msg)
    {
    }

    private const string PushChannelName = "CastlePushChannel";

    /// <summary>
    /// Runs first in Awake; both callbacks are attached before InitPushChannel is called with the
    /// channel name.
    /// </summary>
    private void InitPush()
    {
        PushHandle = new WindowsPhonePush.PushHandle();
        PushHandle.ReceiveChannelUri = ReceiveChannelURI;
        PushHandle.PushErrorEvent = ErrorEvent;
        PushHandle.InitPushChannel(PushChannelName);
    }

    //推送事件
    void ErrorEvent(WindowsPhonePush.PushErrorEventArgs args)
    {
    }

    /// <summary>
    /// Stores the URI in the static PushChannelURI, which stays empty until a channel URI is
    /// received.
    /// </summary>
    public void ReceiveChannelURI(string uri)
    {
        PushChannelURI = uri;
    }

    /// <summary>
    /// Sends the choice to the server as isopen and saves it locally at once; the local value does
    /// not wait for a reply.
    /// </summary>
    public void PushControl(int res)
    {
        XTable table = new XTable();
        table["ProtoName"] = "CS_PUSHCONTROL";
        table["isopen"] = res;
        SendServerXtable(table);

        LocalSaved.Instance.IsOpenPush = res;
        LocalSaved.Instance.SavedFile();
    }

    public WindowAnnouncements WindowAnnouncements;

    /// <summary>
    /// Downloads the notice list text from the NetClient host. Empty content is ignored; otherwise
    /// the text goes to WindowAnnouncements, which must be assigned or InitInfo throws on null.
    /// </summary>
    public void LoadNotice()
    {
        msInstance.DownLoadText("http://" + NetClient.Host + ":5500/xampp/noticelist.php", (content) =>
        {
            if (content.Length > 0)
            {
                this.WindowAnnouncements.InitInfo(content);
            }
        });
    }

    public float fps = 0;

	public bool mIsLogin = false;

    /// <summary>
    /// CS maps readable field names to short wire keys for sending, and SC maps them back on
    /// receipt. The two must stay inverse: a name added to one table only is sent shortened but not
    /// expanded on the way back, or the other way round.
    /// </summary>
    public static Dictionary<string,string> msNewKeyCS;
	public static Dictionary<string,string> msNewKeySC;

    public static void SetNewKeyCS()
    {
        msNewKeyCS["Identifer"] = "a";
        msNewKeyCS["FBUserId"] = "b";
        msNewKeyCS["ReturnCode"] = "c";

        msNewKeyCS["AccountId"] = "d";
        msNewKeyCS["CheckString"] = "e";
        msNewKeyCS["ErrorInfo"] = "f";

        msNewKeyCS["ServerTime"] = "g";
        msNewKeyCS["Result"] = "h";
        msNewKeyCS["Nothing"] = "i";

        msNewKeyCS["MonsterType"] = "j";
        msNewKeyCS["Number"] = "k";
        msNewKeyCS["ResourceType"] = "l";

        msNewKeyCS["MagicType"] = "m";
        msNewKeyCS["TypeId"] = "n";
        msNewKeyCS["Level"] = "o";
        msNewKeyCS["TypeResearch"] = "p";
        msNewKeyCS["MonsterId"] = "q";
        msNewKeyCS["Experience"] = "r";
        msNewKeyCS["Skill"] = "s";
        msNewKeyCS["RecoveryStartTime"] = "t";
        msNewKeyCS["SleepSecondStartTime"] = "u";
        msNewKeyCS["SkillCoolingStartTime"] = "v";
        msNewKeyCS["HpLife"] = "w";
        msNewKeyCS["InstanceId"] = "x";
        msNewKeyCS["IdNumber"] = "y";

        msNewKeyCS["TemplateId"] = "z";
        msNewKeyCS["RowPosition"] = "A";
        msNewKeyCS["ColumnPosition"] = "B";
        msNewKeyCS["UpgradeStartTime"] = "C";
        msNewKeyCS["Resources"] = "D";
        msNewKeyCS["Monsters"] = "E";
        msNewKeyCS["State"] = "F";
        msNewKeyCS["Heroes"] = "G";
        msNewKeyCS["ProducingMonsters"] = "H";
        msNewKeyCS["Researchs"] = "I";
        msNewKeyCS["PointNumber"] = "J";
        msNewKeyCS["PointStartTime"] = "K";
        msNewKeyCS["ProduceStartTime"] = "L";
        msNewKeyCS["AccelerateStartTime"] = "M";
        msNewKeyCS["Researching"] = "N";
        msNewKeyCS["Facilities"] = "O";
        msNewKeyCS["CastleLevel"] = "P";
        msNewKeyCS["NickName"] = "Q";
        msNewKeyCS["CrystalNumber"] = "R";
        msNewKeyCS["PveInfoes"] = "S";
        msNewKeyCS["AchievementInfo"] = "T";
        msNewKeyCS["HeartNumber"] = "U";
        msNewKeyCS["HeartStartTime"] = "V";
        msNewKeyCS["Medal"] = "W";
        msNewKeyCS["PlayerId"] = "X";
        msNewKeyCS["GraveStone"] = "Y";
        msNewKeyCS["ProtectStartTime"] = "Z";
        msNewKeyCS["ProtectTime"] = "aa";
        msNewKeyCS["DailyQuest"] = "ab";
        msNewKeyCS["RecordAction"] = "ac";
        msNewKeyCS["SystemTime"] = "ad";
        msNewKeyCS["PrivateInfo"] = "ae";
        msNewKeyCS["RankType"] = "af";
        msNewKeyCS["RankInfo"] = "ag";
        msNewKeyCS["MyRank"] = "ah";
        msNewKeyCS["SendType"] = "ai";
        msNewKeyCS["Receivers"] = "aj";
        msNewKeyCS["Title"] = "ak";
        msNewKeyCS["Content"] = "al";
        msNewKeyCS["Gold"] = "am";
        msNewKeyCS["Meat"] = "an";
        msNewKeyCS["Crystal"] = "ao";
        msNewKeyCS["Heart"] = "ap";
        msNewKeyCS["CreateTime"] = "aq";
        msNewKeyCS["Sender"] = "ar";
        msNewKeyCS["EnemyId"] = "as";
        msNewKeyCS["EnemyName"] = "at";
        msNewKeyCS["EnemyMedal"] = "au";
        msNewKeyCS["DefenseResult"] = "av";
        msNewKeyCS["DestroyPartion"] = "aw";
        msNewKeyCS["Star"] = "ax";
        msNewKeyCS["AwardMedal"] = "ay";
        msNewKeyCS["RId"] = "az";
        msNewKeyCS["Revenge"] = "ba";
        msNewKeyCS["EnemyLevel"] = "bb";
        msNewKeyCS["BattleTime"] = "bc";
        msNewKeyCS["AttackResult"] = "bd";
        // This assigns "BattleTime" a second time and the later entry wins, so BattleTime is sent
        // as "be", while SetNewKeySC expands both "bc" and "be" to BattleTime.
        msNewKeyCS["BattleTime"] = "be";
        msNewKeyCS["AId"] = "bf";
        msNewKeyCS["AttackName"] = "bg";
        msNewKeyCS["AttackMedal"] = "bh";
        msNewKeyCS["DId"] = "bi";
        msNewKeyCS["DefenceName"] = "bj";
        msNewKeyCS["DefenceMedal"] = "bk";
        msNewKeyCS["CGGold"] = "bl";
        msNewKeyCS["CGMeat"] = "bm";
        msNewKeyCS["GGold"] = "bn";
        msNewKeyCS["GMeat"] = "bo";
        msNewKeyCS["AGMedal"] = "bp";
        msNewKeyCS["DGMedal"] = "bq";
        msNewKeyCS["IAW"] = "br";
        msNewKeyCS["DefencePro"] = "bs";
        msNewKeyCS["AttackStar"] = "bt";
        msNewKeyCS["AUs"] = "bu";
        msNewKeyCS["RInfo"] = "bv";
        msNewKeyCS["LootMeat"] = "bw";
        msNewKeyCS["LootGod"] = "bx";
        msNewKeyCS["RevengeId"] = "by";
        msNewKeyCS["DestroyAll"] = "bz";
        msNewKeyCS["SurplusArmy"] = "ca";

        msNewKeyCS["Ref"] = "cb";
        msNewKeyCS["PacketCount"] = "cc";
        msNewKeyCS["PacketNum"] = "cd";
        msNewKeyCS["Arg"] = "ce";
        msNewKeyCS["ErrorCode"] = "cf";
        msNewKeyCS["Fail"] = "cg";
        msNewKeyCS["Gift"] = "ch";
        msNewKeyCS["Config"] = "cp";

        msNewKeyCS["LeavingCastleId"] = "cq";

        msNewKeyCS["QuestId"] = "cr";

		msNewKeyCS["Res"] = "cs";
        msNewKeyCS["MailId"] = "ct";

        msNewKeyCS["SockId"] = "cu";
        msNewKeyCS["ProtoName"] = "cv";

        msNewKeyCS["Blood1"] = "cw";
        msNewKeyCS["Blood2"] = "cx";
        msNewKeyCS["Blood3"] = "cy";
        msNewKeyCS["Blood4"] = "cz";

        msNewKeyCS["SpiritNum"] = "da";
		msNewKeyCS["CastleStyle"] = "db";
    }

    public static void SetNewKeySC()
    {
        msNewKeySC["a"] = "Identifer";
        msNewKeySC["b"] = "FBUserId";
        msNewKeySC["c"] = "ReturnCode";

        msNewKeySC["d"] = "AccountId";
        msNewKeySC["e"] = "CheckString";
        msNewKeySC["f"] = "ErrorInfo";

        msNewKeySC["g"] = "ServerTime";
        msNewKeySC["h"] = "Result";
        msNewKeySC["i"] = "Nothing";

        msNewKeySC["j"] = "MonsterType";
        msNewKeySC["k"] = "Number";
        msNewKeySC["l"] = "ResourceType";

        msNewKeySC["m"] = "MagicType";
        msNewKeySC["n"] = "TypeId";
        msNewKeySC["o"] = "Level";
        msNewKeySC["p"] = "TypeResearch";
        msNewKeySC["q"] = "MonsterId";
        msNewKeySC["r"] = "Experience";
        msNewKeySC["s"] = "Skill";
        msNewKeySC["t"] = "RecoveryStartTime";
        msNewKeySC["u"] = "SleepSecondStartTime";
        msNewKeySC["v"] = "SkillCoolingStartTime";
        msNewKeySC["w"] = "HpLife";
        msNewKeySC["x"] = "InstanceId";
        msNewKeySC["y"] = "IdNumber";

        msNewKeySC["z"] = "TemplateId";
        msNewKeySC["A"] = "RowPosition";
        msNewKeySC["B"] = "ColumnPosition";
        msNewKeySC["C"] = "UpgradeStartTime";
        msNewKeySC["D"] = "Resources";
        msNewKeySC["E"] = "Monsters";
        msNewKeySC["F"] = "State";
        msNewKeySC["G"] = "Heroes";
        msNewKeySC["H"] = "ProducingMonsters";
        msNewKeySC["I"] = "Researchs";
        msNewKeySC["J"] = "PointNumber";
        msNewKeySC["K"] = "PointStartTime";
        msNewKeySC["L"] = "ProduceStartTime";
        msNewKeySC["M"] = "AccelerateStartTime";
        msNewKeySC["N"] = "Researching";
        msNewKeySC["O"] = "Facilities";
        msNewKeySC["P"] = "CastleLevel";
        msNewKeySC["Q"] = "NickName";
        msNewKeySC["R"] = "CrystalNumber";
        msNewKeySC["S"] = "PveInfoes";
        msNewKeySC["T"] = "AchievementInfo";
        msNewKeySC["U"] = "HeartNumber";
        msNewKeySC["V"] = "HeartStartTime";
        msNewKeySC["W"] = "Medal";
        msNewKeySC["X"] = "PlayerId";
        msNewKeySC["Y"] = "GraveStone";
        msNewKeySC["Z"] = "ProtectStartTime";
        msNewKeySC["aa"] = "ProtectTime";
        msNewKeySC["ab"] = "DailyQuest";
        msNewKeySC["ac"] = "RecordAction";
        msNewKeySC["ad"] = "SystemTime";
        msNewKeySC["ae"] = "PrivateInfo";
        msNewKeySC["af"] = "RankType";
        msNewKeySC["ag"] = "RankInfo";
        msNewKeySC["ah"] = "MyRank";
        msNewKeySC["ai"] = "SendType";
        msNewKeySC["aj"] = "Receivers";
        msNewKeySC["ak"] = "Title";
        msNewKeySC["al"] = "Content";
        msNewKeySC["am"] = "Gold";
        msNewKeySC["an"] = "Meat";
        msNewKeySC["ao"] = "Crystal";
        msNewKeySC["ap"] = "Heart";
        msNewKeySC["aq"] = "CreateTime";
        msNewKeySC["ar"] = "Sender";
        msNewKeySC["as"] = "EnemyId";
        msNewKeySC["at"] = "EnemyName";
        msNewKeySC["au"] = "EnemyMedal";
        msNewKeySC["av"] = "DefenseResult";
        msNewKeySC["aw"] = "DestroyPartion";
        msNewKeySC["ax"] = "Star";
        msNewKeySC["ay"] = "AwardMedal";
        msNewKeySC["az"] = "RId";
        msNewKeySC["ba"] = "Revenge";
        msNewKeySC["bb"] = "EnemyLevel";
        msNewKeySC["bc"] = "BattleTime";
        msNewKeySC["bd"] = "AttackResult";
        msNewKeySC["be"] = "BattleTime";
        msNewKeySC["bf"] = "AId";
        msNewKeySC["bg"] = "AttackName";
        msNewKeySC["bh"] = "AttackMedal";
        msNewKeySC["bi"] = "DId";
        msNewKeySC["bj"] = "DefenceName";
        msNewKeySC["bk"] = "DefenceMedal";
        msNewKeySC["bl"] = "CGGold";
        msNewKeySC["bm"] = "CGMeat";
        msNewKeySC["bn"] = "GGold";
        msNewKeySC["bo"] = "GMeat";
        msNewKeySC["bp"] = "AGMedal";
        msNewKeySC["bq"] = "DGMedal";
        msNewKeySC["br"] = "IAW";
        msNewKeySC["bs"] = "DefencePro";
        msNewKeySC["bt"] = "AttackStar";
        msNewKeySC["bu"] = "AUs";
        msNewKeySC["bv"] = "RInfo";
        msNewKeySC["bw"] = "LootMeat";
        msNewKeySC["bx"] = "LootGod";
        msNewKeySC["by"] = "RevengeId";
        msNewKeySC["bz"] = "DestroyAll";
        msNewKeySC["ca"] = "SurplusArmy";
        msNewKeySC["cb"] = "Ref";
        msNewKeySC["cc"] = "PacketCount";
        msNewKeySC["cd"] = "PacketNum";
        msNewKeySC["ce"] = "Arg";
        msNewKeySC["cf"] = "ErrorCode";
        msNewKeySC["cg"] = "Fail";
        msNewKeySC["ch"] = "Gift";
        msNewKeySC["cp"] = "Config";

        msNewKeySC["cq"] = "LeavingCastleId";

        msNewKeySC["cr"] = "QuestId";

		msNewKeySC["cs"] = "Res";
        msNewKeySC["ct"] = "MailId";

        msNewKeySC["cu"] = "SockId";

        msNewKeySC["cv"] = "ProtoName";

        msNewKeySC["cw"] = "Blood1";
        msNewKeySC["cx"] = "Blood2";
        msNewKeySC["cy"] = "Blood3";
        msNewKeySC["cz"] = "Blood4";

        msNewKeySC["da"] = "SpiritNum";
		msNewKeySC["db"] = "CastleStyle";
    }

	/// <summary>
	/// Creates a new dictionary on each call, so calling it again drops every earlier registration
	/// before the handlers below are added.
	/// </summary>
	public void InitMsgHandler()
	{
		msMsgHanlderDictionary = new Dictionary<string, MsgHandlerDelegate>();

		// Registering the same ProtoName twice combines the handlers, so
		// AccountSystem.OnSC_NewAccount runs first and GameGui.OnSC_NewAccount second.
		InsertMessageHandler("SC_NEWACCOUNT", AccountSystem.OnSC_NewAccount);
		InsertMessageHandler("SC_NEWACCOUNT", GameGui.OnSC_NewAccount);
        
		InsertMessageHandler("CC_CLIENTCONNECTSUCCESS", GameGui.OnCC_ClientConnectSuccess);
		InsertMessageHandler("CC_CLIENTCONNECTFAIL", GameGui.OnCC_ClientConnectFail);
		InsertMessageHandler("SC_LOGIN", AccountSystem.OnSC_Login);
        InsertMessageHandler("SC_DEVICELOGIN", AccountSystem.OnSC_LoginDevice);

		InsertMessageHandler("SC_HELLORESPONSE", AccountSystem.OnSC_HelloResponse);

		InsertMessageHandler("SC_TOWN", GameWorld.OnSC_Town);
        
		InsertMessageHandler("SC_SEARCHENEMY",GameWorld.OnSC_SearchEnemy);

        InsertMessageHandler("SC_RANK", RankSystem.OnSC_Rank);

        InsertMessageHandler("SC_MAIL", MailSystem.OnSC_Mail);
        InsertMessageHandler("SC_DEFENSEMAIL", MailSystem.OnSC_DefenseMail);
        InsertMessageHandler("SC_ATTACKMAIL", MailSystem.OnSC_AttackMail);


        InsertMessageHandler("SC_REVENGE", GameWorld.OnSC_Revenge);

        InsertMessageHandler("SC_OPERATIONTIMEOUT", GameGui.OnSC_OperationTimeout);

        InsertMessageHandler("SC_GEMTIPSSHOW", GameGui.OnSC_GemTipsShow);

        InsertMessageHandler("SC_VISITFRIEND", GameWorld.OnSC_VisitFriend);
        InsertMessageHandler("SC_VISITSTRANGER", GameWorld.OnSC_VisitStranger);

        InsertMessageHandler("SC_DAILYMEDALGIFT", GameWorld.OnSC_DailyMedalGift);
        InsertMessageHandler("SC_DAILYMEDALGIFTFETCH", GameWorld.OnSC_DailyMedalGiftFetch);
        InsertMessageHandler("SC_VERDESC", GameWorld.OnSC_VerDesc);
        InsertMessageHandler("SC_SAVEQUIT", GameWorld.OnSC_SaveQuit);

        InsertMessageHandler("SC_TOWNSAVE", AccountSystem.OnSC_TownSave);

        InsertMessageHandler("SC_RELOGIN" ,AccountSystem.OnSC_Relogin);

        InsertMessageHandler("SC_ACCOUNTLOCK", AccountSystem.OnSC_AccountLock);

        InsertMessageHandler("SC_CHANGENAME", AccountSystem.OnSC_CHANGENAME);

        // Instance methods of this component are registered the same way as system handlers.
        InsertMessageHandler("SC_FBLOGIN", OnSC_FBLogin);
        //每日任务完成消息
        InsertMessageHandler("SC_DAILYQUESTSEND", DailyQuestSystem.OnSC_DailyQuestSend);

        InsertMessageHandler("SC_REFRESHSKILL", GameWorld.OnSC_RefreshSkill);

        //充值
        InsertMessageHandler("SC_PAYCHECK", GameWorld.OnSC_PayCheck);

        InsertMessageHandler("SC_CLEARLOCALFILE", GameWorld.OnSC_ClearLocalFile);

        InsertMessageHandler("SC_SERVERINMAITAIN", GameWorld.OnSC_ServerInMaitain);



        //设备绑定
        InsertMessageHandler("SC_BINDDEVICE",OnSC_BindDevice);

        //好友功能
        InsertMessageHandler("SC_FRIENDSINFO", FriendSystem.OnSC_FriendsInfo);

        InsertMessageHandler("SC_GIVEFRIENDHEART", FriendSystem.OnSC_GiveFriendHeart);

        InsertMessageHandler("SC_GETNOTRECEIVEFRIENDSINFO", FriendSystem.OnSC_GetNotReceiveFriendsInfo);

        // ActivitiesSystem.CastleIntrude is read here, during Awake and before
        // ActivitiesSystem.Init runs, so it must already be non-null.
        InsertMessageHandler("SC_STARTCHALLENGE", ActivitiesSystem.CastleIntrude.OnSC_STARTCHALLENGE);
        InsertMessageHandler("SC_CHALLENGE", ActivitiesSystem.CastleIntrude.OnSC_CHALLENGE);
	}

	/// <summary>
	/// Adding to an existing key uses delegate combination, so one ProtoName can fan out to several
	/// handlers; registering the same method twice would make it run twice per message.
	/// </summary>
	void InsertMessageHandler(string protoName, MsgHandlerDelegate messageHandler)
	{
		if (msMsgHanlderDictionary.ContainsKey(protoName))
		{
			msMsgHanlderDictionary[protoName] += messageHandler;
		}
		else
		{
			msMsgHanlderDictionary.Add(protoName, messageHandler);
		}
	}

    /// <summary>
    /// Uses ResLoader, which Awake sets, so it only works after Awake; each template singleton
    /// loads its sheet from the .dat file of the same name.
    /// </summary>
    public void InitTemplateConfig()
    {
        UserTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("UserTemplate.dat"));
        SkillTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("SkillTemplate.dat"));
        BuildTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("BuildTemplate.dat"));
        BuffTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("BuffTemplate.dat"));
        BulletTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("BulletTemplate.dat"));
        FacilityTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("FacilityTemplate.dat"));
        MonsterTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("MonsterTemplate.dat"));
        CastleTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("CastleTemplate.dat"));
        InvokeFunctionTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("InvokeFunctionTemplate.dat"));
        AttackStylesTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("AttackStylesTemplate.dat"));
        ShopTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("ShopTemplate.dat"));
        AttackTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("AttackTemplate.dat"));
        MagicTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("MagicTemplate.dat"));
        TechnologyTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("TechnologyTemplate.dat"));
        LevelTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("LevelTemplate.dat"));
        AchievementTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("AchievementTemplate.dat"));
        DailyQuestTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("DailyQuestTemplate.dat"));
		PassiveSkillTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("PassiveSkillTemplate.dat"));
		NPCCastleTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("NPCCastleTemplate.dat"));
        TaskTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("TaskTemplate.dat"));
        TaskGroupTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("TaskGroupTemplate.dat"));

        ExpeditionaryRewardTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("ExpeditionaryRewardTemplate.dat"));
        SocialShareTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("SocialShareTemplate.dat"));
        PayTemplate.msInstance.LoadDataSheet(ResLoader.GetDataSheetFile("PayTemplate.dat"));
    }
}
