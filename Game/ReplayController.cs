/*
 * Runs the replay HUD. BeforeShow resets the state and starts the combat music. PresentData shows
 * the home button once the battle player starts, tracks the remaining time and the destruction
 * percent, and swaps to the ReplayEnd panel when the player stops.
 */
using UnityEngine;

public class ReplayController : GuiController
{
	public UISlider TimeSlider;
	public UILabel TimeText;

    public GameObject Star1;    // 星1
    public GameObject Star2;    // 星2
    public GameObject Star3;    // 星3
	public UILabel ProgressValue;

    public UIButton ButtonGoHome;

    private bool mIsStart;
    private bool mIsPlay;

    private void Start()
    {

    }

    /// <summary>
    /// Listener added on show; repeated opens keep a single handler on the home button.
    /// </summary>
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        // 初始化
        mIsStart = false;
        mIsPlay = true;

        GameApp.PlayMusic("Music_Combat", true);

	    EventDelegate.Add(ButtonGoHome.onClick, OnclickGoHome);
	    ButtonGoHome.gameObject.SetActive(false);
	    
	    GameApp.GameWorld.CurrentTown.WorkerRun();
    }
    public override void PresentData(float elapsed)
    {
        // mIsStart records that the player has run at least once, so the idle state before
        // playback is not taken as the end. mIsPlay makes the switch to ReplayEnd happen only
        // once.
        if (!mIsStart && GameApp.BattleSystem.Player.IsRunning)
        {
            ButtonGoHome.gameObject.SetActive(true);
            mIsStart = true;

        }
        if (mIsStart && GameApp.BattleSystem.Player.IsRunning)
        {
			// The slider shows the remaining share of the replay; for example, length 180 and time
			// 45 leave 135, which gives 0.75. Nothing updates once no time remains.
			float surplus = GameApp.BattleSystem.Player.Length - GameApp.BattleSystem.Player.Time;
			float time =  GameApp.BattleSystem.Player.Length;
			if(surplus > 0)
			{
				TimeSlider.value = surplus/time;
				TimeText.text = GameWorld.GetTimeString((int)surplus);
			}
        }
        else if(mIsStart && !GameApp.BattleSystem.Player.IsRunning && mIsPlay)
        {
            GameApp.GameGui.OpenUI(EUiPanel.ReplayEnd);
            GameApp.GameGui.CloseUI(EUiPanel.Replay);
            mIsPlay = false;
        }
		 // Destruction is truncated to a whole percent; for example, 0.456 shows 45%.
		 ProgressValue.text = ((int)(GameApp.BattleSystem.DestoryPercent*100)).ToString()+"%";
    }
    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.Replay);
    }

    private void OnclickGoHome() 
    {
        XTable t            = new XTable();
        t["BattleType"]     = (int)NextScene.Main;
        GameApp.GameGui.OpenUI(EUiPanel.Curtain, t);
    }

}
