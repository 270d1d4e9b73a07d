/*
 * Keeps the account identity (id, check string, region name) in memory and in the persistent file
 * Account/AccountInfo.data, and drives the login traffic with the server. Init reads the file;
 * register, login, relogin, device login and rename requests each send an XTable whose ProtoName
 * selects the message, and the OnSC_ handlers take the replies, update the fields and rewrite the
 * file. Update runs a 5-second save timer that pushes town changes to the server, deferring the
 * save through mIsHasBattleSave while it can't be sent. The same Update resends CS_LOGIN every 5
 * seconds while mIsStartLinsenlogin is set.
 */
using System;
using UnityEngine;

public class AccountSystem : KernelSystem
{
    /// <summary>
    /// Zero means no account: ReLogin sends nothing at 0, and Clear sets it back to 0.
    /// </summary>
    public int mAccountId;	// 账号Id
    /// <summary>
    /// An empty value means unregistered, as IsRegistered judges only this field.
    /// </summary>
    public string mCheckString;	// 验证信息
    float mSaveTimer;	// 每帧的时间计数
    /// <summary>
    /// Set to -1 by OnSC_NewAccount on ReturnCode -1 and by OnSC_CHANGENAME on any failed result.
    /// </summary>
    public int mNameUsedTips = 0;	// 起名字的时候提示该名字被占用，原因-1  正常的名字是*开头
    private bool mIsSendName = false;	// 防止连续点击按钮 发多条协议
    /// <summary>
    /// True while a periodic save is owed because it couldn't be sent (a non-NpcDefense battle, a
    /// closed socket, or not logged in); Update sends it once no stage is active and the socket is
    /// connected.
    /// </summary>
    private bool mIsHasBattleSave = false;
    /// <summary>
    /// True while a CS_LOGIN reply is awaited; OnSC_Login handles a reply only while this is set.
    /// </summary>
    public bool mIsStartLinsenlogin = false;
    private float mLinsenLoginTimeLeft = 0f;
    /// <summary>
    /// Counts CS_LOGIN resends made by Update; when it reaches 10 the NetError panel opens instead
    /// of another resend.
    /// </summary>
    private int mLinsenReLoginCount = 0;
    /// <summary>
    /// Taken from a successful login reply and sent back in CS_RELOGIN.
    /// </summary>
    private int mLoginId = 0;
    /// <summary>
    /// Set by CheckChangeName for '*' names and cleared after a successful rename.
    /// </summary>
    public bool mIsCanChangeName = false;
    /// <summary>
    /// Holds the requested name until the reply arrives, because OnSC_CHANGENAME's message carries
    /// only Result.
    /// </summary>
    string mNewName = string.Empty;
    /// <summary>
    /// Seconds counted toward the 300-second SaveGA call.
    /// </summary>
    float mGATimeLeft = 0;
    public OnPayed OnPayed;
    public string mRegionName = string.Empty;	// 服务器代号



    /// <summary>
    /// Starts unregistered (id 0, empty check string) until Init loads the file.
    /// </summary>
    public AccountSystem()
    {
        mAccountId = 0;
        mCheckString = string.Empty;
    }

    /// <summary>
    /// Only loads the saved identity and doesn't log in; always returns true.
    /// </summary>
    public bool Init()
    {
        LoadLocalAccountInfo();
        return true;
    }

