/*
 * Feedback form that uploads the typed text with the player's name and id, or "Anonymous" and "0"
 * when there is no player town. After each send, a cooldown of mSendTimeCD units of
 * GameApp.GameSystemTime greys out the send button and shows the remaining time. An input still
 * equal to the text it held when the panel was first shown counts as empty.
 */
using UnityEngine;
using System.Collections.Generic;
public class FeedbackController : GuiController
{

    public UIButton ButtonSend; //发送按键
    public UIInput InputValue;//输入框
    public UILabel PlayerName;	//玩家的名称
    public UILabel TextTime;	//发送的时间
    public GameObject TextSend;//发送
    public GameObject Tips;// 提示语句


    /// <summary>
    /// GameSystemTime of the last send. It starts at 0, so the cooldown is already over once the
    /// system time reaches 10.
    /// </summary>
    private int mSendTime;//发送的时间

    private bool mIsCanSend;//是否可以发送
    private int mSendTimeCD = 10;//发送的CD
    /// <summary>
    /// Captured from the input the first time the panel is shown and restored into it on every
    /// later show.
    /// </summary>
    private string mDefaltContent = string.Empty;//默认内容
    private List<UIPlayAnimation> mAnimations = new List<UIPlayAnimation>();

    public FeedbackController()
        : base()
    {
    }

    // Use this for initialization
    void Start()
    {
        ButtonSend.onClick.Add(new EventDelegate(OnclickSend));
        // The button's play-animations are disabled at start and triggered by hand only after a
        // successful send.
        UIPlayAnimation[] animations = ButtonSend.GetComponents<UIPlayAnimation>();
        foreach (UIPlayAnimation animation in animations)
        {
            mAnimations.Add(animation);
            animation.enabled = false;
        }
    }

    #region 重载方法------public override void BeforeShow()------界面开启的时候

    /// <summary>
    /// 界面开启
    /// </summary>
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        if (GameApp.GameWorld.PlayerTown != null)
        {
            PlayerName.text = GameApp.GameWorld.PlayerTown.NickName;
        }
        else
        {
            PlayerName.text = "Anonymous";
        }
        Tips.SetActive(false);
        if (mDefaltContent.Length == 0)
        {
            mDefaltContent = InputValue.value;
        }
        else
        {
            InputValue.value = mDefaltContent;
        }
        // Any edit hides the Tips prompt again.
        InputValue.onChange.Add(new EventDelegate(OnChangeContent));
    }
    #endregion

    #region 定时刷新-------public override void PresentData(float elapsed)--------定时执行的方法
    /// <summary>
    /// 定时更新
    /// </summary>
    public override void PresentData(float elapsed)
    {
        // Example: a send at time 100 with a cooldown of 10, checked at time 104, gives 104 − 100
        // = 4 < 10. The timer shows 10 − 4 = 6, the button turns grey and sending is blocked.
        if (GameApp.GameSystemTime - mSendTime < mSendTimeCD)
        {
            TextTime.transform.parent.gameObject.SetActive(true);
            TextTime.text = GameWorld.GetTimeString(mSendTimeCD - (GameApp.GameSystemTime - mSendTime));
            // The atlas is swapped on every tick, so the button's look follows the cooldown state.
            ButtonSend.GetComponent<UISprite>().atlas = GameGui.AtlasToGray(ButtonSend.GetComponent<UISprite>().atlas);
            mIsCanSend = false;
            TextSend.SetActive(false);
        }
        else
        {
            TextTime.transform.parent.gameObject.SetActive(false);
            ButtonSend.GetComponent<UISprite>().atlas = GameGui.AtlasBack(ButtonSend.GetComponent<UISprite>().atlas);
            mIsCanSend = true;
            TextSend.SetActive(true);
        }
    }
    #endregion

    #region 重载方法--------public override void BeforeHidden()------------界面隐藏

    /// <summary>
    /// 界面隐藏
    /// </summary>
    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }
    #endregion

    #region 按键开始---------按键组


    /// <summary>
    /// 点击发送
    /// </summary>
    void OnclickSend()
    {
        // mIsCanSend is refreshed only by PresentData. A click during the cooldown shows the
        // WaitMore tip instead.
        if (mIsCanSend)
        {
            // Rejects empty text and text still equal to the captured default, showing Tips
            // instead of uploading.
            if (InputValue.value.Length == 0 || InputValue.value.Equals(mDefaltContent))
            {
                Tips.SetActive(true);
                return;
            }
            // The cooldown starts from this timestamp, before the upload is issued.
            mSendTime = GameApp.GameSystemTime;
            if (GameApp.GameWorld.PlayerTown != null)
            {
                // The numeric PlayerId is turned into a string by concatenation.
                GameApp.WWWFileHandle.UploadFeedback(GameApp.GameWorld.PlayerTown.NickName, GameApp.GameWorld.PlayerTown.PlayerId + string.Empty, InputValue.value);
            }
            else
            {
                GameApp.WWWFileHandle.UploadFeedback("Anonymous", "0", InputValue.value);
            }

            foreach (UIPlayAnimation ani in this.mAnimations)
            {
                ani.Play(true);
            }


            // Clearing the input means a second send needs new text.
            InputValue.value = string.Empty;
        }
        else
        {
            GameApp.GameGui.AddTips(ETipsType.WaitMore);
        }
    }

    /// <summary>
    /// 触发改变值
    /// </summary>
    void OnChangeContent()
    {
        Tips.SetActive(false);
    }
    #endregion
}
