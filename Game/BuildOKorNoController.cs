/*
 * Keeps the confirm and cancel buttons for a pending build over the chosen facility and passes
 * clicks to the current town's ConfirmBuild or CancelBuild. BeforeShow clears the handlers before
 * adding them, so repeated showings never stack duplicates.
 */
using UnityEngine;

public class BuildOKorNoController : GuiController 
{
    public UIButton ButtonOK;
    public UISprite ButtonOKBackGround;
    public UIButton ButtonNO;

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        ButtonOK.onClick.Clear();
        ButtonNO.onClick.Clear();
        ButtonOK.onClick.Add(new EventDelegate(OnclickOK));
        ButtonNO.onClick.Add(new EventDelegate(OnclickNO));
    }

    public override void PresentData(float elapsed)
    {
        if(GameApp.GameGui.ChoisedFacility!=null)
        {
            // Converts the facility's world-space center to screen space with the main camera,
            // then to UI world space with GameGui.UICamera. Keeping the button's own z leaves its
            // depth unchanged.
            Vector3 position = Camera.main.WorldToScreenPoint(GameApp.GameGui.ChoisedFacility.GetFacilityCenterPostion());
            Vector3 pos = GameGui.UICamera.ScreenToWorldPoint(position);
            Vector3 tespos = new Vector3(pos.x, pos.y, ButtonOK.transform.position.z);
            ButtonOK.transform.position = tespos;
            ButtonNO.transform.position = tespos;
            // When IsCanMoveNow is false, OK is disabled and its background is switched to a gray
            // atlas; when it is true, the button is enabled and the atlas restored.
            if(GameApp.GameGui.IsCanMoveNow==true)
            {
                ButtonOK.enabled = true;
                ButtonOKBackGround.atlas = GameGui.AtlasBack(ButtonOKBackGround.atlas);
            }
            else
            {
                ButtonOK.enabled = false;
                ButtonOKBackGround.atlas = GameGui.AtlasToGray(ButtonOKBackGround.atlas);
            }
        }
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }

    public  void  OnclickOK()
    {
        GameApp.GameWorld.CurrentTown.ConfirmBuild();
    }

    public  void  OnclickNO()
    {
        GameApp.GameWorld.CurrentTown.CancelBuild();
    }
	
}
