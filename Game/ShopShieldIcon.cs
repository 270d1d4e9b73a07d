/*
 * Shows one shield item from a ShopTemplate with its price and remaining cooldown, and buys it
 * after confirmation. The owner pushes the cooldown through UpdateShieldCD. A click while it is 0
 * opens a two-button window whose confirmation runs SureBuyShield; otherwise a tip refuses a
 * repeat buy.
 */
using UnityEngine;

public class ShopShieldIcon : MonoBehaviour
{
	public UIButton ButtonIcon;
	public UILabel Name;
	public UISprite Photo;
	public UISprite Currency;
	public UILabel PriceValue;
	public UILabel BuyCD;

	public ShopTemplate mTemplate;
	private int mCD;

	public OnClickShieldIcon mClickIcon;

	// Use this for initialization
	void Start () 
	{
		ButtonIcon.onClick.Add(new EventDelegate(OnclickButton));
	}

	public void InitIcon(ShopTemplate template, OnClickShieldIcon eventClick)
	{
		mTemplate = template;
		Currency.spriteName = ((ECurrencyType)template.Currency).ToString();
		// Names are indexed by the current language value.
		Name.text = mTemplate.Names[(int)GameApp.msLanguage];
		Photo.spriteName = mTemplate.Icon;
		PriceValue.text = mTemplate.Price + string.Empty;
		mClickIcon = eventClick;
	}

	public void UpdateShieldCD(int cd)
	{
		mCD = cd;
		// A cooldown of 0 hides the cooldown box (the label's parent); any other value shows it as
		// a time string.
		if(cd == 0)
		{
			BuyCD.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			BuyCD.transform.parent.gameObject.SetActive(true);
			BuyCD.text = GameWorld.GetTimeString(cd);
		}
	}

	void OnclickButton()
	{
		if(mCD == 0)
		{
			XTable xt = new XTable();
			xt["Type"] = 5;
			GameApp.GameGui.OpenUI(EUiPanel.WindowTwoButton, xt, SureBuyShield);
		}
		else
		{
			GameApp.GameGui.AddTips(ETipsType.CannotBuyRepeat);
		}
	}

	void SureBuyShield()
	{

		// The price is checked against crystals. On success AddProtect applies the shield and
		// mClickIcon is told; otherwise the crystal shop opens. The shield shop closes in both
		// cases.
		if(GameApp.GameWorld.CurrentTown.IsEnoughCurrency(ECurrencyType.Crystal, mTemplate.Price))
		{
			GameApp.GameWorld.CurrentTown.AddProtect(mTemplate);

			if(mClickIcon != null)
			{
				mClickIcon(this);
			}
		}
		else
		{
			GameApp.GameGui.OpenUI(EUiPanel.ShopCrystal);
		}
		GameApp.GameGui.CloseUI(EUiPanel.ShopShield);
	}
}
