using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The town jobs: build, move, upgrade, finish now, cancel, collect from the mines, buy gold and meat
/// with crystals, buy a shield. The town comes from SC_TOWN, the buildings are tapped and dragged with
/// the pointer and driven the way their panels drive them, the confirm windows are the game's own
/// panels, clicked, and time passes on the engine's clock. What the jobs log goes out in the next CS_TOWN.
/// </summary>
[Collection("Engine")]
public class TownJobTests
{
	const int Palace = 1;
	const int GoldMine = 8;
	const int MeatMine = 10;

	/// <summary>
	/// A player with an account and a town past the guide: palace level 1 holding the given gold and
	/// meat (1500 of each at most), stairs, one worker hut, a barracks, an autoballista, a gold mine and
	/// a meat mine holding what they are given.
	/// </summary>
	static Town Login(int crystals, string palace, string goldMine = "", string meatMine = "")
	{
		TestGame.Start();
		LocalSaved.Instance.NG = 1000;
		Panels();
		Town town = TestGame.Login(TestGame.Message("SC_TOWN", "Level", 1, "NickName", "player", "CastleLevel", 1, "CastleStyle", "0,1", "CrystalNumber", crystals,
			"Facilities", string.Join("+", TestGame.Facility(Palace, 2, 3, 0, palace), TestGame.Facility(2, 466, 0, 0, state: 0), TestGame.Facility(4, 466, 1, 4, state: 0),
				TestGame.Facility(5, 466, 2, 0, state: 0), TestGame.Facility(6, 466, 3, 4, state: 0), TestGame.Facility(7, 107, 1, 1), TestGame.Facility(11, 128, 2, 1),
				TestGame.Facility(12, 296, 2, 3), TestGame.Facility(GoldMine, 23, 0, 1, goldMine), TestGame.Facility(MeatMine, 44, 0, 3, meatMine))));
		PlayerLoop.Frame();
		return town;
	}

	/// <summary>
	/// The panels of the main scene that these jobs go through, closed, as their prefabs carry them.
	/// </summary>
	static void Panels()
	{
		TestGame.Panel<WindowUseCrystalController>(EUiPanel.WindowUseCrystal);
		TestGame.Panel<WindowTwoButtonController>(EUiPanel.WindowTwoButton);
		TestGame.Panel<ShopShieldController>(EUiPanel.ShopShield);
		// The menu's gold and meat icons, where the collected coins fly.
		Transform topRight = new GameObject("TopRight").transform;
		topRight.parent = TestGame.Panel<MainMenuController>(EUiPanel.MainMenu).transform;
		foreach (string resource in new[] { "Gold", "Meat" })
		{
			Transform icon = new GameObject(resource).transform;
			icon.parent = topRight;
			new GameObject("Sprite").transform.parent = icon;
		}
	}

	/// <summary>
	/// A tap on the building, which selects it and opens its functions.
	/// </summary>
	static Building Select(Building building)
	{
		TestGame.Tap(building.GetFacilityCenterPostion());
		Assert.Same(building, GameApp.GameGui.ChoisedFacility);
		return building;
	}

	/// <summary>
	/// The middle of a room, where a one-room building stands.
	/// </summary>
	static Vector3 Middle(Town town, int row, int column)
	{
		return town.GetRoomByLocation(row, column).Position + new Vector3(5f, 7f, 0f);
	}

	static Building Find(Town town, int template)
	{
		return (Building)town.Facilities.Values.SingleOrDefault(f => f.FacilityTemplate.TemplateID == template);
	}

