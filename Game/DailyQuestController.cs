/*
 * Plays a "New" or "Complete" animation for a daily quest through InitInfo and records which quest
 * is playing. PresentData watches for the animation to stop, and only while the player or current
 * town has finished initialising, then clears that record.
 */
using UnityEngine;

public class DailyQuestController : GuiController
{
    public UISprite Icon;
    public UILocalize Direction;
    public UISlider ProgressBar;
    public UILabel ProgressValue;
    public UILabel MeatValue;
    public UILabel GoldValue;
    public UILabel CrystalValue;
    public UILabel ExpValue;
	public GameObject NewGet;
	public GameObject Complete;
    /// <summary>
    /// True from InitInfo until PresentData sees the animation stop. mCurrentPlayId holds the quest
    /// id for the same span and resets to 0.
    /// </summary>
    private bool mIsStartPlay;
	private int mCurrentPlayId;


    public DailyQuestController():base()
    {
    }

    void Start()
    {
    }
    public override void BeforeShow()
    {
    }

    public override void PresentData(float elapsed)
    {
        // With either town missing, nothing is checked, so the flags stay set until both towns
        // exist.
        if (GameApp.GameWorld.PlayerTown == null || GameApp.GameWorld.CurrentTown == null)
        {
            return;
        }

        if (GameApp.GameWorld.PlayerTown.mIsInitOver || GameApp.GameWorld.CurrentTown.mIsInitOver)
        {
            if (mIsStartPlay)
            {
                if (!animation.isPlaying)
                {
                    mIsStartPlay = false;
					mCurrentPlayId = 0;
                }
            }
        }
    }
    public override void BeforeHidden()
    {
    }


	/// <summary>
	/// isNew selects "New", otherwise "Complete". CompleteOthers makes the clip wait for any
	/// animation already playing.
	/// </summary>
	private void InitInfo(int id, bool isNew)
    {
        DailyQuestTemplate template = DailyQuestTemplate.GetTemplate(id);

        if (isNew)
        {
			animation.PlayQueued("New", QueueMode.CompleteOthers);
        }
        else
        {
			animation.PlayQueued("Complete", QueueMode.CompleteOthers);
        }
        mIsStartPlay = true;
		mCurrentPlayId = id;

        
    }
}
