 /*
  * Holds one battle's summary and recording and moves them between the battle recorder, the server
  * and the replay scene. After a battle, SendWaitReplay arms a flag that Update polls each frame;
  * once the recorder has a result, it is stored in mCurrentReplay and, for online battles,
  * uploaded with SendBattleReplay. Going the other way, RequestReplay downloads a replay,
  * ResponseReplay converts the table with TranceReplay, and Play checks the recording version
  * before opening the Curtain panel on the replay scene. mCurrentReplay is shared by both paths.
  */
 #region 回放系统

 /// <summary>
 /// Field names differ from the wire keys: DefName travels as "DefenceName", DestroyPercent as
 /// "DefencePro", Star as "AttackStar" and RS as "SurplusArmy". TranceReplay reads them back under
 /// the same keys.
 /// </summary>
 public class Replay
 {
     public string ReplayId;
     public int BattleTime;
     //attack info
     public int AttackId;
     public string AttackName;
     public int AttackMedal;
//def info
     public int DefId;
     public string DefName;
     public int DefMedal;
//get info
     public int CanGetGold;
     public int CanGetMeat;
     public int GetGold;
     public int GetMeat;
     public int GetBlood1;
     public int GetBlood2;
     public int GetBlood3;
     public int GetBlood4;
     public int AttackGetMedal;
     public int DefenseGetMedal;
     //result info
     public bool IsAttackWin;
     public int DestroyPercent;
     public int Star;
     public string AttackUnits;
     public string ReplayInfo;

     public string LootMeat;
     public string LootGod;
     /// <summary>
     /// RevengeId and RS start as empty strings, so a Replay with nothing assigned to them still
     /// sends a string under "RevengeId" and "SurplusArmy".
     /// </summary>
     public string RevengeId = string.Empty;

     public int DestroyAll;

     public string RS = string.Empty;
     public EBattleType mType;
 }

 public class ReplaySystem : KernelSystem
 {
     /// <summary>
     /// Set by SendWaitReplay and cleared by Update once the recorder's Result is non-empty.
     /// </summary>
     public bool mIsWaitLoadInfo;
     /// <summary>
     /// Update writes the recording into this replay, and Play also points it at the replay being
     /// played.
     /// </summary>
     public Replay mCurrentReplay;
     /// <summary>
     /// Assigned only in Play, after the version check passes.
     /// </summary>
     public Replay mPlayReplay;


     public ReplaySystem()
     {
     }

     public bool Init()
     {
         return true;
     }

     /// <summary>
     /// Waits for the recorder to produce a result after SendWaitReplay. Single quotes become
     /// double quotes before the text is stored. Only online battles are uploaded.
     /// </summary>
     public void Update(float elapsed)
     {
         // Update writes into mCurrentReplay, so mCurrentReplay must be assigned before
         // SendWaitReplay arms the flag. An empty Result keeps the wait going on the next frame.
         if (mIsWaitLoadInfo && GameApp.BattleSystem.Recorder.Result.Length > 0)
         {
             // The quote-replaced text is written back into the recorder too, so the recorder's
             // Result and ReplayInfo hold the same text.
             GameApp.BattleSystem.Recorder.Result = GameApp.BattleSystem.Recorder.Result.Replace("'","\"");
             mCurrentReplay.ReplayInfo = GameApp.BattleSystem.Recorder.Result;
             mIsWaitLoadInfo = false;
             // Other battle types keep the recording only in mCurrentReplay.ReplayInfo.
             if (mCurrentReplay.mType == EBattleType.Online)
             {
                 SendBattleReplay(mCurrentReplay);
             }
         }
     }

     public void Quit()
     {

     }

     /// <summary>
     /// A replay plays only when its recording version matches the current recorder; otherwise the
     /// one-button ReplayExist window is shown instead.
     /// </summary>
     public void Play(Replay replay)
     {
         // The version is read from the recording text itself, so a downloaded replay and a local
         // one go through the same check.
         if (GameApp.BattleSystem.Recorder.CheckIsSameRecordVersion(replay.ReplayInfo))
         {
             mPlayReplay = replay;
             mCurrentReplay = replay;
             XTable extraInfo = new XTable();
             // The Curtain panel reads BattleType, and NextScene.BattleReplay (5) picks its
             // replay-loading coroutine, which plays the replay just stored in mPlayReplay.
             extraInfo["BattleType"] = (int)NextScene.BattleReplay;
             GameApp.GameGui.OpenUI(EUiPanel.Curtain, extraInfo);
         }
         else
         {
             XTable extraInfo10 = new XTable();
             extraInfo10["Type"] = (int)EWindowOneButton.ReplayExist;
             GameApp.GameGui.OpenUI(EUiPanel.WindowOneButton, extraInfo10);
         }
     }

     /// <summary>
     /// Sends nothing to the server; it only starts the polling in Update.
     /// </summary>
     public void SendWaitReplay()
     {
         mIsWaitLoadInfo = true;
     }

     /// <summary>
     /// Sends the battle summary to the server with an empty RInfo; the full recording goes up
     /// separately through SendBattleReplay.
     /// </summary>
     public void SendBattleResult(Replay replay)
     {
         XTable xtab = new XTable();
         xtab["ProtoName"] = "CS_SAVEREPLAY";
         xtab["RId"] = replay.ReplayId;
         xtab["BattleTime"] = replay.BattleTime;
         xtab["AId"] = replay.AttackId;
         xtab["AttackName"] = replay.AttackName;
         xtab["AttackMedal"] = replay.AttackMedal;
         xtab["DId"] = replay.DefId;
         xtab["DefenceName"] = replay.DefName;
         xtab["DefenceMedal"] = replay.DefMedal;
         xtab["CGGold"] = replay.CanGetGold;
         xtab["CGMeat"] = replay.CanGetMeat;
         xtab["GGold"] = replay.GetGold;
         xtab["GBlood1"] = replay.GetBlood1;
         xtab["GBlood2"] = replay.GetBlood2;
         xtab["GBlood3"] = replay.GetBlood3;
         xtab["GBlood4"] = replay.GetBlood4;
         xtab["GMeat"] = replay.GetMeat;
         xtab["AGMedal"] = replay.AttackGetMedal;
         xtab["DGMedal"] = replay.DefenseGetMedal;
         xtab["IAW"] = replay.IsAttackWin ? 1 : 0;
         xtab["DefencePro"] = replay.DestroyPercent;
         xtab["AttackStar"] = replay.Star;
         xtab["AUs"] = replay.AttackUnits;
         // An empty RInfo keeps this message to the summary; the recording text is sent only
         // through the uploader.
         xtab["RInfo"] = string.Empty;
         xtab["LootMeat"] = replay.LootMeat;
         xtab["LootGod"] = replay.LootGod;
         xtab["RevengeId"] = replay.RevengeId;
         xtab["DestroyAll"] = replay.DestroyAll;
         xtab["SurplusArmy"] = replay.RS;
         GameApp.SendServerXtable(xtab);
     }

     /// <summary>
     /// Same fields as SendBattleResult plus the recording text, sent through the file uploader
     /// under the player's nickname.
     /// </summary>
     public void SendBattleReplay(Replay replay)
     {
         XTable xtab = new XTable();
         xtab["ProtoName"] = "CS_SAVEREPLAY";
         xtab["RId"] = replay.ReplayId;
         xtab["BattleTime"] = replay.BattleTime;
         xtab["AId"] = replay.AttackId;
         xtab["AttackName"] = replay.AttackName;
         xtab["AttackMedal"] = replay.AttackMedal;
         xtab["DId"] = replay.DefId;
         xtab["DefenceName"] = replay.DefName;
         xtab["DefenceMedal"] = replay.DefMedal;
         xtab["CGGold"] = replay.CanGetGold;
         xtab["CGMeat"] = replay.CanGetMeat;
         xtab["GGold"] = replay.GetGold;
         xtab["GMeat"] = replay.GetMeat;
         xtab["GBlood1"] = replay.GetBlood1;
         xtab["GBlood2"] = replay.GetBlood2;
         xtab["GBlood3"] = replay.GetBlood3;
         xtab["GBlood4"] = replay.GetBlood4;
         xtab["AGMedal"] = replay.AttackGetMedal;
         xtab["DGMedal"] = replay.DefenseGetMedal;
         xtab["IAW"] = replay.IsAttackWin ? 1 : 0;
         xtab["DefencePro"] = replay.DestroyPercent;
         xtab["AttackStar"] = replay.Star;
         xtab["AUs"] = replay.AttackUnits;
         xtab["RInfo"] = replay.ReplayInfo;
         xtab["LootMeat"] = replay.LootMeat;
         xtab["LootGod"] = replay.LootGod;
         xtab["RevengeId"] = replay.RevengeId;
         xtab["DestroyAll"] = replay.DestroyAll;
         xtab["SurplusArmy"] = replay.RS;

         // The table goes through the file uploader rather than SendServerXtable, keyed by the
         // player's nickname and the replay id.
         GameApp.WWWFileHandle.UploadReplay(GameApp.GameWorld.PlayerTown.NickName, replay.ReplayId, xtab);
     }

     /// <summary>
     /// The response handler is replaced on each request, so only the latest caller of
     /// ResponseMessage gets the reply.
     /// </summary>
     public void RequestReplay(string replayId)
     {
         // The handler is assigned before the download starts, so the reply for this replayId
         // reaches ResponseReplay.
         GameApp.WWWFileHandle.ResponseMessage = ResponseReplay;
         GameApp.WWWFileHandle.DownloadReplay(replayId);
     }



     private void ResponseReplay(string res, XTable message)
     {
         // A reply of "-1" means the download failed, and nothing is played.
         if (res.Equals("-1"))
         {
         }
         else
         {
             // A downloaded replay still passes through Play's version check, so an older
             // recording ends in the ReplayExist window instead of playing.
             Play(TranceReplay(message));
         }
     }

     /// <summary>
     /// Key names must match those written by SendBattleReplay. An IAW of 1 means the attacker won,
     /// and any other value reads as a loss.
     /// </summary>
     public Replay TranceReplay(XTable xt)
     {
         Replay replay = new Replay();
         replay.ReplayId = xt.String("RId");
         replay.BattleTime = xt.Int("BattleTime");
         replay.AttackId = xt.Int("AId");
         replay.AttackName = xt.String("AttackName");
         replay.AttackMedal = xt.Int("AttackMedal");
         replay.DefId = xt.Int("DId");
         replay.DefName = xt.String("DefenceName");
         replay.DefMedal = xt.Int("DefenceMedal");
         replay.CanGetGold = xt.Int("CGGold");
         replay.CanGetMeat = xt.Int("CGMeat");
         replay.GetGold = xt.Int("GGold");
         replay.GetMeat = xt.Int("GMeat");
         replay.GetBlood1 = xt.Int("GBlood1");
         replay.GetBlood2 = xt.Int("GBlood2");
         replay.GetBlood3 = xt.Int("GBlood3");
         replay.GetBlood4 = xt.Int("GBlood4");
         replay.AttackGetMedal = xt.Int("AGMedal");
         replay.DefenseGetMedal = xt.Int("DGMedal");
         replay.IsAttackWin = xt.Int("IAW") == 1 ? true : false;
         replay.DestroyPercent = xt.Int("DefencePro");
         replay.Star = xt.Int("AttackStar");
         replay.AttackUnits = xt.String("AUs");
         replay.ReplayInfo = xt.String("RInfo");
         replay.LootMeat = xt.String("LootMeat");
         replay.LootGod = xt.String("LootGod");
         replay.RevengeId = xt.String("RevengeId");
         replay.DestroyAll = xt.Int("DestroyAll");
         replay.RS = xt.String("SurplusArmy");
         return replay;
     }
 }
 #endregion
