/*
 * Tracks one daily quest's progress toward its template's TargetNumber. The constructor marks it
 * finished when the starting value already meets the target. Once finished, neither update method
 * changes the value, and both clamp it to the target.
 */
using System;
using UnityEngine;

public class DailyQuest
{
    public DailyQuestTemplate mTemplate;
    public int mValue;
    public bool mIsFinish;

    public DailyQuest(int questId, int value)
    {
        mTemplate = DailyQuestTemplate.GetTemplate(questId);
        if (mTemplate == null)
        {
            throw new Exception("Not Found DailyQuestTemplate By Id :" + questId);
        }
        mValue = value;
        mIsFinish = mValue >= mTemplate.TargetNumber;
    }

    /// <summary>
    /// Adds to the running total. For example, with target 5 and value 3, AddValue(4) stores 5 and
    /// finishes the quest rather than storing 7.
    /// </summary>
    public void AddValue(int number)
    {
        if (!mIsFinish)
        {
            var target = mTemplate.TargetNumber;
            mValue += number;
            if (mValue >= target)
            {
                mValue = target;
                mIsFinish = true;
            }
        }
    }

    /// <summary>
    /// Replaces progress only when the new number is larger, so reporting 5 and then 3 leaves 5.
    /// </summary>
    public void UpdateValue(int number)
    {
        if (!mIsFinish)
        {
            var target = mTemplate.TargetNumber;
            if (number > mValue)
            {
                mValue = number;
                if (mValue >= target)
                {
                    mValue = target;
                    mIsFinish = true;
                }
            }
        }
    }


}
