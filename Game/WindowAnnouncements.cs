/*
 * Shows a window of notices by splitting one string into title and text pairs and copying a hidden
 * template row once for each pair.
 */
using UnityEngine; 
using System.Collections.Generic;

public class WindowAnnouncements : MonoBehaviour {
	
	public UIButton ButtonOk;
	public UITable TableNotice;
	public NoticeInfo NoticeModel;
	
	List<NoticeInfo> mNoticeList =new List<NoticeInfo>();
	
	
	void Start () {
	}
	
	public void  InitInfo(string content)
	{
		this.gameObject.SetActive (true);
		if (content.Length > 0) {
			string[] notice = content.Split ('^');	
			NoticeModel.gameObject.SetActive(false);
			// A trailing piece with no partner is skipped; in "A^a^B", the "B" produces no row.
			for (int i = 0; i + 1 < notice.Length; i= i+2) {
				string title = notice [i];
				string  text = notice [i + 1];
				NoticeInfo notInfo =(NoticeInfo) Instantiate(NoticeModel,NoticeModel.transform.position,Quaternion.identity);
				notInfo.transform.parent=NoticeModel.transform.parent;
				notInfo.transform.localScale=NoticeModel.transform.localScale;
				notInfo.InitInfo(title,text);
				notInfo.gameObject.SetActive(true);
				mNoticeList.Add(notInfo);
			}
		}
		
	}
	
}
