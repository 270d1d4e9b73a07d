/*
 * Stacks short-lived tip messages: AddTips clones a hidden template for each tip, and PresentData
 * destroys tips once their Hint animation stops.
 */
using UnityEngine;
using System.Collections.Generic;


public class AlertController : GuiController
{
    

    public TipsInfo ModelTipsInfo;

    private List<TipsInfo> mTips = new List<TipsInfo>();

    public override void BeforeShow()
    {
        ModelTipsInfo.gameObject.SetActive(false);
    }

    public override void PresentData(float elapsed)
    {
        // Finished tips are gathered first and removed afterwards, since removing from mTips
        // inside its own foreach would throw.
        List<TipsInfo> removeList = new List<TipsInfo>();

        foreach (TipsInfo info in mTips)
        {
            if (!info.GetComponent<Animation>().IsPlaying("Hint"))
            {
                removeList.Add(info);
            }
        }

        foreach (TipsInfo info in removeList)
        {
            Destroy(info.gameObject);
            mTips.Remove(info);
        }
    }


    /// <summary>
    /// 添加一条提示
    /// </summary>
    public void AddTips( ETipsType type)
    {
        TipsInfo tempInfo = (TipsInfo)Instantiate(ModelTipsInfo, ModelTipsInfo.transform.position, Quaternion.identity);
        tempInfo.transform.parent = ModelTipsInfo.transform.parent;
        tempInfo.transform.localScale = ModelTipsInfo.transform.localScale;
        tempInfo.gameObject.SetActive(true);


        tempInfo.InitInfo(type);

        //后面的顶上去
        for (int i = 0; i < this.mTips.Count; i++ )
        {
            TipsInfo info = mTips[i];
            // Each existing tip moves up 50 units before the new one is added, so the newest sits
            // at the template position and older tips stack above it.
            info.transform.localPosition += new Vector3(0,50,0);
        }

        mTips.Add(tempInfo);
    }
}
