/*
 * End-of-replay panel. BeforeShow shows the battle context's destruction percent, truncated to a
 * whole percent. Both buttons clear every monster and open the curtain, either to replay the
 * battle or to return to the main scene.
 */
using UnityEngine;

public class ReplayEndController : GuiController
{
    public GameObject Star1;        // 星1
    public GameObject Star2;        // 星2
    public GameObject Star3;        // 星3
    public UILabel ProgressValue;   // 进度值

    public UIButton ButtonReplay;       // 重播
    public UIButton ButtonGoHome;       // 回家

    private void Start()
    {
        ButtonReplay.onClick.Add(new EventDelegate(OnclickReplay));
        ButtonGoHome.onClick.Add(new EventDelegate(OnclickGoHome));
    }

    public override void BeforeShow()
    {
        ProgressValue.text = (int)(GameApp.BattleSystem.Context.DestoryPercent * 100)  + "%";
    }
    public override void PresentData(float elapsed)
    {

    }
    public override void BeforeHidden()
    {

    }
	
	 /// <summary>
	 /// Only the replay path closes this panel itself after opening the curtain.
	 /// </summary>
	 private void OnclickReplay()
     {
        Monster.DestroyAll();
        XTable t            = new XTable();
        t["BattleType"]     = (int)NextScene.BattleReplay;
        GameApp.GameGui.OpenUI(EUiPanel.Curtain, t);
        GameApp.GameGui.CloseUI(EUiPanel.ReplayEnd);

	}
	
	 private void OnclickGoHome()
     {
        Monster.DestroyAll();
        XTable t            = new XTable();
        t["BattleType"]     = (int)NextScene.ReplayEndToMain;
        GameApp.GameGui.OpenUI(EUiPanel.Curtain, t);
	}
}
