/*
 * Technology tree screen for the current town's laboratory. The first show builds a map from ten
 * technology types to their icons and wires their clicks. Every show then refreshes the reset
 * cooldown display, each mapped icon and the remaining-points label. Each frame, PresentData
 * updates the reset countdown and its crystal price. Clicking an icon stores it in mChoiseIcon and
 * fills the detail panel through InitDirection, which also sets isCanUpgrade. The upgrade button
 * acts only when that flag is set, then learns the technology and redraws; the reset button resets
 * the laboratory's technologies and redraws.
 */
using UnityEngine;
using System.Collections.Generic;

public class TechnologyController : GuiController
{
    public UIButton ButtonReset;
    public UISprite ResetBackGround;
    public GameObject TextReset;
    public GameObject TextResetNow;
    public UILabel ResetNowValue;
    public GameObject TextResetTime;
    public UILabel ResetTime;

    public GameObject DirectionBG;
    public UIButton ButtonUpgrade;
    public UISprite UpgradeBackground;
    public UILabel UpgradePrice;
    public GameObject TextLevelMax;
    public GameObject TextLocked;
    public UILabel Direction;
    public UILabel Name;
    public UILabel NextDirection;

    public GameObject Note;
    public UILabel LockName;
    public UILabel LockLevel;

    public UILabel TrainValue;

    public TechnologyIcon IconArcherarmor;
    public TechnologyIcon IconArrogantKnight;
    public TechnologyIcon IconBrimstone;
    public TechnologyIcon IconCheapbats;
    public TechnologyIcon IconClusterbomb;
    public TechnologyIcon IconDecapitation;
    public TechnologyIcon IconErosion;
    public TechnologyIcon IconExtraAward;
    public TechnologyIcon IconFirebolt;
    public TechnologyIcon IconFirstAid;
    public TechnologyIcon IconFrozen;
    public TechnologyIcon IconGrimReaper;
    public TechnologyIcon IconHighland;
    public TechnologyIcon IconImmaterial;
    public TechnologyIcon IconImplosion;
    public TechnologyIcon IconImpregnable;
    public TechnologyIcon IconIronfurGrizzly;
    public TechnologyIcon IconMagicFire;
    public TechnologyIcon IconMagicshield;
    public TechnologyIcon IconMagicSquama;
    public TechnologyIcon IconMultiarrow;
    public TechnologyIcon IconOrcSharparrow;
    public TechnologyIcon IconPoisonSpike;
    public TechnologyIcon IconRoseCrown;
    public TechnologyIcon IconShockrock;
    public TechnologyIcon IconSiegeGrizzly;
    public TechnologyIcon IconSkeletonWarrior;
    public TechnologyIcon IconSorceryTail;
    public TechnologyIcon IconSunderarmor;
    public TechnologyIcon IconUndead;

    public UITable TableTechnology;

    /// <summary>
    /// Refreshed from CurrentTown on each show; while it is null, neither the reset display nor the
    /// icons are updated.
    /// </summary>
    Laboratory mLaboratory;
    /// <summary>
    /// True when no reset cooldown remains; UpdateResetInfo compares it with the laboratory so it
    /// toggles the labels only when the state flips, not every frame.
    /// </summary>
    bool mIsResetCoolDown;
    Dictionary<ETechlonogyType, TechnologyIcon> mIcons;

    /// <summary>
    /// Null until the first icon click; InitDirection reads it, so it must be set before
    /// InitDirection runs.
    /// </summary>
    TechnologyIcon mChoiseIcon;
    /// <summary>
    /// Set only by InitDirection for the chosen icon, and checked by OnlickUpgrade before learning
    /// anything.
    /// </summary>
    bool isCanUpgrade;

    void Start()
    {
        ButtonReset.onClick.Add(new EventDelegate(OnlickReset));
        ButtonUpgrade.onClick.Add(new EventDelegate(OnlickUpgrade));
        // The detail panel stays hidden until an icon is chosen.
        DirectionBG.SetActive(false);
    }

    public override void BeforeShow()
    {
        // The map is built once; later shows only refresh icon contents.
        if (mIcons == null)
        {
            mIcons = new Dictionary<ETechlonogyType, TechnologyIcon>();
            InitIconsDic();
        }

        mLaboratory = GameApp.GameWorld.CurrentTown.Laboratory;
        if (mLaboratory != null)
        {
            InitResetInfo();
            UpdateIcons();
        }
    }

    public override void PresentData(float elapsed)
    {
        if (mLaboratory != null)
        {
            UpdateResetInfo();
        }
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.CloseUI(EUiPanel.Technology);
    }

