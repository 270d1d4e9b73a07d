/*
 * A UI icon that shows one HandfulMonster's face and its number, start and interval values, or a
 * greyed placeholder when marked temporary. Update redraws it every frame from mMonster and
 * mIsTemporary, so the owner only sets those fields and mOnlickIcon. A click passes the icon
 * itself to that delegate.
 */
using UnityEngine;

public delegate void OnlickNpcToolIcon(NpcToolIcon npcToolIcon);

public class NpcToolIcon : MonoBehaviour 
{
    public UIButton ButtonIcon;
    public UISprite BackGround;
    public UISprite Face;
    public UILabel Number;
    public UILabel StartTime;
    public UILabel IntervalTime;

    public HandfulMonster mMonster;
    public bool mIsTemporary;

    public OnlickNpcToolIcon mOnlickIcon;

	// Use this for initialization
	void Start () 
    {
        ButtonIcon.onClick.Add(new EventDelegate(OnclickIcon));
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(mIsTemporary)
        {
            BackGround.atlas = GameGui.AtlasToGray(BackGround.atlas);
            Face.spriteName = "but_x";
            Number.text = string.Empty;
            StartTime.text = string.Empty;
            IntervalTime.text = string.Empty;
        }
        else
        {
            BackGround.atlas = GameGui.AtlasBack(BackGround.atlas);
            // Reads mMonster each frame, so a non-temporary icon needs SetMonster called before it
            // becomes active.
            Face.spriteName = mMonster.mTemplate.Face;
            Number.text = mMonster.mNumbers + string.Empty;
            StartTime.text = mMonster.mStartTime + string.Empty;
            IntervalTime.text = mMonster.mIntervalTime + string.Empty;

        }

	}

    public void SetMonster(HandfulMonster monster) 
    {
        mMonster = monster;
    }

    void OnclickIcon() 
    {
        // Called without a null check, so mOnlickIcon must be assigned before the button can be
        // clicked.
        mOnlickIcon(this);
    }
}
