
/// <summary>
/// Offers payment methods for a purchase. Each store button starts the purchase through GameApp.Pay
/// with its payment type and closes the window. The quit button only records an analytics event
/// naming the product held in Pay.PurchaseProduct.
/// </summary>
public class WindowPayController : GuiController
{
    public UITable TablePayList;
    public UIButton ButtonWPStore;
    public UIButton ButtonPaypal;
    public UIButton ButtonQuit;

    void Start()
    {
        ButtonWPStore.onClick.Add(new EventDelegate(OnclickWPStore));
        ButtonPaypal.onClick.Add(new EventDelegate(OnclickPaypal));
        ButtonQuit.onClick.Add(new EventDelegate(OnclickQuit));
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);

        // Repositions the payment list table as the window hides.
        TablePayList.Reposition();

    }

    public override void PresentData(float elapsed)
    {

    }
    void OnclickWPStore()
    {
        GameApp.Pay.Purchase(EPaymentType.WP8Store);

        GameApp.GameGui.CloseUI(EUiPanel.WindowPay);
    }
    void OnclickPaypal()
    {
        GameApp.Pay.Purchase(EPaymentType.WFKPaypal);

        GameApp.GameGui.CloseUI(EUiPanel.WindowPay);
    }
    void OnclickQuit()
    {
        GA.API.Design.NewEvent("iap_aciton:" + Pay.PurchaseProduct.ProductId + ":end");
    }
}
