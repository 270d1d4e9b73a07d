/*
 * A battle-screen button for one hero. InitInfo stores the CombatUnit and resets its health, skill
 * and stars. In an NpcDefense battle InitInfo also marks the hero as defending rather than
 * attacking. Each frame, Update finds the hero in the side's Monster dictionary by HeroType and
 * copies its health and energy into the slider, the skill fill and mHero.HeroHealthPoint. It
 * enables the skill at full energy and grays the icon once health reaches zero. A click sends an
 * undeployed attacking hero through mButtonIcon; otherwise it launches the charged skill through
 * CreatHeroSkill.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatButtonHeroIcon : MonoBehaviour
{
    /// <summary>
    /// Set the first time the hero is seen as deployed. It gates the one-time showing of the skill
    /// widgets and is not reset by InitInfo.
    /// </summary>
    private bool mIsSended;
    /// <summary>
    /// True only while the hero is alive and its energy is exactly 1. A cast clears it, so the next
    /// cast waits until Update sees full energy again.
    /// </summary>
    private bool mIsCanLaunchingSkill;
    public bool mIsLock;
    public UIButton ButtonHeroIcon;
    public UISprite SpriteFace;
    public UISprite SpriteHeroBackground;
    public GameObject ObjLock;
    public UISlider SliderHp;
    public UISprite SpriteSkill;
    public UISprite SpriteSkillIcon;
    public UITable TableStar;
    public GameObject ObjStarModel;
    public CombatUnit mHero;
    public OnclickButtonIcon mButtonIcon;
    private List<GameObject> StarList = new List<GameObject>();
    /// <summary>
    /// False for NpcDefense battles. It selects DefenceHeroDic over AttackHeroDic and changes what
    /// a click does.
    /// </summary>
    private bool mIsBattleAttack = true;

    void Start()
    {
        ButtonHeroIcon.onClick.Add(new EventDelegate(OnclickHeroIcon));
    }
    void Update()
    {
        // InitInfo must run before the first frame, because this lookup reads
        // mHero.MonsterTemplate without a null check.
        var heroDic = mIsBattleAttack ? Monster.AttackHeroDic : Monster.DefenceHeroDic;
        if (heroDic.ContainsKey(mHero.MonsterTemplate.HeroType))
        {
            // On the defending side, being in the dictionary counts as deployed, so the skill
            // widgets appear without the Assist check below.
            if (!mIsBattleAttack && !mIsSended)
            {
                mIsSended = true;
                SpriteSkillIcon.gameObject.SetActive(true);
                SpriteSkill.gameObject.SetActive(true);
            }
            //可以遍历英雄
            var hero = heroDic[mHero.MonsterTemplate.HeroType];
            if (hero == null)
            {
                return;
            }
            var target = hero.GetComponent<AttackTarget>();
            this.SliderHp.value = target.HealthPercent;
            // The fill covers the uncharged share: an energy of 0.25 leaves 0.75 of the skill
            // sprite covered.
            this.SpriteSkill.fillAmount = 1-target.Energy;
            mHero.HeroHealthPoint = target.HealthPercent;
            if (target.HealthPercent > 0)
            {
                // This is an exact float comparison, so the skill unlocks only when Energy equals
                // 1.
                if (target.Energy == 1)
                {
                    SpriteSkillIcon.gameObject.SetActive(true);
                    mIsCanLaunchingSkill = true;
                }
                else
                {
                    SpriteSkillIcon.gameObject.SetActive(false);
                    mIsCanLaunchingSkill = false;
                }
            }
            else
            {
                SpriteSkillIcon.gameObject.SetActive(false);
                mIsCanLaunchingSkill = false;
                // Runs on every frame while health is zero, and the skill stays disabled.
                SpriteFace.atlas = GameGui.AtlasToGray(SpriteFace.atlas);
                SpriteHeroBackground.atlas = GameGui.AtlasToGray(SpriteHeroBackground.atlas);
            }
        }
        // On the attacking side, deployment is known from Assist.IsSendHero. The skill widgets
        // appear the first frame it reports true.
        if (mHero!=null && !mIsSended && GameApp.BattleSystem.Assist.IsSendHero
            (mHero.MonsterTemplate.HeroType))
        {
            mIsSended = true;
            SpriteSkillIcon.gameObject.SetActive(true);
            SpriteSkill.gameObject.SetActive(true);
        }
    }

    public void InitInfo(CombatUnit hero)
    {
        mHero = hero;
        mIsLock = false;
        ObjLock.SetActive(false);
        if (GameApp.BattleSystem.Context.Settlement.BattleType ==
            EBattleType.NpcDefense)
        {
            mIsBattleAttack = false;
        }
        SpriteFace.spriteName = mHero.MonsterTemplate.Face;
        SliderHp.value = mHero.HeroHealthPoint;
        SpriteSkill.fillAmount = 0;
        SpriteSkillIcon.spriteName = mHero.MonsterTemplate.SkillTemplate.Icon;
        InitStar(mHero.HeroStar);
        SpriteSkillIcon.gameObject.SetActive(false);
        SpriteSkill.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys the previous star copies before cloning ObjStarModel once per star, so repeated
    /// InitInfo calls do not stack stars. The template itself stays hidden.
    /// </summary>
    private void InitStar(int star)
    {
        foreach (var temp in StarList)
        {
            Destroy(temp);
        }
        StarList.Clear();
        for (int i = 0; i < star; i++)
        {
            GameObject temp = (GameObject)GameObject.Instantiate(ObjStarModel, ObjStarModel.transform.position, Quaternion.identity);
            temp.transform.parent = ObjStarModel.transform.parent;
            temp.transform.localScale = ObjStarModel.transform.localScale;
            temp.SetActive(true);
            StarList.Add(temp);
        }
        ObjStarModel.SetActive(false);
        TableStar.Reposition();
    }

    
    /// <summary>
    /// Locking grays the face and disables the BoxCollider so clicks no longer arrive; unlocking
    /// restores the atlas and the collider.
    /// </summary>
    public void SetLock(bool isLock)
    {
        mIsLock = isLock;
        ObjLock.SetActive(mIsLock);
        if (isLock)
        {
            SpriteFace.atlas = GameGui.AtlasToGray(SpriteFace.atlas);
            ButtonHeroIcon.GetComponent<BoxCollider>().enabled = false;

        }
        else
        {
            SpriteFace.atlas = GameGui.AtlasBack(SpriteFace.atlas);
            ButtonHeroIcon.GetComponent<BoxCollider>().enabled = true;
        }
    }
    private void OnclickHeroIcon()
    {
        if (mIsLock)
        {
            return;
        }
        // Attacking: the first click asks the delegate to send the hero, with no magic template.
        // Later clicks cast the skill with argument 2, but only when it is charged.
        if (mIsBattleAttack)
        {
            if (!GameApp.BattleSystem.Assist.IsSendHero
            (mHero.MonsterTemplate.HeroType))
            {
                mButtonIcon(ECombatUnitType.Hero, mHero.MonsterTemplate, null);
            }
            else if (mIsCanLaunchingSkill)
            {
                GameApp.BattleSystem.CreatHeroSkill
                    (mHero.MonsterTemplate.HeroType, 2);
                mIsCanLaunchingSkill = false;
            }
        }
        else if (mIsCanLaunchingSkill)
        {
            GameApp.BattleSystem.CreatHeroSkill
                (mHero.MonsterTemplate.HeroType, 1);
            mIsCanLaunchingSkill = false;
        }
    }
}
