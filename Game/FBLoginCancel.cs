/*
 * A panel with a single OK button that calls FBController.Login. Showing and hiding register and
 * unregister the panel with GameGui.
 */
using UnityEngine;

public class FBLoginCancel : GuiController
{
    public UIButton ButtonOk;

    public FBLoginCancel()
        : base()
    {
    }

    // Use this for initialization
    void Start()
    {
        ButtonOk.onClick.Add(new EventDelegate(OnclickOK));
    }




    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
    }

    //退出界面要做的内容
    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }

    public override void PresentData(float elapsed)
    {

    }

    void OnclickOK()
    {
        FBController.Login();

    }

    
}
