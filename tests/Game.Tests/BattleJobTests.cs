extern alias server;

using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle jobs as the panels start them: a PvE level, the castle event, a PvP search, revenge and
/// visits go through the Curtain panel's loading (a scene object here, with the Alert panel whose tips
/// stay to be read), the fight through the battle system, and its end into the town as the battle's
/// end panel settles it. The server is played by the test.
/// </summary>
[Collection("Engine")]
public class BattleJobTests
{
	const int PlayerId = 100;
	const int EnemyId = 200;

	/// <summary>
	/// The player's town: a level 2 palace (so the guide only hides its talk), Duke on his throne, a magic
	/// room with its four points, ten orcs and a goblin; level 1-2 of the campaign won with one star.
	/// </summary>
	internal static Town Login(int gold)
	{
		TestGame.Start();
		Panels();
		return TestGame.Login(TestGame.Message("SC_TOWN", "Level", 1, "NickName", "player", "CastleLevel", 2, "PlayerId", PlayerId,
			"Medal", 100, "HeartNumber", 5, "CrystalNumber", 100, "PveInfoes", "1,2+1,2,1", "Monsters", (int)EMonsterType.Orc + "/10*" + (int)EMonsterType.Goblin + "/1",
			"Heroes", "2001/0//100/0/0/0/0/0/0", "Facilities", Facilities(TestGame.Facility(1, 3, 3, 0, "3/" + gold + "*4/1000"), TestGame.Facility(7, 233, 1, 1, hero: 2001), TestGame.Facility(8, 170, 1, 2, points: 4))));
	}

	/// <summary>
	/// Another player's town as the server sends it: a level 1 palace holding 1000 gold and 1000 meat.
	/// </summary>
	static XTable Town(string protoName, string nickName, int playerId)
	{
		return TestGame.Message(protoName, "Level", 1, "NickName", nickName, "CastleLevel", 1, "PlayerId", playerId, "Medal", 100,
			"Facilities", Facilities(TestGame.Facility(1, 2, 0, 1, "3/1000*4/1000")));
	}

	static string Facilities(params string[] buildings)
	{
		return string.Join("+", buildings.Concat(new[] { TestGame.Facility(2, 466, 0, 0), TestGame.Facility(4, 466, 1, 4), TestGame.Facility(5, 466, 2, 0), TestGame.Facility(6, 466, 3, 4) }));
	}

	/// <summary>
	/// The main scene's panels these jobs use: the Alert (closed, so its tips stay) and the Curtain;
	/// and the PvE map's level root and camera, which the curtain hides.
	/// </summary>
	static void Panels()
	{
		TestGame.Panel<CurtainController>(EUiPanel.Curtain).gameObject.AddComponent<Animation>();
		PveLevelManager.Instances.PveLevel = new GameObject("PveLevel");
		PveLevelManager.Instances.MainCamera = Camera.main;
	}

	static string[] Tips()
	{
		return TestGame.Panel(EUiPanel.Alert).GetComponentsInChildren<UILabel>(true).Select(label => label.text).Where(text => text.Length > 0).ToArray();
	}

	internal static void Curtain(NextScene scene, params object[] attributes)
	{
		XTable attribute = TestGame.Message("Curtain", attributes);
		attribute["BattleType"] = (int)scene;
		GameApp.GameGui.OpenUI(EUiPanel.Curtain, attribute);
	}

	static bool IsCurtainOpen
	{
		get { return GameApp.GameGui.IsOpenUi(EUiPanel.Curtain); }
	}

	/// <summary>
	/// The message of that name the game sent once the curtain asked for it.
	/// </summary>
	static XTable SentOnce(string protoName)
	{
		List<XTable> sent = new List<XTable>();
		TestGame.RunUntil(() => { sent.AddRange(TestGame.Sent()); return sent.Any(m => m.String("ProtoName") == protoName); });
		return sent.Single(m => m.String("ProtoName") == protoName);
	}

	/// <summary>
	/// The player's dialog "no opponent" (or "event over") confirmed: it tells the curtain so.
	/// </summary>
	static void ConfirmSearchFailed()
	{
		GameApp.GameGui.SendPanelMessage(EUiPanel.Curtain, TestGame.Message("Curtain", "SearchRes", 1));
		TestGame.RunUntil(() => !IsCurtainOpen);
	}

