/*
 * Shows achievement-completion pop-ups one at a time from the achievement system's shared tip
 * list. Each PresentData call checks whether the pop-up animation has finished. If a tip is
 * waiting, it fills the name and stars from the template of the tip's next level, replays the
 * animation and removes the tip from the list.
 */
using UnityEngine;

public class AchievementCompleteController : GuiController
{
    public UILocalize Name;
    public GameObject Star1;
    public GameObject Star2;
    public GameObject Star3;


    /// <summary>
    /// Taken from this object in Start; without an Animation component, PresentData never shows
    /// anything.
    /// </summary>
    private Animation mAnimation;

	// Use this for initialization
	void Start () 
    {
        mAnimation = gameObject.GetComponent<Animation>();
	}

    public override void BeforeShow()
    {
            
    }

    public override void PresentData(float elapsed)
    {
        if (mAnimation != null)
        {
            if (!mAnimation.isPlaying)
            {
                if (GameApp.AchievementSystem.mTipsList.Count > 0)
                {
                    AchievementPoint point = GameApp.AchievementSystem.mTipsList[0];
                    if (point != null)
                    {
                        // The next level must be at most 3: mReceiveLevel 2 looks up level 3,
                        // while 3 would ask for level 4 and is skipped.
                        if (point.mReceiveLevel + 1 <= 3)
                        {
                            AchievementTemplate template =
                                AchievementTemplate.AchievementDic[point.mType][point.mReceiveLevel + 1];
                            Name.SetKey(template.Names[1]);
                            InitStar(template.Level);
                            mAnimation.Play();
                            GameApp.AchievementSystem.mTipsList.Remove(point);
                        }
                    }
                }
            }
        }
    }

    public override void BeforeHidden()
    {

    }

    /// <summary>
    /// Maps 1, 2 or 3 to that many visible stars; any other value hides all three.
    /// </summary>
    private void InitStar(int number)
    {
        if (number == 3)
        {
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(true);
        }
        else if (number == 2)
        {
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(false);
        }
        else if (number == 1)
        {
            Star1.SetActive(true);
            Star2.SetActive(false);
            Star3.SetActive(false);
        }
        else
        {
            Star1.SetActive(false);
            Star2.SetActive(false);
            Star3.SetActive(false);
        }
    }
}
