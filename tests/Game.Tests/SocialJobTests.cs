using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The social jobs: mail kept on the device and a system mail's gift claimed, the world and friend
/// ranks, friends' hearts, daily quests with their reward boxes and the achievement points play
/// gives, the daily medal gift, and the rate, share and like rewards. The player's town comes from
/// SC_TOWN and the server's messages through the receive queue; where a panel does the job, the
/// panel's own item does it, with the widgets its prefab would carry (View).
/// </summary>
[Collection("Engine")]
public class SocialJobTests
{
	/// <summary>
	/// A fresh game (nothing saved on the device, the guide done) and the player's town at castle
	/// level 3: a level-3 palace holding 1000 gold and 1000 meat, a stair, 100 crystals, 5 hearts,
	/// and the given SC_TOWN fields.
	/// </summary>
	internal static Town Login(params object[] fields)
	{
		TestGame.Start();
		LocalSaved.Instance.NG = 1000;
		XTable town = TestGame.Message("SC_TOWN", "Level", 1, "NickName", "me", "CastleLevel", 3, "CrystalNumber", 100, "HeartNumber", 5, "PlayerId", 7,
			"Facilities", TestGame.Facility(1, 4, 0, 0, "3/1000*4/1000") + "+" + TestGame.Facility(2, 466, 0, 4, state: 0));
		for (int i = 0; i + 1 < fields.Length; i += 2)
		{
			town[fields[i]] = fields[i + 1];
		}
		return TestGame.Login(town);
	}

	/// <summary>
	/// A panel's item with what its prefab would carry (TestGame.Widgets).
	/// </summary>
	static T View<T>() where T : MonoBehaviour
	{
		return TestGame.Widgets(new GameObject(typeof(T).Name).AddComponent<T>());
	}

	static List<XTable> Sent(string protoName)
	{
		return TestGame.Sent().FindAll(message => message.String("ProtoName") == protoName);
	}

	/// <summary>
	/// A message to the server on a plain connection, its keys short as the game's client sends them,
	/// and the first answer of that name.
	/// </summary>
	static XTable Request(Stream stream, XTable message, string answer)
	{
		XTable wire = new XTable();
		GameApp.ModifyNetKeyCS(ref wire, message);
		byte[] pack = CastleProtocolParser.CreatePckStream(XDataExchange.Lua.GetString(wire));
		stream.Write(pack, 0, pack.Length);
		return Answer(stream, answer);
	}

	/// <summary>
	/// The first message of that name the server sends on a plain connection, its keys long again.
	/// </summary>
	static XTable Answer(Stream stream, string answer)
	{
		BinaryReader reader = new BinaryReader(stream);
		XTable reply;
		do
		{
			int length = reader.ReadInt32();
			reply = TestGame.Messages(BitConverter.GetBytes(length).Concat(reader.ReadBytes(length)).ToArray()).Single();
		}
		while (reply.String("ProtoName") != answer);
		return reply;
	}

