using System;

/// <summary>
/// Progress on one task of a task group; mValue stops at the template's TargetNumber, which
/// finishes the task.
/// </summary>
public class Task
{
    public TaskTemplate mTemplate;
    public int mValue;
    public bool mIsFinish;

    public Task(int taskId)
    {
        mTemplate = TaskTemplate.GetTemplate(taskId);
        if (mTemplate == null)
        {
            throw new Exception("Not Found TaskTemplate By Id :" + taskId);
        }
    }

    /// <summary>
    /// Adds to progress for counted tasks; once finished, later calls change nothing. AddValue(0)
    /// applies the clamp and the finished flag to a restored value.
    /// </summary>
    public void AddValue(int number)
    {
        if (!mIsFinish)
        {
            mValue += number;
            if (mValue >= mTemplate.TargetNumber)
            {
                mValue = mTemplate.TargetNumber;
                mIsFinish = true;
            }
        }
    }

    /// <summary>
    /// Keeps the highest value reported, for level and amount tasks; a lower number is ignored.
    /// </summary>
    public void UpdateValue(int number)
    {
        if (number > mValue)
        {
            AddValue(number - mValue);
        }
    }
}
