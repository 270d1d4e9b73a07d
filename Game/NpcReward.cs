/*
 * Holds a bundle of currency amounts, one field per currency. Bundles are built from a
 * 'type,amount;...' string or summed from other bundles, and SetFree zeroes every field so one
 * instance can be reused as an accumulator.
 */
using System;

public class NpcReward
{
    public int mCrystal;
    public int mPlayerExp;
    public int mGold;
    public int mMeat;

    public int mHeroExp;
    public int mBoold_1;
    public int mBoold_2;
    public int mBoold_3;
    public int mBoold_4;

    public int mSpirit;
    public int mMedal;
    public int mHeart;

    public NpcReward()
    {
    }

    /// <summary>
    /// Each ';' entry is a currency type number and an amount, and repeated types add up:
    /// '1,100;1,50' gives 150 of type 1. An empty string throws, because its single empty entry
    /// cannot be parsed.
    /// </summary>
    public NpcReward(string rewardTotalStr)
    {
        string[] rewards_ps = rewardTotalStr.Split(new char[] { ';' });
        foreach (string ps in rewards_ps)
        {
            string[] item_ps = ps.Split(new char[] { ',' });
            AddReward((ECurrencyType)int.Parse(item_ps[0]), int.Parse(item_ps[1]));
        }
    }

    /// <summary>
    /// Covers every field, mHeroExp included, so a reused bundle starts from zero.
    /// </summary>
    public void SetFree()
    {
        mCrystal = 0;
        mPlayerExp = 0;
        mGold = 0;
        mMeat = 0;
        mHeroExp = 0;
        mBoold_1 = 0;
        mBoold_2 = 0;
        mBoold_3 = 0;
        mBoold_4 = 0;
        mSpirit = 0;
        mMedal = 0;
        mHeart = 0;
    }

    /// <summary>
    /// mHeroExp has no case here, so it only grows through AddReward(NpcReward). Types without a
    /// case are ignored.
    /// </summary>
    public void AddReward(ECurrencyType type, int number)
    {
        switch (type)
        {
            case ECurrencyType.Gold:
                mGold = mGold + number;
                break;
            case ECurrencyType.Meat:
                mMeat = mMeat + number;
                break;
            case ECurrencyType.Crystal:
                mCrystal = mCrystal + number;
                break;
            case ECurrencyType.PlayerExp:
                mPlayerExp = mPlayerExp + number;
                break;
            case ECurrencyType.Blood1:
                mBoold_1 = mBoold_1 + number;
                break;
            case ECurrencyType.Blood2:
                mBoold_2 = mBoold_2 + number;
                break;
            case ECurrencyType.Blood3:
                mBoold_3 = mBoold_3 + number;
                break;
            case ECurrencyType.Blood4:
                mBoold_4 = mBoold_4 + number;
                break;
            case ECurrencyType.Spirit:
                mSpirit = mSpirit + number;
                break;
            case ECurrencyType.Medal:
                mMedal = mMedal + number;
                break;
            case ECurrencyType.Heart:
                mHeart = mHeart + number;
                break;
        }
    }

    /// <summary>
    /// Adds every field of the other bundle, mHeroExp included, and leaves the argument unchanged.
    /// </summary>
    public void AddReward(NpcReward reward)
    {
        mCrystal = mCrystal + reward.mCrystal;
        mGold = mGold + reward.mGold;
        mMeat = mMeat + reward.mMeat;
        mPlayerExp = mPlayerExp + reward.mPlayerExp;
        mBoold_1 = mBoold_1 + reward.mBoold_1;
        mBoold_2 = mBoold_2 + reward.mBoold_2;
        mBoold_3 = mBoold_3 + reward.mBoold_3;
        mBoold_4 = mBoold_4 + reward.mBoold_4;
        mSpirit = mSpirit + reward.mSpirit;
        mHeroExp = mHeroExp + reward.mHeroExp;
        mMedal = mMedal + reward.mMedal;
        mHeart = mHeart + reward.mHeart;
    }
}