	[Fact]
	public void MailIsKeptOnTheDeviceAndASystemMailsGiftIsClaimedOnce()
	{
		Town town = Login();
		TestGame.Receive(TestGame.Message("SC_MAIL", "IdNumber", 1, "Sender", "GM", "Title", "gift", "Gold", 200, "Crystal", 5, "CreateTime", 10));
		TestGame.Receive(TestGame.Message("SC_MAIL", "IdNumber", 2, "Title", "news; 5^2 at 100%"));
		TestGame.Receive(TestGame.Message("SC_DEFENSEMAIL", "IdNumber", 3, "EnemyName", "foe", "DefenseResult", 1, "Gold", 50, "RId", "r3", "Revenge", 1, "Monsters", "1-1001-3"));
		TestGame.Receive(TestGame.Message("SC_ATTACKMAIL", "IdNumber", 4, "EnemyName", "foe", "AttackResult", 1, "Star", 2, "RId", "r4"));
		// A mail the server sends again is neither counted nor kept twice.
		TestGame.Receive(TestGame.Message("SC_MAIL", "IdNumber", 1, "Title", "gift"));
		Assert.Empty(PlayerLoop.Errors);
		Assert.Equal(2, GameApp.MailSystem.mSystemNewMails);

		// The next start reads back what the device keeps.
		LocalSaved.Instance.LoadFile();
		MailSystem kept = new MailSystem();
		kept.Init();
		Assert.Equal(new[] { 1, 2 }, kept.mSystemMails);
		Assert.Equal(new[] { 3 }, kept.mDefenseMails);
		Assert.Equal(new[] { 4 }, kept.mAttackMails);
		Assert.Equal(200, kept.mMails[1].ReceiveGold);
		Assert.Equal("news; 5^2 at 100%", kept.mMails[2].Title);
		Assert.Equal("r3", kept.mMails[3].ReplayId);
		Assert.Equal(1, kept.mMails[3].Revenge);
		Assert.Equal(2, kept.mMails[4].Star);

		// The gift is claimed from the mail's view: granted, told to the server, and the claim button goes.
		int gold = town.GoldStockTotal;
		int crystals = town.CrystalNumber;
		MailSystemInfo view = View<MailSystemInfo>();
		view.InitInfo(GameApp.MailSystem.mMails[1]);
		view.ButtonGet.OnClick();
		Assert.Equal(gold + 200, (int)town.GoldStockTotal);
		Assert.Equal(crystals + 5, (int)town.CrystalNumber);
		Assert.False(view.ButtonGet.gameObject.activeSelf);
		Assert.Equal(1, Sent("CS_RECEIVESYSTEMMAIL").Single().Int("MailId"));
		Assert.Contains((int)ERecordAction.ReceiveRewardSystemMail + ",1", TestGame.Records());

		// Claimed stays claimed after a restart: the mail read back has nothing left to claim.
		LocalSaved.Instance.LoadFile();
		kept = new MailSystem();
		kept.Init();
		MailSystemInfo again = View<MailSystemInfo>();
		again.InitInfo(kept.mMails[1]);
		Assert.False(again.ButtonGet.gameObject.activeSelf);
		Assert.Empty(PlayerLoop.Errors);

		// The admin form (SentMail) sends through the server stand-in: a second account, logged in on
		// a plain connection beside the game, gets the form's mail.
		using (TestGame.StartServer())
		using (TcpClient other = new TcpClient())
		{
			TestGame.Start(registered: false);
			GameApp.GameWorld.SendVerDesc();
			GameApp.AccountSystem.RegistAccount("");
			TestGame.WaitFor(() => GameApp.AccountSystem.IsRegistered());
			other.Connect(IPAddress.Loopback, CommonSettings.Port);
			other.ReceiveTimeout = 5000;
			XTable account = Request(other.GetStream(), TestGame.Message("CS_NEWACCOUNT", "Identifer", "kay"), "SC_NEWACCOUNT");
			Request(other.GetStream(), TestGame.Message("CS_LOGIN", "AccountId", account.Int("AccountId"), "CheckString", account.String("CheckString")), "SC_LOGIN");

			SentMailController form = TestGame.Panel<SentMailController>(EUiPanel.SentMail);
			GameApp.GameGui.OpenUI(EUiPanel.SentMail);
			PlayerLoop.Frame();
			form.Receiver.text = account.String("AccountId");
			form.Title.text = "gift";
			form.Gold.text = "30";
			form.SendName.text = "GM";
			form.ButtonSend.OnClick();
			TestGame.WaitFor(() => ShareBuffer.SendList(ShareBuffer.Operate.GetFirst, null) == null);
			XTable mail = Answer(other.GetStream(), "SC_MAIL");
			Assert.Equal("gift", mail.String("Title"));
			Assert.Equal(30, mail.Int("Gold"));
			Assert.Equal("GM", mail.String("Sender"));
			Assert.NotEqual(0, mail.Int("IdNumber"));
			GameApp.ClientSocket.Dispose();
		}
	}

	[Fact]
	public void TheWorldRankIsAskedOnceAndPlacesThePlayer()
	{
		Login();
		RankSystem rank = GameApp.RankSystem;
		rank.RequestRankWorld();
		Assert.Equal((int)ERankType.Top100, Sent("CS_RANK").Single().Int("RankType"));
		TestGame.Receive(TestGame.Message("SC_RANK", "RankType", (int)ERankType.Top100,
			"RankInfo", "1,11,9,900,r1,ann;2,7,1,500,r1,me;3,12,5,300,r2,bob", "MyRank", "40,7,1,500,r1,me"));
		Assert.Equal(new[] { "ann", "me", "bob" }, rank.mRankTop100Info.mRankList.ConvertAll(kid => kid.mName));
		Assert.Equal(2, rank.mRankTop100Info.mMyRank.mRank);

		// Loaded once: asking again sends nothing, and a later answer changes nothing.
		rank.RequestRankWorld();
		TestGame.Receive(TestGame.Message("SC_RANK", "RankType", (int)ERankType.Top100, "RankInfo", "1,12,5,300,r2,bob", "MyRank", "1,7,1,500,r1,me"));
		Assert.Empty(Sent("CS_RANK"));
		Assert.Equal(3, rank.mRankTop100Info.mRankList.Count);
		Assert.Empty(PlayerLoop.Errors);

		// A player the list leaves out reads as outside it, whatever rank the server gave.
		RankInfo outside = new RankInfo();
		outside.LoadRankWorld("1,11,9,900,r1,ann", "40,7,1,500,r1,me");
		Assert.Equal(101, outside.mMyRank.mRank);
	}

