/*
 * Loads reward definitions, one integer ID plus three reward strings per row, into a static
 * dictionary keyed by ID. It also turns one of those strings into an NpcReward on request.
 * LoadDataSheet fills the dictionary after clearing it, GetTemplate looks a row up, and GetReward
 * picks the string for a star count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExpeditionaryRewardTemplate : IConfigTemplate
{
    public static IConfigTemplate msInstance = new ExpeditionaryRewardTemplate();
    public static Dictionary<int, ExpeditionaryRewardTemplate> msTemplates = new Dictionary<int, ExpeditionaryRewardTemplate>();
    private int mTemplateID;

    public int TemplateID
    {
        get { return mTemplateID; }
    }

    private List<string> mReward = new List<string>();

    public List<string> Rewards
    {
        get { return mReward; }
    }


    private ExpeditionaryRewardTemplate()
    {
    }

    private ExpeditionaryRewardTemplate(int TemplateID, string Reward1, string Reward2, string Reward3)
    {
        mTemplateID = TemplateID;
        mReward.Add(Reward1);
        mReward.Add(Reward2);
        mReward.Add(Reward3);
    }

    public static ExpeditionaryRewardTemplate GetTemplate(int TemplateID)
    {
        ExpeditionaryRewardTemplate tem = null;
        ExpeditionaryRewardTemplate.msTemplates.TryGetValue(TemplateID, out tem);
        return tem;
    }

    public override void LoadDataSheet(string configData)
    {

        this.Clear();

        if (string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }

        XSheet sheet = XSheet.ParseString(configData);

        foreach (XSheetRow row in sheet.Rows)
        {
            // Columns 1 to 3 are kept as raw strings; they are only interpreted later, in
            // GetReward.
            int pTemplateID = int.Parse(row[0]);
            string pReward1 = row[1];
            string pReward2 = row[2];
            string pReward3 = row[3];


            ExpeditionaryRewardTemplate template = new ExpeditionaryRewardTemplate(pTemplateID, pReward1, pReward2, pReward3);
            ExpeditionaryRewardTemplate.msTemplates.Add(pTemplateID, template);
        }
    }


    public override void Clear()
    {
        if (msTemplates != null)
        {
            ExpeditionaryRewardTemplate.msTemplates.Clear();
        }
    }
    /// <summary>
    /// Star is 1-based: star 1 reads Rewards[0] and star 3 reads Rewards[2], and any value outside
    /// 1 to 3 throws ArgumentOutOfRangeException. An empty cell yields a default NpcReward instead
    /// of parsing an empty string.
    /// </summary>
    public NpcReward GetReward(int star)
    {
        string reward = Rewards[star - 1];
        if (reward.Length == 0)
        {
            return new NpcReward();
        }
        return new NpcReward(reward);

    }
}
