/*
 * Wraps the Facebook SDK for the game. Init must run first, and its completion callback unlocks
 * Login. After a login, LoadMeInfo fills the static mMe player and LoadFriends fills the static
 * mFriends map by id, each parsed from Graph API JSON with MiniJSON, while pictures are downloaded
 * through GameApp. Share and Invite go through SDK dialogs and award task points from their
 * callbacks. Logout, when a session exists, clears the shared player state.
 */
using Facebook;
using System;
using System.Collections.Generic;
using UnityEngine;

//Facebook玩家
public class FBPlayer
{
    public string mFBId;
    public string mFBName;
    public string mFBPictureUrl;
    public Texture2D mFBPicture;
    /// <summary>
    /// Invoked after mFBPicture is set and after the per-call action, so a listener is notified
    /// even when the caller passes no action, as LoadMeInfo does.
    /// </summary>
    public Action mLoadPictureDone;

    public FBPlayer()
    {
    }

    public FBPlayer(string id, string name, string pUrl)
    {
        this.mFBId = id;
        this.mFBName = name;
        this.mFBPictureUrl = pUrl;
    }

    public void DownLoadPicture(Action<Texture2D> action)
    {
        Debug.Log(mFBPictureUrl);
        GameApp.msInstance.DownLoadImg(mFBPictureUrl, texture => 
        {
            Debug.Log( mFBPictureUrl + "　　　　　ok");
            mFBPicture = texture;
            if (action != null) action(mFBPicture);
            if (mLoadPictureDone != null) mLoadPictureDone();
        });
    }
}

//Facebook控制
public class FBController
{
    /// <summary>
    /// Set only in OnInitComplete; Login does nothing at all until then.
    /// </summary>
    private static bool isInit = false;
    private static string LikeURL = "https://www.facebook.com/0000000000000000";
    /// <summary>
    /// Set while a login dialog is pending so repeated Login calls do not open a second one; the
    /// login callback clears it whatever the outcome.
    /// </summary>
    public static bool isConnect = false;

    public static Dictionary<string, FBPlayer> mFriends = new Dictionary<string, FBPlayer>();
    public static FBPlayer mMe;
    public static void Init()
    {
        Debug.Log("Facebook start init!");
        FB.Init(OnInitComplete, OnHideUnity);
    }

    public static void Login()
    {
        if (isInit)
        {
            Debug.Log("Facebook login!");
            if (!isConnect)
            {
                FB.Login("email,publish_actions,user_friends", (FBResult result) =>
                {
                    if (result.Error != null)
                    {
                        UnityEngine.Debug.LogError("Error Response:\n" + result.Error);
                    }
                    else if (!FB.IsLoggedIn)
                    {
                        UnityEngine.Debug.Log("Login cancelled by Player");
                        // On cancel the waiting overlay is closed and the cancel panel shown,
                        // while the success branch opens the overlay as GameApp runs its own
                        // login.
                        GameApp.GameGui.CloseUI(EUiPanel.BoxColliderWaitting);
                        GameApp.GameGui.OpenUI(EUiPanel.FBLoginCancel);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Login was successful!");
                        GameApp.msInstance.FBLogin();
                        GameApp.GameGui.OpenUI(EUiPanel.BoxColliderWaitting);
                    }

                    isConnect = false;
                });

                isConnect = true;
            }
        }
    }

    public static void LoadMeInfo()
    {
        // mMe is replaced at once with an empty player, and the two requests below fill name and
        // id, and picture, independently and may complete in either order.
        mMe = new FBPlayer();
        FB.API("/me?fields=name,id", HttpMethod.GET, new FacebookDelegate((FBResult meresult) => 
        {
            UnityEngine.Debug.Log("Text:" + meresult.Text);
            var jsonObject1 = Facebook.MiniJSON.Json.Deserialize(meresult.Text) as Dictionary<string, object>;
            var name = (string)jsonObject1["name"];
            var fbId = (string)jsonObject1["id"];

            mMe.mFBName = name;
            mMe.mFBId = fbId;
        }), null);

        // With redirect=false the endpoint answers with JSON holding data.url instead of the image
        // bytes, so the URL can be passed to DownLoadPicture.
        FB.API("/me/picture?redirect=false&type=square",Facebook.HttpMethod.GET, new Facebook.FacebookDelegate((FBResult picresult) => 
        {
            UnityEngine.Debug.Log("Text:" + picresult.Text);
            var jsonObject2 = Facebook.MiniJSON.Json.Deserialize(picresult.Text) as Dictionary<string, object>;
            var jsonDate = jsonObject2["data"] as Dictionary<string, object>;

            mMe.mFBPictureUrl = (string)jsonDate["url"];
            mMe.DownLoadPicture(null);
        }), null);

        // Started immediately, without waiting for the two requests above to answer.
        LoadFriends();
    }

