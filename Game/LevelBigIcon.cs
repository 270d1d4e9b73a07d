/*
 * Shows a big level's star progress as earned over maximum, so 7 earned stars out of 30 read
 * "7/30", and toggles its locked look. Start wires the button and fills the star text.
 * UpdateNumber refreshes that text, reads the lock state from the town's NPC manager, and then
 * either grays the sprites, hides the stars and disables the UIButtonActivate components, or
 * reverses all of that. A click is forwarded to mOnclickIcon with BigLevelId only while mIsLock is
 * false.
 */
using UnityEngine;

public class LevelBigIcon : MonoBehaviour
{
    public UIButton ButtonIcon;
    public UILabel StarNumber;
    public int BigLevelId;
    public GameObject Lock;
    public UISprite Icon;
    public UISprite Face;
    public UISprite Bar;
    public GameObject Stars;
    public UILabel CrystalNumber;

    public OnClickLevelBigIcon mOnclickIcon;

    /// <summary>
    /// Starts false and is changed only by UpdateNumber, so clicks are forwarded until that method
    /// first runs.
    /// </summary>
    private bool mIsLock = false;
	// Use this for initialization
	void Start ()
    {
        ButtonIcon.onClick.Add(new EventDelegate(OnlickIcon));
        StarNumber.text = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(BigLevelId) + "/" + LevelTemplate.BigLevelStarMax[BigLevelId];
	}

    public void UpdateNumber()
    {
        StarNumber.text = GameApp.GameWorld.PlayerTown.mNpcManager.GetStar(BigLevelId) + "/" + LevelTemplate.BigLevelStarMax[BigLevelId];
        mIsLock = GameApp.GameWorld.PlayerTown.mNpcManager.IsLockBigLevel(BigLevelId);

        // The locked branch leaves UICenterOnClick and the UIPlayAnimation components as they
        // were; only the unlocked branch changes them.
        if (mIsLock)
        {
            Lock.SetActive(true);
            Icon.atlas = GameGui.AtlasToGray(Icon.atlas);
            Face.atlas = GameGui.AtlasToGray(Face.atlas);
            Bar.atlas = GameGui.AtlasToGray(Bar.atlas);

            Stars.SetActive(false);

            var list = transform.GetComponents<UIButtonActivate>();
            foreach (var item in list)
            {
                item.enabled = false;
            }

        }
        else
        {
            var list = transform.GetComponents<UIButtonActivate>();
            foreach (var item in list)
            {
                item.enabled = true;
            }
            Lock.SetActive(false);
            Icon.atlas = GameGui.AtlasBack(Icon.atlas);
            Face.atlas = GameGui.AtlasBack(Face.atlas);
            Bar.atlas = GameGui.AtlasBack(Bar.atlas);
            
            Stars.SetActive(true);
            

            int number = 0;          

            if (number > 0)
            {
                CrystalNumber.parent.gameObject.SetActive(true);
                CrystalNumber.text = number + "";
            }
            else
            {
                CrystalNumber.parent.gameObject.SetActive(false);
            }

            // When the icon is unlocked, centering on click is switched off and every
            // UIPlayAnimation on the object is enabled.
            UICenterOnClick mCenter = transform.GetComponent<UICenterOnClick>();
            mCenter.enabled = false;

            var animations = transform.GetComponents<UIPlayAnimation>();
            foreach (var item in animations)
            {
                item.enabled = true;
            }
        }

    }

    private void OnlickIcon()
    {
        if (!mIsLock)
        {
            // mOnclickIcon must be assigned before an unlocked icon is clicked.
            mOnclickIcon(BigLevelId);
        }        
    }
}
