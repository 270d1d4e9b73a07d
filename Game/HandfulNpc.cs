/*
 * Turns one comma-separated wave entry into a group of identical units and releases them one at a
 * time as battle time advances. Update must be called repeatedly with the elapsed fighting time,
 * and each call spawns at most one unit.
 */
using System;

/// <summary>
/// 一堆怪物团
/// </summary>
public class HandfulNpc
{
    public MonsterTemplate mTemplate { get; set; }
    public int mNumbers { get; set; }
    public float mStartTime { get; set; }
    public float mIntervalTime { get; set; }

    public bool mIsSendOver;
    private int mSendedNumber;
    private LevelTemplate mLevelTemplate;


    /// <summary>
    /// Fields are positional: template id, count, start time, interval. An entry with fewer than
    /// four parts, such as an empty one, throws before the object is built.
    /// </summary>
    public HandfulNpc(string infoString, LevelTemplate levelTemplate)
    {
        mLevelTemplate = levelTemplate;
        string[] para = infoString.Split(",".ToCharArray());
        int templateId = int.Parse(para[0]);
        mTemplate = MonsterTemplate.GetTemplate(templateId);
        mNumbers = int.Parse(para[1]);
        mStartTime = CommonSettings.ToFloat(para[2]);
        mIntervalTime = CommonSettings.ToFloat(para[3]);
    }

    public void Update(float fightingTime)
    {
        // The unit with index n (counting from 0) spawns on the first call where the time past
        // start is strictly greater than interval times n. With start 0.2 and interval 1.0, unit 0
        // comes once time passes 0.2 and unit 1 once it passes 1.2. If several units are due at
        // once, they still arrive one per call.
        if (!mIsSendOver && fightingTime >= mStartTime && fightingTime - mStartTime > mIntervalTime * mSendedNumber)
        {
            ECombatUnitType unitType = mTemplate.IsItHero ? ECombatUnitType.Hero : ECombatUnitType.Monster;
            GameApp.BattleSystem.CreateCombatUnit(unitType, mTemplate.TemplateID, mLevelTemplate, 1f);
            ++mSendedNumber;

            // >=, not equality: a count of 0 or below still marks the wave as sent over, so it
            // stops spawning.
            if (mSendedNumber >= mNumbers)
            {
                mIsSendOver = true;
            }
        }
    }
}
