/*
 * Shows the world top-100 and the Facebook friend rankings in two tabs. BeforeShow requests the
 * world ranking and picks the tab from the Type attribute. It then starts coroutines that wait for
 * RankSystem data and clone a hidden template row for each entry. The friend list loads only when
 * FB reports a login; otherwise the login button shows. Ray hits on the PVE level stay off while
 * the panel is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankController : GuiController
{
    public UIToggle ToggleTop100;
    public UITable TableTop100;
    public RankTop100Kid MyRankTop100;
    public RankTop100Kid RankTop100KidModel;
    public UIToggle ToggleFriend;
    public UITable TableFriend;
    public RankFriendKidInfo MyRankFriend;
    public RankFriendKidInfo RankFriendKidModel;
    public UIButton FriendLogin;
    public UIButton FriendIvite;

    /// <summary>
    /// Rows are keyed by rank and by Facebook id. Dictionary.Add throws on a repeated key, so each
    /// rank and each id may appear only once in its list.
    /// </summary>
    private Dictionary<int, RankTop100Kid> mRankTop100List = new Dictionary<int, RankTop100Kid>();
    private Dictionary<string, RankFriendKidInfo> mRankFriendList = new Dictionary<string, RankFriendKidInfo>();

    private void Start()
    {
        ToggleTop100.onChange.Add(new EventDelegate(OnChangeToggleTop100));
        ToggleFriend.onChange.Add(new EventDelegate(OnChangeTpggleFriend));
		FriendLogin.onClick.Add(new EventDelegate(OnclickFriendLogin));
		FriendIvite.onClick.Add(new EventDelegate(OnclickFriendIvite));

    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);

        // World
        GameApp.RankSystem.RequestRankWorld();

        // 判断读入的数据
        if (Attribute.Contains("Type"))
        {
            // Type 1 opens on the top-100 tab and any other value on the friend tab. With no Type,
            // the toggles keep their current state.
            int type = Attribute.Int("Type");
            if (type == 1)
            {
                ToggleTop100.Set(true);
                ToggleFriend.Set(false);
            }
            else
            {
                ToggleFriend.Set(true);
                ToggleTop100.Set(false);
            }
        }
        StartCoroutine("ShowTop100");

        // Friend
        if (FB.IsLoggedIn)
        {
			FriendLogin.gameObject.SetActive(false);
            StartCoroutine("ShowFriend");
        }else{
			FriendLogin.gameObject.SetActive(true);
        }
        PveLevelManager.Instances.CloseRayHit();
    }
    public override void PresentData(float elapsed)
    {

    }
    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.Rank);
        PveLevelManager.Instances.StartRayHit();
    }
    private IEnumerator ShowTop100()
    {
        // Polls every 0.1 seconds until RankSystem holds the top-100 data, and keeps waiting for
        // as long as it is null.
        while (GameApp.RankSystem.mRankTop100Info == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        RankInfo rankInfo = GameApp.RankSystem.mRankTop100Info;

        RankTop100KidModel.gameObject.SetActive(false);
        // Rows are built only while the dictionary is empty. Later shows reuse the rows from the
        // first fill, and only the player's own row is set again.
        if (mRankTop100List.Count == 0)
        {
            foreach (RankKid kid in rankInfo.mRankList)
            {
                // Each clone takes the template's position, parent and scale, and is activated
                // because the template itself stays hidden.
                RankTop100Kid rankKid = (RankTop100Kid)Instantiate(RankTop100KidModel, RankTop100KidModel.transform.position, Quaternion.identity);
                rankKid.transform.parent = RankTop100KidModel.transform.parent;
                rankKid.transform.localScale = RankTop100KidModel.transform.localScale;
                rankKid.gameObject.SetActive(true);

                rankKid.InitKid(kid);
                mRankTop100List.Add(kid.mRank, rankKid);
            }

        }
        TableTop100.Reposition();
        MyRankTop100.InitKid(rankInfo.mMyRank);
    }
    private IEnumerator ShowFriend()
    {
        while (GameApp.RankSystem.mRankFriendInfo == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        RankFriendInfo rankInfo = GameApp.RankSystem.mRankFriendInfo;

        RankFriendKidModel.gameObject.SetActive(false);
        if (mRankFriendList.Count == 0)
        {
            foreach (RankFriendKid kid in rankInfo.mRankList)
            {
                RankFriendKidInfo rankKid = (RankFriendKidInfo)Instantiate(RankFriendKidModel, RankFriendKidModel.transform.position, Quaternion.identity);
                rankKid.transform.parent = RankFriendKidModel.transform.parent;
                rankKid.transform.localScale = RankFriendKidModel.transform.localScale;
                rankKid.gameObject.SetActive(true);

                rankKid.InitKid(kid);
                mRankFriendList.Add(kid.mFBId, rankKid);
            }
            TableFriend.Reposition();
        }
        MyRankFriend.InitKid(rankInfo.mMyRank);
        // Heart buttons on every friend row are refreshed once the friend rows exist.
        UpdateHeartButton();
    }
	
	 private void OnclickFriendLogin()
     {
        FBController.Login();
    }
    private void OnclickFriendIvite()
     {
        FBController.Invite(null);
    }
    
    /// <summary>
    /// Switching to a tab repositions its table; the friend tab also refreshes every row's heart
    /// button.
    /// </summary>
    private void OnChangeToggleTop100()
     {
        if (ToggleTop100.value)
        {
            TableTop100.Reposition();
        }
    }
    private void OnChangeTpggleFriend()
     {
        if (ToggleFriend.value)
        {
            TableFriend.Reposition();
            UpdateHeartButton();
        }
    }
    private void UpdateHeartButton()
     {
        foreach (var iter in mRankFriendList.Values)
        {
            iter.UpdateHeartButton();
        }
    }
}
