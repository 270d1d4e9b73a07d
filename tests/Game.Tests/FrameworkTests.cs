using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's framework: the panel life cycle GameGui drives, the local save, base-62 coding.
[Collection("Engine")]
public class FrameworkTests
{
	static string NewDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "framework-tests-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = folder;
		return folder;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	[Fact]
	public void GameGuiOpensPresentsEachFrameAndClosesAPanel()
	{
		PlayerLoop.Reset();
		NewDataFolder();

		// The scene content GameGui.Init looks for: a main camera, and a UI Root holding the UI
		// camera and the panel container with the Alert panel.
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		GameObject root = new GameObject("UI Root");
		Child(root, "Camera").AddComponent<Camera>();
		GameObject container = Child(root, "UIPanel");
		GameObject alert = Child(container, "Alert");
		alert.SetActive(false);
		alert.AddComponent<AlertController>();

		GameObject panel = Child(container, "InputUserName");
		panel.SetActive(false);
		InputUserNameController names = panel.AddComponent<InputUserNameController>();
		names.Confirm = Child(panel, "Confirm").AddComponent<UIButton>();
		names.NickName = Child(panel, "NickName").AddComponent<UIInput>();
		names.Tips = Child(panel, "Tips").AddComponent<UILabel>();
		names.NameUsed = Child(panel, "NameUsed");
		names.NameCannotUse = Child(panel, "NameCannotUse");

		// A panel whose BeforeHidden closes itself once more through GameGui.
		GameObject shield = Child(container, "WindowShieldIsActive");
		shield.SetActive(false);
		shield.AddComponent<WindowShieldIsActiveController>();

		// GameApp's constructor makes the systems; on an inactive object its Awake does not run.
		GameObject app = new GameObject("GameApp");
		app.SetActive(false);
		app.AddComponent<GameApp>();
		GameGui gui = GameApp.GameGui;
		Assert.True(gui.Init());

		// BeforeShow registers the panel and hides the "name used" hint.
		Assert.Same(panel, gui.OpenUI(EUiPanel.InputUserName));
		Assert.True(panel.activeSelf);
		Assert.True(gui.IsOpenUi(EUiPanel.InputUserName));
		Assert.Equal(EUiPanel.InputUserName, gui.ActiveUIPanel);
		Assert.False(names.NameUsed.activeSelf);

		// PresentData shows the hint and takes the signal back, frame after frame.
		GameApp.AccountSystem.mNameUsedTips = -1;
		PlayerLoop.Frame();
		Assert.True(names.NameUsed.activeSelf);
		Assert.Equal(0, GameApp.AccountSystem.mNameUsedTips);
		GameApp.AccountSystem.mNameUsedTips = -1;
		PlayerLoop.Frame();
		Assert.Equal(0, GameApp.AccountSystem.mNameUsedTips);

		// BeforeHidden takes it off the open list; hidden, it presents no more.
		gui.CloseUI(EUiPanel.InputUserName);
		Assert.False(panel.activeSelf);
		Assert.False(gui.IsOpenUi(EUiPanel.InputUserName));
		GameApp.AccountSystem.mNameUsedTips = -1;
		PlayerLoop.Frame();
		Assert.Equal(-1, GameApp.AccountSystem.mNameUsedTips);

		gui.OpenUI(EUiPanel.WindowShieldIsActive);
		gui.CloseUI(EUiPanel.WindowShieldIsActive);
		Assert.False(shield.activeSelf);
		Assert.False(gui.IsOpenUi(EUiPanel.WindowShieldIsActive));
		Assert.Empty(PlayerLoop.Errors);
	}

	[Fact]
	public void LocalSavedFieldsSurviveSaveAndLoadAndAnAccountWipeClearsThem()
	{
		PlayerLoop.Reset();
		string folder = NewDataFolder();

		LocalSaved saved = LocalSaved.Instance;
		saved.NG = 9;
		saved.MusicVolume = 0.25f;
		saved.DailyQuestDate = 20240102;
		saved.TrainingMonster = "1,5;2,3";
		saved.Mails = "mail;with,separators";
		saved.SavedFile();
		saved.SaveMail();

		// A later run starts from other values and reads the files back.
		saved.NG = 0;
		saved.MusicVolume = 1f;
		saved.DailyQuestDate = 0;
		saved.TrainingMonster = string.Empty;
		saved.Mails = string.Empty;
		LocalSaved.Instance.LoadFile();
		Assert.Equal(9, LocalSaved.Instance.NG);
		Assert.Equal(0.25f, LocalSaved.Instance.MusicVolume);
		Assert.Equal(20240102, LocalSaved.Instance.DailyQuestDate);
		Assert.Equal("1,5;2,3", LocalSaved.Instance.TrainingMonster);
		Assert.Equal("mail;with,separators", LocalSaved.Instance.Mails);

		// Type 0 (WindowOneButton's account wipe) puts the tutorial back to its start on disk too.
		LocalSaved.Instance.Clear(0);
		LocalSaved.Instance.LoadFile();
		Assert.Equal(0, LocalSaved.Instance.NG);
		Assert.Equal(string.Empty, LocalSaved.Instance.TrainingMonster);
		Assert.Equal(string.Empty, LocalSaved.Instance.Mails);
		Directory.Delete(folder, true);
	}

	[Fact]
	public void CodingRoundTripsThroughBase62AsTheRecorderPadsIt()
	{
		PlayerLoop.Reset();
		Assert.Equal("10", Coding.To62Coding(62));
		foreach (int n in new[] { 0, 61, 119164, 3843, 238327 })
		{
			string code = Coding.To62Coding(n);
			Assert.Equal(n, Coding.To10Coding(code));
			// The recorder pads fixed-width fields with '_' and splits on its own symbols.
			Assert.Equal(n, Coding.To10Coding(code + "_"));
			Assert.Equal(-1, code.IndexOfAny("^*<_@#$%&()!`|.>:?]\\".ToCharArray()));
		}
	}
}
