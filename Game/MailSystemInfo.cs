/*
 * Fills a mail view from one Mail and lets the player claim its gifts. InitInfo sets the title,
 * age and body text, adds one cloned icon for each nonzero gift field, and wires the claim button
 * only while some gift remains. OnclickGet sends the claim, credits each nonzero gift to the
 * player's town with an analytics event, zeroes that field, records the action and saves mails. It
 * then destroys the icons and calls InitInfo again on the same mail. mIconList holds the clones
 * between those two steps.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// System mail view listing gifts and letting the player claim them once.
/// </summary>
public class MailSystemInfo : MonoBehaviour {

    public UILabel Tile;
    public UILabel TimeLeft;
    public UIButton ButtonGet;
    public UILabel Content;
    public UITable TableGift;
    /// <summary>
    /// Hidden template for gift icons; every clone copies its parent, position and scale, so all
    /// clones land in the same table.
    /// </summary>
    public MailArmyIcon IconModel;

    /// <summary>
    /// InitInfo only appends clones here; the list is emptied, and the clones destroyed, only in
    /// OnclickGet.
    /// </summary>
    private List<MailArmyIcon> mIconList = new List<MailArmyIcon>();

    public Mail mMail;

    public void InitInfo(Mail mail)
    {
        mMail = mail;
        // The template is hidden on each fill so that only the clones appear in the table.
        IconModel.gameObject.SetActive(false);
        Tile.text = mail.Title;

        // Shows time elapsed since the mail was created: the current system time minus CreateTime,
        // formatted by GameWorld.GetTimeString.
        TimeLeft.text = GameWorld.GetTimeString(GameApp.GameSystemTime - mMail.CreateTime);
        // The claim button hides when every gift is zero; that zero state is what OnclickGet
        // leaves behind.
        if (mMail.ReceiveGold == 0 && mMail.ReceiveMeat == 0 && mMail.ReceiveCrystal == 0 && mMail.ReceiveHeart == 0 && mMail.ReceiveMonsters.Length==0 &&
            mMail.ReceiveBlood1 ==0 && mMail.ReceiveBlood2 ==0 && mMail.ReceiveBlood3 ==0 && mMail.ReceiveBlood4 ==0 &&mMail.ReceiveSpirite ==0)
        {
            ButtonGet.gameObject.SetActive(false);
        }
        else
        {
            // Set on every fill, replacing any earlier handler, since OnclickGet refills the view
            // and a view may be filled again later.
            EventDelegate.Set(ButtonGet.onClick, OnclickGet);
        }

        Content.text = mMail.Content;

        // Icons are created in a fixed order: gold, meat, crystal, heart, the four blood types,
        // then spirit. Each gets a sprite name, its amount and 0 as the third argument.
        if (mMail.ReceiveGold != 0)
        {
            MailArmyIcon icon = CloneIcon();
            icon.InitInfo("Gold",mMail.ReceiveGold,0);
            mIconList.Add(icon);

        }
        if (mMail.ReceiveMeat != 0)
        {
            MailArmyIcon icon = CloneIcon();
            icon.InitInfo("Meat", mMail.ReceiveMeat, 0);
            mIconList.Add(icon);
        }
        if (mMail.ReceiveCrystal != 0)
        {
            MailArmyIcon icon = CloneIcon();
            icon.InitInfo("Crystal", mMail.ReceiveCrystal, 0);
            mIconList.Add(icon);
        }
        if (mMail.ReceiveHeart != 0)
        {
            MailArmyIcon icon = CloneIcon();
            // Hearts reuse the "defenseBut" sprite name.
            icon.InitInfo("defenseBut", mMail.ReceiveHeart, 0);
            mIconList.Add(icon);
        }
        if (mMail.ReceiveBlood1 != 0)
        {
            MailArmyIcon icon = CloneIcon();
            icon.InitInfo("Blood1", mMail.ReceiveBlood1, 0);
            mIconList.Add(icon);
        }

        if (mMail.ReceiveBlood2 != 0)
        {
            MailArmyIcon icon = CloneIcon();
            icon.InitInfo("Blood2", mMail.ReceiveBlood2, 0);
            mIconList.Add(icon);
        }
        if (mMail.ReceiveBlood3!= 0)
        {
            MailArmyIcon icon = CloneIcon();
            icon.InitInfo("Blood3", mMail.ReceiveBlood3, 0);
            mIconList.Add(icon);
        }
        if (mMail.ReceiveBlood4 != 0)
        {
            MailArmyIcon icon = CloneIcon();
            icon.InitInfo("Blood4", mMail.ReceiveBlood4, 0);
            mIconList.Add(icon);
        }
       if (mMail.ReceiveSpirite != 0)
        {
            MailArmyIcon icon = CloneIcon();
            icon.InitInfo("Spirit", mMail.ReceiveSpirite, 0);
            mIconList.Add(icon);
        }

        // Lays out the clones just added so they don't sit stacked at the template's position.
        TableGift.Reposition();
    }


    private MailArmyIcon CloneIcon()
    {
        // The clone is placed at the template's world position with no rotation; parent and scale
        // are copied next.
        MailArmyIcon icon = (MailArmyIcon)Instantiate(IconModel, IconModel.transform.position, Quaternion.identity);
        icon.transform.parent = IconModel.transform.parent;
        icon.transform.localScale = IconModel.transform.localScale;
        // Unity clones keep the template's inactive state, so the clone must be activated to show.
        icon.gameObject.SetActive(true);

        return icon;

    }

    private void OnclickGet()
    {
        // Analytics events below are grouped under the palace level, padded to three digits, for
        // example 7 as "007".
        GA.SettingsGA.SetCustomArea(GameApp.GameWorld.PlayerTown.PalaceLevel.ToString("000"));
        // The server claim is sent first; the gifts are then added locally and each field zeroed
        // so they can't be granted twice.
        GameApp.MailSystem.ReceiveSystemMail(mMail.Id);

        // The town is read once and then receives every grant below.
        Town town = GameApp.GameWorld.PlayerTown;

        // Each block follows the same pattern: log the event with its amount, grant it with the
        // "system_mail" source, then zero the field. For example, 50 gold logs "get_present:gold"
        // with 50, adds 50 gold and sets ReceiveGold to 0.
        if (mMail.ReceiveGold != 0)
        {
            GA.API.Design.NewEvent("get_present:gold", mMail.ReceiveGold);
            town.AddResources( ECurrencyType.Gold, mMail.ReceiveGold, "system_mail");
            mMail.ReceiveGold = 0;
        }
        if (mMail.ReceiveMeat != 0)
        {
            GA.API.Design.NewEvent("get_present:meat", mMail.ReceiveMeat);
            town.AddResources( ECurrencyType.Meat, mMail.ReceiveMeat, "system_mail");
            mMail.ReceiveMeat = 0;
        }
        if (mMail.ReceiveCrystal != 0)
        {
            GA.API.Design.NewEvent("get_present:crystal", mMail.ReceiveCrystal);
            town.AddResources(ECurrencyType.Crystal, mMail.ReceiveCrystal, "system_mail");
            mMail.ReceiveCrystal = 0;
        }
        if (mMail.ReceiveHeart != 0)
        {
            GA.API.Design.NewEvent("get_present:heart", mMail.ReceiveHeart);
            // Hearts go through AddHeart, which takes no source tag, instead of AddResources.
            town.AddHeart(mMail.ReceiveHeart, true);
            mMail.ReceiveHeart = 0;
        }
        if (mMail.ReceiveBlood1 != 0)
        {
            GA.API.Design.NewEvent("get_present:blood1", mMail.ReceiveBlood1);
            town.AddResources(ECurrencyType.Blood1, mMail.ReceiveBlood1, "system_mail");
            mMail.ReceiveBlood1 = 0;
        }

        if (mMail.ReceiveBlood2 != 0)
        {
            GA.API.Design.NewEvent("get_present:blood2", mMail.ReceiveBlood2);
            town.AddResources(ECurrencyType.Blood2, mMail.ReceiveBlood2, "system_mail");
            mMail.ReceiveBlood2 = 0;
        }
        if (mMail.ReceiveBlood3 != 0)
        {
            GA.API.Design.NewEvent("get_present:blood3", mMail.ReceiveBlood3);
            town.AddResources(ECurrencyType.Blood3, mMail.ReceiveBlood3, "system_mail");
            mMail.ReceiveBlood3 = 0;
        }

        if (mMail.ReceiveBlood4 != 0)
        {
            GA.API.Design.NewEvent("get_present:blood4", mMail.ReceiveBlood4);
            town.AddResources(ECurrencyType.Blood4, mMail.ReceiveBlood4, "system_mail");
            mMail.ReceiveBlood4 = 0;
        }
        if (mMail.ReceiveSpirite != 0)
        {
            GA.API.Design.NewEvent("get_present:spirit", mMail.ReceiveSpirite);
            town.AddResources(ECurrencyType.Spirit, mMail.ReceiveSpirite, "system_mail");
            mMail.ReceiveSpirite = 0;
        }
        // Records the claim with the mail id as its only argument.
        GameApp.GameWorld.AddRecordAction(ERecordAction.ReceiveRewardSystemMail, new object[] { mMail.Id });

        // Saving after zeroing keeps a reload from showing the gifts as still unclaimed.
        GameApp.MailSystem.SaveMails();

        // Old icons are destroyed before the refill, because InitInfo would otherwise append new
        // clones beside them.
        foreach (MailArmyIcon item in mIconList)
        {
            Destroy(item.gameObject);
        }
        mIconList.Clear();
        // Refilling with all gifts at zero hides the button and leaves no icons.
        InitInfo(mMail);
    }
}
