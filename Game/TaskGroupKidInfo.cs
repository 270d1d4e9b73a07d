/*
 * Shows one task row: its localized description, a current/target progress label such as 3/10, and
 * a completion marker that UpdateInfo refreshes.
 */
using UnityEngine;

public class TaskGroupKidInfo : MonoBehaviour {
	public UILocalize LocalizeContent;
	public UILabel LabelProcess;
	public GameObject ObjComplate;

	private Task mTask;

	public void UpdateInfo()
	{
		LabelProcess.text = mTask.mValue + "/" + mTask.mTemplate.TargetNumber;
		ObjComplate.SetActive (mTask.mIsFinish);
	}

	public void InitInfo(Task task)
	{
		mTask = task;
		LocalizeContent.SetKey (task.mTemplate.Info,task.mTemplate.InfoParam);
		UpdateInfo();
	}
}
