/*
 * Holds the reward bundle of one reward-tier template, starting in UnFinish. SetFinish moves it to
 * UnGet only from UnFinish and leaves UnGet and WasGet untouched.
 */
using UnityEngine;

public class DailyQuestReward
{
    public NpcReward Reward;
    public EDailyQuestState State;
    public int TemplateId;

    public DailyQuestReward(int templateid)
    {
        TemplateId = templateid;
        Reward = new NpcReward(DailyQuestTemplate.GetTemplate(TemplateId).Rewards);
        State = EDailyQuestState.UnFinish;
    }

    public void SetFinish()
    {
        if (State == EDailyQuestState.UnFinish)
        {
            State = EDailyQuestState.UnGet;
        }
    }
}