    /// <summary>
    /// elapsed is seconds since the last call; the save, GA and login-retry timers run
    /// independently of each other.
    /// </summary>
    public void Update(float elapsed)
    {

        mSaveTimer += elapsed;

        //存数据
        if (mSaveTimer >= 5f)
        {
            mSaveTimer = 0;

            // Saving goes ahead with no stage or during an NpcDefense battle; any other battle
            // only marks the save as owed. Example: the timer reaches 5 mid-battle, the flag is
            // set, and the save goes out on the first later frame with no stage and a connected
            // socket.
            if (GameApp.BattleSystem.CurrentStage == null || GameApp.BattleSystem.CurrentStage.Context.Settlement.BattleType == EBattleType.NpcDefense)
            {
                if (GameApp.ClientSocket.Connected)
                {
                    SavePlayerInfoToServer();
                }
                else
                {
                    mIsHasBattleSave = true;
                }
            }
            else
            {
                mIsHasBattleSave = true;
            }
        }

        // Checked every frame, not just on the 5-second tick, so an owed save is sent as soon as
        // the conditions allow.
        if (mIsHasBattleSave && GameApp.BattleSystem.CurrentStage == null && GameApp.ClientSocket.Connected)
        {
            SavePlayerInfoToServer();
            mIsHasBattleSave = false;
        }


        mGATimeLeft += elapsed;
        if (mGATimeLeft >= 5 * 60f)
        {
            mGATimeLeft = 0f;
            SaveGA();
        }

        //重新登连线
        if (mIsStartLinsenlogin)
        {
            mLinsenLoginTimeLeft += elapsed;
            // Traced from count 0: resends at 5, 10, ... 50 seconds bring the count to 10, and the
            // next 5-second timeout opens NetError and stops retrying.
            if (mLinsenLoginTimeLeft >= 5f)
            {
                if (mLinsenReLoginCount >= 10)
                {
                    GameApp.GameGui.OpenUI(EUiPanel.NetError);
                    mIsStartLinsenlogin = false;
                }
                else
                {
                    LoginAccount();
                    mLinsenLoginTimeLeft = 0;
                    ++mLinsenReLoginCount;
                }
            }
        }
    }

    public void Quit()
    {
    }

    public void OnSC_HelloResponse(XTable message)
    {
    }

    /// <summary>
    /// Reply to CS_NEWACCOUNT. mIsSendName is cleared on any non-null reply so the player can
    /// submit again.
    /// </summary>
    public void OnSC_NewAccount(XTable message)
    {
        if (message == null)
        {
            return;
        }

        GameApp.GameWorld.mLastHandleTime = 0;
        mIsSendName = false;
        if (message.Int("ReturnCode") == 0)
        {
            // Same three-key layout that LoadLocalAccountInfo reads back.
            XTable account = new XTable();
            account["AccountId"] = message.Int("AccountId");
            account["CheckString"] = message.String("CheckString");
            account["RegionName"] = message.String("RegionName");	// 服务器代号

            mAccountId = message.Int("AccountId");
            mCheckString = message.String("CheckString");
            mRegionName = message.String("RegionName");	// 服务器代号
            XFile.CreatePersisitentFile("Account/AccountInfo.data", XDataExchange.Lua.GetString(account));

            // Logs in straight away with the fields just set.
            LoginAccount();


            // TalkingData NewAccount
            TalkingData.GetInstance().account = TDGAAccount.SetAccount(GameApp.AccountSystem.mAccountId.ToString());
            GA.API.Design.NewEvent("set_castle_name");

            // New User Guide
            if (!GAController.Instance.IsEndMakeName)
            {
                GAController.Instance.IsEndMakeName = true;
                GA.API.Design.NewEvent("new_user:end_make_name");
            }
        }

        // -1 is the name-taken case; other nonzero codes change nothing here.
        if (message.Int("ReturnCode") == -1)
        {
            mNameUsedTips = -1;
        }
    }



