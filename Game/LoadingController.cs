/*
 * Runs the loading screen. Each frame, PresentData rebuilds the progress bar from the socket state
 * and the resource loader's progress, advances GameWorld's loading state, and sends timing events
 * to the GA analytics API. The bar is 0.1 while connecting, 0.2 once connected and 0.3 in the
 * later states, plus up to 0.6 from resources. Reaching 0.9 once loads template config and then
 * either logs in or starts a new game. The panel closes once the current town reports its
 * initialisation is over. The one-time GA events are guarded by flags on GAController.
 */
using UnityEngine;

public class LoadingController : GuiController
{
    public UISlider Progress;
    public GameObject Tips;
    public UILabel LabelLoadingState;
    /// <summary>
    /// Makes the 0.9 step, with its config load and login or new-game start, run only once.
    /// </summary>
    bool mLoadindFinish = false;
	/// <summary>
	/// Seconds accumulated while loading; -1 marks that the timing event has already been sent.
	/// </summary>
	float mLoadResourceTime = 0f;
	float mConnectedTime = 0f;

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(this.gameObject);
        Progress.value = 0;
        GameApp.PlayMusic("Music_Home", true);
		GameApp.GameWorld.mLoadingState = ELodingState.CreateConnect;
        int tipsCount = Tips.transform.childCount;
        // Next's upper bound is exclusive, so any one tip child can be picked and enabled.
        Tips.transform.GetChild(new System.Random().Next(0, tipsCount)).gameObject.SetActive(true);
		if(!GAController.Instance.IsShowLogo)
		{
			GAController.Instance.IsShowLogo = true;
			GA.API.Design.NewEvent("new_user:show_logo");
		}
		if(!GAController.Instance.IsStartLoading)
		{
			GAController.Instance.IsStartLoading = true;
			GA.API.Design.NewEvent("new_user:start_loading");
		}
    }

    public override void PresentData(float elapsed)
    {
        LabelLoadingState.text = "" + GameApp.GameWorld.mLoadingState;
		// The bar is rebuilt from zero every frame instead of accumulating.
		Progress.value = 0;
        float r = 0.6f;
		if(GameApp.ResLoader.Progress != 1)
		{
			mLoadResourceTime += elapsed;
		}
		else if(mLoadResourceTime >= 0)
		{
            // Rounds the time up into 3-second buckets: 7.5s gives 7/3=2, then +1=3, then *3=9,
            // and the bucket is capped at 30.
            int t = ((int)mLoadResourceTime / 3 + 1) * 3;
            t = t > 30 ? 30 : t;
			GA.API.Design.NewEvent("loading:load_resources:" + t);
			mLoadResourceTime = -1f;
		}
        if (GameApp.ClientSocket.State == ENetworkState.Connecting)
        {
            Progress.value = 0.1f;
            mConnectedTime += elapsed;
        }
        if (GameApp.ClientSocket.State == ENetworkState.Connected)
        {
            Progress.value = 0.2f;
			if(mConnectedTime >= 0)
			{
                int t = ((int)mConnectedTime / 3 + 1) * 3;
                t = t > 30 ? 30 : t;
                GA.API.Design.NewEvent("loading:connect_server:" + t);
                mConnectedTime = -1f;
            }
            // Moves to CheckVersion and sends the version request, then returns so the bar stays
            // at 0.2 this frame.
            if (GameApp.GameWorld.mLoadingState == ELodingState.CreateConnect)
            {
				GameApp.GameWorld.mLoadingState = ELodingState.CheckVersion;
                GameApp.GameWorld.SendVerDesc();
                return;
            }
            else if (GameApp.GameWorld.mLoadingState == ELodingState.LoadResources ||
                GameApp.GameWorld.mLoadingState == ELodingState.CheckAccount ||
                GameApp.GameWorld.mLoadingState == ELodingState.Finished)
            {
                Progress.value = 0.3f;
            }
        } else  { return; }
        // Reached only while connected. In LoadResources with the loader complete, this is
        // 0.3+0.6=0.9. In other states the base stays 0.2, so the bar cannot reach 0.9.
        Progress.value += 
            GameApp.ResLoader.Progress * r;
        if (!mLoadindFinish && XMath.RealEqual (Progress.value, 0.9f))
        {
            GameApp.GameWorld.mLoadingState = ELodingState.CheckAccount;
            mLoadindFinish = true;

            GameApp.msInstance.InitTemplateConfig();
            if (GameApp.AccountSystem.IsRegistered())
            {
                GameApp.AccountSystem.LoginAccount();
            }
            else
            {
                // Unregistered players get the bar pushed to full and go straight into the
                // new-game flow, closing this panel.
                Progress.value += 0.1f;
				GameApp.msInstance.GetNGController().StartNG();
                Close();
            }
        }
        // When login has brought the state to Finished, the bar is topped up from 0.9 to full.
        if (XMath.RealEqual(Progress.value, 0.9f) && GameApp.GameWorld.mLoadingState == ELodingState.Finished)
        {
                Progress.value += 0.1f;
        }
        if (GameApp.GameWorld.CurrentTown != null && GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            Close();
        }
    }
    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(this.gameObject);
		// Sent at most once while the GAController flag stays set.
		if(!GAController.Instance.IsEndLoading)
		{
			GAController.Instance.IsEndLoading = true;
			GA.API.Design.NewEvent("new_user:end_loading");
		}
    }
}
