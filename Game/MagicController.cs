/*
 * Panel for the selected magic room. On show, it takes the room from GameGui.ChoisedFacility and
 * fills five fixed icon and label pairs, one per magic type, from the laboratory's research
 * levels. Each frame, PresentData shows the room's total time left and the crystal price to finish
 * now. It greys the price background when the town lacks that much crystal, and it updates the
 * point counter and slider. The finish-now button calls the room's FinishNow.
 */
using UnityEngine;

public class MagicController : GuiController
{
    public UIButton ButtonFinishNow;
    public UISprite FinishNowBackGround;
    public UILabel FinishNowPriceValue;
    public UILabel TextTotalTime;

    public UISlider PointSlider;
    public UILabel PointNumber;

    public MagicIcon MagicIcon_1;
    public UILocalize MagicInfo_1;

    public MagicIcon MagicIcon_2;
    public UILocalize MagicInfo_2;

    public MagicIcon MagicIcon_3;
    public UILocalize MagicInfo_3;

    public MagicIcon MagicIcon_4;
    public UILocalize MagicInfo_4;

    public MagicIcon MagicIcon_5;
    public UILocalize MagicInfo_5;

    MagicRoom mMagicRoom;

    void Start ()
    {
        ButtonFinishNow.onClick.Add(new EventDelegate(OnlickFinishNow));
    }

    public override void BeforeShow ()
    {
        // The selected facility is cast to MagicRoom; PresentData and the icons rely on this room.
        mMagicRoom = (MagicRoom)GameApp.GameGui.ChoisedFacility;

        InitMagicIconsInfo ();
    }

    public override void PresentData (float elapsed)
    {
        int totalTimes = (int)mMagicRoom.GetTimeLeftTotal ();

        // With no time left, the finish-now button and the time text are hidden.
        if (totalTimes > 0)
        {
            ButtonFinishNow.gameObject.SetActive (true);
            TextTotalTime.gameObject.SetActive (true);
            TextTotalTime.text = GameWorld.GetTimeString (totalTimes);
            int priceValue = GameWorld.TimeCostCrystal (totalTimes);
            FinishNowPriceValue.text = "" + priceValue;
            if (GameApp.GameWorld.PlayerTown.IsEnoughCurrency (ECurrencyType.Crystal, priceValue))
            {
                // The atlas swap shows whether the town can afford the price: normal when it has
                // enough crystal, grey when it does not.
                FinishNowBackGround.atlas = GameGui.AtlasBack(FinishNowBackGround.atlas);
            }
            else
            {
                FinishNowBackGround.atlas = GameGui.AtlasToGray(FinishNowBackGround.atlas);
            }
        }
        else
        {
            ButtonFinishNow.gameObject.SetActive (false);
            TextTotalTime.gameObject.SetActive (false);
        }

        PointNumber.text = mMagicRoom.PointNumber + "/" + mMagicRoom.PointMaxNumber;

        // The float divisor avoids integer division: 3 of 8 points gives 0.375.
        PointSlider.value = (int)mMagicRoom.PointNumber / (float)mMagicRoom.PointMaxNumber;

    }

    public override void BeforeHidden ()
    {
        GameApp.GameGui.CloseUI (EUiPanel.Magic);
    }

    void InitMagicIconsInfo ()
    {
        Laboratory laboratory = GameApp.GameWorld.PlayerTown.Laboratory;
        InitMagicIconInfo(MagicIcon_1, MagicInfo_1, EMagicType.LightningStorm, laboratory);
        InitMagicIconInfo(MagicIcon_2, MagicInfo_2, EMagicType.FreezingSpell, laboratory);
        InitMagicIconInfo(MagicIcon_3, MagicInfo_3, EMagicType.RemoveTrap, laboratory);
        InitMagicIconInfo(MagicIcon_4, MagicInfo_4, EMagicType.EnergeticShield, laboratory);
        InitMagicIconInfo(MagicIcon_5, MagicInfo_5, EMagicType.Summon, laboratory);

    }

    void InitMagicIconInfo (MagicIcon icon, UILocalize info, EMagicType type, Laboratory laboratory)
    {
        // Level 1 is the fallback when there is no laboratory or the type has not been researched.
        int level = 1;
        if (laboratory != null && laboratory.ResearchMagic.ContainsKey (type))
        {
            level = laboratory.ResearchMagic [type];
        }

        // Templates are looked up by magic type, then by level.
        MagicTemplate template = MagicTemplate.MagicDic [type][level];

        info.SetKey(template.Informations [1]);

        // Locked when the room's facility level is below the template's unlock level. For example,
        // room level 2 and unlock 3 passes 3 to the icon; unlocked icons get 0.
        bool lockIt = mMagicRoom.FacilityTemplate.Level < template.UnlockConditions ? true : false;

        icon.InitInfo (level, lockIt ? template.UnlockConditions : 0, template.Capacity);
        
    }

    void OnlickFinishNow()
    {
        mMagicRoom.FinishNow();
    }
}
