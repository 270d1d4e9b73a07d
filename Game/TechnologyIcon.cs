using UnityEngine;

/// <summary>
/// One technology of the technology panel: its face and level, grey while it is not learned. A
/// click hands the icon to the panel (mOnlickIcon), which shows its details.
/// </summary>
public class TechnologyIcon : MonoBehaviour
{
    public UIButton ButtonIcon;
    public UISprite Face;
    public UILabel LevelValue;

    public OnlickIcon mOnlickIcon;
    /// <summary>
    /// The learned level's template, or the first level's while it is not learned.
    /// </summary>
    public TechnologyTemplate mTechnologyTemplate;

    void Start()
    {
        ButtonIcon.onClick.Add(new EventDelegate(OnClickIcon));
    }

    public void InitTechnologyIcon(TechnologyTemplate template, bool isLearned)
    {
        mTechnologyTemplate = template;
        if (isLearned)
        {
            LevelValue.text = template.Level + string.Empty;
            Face.atlas = GameGui.AtlasBack(Face.atlas);
        }
        else
        {
            LevelValue.text = "0";
            Face.atlas = GameGui.AtlasToGray(Face.atlas);
        }
    }

    private void OnClickIcon()
    {
        mOnlickIcon(this);
    }
}
