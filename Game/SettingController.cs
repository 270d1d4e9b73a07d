/*
 * Settings panel. BeforeShow loads the saved music and sound volumes into the sliders, draws the
 * notification state, and shows the rename button only when the account system allows a name
 * change. Each frame, PresentData applies slider moves through GameApp's volume setters and swaps
 * the Facebook login and logout buttons to match FB.IsLoggedIn. Button handlers open the help URL,
 * start a Facebook login or logout, load the privacy policy text, toggle push notifications or
 * open the user-name panel.
 */
using UnityEngine;

public class SettingController : GuiController
{
    public UIButton ButtonLanguage;
    public UISlider MusicSlider;
    public UISlider SoundSlider;
    public UIButton ButtonHelp;
    public UIButton ButtonFBLogin;
    public UIButton ButtonFBLogout;
    public UIButton ButtonPrivacyPolicy;
    public UILabel LabelPrivacyPolicy;
    public UIButton ButtonNotifications;
    public GameObject ObjNotificationsOff;
    public UIButton ButtonRename;
    /// <summary>
    /// Starts empty; whatever value is assigned to this serialized field is passed unchanged to
    /// Application.OpenURL by the help button.
    /// </summary>
    public string URL = string.Empty;

    private void Start()
    {
        this.ButtonLanguage.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnclickLanguage)));
        this.ButtonHelp.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnclickHelp)));
        this.ButtonFBLogin.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnclickFBLogin)));
        this.ButtonFBLogout.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnclickFBLogout)));
        this.ButtonPrivacyPolicy.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnclickPrivacyPolicy)));
        this.ButtonNotifications.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnclickNotifications)));
        this.ButtonRename.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnclickRename)));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(base.gameObject);
        // Sliders are set from the saved values before the first PresentData, so its comparison
        // finds no difference and does not reapply unchanged volumes.
        this.MusicSlider.value = LocalSaved.Instance.MusicVolume;
        this.SoundSlider.value = LocalSaved.Instance.SoundVolume;
        this.UpdatePush();
        this.ButtonRename.gameObject.SetActive(GameApp.AccountSystem.mIsCanChangeName);
    }

    public override void PresentData(float elapsed)
    {
        // Compared against the saved value every frame, so the setter runs only while the slider
        // differs from what is stored.
        if (this.MusicSlider.value != LocalSaved.Instance.MusicVolume)
        {
            GameApp.SetMusicVolume(this.MusicSlider.value);
        }
        if (this.SoundSlider.value != LocalSaved.Instance.SoundVolume)
        {
            GameApp.SetSoundVolume(this.SoundSlider.value);
        }
        // Login state is polled every frame, so the buttons follow any change without a callback
        // from FBController.
        if (FB.IsLoggedIn)
        {
            this.ButtonFBLogout.gameObject.SetActive(true);
            this.ButtonFBLogin.gameObject.SetActive(false);
        }
        else
        {
            this.ButtonFBLogout.gameObject.SetActive(false);
            this.ButtonFBLogin.gameObject.SetActive(true);
        }
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(base.gameObject);
    }

    /// <summary>
    /// Empty handler: the language button is wired in Start but has no effect.
    /// </summary>
    public void OnclickLanguage()
    {
    }

    public void OnclickHelp()
    {
        Application.OpenURL(URL);
    }

    public void OnclickFBLogin()
    {
        FBController.Login();
    }

    public void OnclickFBLogout()
    {
        FBController.Logout();
    }

    public void OnclickPrivacyPolicy()
    {
        // The callback is set before the load so the response is routed to ResponsePrivacyPolicy.
        GameApp.WWWFileHandle.ResponseMessage = new ResponseMessage(this.ResponsePrivacyPolicy);
        GameApp.WWWFileHandle.LoadPrivacyPolicy();
    }

    void OnclickNotifications()
    {
        // Passes the opposite of the saved flag: 1 when it is 0, and 0 for any other value.
        GameApp.msInstance.PushControl(LocalSaved.Instance.IsOpenPush == 0 ? 1 : 0);
        UpdatePush();
    }

    void UpdatePush()
    {
        // The "off" marker shows only when the saved push flag is exactly 0.
        if (LocalSaved.Instance.IsOpenPush == 0)
            ObjNotificationsOff.SetActive(true);
        else
            ObjNotificationsOff.SetActive(false);
    }

    private void ResponsePrivacyPolicy(string res, XTable message)
    {
        // A response without "Content" leaves the label's current text unchanged.
        if (message.Contains("Content"))
        {
            this.LabelPrivacyPolicy.text = message.String("Content", new object[0]);
        }
    }

    void OnclickRename()
    {
        GameApp.GameGui.OpenUI(EUiPanel.InputUserName);
    }
}