	/// <summary>
	/// Sends an orc, with the victory clip of its model: chosen as the Combat panel's icon chooses it, and
	/// put down by a tap on the home base, left of the town.
	/// </summary>
	internal static void SendOrc()
	{
		GameApp.BattleSystem.Assist.SetChoseCombatUnit(ECombatUnitType.Monster, MonsterTemplate.GetTemplate(1001), null);
		int count = Monster.Instances.Count;
		TestGame.Tap(new Vector3(-30f, 10f, 0f));
		Assert.Equal(count + 1, Monster.Instances.Count);
		Assert.Equal(1001, Monster.Instances.Last().Template.TemplateID);
		Monster.Instances.Last().animation.AddClip(new AnimationClip(), "Victory");
	}

	/// <summary>
	/// Sends orcs until the enemy palace falls, then settles the end as the battle's end panel does.
	/// </summary>
	static BattleSettlement Win(Town player, int orcs)
	{
		TestGame.RunUntil(() => !IsCurtainOpen);
		BattleSettlement settlement = player.BattleSettlement;
		for (int i = 0; i < orcs; i++)
		{
			SendOrc();
			PlayerLoop.Run(5);
		}
		TestGame.RunUntil(() => GameApp.BattleSystem.CurrentStage.Name == BattleStageNames.Finish, 3000);
		Assert.True(GameApp.BattleSystem.IsEnemyPalaceDestroyed);
		player.EndForBattle();
		return settlement;
	}

