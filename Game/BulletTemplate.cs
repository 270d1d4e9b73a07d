/*
 * Loads projectile definitions from a 23-column sheet into the static msTemplates table keyed by
 * ID, and exposes each row as read-only properties. LoadDataSheet clears the table, converts each
 * cell by its fixed position into an int, a string or a bool, and adds one template per row;
 * GetTemplate reads them back. Three columns become bools through an exact text comparison rather
 * than number parsing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 子弹数据模板
/// </summary>
public class BulletTemplate : IConfigTemplate
{
    private int mTemplateID;
    private string mName;
    private string mModel;
    private int mDamageRadius;
    /// <summary>
    /// Set from column 4 by comparing the cell text with "True".
    /// </summary>
    private bool mFollow;
    private int mSpeed;
    private int mAcceleration;
    private int mDamage;
    private int mMagicDamage;
    private int mSplashDamage;
    private int mForce;
    private int mAttackType;
    /// <summary>
    /// Kept as an int, so its column is parsed like the other numeric columns.
    /// </summary>
    private int mPenetrate;
    /// <summary>
    /// Set from column 13, compared with "True" in the same way.
    /// </summary>
    private bool mTurn;
    private int mTurnPoint;
    /// <summary>
    /// Set from column 15, compared with "True" in the same way.
    /// </summary>
    private bool mLink;
    private int mLinkTime;
    private int mNumberOfChildren;
    private int mChildren;
    private int mChildrenAttackStyles;
    private int mSkill;
    private string mBombEffect;
    private int mMannerOfDeath;

    /// <summary>
    /// Base-typed shared instance for generic loading; LoadDataSheet and Clear act on the static
    /// table.
    /// </summary>
    public static IConfigTemplate msInstance = new BulletTemplate();
    public static Dictionary<int, BulletTemplate> msTemplates = new Dictionary<int, BulletTemplate>();

    /// <summary>
    /// Used only to build msInstance.
    /// </summary>
    private BulletTemplate()
    { }

    private BulletTemplate(int TemplateID, string Name, string Model, int DamageRadius, bool Follow, int Speed,
        int Acceleration, int Damage, int MagicDamage, int SplashDamage, int Force, int AttackType, int Penetrate,
        bool Turn, int TurnPoint, bool Link, int LinkTime, int NumberOfChildren, int Children,
        int ChildrenAttackStyles, int Skill, string BombEffect, int MannerOfDeath)
    {
        // Stores the converted values as given; no range or consistency check is made between
        // them.
        mTemplateID = TemplateID;
        mName = Name;
        mModel = Model;
        mDamageRadius = DamageRadius;
        mFollow = Follow;
        mSpeed = Speed;
        mAcceleration = Acceleration;
        mDamage = Damage;
        mMagicDamage = MagicDamage;
        mSplashDamage = SplashDamage;
        mForce = Force;
        mAttackType = AttackType;
        mPenetrate = Penetrate;
        mTurn = Turn;
        mTurnPoint = TurnPoint;
        mLink = Link;
        mLinkTime = LinkTime;
        mNumberOfChildren = NumberOfChildren;
        mChildren = Children;
        mChildrenAttackStyles = ChildrenAttackStyles;
        mSkill = Skill;
        mBombEffect = BombEffect;
        mMannerOfDeath = MannerOfDeath;
    }
    /// <summary>
    /// 配置ID
    /// </summary>
    public int TemplateID
    {
        get { return mTemplateID; }
    }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name
    {
        get { return mName; }
    }

    /// <summary>
    /// 模型
    /// </summary>
    public string Model
    {
        get { return mModel; }
    }

    /// <summary>
    /// 杀伤范围（杀伤方式）
    /// </summary>
    public int DamageRadius
    {
        get { return mDamageRadius; }
    }

    /// <summary>
    /// 是否跟随（1是，0否）
    /// </summary>
    public bool Follow
    {
        get { return mFollow; }
    }

    /// <summary>
    /// 速度
    /// </summary>
    public int Speed
    {
        get { return mSpeed; }
    }

    /// <summary>
    /// 加速度
    /// </summary>
    public int Acceleration
    {
        get { return mAcceleration; }
    }

    /// <summary>
    /// 物理伤害
    /// </summary>
    public int Damage
    {
        get { return mDamage; }
    }

    /// <summary>
    /// 法术伤害
    /// </summary>
    public int MagicDamage
    {
        get { return mMagicDamage; }
    }

    /// <summary>
    /// 溅射伤害
    /// </summary>
    public int SplashDamage
    {
        get { return mSplashDamage; }
    }

    /// <summary>
    /// 冲击力
    /// </summary>
    public int Force
    {
        get { return mForce; }
    }

    /// <summary>
    /// 攻击类型
    /// </summary>
    public int AttackType
    {
        get { return mAttackType; }
    }

    /// <summary>
    /// 穿透（1是；0否）
    /// </summary>
    public int Penetrate
    {
        get { return mPenetrate; }
    }

    /// <summary>
    /// 是否转向
    /// </summary>
    public bool Turn
    {
        get { return mTurn; }
    }

    /// <summary>
    /// 转向点
    /// </summary>
    public int TurnPoint
    {
        get { return mTurnPoint; }
    }

    /// <summary>
    /// 是否电链（1是；0否）
    /// </summary>
    public bool Link
    {
        get { return mLink; }
    }

    /// <summary>
    /// 电链秒数
    /// </summary>
    public int LinkTime
    {
        get { return mLinkTime; }
    }

    /// <summary>
    /// 分裂出几颗炮弹
    /// </summary>
    public int NumberOfChildren
    {
        get { return mNumberOfChildren; }
    }

    /// <summary>
    /// 子弹码
    /// </summary>
    public int Children
    {
        get { return mChildren; }
    }

    /// <summary>
    /// 子弹攻击方式
    /// </summary>
    public int ChildrenAttackStyles
    {
        get { return mChildrenAttackStyles; }
    }

    /// <summary>
    /// 子弹是否可用技能
    /// </summary>
    public int Skill
    {
        get { return mSkill; }
    }

    /// <summary>
    /// 爆炸特效
    /// </summary>
    public string BombEffect
    {
        get { return mBombEffect; }
    }

    /// <summary>
    /// 小兵死亡表现方式
    /// </summary>
    public int MannerOfDeath
    {
        get { return mMannerOfDeath; }
    }

    public static BulletTemplate GetTemplate(int TemplateID)
    {
        BulletTemplate _rtn = null;
        // Returns null when the ID is absent.
        msTemplates.TryGetValue(TemplateID, out _rtn);
        return _rtn;
    }

    #region Implements for IConfigTemplate
    // DataSheet解析

    public override void LoadDataSheet(string configData)
    {
        // Reloading replaces rows rather than merging them. configData must be non-null because
        // Trim is called on it, and text that is empty after trimming leaves the table empty.
        Clear();
        if (string.IsNullOrEmpty(configData.Trim()))
        { return; }
        XSheet mXST = XSheet.ParseString(configData);
        foreach (XSheetRow row in mXST.Rows)
        {
            // Integer columns go through int.Parse, which throws on blank or non-numeric cells;
            // rows added before such a cell remain in the table.
            int TemplateID = int.Parse(row[0]);
            string Name = row[1];
            string Model = row[2];
            int DamageRadius = int.Parse(row[3]);
            // Only the exact, case-sensitive text "True" gives true. "true", "1" or a blank cell
            // all give false, and no exception is raised. Example: a cell holding "TRUE" sets
            // Follow to false.
            bool Follow = "True" == row[4];
            int Speed = int.Parse(row[5]);
            int Acceleration = int.Parse(row[6]);
            int Damage = int.Parse(row[7]);
            int MagicDamage = int.Parse(row[8]);
            int SplashDamage = int.Parse(row[9]);
            int Force = int.Parse(row[10]);
            int AttackType = int.Parse(row[11]);
            int Penetrate = int.Parse(row[12]);
            // Turn and TurnPoint are read independently: TurnPoint is parsed even when Turn is
            // false, so it still needs a number.
            bool Turn = "True" == row[13];
            int TurnPoint = int.Parse(row[14]);
            // LinkTime at column 16 is likewise parsed whatever Link holds.
            bool Link = "True" == row[15];
            int LinkTime = int.Parse(row[16]);
            int NumberOfChildren = int.Parse(row[17]);
            int Children = int.Parse(row[18]);
            int ChildrenAttackStyles = int.Parse(row[19]);
            int Skill = int.Parse(row[20]);
            string BombEffect = row[21];
            // Indices 0–22 are read, one per constructor parameter, in the same order as the
            // constructor's parameters.
            int MannerOfDeath = int.Parse(row[22]);

            BulletTemplate mtemplate = new BulletTemplate(TemplateID, Name, Model, DamageRadius, Follow, Speed, Acceleration, Damage, MagicDamage, SplashDamage, Force, AttackType, Penetrate, Turn, TurnPoint, Link, LinkTime, NumberOfChildren, Children, ChildrenAttackStyles, Skill, BombEffect, MannerOfDeath);
            // Add throws on a duplicate TemplateID.
            msTemplates.Add(TemplateID, mtemplate);
        }
    }
    // 清空数据
    public override void Clear()
    {
        if (msTemplates != null)
        {
            msTemplates.Clear();
        }
    }
    #endregion
}