	/// <summary>
	/// Signed out of Facebook, with no friends, nothing is asked, and an answer listing none only tells
	/// the PvE map. Signed in (by the test, on the Facebook stand-in) and logging in from the Rank
	/// panel's friend tab, the player's Facebook profile and friends load once the server knows the
	/// link (SC_FBLOGIN 5), and the friends' ids go out; the tab's invite reaches Facebook.
	/// </summary>
	[Fact]
	public void FriendsAreRankedAndTheirHeartsGivenAndReceivedOnceAndInvited()
	{
		Town town = Login();
		GameApp.FriendSystem.GetFriends();
		Assert.Empty(Sent("CS_FRIENDSINFO"));
		TestGame.Receive(TestGame.Message("SC_FRIENDSINFO", "result", "1000;"));
		Assert.True(PveLevelManager.Instances.InitFriendsInfo);
		Assert.Empty(Sent("CS_GETNOTRECEIVEFRIENDSINFO"));

		RankController rankPanel = TestGame.Panel<RankController>(EUiPanel.Rank);
		GameApp.GameGui.OpenUI(EUiPanel.Rank);
		PlayerLoop.Frame();
		FB.TestSignIn("me", "Me", ("a", "Ann"), ("b", "Bob"));
		rankPanel.FriendLogin.OnClick();
		TestGame.RunUntil(() => !FBController.isConnect);
		Assert.Equal("me", Sent("CS_FBLOGIN").Single().String("FBUserId"));
		TestGame.Receive(TestGame.Message("SC_FBLOGIN", "Result", 5));
		TestGame.RunUntil(() => FBController.mFriends.Count == 2);
		FriendSystem friends = GameApp.FriendSystem;
		XTable friendsInfo = Sent("CS_FRIENDSINFO").Single();
		Assert.Equal("me", friendsInfo.String("myFBId"));
		Assert.Equal("a;b", friendsInfo.String("friendList"));
		XTable friendsInfoReply = TestGame.Message("SC_FRIENDSINFO", "result", "1000;a,11,ann,4,r1,900,1,1;b,12,bob,2,r1,100,");
		TestGame.Receive(friendsInfoReply);
		Assert.Single(Sent("CS_GETNOTRECEIVEFRIENDSINFO"));
		Assert.Equal(new[] { "a", "b" }, friends.mFriends.Keys);
		// The list asked again, as the rank asks it once more: each friend still stands once on the map.
		TestGame.Receive(friendsInfoReply);
		Assert.Single(friends.mLevelDic[LevelTemplate.LevelDic[1][1].TemplateID]);
		// A friend is shown at the level after the last one passed; one with no level at the first.
		Assert.Equal(LevelTemplate.LevelDic[1][1].NextLevel().TemplateID, friends.mFriends["a"].mLevelTemplateId);
		Assert.Equal(LevelTemplate.LevelDic[1][1].TemplateID, friends.mFriends["b"].mLevelTemplateId);
		// The friend rank is built here, most medals first.
		RankFriendInfo rank = GameApp.RankSystem.mRankFriendInfo;
		Assert.Equal(new[] { "a", "b", "me" }, rank.mRankList.ConvertAll(kid => kid.mFBId));
		Assert.Equal(3, rank.mMyRank.mRank);

		// Hearts waiting from friends; an id that is no friend is passed over.
		TestGame.Receive(TestGame.Message("SC_GETNOTRECEIVEFRIENDSINFO", "SenderFB", "a,x"));
		Assert.True(friends.mFriends["a"].mIsReceiveHeart);
		Assert.True(rank.mRankList[0].mIsGet);
		friends.GetHeart("a");
		friends.GetHeart("a");
		Assert.Equal(6, (int)town.HeartNumber);
		XTable receive = Sent("CS_RECEIVEFRIENDHEART").Single();
		Assert.Equal("me", receive.String("RecieverFB"));
		Assert.Equal("a", receive.String("SenderFB"));

		friends.GiveHeart("b");
		Assert.Equal("b", Sent("CS_GIVEFRIENDHEART").Single().String("RecieverFB"));
		Assert.False(friends.mFriends["b"].mIsSendHeart);
		Assert.StartsWith("b,", LocalSaved.Instance.FriendsSend);
		TestGame.Receive(TestGame.Message("SC_GIVEFRIENDHEART", "SenderFB", "b"));
		Assert.True(friends.mFriends["b"].mIsReceiveHeart);

		// The invite's answer, which the game writes to the log, names the friends it went to.
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		rankPanel.FriendIvite.OnClick();
		PlayerLoop.Frame();
		Console.SetOut(console);
		Assert.Contains("\"to\":[\"a\",\"b\"]", log.ToString());
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void DailyQuestsCountPlayTheirBoxesPayOnceAndTheClaimCountsForAnAchievement()
	{
		Town town = Login();
		DailyQuestSystem daily = GameApp.DailyQuestSystem;
		TestGame.Receive(TestGame.Message("SC_DAILYQUESTSEND", "Quests", "1,2,3,4,5,6", "QuestDate", 100, "RefreshTimeLeft", 3600));
		Assert.True(daily.mIsHasQuest);

		// Quest 1 collects gold once, quest 2 trains 5 orcs; other targets count nothing.
		TaskSystem tasks = GameApp.TaskSystem;
		tasks.AddPoint(ETaskType.CollectResource, ETaskCollectResourceType.Meat);
		tasks.AddPoint(ETaskType.TrainingMonster, (int)EMonsterType.Gnoll, 5);
		tasks.AddPoint(ETaskType.CollectResource, ETaskCollectResourceType.Gold);
		tasks.AddPoint(ETaskType.TrainingMonster, (int)EMonsterType.Orc, 3);
		Assert.Equal(1, daily.FinishCount);
		tasks.AddPoint(ETaskType.TrainingMonster, (int)EMonsterType.Orc, 2);
		Assert.Equal(2, daily.FinishCount);
		Assert.Equal(EDailyQuestState.UnGet, daily.Reward_1.State);
		Assert.Equal(EDailyQuestState.UnFinish, daily.Reward_2.State);

		// The boxes' views: the first pays its 500 gold once; the second, not yet earned, offers nothing.
		DailyQuestRewardInfo box1 = View<DailyQuestRewardInfo>();
		DailyQuestRewardInfo box2 = View<DailyQuestRewardInfo>();
		PlayerLoop.Frame();
		box1.InitInfo(daily.Reward_1);
		box2.InitInfo(daily.Reward_2);
		Assert.False(box2.ButtonGet.gameObject.activeSelf);
		int gold = town.GoldStockTotal;
		box1.ButtonGet.OnClick();
		Assert.Equal(gold + 500, (int)town.GoldStockTotal);
		Assert.Equal(EDailyQuestState.WasGet, daily.Reward_1.State);
		Assert.False(box1.ButtonGet.gameObject.activeSelf);
		Assert.Contains((int)ERecordAction.ReceiveRewardDailyQuest + ",1", TestGame.Records());

		// Achievement points through play: the level-3 palace at login, the box for TaskMaster; both go out in the next save.
		AchievementSystem achievements = GameApp.AchievementSystem;
		Assert.Equal(3, achievements.mAchievementPointList[EAchievementType.BetterBetter].mPoint);
		Assert.Equal(1, achievements.mAchievementPointList[EAchievementType.TaskMaster].mPoint);
		Assert.Equal(2, achievements.mUnReceivePoint);
		string[] saved = town.GetTownXTable(false).String("AchievementInfo").Split(';');
		Assert.Contains((int)EAchievementType.BetterBetter + ",3,0", saved);
		Assert.Contains((int)EAchievementType.TaskMaster + ",1,0", saved);

		// The same day's quests again (a restart) keep their progress and the box taken; a new day starts over.
		TestGame.Receive(TestGame.Message("SC_DAILYQUESTSEND", "Quests", "1,2,3,4,5,6", "QuestDate", 100, "RefreshTimeLeft", 3000));
		Assert.Equal(5, daily.DailyQuestList[2].mValue);
		Assert.Equal(EDailyQuestState.WasGet, daily.Reward_1.State);
		TestGame.Receive(TestGame.Message("SC_DAILYQUESTSEND", "Quests", "1,2,3,4,5,6", "QuestDate", 101, "RefreshTimeLeft", 86400));
		Assert.Equal(0, daily.FinishCount);
		Assert.Equal(EDailyQuestState.UnFinish, daily.Reward_1.State);
		// A restart that new day does not bring the old day's progress back.
		TestGame.Receive(TestGame.Message("SC_DAILYQUESTSEND", "Quests", "1,2,3,4,5,6", "QuestDate", 101, "RefreshTimeLeft", 80000));
		Assert.Equal(0, daily.DailyQuestList[2].mValue);
		Assert.Equal(EDailyQuestState.UnFinish, daily.Reward_1.State);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void TheDailyMedalGiftIsClaimedOnce()
	{
		Town town = Login();
		// A gift of nothing is not offered.
		TestGame.Receive(TestGame.Message("SC_DAILYMEDALGIFT", "Gift", "0,0,0", "Medal", 30));
		Assert.Null(GameApp.GameWorld.mDaily);
		TestGame.Receive(TestGame.Message("SC_DAILYMEDALGIFT", "Gift", "100,50,5", "Medal", 30));

		DailyInfo view = View<DailyInfo>();
		PlayerLoop.Frame();
		Assert.True(view.Show(GameApp.GameWorld.mDaily));
		int gold = town.GoldStockTotal;
		int meat = town.MeatStockTotal;
		int crystals = town.CrystalNumber;
		view.ButtonGet.OnClick();
		Assert.Equal(gold + 100, (int)town.GoldStockTotal);
		Assert.Equal(meat + 50, (int)town.MeatStockTotal);
		Assert.Equal(crystals + 5, (int)town.CrystalNumber);
		Assert.Contains(((int)ERecordAction.ReceiveRewardDaily).ToString(), TestGame.Records());
		Assert.False(view.ButtonGet.gameObject.activeSelf);
		Assert.False(View<DailyInfo>().Show(GameApp.GameWorld.mDaily));
		Assert.Empty(PlayerLoop.Errors);
	}

	/// <summary>
	/// Sharing and liking pay a player signed in to Facebook (by the test, on the Facebook stand-in).
	/// </summary>
	[Fact]
	public void TheRateShareAndLikeRewardsArePaidOnce()
	{
		Town town = Login();
		TestGame.Receive(TestGame.Message("SC_GEMTIPSSHOW", "Res", 0));
		Assert.False(GameApp.GameGui.mIsShowRateAward);
		TestGame.Receive(TestGame.Message("SC_GEMTIPSSHOW", "Res", 1));
		Assert.True(GameApp.GameGui.mIsShowRateAward);

		int crystals = town.CrystalNumber;
		WindowRateController never = View<WindowRateController>();
		WindowRateController rate = View<WindowRateController>();
		PlayerLoop.Frame();
		never.ButtonNever.OnClick();
		Assert.Equal(crystals, (int)town.CrystalNumber);
		Assert.True(town.mIsRate);
		rate.ButtonRate.OnClick();
		Assert.Equal(crystals + 10, (int)town.CrystalNumber);
		Assert.Equal(new[] { (int)ERecordAction.Rate + ",0", (int)ERecordAction.Rate + ",1" }, TestGame.Records());

		FB.TestSignIn("me", "Me");
		bool? shared = null;
		GameApp.ActivitiesSystem.Share(EShareType.PalaceUpgrade, string.Empty, result => shared = result);
		TestGame.RunUntil(() => shared != null);
		Assert.True(shared);
		Assert.Equal(crystals + 10 + SocialShareTemplate.GetTemplate((int)EShareType.PalaceUpgrade).Crystal, (int)town.CrystalNumber);

		// The like pays as the page opens, and its view hides so that it cannot be pressed again.
		crystals = town.CrystalNumber;
		LikeMeInfo like = View<LikeMeInfo>();
		PlayerLoop.Frame();
		like.ButtonLike.OnClick();
		Assert.True(town.mIsLike);
		Assert.False(like.gameObject.activeSelf);
		Assert.Equal(crystals + GameWorld.GetFBLikeCrystal(), (int)town.CrystalNumber);
		Assert.Equal(new[] { (int)ERecordAction.BEHAVIOUR_SOCIALSHARE + "," + (int)EShareType.PalaceUpgrade, ((int)ERecordAction.LikeFB).ToString() },
			TestGame.Records().Skip(2));
		Assert.Empty(PlayerLoop.Errors);
	}
}
