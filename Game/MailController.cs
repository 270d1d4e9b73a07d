/*
 * Builds and refreshes the mail panel's three tabs (defense, attack and system) from the shared
 * mail system, each with a new-mail badge. BeforeShow registers the panel with the GUI, runs
 * InitMails to sync badges and rows, and then opens a tab. Rows are cloned from inactive template
 * rows and kept in three dictionaries keyed by Mail, so later showings reuse them. The click
 * handlers, wired in Start, zero the shared counters, and BeforeHidden tells the GUI the panel has
 * closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MailController : GuiController
{
	public GameObject DefenseNew;
	public UILabel DefenseNewValue;
	public GameObject AttackNew;
	public UILabel AttackNewValue;
	public GameObject SystemNew;
	public UILabel SystemNewValue;
	
	public UITable TableAttack;
	public UITable TableDefense;
	public UITable TableSystem;
	public MailNormalInfo DefenseModel;
	public MailNormalInfo AttackModel;
	public MailSystemInfo SystemModel;
	public UIButton ButtonDefense;
	public UIButton ButtonAttack;
	public UIButton ButtonSystem;
	/// <summary>
	/// Maps each Mail to its row, so a mail that is still listed on a later showing finds its
	/// existing row through Mail's equality.
	/// </summary>
	Dictionary<Mail, MailNormalInfo> mDefenseList = new Dictionary<Mail, MailNormalInfo>();
	Dictionary<Mail, MailNormalInfo> mAttackList = new Dictionary<Mail, MailNormalInfo>();
	Dictionary<Mail, MailSystemInfo> mSystemList = new Dictionary<Mail, MailSystemInfo>();
	
	/// <summary>
	/// Static, so one countdown is shared by every instance and carries across showings. It starts
	/// at 99999, so the first three rows created get suffixes 99999, 99998 and 99997.
	/// </summary>
	private static int mSortMailId = 99999;

	void Start ()
	{
		// A tab button click only zeroes that tab's counter, and the badge objects are set again
		// only by InitMails.
		ButtonDefense.onClick.Add(new EventDelegate(OnclickDefense));
		ButtonAttack.onClick.Add(new EventDelegate(OnclickAttack));
		ButtonSystem.onClick.Add(new EventDelegate(OnclickSystem));
	}


	public override void BeforeShow()
	{
        GameApp.GameGui.OpenedUI(this.gameObject);
		InitMails();

		// Opens the first tab whose button is active, which also clears that tab's new-mail count.
		if(ButtonDefense.gameObject.activeInHierarchy)
			OnclickDefense();
		else if(ButtonAttack.gameObject.activeInHierarchy)
			OnclickAttack();
		else if(ButtonSystem.gameObject.activeInHierarchy)
			OnclickSystem();
	}
	public override void PresentData (float elapsed)
	{
	}
	public override void BeforeHidden()
	{
        // Undoes the OpenedUI call from BeforeShow, then asks the GUI to close the Mail panel.
        GameApp.GameGui.ClosedUI(this.gameObject);
        GameApp.GameGui.CloseUI(EUiPanel.Mail);
	}

	void InitMails()
	{
		// The templates stay hidden so only clones show in the tables, and each clone is activated
		// separately after it is created.
		DefenseModel.gameObject.SetActive (false);
		AttackModel.gameObject.SetActive (false);
		SystemModel.gameObject.SetActive (false);

		// A badge shows only for a positive count. For example, 3 shows "3", while 0 or less hides
		// the badge.
		if(GameApp.MailSystem.mDefenseNewMails > 0)
		{
			DefenseNew.SetActive(true);
			DefenseNewValue.text = GameApp.MailSystem.mDefenseNewMails + "";
		}
		else
		{
			DefenseNew.SetActive(false);
		}

		if(GameApp.MailSystem.mAttackNewMails > 0)
		{
			AttackNew.SetActive(true);
			AttackNewValue.text = GameApp.MailSystem.mAttackNewMails + "";
		}
		else
		{
			AttackNew.SetActive(false);
		}

		if(GameApp.MailSystem.mSystemNewMails > 0)
		{
			SystemNew.SetActive(true);
			SystemNewValue.text = GameApp.MailSystem.mSystemNewMails + "";
		}
		else
		{
			SystemNew.SetActive(false);
		}

		//defense
		foreach(var item in GameApp.MailSystem.mDefenseMails)
		{
			// The tab lists hold keys that are resolved to Mail objects through mMails.
			Mail tempMail = GameApp.MailSystem.mMails[item];
			// Rows are cached per mail across showings: existing mails only refresh, new ones get
			// a cloned row. Rows for mails no longer in the lists are not removed here.
			if(!mDefenseList.ContainsKey(tempMail))
			{
				// The clone is placed at the template's world position, then moved under the
				// template's parent with the template's local scale, so it joins the same table.
				MailNormalInfo newDefenseMail = (MailNormalInfo)Instantiate(DefenseModel, DefenseModel.transform.position, Quaternion.identity);
				newDefenseMail.transform.parent = DefenseModel.transform.parent;
				newDefenseMail.transform.localScale = DefenseModel.transform.localScale;
				newDefenseMail.gameObject.SetActive(true);
				// A shared counter, counting down, is appended to every row name; NGUI tables sort
				// children by name, so later-created rows get smaller suffixes across all three
				// tabs.
				newDefenseMail.name += mSortMailId--;
				newDefenseMail.InitInfo(tempMail);
				mDefenseList.Add(tempMail, newDefenseMail);
			}
			else
			{
				mDefenseList[tempMail].UpdateInfo();
			}
			// The table is laid out again after every mail is added or refreshed, not once after
			// the loop.
			TableDefense.Reposition();
		}

		//attack
		foreach(var item in GameApp.MailSystem.mAttackMails)
		{
			Mail tempMail = GameApp.MailSystem.mMails[item];
			if(!mAttackList.ContainsKey(tempMail))
			{
				MailNormalInfo newattackMail = (MailNormalInfo)Instantiate(AttackModel, AttackModel.transform.position, Quaternion.identity);
				newattackMail.transform.parent = AttackModel.transform.parent;
				newattackMail.transform.localScale = AttackModel.transform.localScale;
				newattackMail.gameObject.SetActive(true);
				newattackMail.name += mSortMailId--;
				newattackMail.InitInfo(tempMail);
				mAttackList.Add(tempMail, newattackMail);
			}
			else
			{
				mAttackList[tempMail].UpdateInfo();
			}
			TableAttack.Reposition();
		}

		//system
		foreach(var item in GameApp.MailSystem.mSystemMails)
		{
			Mail tempMail = GameApp.MailSystem.mMails[item];
			// Unlike the other two tabs, an existing system row gets no UpdateInfo call and keeps
			// the state it was created with.
			if(!mSystemList.ContainsKey(tempMail))
			{
				MailSystemInfo newsystemMail = (MailSystemInfo)Instantiate(SystemModel, SystemModel.transform.position, Quaternion.identity);
				newsystemMail.transform.parent = SystemModel.transform.parent;
				newsystemMail.transform.localScale = SystemModel.transform.localScale;
				newsystemMail.gameObject.SetActive(true);
				newsystemMail.name += mSortMailId--;
				newsystemMail.InitInfo(tempMail);
				mSystemList.Add(tempMail, newsystemMail);
			}
			TableSystem.Reposition();
		}
	}


	/// <summary>
	/// Opening a tab clears its new-mail counter in the shared mail system, not just the badge.
	/// </summary>
	void OnclickDefense()
	{
		GameApp.MailSystem.mDefenseNewMails = 0;
	}

	void OnclickAttack()
	{
		GameApp.MailSystem.mAttackNewMails = 0;
	}

	void OnclickSystem()
	{
		GameApp.MailSystem.mSystemNewMails = 0;
	}
}
