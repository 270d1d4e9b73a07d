/*
 * Shows one monster type with a count in a sentry room station list. InitIcon looks up the
 * template and fills face, count and level, UpdateIcon changes only the count, and both buttons
 * report the template to mOnlickButton.
 */
using UnityEngine;



public class MonsterStationIcon : MonoBehaviour {


    public UIButton ButtonIcon;
    public UISprite BackGround;
    public UISprite Face;
    public UILabel Number;
    public UIButton Button;

    public UITable TableStar;
    public GameObject StarModel;
    public UILabel LevelValue;

    public OnlickButton mOnlickButton;

    private bool mIsMyMonster;
    public MonsterTemplate mMonsterTemplate;
    private SentryRoom mSentryRoom;

	// Use this for initialization
	void Start () {
        ButtonIcon.onClick.Add(new EventDelegate(this.OnlickIcon));
        if (Button != null)
            Button.onClick.Add(new EventDelegate(this.OnlickInfo));
	}
	
	// Update is called once per frame
	void Update () {
        // For the player's own monsters, the face is grayed every frame the sentry room cannot
        // station one more of this type. Other monsters keep their atlas, and mSentryRoom is not
        // read for them.
        if (mIsMyMonster)
        {
            if (mSentryRoom.IsCanStationOneMonster(mMonsterTemplate))
            {
                Face.atlas = GameGui.AtlasBack(Face.atlas);
            }
            else
            {
                Face.atlas = GameGui.AtlasToGray(Face.atlas);
            }
        }
	}


    public void InitIcon(EMonsterType type, int number, bool isMyMonster, SentryRoom sentryRoom)
    {
        mIsMyMonster = isMyMonster;
        mSentryRoom = sentryRoom;
        mMonsterTemplate = GameWorld.GetMonsterTemplateByType(type);

        Face.spriteName = mMonsterTemplate.Face;
        Number.text = number + "";

        InitStar(mMonsterTemplate.Level);
    }


    public void UpdateIcon(int number)
    {
        Number.text = number + "";
    }


    private void InitStar(int number)
    {
        LevelValue.text = number+"";
    }



    private void OnlickInfo()
    {
        // The third argument tells the receiver which button was pressed: false for the info
        // button, true for the icon.
        mOnlickButton(mMonsterTemplate, mIsMyMonster, false);
    }

    private void OnlickIcon()
    {
        mOnlickButton(mMonsterTemplate, mIsMyMonster, true);
    }
}