	[Fact]
	public void PveLevelWonWithMoreStarsRaisesProgressAndPaysItsNewTiers()
	{
		Town player = Login(1000);
		player.mNpcManager.InitBattle(3);
		Curtain(NextScene.BattleNpc, "TemplateId", 3);
		TestGame.RunUntil(() => GameApp.BattleSystem.CurrentStage != null);
		Town castle = GameApp.GameWorld.CurrentTown;
		Assert.Equal("NPCCastle_1", castle.NickName);
		Assert.Equal(4, (int)player.HeartNumber);

		// The first orc's first blow on the gold mine: its damage less the mine's defence.
		AttackTarget mine = castle.Facilities.Values.First(f => f.FacilityTemplate.TemplateID == 23).GameObject.GetComponent<AttackTarget>();
		mine.PhysicalDefense = 4;
		BattleSettlement settlement = player.BattleSettlement;
		// A lightning storm, chosen as the Combat panel's icon chooses it and aimed by a tap on the mine's
		// room, takes one of the magic room's four points and strikes the mine in both its rings, each for
		// the spell's PvE damage.
		MagicTemplate lightning = MagicTemplate.GetTemplate(11);
		GameApp.BattleSystem.Assist.SetChoseCombatUnit(ECombatUnitType.Magic, null, lightning);
		TestGame.Tap(mine.transform.position + new Vector3(5f, 7f, 0f));
		Assert.Equal(3, (int)player.MagicRoom.PointNumber);
		TestGame.RunUntil(() => mine.Health < 500);
		Assert.Equal(500 - 2 * lightning.Pvedamage, mine.Health);
		SendOrc();
		TestGame.RunUntil(() => mine.Health < 300);
		Assert.Equal(300 - (MonsterTemplate.GetTemplate(1001).Damage - 4), mine.Health);

		Win(player, 7);
		Assert.Equal(3, settlement.StarGrade);
		// The mines' stock whole, a fifth of the palace's 500 and of the storage's 300.
		Assert.Equal(200 + 100 + 60, (int)settlement.AcquireGold);
		// From one star to three: the second tier (100 gold, 100 meat) and the third (5 crystals).
		Assert.Equal(3, player.mNpcManager.GetStar(1, 2));
		Assert.Equal("1,2+++0", player.GetTownXTable(false).String("PveInfoes"));
		Assert.Equal(1100, (int)player.GoldStockTotal);
		Assert.Equal(105, (int)player.CrystalNumber);
		Assert.Equal(2, player.Monsters[EMonsterType.Orc]);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void PvpSearchPaysGoldThenFindsAnEnemyOrNoneAndWithoutGoldSendsNothing()
	{
		Town player = Login(250);
		Curtain(NextScene.BattleMatch);
		Assert.Equal(0, SentOnce("CS_SEARCHENEMY").Int("Arg"));
		Assert.Equal(150, (int)player.GoldStockTotal);
		TestGame.Receive(Town("SC_SEARCHENEMY", "enemy", EnemyId));
		TestGame.RunUntil(() => !IsCurtainOpen);
		Assert.Equal("enemy", GameApp.GameWorld.CurrentTown.NickName);
		Assert.Equal(EBattleType.Online, player.BattleSettlement.BattleType);

		// "Next": the battle not begun is left, and this time there is nobody.
		Curtain(NextScene.BattleMatch);
		SentOnce("CS_SEARCHENEMY");
		TestGame.Receive(TestGame.Message("SC_SEARCHENEMY", "ErrorCode", -1));
		ConfirmSearchFailed();
		Assert.Same(player, GameApp.GameWorld.CurrentTown);
		Assert.Equal(50, (int)player.GoldStockTotal);

		// 50 gold cannot pay for a search: nothing is asked of the server.
		GameApp.GameWorld.SearchEnemy();
		PlayerLoop.Frame();
		Assert.Empty(TestGame.Sent());
		Assert.Equal(50, (int)player.GoldStockTotal);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void RevengeFromADefenceMailIsFoughtAndItsEndSettledAndSent()
	{
		Town player = Login(1000);
		TestGame.Receive(TestGame.Message("SC_DEFENSEMAIL", "IdNumber", 1, "EnemyId", EnemyId, "EnemyName", "enemy", "RId", "r1", "Revenge", 1, "Monsters", ""));
		Mail mail = GameApp.MailSystem.mMails[1];
		GameApp.GameWorld.RequestRevenge(mail.EnemyId, mail.ReplayId);
		XTable request = TestGame.Sent().Single();
		Assert.Equal("CS_REVENGE", request.String("ProtoName"));
		Assert.Equal(EnemyId, request.Int("IdNumber"));
		Assert.Equal("r1", request.String("Rid"));

		// Refusals: revenged already, the enemy online, or busy.
		foreach (int fail in new[] { 1, 2, 3 })
		{
			TestGame.Receive(TestGame.Message("SC_REVENGE", "Fail", fail));
		}
		Assert.Equal(new[] { "AlreadyRevenge", "EnemyOnline", "EnemyPruducting" }, Tips());
		Assert.Null(GameApp.BattleSystem.CurrentStage);

		using (server::GameServer.Server web = new server::GameServer.Server(0, 5500))
		{
			web.Start();
			// The fight's panel, whose unit icons are toggles in its prefab, saves the fight as it goes.
			CombatController combat = TestGame.Panel<CombatController>(EUiPanel.Combat);
			combat.CombatButtonIconModel.gameObject.AddComponent<UIToggle>();
			combat.CombatButtonHeroIconModel.gameObject.AddComponent<UIToggle>();
			XTable town = Town("SC_REVENGE", "enemy", EnemyId);
			town["RevengeId"] = "r1";
			TestGame.Receive(town);
			BattleSettlement settlement = Win(player, 8);

			// Two orcs stay home; a fifth of the palace's gold and meat; the medals of three stars
			// against an equal player; Duke's experience from HeroGetExp(2, 1, 3).
			Assert.Equal(2, player.Monsters[EMonsterType.Orc]);
			Assert.Equal(1200, (int)player.GoldStockTotal);
			Assert.Equal(1200, (int)player.MeatStockTotal);
			Assert.Equal(124, (int)player.Medal);
			Assert.Equal(15, (int)player.Heroes[EHeroType.Duke].mExperience);
			Assert.Equal(0, mail.Revenge);

			// The first part save, 5 s into the fight, tells the defender's remaining soldiers: with
			// no sentry room, none.
			List<XTable> sent = TestGame.Sent();
			XTable part = sent.First(m => m.String("ProtoName") == "CS_SAVEREPLAYPART");
			Assert.True(part.Contains("SurplusArmy"));
			Assert.Equal("", part.String("SurplusArmy"));
			XTable result = sent.Single(m => m.String("ProtoName") == "CS_SAVEREPLAY");
			Assert.Equal(PlayerId, result.Int("AId"));
			Assert.Equal(EnemyId, result.Int("DId"));
			Assert.Equal(3, result.Int("AttackStar"));
			Assert.Equal(200, result.Int("GGold"));
			Assert.Equal(24, result.Int("AGMedal"));
			Assert.Equal("r1", result.String("RevengeId"));
			Assert.Equal("", result.String("RInfo"));

			// The recording goes up over HTTP under the replay's id.
			string replay = "-1";
			using (HttpClient http = new HttpClient())
			{
				TestGame.RunUntil(() =>
				{
					replay = http.GetStringAsync("http://127.0.0.1:5500/replay/download?Id=" + result.String("RId")).Result;
					return replay != "-1";
				}, 100);
			}
			Assert.StartsWith(GameApp.BattleSystem.Recorder.RecordVersion, XDataExchange.Lua.GetTable(replay).String("RInfo"));
		}
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void CastleEventIsOverOrItsLevelWonPaysItsRewardAndMovesOn()
	{
		Town player = Login(1000);
		TestGame.Receive(TestGame.Message("SC_STARTCHALLENGE", "StartTime", GameApp.GameSystemTime - 100, "CurrStar", 0, "CurrLevel", 1, "MaxLevel", 3));
		CastleIntrude intrude = GameApp.ActivitiesSystem.CastleIntrude;
		Assert.True(intrude.mIsOpen);
		Assert.InRange(intrude.mRemainingTime, 86290, 86300);

		Curtain(NextScene.CastleIntrude);
		SentOnce("CS_CHALLENGE");
		TestGame.Receive(TestGame.Message("SC_CHALLENGE", "ErrorCode", 1));
		ConfirmSearchFailed();
		Assert.Same(player, GameApp.GameWorld.CurrentTown);
		Assert.Equal(5, (int)player.HeartNumber);

		Curtain(NextScene.CastleIntrude);
		SentOnce("CS_CHALLENGE");
		TestGame.Receive(Town("SC_CHALLENGE", "castle", 0));
		Win(player, 8);
		// A heart spent; level 1's three tiers: 100 gold, 100 meat, 1 crystal; on to level 2.
		Assert.Equal(4, (int)player.HeartNumber);
		Assert.Equal(1100, (int)player.GoldStockTotal);
		Assert.Equal(101, (int)player.CrystalNumber);
		Assert.Equal(2, intrude.mCurrentLevel);
		Assert.Equal(0, intrude.mCurrentStar);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void VisitsShowAFriendsAndAStrangersTownThenHome()
	{
		Town player = Login(1000);
		GameApp.GameWorld.RequestVisitFriend(300, "r1");
		Assert.Equal(300, TestGame.Sent().Single(m => m.String("ProtoName") == "CS_VISITFRIEND").Int("IdNumber"));
		TestGame.Receive(Town("SC_VISITFRIEND", "friend", 300));
		Assert.Equal("friend", GameApp.GameWorld.CurrentTown.NickName);

		// A rank row's Visit button.
		Curtain(NextScene.Visit, "PlayerId", 400, "RegionName", "r2", "VisitType", EVisitType.Personal);
		XTable request = SentOnce("CS_VISITSTRANGER");
		Assert.Equal(400, request.Int("IdNumber"));
		Assert.Equal("r2", request.String("RegionName"));
		TestGame.Receive(Town("SC_VISITSTRANGER", "stranger", 400));
		TestGame.RunUntil(() => !IsCurtainOpen);
		Assert.Equal("stranger", GameApp.GameWorld.CurrentTown.NickName);

		Curtain(NextScene.VisitToMain);
		TestGame.RunUntil(() => !IsCurtainOpen);
		Assert.Same(player, GameApp.GameWorld.CurrentTown);
		Assert.Empty(PlayerLoop.Errors);
	}
}