    public static void Logout()
    {
        if (FB.IsLoggedIn)
        {
            FB.Logout();
            mMe = null;
            // Emptying the map makes the next LoadFriends send a fresh request instead of reusing
            // the cache.
            mFriends.Clear();
        }
    }

    public static void OpenLikeUrl()
    {
        if (FB.IsLoggedIn)
            Application.OpenURL(LikeURL);
        else
            Login();
    }

    public static void LoadFriends()
    {
        if (!FB.IsLoggedIn)
            return;

        // A filled list is reused without a new request, so friend data is fetched once per login.
        if (mFriends.Count > 0)
        {
            GameApp.FriendSystem.GetFriends();
            return;
        }

        FB.API("/me/friends?fields=name,id,picture", HttpMethod.GET, new Facebook.FacebookDelegate((FBResult result) => 
        {
            UnityEngine.Debug.Log("Text:" + result.Text);
            var jsonObject = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
            // Each entry must hold name, id and picture.data.url; a missing key makes the indexer
            // throw and ends the loop.
            var jsonDate = jsonObject["data"] as List<object>;

            foreach (var i in jsonDate)
            {
                var friendJson = i as Dictionary<string, object>;
                var nowName = (string)friendJson["name"];
                var nowId = (string)friendJson["id"];
                var pictureJson = friendJson["picture"] as Dictionary<string, object>; 
                var pictureData = pictureJson["data"] as Dictionary<string, object>;
                var pUrl = (string)pictureData["url"];
                FBPlayer player = new FBPlayer(nowId, nowName, pUrl);
                // Ids are the keys, so Dictionary.Add throws if the same id arrives twice.
                mFriends.Add(player.mFBId, player);
            }
            // FriendSystem is notified on both paths, from the cache above or after this request.
            GameApp.FriendSystem.GetFriends();
        }), null);
    }

    public static void Share(string title, string content, string caption,string picture, Action<bool> action)
    {
        if (FB.IsLoggedIn)
        {
            FB.Feed(
                toId: string.Empty,
                link: "http://www.game.example/",
                linkName: title,
                linkCaption: caption,
                linkDescription: content,
                picture: picture,
                mediaSource: string.Empty,
                actionName: string.Empty,
                actionLink: string.Empty,
                reference: string.Empty,
                properties: null,
                callback: (FBResult result) =>
                {
                    bool success = false;
                    Debug.Log("Feed Call Back : " + result.Text);
                    var jsonObject = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
                    // A response containing a cancelled key counts as failure; anything else is
                    // success and earns one ShareFB point. The action receives the flag either
                    // way, but is never called when the user is not logged in.
                    if (!jsonObject.ContainsKey("cancelled"))
                    {
                        success = true;
                        GameApp.TaskSystem.AddPoint(ETaskType.ShareFB);
                    }

                    if (action != null) action(success);
                });
        }
    }

    public static void Invite(Action action)
    {
        // The app_non_user filter limits the request dialog to friends who are not yet users of
        // the app.
        FB.AppRequest(
            "message",
            null,
            "[\"app_non_user\"]",
            null,
            null,
            "data",
            "title",
            (FBResult result) =>
            {
                Debug.Log(result.Text);
                // The action and the IviteFriend point run on every callback, without checking the
                // result.
                if (action != null) action();
                GameApp.TaskSystem.AddPoint(ETaskType.IviteFriend);
            });
    }

    private static void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        isInit = true;
        if (FB.IsLoggedIn)
        {
            // An already active session skips the login dialog and goes straight to the game's own
            // Facebook login.
            GameApp.msInstance.FBLogin();
        }
    }

    private static void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }
}
