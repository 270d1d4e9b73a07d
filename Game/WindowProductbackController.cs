/*
 * Shows the outcome of a purchase. The "Result" attribute picks between success and failure
 * messages when the window opens, and the single button closes it.
 */
using UnityEngine;
public class WindowProductbackController: GuiController
{
    public UIButton ButtonYes;
    public GameObject ObjPurchaseSuccess;
    public GameObject ObjPurchaseFail;

	
	void Start ()
    {

        ButtonYes.onClick.Add(new EventDelegate(OnlickButtonYes));
		
	}
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        int nResult = Attribute.Int("Result");
        // Only a Result of exactly 1 counts as success, and any other value shows failure. Both
        // objects are set each time, so an earlier result never stays visible.
        if(1 == nResult)
        {
            ObjPurchaseSuccess.SetActive(true);
            ObjPurchaseFail.SetActive(false);
        }
        else
        {
            ObjPurchaseSuccess.SetActive(false);
            ObjPurchaseFail.SetActive(true);
        }

    }
	public override void PresentData (float elapsed)
	{
		
	}
    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }
	public void OnlickButtonYes()
	{
		// close 
		GameApp.GameGui.CloseUI(EUiPanel.WindowProductback);
		
	}
}
