
/// <summary>
/// Confirmation dialog whose Yes button runs the OnClickYes callback, if one is set, and then
/// closes the window. It reads no attributes and shows no values of its own.
/// </summary>
public class WindowUseHeroBloodController : GuiController
{
    public UIButton ButtonYes;

    void Start()
    {
        ButtonYes.onClick.Add(new EventDelegate(OnclickYes));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
    }


    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.WindowUseHeroBlood);

    }

    public override void PresentData(float elapsed)
    {

    }

    void OnclickYes()
    {
        if (OnClickYes != null)
        {
            OnClickYes();
        }

        GameApp.GameGui.CloseUI(EUiPanel.WindowUseHeroBlood);
    }

}
