/*
 * Shown after a network failure: on show it disposes the client socket, reads an optional "Type"
 * argument (default 1) to choose the error or timeout message, and clears
 * GameWorld.mIsCanReconnect. The reconnect button reloads the level through GameApp.ReloadLevel.
 */
using System;
using UnityEngine;

/// <summary>
/// network is timeout,or net error,your can reconnect
/// </summary>
public class NetErrorController:GuiController {
    public UIButton         ReConnect;
    public UILocalize       Tips;

    private int             mType;

    public void Start()
    {
        ReConnect.onClick.Add(new EventDelegate(OnClickReConnect));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(this.gameObject);
        GameApp.ClientSocket.Dispose();
        if (!Attribute.Contains("Type"))
        {
            mType                   = 1;
        }
        else 
        { 
            mType                   = Attribute.Int("Type");
        }


        // Type values other than 1 or 2 leave the Tips key unchanged.
        if(mType == 1)
        {
            Tips.SetKey("NetworkError");
        }
        else if (mType == 2)
        { 
            Tips.SetKey("NetTimeOut");        
        }
        GameWorld.mIsCanReconnect = false;
    }

    public override void PresentData(float elapsed)
    {
    }

	public override void BeforeHidden()
	{
        GameApp.GameGui.ClosedUI(this.gameObject);
	}

    public void OnClickReConnect()
    {
        GameApp.ReloadLevel();
    }

}