    void InitResetInfo()
    {
        // Sets the flag and label visibility unconditionally, so UpdateResetInfo's transition
        // checks start from a state that matches the labels.
        if (mLaboratory.mTechnologyResetTimeLeft > 0)
        {
            mIsResetCoolDown = false;

            TextReset.SetActive(false);
            TextResetNow.SetActive(true);
            TextResetTime.SetActive(true);

            // The crystal price comes from the remaining time; the countdown text uses the time
            // truncated to int.
            ResetNowValue.text = GameWorld.TimeCostCrystal(mLaboratory.mTechnologyResetTimeLeft) + string.Empty;
            ResetTime.text = GameWorld.GetTimeString((int)mLaboratory.mTechnologyResetTimeLeft) + string.Empty;
        }
        else
        {
            mIsResetCoolDown = true;

            TextReset.SetActive(true);
            TextResetNow.SetActive(false);
            TextResetTime.SetActive(false);

            ResetTime.text = string.Empty;
        }
    }

    void UpdateResetInfo()
    {
        if (mLaboratory.mTechnologyResetTimeLeft > 0)
        {
            // Switches to the countdown labels only on the frame the cooldown appears, for example
            // after a reset started one.
            if (mIsResetCoolDown)
            {
                mIsResetCoolDown = false;

                TextReset.SetActive(false);
                TextResetNow.SetActive(true);
                TextResetTime.SetActive(true);
            }
            
            int currency = GameWorld.TimeCostCrystal(mLaboratory.mTechnologyResetTimeLeft);
            // The price turns red when the player's crystals cannot cover it, and white otherwise;
            // this is rechecked every frame.
            if (GameWorld.IsEnoughResouce(ECurrencyType.Crystal, currency))
                ResetNowValue.color = Color.white;
            else
                ResetNowValue.color = Color.red;

            ResetNowValue.text = currency + string.Empty;
            ResetTime.text = GameWorld.GetTimeString((int)mLaboratory.mTechnologyResetTimeLeft) + string.Empty;
        }
        else
        {
            // When the countdown reaches zero, the labels switch back to the plain reset text
            // once.
            if (!mIsResetCoolDown)
            {
                mIsResetCoolDown = true;

                TextReset.SetActive(true);
                TextResetNow.SetActive(false);
                TextResetTime.SetActive(false);

                ResetTime.text = string.Empty;
            }
        }
    }

    private void InitIconsDic()
    {
        mIcons.Add(ETechlonogyType.MagicShield, IconMagicshield);
        mIcons.Add(ETechlonogyType.FireBolt, IconFirebolt);
        mIcons.Add(ETechlonogyType.MultiArrow, IconMultiarrow);
        mIcons.Add(ETechlonogyType.Frozen, IconFrozen);
        mIcons.Add(ETechlonogyType.SunderArmor, IconSunderarmor);
        mIcons.Add(ETechlonogyType.ClusterBomb, IconClusterbomb);
        mIcons.Add(ETechlonogyType.PoisonSpike, IconPoisonSpike);
        mIcons.Add(ETechlonogyType.Brimstone, IconBrimstone);
        mIcons.Add(ETechlonogyType.MagicFire, IconMagicFire);
        mIcons.Add(ETechlonogyType.ShockRock, IconShockrock);

        foreach (TechnologyIcon icon in mIcons.Values)
        {
            // Every mapped icon reports clicks to OnlickIcon, which selects it and fills the
            // detail panel.
            icon.mOnlickIcon = new OnlickIcon(OnlickIcon);
        }
    }

    private void UpdateIcons()
    {
        foreach (ETechlonogyType t in mIcons.Keys)
        {
            TechnologyIcon icon = mIcons[t];
            icon.gameObject.SetActive(true);
            // Learned technologies show the laboratory's stored template, flagged true; unlearned
            // ones show the level-1 template for that type, flagged false.
            if (mLaboratory.mTechnologies.ContainsKey(t))
            {
                icon.InitTechnologyIcon(mLaboratory.mTechnologies[t], true);
            }
            else
            {
                TechnologyTemplate firstLevel = TechnologyTemplate.TechnologyDic[t][1];
                icon.InitTechnologyIcon(firstLevel, false);
            }
        }

        // Shows remaining over maximum points, e.g. max 20 with 8 used gives "12/20".
        TrainValue.text = (mLaboratory.mTechnologyPointMax - mLaboratory.mTechnologyPointUsed) + "/" + mLaboratory.mTechnologyPointMax;
    }

