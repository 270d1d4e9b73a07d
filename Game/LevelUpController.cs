/*
 * Shows a level-up panel listing each building template whose maximum count rose between the
 * previous level and the level in the panel's "level" attribute, as cloned icons laid out by a
 * table. Showing plays an intro animation, and the home button queues an outro once. PresentData
 * closes the panel after it has seen that outro playing and then stop. The share button passes the
 * level along and hides itself on success. Icons cloned on show are destroyed on hide, so repeated
 * showings do not stack them.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelUpController : GuiController
{
	public UIButton ButtonGoHome;
	public UITable TableIcon;
	public BuildingInfoIcon ModelIcon;
	public UIButton ButtonShare;
	public UILabel LabelShareReward;
	List<BuildingInfoIcon> mIcons = new List<BuildingInfoIcon>();
	/// <summary>
	/// Lets the home button queue the outro only once per showing; BeforeShow resets it.
	/// </summary>
	bool mIsPlayed = false;
	/// <summary>
	/// Set while the outro plays, so a later frame can tell that the outro has finished and was not
	/// simply never started.
	/// </summary>
	bool mIsPlayEnd = false;
	EventDelegate mOnclick;
	int mLevel;


	void Start ()
	{
		ButtonShare.onClick.Add (new EventDelegate (OnclickShare));
		ButtonGoHome.onClick.Add (new EventDelegate (OnclickGoHome));
	}
	public override void BeforeShow ()
	{
		mIsPlayed = false;
		ButtonShare.gameObject.SetActive (true);
		mLevel = Attribute.Int ("level");
		InitInfoes (mLevel);
		animation.PlayQueued ("LevelUPin");
		LabelShareReward.text = "" + SocialShareTemplate.GetTemplate (7).Crystal;
	}
	public override void PresentData (float elapsed)
	{
		if (animation.IsPlaying ("LevelUPout"))
		{
			mIsPlayEnd = true;
		}
		if (mIsPlayEnd && !animation.IsPlaying ("LevelUPout"))
		{
			GameApp.GameGui.CloseUI (EUiPanel.LevelUP);
			mIsPlayEnd = false;
		}
	}
	public override void BeforeHidden ()
	{
		foreach (var icon in mIcons)
		{
			Destroy (icon.gameObject);
		}
		
		mIcons.Clear ();
	}

	void InitInfoes (int level)
	{
		Dictionary<BuildTemplate, int> list = new Dictionary<BuildTemplate, int> ();
		foreach (var item in BuildTemplate.msTemplates.Values)
		{
			// Both level-1 and level-2 index NumberMaxs, so level must be at least 2. For level 3,
			// maxes of 2 then 3 give a count of 1 and the template is listed.
			int count = item.NumberMaxs [level - 1] - item.NumberMaxs [level - 2];
			if (count > 0)
			{
				list.Add (item, count);
			}
		}
		// The model is only a source for clones and stays hidden.
		ModelIcon.gameObject.SetActive (false);
		foreach (var item in list.Keys)
		{
			FacilityTemplate template = FacilityTemplate.GetTemplate (item.Building);
			BuildingInfoIcon icon = (BuildingInfoIcon)Instantiate (ModelIcon, ModelIcon.transform.position, Quaternion.identity);
			// Sharing the model's parent puts the clones under the table that Reposition lays out
			// below.
			icon.transform.parent = ModelIcon.transform.parent;
			icon.transform.localScale = ModelIcon.transform.localScale;
			icon.gameObject.SetActive (true);
			icon.InitIcon (item.Icon, list [item], template.Names [1]);
			mIcons.Add (icon);
		}
		TableIcon.Reposition ();
	}


	void OnclickGoHome ()
	{
		if (!mIsPlayed)
		{
			mIsPlayed = true;
			animation.PlayQueued ("LevelUPout");
		}
	}

	void OnclickShare ()
	{
		GameApp.ActivitiesSystem.Share(EShareType.PalaceUpgrade, string.Empty,
			result =>
			{
				if(result)
				{
					// The button stays hidden until the next BeforeShow activates it again.
					ButtonShare.gameObject.SetActive (false);
				}
			}, mLevel);
	}
}
