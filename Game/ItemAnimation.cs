/*
 * A shop list entry for one building. SetTips chooses which price, max or upgrade texts are shown
 * and records the tip kind, and SetAtlasGray and SetAtlasNormal swap every sprite's atlas between
 * gray and normal. Assigning BuildTemplate wires the button to OnClickBuild. When IsGray is false,
 * a click closes the build-related panels and starts placing a virtual copy of the building in the
 * current town; when it is true, the click shows a tip chosen from the kind last passed to
 * SetTips. Once the entry is active in the hierarchy with a template set, Update deletes that
 * building's news from the current town.
 */
using UnityEngine;

public class ItemAnimation : MonoBehaviour
{
    public enum TipsType
    {
        Normal,
        Build,
        UnLock,
        Max    
    }
    public GameObject News;

    public UISprite BackGround;

    public UILabel Bulit;
    public UILabel BulitTime;

    public UISprite Currency;

    public UILocalize Name;
    public UISprite Photo;
    public UILabel PriceValue;

    public UILocalize InfoLabel;
    public UILocalize InfoName;

    public UIButton Button;

    public UISprite InfoSprite;

    public UISprite PriceBackGround;

    public GameObject TextMax;
    public GameObject TextUpgrade;
    public GameObject TextBuildMore;
    public GameObject TextUnLock;

    public UILabel NextLevel;

    private BuildTemplate mBuildTemplate;
    private ShopTemplate mShopTemplate;

    /// <summary>
    /// Gates the news deletion in Update; it stays true after the first deletion, so the deletion
    /// is not repeated while the flag is set.
    /// </summary>
    public bool mIsActive = false;

    /// <summary>
    /// The kind last passed to SetTips, read by OnClickBuild to pick the tip shown for a gray
    /// entry.
    /// </summary>
    private TipsType mType;
    /// <summary>
    /// The template of the building shown by this item.
    /// </summary>
    public BuildTemplate BuildTemplate
    {
        get
        {
            return mBuildTemplate;
        }
        set
        {
            mBuildTemplate = value;
            // Each assignment appends another OnClickBuild delegate to the button's list rather
            // than replacing the existing one.
            Button.onClick.Add(new EventDelegate(OnClickBuild));
        }
    }
    /// <summary>
    /// status
    /// </summary>
    /// <value><c>true</c> if this instance is gray; otherwise, <c>false</c>.</value>
    public bool IsGray { get; set; }

    private void Update()
    {
        // Checked every frame until the entry is both visible in the hierarchy and has a template;
        // a template set after activation is still picked up on a later frame.
        if (!mIsActive)
        {
            if (gameObject.activeInHierarchy)
            {
                if (mBuildTemplate != null)
                {
                    mIsActive = true;
                    GameApp.GameWorld.CurrentTown.DeleteBuildNews(mBuildTemplate);
                }
            }
        }
    }

    private void OnClickBuild()
    {
        if (!IsGray)
        {
            // The build, arrow and function panels are closed and the facility location is saved
            // before the virtual building is created for placement.
            GameApp.GameGui.CloseUI(EUiPanel.Build);
            GameApp.GameGui.CloseUI(EUiPanel.Arrows);
            GameApp.GameGui.CloseUI(EUiPanel.BuildFunction);
            GameApp.GameGui.OnSaveFacilityNewLocation();
            GameApp.GameWorld.CurrentTown.CreateVirtualBuilding(mBuildTemplate);
        }
        else
        {
            // A gray entry whose kind is Normal matches no case, so the click does nothing.
            switch (mType)
            {
                case TipsType.Build:
                    GameApp.GameGui.AddTips(ETipsType.CannotBuild);
                    break;
                case TipsType.Max:
                    GameApp.GameGui.AddTips(ETipsType.BuildMax);
                    break;
                case TipsType.UnLock:
                    GameApp.GameGui.AddTips(ETipsType.CannotUnlock);
                    break;
            }
            
        }
    }

    public void SetAtlasGray()
    {
        // Each sprite's current atlas is replaced by the result of GameGui.AtlasToGray;
        // SetAtlasNormal passes the same five sprites through GameGui.AtlasBack.
        BackGround.atlas = GameGui.AtlasToGray(BackGround.atlas);
        Currency.atlas = GameGui.AtlasToGray(Currency.atlas);
        Photo.atlas = GameGui.AtlasToGray(Photo.atlas);
        InfoSprite.atlas = GameGui.AtlasToGray(InfoSprite.atlas);
        PriceBackGround.atlas = GameGui.AtlasToGray(PriceBackGround.atlas);
    }

    public void SetAtlasNormal()
    {
        BackGround.atlas = GameGui.AtlasBack(BackGround.atlas);
        Currency.atlas = GameGui.AtlasBack(Currency.atlas);
        Photo.atlas = GameGui.AtlasBack(Photo.atlas);
        InfoSprite.atlas = GameGui.AtlasBack(InfoSprite.atlas);
        PriceBackGround.atlas = GameGui.AtlasBack(PriceBackGround.atlas);
    }

    public void SetTips(TipsType type, int nextLevel)
    {
        mType = type;
        // Normal and Max leave TextBuildMore, TextUnLock and NextLevel untouched, so those keep
        // whatever state an earlier call gave them.
        switch (type)
        {
            case TipsType.Normal:

                PriceValue.gameObject.SetActive(true);

                TextMax.SetActive(false);
                TextUpgrade.SetActive(false);
                break;

            case TipsType.Max:
               
                PriceValue.gameObject.SetActive(false);
                TextMax.SetActive(true);
                TextUpgrade.SetActive(false);
                
                break;

            case TipsType.Build:

                PriceValue.gameObject.SetActive(false);
                 
                TextMax.SetActive(false);
                TextUpgrade.SetActive(true);

                TextBuildMore.SetActive(true);
                TextUnLock.SetActive(false);

                // Appending "" turns the number into text, so a nextLevel of 5 shows "5".
                NextLevel.text = nextLevel + "";
                break;

            // Differs from Build only in showing TextUnLock instead of TextBuildMore.
            case TipsType.UnLock:

                PriceValue.gameObject.SetActive(false);

                TextMax.SetActive(false);
                TextUpgrade.SetActive(true);

                TextBuildMore.SetActive(false);
                TextUnLock.SetActive(true);

                NextLevel.text = nextLevel + "";
                break;                                
        }
    }
}
