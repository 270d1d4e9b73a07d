/*
 * Fills one daily quest row with its localized text and parameters, progress as value over target
 * (for example "3/5"), and a completion mark shown while mIsFinish is true.
 */
using UnityEngine;


/// <summary>
/// 日常任务
/// </summary>
public class DailyQuestInfo : MonoBehaviour
{
    public UILocalize LocalizecContent;
    public UILabel LabelValue;
    public GameObject ObjComplete;

	public void InitInfo(DailyQuest quest)
    {
        LocalizecContent.SetKey(quest.mTemplate.Info, quest.mTemplate.InfoParam);
        LabelValue.text = quest.mValue + "/" + quest.mTemplate.TargetNumber;
        ObjComplete.SetActive(quest.mIsFinish);
    }
}
