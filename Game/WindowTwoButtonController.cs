/*
 * Shows a two-button confirmation whose message is chosen by the "Type" attribute, which
 * BeforeShow stores in mType for both click handlers. Yes runs the action for that type and then
 * closes the dialog. No acts only for type 2, where it quits the application.
 */
using System;
using UnityEngine;

public class WindowTwoButtonController : GuiController
{
    public UIButton ButtonYes;
    public UIButton ButtonNo;
    public UIButton ButtonClose;
	public UIButton Black;

	public GameObject TextCancelUp;
	public GameObject TextNewUpdata;
	public GameObject TextQuitGame;
    public GameObject TextCancelBuilt;
    public GameObject TextBuyShield;
    public GameObject TextQuitBattle;
   
    private int mType=0;
    void Start()
    {
        ButtonYes.onClick.Add(new EventDelegate(OnclickYes));
        ButtonNo.onClick.Add(new EventDelegate(OnclickNo));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        
		// Types 1 to 6 each light one message, and any other value leaves all six hidden.
		mType =Attribute.Int("Type");

		TextCancelUp.SetActive (false);
		TextNewUpdata.SetActive (false);
		TextQuitGame.SetActive (false);
        TextCancelBuilt.SetActive(false);
        TextBuyShield.SetActive(false);
        TextQuitBattle.SetActive(false);

		switch(mType)
		{
		case 1:
			TextQuitGame.SetActive(true);
			break;
		case 2:
			TextNewUpdata.SetActive(true);
			break;
		case 3:
			TextCancelUp.SetActive(true);
			break;
        case 4:
            TextCancelBuilt.SetActive(true);
            break;
        case 5:
            TextBuyShield.SetActive(true);
            break;
        case 6:
            TextQuitBattle.SetActive(true);
            break;

		}
    }

	

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.WindowTwoButton);
    }

    public override void PresentData(float elapsed)
    {

    }

    void OnclickYes()
    {
        switch (mType)
        {
            case 1:
                {
                    // Type 1 saves the upgrading buildings before quitting, so the save runs while
                    // the application is still alive.
                    GameApp.GameWorld.SaveUpgradeBuildings();
                    UnityEngine.Application.Quit();
                    break;
                }
            case 2:

                {
                    // Type 2 hands the callback the whole attribute table the dialog was opened
                    // with, not just a signal.
                    if (OnClickYesXT != null)
                    {
                        OnClickYesXT(Attribute);
                    }
                    break;
                }
            case 3:
            case 4:
            case 5:
            case 6:
                // Types 3 to 6 share the plain callback; here they differ only in the message
                // shown.
                if (OnClickYes != null)
                {
                    OnClickYes();
                }
                break;
        }
        GameApp.GameGui.CloseUI(EUiPanel.WindowTwoButton);
    }

    void OnclickNo()
    {
        switch (mType)
        {
            // Outside type 2, No neither acts nor closes the dialog from this handler.
            case 2:
                UnityEngine.Application.Quit();
                break;
            default:
                break;
        }
    }
}
