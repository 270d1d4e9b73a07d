/*
 * Builds one task group row: a localized group title, one cloned TaskGroupKidInfo per task and one
 * cloned reward icon per positive reward amount. The claim button is visible only when the group
 * is finished, and clicking it passes the group's template ID to ActionGet. UpdateInfo refreshes
 * that button and every task row after progress changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskGroupInfo : MonoBehaviour {
	public UILocalize LocalizeGroupName;

	public PveBattleRewardIcon RewardModel;

	public UITable TableTask;
	public TaskGroupKidInfo KidInfoModel;

	public UIButton ButtonGet;

	public System.Action<int> ActionGet;

	private TaskGroup mGroup;
	private List<TaskGroupKidInfo> mKidInfoes = new List<TaskGroupKidInfo>();
	void Start () {
		// The two models serve only as clone sources and stay hidden.
		RewardModel.gameObject.SetActive (false);
		KidInfoModel.gameObject.SetActive (false);

		ButtonGet.onClick.Add (new EventDelegate (OnclickGet));
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void InitInfo(TaskGroup group)
	{
		mGroup = group;

		LocalizeGroupName.SetKey (mGroup.mTemplate.GroupName,mGroup.mTemplate.GroupNameArg);

		foreach (var item in mGroup.mTaskList) {
			// Clones take the model's position, parent and scale. They are activated explicitly
			// because the model itself is hidden, and the task template ID is appended to the
			// object name.
			TaskGroupKidInfo info = GameObject.Instantiate(KidInfoModel, KidInfoModel.transform.position, Quaternion.identity) as TaskGroupKidInfo;
			info.transform.parent = KidInfoModel.transform.parent;
			info.transform.localScale =  KidInfoModel.transform.localScale;
			info.gameObject.SetActive(true);
			info.gameObject.name += item.mTemplate.TemplateID;
			info.InitInfo(item);
			mKidInfoes.Add(info);
		}

		NpcReward reward = mGroup.mRewards;
		InitRewardIcon ("Crystal", reward.mCrystal);
		InitRewardIcon ("Gold", reward.mGold);
		InitRewardIcon ("Meat", reward.mMeat);
		InitRewardIcon ("Spirit", reward.mSpirit);
		// The first argument is the sprite name used for that reward type.
		InitRewardIcon ("defenseBut", reward.mHeart);
		InitRewardIcon ("Blood1", reward.mBoold_1);
		InitRewardIcon ("Blood2", reward.mBoold_2);
		InitRewardIcon ("Blood3", reward.mBoold_3);
		InitRewardIcon ("Blood4", reward.mBoold_4);
		
		ButtonGet.gameObject.SetActive (mGroup.mIsFinish);
	}

	public void UpdateInfo()
	{
		ButtonGet.gameObject.SetActive (mGroup.mIsFinish);
		foreach (var item in mKidInfoes) {
			item.UpdateInfo();
		}
	}

	private PveBattleRewardIcon InitRewardIcon(string icons, int number)
	{
		// Zero or negative amounts create no icon and return null.
		if (number > 0) {
			PveBattleRewardIcon icon = GameObject.Instantiate(RewardModel, RewardModel.transform.position, Quaternion.identity) as PveBattleRewardIcon;
			icon.transform.parent = RewardModel.transform.parent;
			icon.transform.localScale =  RewardModel.transform.localScale;
			icon.SpriteIcon.spriteName = icons;
			icon.LabelNumber.text = number + string.Empty;
			icon.gameObject.SetActive(true);
			return icon;
		} 
		return null;
	}

	private void OnclickGet()
	{
        // ActionGet must be assigned by the owner before the button is pressed.
        ActionGet(mGroup.mTemplate.TemplateID);
	}
}
