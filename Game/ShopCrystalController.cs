/*
 * Crystal shop. Start clones the hidden IconModel once for each template from
 * PayTemplate.PayListByType, skipping the product whose id matches the first-pay activity, and
 * keeps the clones in mIcons. Each icon redraws itself through UpdateInfo, which runs after
 * building, on every show and whenever the inherited mEvent fires.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ShopCrystalController : GuiController
{
    public ShopCrystalIcon IconModel;

    private List<ShopCrystalIcon> mIcons = new List<ShopCrystalIcon>();

    public void Start()
    {
        ShowPayIcons();
        // The handler is an anonymous delegate subscribed once in Start, so any later raise of
        // mEvent refreshes all icons.
        mEvent += delegate { UpdateIcons(); };
    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        UpdateIcons();
    }

    public override void PresentData(float elapsed)
    {

    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.ShopCrystal);
    }

    void UpdateIcons()
    {
        foreach (ShopCrystalIcon i in mIcons)
        {
            i.UpdateInfo();
        }
    }

    void ShowPayIcons()
    {
        // The model is hidden before cloning, so the clones are switched on explicitly below.
        IconModel.gameObject.SetActive(false);

        foreach (PayTemplate t in PayTemplate.PayListByType())
        {
            Debug.Log(t.Name + " - " + t.Price + " - " + t.ProductId);

            // The first-pay product is left out of the list by exact string match on the product
            // id.
            if (t.ProductId.Equals(GameApp.ActivitiesSystem.FirstPay.PayId))
                continue;

            ShopCrystalIcon icon = (ShopCrystalIcon)Instantiate(IconModel, IconModel.transform.position, Quaternion.identity);
            icon.transform.parent = IconModel.transform.parent;
            icon.transform.localScale = IconModel.transform.localScale;
            icon.gameObject.SetActive(true);
            // Each icon receives its pay template here; UpdateInfo then draws its current state.
            icon.InitInfo(t);
            mIcons.Add(icon);
        }

        UpdateIcons();
    }
}
