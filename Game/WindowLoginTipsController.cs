/*
 * A login notice whose Res attribute picks one of three labels. Its buttons act only for result 4:
 * OK stores and persists the account passed in the attributes and reloads the level, while Cancel
 * logs out through FBController.
 */
using System;
using UnityEngine;
using XDataExchange;
public class WindowLoginTipsController : GuiController
{
    #region editor
    public UILabel Label2;
    public UILabel Label4;
    public UILabel Label1;

    public UIButton ButtonOk;
    public UIButton ButtonCancel;
       
    #endregion

    #region property
    private int mResult;

    #endregion

    #region event
    private void Start()
    {
        ButtonOk.onClick.Add(new EventDelegate(OnclickOk));
        ButtonCancel.onClick.Add(new EventDelegate(OnclickCancel));
    }
    #endregion

    #region override
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        mResult = Attribute.Int("Res");
        Label2.gameObject.SetActive(false);
        Label4.gameObject.SetActive(false);
        Label1.gameObject.SetActive(false);
        // A result of 1, 2 or 4 shows the matching label; any other value leaves all three hidden.
        if (mResult == 1)
        {
            Label1.gameObject.SetActive(true);
        }
        else if (mResult == 2)
        {
            Label2.gameObject.SetActive(true);
        }
        else if (mResult == 4)
        {
            Label4.gameObject.SetActive(true);
        }
        
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }

    public override void PresentData(float elapsed)
    {

    }

    #endregion

    private void OnclickOk()
    {
        if (mResult == 4)
        {
            // The same three attribute values are kept in AccountSystem and written to
            // Account/AccountInfo.data, as the text XDataExchange.Lua.GetString builds from the
            // table, before the level reloads.
            GameApp.AccountSystem.mAccountId = Attribute.Int("AccountId");
            GameApp.AccountSystem.mCheckString = Attribute.String("CheckString");
            GameApp.AccountSystem.mRegionName = Attribute.String("RegionName");
            XTable accountTable = new XTable();
            accountTable["AccountId"] = Attribute.Int("AccountId");
            accountTable["CheckString"] = Attribute.String("CheckString");
            accountTable["RegionName"] = Attribute.String("RegionName");
            XFile.CreatePersisitentFile("Account/AccountInfo.data", XDataExchange.Lua.GetString(accountTable));
            GameApp.ReloadLevel();
        }
    }
    private void OnclickCancel()
    {
        // For any other result, neither button changes anything here.
        if (mResult == 4)
        {
            FBController.Logout();
        }
    }
}
