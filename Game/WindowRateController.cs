/*
 * Asks the player to rate the game, showing the crystal reward from the "RateCrystal" function
 * and, when the GUI's mIsShowRateAward flag is set, an award panel. Each button closes the window
 * and logs a design event. "Never" and "rate" both set the town's mIsRate flag and record a Rate
 * action, with 0 and 1 respectively. Only "rate" opens the URL and pays the reward.
 */
using UnityEngine;

public class WindowRateController : GuiController
{
    public UIButton ButtonNever;
    public UIButton ButtonLater;
    public UIButton ButtonRate;

    public UILabel LabelNumber;

    public GameObject AwardPanel;
    // Use this for initialization
    void Start()
    {
        ButtonNever.onClick.Add(new EventDelegate(OnclickNever));
        ButtonLater.onClick.Add(new EventDelegate(OnclickLater));
        ButtonRate.onClick.Add(new EventDelegate(OnclickRate));
    }
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        double nCrystal = (double)GameApp.InvokeFunction("RateCrystal");
        // The function's double result is truncated for display, so 12.9 shows as 12.
        LabelNumber.text = (int)nCrystal + "";
        if(GameApp.GameGui.mIsShowRateAward)
        {
            AwardPanel.SetActive(true);
        }
        else
        {
            AwardPanel.SetActive(false);
        }
    }
	
	public override void BeforeHidden ()
	{
        GameApp.GameGui.ClosedUI(gameObject);
	}

    public override void PresentData(float elapsed)
    {
      
    }

    void OnclickNever()
    {
        GameApp.GameWorld.AddRecordAction(ERecordAction.Rate, 0);
        GameApp.GameWorld.PlayerTown.mIsRate = true;
        GameApp.GameGui.CloseUI(EUiPanel.WindowRate);

        GA.API.Design.NewEvent("rate:no_thanks");
    }

    void OnclickLater()
    {
        GameApp.GameGui.CloseUI(EUiPanel.WindowRate);

        GA.API.Design.NewEvent("rate:not_now");
    }

    void OnclickRate()
    {
        string urlRate = string.Empty;

        urlRate = (string)GameApp.InvokeFunction("GetRateUrl", 2);
        Application.OpenURL(urlRate);


        GameApp.GameWorld.mIsRate = true;
        double nCrystal = (double)GameApp.InvokeFunction("RateCrystal");
        // The reward is fetched again and truncated to int as in BeforeShow. For example, 25.0
        // adds 25 crystal tagged rate_reward.
        GameApp.GameWorld.PlayerTown.AddResources(ECurrencyType.Crystal, (int)nCrystal, "rate_reward");

        GameApp.GameWorld.AddRecordAction(ERecordAction.Rate, 1);
        GameApp.GameWorld.PlayerTown.mIsRate = true;

        GameApp.GameGui.CloseUI(EUiPanel.WindowRate);

        GA.API.Design.NewEvent("rate:do_rate");

    }
}
