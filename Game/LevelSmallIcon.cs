/*
 * One small level inside a big level. Init stores both indices, labels the level number, and sets
 * both sprites from the LevelDic template for that pair. It then calls UpdateInfo, which reads the
 * star count, crystal count and lock state from the town's NPC manager. UpdateInfo lights up to
 * three stars, shows the crystal icon when the count is above zero, and grays both sprites and
 * hides Defense when the level is locked. A click passes the whole component to mOnlickIcon
 * whatever the lock state; mIsLock and mSmallLevel are public fields the receiver can read.
 */
using UnityEngine;

public class LevelSmallIcon : MonoBehaviour
{
    public UIButton ButtonIcon;
    public UILabel LevelNumber;
    public GameObject Star_1;
    public GameObject Star_2;
    public GameObject Star_3;
    public GameObject Lock;
    public UISprite BigIcon;
    public GameObject Defense;
    public UISprite Icon;

    public GameObject CrystalIcon;

    public OnclickLevelSmallIcon mOnlickIcon;

    private int mBigLevel;
    public int mSmallLevel;
    private int mStarNumber;
    public bool mIsLock = false;

    // Use this for initialization
    void Start()
    {
        ButtonIcon.onClick.Add(new EventDelegate(OnclickIcon));
    }

    public void Init(int bigLevel,int smalLevel,int starNumber)
    {
        mBigLevel = bigLevel;
        mSmallLevel = smalLevel;
        // Overwritten by the star count that UpdateInfo fetches at the end of Init.
        mStarNumber = starNumber;
        LevelNumber.text = mSmallLevel + "";

        // Both indices must exist in LevelDic, or the dictionary lookup throws.
        LevelTemplate mTemplate = LevelTemplate.LevelDic[bigLevel][smalLevel];

        Icon.spriteName = mTemplate.Icon;
        BigIcon.spriteName = mTemplate.Icon;
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        mStarNumber = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(mBigLevel, mSmallLevel);
        UpdateStar(mStarNumber);

        var crystalNumber = GameApp.GameWorld.PlayerTown.mNpcManager.GetCrystalNumbers(mBigLevel, mSmallLevel);
        CrystalIcon.SetActive(crystalNumber > 0 ? true : false);

        mIsLock= GameApp.GameWorld.PlayerTown.mNpcManager.IsLockSmallLevel(mBigLevel, mSmallLevel);
        if (mIsLock)
        {
            Lock.SetActive(true);
            Defense.SetActive(false);
            Icon.atlas = GameGui.AtlasToGray(Icon.atlas);
            BigIcon.atlas = GameGui.AtlasToGray(BigIcon.atlas);
        }
        else
        {
            Lock.SetActive(false);
            Defense.SetActive(true);
            Icon.atlas = GameGui.AtlasBack(Icon.atlas);
            BigIcon.atlas = GameGui.AtlasBack(BigIcon.atlas);
        }
    }



    /// <summary>
    /// Each star is on when the count reaches its index, so 2 lights Star_1 and Star_2 but not
    /// Star_3; any count of 3 or more lights all three, and a count of 0 or less lights none.
    /// </summary>
    private void UpdateStar(int number)
    {
        if (number >= 1)
        {
            Star_1.SetActive(true);
        }
        else
        {
            Star_1.SetActive(false);
        }
        if (number >= 2)
        {
            Star_2.SetActive(true);
        }
        else
        {
            Star_2.SetActive(false);
        }
        if (number >= 3)
        {
            Star_3.SetActive(true);
        }
        else
        {
            Star_3.SetActive(false);
        }
    }


    private void OnclickIcon()
    {
        mOnlickIcon(this);
    }
}
