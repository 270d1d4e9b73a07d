/*
 * Drives the screen for choosing a player nickname. Each edit runs a character check that writes
 * the offending token into Tips and greys the confirm button. Confirm repeats that check, then the
 * word filter, and sends the name to the account system. The account system signals a taken name
 * through mNameUsedTips, which PresentData polls. BeforeShow records a one-time analytics event
 * the first time naming starts.
 */
using UnityEngine;
using System;

public class InputUserNameController : GuiController
{
	public UIButton Confirm;
	
	public UIInput NickName;
	
	public UILabel Tips;
	
	public GameObject NameUsed;
	
	public GameObject NameCannotUse;
	
	public void Start()
	{
		Confirm.onClick.Add(new EventDelegate(OnClickOk));
		NickName.onChange.Add(new EventDelegate(OnNameChange));
	}

    public override void BeforeShow()
    {
        GameApp.GameGui.OpenedUI(gameObject);
		NameUsed.SetActive(false);
		NameCannotUse.SetActive(false);
		// The IsStartMakeName flag makes the "start_make_name" event fire only once for the life
		// of the GAController instance, no matter how often the screen reopens.
		if(!GAController.Instance.IsStartMakeName)
		{
			GAController.Instance.IsStartMakeName = true;
			GA.API.Design.NewEvent("new_user:start_make_name");
		}
    }
	
	
	public override void PresentData(float elapsed)
	{
		// A value of -1 is read as "name already used"; resetting it to 0 shows the warning once
		// per signal.
		if (GameApp.AccountSystem.mNameUsedTips == -1)
		{
			NameUsed.SetActive(true);
			GameApp.AccountSystem.mNameUsedTips = 0;
		}
	}

	public override void BeforeHidden()
	{
		GameApp.GameGui.ClosedUI(gameObject);
	}

	
	/// <summary>
	/// Checks the forbidden tokens in a fixed order and stops at the first hit. Tips shows that
	/// token, or "Space Key" for either kind of space. "--" is matched only as a pair, so a single
	/// "-" passes.
	/// </summary>
	private bool NameCheckUp(string name)
	{
		if (name.IndexOf("'") >= 0)
		{
			Tips.text = "'" ;
			return false;
		}
		if (name.IndexOf(",") >= 0)
		{
			Tips.text = "," ;
			return false;
		}
		if (name.IndexOf("\"") >= 0)
		{
			Tips.text = "\"" ;
			return false;
		}
		if (name.IndexOf(" ") >= 0)
		{
			Tips.text = "Space Key" ;
			return false;
		}
		if (name.IndexOf("\\") >= 0)
		{
			Tips.text = "\\" ;
			return false;
		}
		if( name.IndexOf("　") >= 0)	//空格
		{
			Tips.text = "Space Key";
			return false;
		}
		if (name.IndexOf("--") >= 0)
		{
			Tips.text = "--" ;
			return false;
		}
		if (name.IndexOf("*") >= 0)
		{
			Tips.text = "*" ;
			return false;
		}
		if (name.IndexOf("^") >= 0)
		{
			Tips.text = "^" ;
			return false;
		}
		if (name.IndexOf("~") >= 0)
		{
			Tips.text = "~" ;
			return false;
		}
		return true;
	}
	
    private void OnClickOk()
    {	
		// An empty name is ignored without a message.
		if (NickName.value.Length == 0)
		{
			return ;
		}
		if (NameCheckUp(NickName.value))
		{
			// A name that fails the word filter shows the "cannot use" marker; one that passes is
			// sent only when FBController.isConnect is false.
			if( WordsFilter.CheckWords(NickName.value))
			{
				if(!FBController.isConnect)
				{
					GameApp.AccountSystem.ChangeName(NickName.value);
				}
			}
			else
			{
				NameCannotUse.SetActive(true);
			}
		}
    }
	
	private void OnNameChange()
	{
		// Both server-side warnings clear on any edit, since they refer to the previous text.
		NameUsed.SetActive(false);
		NameCannotUse.SetActive(false);
		if (NameCheckUp(NickName.value))
		{
			Tips.transform.parent.gameObject.SetActive(false);
			UIAtlas atlas = Confirm.transform.GetComponent<UISprite>().atlas;
			Confirm.transform.GetComponent<UISprite>().atlas = GameGui.AtlasBack(atlas);
		}
		else
		{
			UIAtlas atlas = Confirm.transform.GetComponent<UISprite>().atlas;
			Confirm.transform.GetComponent<UISprite>().atlas = GameGui.AtlasToGray(atlas);
			Tips.transform.parent.gameObject.SetActive(true);
		}
	}
}