    public void OnSC_Login(XTable message)
    {
        if (message == null)
        {
            return;
        }

        // A reply arriving after an earlier reply was handled is ignored, because the flag is
        // already false.
        if (mIsStartLinsenlogin)
        {
            mIsStartLinsenlogin = false;

            // Loading is marked finished whether the login succeeded or failed.
            GameApp.GameWorld.mLoadingState = ELodingState.Finished;
            if (message.Int("ReturnCode") == 0)
            {
                GameApp.GameSystemTime = message.Int("ServerTime");
                string regionName = message.String("RegionName");	// 服务器代号
                mLoginId = message.Int("LoginId");
                // The server's region wins, and the file is rewritten only when it differs from
                // the stored one.
                if (!mRegionName.Equals(regionName))
                {
                    XTable account = new XTable();
                    account["AccountId"] = mAccountId;
                    account["CheckString"] = mCheckString;
                    account["RegionName"] = regionName;	// 服务器代号

                    mRegionName = regionName;
                    XFile.CreatePersisitentFile("Account/AccountInfo.data", XDataExchange.Lua.GetString(account));
                }

                GA.API.User.NewUser(GA_User.Gender.Female, null, null);
                GA_Queue.ForceSubmit();

                JPush.JPushBinding.setTags(mAccountId.ToString());
                GameApp.msInstance.BindDevice();
            }
            else
            {
                // A failed login shows the one-button window with the ReturnCode as its Type.
                XTable table = new XTable();
                table["Type"] = message.Int("ReturnCode");
                GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, table);
            }
        }
    }

    public void OnSC_LoginDevice(XTable message)
    {
        if (message == null)
        {
            return;
        }

        // Result 0 takes precedence: even a reply carrying AccountId and CheckString just starts
        // NG when Result is 0.
        GameApp.GameWorld.mLoadingState = ELodingState.Finished;
        int result = message.Int("Result");

        if (result == 0) // 已经注递过，连接服务器成功，可以初始化NG
        {
            GameApp.GameGui.CloseUI(EUiPanel.Loading);
            GameApp.msInstance.GetNGController().StartNG();
        }
        else if (message.Contains("AccountId") && message.Contains("CheckString")) // 换设备，协议中包含之前的注递码和账号ID，应覆盖本地现有的账户信息
        {
            XTable account = new XTable();
            account["AccountId"] = message.Int("AccountId");
            account["CheckString"] = message.String("CheckString");
            account["RegionName"] = message.String("RegionName");	// 服务器代号

            mAccountId = message.Int("AccountId");
            mCheckString = message.String("CheckString");
            mRegionName = message.String("RegionName");	// 服务器代号

            // The file is written before ReloadLevel so the replacement identity is already saved
            // when the level reloads.
            XFile.CreatePersisitentFile("Account/AccountInfo.data", XDataExchange.Lua.GetString(account));
            GameApp.ReloadLevel();
        }
        else  // 啥都没返回，连接服务器成功，可以初始化NG
        {
            GameApp.GameGui.CloseUI(EUiPanel.Loading);
            GameApp.msInstance.GetNGController().StartNG();
        }
    }


    /// <summary>
    /// 账号封停UI
    /// </summary>
    /// <param name="message"></param>
    public void OnSC_AccountLock(XTable message)
    {
        // Stops Update from resending CS_LOGIN, so NetError can't follow the lock panel.
        mIsStartLinsenlogin = false;
        // Repeated lock messages don't open the panel twice.
        if (!GameApp.GameGui.IsOpenUi(EUiPanel.AccountLock))
        {
            GameApp.GameGui.OpenUI(EUiPanel.AccountLock);
        }
    }

    public bool IsRegistered()
    {
        return !string.IsNullOrEmpty(mCheckString);
    }
    public void RegistAccount(string name)
    {
        // Only one request goes out until OnSC_NewAccount clears mIsSendName; FBUserId is empty
        // when FB isn't logged in.
        if (!mIsSendName)
        {
            mIsSendName = true;
            XTable table = new XTable();
            table["ProtoName"] = "CS_NEWACCOUNT";
            table["Identifer"] = name;
            table["FBUserId"] = FB.IsLoggedIn ? FB.UserId : string.Empty;
            GameApp.SendServerXtable(table);
        }
    }

    /// <summary>
    /// 用账号信息登录，（系统加载完毕就会登录）
    /// </summary>
    public void LoginAccount()
    {
        // Does nothing unless GameApp.mIsNewVersion; otherwise it arms the retry loop in Update.
        // Update calls this again on each retry, which doesn't reset mLinsenReLoginCount.
        if (GameApp.mIsNewVersion)
        {
            mIsStartLinsenlogin = true;
            XTable table = new XTable();
            table["ProtoName"] = "CS_LOGIN";
            table["AccountId"] = mAccountId;
            table["CheckString"] = mCheckString;
            table["DeviceId"] = SystemInfo.deviceUniqueIdentifier;
            table["PushKey"] = GameApp.PushChannelURI;
            table["RegionName"] = mRegionName;	// 服务器代号
            table["Platform"] = (int)Application.platform;	// 平台类型
            GameApp.SendServerXtable(table);
        }
    }

    /// <summary>
    /// 断线后用账号信息重新登录
    /// </summary>
    public void ReLogin()
    {
        // 没有账号信息就不重连
        if (mAccountId != 0)
        {
            // Carries mLoginId from the last successful login so the server can match the session.
            XTable msg = new XTable();
            msg["ProtoName"] = "CS_RELOGIN";
            msg["AccountId"] = mAccountId;
            msg["CheckString"] = mCheckString;
            msg["RegionName"] = mRegionName;	// 服务器代号
            msg["LoginId"] = mLoginId;
            GameApp.SendServerXtable(msg);
            GameApp.msInstance.mIsLogin = true; // 有可能再一次掉线，出现没连上服务器2的问题
        }
    }

    public void Clear()
    {
        // Region name is kept; writing the cleared id and check string makes the next load see an
        // unregistered account.
        mAccountId = 0;
        mCheckString = string.Empty;

        XTable account = new XTable();
        account["AccountId"] = mAccountId;
        account["CheckString"] = mCheckString;
        account["RegionName"] = mRegionName;	// 服务器代号
        XFile.CreatePersisitentFile("Account/AccountInfo.data", XDataExchange.Lua.GetString(account));
    }

    //  设备号登陆
    public void LoginDevice()
    {

        if (GameApp.mIsNewVersion)
        {
            // Sends only the device id; OnSC_LoginDevice decides from the reply whether to start
            // NG or replace the identity.
            XTable table = new XTable();
            table["ProtoName"] = "CS_DEVICELOGIN";
            table["DeviceId"] = SystemInfo.deviceUniqueIdentifier;

            GameApp.SendServerXtable(table);
        }
    }

    public void CheckChangeName(string name)
    {
        // True only when the name starts with '*': "*abc" sets the flag, "a*bc" leaves it
        // unchanged. The flag is never reset here, and a null name would throw.
        if (name.IndexOf('*') == 0)
        {
            mIsCanChangeName = true;
        }
    }

    /// <summary>
    /// 起名字
    /// </summary>
    /// <param name="newName"></param>
    public void ChangeName(string newName)
    {
        if (!mIsSendName)
        {
            // The waiting panel stays open until OnSC_CHANGENAME closes it.
            mIsSendName = true;
            XTable table = new XTable();
            table["ProtoName"] = "CS_CHANGENAME";
            table["NewName"] = newName;
            mNewName = newName;
            GameApp.SendServerXtable(table);
            GameApp.GameGui.OpenUI(EUiPanel.BoxColliderWaitting);
        }
    }

    public void OnSC_CHANGENAME(XTable msg)
    {
        // msg must not be null, as Int is called on it directly.
        int result = msg.Int("Result");
        GameApp.GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
        // Success here is Result 1, unlike the 0 used by the other handlers.
        if (result == 1)
        {
            GameApp.GameWorld.PlayerTown.NickName = mNewName;
            GameApp.GameGui.CloseUI(EUiPanel.InputUserName);
            GameApp.GameGui.CloseUI(EUiPanel.Setting);
            mIsCanChangeName = false;

            GameApp.TaskSystem.AddPoint(ETaskType.Rename, 1, 1);
            TalkingData.GetInstance().account.SetAccountName(mNewName);
        }
        else
        {
            // A failed name re-enables the request by clearing mIsSendName; success leaves it set.
            mNameUsedTips = -1;
            mIsSendName = false;
        }
    }

    // 把帐号信息读取出来
    private void LoadLocalAccountInfo()
    {
        string context = XFile.LoadPersisitentFile("Account/AccountInfo.data");
        XTable table = XDataExchange.Lua.GetTable(context);
        // Each key is read only if present, so a missing key keeps the constructor's default.
        if (table != null)
        {
            if (table.Contains("AccountId"))
            {
                mAccountId = table.Int("AccountId");
                // TalkingData Set user id
                TalkingData.GetInstance().account = TDGAAccount.SetAccount(GameApp.AccountSystem.mAccountId.ToString());
            }

            if (table.Contains("CheckString"))
            {
                mCheckString = table.String("CheckString");
            }

            if (table.Contains("RegionName"))
            {
                mRegionName = table.String("RegionName");	// 服务器代号
            }
        }
    }

    public void SavePlayerInfoToServer()
    {
        // Not logged in: the save is marked owed and nothing is sent.
        if (!GameApp.msInstance.mIsLogin)
        {
            mIsHasBattleSave = true;
            return;
        }

        if (GameApp.GameWorld.PlayerTown != null)
        {
            XTable table = GameApp.GameWorld.PlayerTown.GetTownXTable(false);

            string newRecordAction = GameApp.GameWorld.GetRecordAction();

            // Recorded actions are attached only when there are any.
            if (newRecordAction.Length > 0)
            {
                table["RecordAction"] = newRecordAction;
            }
            // Sends only when the table holds more than one entry; the record actions and change
            // marks are then cleared so the same changes aren't sent twice.
            if (table.Count > 1)
            {
                GameApp.GameWorld.ClearRecordAction();
                GameApp.GameWorld.PlayerTown.ClearChangeMark();
                table["SystemTime"] = GameApp.GameSystemTime;
                GameApp.SendServerXtable(table);
            }


            // The daily report below runs only when GameWorld.EveryDayCallBack returns true.
            if (GameWorld.EveryDayCallBack())
            {
                Town town = GameApp.GameWorld.PlayerTown;

                // GA custom area
                GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));

                // daily_report:palace_level:x 宫殿等级
                GA.API.Design.NewEvent("daily_report:palace_level:" + string.Format("{0:000}", town.PalaceLevel));
                GA.API.Design.NewEvent("daily_report:palace_level_value", town.PalaceLevel);

                // daily_report:gold 金币数
                GA.API.Design.NewEvent("daily_report:gold", (int)town.GoldStockTotal);

                // daily_report:meat 肉数
                GA.API.Design.NewEvent("daily_report:meat", (int)town.MeatStockTotal);

                // daily_report:crystal 水晶数
                GA.API.Design.NewEvent("daily_report:crystal", (int)town.CrystalNumber);

                // daily_report:exp 经验数
                GA.API.Design.NewEvent("daily_report:exp", (int)town.ExpNumber);

                // daily_report:player_level:x 英雄等级
                GA.API.Design.NewEvent("daily_report:player_level:" + string.Format("{0:000}", town.PlayerLevel));
                GA.API.Design.NewEvent("daily_report:player_level_value", town.PlayerLevel);

                // daily_report:worker 工人数
                GA.API.Design.NewEvent("daily_report:worker", (int)town.WorkerMaxNumber);

                // daily_report:medal 勋章总数
                GA.API.Design.NewEvent("daily_report:medal", (int)town.Medal);

                int medalMin;
                int medalMax;
                // Medal bands: 0-49, 50-99, then whole hundreds. Example: 237 gives 237 / 100 *
                // 100 = 200, so the band is "0200-0299".
                if ((int)town.Medal <= 49)
                {
                    medalMin = 0;
                    medalMax = 49;
                }
                else if ((int)town.Medal <= 99)
                {
                    medalMin = 50;
                    medalMax = 99;
                }
                else
                {
                    medalMin = (int)town.Medal / 100 * 100;
                    medalMax = medalMin + 99;
                }
                // daily_report:medal_distribution:xxxx-xxxx 勋章区间
                GA.API.Design.NewEvent("daily_report:medal_distribution:" + string.Format("{0:0000}-{1:0000}", medalMin, medalMax));

                // daily_report:retention_days 留存时间
                DateTime birthday;
                // An unreadable or missing Birthday is replaced by today and saved, giving 0
                // retention days on that run.
                bool result = DateTime.TryParse(LocalSaved.Instance.Birthday, out birthday);
                if (!result)
                {
                    birthday = DateTime.Now;
                    LocalSaved.Instance.Birthday = birthday.ToShortDateString();
                }
                // ts.Days counts only whole days, so 36 hours reports 1.
                TimeSpan ts = DateTime.Now.Subtract(birthday);
                GA.API.Design.NewEvent("daily_report:retention_days", ts.Days);

                // daily_report:facility_level 建筑等级
                foreach (Facility facility in GameApp.GameWorld.PlayerTown.Facilities.Values)
                {
                    // Palace is skipped because its level is already reported above.
                    if (facility.FacilityTemplate.FacilityCase == EFacilityCase.Building && facility.FacilityTemplate.BuildType != EBuildingType.Palace)
                    {
                        GA.API.Design.NewEvent("daily_report:facility_level:" + facility.FacilityTemplate.BuildType.ToString(), facility.FacilityTemplate.Level);
                    }
                }

                // TalkingData set level
                TalkingData.GetInstance().account.SetAccountName(GameApp.GameWorld.PlayerTown.NickName);
                TalkingData.GetInstance().account.SetLevel(town.PalaceLevel);
            }
        }
    }

    public void OnSC_TownSave(XTable message)
    {
        
    }
    public void OnSC_Relogin(XTable message)
    {
        if (message == null)
        {
            return;
        }

        // Pending record actions are dropped before the socket is disposed, and a Type 2
        // one-button window is shown.
        GameApp.GameWorld.ClearRecordAction();

        XTable table = new XTable();
        table["Type"] = 2;
        GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, table);
        GameApp.ClientSocket.Dispose();
    }

    void SaveGA()
    {
    }
}
