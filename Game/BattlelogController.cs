/*
 * Fills the battle log panel from the mail system's list each time the panel is shown, with one
 * row per mail, and totals the medals those mails awarded.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattlelogController : GuiController
{
    public UILabel MedalCount = null;
    public UITable TableLog = null;
    public BattlelogIcon BattlelogIconModel = null;
    List<BattlelogIcon> mIcons = new List<BattlelogIcon>();

    void Start()
    {

    }

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
        BattlelogIconModel.gameObject.SetActive(false);
        // Rows from the previous showing are destroyed first, so the list always mirrors the
        // current mails.
        foreach (var icon in mIcons)
        {
            Destroy(icon.gameObject);
        }
        mIcons.Clear();

        List<Mail> mails = GameApp.MailSystem.MailsPop;
        int medalCount = 0;
        foreach (var mail in mails)
        {
            BattlelogIcon icon = (BattlelogIcon)Instantiate(BattlelogIconModel, BattlelogIconModel.transform.position, Quaternion.identity);
            icon.transform.parent = BattlelogIconModel.transform.parent;
            icon.transform.localScale = BattlelogIconModel.transform.localScale;
            icon.gameObject.SetActive(true);
            // The age shown is the system time minus the battle time.
            icon.InitInfo(mail.EnemyLevel, mail.EnemyName, GameWorld.GetTimeString(GameApp.GameSystemTime - mail.BattleTime));
            medalCount += mail.AwardMedal;
            mIcons.Add(icon);
        }

        // Only positive totals get a plus sign: 3 shows "+3", 0 shows "0" and -2 shows "-2".
        MedalCount.text = (medalCount > 0 ? "+" : string.Empty) + medalCount;

        TableLog.Reposition();
    }

    public override void PresentData(float elapsed)
    {
    }

    public override void BeforeHidden()
    {
        GameApp.GameGui.ClosedUI(gameObject);
    }
}