	[Fact]
	public void BuildingTakesTheFreeWorkerOrCrystalsForAHutAndStandsWhenItsTimeIsUp()
	{
		Town town = Login(100, "3/1000*4/1000");
		// A preview put down and taken back (BuildOKorNo's No) leaves the town as it was.
		town.CreateVirtualBuilding(BuildTemplate.GetTemplate(4));
		town.CancelBuild();
		Assert.Null(GameApp.GameGui.ChoisedFacility);
		Assert.Equal(10, town.Facilities.Count);

		// A gold storage, dragged from the first free room to one on the top floor, costs its 200 meat and
		// the only worker.
		town.CreateVirtualBuilding(BuildTemplate.GetTemplate(4));
		TestGame.Drag(Middle(town, 0, 2), Middle(town, 3, 2));
		town.ConfirmBuild();
		Building storage = Find(town, 85);
		Assert.Equal((3, 2), (storage.LocationRows, storage.LocationColumns));
		Assert.Equal(EBuildingState.Upgrade, storage.BuildingState);
		Assert.Equal(800, (int)town.MeatStockTotal);
		Assert.Equal(0, (int)town.WorkerNumber);

		// With no free worker a meat storage is not built.
		town.CreateVirtualBuilding(BuildTemplate.GetTemplate(3));
		town.ConfirmBuild();
		town.CancelBuild();
		Assert.Null(Find(town, 64));
		Assert.Equal(1000, (int)town.GoldStockTotal);

		// A worker hut needs none: Lua WorkerHurtCrystal prices it at 1 hut × 50 crystals.
		town.CreateVirtualBuilding(BuildTemplate.GetTemplate(5));
		town.ConfirmBuild();
		Building hut = Find(town, 106);
		Assert.Equal(50, (int)town.CrystalNumber);
		XTable save = TestGame.Save();
		Assert.Equal("2,85;2,106", save.String("RecordAction"));
		Assert.Equal(50, save.Int("CrystalNumber"));
		Assert.Contains("~85~", save.String("Facilities"));
		Assert.Contains("~106~", save.String("Facilities"));

		// The gold mine, tapped, is dragged to a free room and stays; dragged onto the hut's room, it goes
		// back at the next tap.
		Building goldMine = Select((Building)town.GetFacilityByID(GoldMine));
		TestGame.Drag(Middle(town, 0, 1), Middle(town, 1, 2));
		TestGame.Drag(Middle(town, 1, 2), Middle(town, 1, 1));
		TestGame.Tap(Middle(town, 1, 3));
		Assert.Equal((1, 2), (goldMine.LocationRows, goldMine.LocationColumns));
		Assert.Equal(town.GetRoomByLocation(1, 2).Position.x, goldMine.GameObject.transform.position.x);

		PlayerLoop.PassRealtime(10);
		PlayerLoop.Run(20);
		Assert.Equal(86, storage.FacilityTemplate.TemplateID);
		Assert.Equal(1500 + 2000, (int)town.GoldMax);
		Assert.Equal(107, hut.FacilityTemplate.TemplateID);
		Assert.Equal(2, (int)town.WorkerNumber);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void UpgradesFinishForCrystalsOrInTimeAndACancelGivesHalfBack()
	{
		Town town = Login(100, "3/1500*4/1000");
		// BuildingInfo's Upgrade on the gold mine: 300 meat; the Builder's finish-now price for its
		// 60 s is GameWorld.TimeCostCrystal's 1 crystal.
		Building goldMine = Select((Building)town.GetFacilityByID(GoldMine));
		town.StartUpGradeBuilding(goldMine);
		Assert.Equal(700, (int)town.MeatStockTotal);
		town.FinishWorkeNow(GameWorld.TimeCostCrystal(goldMine.GetFinishUpgradeLeftTime()), goldMine);
		Assert.Equal(24, goldMine.FacilityTemplate.TemplateID);
		Assert.Equal(99, (int)town.CrystalNumber);

		// The palace's upgrade, cancelled in its confirm window, gives back half its 1000 gold.
		Building palace = Select((Building)town.GetFacilityByID(Palace));
		town.StartUpGradeBuilding(palace);
		Assert.Equal(500, (int)town.GoldStockTotal);
		town.CancelGradeBuilding(Select(palace));
		TestGame.Yes(EUiPanel.WindowTwoButton);
		Assert.Equal(1000, (int)town.GoldStockTotal);
		Assert.Equal(EBuildingState.Free, palace.BuildingState);
		Assert.Equal(2, palace.FacilityTemplate.TemplateID);

		// A gold storage cancelled while it is first built goes, with half of its 200 meat.
		town.CreateVirtualBuilding(BuildTemplate.GetTemplate(4));
		town.ConfirmBuild();
		Building storage = Find(town, 85);
		town.CancelGradeBuilding(Select(storage));
		TestGame.Yes(EUiPanel.WindowTwoButton);
		Assert.Null(Find(town, 85));
		Assert.Equal(600, (int)town.MeatStockTotal);
		Assert.Equal(1, (int)town.WorkerNumber);
		Assert.Equal("2,23;6,60,1,23;2,2;4,2;2,85;5,85," + storage.FacilityId, TestGame.Save().String("RecordAction"));

		// The palace upgraded again and left to its 120 s: castle level 2, a floor more with its
		// stair, and the new buildings it allows marked new.
		town.StartUpGradeBuilding(Select(palace));
		PlayerLoop.PassRealtime(120);
		PlayerLoop.Run(20);
		Assert.Equal(3, palace.FacilityTemplate.TemplateID);
		Assert.Equal(5, town.RowsNumber);
		Assert.NotNull(town.GetRoomByLocation(4, 0));
		Assert.True(town.NewValue > 0);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void MinesProduceAndCollectIntoTheStoresKeepingWhatDoesNotFit()
	{
		Town town = Login(100, "3/1200*4/1000", "3/400", "4/200");
		Mine goldMine = (Mine)town.GetFacilityByID(GoldMine);
		Mine meatMine = (Mine)town.GetFacilityByID(MeatMine);
		// The stores hold 1500: 300 of the gold fits, 100 stays in the mine.
		goldMine.Collect();
		meatMine.Collect();
		Assert.Equal(1500, (int)town.GoldStockTotal);
		Assert.Equal(100, (int)goldMine.GoldStock);
		Assert.Equal(1200, (int)town.MeatStockTotal);
		Assert.Equal(0, (int)meatMine.MeatStock);
		Assert.Equal("8,8,0,300;8,10,0,200", TestGame.Save().String("RecordAction"));

		// 10 s on the ground floor (Lua MineEfficiency 100%) make the mine's 5 meat.
		PlayerLoop.Run(320);
		Assert.Equal(5, (int)meatMine.MeatStock);
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void CrystalsBuyGoldAndMeatFromTheMenuAndTopUpAnUpgrade()
	{
		Town town = Login(5, "3/1200*4/200");
		MainMenuController menu = TestGame.Panel<MainMenuController>(EUiPanel.MainMenu);
		// +Gold fills the store: 300 gold for Lua ResourcePurchase's 3 crystals.
		menu.ButtonGoldAdd.OnClick();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(1500, (int)town.GoldStockTotal);
		Assert.Equal(2, (int)town.CrystalNumber);

		// +Meat's 1300 meat would take 13 crystals: nothing is bought.
		menu.ButtonMeatAdd.OnClick();
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(200, (int)town.MeatStockTotal);
		Assert.Equal(2, (int)town.CrystalNumber);

		// The gold mine's upgrade, 100 meat short, buys it for a crystal and starts.
		Building goldMine = Select((Building)town.GetFacilityByID(GoldMine));
		town.StartUpGradeBuilding(goldMine);
		TestGame.Yes(EUiPanel.WindowUseCrystal);
		Assert.Equal(EBuildingState.Upgrade, goldMine.BuildingState);
		Assert.Equal(0, (int)town.MeatStockTotal);
		Assert.Equal(1, (int)town.CrystalNumber);
		Assert.Equal("7,3,300,7,0;7,4,100,4,23;2,23", TestGame.Save().String("RecordAction"));
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void AShieldIsBoughtForCrystalsAndNotAgainWhileItsShopCoolsDown()
	{
		Town town = Login(40, "3/1000*4/1000");
		// The shop's button is wired in the scene; the panel makes an icon a shield at its start.
		GameApp.GameGui.OpenUI(EUiPanel.ShopShield);
		PlayerLoop.Run(2);
		ShopShieldIcon[] icons = TestGame.Panel<ShopShieldController>(EUiPanel.ShopShield).GetComponentsInChildren<ShopShieldIcon>();
		ShopShieldIcon day = icons.Single(i => i.mTemplate.TemplateID == 1);
		ShopShieldIcon twoDays = icons.Single(i => i.mTemplate.TemplateID == 2);
		day.ButtonIcon.OnClick();
		TestGame.Yes(EUiPanel.WindowTwoButton);
		Assert.Equal(30, (int)town.CrystalNumber);
		Assert.Equal(86400, town.ProtectTime);
		Assert.StartsWith("1,", LocalSaved.Instance.ShieldCD);

		// Opened again, the shop shows the one-day shield cooling down for a day: no confirm window.
		GameApp.GameGui.OpenUI(EUiPanel.ShopShield);
		PlayerLoop.Frame();
		day.ButtonIcon.OnClick();
		Assert.False(GameApp.GameGui.IsOpenUi(EUiPanel.WindowTwoButton));

		// The two-day shield lengthens the running one.
		twoDays.ButtonIcon.OnClick();
		TestGame.Yes(EUiPanel.WindowTwoButton);
		Assert.Equal(5, (int)town.CrystalNumber);
		XTable save = TestGame.Save();
		Assert.Equal(86400 + 172800, save.Int("ProtectTime"));
		Assert.Equal("12,1;12,2", save.String("RecordAction"));
		Assert.Empty(PlayerLoop.Errors);
	}
}
