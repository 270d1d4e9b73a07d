/*
 * Shows a one-button message dialog whose text and button behaviour are chosen by the integer
 * "Type" attribute. BeforeShow stores that type in mType and turns on the matching message.
 * OnclickYes later branches on the same stored value to clear the account, reload, quit or just
 * close. Types 4 and 6 also drop the server connection as soon as the dialog is shown.
 */
using UnityEngine;

public class WindowOneButtonController : GuiController
{
    public UIButton ButtonYes;
    public UILabel Title;
    public GameObject TextBeAttack;
    public GameObject TextTips;
    public GameObject TextCanotSearch;
    public GameObject TextAccountCodeWrong;
    public GameObject TextDataWrong;
    public GameObject TextServerMaintain;
    public GameObject TextNoAction;
    public GameObject TextReplayBroken;
    public GameObject TextNewAccountError;

    /// <summary>
    /// Message type read in BeforeShow. OnclickYes depends on it, so the dialog must have been
    /// shown before its button is used.
    /// </summary>
    private int mType = 0;
    void Start()
    {
        ButtonYes.onClick.Add(new EventDelegate(OnclickYes));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);

        mType = Attribute.Int("Type");

        // Every message is hidden first, so text left active by an earlier showing does not stay
        // visible. An unlisted type leaves them all hidden.
        TextBeAttack.SetActive(false);
        TextTips.SetActive(false);
        TextCanotSearch.SetActive(false);
        TextAccountCodeWrong.SetActive(false);
        TextDataWrong.SetActive(false);
        TextServerMaintain.SetActive(false);
        TextNoAction.SetActive(false);
        TextReplayBroken.SetActive(false);
        TextNewAccountError.SetActive(false);

        if (mType == -1)
        {
            TextTips.SetActive(true);

        }
        else if (mType == -2)
        {
            TextBeAttack.SetActive(true);

        }
        else if (mType == -3)
        {
            TextAccountCodeWrong.SetActive(true);
        }
        else if (mType == 1)
        {
            TextCanotSearch.SetActive(true);
        }
        else if (mType == 2)
        {
            TextDataWrong.SetActive(true);
        }
        else if (mType == 3)
        {
            TextServerMaintain.SetActive(true);
            // Appends the MaitainCode attribute to whatever text the Code child label already
            // holds.
            UILabel label = TextServerMaintain.transform.FindChild("Code").GetComponent<UILabel>();
            label.text += Attribute.String("MaitainCode");
        }
        else if (mType == 4)
        {
            TextNoAction.SetActive(true);
            // Reconnection is switched off and the socket disposed at show time, so the connection
            // is closed while the message is still on screen.
            GameWorld.mIsCanReconnect = false;
            GameApp.ClientSocket.Dispose();

        }
        else if (mType == (int)EWindowOneButton.ReplayExist)
        {
            TextReplayBroken.SetActive(true);
        }else if (mType==6)
        {
            GameWorld.mIsCanReconnect = false;
            GameApp.ClientSocket.Dispose();
            TextNewAccountError.SetActive(true);
            TextNewAccountError.GetComponent<UILabel>().text += Attribute.String("Code");
        }
    }

    

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.WindowOneButton); 
    }

    public override void PresentData(float elapsed)
    {
        

    }

    void OnclickYes()
    {
        // Types -1 and -3 clear the account system and local save slot 0 before reloading. Types
        // -2, 2 and 4 only reload.
        if (mType == -1)
        {
            GameApp.AccountSystem.Clear();
            LocalSaved.Instance.Clear(0);
            GameApp.ReloadLevel();

        }
        else if (mType == -2)
        {
            GameApp.ReloadLevel();
        }
        else if (mType == -3)
        {
            GameApp.AccountSystem.Clear();
            LocalSaved.Instance.Clear(0);
            GameApp.ReloadLevel();
        }
        else if (mType == 1)
        {
            // Type 1 sends the Curtain panel a table with SearchRes set to 1, and closes only this
            // dialog instead of reloading.
            XTable xtable = new XTable();
            xtable["SearchRes"] = 1;
            GameApp.GameGui.SendPanelMessage(EUiPanel.Curtain, xtable);
            GameApp.GameGui.CloseUI(EUiPanel.WindowOneButton);

        }
        else if (mType == 2)
        {
            GameApp.ReloadLevel();
        }
        else if (mType == 3)
        {
            UnityEngine.Application.Quit();
        }
        else if (mType == 4)
        {
            GameApp.ReloadLevel();
        }
        else if(mType==(int)EWindowOneButton.ReplayExist)
        {
            GameApp.GameGui.CloseUI(EUiPanel.WindowOneButton);
        }else if (mType == 6)
        {
			UnityEngine.Application.Quit();        
        }
    }

}
