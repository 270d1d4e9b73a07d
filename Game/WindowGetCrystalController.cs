/*
 * A dialog that opens the crystal shop on confirm; hiding it also closes its own WindowGetCrystal
 * panel.
 */
using UnityEngine;
public class WindowGetCrystalController : GuiController
{
    #region editor
    public UIButton ButtonYes;
    #endregion
    #region event
    private void Start()
    {
        ButtonYes.onClick.Add(new EventDelegate(OnclickYes));
    }
    #endregion

    #region override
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
        // The panel is reported closed first, then closed through GameGui.
        GameApp.GameGui.CloseUI(EUiPanel.WindowGetCrystal);
    }

    #endregion

    private void OnclickYes()
    {
        GameApp.GameGui.OpenUI(EUiPanel.ShopCrystal);
    }
}
