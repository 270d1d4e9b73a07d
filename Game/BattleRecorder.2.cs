using System.Collections.Generic;
using UnityEngine;
using System;

 public class FacilityLocation 
 {
     public FacilityLocation()
     {

     }

     public FacilityLocation(int rows, int columns)
     {
         Rows = rows;
         Columns = columns;
     }

     public int Rows { get; set; }
     public int Columns { get; set; }

     public void SetLocation(int rows, int columns)
     {
         Rows = rows;
         Columns = columns;
     }

     public override string ToString()
     {
         return Rows + " - " + Columns;
     }
 }

 public class CombatUnit
 {
     public ECombatUnitType CombatUnitType { get; set; }
     public SecureInt BeforeCount;
     public SecureInt Count;
     public MonsterTemplate MonsterTemplate;
     public MagicTemplate MagicTemplate;
     public LevelTemplate LevelTemplate;//兵种升级的等级模板
     public float HeroHealthPoint;
     public int HeroStar;
     public float HeroManaPoint;
     public bool IsSpiriteUsed;
 }


 #region 邮件系统
 public class Mail
 {
     public EMailType Type;
     public int Id;
     public string Sender;
     public int CreateTime;
     public string Title;
     public string Content;

     public int ReceiveGold;
     public int ReceiveMeat;
     public int ReceiveCrystal;
     public int ReceiveBlood1;
     public int ReceiveBlood2;
     public int ReceiveBlood3;
     public int ReceiveBlood4;
     public int ReceiveSpirite;
     public int ReceiveHeart;
     public string ReceiveMonsters = string.Empty;

     public int BattleTime;
     public int EnemyId;
     public string EnemyName;
     public int EnemyMedal;
     public int EnemyLevel; 
     public int Result;
     public int DestroyPartion;
     public int Star;
     public int AwardGold;
     public int AwardMeat;
     public int AwardMedal;

     public string ReplayId;
     public int Revenge;

     public string Monsters;

     public GameObject GameObject;

     public override string ToString()
     {
         // The field order here must match the 30-field branch of LoadOfString, index for index;
         // EnemyLevel and ReceiveHeart come last, after Monsters. A '^' inside any string field
         // shifts every later field when the text is read back.
         string info = string.Empty;
         info += (int)Type + "^";
         info += Id + "^";
         info += Sender + "^";
         info += CreateTime + "^";
         info += Title + "^";
         info += Content + "^";
         info += ReceiveGold + "^";
         info += ReceiveMeat + "^";
         info += ReceiveCrystal + "^";
         info += ReceiveBlood1 + "^";
         info += ReceiveBlood2 + "^";
         info += ReceiveBlood3 + "^";
         info += ReceiveBlood4 + "^";
         info += ReceiveSpirite + "^";
         info += ReceiveMonsters + "^";
         info += BattleTime + "^";
         info += EnemyId + "^";
         info += EnemyName + "^";
         info += EnemyMedal + "^";
         info += Result + "^";
         info += DestroyPartion + "^";
         info += Star + "^";
         info += AwardGold + "^";
         info += AwardMeat + "^";
         info += AwardMedal + "^";
         info += ReplayId + "^";
         info += Revenge + "^";
         info += Monsters + "^";
         info += EnemyLevel + "^";
         info += ReceiveHeart;
         return info;
     }

     public void LoadOfString(string info)
     {
         // Two layouts are accepted: 25 fields without the four blood counts and the spirit count,
         // and the 30-field layout that ToString writes. Any other count goes to the 30-field
         // branch and throws once an index runs past the end.
         string[] kids = info.Split("^".ToCharArray());
         // The shorter layout has no blood or spirit fields, so from ReceiveMonsters on every
         // index sits 5 lower than in the full layout (ReceiveMonsters is 9 here and 14 there).
         if (kids.Length == 25)
         {
             int typeN = int.Parse(kids[0]);
             Type = (EMailType)typeN;
             Id = int.Parse(kids[1]);
             Sender = kids[2];
             CreateTime = int.Parse(kids[3]);
             Title = kids[4];
             Content = kids[5];

             ReceiveGold = int.Parse(kids[6]);
             ReceiveMeat = int.Parse(kids[7]);
             ReceiveCrystal = int.Parse(kids[8]);
             ReceiveMonsters = kids[9];
             BattleTime = int.Parse(kids[10]);
             EnemyId = int.Parse(kids[11]);
             EnemyName = kids[12];
             EnemyMedal = int.Parse(kids[13]);
             Result = int.Parse(kids[14]);
             DestroyPartion = int.Parse(kids[15]);
             Star = int.Parse(kids[16]);
             AwardGold = int.Parse(kids[17]);
             AwardMeat = int.Parse(kids[18]);
             AwardMedal = int.Parse(kids[19]);
             ReplayId = kids[20];
             Revenge = int.Parse(kids[21]);
             Monsters = kids[22];
             EnemyLevel = int.Parse(kids[23]);
             ReceiveHeart = int.Parse(kids[24]);
         }
         else
         {
             int typeN = int.Parse(kids[0]);
             Type = (EMailType)typeN;
             Id = int.Parse(kids[1]);
             Sender = kids[2];
             CreateTime = int.Parse(kids[3]);
             Title = kids[4];
             Content = kids[5];

             ReceiveGold = int.Parse(kids[6]);
             ReceiveMeat = int.Parse(kids[7]);
             ReceiveCrystal = int.Parse(kids[8]);
             ReceiveBlood1 = int.Parse(kids[9]);
             ReceiveBlood2 = int.Parse(kids[10]);
             ReceiveBlood3 = int.Parse(kids[11]);
             ReceiveBlood4 = int.Parse(kids[12]);
             ReceiveSpirite = int.Parse(kids[13]);
             ReceiveMonsters = kids[14];
             BattleTime = int.Parse(kids[15]);
             EnemyId = int.Parse(kids[16]);
             EnemyName = kids[17];
             EnemyMedal = int.Parse(kids[18]);
             Result = int.Parse(kids[19]);
             DestroyPartion = int.Parse(kids[20]);
             Star = int.Parse(kids[21]);
             AwardGold = int.Parse(kids[22]);
             AwardMeat = int.Parse(kids[23]);
             AwardMedal = int.Parse(kids[24]);
             ReplayId = kids[25];
             Revenge = int.Parse(kids[26]);
             Monsters = kids[27];
             EnemyLevel = int.Parse(kids[28]);
             ReceiveHeart = int.Parse(kids[29]);
         }
     }
 }

 public class MailSystem : KernelSystem
 {


     public System.Collections.Generic.Dictionary<int, Mail> mMails;

     public List<int> mSystemMails;
     public List<int> mAttackMails;
     public List<int> mDefenseMails;

     public int mSystemNewMails;
     public int mAttackNewMails;
     public int mDefenseNewMails;

     public MailSystem()
     {
         mMails = new System.Collections.Generic.Dictionary<int, Mail>();
         mSystemMails = new List<int>();
         mAttackMails = new List<int>();
         mDefenseMails = new List<int>();
     }

     /// <summary>
     /// Rebuilds the three per-type id lists from the saved text, with mails split by ';'. An empty
     /// saved string leaves every list empty.
     /// </summary>
     public bool Init()
     {
         string mailsInfo = LocalSaved.Instance.Mails;
         if (mailsInfo.Length > 0)
         {
             var kids = mailsInfo.Split(";".ToCharArray());
             for (int i = 0; i < kids.Length; i++)
             {
                 // A mail that fails to parse, or whose id is already in mMails (Dictionary.Add
                 // throws), is skipped and the rest still load.
                 try
                 {
                     Mail mail = new Mail();
                     mail.LoadOfString(kids[i]);

                     // Types other than System, Attack and Defense are parsed but not kept.
                     switch (mail.Type)
                     {
                         case EMailType.System:
                             mMails.Add(mail.Id, mail);
                             mSystemMails.Add(mail.Id);
                             break;
                         case EMailType.Attack:
                             mMails.Add(mail.Id, mail);
                             mAttackMails.Add(mail.Id);
                             break;
                         case EMailType.Defense:
                             mMails.Add(mail.Id, mail);
                             mDefenseMails.Add(mail.Id);
                             break;
                     }
                 }
                 catch (Exception)
                 {
                     
                 }
             }
         }

        return true;
     }

     /// <summary>
     /// Only ids still in the three lists are written, in the order system, defence, attack, so the
     /// saved text keeps what the lists hold and not everything in mMails.
     /// </summary>
     public void SaveMails()
     {
         string sm = string.Empty;
         foreach (var id in mSystemMails)
         {
             Mail mm = mMails[id];
             sm += mm.ToString()+";";
         }
         foreach (var id in mDefenseMails)
         {
             Mail mm = mMails[id];
             sm += mm.ToString()+";";
         }
         foreach (var id in mAttackMails)
         {
             Mail mm = mMails[id];
             sm += mm.ToString()+";";
         }
         if (sm.Length > 0)
         {
             sm = sm.Substring(0, sm.Length - 1);
         }
         LocalSaved.Instance.Mails = sm;
         LocalSaved.Instance.SaveMail();
     }

     /// <summary>
     /// An empty id returns at once. Only the first defence mail whose ReplayId matches has its
     /// revenge flag cleared, and it is saved right away.
     /// </summary>
     public void ClearRevengeId(string revengeId)
     {
         if (revengeId.Length == 0)
         {
             return;
         }
        //清除复仇标志
        foreach (var id in mDefenseMails)
        {
            Mail mm = mMails[id];
            if (mm.ReplayId.Equals(revengeId))
            {
                mm.Revenge = 0;
                SaveMails();
                break;
            }
        }
     }

     /// <summary>
     /// Blanks the replay ids on every attack and defence mail, then writes the store once.
     /// </summary>
     public void ClearReplayId()
     {
         foreach (var id in mDefenseMails)
         {
             Mail mm = mMails[id];
             mm.ReplayId = string.Empty;
         }
         foreach (var id in mAttackMails)
         {
             Mail mm = mMails[id];
             mm.ReplayId = string.Empty;
         }
         SaveMails();
     }

     public void OnSC_Mail(XTable msg)
     {
         Mail mail = new Mail();
         try
         {
             mail.Type = EMailType.System;
             mail.Id = msg.Int("IdNumber");
             mail.Sender = msg.String("Sender");
             mail.Title = msg.String("Title");
             mail.Content = msg.String("Content");
             mail.ReceiveGold = msg.Int("Gold");
             mail.ReceiveMeat = msg.Int("Meat");
             mail.ReceiveCrystal = msg.Int("Crystal");
             mail.ReceiveBlood1 = msg.Int("Blood1");
             mail.ReceiveBlood2 = msg.Int("Blood2");
             mail.ReceiveBlood3 = msg.Int("Blood3");
             mail.ReceiveBlood4 = msg.Int("Blood4");
             mail.ReceiveSpirite = msg.Int("SpiritNum");
             mail.ReceiveHeart = msg.Int("Heart");
             mail.CreateTime = msg.Int("CreateTime");
             mail.ReceiveMonsters = string.Empty;
             // A repeated id is ignored, so the mail is not counted as new and not saved a second
             // time.
             if (!mMails.ContainsKey(mail.Id))
             {
                 mMails.Add(mail.Id, mail);
                 mSystemMails.Add(mail.Id);
                 // Each list keeps at most 40 ids. At the 41st, the oldest (index 0) leaves the
                 // list and so is left out of the next save.
                 if (mSystemMails.Count > 40)
                 {
                     mSystemMails.RemoveAt(0);
                 }
                 mSystemNewMails++;

                 SaveMails();
             }
         }
         catch (Exception ex)
         {
             Debug.Log(ex.Message);
         }
     }

     public void OnSC_DefenseMail(XTable msg)
     {
         Mail mail = new Mail();
         try
         {
             mail.Type = EMailType.Defense;
             mail.Id = msg.Int("IdNumber");
             mail.BattleTime = msg.Int("BattleTime");
             mail.EnemyId = msg.Int("EnemyId");
             mail.EnemyName = msg.String("EnemyName");
             mail.EnemyMedal = msg.Int("EnemyMedal");
             mail.Result = msg.Int("DefenseResult");
             mail.DestroyPartion = msg.Int("DestroyPartion");

             mail.AwardMedal = msg.Int("AwardMedal");
             mail.AwardGold = msg.Int("Gold");
             mail.AwardMeat = msg.Int("Meat");

             mail.ReplayId = msg.String("RId");
             mail.Revenge = msg.Int("Revenge");

             mail.Monsters = msg.String("Monsters");
             mail.EnemyLevel = msg.Int("EnemyLevel");
             mail.Star = msg.Int("Star"); 
             // Only a defence mail that is new also goes into MailsPop, the queue that Update
             // checks to open the battle log.
             if (!mMails.ContainsKey(mail.Id))
             {
                 mMails.Add(mail.Id, mail);
                 mDefenseMails.Add(mail.Id);
                 if (mDefenseMails.Count > 40)
                 {
                     mDefenseMails.RemoveAt(0);
                 }
                 mDefenseNewMails++;

                 SaveMails();
                 MailsPop.Add(mail);
             }
         }
         catch (Exception)
         {

         }
     }

     public void OnSC_AttackMail(XTable msg)
     {
         Mail mail = new Mail();
         try
         {
             mail.Type = EMailType.Attack;
             mail.Id = msg.Int("IdNumber");
             mail.BattleTime = msg.Int("BattleTime");
             mail.EnemyId = msg.Int("EnemyId");
             mail.EnemyName = msg.String("EnemyName");
             mail.EnemyMedal = msg.Int("EnemyMedal");
             mail.Result = msg.Int("AttackResult");
             mail.DestroyPartion = msg.Int("DestroyPartion");
             mail.Star = msg.Int("Star");
             mail.AwardMedal = msg.Int("AwardMedal");
             mail.AwardGold = msg.Int("Gold");
             mail.AwardMeat = msg.Int("Meat");
             mail.ReplayId = msg.String("RId");
             mail.Monsters = msg.String("Monsters");
             mail.EnemyLevel = msg.Int("EnemyLevel");
             if (!mMails.ContainsKey(mail.Id))
             {
                 mMails.Add(mail.Id, mail);
                 mAttackMails.Add(mail.Id);
                 if (mAttackMails.Count > 40)
                 {
                     mAttackMails.RemoveAt(0);
                 }
                 mAttackNewMails++;
                 SaveMails();
             }
         }
         catch (Exception)
         {

         }
     }

     public void SendSystemMail(XTable msg)
     {
         msg["ProtoName"] = "CS_SENDSYSTEMMAIL";
         GameApp.SendServerXtable(msg);
     }

     /// <summary>
     /// Asks the server to hand out the attachments of one system mail. Nothing local is changed
     /// here.
     /// </summary>
     public void ReceiveSystemMail(int mailId)
     {
         XTable msg = new XTable();
         msg["MailId"] = mailId;
         msg["ProtoName"] = "CS_RECEIVESYSTEMMAIL";

         GameApp.SendServerXtable(msg);
     }

     private bool mIsPop;
     public List<Mail> MailsPop = new List<Mail>();
     private float TimeToPop = 5;
     /// <summary>
     /// Opens the battle log at most once per run: it waits until the player town exists, counts
     /// down 5 seconds of elapsed time, and then sets mIsPop whether or not anything was queued.
     /// For example, with a 0.5 elapsed step the check runs on the tenth update after the town
     /// appears.
     /// </summary>
     public void Update(float elapsed)
     {
         if (!mIsPop)
         {
             if (GameApp.GameWorld.PlayerTown != null)
             {
                 TimeToPop -= elapsed;
                 if (TimeToPop <= 0)
                 {
                     if (MailsPop.Count > 0)
                     {
                         GameApp.GameGui.OpenUI(EUiPanel.Battlelog);
                     }
                     mIsPop = true;
                 }
             }
         }
     }

     /// <summary>
     /// Empties the store in memory only; the saved text is untouched.
     /// </summary>
     public void Quit()
     {
         mMails.Clear();
         mSystemMails.Clear();
         mAttackMails.Clear();
         mDefenseMails.Clear();
     }
 }
 #endregion

 #region 排行系统

 public class RankFriendInfo
 {
     public RankFriendKid mMyRank;
     public List<RankFriendKid> mRankList = new List<RankFriendKid>();

     public bool mIsLoad;

     public RankFriendInfo()
     {
     }

     /// <summary>
     /// Adds every friend plus the player and ranks them. mRankList is cleared first, so a later
     /// run rebuilds it.
     /// </summary>
     public void LoadRankFriend()
     {
         mRankList.Clear();
         foreach (var variable in GameApp.FriendSystem.mFriends.Values)
         {
             mRankList.Add(LoadRankFriendKid(variable));
         }

         mMyRank = LoadRankFriendKidOfMe();
         mRankList.Add(mMyRank);

         Rank();
         mIsLoad = true;
     }

     private RankFriendKid LoadRankFriendKid(Friend friend)
     {
         RankFriendKid item = new RankFriendKid();
         item.mFBId = friend.mFBid;
         item.mFace = friend.mPlayer.mFBPicture;
         // The portrait may still be loading, so the entry takes the picture now and again when
         // loading finishes, then tells any listener through mActionLoadPicture.
         friend.mPlayer.mLoadPictureDone += () =>
         {
             item.mFace = friend.mPlayer.mFBPicture;
             if (item.mActionLoadPicture != null)
             {
                 item.mActionLoadPicture();
             }
         };

         item.mIsGet = friend.mIsReceiveHeart;
         // Keeps mIsGet following later heart receipts of this friend.
         friend.mActionReceiveHeart += () =>
         {
             item.mIsGet = friend.mIsReceiveHeart;
         };
         item.mIsGive = friend.mIsSendHeart;
         item.mLevel = friend.mLevel;
         item.mMedal = friend.mMedal;
         item.mName = friend.mPlayer.mFBName;
         item.mPlayerName = friend.mPlayerName;
         item.mPlayerId = friend.mPlayerId;
         item.mRegionName = friend.mRegionName;

         return item;
     }

     private RankFriendKid LoadRankFriendKidOfMe()
     {
         Town mTown = GameApp.GameWorld.PlayerTown;

         RankFriendKid item = new RankFriendKid();
         item.mFBId = FBController.mMe.mFBId;
         item.mFace = FBController.mMe.mFBPicture;
         FBController.mMe.mLoadPictureDone += () =>
         {
             item.mFace = FBController.mMe.mFBPicture;
             if (item.mActionLoadPicture != null)
             {
                 item.mActionLoadPicture();
             }
         };

         // The player's own row can neither receive nor send a heart to itself.
         item.mIsGet = false;
         item.mIsGive = false;
         item.mLevel = mTown.PlayerLevel;
         item.mMedal = (int)mTown.Medal;
         item.mName = FBController.mMe.mFBName;
         item.mPlayerName = mTown.NickName;
         item.mPlayerId = mTown.PlayerId;
         item.mRegionName = string.Empty;

         return item;

     }

     /// <summary>
     /// Medals are put in ascending order and read from the highest down; each slot takes the first
     /// remaining entry with that medal. Medals 30, 10, 20 give ranks 1, 2, 3 to the entries with 30,
     /// 20 and 10. Equal medals keep their list order.
     /// </summary>
     private void Rank()
     {
         int[] mDatas = new int[mRankList.Count];
         for (int i = 0; i < mRankList.Count; i++)
         {
             RankFriendKid kid = mRankList[i];
             mDatas[i] = kid.mMedal;
         }

         Sort(mDatas);

         List<RankFriendKid> mList = new List<RankFriendKid>();
         for (int i = 0; i < mDatas.Length; i++)
         {
             int medal = mDatas[mDatas.Length - 1 - i];
             foreach (var kid in mRankList)
             {
                 if (kid.mMedal == medal)
                 {
                     kid.mRank = i + 1;
                     mList.Add(kid);
                     // Removing the matched entry stops it being picked again for an equal medal;
                     // the break leaves the foreach before the changed list is iterated.
                     mRankList.Remove(kid);
                     break;
                 }
             }
         }

         mRankList = mList;
     }

     /// <summary>
     /// Bubble sort in place, ascending. The flag ends early once a pass makes no swap, so an
     /// already sorted array costs one pass.
     /// </summary>
     public void Sort(int[] arr)
     {
         int n = arr.Length;
         int i, j, t;
         //标志位，如果已经是有序的就不再执行迭代
         bool flag = false;
         for (i = 1; i < n && !flag; i++)
         {
             flag = true;//假设已经是有序数列
             for (j = 0; j < n - i; j++)
             {
                 if (arr[j] > arr[j + 1])
                 {
                     flag = false;
                     //交换元素
                     t = arr[j];
                     arr[j] = arr[j + 1];
                     arr[j + 1] = t;
                 }
             }
         }
     }
 }

 public class RankFriendKid
 {
     public string mFBId;
     public int mRank;//0-100
     public int mPlayerId;
     public int mLevel;
     public int mMedal;
     public string mRegionName;
     public string mName;
     public string mPlayerName;
     public Texture2D mFace;
     public bool mIsGet;
     public bool mIsGive;

     public System.Action mActionLoadPicture;
 }

 public class RankInfo
 {
     public RankKid mMyRank;
     public List<RankKid> mRankList = new List<RankKid>();

     public RankInfo()
     {
     }

     /// <summary>
     /// rankInfo holds ';'-separated rows and each row holds ','-separated fields. Rank comes from
     /// the row position, not from the rank field. An empty rankInfo still yields one empty row,
     /// and int.Parse throws on it.
     /// </summary>
     public void LoadRankWorld(string rankInfo, string myRank)
     {
         mRankList.Clear();
         mMyRank = GetKidOfString(myRank);
         string[] kids = rankInfo.Split(";".ToCharArray());
         int myRankTemp = 0;
         for (int i = 0; i < kids.Length; i++)
         {
             RankKid kid = GetKidOfString(kids[i]);
             kid.mRank = i + 1;
             mRankList.Add(kid);
             if (kid.mPlayerId == mMyRank.mPlayerId)
             {
                 myRankTemp = kid.mRank;
             }
         }
         // When the player is not in the list but the server rank says 100 or better, the rank is
         // set to 101 so it reads as outside the list. When the player is in the list, the list
         // position wins.
         if (myRankTemp == 0 && mMyRank.mRank <= 100)
         {
             mMyRank.mRank = 101;
         }
         else
         {
             if (myRankTemp != 0)
             {   //*保证下我的排名一定是对的
                 mMyRank.mRank = myRankTemp;
             }
         }
     }

     /// <summary>
     /// Field order is rank, player id, level, medal, region, name; fewer than six fields throws.
     /// </summary>
     private RankKid GetKidOfString(string kidString)
     {
         RankKid kid = new RankKid();
         string[] info = kidString.Split(",".ToCharArray());
         kid.mRank = int.Parse(info[0]);
         kid.mPlayerId = int.Parse(info[1]);
         kid.mLevel = int.Parse(info[2]);
         kid.mMedal = int.Parse(info[3]);
         kid.mRegionName = info[4];
         kid.mName = GameWorld.NameTransform(info[5]);

         return kid;
     }
 }

 public class RankKid
 {
     public int mRank;//0-100
     public int mPlayerId;
     public int mLevel;
     public int mMedal;
     public string mRegionName;
     public string mName;
 }


 public class RankSystem : KernelSystem
 {
     public RankInfo mRankTop100Info;

     public RankFriendInfo mRankFriendInfo;

     public RankSystem()
     {

     }

     public bool Init()
     {
         return true;
     }

     public void Update(float elapsed)
     {
         
     }

     public void Quit()
     {
         
     }

     /// <summary>
     /// The world list is asked for only once; after it has loaded, this returns without sending.
     /// </summary>
     public void RequestRankWorld()
     {
         if (mRankTop100Info != null)
         {
             return;
         }
         XTable msg = new XTable();
         msg["ProtoName"] = "CS_RANK";
         msg["RankType"] = (int)ERankType.Top100;
         
         GameApp.SendServerXtable(msg);
     }

     public void OnSC_Rank(XTable message)
     {
         // Ignores any reply that comes after the first loaded list. A friend-type reply is
         // accepted but stores nothing.
         if (mRankTop100Info == null )
         {
             int rankType = message.Int("RankType");
             if (rankType == (int)ERankType.Top100)
             {
                 string rankInfo = message.String("RankInfo");
                 string myRank = message.String("MyRank");
                 mRankTop100Info = new RankInfo();
                 mRankTop100Info.LoadRankWorld(rankInfo, myRank);
             }
             else if (rankType == (int)ERankType.Friend)
             {
             }
         }
     }

 }
 #endregion

 #region 回放系统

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
     public string RevengeId = string.Empty;

     public int DestroyAll;

     public string RS = string.Empty;
     public EBattleType mType;
 }

 public class ReplaySystem : KernelSystem
 {
     public bool mIsWaitLoadInfo;
     public Replay mCurrentReplay;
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
         if (mIsWaitLoadInfo && GameApp.BattleSystem.Recorder.Result.Length > 0)
         {
             GameApp.BattleSystem.Recorder.Result = GameApp.BattleSystem.Recorder.Result.Replace("'","\"");
             mCurrentReplay.ReplayInfo = GameApp.BattleSystem.Recorder.Result;
             mIsWaitLoadInfo = false;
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
         if (GameApp.BattleSystem.Recorder.CheckIsSameRecordVersion(replay.ReplayInfo))
         {
             mPlayReplay = replay;
             mCurrentReplay = replay;
             XTable extraInfo = new XTable();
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

         GameApp.WWWFileHandle.UploadReplay(GameApp.GameWorld.PlayerTown.NickName, replay.ReplayId, xtab);
     }

     /// <summary>
     /// The response handler is replaced on each request, so only the latest caller of
     /// ResponseMessage gets the reply.
     /// </summary>
     public void RequestReplay(string replayId)
     {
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

 #region 商城系统
 public class ShopSystem : KernelSystem
 {
     private ShopSystem()
     {

     }
     public bool Init()
     {
         return true;
     }

     public void Update(float elapsed)
     {
     }

     public void Quit()
     {
         
     }
 }
 #endregion
