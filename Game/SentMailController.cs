using UnityEngine;

/// <summary>
/// Admin form: collects recipients, text and resource amounts and hands them to the mail system as
/// one table.
/// </summary>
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
		// 0 = listed receivers, 1 = all, 2 = live; if both toggles are on, ToLive wins because it
		// is checked last.
		int num = 0;
		if (this.ToAll.value)
		{
			num = 1;
		}
		if (this.ToLive.value)
		{
			num = 2;
		}
		string text = this.Gold.text.Trim();
		string text2 = this.Meat.text.Trim();
		string text3 = this.Crystal.text.Trim();
		string text4 = this.Heat.text.Trim();
		xTable["SendType"] = num;
		xTable["Receivers"] = this.Receiver.text.Trim();
		xTable["Title"] = this.Title.text;
		xTable["Content"] = this.Content.text;
		// Blank amount fields send 0; any other non-numeric text makes int.Parse throw and nothing
		// is sent.
		xTable["Gold"] = ((text.Length <= 0) ? 0 : int.Parse(text));
		xTable["Meat"] = ((text2.Length <= 0) ? 0 : int.Parse(text2));
		xTable["Crystal"] = ((text3.Length <= 0) ? 0 : int.Parse(text3));
		// The Heat field is sent under the key "Heart".
		xTable["Heart"] = ((text4.Length <= 0) ? 0 : int.Parse(text4));
		xTable["Monsters"] = string.Empty;
		xTable["Sender"] = this.SendName.text;
		GameApp.MailSystem.SendSystemMail(xTable);
	}
}
