/*
 * Sends a system mail built from a form. When the send button is clicked it reads the send mode
 * from two toggles and the receivers, title, content, four resource amounts and sender name from
 * labels. These go into an XTable that is handed to GameApp.MailSystem.SendSystemMail. The show,
 * hide and per-frame hooks do nothing.
 */
using UnityEngine;

public class SentMailController : GuiController
{
	public UIToggle ToAll;

	public UIToggle ToLive;

	public UILabel Receiver;

	public UILabel Title;

	public UILabel Content;

	public UILabel Gold;

	public UILabel Meat;

	public UILabel Crystal;

	public UILabel Heat;

	public UILabel Blood1;

	public UILabel Blood2;

	public UILabel Blood3;

	public UILabel Blood4;

	public UILabel Spirite;

	public UILabel SendName;

	public UIButton ButtonSend;

	private void Start()
	{
		this.ButtonSend.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnclickSendMail)));
	}

	public override void BeforeShow()
	{
	}

	public override void PresentData(float elapsed)
	{
	}

	public override void BeforeHidden()
	{
	}

	private void OnclickSendMail()
	{
		XTable xTable = new XTable();
		// Send mode is 0 by default, 1 when ToAll is on and 2 when ToLive is on; ToLive is checked
		// last, so it wins if both are on.
		int sendType = 0;
		if (this.ToAll.value)
		{
			sendType = 1;
		}
		if (this.ToLive.value)
		{
			sendType = 2;
		}
		// Amounts are trimmed so fields holding only whitespace count as empty.
		string goldText = this.Gold.text.Trim();
		string meatText = this.Meat.text.Trim();
		string crystalText = this.Crystal.text.Trim();
		string heartText = this.Heat.text.Trim();
		xTable["SendType"] = sendType;
		xTable["Receivers"] = this.Receiver.text.Trim();
		xTable["Title"] = this.Title.text;
		xTable["Content"] = this.Content.text;
		// An empty amount becomes 0, while non-numeric text makes int.Parse throw before anything
		// is sent.
		xTable["Gold"] = ((goldText.Length <= 0) ? 0 : int.Parse(goldText));
		xTable["Meat"] = ((meatText.Length <= 0) ? 0 : int.Parse(meatText));
		xTable["Crystal"] = ((crystalText.Length <= 0) ? 0 : int.Parse(crystalText));
		// The value read from the Heat label is sent under the "Heart" key.
		xTable["Heart"] = ((heartText.Length <= 0) ? 0 : int.Parse(heartText));
		xTable["Monsters"] = string.Empty;
		xTable["Sender"] = this.SendName.text;
		GameApp.MailSystem.SendSystemMail(xTable);
	}
}
