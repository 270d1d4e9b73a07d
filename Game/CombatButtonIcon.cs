/*
 * A deployment-bar button for a monster or spell stack. Init stores the CombatUnit and takes the
 * face and level from the template matching its unit type. Update shows the remaining Count every
 * frame and grays the background and photo once the count is zero or below. SetLock grays the
 * photo and turns off the collider. An unlocked click passes the unit type and template to
 * mdButtonIcon.
 */
using System;
using System.Linq;
using UnityEngine;

public class CombatButtonIcon : MonoBehaviour
{
    public OnclickButtonIcon mdButtonIcon;
    public UIButton ButtonIcon;
    public UISprite Background;
    public GameObject ObjLock;
    public UISprite LevelStar1;
    public UISprite LevelStar2;
    public UISprite LevelStar3;
    public UISprite LevelStar4;
    public UISprite LevelStar5;
    public UISprite LevelStar6;
    public UILabel LevelValue;
    public UISprite Photo;
    public UILabel TextX;
    public UILabel Value;
    public CombatUnit mMonster;
    public bool mIsLock;

    void Start()
    {
        ButtonIcon.onClick.Add(new EventDelegate(OnclickIcon));
    }

    void Update()
    {
        if (mMonster != null)
        {
            // Count is read every frame, so the label follows changes made to the unit elsewhere.
            Value.text = mMonster.Count + string.Empty;
            // Nothing here restores the atlases if Count rises again; only SetLock(false) swaps
            // the photo back.
            if (mMonster.Count <= 0)
            {
                Background.atlas = GameGui.AtlasToGray(Background.atlas);
                Photo.atlas = GameGui.AtlasToGray(Photo.atlas);
            }
        }
        
    }

    public void Init(CombatUnit monster)
    {
        mMonster = monster;
        mIsLock = false;
        ObjLock.SetActive(false);
        if (monster.CombatUnitType == ECombatUnitType.Magic)
        {
            Photo.spriteName = mMonster.MagicTemplate.Face;
            LevelValue.text = mMonster.MagicTemplate.Level + string.Empty;
        }
            else if (monster.CombatUnitType == ECombatUnitType.Monster)
        {
            Photo.spriteName = mMonster.MonsterTemplate.Face;
            LevelValue.text = mMonster.MonsterTemplate.Level + string.Empty;
        }
        else
        {
            Photo.spriteName = mMonster.MagicTemplate.Face;
            LevelValue.text = mMonster.MonsterTemplate.Level + string.Empty;
        }
    }

    public void SetLock(bool isLock)
    {
        mIsLock = isLock;
        ObjLock.SetActive(mIsLock);
        if (isLock)
        {
            Photo.atlas = GameGui.AtlasToGray(Photo.atlas);
            ButtonIcon.GetComponent<BoxCollider>().enabled = false;

        }
        else
        {
            Photo.atlas = GameGui.AtlasBack(Photo.atlas);
            ButtonIcon.GetComponent<BoxCollider>().enabled = true;
        }
    }
    /// <summary>
    /// Overwrites the level label that Init set from the template.
    /// </summary>
    public void InitLevel(int level)
    { 
        LevelValue.text = level+string.Empty;
    }

    void OnclickIcon()
    {
        if (!mIsLock)
        {
            // mdButtonIcon must be assigned. It receives the unit type and the matching template, the other being null.
            bool isMagic = mMonster.CombatUnitType == ECombatUnitType.Magic;
            mdButtonIcon(mMonster.CombatUnitType,
            isMagic ? null : mMonster.MonsterTemplate, isMagic ? mMonster.MagicTemplate : null);
        }
    }
}
