
/// <summary>
/// Confirms dropping the player town's active shield. Yes clears the protection first and then runs
/// the OnClickYes callback if one is set, so that callback runs after ClearProtect. No just closes
/// the window.
/// </summary>
public class WindowShieldIsActiveController : GuiController
{
    public UIButton ButtonYes;
    public UIButton ButtonNo;

    void Start()
    {
        ButtonYes.onClick.Add(new EventDelegate(OnclickYes));
        ButtonNo.onClick.Add(new EventDelegate(OnclickNo));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);

    }

    public override void PresentData(float elapsed)
    {

    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.WindowShieldIsActive);
    }

    void OnclickYes()
    {
        GameApp.GameWorld.PlayerTown.ClearProtect();
        if (OnClickYes != null)
        {
            OnClickYes();
        }

        GameApp.GameGui.CloseUI(EUiPanel.WindowShieldIsActive);
    }

    void OnclickNo()
    {
        GameApp.GameGui.CloseUI(EUiPanel.WindowShieldIsActive);
    }

}
