/*
 * Lock screen whose only action is quitting: Start attaches the quit button's click to
 * Application.Quit, and the panel lifecycle hooks stay empty.
 */
using UnityEngine;

public class AccountLockController : GuiController
{
    public  UIButton ButtonQuit;
	// Use this for initialization
	void Start ()
    {
        ButtonQuit.onClick.Add(new EventDelegate(OnlickQuit));
	}

    public override void BeforeShow()
    {
        
    }

    public override void BeforeHidden()
    {
    }

    public override void PresentData(float elapsed)
    {

    }

    private void OnlickQuit()
    {
        Application.Quit();
    }
}
