/*
 * Drives a test screen for the Facebook Unity SDK. Start wires six buttons to handlers and begins
 * FB.Init. Update colours two status sprites from mIsInit and FB.IsLoggedIn. Each handler makes
 * one or more SDK calls whose callbacks run later. The first API button sends three Graph requests
 * at once: one fills the name label, one rebuilds the friend list through InitFriends, and one
 * loads the profile picture through the LoadImg coroutine. The icons list carries friend-list
 * clones from one rebuild to the next so the old ones can be destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

/// <summary>
/// Face book 接口测试
/// 接口调用说明：http://developers.facebook.com/docs/unity/reference/current/
/// 官方测试文档说明：https://developers.facebook.com/docs/games/unity/test-an-existing-game-with-unity
/// 获取 accessToken 密钥码:https://developers.facebook.com/tools/explorer/?method=GET&path=me%3Ffields%3Did%2Cname
/// </summary>
public class FBTest : MonoBehaviour
{
    public UIButton ButtonLogin;
    public UIButton ButtonLogout;
    public UIButton ButtonAPI1;
    public UIButton ButtonAPI2;
    public UIButton ButtonAPI3;
    public UIButton ButtonAPI4;

    public UITexture TextureIcon;

    public UILabel LableName;
    public UISprite SpriteStateInit;
    public UISprite SpriteStateLogin;
    public UITable TableFriends;

    public FriendIcon FriendIconModel;

    /// <summary>
    /// Set only inside the FB.Init callback; until then Update leaves both status sprites
    /// untouched.
    /// </summary>
    private bool mIsInit;

    /// <summary>
    /// Clones made by the last InitFriends run, kept so the next run can destroy them before
    /// building the new list.
    /// </summary>
    List<FriendIcon> icons = new List<FriendIcon>();

	// Use this for initialization
	void Start ()
    {
        //进入游戏
        ButtonLogin.onClick.Add(new EventDelegate(OnclickLogin));
        //退出游戏
        ButtonLogout.onClick.Add(new EventDelegate(OnclickLogout));
        ButtonAPI1.onClick.Add(new EventDelegate(OnclickAPI1));
        ButtonAPI2.onClick.Add(new EventDelegate(OnclickAPI2));
        ButtonAPI3.onClick.Add(new EventDelegate(OnclickAPI3));
        ButtonAPI4.onClick.Add(new EventDelegate(OnclickAPI4));
        InitFB();
	}
	
	// Update is called once per frame
	void Update ()
    {
	    // Runs every frame. After init the init sprite stays green and the login sprite tracks
	    // FB.IsLoggedIn, so a logout turns it back to white on the next frame.
	    if(mIsInit)
        {
            SpriteStateInit.color = Color.green;
            if(FB.IsLoggedIn)
            {
                SpriteStateLogin.color = Color.green;
            }
            else
            {
                SpriteStateLogin.color = Color.white;
            }
        }
	}

    /// <summary>
    /// 初试化 face book 游戏
    /// </summary>
    void InitFB()
    {
        // Init finishes asynchronously: mIsInit becomes true when the SDK invokes this lambda, not
        // when FB.Init returns.
        FB.Init(()=> 
            {
                Debug.Log("Init Complete");
                mIsInit = true;
            }
        );
    }
    /// <summary>
    /// 登入 Face book 游戏
    /// </summary>
    void OnclickLogin() 
    {
        //权限于声明放入到 permissions 这个参数中。
        //可能的权限参考官方文档：http://developers.facebook.com/docs/facebook-login/permissions/
        //登录的时候我们可能会显式的检查 CURRENT_ACCESS_TOKEN 被清空。 加入我们没有这么做，我们可能最后认为用户登录了，而事实上用户没有。
        //登录的时候我们还可能需要检查返回的权限是否被用户授权。 加入我们没有检查用户授权的权限，事情将会以未知的方式失败。
        FB.Login("email,publish_actions",(FBResult result)=> 
            {
                // Only the raw result text is logged; login state is read from FB.IsLoggedIn in
                // Update, not from this result.
                Debug.Log("Login : "+result.Text);
            }
        );

        
    }
    /// <summary>
    /// 登出 Face book 游戏
    /// </summary>
    void OnclickLogout() 
    {
        //由于一些未知的原因如果你想登出的话主动的调用这个函数是最好的方法
        if (FB.IsLoggedIn)
        {
            // Guarded so a click while logged out does nothing.
            FB.Logout();
        }
    }

    /// <summary>
    /// 调用接口 1
    /// </summary>
    void OnclickAPI1() 
    {
        //Face book 接口调用，请参考：http://developers.facebook.com/docs/reference/api/ 并结合模拟器查看

        //Me:返回用户的信息，通过access_token认证，语法:graph.facebook.com/me
        FB.API("/me?fields=name,email", HttpMethod.GET, 
            (FBResult result) =>
            {
                Debug.Log("Text:" + result.Text);

                Debug.Log(result.Texture);
                //key value:
                //name
                //id
                var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
                // MiniJSON turns the response into a string-keyed dictionary, and the "name" field
                // is cast to string for the label.
                LableName.text = (string)dict["name"];
            }
        );

        //friends:返回当前用户在FB上的朋友列表，语法:GET /v2.2/me/friends
        FB.API("/me?fields=friends.limit(100).fields(name,id,picture)", HttpMethod.GET, (FBResult result) =>
            {
                Debug.Log("Text:" + result.Text);
                Debug.Log(result.Texture);

                //key value:
                //summary
                //data -> id[3]
                //name

                var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;

                //friends
                var fr = dict["friends"] as Dictionary<string, object>;

                // The friend list is nested as friends then data. For example
                // {"friends":{"data":[{"name":"A","id":"1"}]}} yields one entry.
                var data = fr["data"] as List<object>;

                // Each element is cast to a dictionary so InitFriends receives a typed list; the
                // as cast leaves null for any element that is not a JSON object.
                List<Dictionary<string, object>> dics = new List<Dictionary<string, object>>();
                foreach (var d in data)
                {
                    var dd = d as Dictionary<string, object>;
                    dics.Add(dd);
                }

                // InitFriends replaces whatever list is already shown, so pressing the button
                // again rebuilds the list rather than appending to it.
                InitFriends(dics);
            }
        );

        //me/picture:返回用户的头像，语法:GET /v2.2/me/picture
        FB.API("/me/picture?redirect=false&type=square", HttpMethod.GET, (FBResult result) => 
            {
                Debug.Log("Text:" + result.Text);
                Debug.Log(result.Texture);

                //height
                //width
                //url
                //is_silhouette

                var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
                // With redirect=false the picture endpoint answers with JSON describing the image
                // instead of the image itself, and the address sits under data.url.
                var data = dict["data"]  as Dictionary<string, object>;

                Debug.Log("url:" + data["url"]);

                // The URL is downloaded by the coroutine, so the icon appears some frames after
                // this callback returns.
                StartCoroutine(LoadImg((string)(data["url"]), TextureIcon));
                
            }
        );

    }
    /// <summary>
    /// 调用接口 2
    /// </summary>
    void OnclickAPI2() 
    {
        //Feed:向用户的好友或群中发布新消息
        //link，产品指向的URL。例如，如果你发布了一个故事讲述你的用户购买了鞋子，你会在此处输入指向鞋子销售页的链接
        //linkName，在story title中展现的文本
        //linkCaption，链接下方的灰色小字，大约在链接title和正文之间
        //linkDescription，是分享故事title中可选的、可任意定制的描述
        //picture，是分享title左边显示的图片网址，如果不指定，会显示你包含该代码的Page的头像


        FB.Feed(
                link: "http://www.game-site.example/",
                linkName: "快来参加城堡守卫战",
                linkCaption: "来自示例工作室",
                linkDescription: "你已经打败黑暗大魔王，快来领取奖励吧",
                picture: "http://203.0.113.10/Castle/images/ceshi.jpg",
                callback: (FBResult result) =>
                {
                    Debug.Log("Feed Call Back : "+result.Text);
                }
        );

    }
    /// <summary>
    /// 调用接口 3
    /// </summary>
    void OnclickAPI3() 
    {
        // Opens the app request dialog with placeholder message, data and title. Null to,
        // excludeIds and maxRecipients leave recipient choice to the dialog, and filters is a JSON
        // array of selector filter names.
        FB.AppRequest(
                    message: "message",
                    to: null,
                    filters: "[\"all\",\"app_non_user\"]",
                    excludeIds: null,
                    maxRecipients: null,
                    data: "data",
                    title: "title",
                    callback: (FBResult result) =>
                        {
                            Debug.Log(result.Text);
                        }
                    );

    }

    /// <summary>
    /// Asks the SDK for the deep link the app was opened with and only logs the result text.
    /// </summary>
    void OnclickAPI4() 
    {

        //this will return a Dictionary<string, string> which is the key/value pair of the query parameters As well as the route if Custom URL Scheme deep linking is used. For example, a URL which looks like so: myscheme://product?id=1234 would return the following Dictionary:
        //
        //{"route", "/product"}, {"id", "1234"}

        FB.GetDeepLink((FBResult result) => 
            {
                Debug.Log(result.Text);
            }
        );

    }


    /// <summary>
    /// Coroutine that downloads urlIcon, decodes it into a new Texture2D and assigns that texture
    /// to the given UITexture. Several can run at once, one per friend icon.
    /// </summary>
    IEnumerator LoadImg(string urlIcon, UITexture texture)
    {
        WWW url = new WWW(urlIcon);

        Texture2D textFb2 = new Texture2D(56, 56, TextureFormat.DXT1, false);

        // Yielding the WWW suspends the coroutine until the download completes, so the texture is
        // filled only after the data has arrived.
        yield return url;

        url.LoadImageIntoTexture(textFb2);

        texture.mainTexture = textFb2;
    }

    /// <summary>
    /// 初试化好友
    /// </summary>
    /// <param name="friends"></param>
    void InitFriends(List<Dictionary<string, object>> friends)
    {
        // Destroys the clones from the previous call so repeated requests do not stack duplicate
        // icons.
        foreach(var i in icons)
        {
            Destroy(i.gameObject);
        }
        icons.Clear();

        // The template is hidden so only clones appear in the table; it stays in the scene as the
        // source for every Instantiate.
        FriendIconModel.gameObject.SetActive(false);

        foreach (var d in friends)
        {
            var name = (string)(d["name"]);
            var id = (string)(d["id"]);

            FriendIcon icon = Instantiate(FriendIconModel, FriendIconModel.transform.position, Quaternion.identity) as FriendIcon;
            // Setting parent keeps the clone's world transform, which can alter its local scale;
            // copying the template's localScale afterwards makes each clone match the template
            // inside the table.
            icon.transform.parent = FriendIconModel.transform.parent;
            icon.transform.localScale = FriendIconModel.transform.localScale;
            
            icon.LabelName.text = name;
            icon.gameObject.SetActive(true);

            // A picture is optional; without one the clone keeps whatever texture it copied from
            // the template.
            if (d.ContainsKey("picture"))
            {
                var pic = d["picture"] as Dictionary<string, object>;
                var data = pic["data"] as Dictionary<string, object>;
                Debug.Log("url:" + data["url"]);
                string urlIcon = (string)(data["url"]);

                StartCoroutine(LoadImg(urlIcon, icon.TextureIcon));

            }

            icons.Add(icon);
        }

        // Lays out all new children in one pass after the loop has added them.
        TableFriends.Reposition();
    }
}
