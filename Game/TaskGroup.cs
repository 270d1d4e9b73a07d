using System;
using System.Collections.Generic;

/// <summary>
/// One open task group: its tasks (the template's TaskList, task ids joined by ','), its reward
/// (the template's Rewards, "currencyType,amount;..."), and whether every task is finished, which
/// TaskSystem.CheckProcess sets.
/// </summary>
public class TaskGroup
{
    public TaskGroupTemplate mTemplate;
    public List<Task> mTaskList = new List<Task>();
    public NpcReward mRewards;
    public bool mIsFinish;

    public TaskGroup(int groupId)
    {
        mTemplate = TaskGroupTemplate.GetTemplate(groupId);
        if (mTemplate == null)
        {
            throw new Exception("Not Found TaskGroupTemplate By Id :" + groupId);
        }
        foreach (int taskId in TaskSystem.GetIdList(mTemplate.TaskList))
        {
            mTaskList.Add(new Task(taskId));
        }
        // A group without rewards gets an empty reward, since NpcReward throws on an empty string.
        mRewards = string.IsNullOrEmpty(mTemplate.Rewards) ? new NpcReward() : new NpcReward(mTemplate.Rewards);
    }
}
