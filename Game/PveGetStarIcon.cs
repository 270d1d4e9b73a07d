/*
 * Shows one star milestone of a collect level: the star total it needs, its rewards, and whether
 * it is claimed, claimable or not yet reached. InitInfo fills everything from the CollectLevel,
 * and InitReward rebuilds the reward icons by cloning RewardModel. The Get button claims through
 * the NPC manager, redraws the entry, and reports the star to ActionGet.
 */
using UnityEngine;
using System.Collections.Generic;

public class PveGetStarIcon : MonoBehaviour {

	public UILocalize LabelStar;

	public UITable TableRewards;
	public PveBattleRewardIcon RewardModel;

	public UIButton ButtonGet;
	public GameObject ObjComplete;
	public GameObject ObjNotReached;

	public System.Action<int> ActionGet;

	private CollectLevel mCollectLevel;
	private int mStar;

	private List<PveBattleRewardIcon> mRewardsList=new List<PveBattleRewardIcon>();

	// Use this for initialization
	void Start () {
		ButtonGet.onClick.Add (new EventDelegate (OnclickGet));
	}

	/// <summary>
	/// star is 1-based and indexes NeedStar, IsReceive and Reward at star-1; starNow is the
	/// player's current star count.
	/// </summary>
	public void InitInfo(CollectLevel level,int star,int starNow)
	{
		mCollectLevel=level;
		mStar=star;

		LabelStar.SetKey("GetStar",new object[]{level.NeedStar[star-1]+""});


		// All three markers are hidden first so that exactly one ends up shown. Example: with
		// NeedStar[1] 6, star 2, starNow 5 and the reward not received, the not-reached marker
		// shows; with starNow 6 the Get button appears.
		ObjComplete.SetActive(false);
		ObjNotReached.SetActive(false);
		ButtonGet.gameObject.SetActive(false);
	
		if(!level.IsReceive[star-1])
		{
		 if(starNow>=level.NeedStar[star-1])
				ButtonGet.gameObject.SetActive(true);
		 else
			    ObjNotReached.SetActive(true);
		}
		else if(level.IsReceive[star-1])
		  ObjComplete.SetActive(true);


		NpcReward reward= level.Reward[star-1];
		InitReward (reward);


	}

	private void InitReward (NpcReward reward)
	{
		RewardModel.gameObject.SetActive (false);
		
		// Clones from a previous call are destroyed so that repeated InitInfo calls do not stack
		// icons.
		foreach (var i in mRewardsList) {
			Destroy (i.gameObject);		
		}

		mRewardsList.Clear ();

		PveBattleRewardIcon crystal = InitRewardIcon ("Crystal", reward.mCrystal);
		if (crystal != null) {
			mRewardsList.Add (crystal);
		}

		
		PveBattleRewardIcon gold = InitRewardIcon ("Gold", reward.mGold);
		if (gold != null) {
			mRewardsList.Add (gold);
		}

		PveBattleRewardIcon steak = InitRewardIcon ("Meat", reward.mMeat);
		if (steak != null) {
			mRewardsList.Add (steak);
		}

		// Player and hero experience both use the Level sprite.
		PveBattleRewardIcon playexp = InitRewardIcon ("Level", reward.mPlayerExp);
		if (playexp != null) {
			mRewardsList.Add (playexp);
		}

		PveBattleRewardIcon heroexp = InitRewardIcon ("Level", reward.mHeroExp);
		if (heroexp != null) {
			mRewardsList.Add (heroexp);
		}

		PveBattleRewardIcon blood1 = InitRewardIcon ("Blood1", reward.mBoold_1);
		if (blood1 != null) {
			mRewardsList.Add (blood1);
		}

		PveBattleRewardIcon blood2 = InitRewardIcon ("Blood2", reward.mBoold_2);
		if (blood2 != null) {
			mRewardsList.Add (blood2);
		}

		PveBattleRewardIcon blood3 = InitRewardIcon ("Blood3", reward.mBoold_3);
		if (blood3 != null) {
			mRewardsList.Add (blood3);
		}

		PveBattleRewardIcon blood4 = InitRewardIcon ("Blood4", reward.mBoold_4);
		if (blood4 != null) {
			mRewardsList.Add (blood4);
		}

		TableRewards.Reposition ();
	}

	private PveBattleRewardIcon InitRewardIcon (string icons, int number)
	{
		// Amounts of zero or less produce no icon and return null.
		if (number > 0) {
			PveBattleRewardIcon icon = Instantiate (RewardModel, RewardModel.transform.position, Quaternion.identity) as PveBattleRewardIcon;
			icon.transform.parent = RewardModel.transform.parent;
			icon.transform.localScale = RewardModel.transform.localScale;
			icon.SpriteIcon.spriteName=icons;
			icon.LabelNumber.text=number+"";
			icon.gameObject.SetActive (true);
			return icon;	
		}
		return null;
	}

	public void OnclickGet ()
	{
		GameApp.GameWorld.PlayerTown.mNpcManager.GetCollectLevelReward (mCollectLevel, mStar);
		// Redraws with starNow 3; which state then shows depends on what GetCollectLevelReward
		// recorded in IsReceive.
		InitInfo(mCollectLevel, mStar, 3);
		if (ActionGet != null) {
			ActionGet (mStar);	
		}
	}
}
