/*
 * Displays one crystal pack from a PayTemplate and starts its purchase. InitInfo fills the name,
 * picture, price, tag and free gift, and stores the template. UpdateInfo needs that stored
 * template and shows the first-pay and repeat-purchase bonus badges according to PayManager. A
 * click records the pack in Pay.PurchaseProduct before taking the platform's payment path.
 */
using UnityEngine;

public class ShopCrystalIcon : MonoBehaviour {
	public UIButton ButtonIcon;
	public UILabel Name;
	public UISprite Photo;
	public UISprite Currency;
	public UILabel PriceValue;

	public UILocalize LabelTag;

	public GameObject ObjFirstPay;
	public UISprite SpriteFirstPrice;
	public UILabel LabelFirstPriceValue;

	public GameObject ObjPurchaseGift;
	public UISprite SpritePurchaseGift;
	public UILabel LabelPurchaseGift;

	public UILabel LabelFreeGiftValue;


	private string ProductId;

	PayTemplate PayInfo;



	void Start () {
		ButtonIcon.onClick.Add (new EventDelegate (OnclickButton));
	}

	public void InitInfo(PayTemplate goods)
	{
		Currency.spriteName = string.Empty;
		Name.text = goods.Name;
		Photo.spriteName = goods.Photo;
		PriceValue.text = goods.Price;
		ProductId = goods.ProductId;

		// The tag is shown only when TagType is non-empty and not the text "0".
		if (goods.TagType.Length > 0 && !goods.TagType.Equals ("0")) {
			LabelTag.gameObject.SetActive (true);
			LabelTag.SetKey (goods.TagType);
		} else {
			LabelTag.gameObject.SetActive (false);
		}


		// The free-gift label appears only for a positive GiftCrystal.
		if(goods.GiftCrystal > 0)
		{
			LabelFreeGiftValue.gameObject.SetActive(true);
			LabelFreeGiftValue.text = goods.GiftCrystal + string.Empty;
		}
		else
		{
			LabelFreeGiftValue.gameObject.SetActive(false);
		}

		PayInfo = goods;
	}
	public void UpdateInfo()
	{
		// Each badge needs both permission from PayManager and a positive gift amount. The gift
		// type integer is cast to ECurrencyType to name the sprite.
		if (GameApp.ActivitiesSystem.PayManager.CanPurchasePayed (PayInfo.ProductId) && PayInfo.PurchaseGift > 0) {
			ObjPurchaseGift.SetActive(true);
			SpritePurchaseGift.spriteName = ((ECurrencyType)PayInfo.PurchaseGiftType).ToString();
			LabelPurchaseGift.text = string.Format ("{0}",PayInfo.PurchaseGift);
		} else {
			ObjPurchaseGift.SetActive (false);
		}

		if (GameApp.ActivitiesSystem.PayManager.CanFirstPayed (PayInfo.ProductId) && PayInfo.FirstGift > 0) {
			ObjFirstPay.SetActive(true);
			SpriteFirstPrice.spriteName = ((ECurrencyType)PayInfo.FirstGiftType).ToString();
			LabelFirstPriceValue.text = string.Format ("{0}",PayInfo.FirstGift);
		} else {
			ObjFirstPay.SetActive (false);
		}
	}

	void OnclickButton()
	{
		// The chosen pack is stored before any payment path is opened.
		Pay.PurchaseProduct = PayInfo;


		// The Windows player opens the payment window and Android goes through Google Play. Other
		// platforms start no purchase, though the analytics event below is still sent.
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			GameApp.GameGui.OpenUI(EUiPanel.WindowPay);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			GameApp.Pay.Purchase(EPaymentType.GooglePlay);
		}

		// Sends a GameAnalytics design event whose ID contains the product ID and ends in start.
		GA.API.Design.NewEvent ("iap_aciton:" + PayInfo.ProductId + ":start");
	}
}
