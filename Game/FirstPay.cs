/// <summary>
/// 首次充值
/// </summary>
public class FirstPay
{
    //支付产品ID
    public string PayId;
    //套餐金额
    public string PayAmount;
    //购买的水晶数量
    public int PayCrystal;
    //获得的水晶奖励
    public int CrystalReward;
    //首次充值剩余时间
    public float FirstPayTimeLeft = 0;

    /// <summary>
    /// Without PayId every field keeps its default: null strings and zero amounts. The offer runs
    /// for its Time only while its product has no first purchase on record, which the town's
    /// PrivateInfo gives, so it is read once the town is loaded.
    /// </summary>
    public FirstPay(XTable att)
    {
        if (att.Contains("PayId"))
        {
            PayId = att.String("PayId");
            PayAmount = att.String("PayAmount");
            PayCrystal = att.Int("PayCrystal");
            CrystalReward = att.Int("CrystalReward");
            if (GameApp.ActivitiesSystem.PayManager.CanFirstPayed(PayId))
            {
                FirstPayTimeLeft = att.Int("Time");
            }
        }
    }

}
