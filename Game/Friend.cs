/*
 * Data record for one friend: server-reported player fields, the linked FBPlayer, the level shown,
 * and heart-gift flags with a callback.
 */
using System;

public class Friend
{
    public string mFBid;
    public int mMedal;
    public FBPlayer mPlayer;//FB玩家
    public int mLevelTemplateId;//该玩家所在关卡的templateId

    public bool mIsSendHeart;//是否能赠送心
    public bool mIsReceiveHeart;//是否可领取心
    public Action mActionReceiveHeart;//收到心回调


    public int mPlayerId;
    public string mPlayerName;
    public int mLevel;
    public string mRegionName;
}
