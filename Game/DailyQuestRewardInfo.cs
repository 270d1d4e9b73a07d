/*
 * A row for one daily quest milestone reward. InitInfo first hides every widget, then shows
 * widgets by the reward's State: progress plus the reward for UnFinish, the claim button plus the
 * reward for UnGet, and the completed mark for WasGet. Any other state leaves the row blank. A
 * claim calls DailyQuestSystem.GetReward and re-runs InitInfo on the same reward, so the row
 * follows whatever state GetReward leaves behind.
 */
using UnityEngine;

/// <summary>
/// 每日任务
/// </summary>
public class DailyQuestRewardInfo : MonoBehaviour
{
	public UILocalize LocalizeContent;
	public UIButton ButtonGet;
    public GameObject ObjComplete;
    public UILabel LabelProgress;
    public PveBattleRewardIcon RewardIcon;
	private DailyQuestReward mReward;
	
	// Use this for initialization
	void Start () 
	{
		ButtonGet.onClick.Add(new EventDelegate(OnclickGet));
	}
	
	public void InitInfo(DailyQuestReward reward)
	{
		mReward = reward;
		ButtonGet.gameObject.SetActive(false);
		ObjComplete.SetActive(false);
        LabelProgress.gameObject.SetActive(false);
        RewardIcon.gameObject.SetActive(false);
        //参数用对应数量
		switch (reward.State)
		{
		case EDailyQuestState.UnFinish:
            LabelProgress.gameObject.SetActive(true);
            // The target is RewardsLevel times two, so with RewardsLevel 3 and 4 quests finished
            // the label reads "4/6".
            LabelProgress.text = GameApp.DailyQuestSystem.FinishCount + "/" + DailyQuestTemplate.GetTemplate(reward.TemplateId).RewardsLevel * 2;
			InitReward(reward.Reward);
			break;
		case EDailyQuestState.UnGet:
			ButtonGet.gameObject.SetActive(true);
            InitReward(reward.Reward);
			break;
		case EDailyQuestState.WasGet:
			ObjComplete.SetActive(true);
			break;
		default:
			break;
		}
	}
    /// <summary>
    /// Checks the fields in this order: gold, meat, crystal, the four blood kinds, then spirit. It
    /// calls InitInfo on the single RewardIcon for each nonzero field.
    /// </summary>
    private void InitReward(NpcReward reward)
    {
        RewardIcon.gameObject.SetActive(true);
        if (reward.mGold > 0)
        {
            RewardIcon.InitInfo("Gold", reward.mGold);
        }
        if (reward.mMeat>0)
        {
            RewardIcon.InitInfo("Meat", reward.mMeat);
        }
        if (reward.mCrystal > 0)
        {
            RewardIcon.InitInfo("Crystal", reward.mCrystal);
        }
        if (reward.mBoold_1 > 0)
        {
            RewardIcon.InitInfo("Blood1", reward.mBoold_1);
        }
        if (reward.mBoold_2 > 0)
        {
            RewardIcon.InitInfo("Blood2", reward.mBoold_2);
        }
        if (reward.mBoold_3 > 0)
        {
            RewardIcon.InitInfo("Blood3", reward.mBoold_3);
        }
        if (reward.mBoold_4 > 0)
        {
            RewardIcon.InitInfo("Blood4", reward.mBoold_4);
        }
        if (reward.mSpirit > 0)
        {
            RewardIcon.InitInfo("Spirit", reward.mSpirit);
        }
    }
	private void OnclickGet()
	{
		GameApp.DailyQuestSystem.GetReward(mReward);
        //获取成功后自动刷新，但要重新进行判断
        InitInfo(mReward);
	}
}
