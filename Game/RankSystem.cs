/*
 * Builds two leaderboards. RequestRankWorld asks the server for the Top100 list with a CS_RANK
 * message. OnSC_Rank parses the reply's rows into a RankInfo and stores it. Once that list is
 * stored, both calls do nothing. RankFriendInfo builds the friends list locally from the friend
 * system and the player's town, then orders it by medals, highest first. Friend rows keep
 * listening to their source's picture and heart events, so a row's face and received-heart flag
 * can change after the row is built.
 */
using System.Collections.Generic;
using UnityEngine;

 #region 排行系统

 public class RankFriendInfo
 {
     /// <summary>
     /// The player's own row is also added to mRankList, so it gets a rank like every friend.
     /// </summary>
     public RankFriendKid mMyRank;
     public List<RankFriendKid> mRankList = new List<RankFriendKid>();

     /// <summary>
     /// Becomes true only once LoadRankFriend has finished ranking.
     /// </summary>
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
         // The picture may still be loading. This handler copies it in when it arrives and then
         // calls mActionLoadPicture, if one is set.
         friend.mPlayer.mLoadPictureDone += () =>
         {
             item.mFace = friend.mPlayer.mFBPicture;
             if (item.mActionLoadPicture != null)
             {
                 item.mActionLoadPicture();
             }
         };

         item.mIsGet = friend.mIsReceiveHeart;
         // Keeps mIsGet current when the friend's received-heart state changes later; mIsGive is
         // copied only once.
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

         // The player's own row has no heart flags and an empty region.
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
             // Reads the sorted medals from the end, so i = 0 takes the largest.
             int medal = mDatas[mDatas.Length - 1 - i];
             foreach (var kid in mRankList)
             {
                 if (kid.mMedal == medal)
                 {
                     kid.mRank = i + 1;
                     mList.Add(kid);
                     // Removing the chosen row keeps a row with an equal medal from being matched
                     // twice. The break must follow at once, because List's enumerator throws if
                     // the loop goes on after the list has changed.
                     mRankList.Remove(kid);
                     break;
                 }
             }
         }

         // Each sorted medal matches one remaining row, so mList ends with every row, in rank
         // order.
         mRankList = mList;
     }

     /// <summary>
     /// Bubble sort in ascending order: each pass carries the largest remaining value to the end,
     /// and a pass without a swap stops the loop. For example, [30,10,20] becomes [10,20,30] in the
     /// first pass, and the second pass finds no swap and stops.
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

     /// <summary>
     /// Called after mFace has been replaced by a picture that finished loading.
     /// </summary>
     public System.Action mActionLoadPicture;
 }

 public class RankInfo
 {
     public RankKid mMyRank;
     public List<RankKid> mRankList = new List<RankKid>();

     public RankInfo()
     {
     }

     public void LoadRankWorld(string rankInfo, string myRank)
     {
         mRankList.Clear();
         mMyRank = GetKidOfString(myRank);
         // Each ';'-separated entry is one row in GetKidOfString's format. The row's position, not
         // its parsed rank, sets mRank.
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
         // If the player is missing from the rows but the server ranked them 100 or better, the
         // rank becomes 101 so it falls below the list. For example, myRank 50 missing from the
         // rows gives 101, while a rank of 250 is kept.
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

     private RankKid GetKidOfString(string kidString)
     {
         RankKid kid = new RankKid();
         // Expects rank,playerId,level,medal,region,name. With fewer than six fields, or a
         // non-numeric value in the first four, this method throws.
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

     public void RequestRankWorld()
     {
         // Once a reply is stored, no further request is sent.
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
         // Only the first Top100 reply is stored. A Friend reply, or any reply that comes after
         // that, changes nothing.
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
