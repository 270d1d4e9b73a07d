
/// <summary>
/// Confirms a dialog and, when the player town has at least one barracks, takes the player from the
/// PvE screen to training at the first barracks in the list. The dialog closes itself in every
/// case.
/// </summary>
public class WindowNoMonsterController : GuiController
{
    public UIButton ButtonOK;

    void Start()
    {
        ButtonOK.onClick.Add(new EventDelegate(OnclickOK));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }

    public override void PresentData(float elapsed)
    {

    }

    void OnclickOK()
    {
        // With no barracks the navigation is skipped, and only the dialog closes.
        if (GameApp.GameWorld.PlayerTown.Barracks.Count > 0)
        {
            Barracks barraks = GameApp.GameWorld.PlayerTown.Barracks[0];
            GameApp.GameGui.SetCholiseFacilityActive(barraks);

            GameApp.GameGui.OpenUI(EUiPanel.Train);
            GameApp.GameGui.CloseUI(EUiPanel.PveMenu);
            GameApp.GameGui.OpenUI(EUiPanel.MainMenu);
            PveLevelManager.Instances.HidePveLevel();
            GameApp.GameGui.OpenDynamicPanel();
        }

        GameApp.GameGui.CloseUI(EUiPanel.WindowNoMonster);
    }

}
