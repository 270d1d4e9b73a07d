/*
 * Shows one achievement entry. InitInfo takes an AchievementPoint and looks up the template for
 * the next unclaimed tier. It then shows either the claim button (goal reached) or a progress bar
 * and count. Once three tiers are claimed it shows the completed state instead. Last, it sets the
 * localized name, the description and the star count. Start wires the button so that a click hands
 * this component, with the mPoint stored by InitInfo, to the mOnClickAchievementGet delegate.
 */
using UnityEngine;

/// <summary>
/// 成就界面
/// 通过界面操作，获得成就奖励
/// </summary>
public class AchievementInfo : MonoBehaviour
{
	/// <summary>
	/// Invoked with this component on each click; invoking it while unassigned throws a
	/// NullReferenceException.
	/// </summary>
	public OnClickAchievementGet mOnClickAchievementGet;
	public AchievementPoint mPoint;
    /// <summary>
    /// 获取按钮
    /// </summary>
    public UIButton ButtonGet;
    /// <summary>
    /// 介绍
    /// </summary>
    public UILocalize Direction;
    /// <summary>
    /// 成就名称
    /// </summary>
    public UILocalize Name;
    /// <summary>
    /// 进度条
    /// </summary>
    public UISlider ProgressSlider;
    /// <summary>
    /// 进度值
    /// </summary>
    public UILabel ProgressValue;
    /// <summary>
    /// 星级
    /// </summary>
    public GameObject Star1;
    /// <summary>
    /// 星级
    /// </summary>
    public GameObject Star2;
    /// <summary>
    /// 星级
    /// </summary>
    public GameObject Star3;
    /// <summary>
    /// 已完成
    /// </summary>
    public GameObject TextComplete;
    /// <summary>
    /// 未完成
    /// </summary>
    public GameObject TextRewards;
    public UILabel Crystal;
    public UILabel Exp;

	// Use this for initialization
	void Start () 
    {
        ButtonGet.onClick.Add(new EventDelegate(OnclickGet));
	}
	
	/// <summary>
	/// Init the info
	/// </summary>
    public void InitInfo(AchievementPoint point)
    {
		mPoint = point;
        AchievementTemplate template = null;
        // mReceiveLevel counts claimed tiers, and for levels 0 to 3 the dictionary needs keys 1 to
        // 3 for this type. For example, level 0 reads key 1, and level 2 reads key 3.
        if (mPoint.mReceiveLevel < 3)
        {
            //初始化
            TextComplete.SetActive(false);
            TextRewards.SetActive(true);
            template =
                AchievementTemplate.AchievementDic[point.mType][point.mReceiveLevel + 1];
            Crystal.text = template.Crystals + string.Empty;
            Exp.text = template.Exp + string.Empty;
            // Meeting the condition exactly counts as done, so the claim button replaces the
            // progress bar.
            if (point.mPoint >= template.Condition)
            {
                //完成
                this.ButtonGet.gameObject.SetActive(true);
                ProgressSlider.gameObject.SetActive(false);
            }
            else
            {
                this.ButtonGet.gameObject.SetActive(false);
                ProgressSlider.gameObject.SetActive(true);
                // The float casts avoid integer division: 20 points toward a condition of 50 give
                // 0.4 and the label "20/50", where int division would give 0.
                ProgressSlider.value =
                    (float)point.mPoint / (float)template.Condition;
                ProgressValue.text = point.mPoint + "/" + template.Condition;
            }
        }
        else
        {
            //完成奖励领取完
            template = AchievementTemplate.AchievementDic[point.mType][point.mReceiveLevel];
            TextComplete.SetActive(true);
            TextRewards.SetActive(false);
            this.ProgressSlider.gameObject.SetActive(false);
            this.ButtonGet.gameObject.SetActive(false);
        }
        this.Name.SetKey(template.Names[1]);
        this.Direction.SetKey(template.Informations[1]);
        InitStar(mPoint.mReceiveLevel);
    }
	
	/// <summary>
	/// Init the star
	/// </summary>
	private void InitStar(int number)
	{
        // Lights one star per claimed tier. Any value other than 1, 2 or 3, including 0, clears
        // all three.
        if (number == 3)
        {
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(true);
        }
        else if (number == 2)
        {
            Star1.SetActive(true);
            Star2.SetActive(true);
            Star3.SetActive(false);
        }
        else if (number == 1)
        {
            Star1.SetActive(true);
            Star2.SetActive(false);
            Star3.SetActive(false);
        }
        else
        {
            Star1.SetActive(false);
            Star2.SetActive(false);
            Star3.SetActive(false);
        }
	}
	
	/// <summary>
	/// Button的点击方法
	/// </summary>
	private void OnclickGet()
    {
        this.mOnClickAchievementGet(this);
	}
}