    private void InitDirection()
    {
        // Cases: laboratory level below UnlockLevel means locked with no price; learned with a
        // nonzero UpdateTo offers that next template; learned with UpdateTo 0 is max level;
        // unlearned offers the shown template itself.
        DirectionBG.SetActive(true);
        TechnologyTemplate template = mChoiseIcon.mTechnologyTemplate;
        TechnologyTemplate upgradeTemplate = null;

        // Cleared on every call so a true value left from a previously chosen icon cannot carry
        // over.
        isCanUpgrade = false;

        if (GameApp.GameWorld.CurrentTown.Laboratory.FacilityTemplate.Level < template.UnlockLevel)
        {
            // The button background is grayed for locked or maxed technologies and restored with
            // AtlasBack in the other cases, since the same sprite is reused for every choice.
            this.UpgradeBackground.atlas = GameGui.AtlasToGray(UpgradeBackground.atlas);
            TextLocked.SetActive(true);
            TextLevelMax.SetActive(false);
            UpgradePrice.text = string.Empty;
        }
        else
        {
            this.UpgradeBackground.atlas = GameGui.AtlasBack(UpgradeBackground.atlas);
            TextLocked.SetActive(false);

            if (mLaboratory.mTechnologies.ContainsKey(template.TechlonogyType))
            {
                if (template.UpdateTo != 0)
                {
                    upgradeTemplate = TechnologyTemplate.msTemplates[template.UpdateTo];
                    TextLevelMax.SetActive(false);
                }
                else
                {
                    TextLevelMax.SetActive(true);
                    UpgradePrice.text = string.Empty;
                    this.UpgradeBackground.atlas = GameGui.AtlasToGray(UpgradeBackground.atlas);
                }
            }
            else
            {
                TextLevelMax.SetActive(false);
                upgradeTemplate = template;
            }

            if (upgradeTemplate != null)
            {
                UpgradePrice.text = upgradeTemplate.UpgradeCosts + string.Empty;
                // Affordable only when the cost fits the unspent points: cost 3 with max 20 and 18
                // used leaves 2, so the price is red and upgrading stays off.
                if (upgradeTemplate.UpgradeCosts <= mLaboratory.mTechnologyPointMax - mLaboratory.mTechnologyPointUsed)
                {
                    this.UpgradePrice.color = Color.white;
                    isCanUpgrade = true;
                }
                else
                {
                    this.UpgradePrice.color = Color.red;
                }
            }
        }

        // The prerequisite note shows only when there is a template to learn and the laboratory
        // reports it cannot be learned yet.
        if (upgradeTemplate == null || (upgradeTemplate != null && mLaboratory.IsCanLearnTechnology(upgradeTemplate)))
        {
            Note.SetActive(false);
        }
        else
        {
            Note.SetActive(true);

            // The prerequisite is looked up by type and then by level in TechnologyDic, giving the
            // name and level to display.
            TechnologyTemplate lockTemplate = TechnologyTemplate.TechnologyDic[upgradeTemplate.RequirementType][upgradeTemplate.RequirementLevel];
            LockName.text = lockTemplate.Names[(int)GameApp.msLanguage];
            LockLevel.text = lockTemplate.Level + string.Empty;
        }

        // Names and descriptions are arrays indexed by the current language's enum value.
        Direction.text = template.Informations[(int)GameApp.msLanguage];
        Name.text = template.Names[(int)GameApp.msLanguage];

        // The next-level description is hidden when nothing is offered, that is when locked or at
        // max level.
        if (upgradeTemplate != null)
        {
            NextDirection.gameObject.SetActive(true);
            NextDirection.text = upgradeTemplate.Informations[(int)GameApp.msLanguage];
        }
        else
        {
            NextDirection.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Calls InitDirection afterwards only when an icon has been chosen, since it reads
    /// mChoiseIcon.
    /// </summary>
    private void OnlickReset()
    {
        // Icons and the points label are redrawn after the reset so they match the laboratory's
        // new state.
        mLaboratory.ResetTechnology();
        UpdateIcons();
        if (mChoiseIcon != null)
            InitDirection();
    }

    private void OnlickUpgrade()
    {
        // The flag can only be true after InitDirection ran for a chosen icon, so mChoiseIcon is
        // set whenever this branch runs.
        if (isCanUpgrade)
        {
            mLaboratory.LearnOneTechnology(mChoiseIcon.mTechnologyTemplate.TechlonogyType);
            // Icons and the detail panel are redrawn for the same chosen icon after learning,
            // updating points, price and next-level text.
            UpdateIcons();
            InitDirection();
        }
    }

    private void OnlickIcon(TechnologyIcon icon)
    {
        // The chosen icon is kept so the upgrade and reset handlers can redraw its details later.
        mChoiseIcon = icon;
        InitDirection();
    }
}
