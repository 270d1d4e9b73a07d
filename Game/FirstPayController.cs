/*
 * First-purchase offer panel. On show it displays the amount, crystals and reward from
 * ActivitiesSystem.FirstPay, and each tick it refreshes the remaining time. "Get" starts a
 * purchase for the offer's PayId while time remains, then always closes the panel.
 */
using UnityEngine;

public class FirstPayController : GuiController
{
    public UILabel PayAmount;
    public UILabel PayCrystal;
    public UILabel CrystalReward;

    public UIButton ButtonLater;
    public UIButton ButtonGet;
    public UILabel TimeLeft;

    public FirstPayController():base()
    {
    }

    void Start()
    {
        ButtonLater.onClick.Add(new EventDelegate(OnclickLater));
        ButtonGet.onClick.Add(new EventDelegate(OnclickGet));
    }
    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        FirstPay firstPay = GameApp.ActivitiesSystem.FirstPay;

        PayAmount.text = firstPay.PayAmount + string.Empty;
        PayCrystal.text = firstPay.PayCrystal + string.Empty;
        CrystalReward.text = firstPay.CrystalReward + string.Empty;
    }

    public override void PresentData(float elapsed)
    {
        TimeLeft.text = GameWorld.GetTimeString((int)GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft);
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }

    void OnclickLater()
    {
        // "Later" only logs an analytics event; this handler does not close the panel.
        GA.API.Design.NewEvent("first_pay:later");
	}

    void OnclickGet()
    {
        // A purchase is tried only while the offer has time left and its PayId maps to a product
        // in PayTemplate.ProductIdDic.
        if (GameApp.ActivitiesSystem.FirstPay.FirstPayTimeLeft > 0)
        {
            {
                 if (PayTemplate.ProductIdDic.ContainsKey(GameApp.ActivitiesSystem.FirstPay.PayId))
                {
                    Pay.PurchaseProduct = PayTemplate.ProductIdDic[GameApp.ActivitiesSystem.FirstPay.PayId];

                     // Windows opens the WindowPay panel and Android buys through Google Play. On
                     // any other platform no purchase starts, but the start event is still logged.
                     if (Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        GameApp.GameGui.OpenUI(EUiPanel.WindowPay);
                    }
                    else if (Application.platform == RuntimePlatform.Android)
                    {
                            GameApp.Pay.Purchase(EPaymentType.GooglePlay);
                    }
                    GA.API.Design.NewEvent("iap_aciton:" + Pay.PurchaseProduct.ProductId + ":start");
                }
            }
        }
        // The panel closes and "first_pay:get" is logged whether or not a purchase started.
        GameApp.GameGui.CloseUI(EUiPanel.FirstPay);
        GA.API.Design.NewEvent("first_pay:get");
    }
}
