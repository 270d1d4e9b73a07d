/*
 * Manages social-network friends who also play, and the heart gifts between them. GetFriends sends
 * the friend id list to the server. OnSC_FriendsInfo parses the reply into mFriends, groups
 * friends by level in mLevelDic, and then asks which friends have sent hearts. Heart flags are set
 * by the two server handlers and cleared by GetHeart and GiveHeart. The time of each gift is kept
 * in SendTime and persisted, so IsCanSend can compare it with the server's refresh time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendSystem : KernelSystem
{
    /// <summary>
    /// Server time taken from the head of the friends reply; a gift recorded before it may be sent
    /// again.
    /// </summary>
    public int UpdateTime;
    public Dictionary<string, Friend> mFriends = new Dictionary<string, Friend>();//所有玩过游戏且为自己好友的玩家信息
    /// <summary>
    /// Friends grouped by the level template id they are shown at.
    /// </summary>
    public Dictionary<int, List<Friend>> mLevelDic = new Dictionary<int, List<Friend>>();
    /// <summary>
    /// Last gift time per friend id, loaded from and saved to LocalSaved.FriendsSend as
    /// "id,time;id,time".
    /// </summary>
    Dictionary<string, int> SendTime = new Dictionary<string, int>();
    bool CallOnce = true;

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
    /// 在游戏开始前 向服务器发送 获得好友的信息  
    /// </summary>
    public void GetFriends()
    {
        //将好友信息整合 发送给服务器
        string friendsString = string.Empty;
        // Ids are joined with ';' and the trailing separator is dropped; with no friends, no
        // message is sent.
        foreach (var newfbPlayer in FBController.mFriends.Values)
        {
            friendsString = friendsString + newfbPlayer.mFBId + ";";
        }
        if (friendsString.Length > 0)
        {
            friendsString = friendsString.Substring(0, friendsString.Length - 1);

            XTable msg = new XTable();
            msg["ProtoName"] = "CS_FRIENDSINFO";
            msg["myFBId"] = FB.UserId;
            msg["friendList"] = friendsString;
            GameApp.SendServerXtable(msg);
        }
    }

    /// <summary>
    /// 服务器返回 玩家的朋友以及信息  
    /// </summary>
    public void OnSC_FriendsInfo(XTable msg)
    {
        string infoes = msg.String("result");
        if (infoes.Length == 0)
        {
            return;
        }
        // Send times must be loaded before IsCanSend runs for each friend below.
        InitSendInfoes(LocalSaved.Instance.FriendsSend);
        //服务器的时间，能否赠送心，能否领取好友心判断的依据
        string[] entries = infoes.Split(';');
        // The reply is "time;friend;friend...", and each friend is
        // "fbid,playerId,name,level,region,medal,levelId[,levelTemplate]".
        UpdateTime = int.Parse(entries[0]);

        if (entries[1].Length > 0)
        {
            for (int i = 1; i < entries.Length; i++)
            {
                if (entries[i].Length > 0)
                {
                    string[] fields = entries[i].Split(',');

                    var fbid = fields[0];
                    var id = int.Parse(fields[1]);
                    var name = fields[2];
                    var level = int.Parse(fields[3]);
                    var regionname = fields[4];
                    var medal = int.Parse(fields[5]);
                    int levelId = 1;
                    int levelTemplateId = 1;
                    // An empty levelId places the friend at LevelDic[1][1]. With an eighth field,
                    // the friend goes to the level after the one recorded; otherwise to entry 1
                    // under levelId.
                    if (fields[6].Length != 0)
                    {
                        levelId = int.Parse(fields[6]);
                        if (fields.Length >= 8)
                        {
                            int.TryParse(fields[7], out levelTemplateId);
                            levelTemplateId = LevelTemplate.LevelDic[levelId][levelTemplateId].NextLevel().TemplateID;

                        }
                        else
                        {
                            levelTemplateId = LevelTemplate.LevelDic[levelId][1].TemplateID;
                        }
                    }
                    else
                    {
                        levelTemplateId = LevelTemplate.LevelDic[1][1].TemplateID;
                    }


                    var friend = new Friend();

                    friend.mFBid = fbid;
                    friend.mPlayerId = id;
                    friend.mPlayerName = GameWorld.NameTransform(name);
                    friend.mLevel = level;
                    friend.mRegionName = regionname;
                    friend.mMedal = medal;

                    // The fbid must be a key of FBController.mFriends, which GetFriends sent; the
                    // picture download starts with a null argument.
                    friend.mPlayer = FBController.mFriends[fbid];
                    FBController.mFriends[fbid].DownLoadPicture(null);

                    friend.mLevelTemplateId = levelTemplateId;

                    friend.mIsSendHeart = IsCanSend(fbid);
                    friend.mIsReceiveHeart = false;

                    // A repeated id keeps the first entry and is not added to the level list
                    // again.
                    if (mFriends.ContainsKey(fbid))
                    {
                        continue;
                    }
                    mFriends.Add(fbid, friend);


                    // The level list is created on first use.
                    if (!mLevelDic.ContainsKey(friend.mLevelTemplateId))
                    {
                        mLevelDic.Add(friend.mLevelTemplateId, new List<Friend>());
                    }
                    mLevelDic[friend.mLevelTemplateId].Add(friend);
                }
            }

            if (GameApp.RankSystem.mRankFriendInfo == null)
            {
                GameApp.RankSystem.mRankFriendInfo = new RankFriendInfo();
            }

            GameApp.RankSystem.mRankFriendInfo.LoadRankFriend();


            //如果有好友  判断能否领取好友心
            GetCanReceiveHeart();
        }

        // Set once, on the first reply that gets past the empty check, even if that reply lists no
        // friends.
        if (CallOnce)
        {
            PveLevelManager.Instances.InitFriendsInfo = true;
            CallOnce = false;
        }

    }


    /// <summary>
    /// 获得哪位玩家赠送了心
    /// </summary>
    public void GetCanReceiveHeart()
    {
        XTable msg = new XTable();
        msg["ProtoName"] = "CS_GETNOTRECEIVEFRIENDSINFO";
        GameApp.SendServerXtable(msg);
    }

    //返回可领取的历史信息，并修改
    /// <summary>
    /// 写入哪位玩家赠送了心
    /// </summary>
    public void OnSC_GetNotReceiveFriendsInfo(XTable msg)
    {
        if (msg == null)
        {
            return;
        }

        // SenderFB is a comma-separated id list. Ids not in mFriends are skipped, and each friend
        // found must have mActionReceiveHeart assigned, since it is invoked directly.
        string tmp = msg.String("SenderFB");

        string[] friendFBIds = tmp.Split(',');

        foreach (var fbid in friendFBIds)
        {
            if (mFriends.ContainsKey(fbid))
            {
                mFriends[fbid].mIsReceiveHeart = true;
                mFriends[fbid].mActionReceiveHeart();
            }
        }
    }

    //领取好友的心
    /// <summary>
    /// 领取某位玩家赠送的心
    /// </summary>
    public void GetHeart(string friendFBId)
    {
        // The flag is cleared before the heart is added, so a second call for the same friend does
        // nothing until the server flags it again.
        if (mFriends.ContainsKey(friendFBId) && mFriends[friendFBId].mIsReceiveHeart)
        {
            //领取心的效果
            mFriends[friendFBId].mIsReceiveHeart = false;
            GameApp.GameWorld.PlayerTown.AddHeart(1, true);

            XTable msg = new XTable();
            msg["ProtoName"] = "CS_RECEIVEFRIENDHEART";
            msg["RecieverFB"] = FBController.mMe.mFBId;
            msg["SenderFB"] = friendFBId;
            GameApp.SendServerXtable(msg);

        }
    }



    //赠送心
    public void GiveHeart(string friendFBId)
    {
        // friendFBId must be in mFriends. The gift time uses the local GameSystemTime and is saved
        // at once, so IsCanSend stays false until the server's UpdateTime exceeds it.
        mFriends[friendFBId].mIsSendHeart = false;
        XTable msg = new XTable();
        msg["ProtoName"] = "CS_GIVEFRIENDHEART";
        msg["SenderFB"] = FBController.mMe.mFBId;
        msg["RecieverFB"] = friendFBId;
        GameApp.SendServerXtable(msg);

        if (!SendTime.ContainsKey(friendFBId))
        {
            SendTime.Add(friendFBId, GameApp.GameSystemTime);
        }
        else
        {
            SendTime[friendFBId] = GameApp.GameSystemTime;
        }
        SaveSendInfoes();

    }

    //服务器返回 哪位玩家赠送了心
    public void OnSC_GiveFriendHeart(XTable msg)
    {
        if (msg == null)
        {
            return;
        }
        string fbid = msg.String("SenderFB");
        // Like the batch handler, a sender not in mFriends is skipped.
        if (mFriends.ContainsKey(fbid))
        {
            mFriends[fbid].mIsReceiveHeart = true;
            mFriends[fbid].mActionReceiveHeart();
        }
    }


    //判断能否赠送心
    bool IsCanSend(string friendId)
    {
        // Example: a last gift at 100 with UpdateTime 150 allows sending, while a last gift at 200
        // does not. A friend never gifted can always be sent to.
        if (SendTime.ContainsKey(friendId))
        {
            if (SendTime[friendId] < UpdateTime)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    void InitSendInfoes(string sendInfo)
    {
        // An empty string returns before clearing, so existing entries stay; every entry must be
        // "id,time".
        if (sendInfo.Length == 0)
        {
            return;
        }
        SendTime.Clear();
        string[] friends = sendInfo.Split(';');
        foreach (string info in friends)
        {
            string[] each = info.Split(',');
            SendTime.Add(each[0], int.Parse(each[1]));
        }
    }

    void SaveSendInfoes()
    {
        string send = string.Empty;
        foreach (var item in SendTime.Keys)
        {
            send = send + item + "," + SendTime[item] + ";";
        }
        // Only the trailing ';' is removed; with no entries, an empty string is saved.
        if (send.Length > 0)
        {
            send = send.Substring(0, send.Length - 1);
        }
        LocalSaved.Instance.FriendsSend = send;
        LocalSaved.Instance.SavedFile();
    }
}
