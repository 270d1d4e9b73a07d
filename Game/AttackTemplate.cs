/*
 * Loads attack definitions from a 21-column sheet into the static msTemplates table keyed by ID,
 * and exposes each row as read-only properties. LoadDataSheet clears the table, parses every row
 * by column position and adds one template per row; GetTemplate looks them up. Two members derive
 * values on demand. AttackParamTable converts the raw AttackParam text to an XTable on first use
 * and caches it per template. DamageTypeKey picks a string key from the splash radius.
 */
using System;
using System.Collections.Generic;

public class AttackTemplate : IConfigTemplate
{
    private int mTemplateID;
    private string mAttackName;
    private int mAttackType;
    private int mBuff;
    private int mSplashBuff;
    private string mAttackParam;
    private int mPhysicalDamage;
    private int mMagicDamage;
    private int mSplashPhysicalDamage;
    private int mSplashMagicDamage;
    private int mDamageRadius;
    private int mForce;
    private string mDeathAnim;
    private string mBulletModel;
    private string mHitEffect;
    /// <summary>
    /// Holds two audio entries from columns 15 and 16, at indices 0 and 1.
    /// </summary>
    private List<string> mAudio = new List<string>();
    /// <summary>
    /// Holds three effect entries from columns 17–19, at indices 0–2.
    /// </summary>
    private List<string> mEffect = new List<string>();
    private int mShakeID;

    /// <summary>
    /// Per-template cache for AttackParamTable; it stays null until that property is first read.
    /// </summary>
    private XTable mAttackParamXTable;

    private AttackTemplate() 
    { }

    private AttackTemplate(int TemplateID, string AttackName, int AttackType, int Buff, int SplashBuff, 
        string AttackParam, int PhysicalDamage, int MagicDamage, int SplashPhysicalDamage, int SplashMagicDamage,
        int DamageRadius, int Force, string DeathAnim, string BulletModel, string HitEffect, string Audio1, 
        string Audio2, string Effect1, string Effect2, string Effect3, int ShakeID)
    {
        // Copies each parsed cell into its field as given. The two lists receive their entries in
        // parameter order.
        mTemplateID = TemplateID;
        mAttackName = AttackName;
        mAttackType = AttackType;
        mBuff = Buff;
        mSplashBuff = SplashBuff;
        mAttackParam = AttackParam;
        mPhysicalDamage = PhysicalDamage;
        mMagicDamage = MagicDamage;
        mSplashPhysicalDamage = SplashPhysicalDamage;
        mSplashMagicDamage = SplashMagicDamage;
        mDamageRadius = DamageRadius;
        mForce = Force;
        mDeathAnim = DeathAnim;
        mBulletModel = BulletModel;
        mHitEffect = HitEffect;
        mAudio.Add(Audio1);
        mAudio.Add(Audio2);
        mEffect.Add(Effect1);
        mEffect.Add(Effect2);
        mEffect.Add(Effect3);
        mShakeID = ShakeID;
    }

    /// <summary>
    /// Base-typed shared instance, so a loader can drive LoadDataSheet and Clear generically; both
    /// act on the static table.
    /// </summary>
    public static IConfigTemplate msInstance = new AttackTemplate();
    public static Dictionary<int, AttackTemplate> msTemplates = new Dictionary<int, AttackTemplate>();
    /// <summary>
    /// 配置ID
    /// </summary>
    public int TemplateID
    {
        get { return mTemplateID; }
    }
    /// <summary>
    /// 技能名称
    /// </summary>
    public string AttackName
    {
        get { return mAttackName; }
    }
    /// <summary>
    /// 伤害类型（1物理，2法术）
    /// </summary>
    public int AttackType
    {
        get { return mAttackType; }
    }
    /// <summary>
    /// 中心Buff（0无, 1灼烧, 2减速, 3穿刺， 4冰冻）
    /// </summary>
    public int Buff
    {
        get { return mBuff; }
    }
    /// <summary>
    /// 溅射Buff（0无, 1灼烧, 2减速, 3穿刺，4冰冻）
    /// </summary>
    public int SplashBuff
    {
        get { return mSplashBuff; }
    }
    /// <summary>
    /// 特殊参数（用来补充Buff和技能或者伤害同样不能够盛放的数据，Key-Value的形式放置）
    /// </summary>
    public string AttackParam
    {
        get { return mAttackParam; }
    }
    /// <summary>
    /// 中心物理伤害（物理，灼烧）
    /// </summary>
    public int PhysicalDamage
    {
        get { return mPhysicalDamage; }
    }
    /// <summary>
    /// 中心法术伤害（法术）
    /// </summary>
    public int MagicDamage
    {
        get { return mMagicDamage; }
    }
    /// <summary>
    /// 溅射物理伤害（物理，灼烧）
    /// </summary>
    public int SplashPhysicalDamage
    {
        get { return mSplashPhysicalDamage; }
    }
    /// <summary>
    /// 溅射法术伤害（法术）
    /// </summary>
    public int SplashMagicDamage
    {
        get { return mSplashMagicDamage; }
    }
    /// <summary>
    /// 溅射半径（大于0为溅射）
    /// </summary>
    public int DamageRadius
    {
        get { return mDamageRadius; }
    }
    /// <summary>
    /// 冲击力
    /// </summary>
    public int Force
    {
        get { return mForce; }
    }
    /// <summary>
    /// 死亡动作
    /// </summary>
    public string DeathAnim
    {
        get { return mDeathAnim; }
    }
    /// <summary>
    /// 投掷物
    /// </summary>
    public string BulletModel
    {
        get { return mBulletModel; }
    }
    /// <summary>
    /// 攻击特效
    /// </summary>
    public string HitEffect
    {
        get { return mHitEffect; }
    }
    /// <summary>
    /// 音效
    /// </summary>
    public List<string> Audios
    {
        get { return mAudio; }
    }
    /// <summary>
    /// 特效
    /// </summary>
    public List<string> Effects
    {
        get { return mEffect; }
    }
    /// <summary>
    /// 震动ID
    /// </summary>
    public int ShakeID
    {
        get { return mShakeID; }
    }
	
	public static AttackTemplate GetTemplate(int TemplateID)
	{
		AttackTemplate _rtn = null;
		// Unknown IDs yield null rather than an exception.
		msTemplates.TryGetValue(TemplateID, out _rtn);
		return _rtn;
	}

    #region Implements for IConfigTemplate
    // DataSheet解析
    public override void LoadDataSheet(string configData)
    {
        // Clearing first makes a reload replace rows, not merge them. A null configData fails at
        // Trim, while empty or whitespace-only text leaves the table empty.
        Clear();
        if (string.IsNullOrEmpty(configData.Trim()))
        { return; }
        XSheet mXST = XSheet.ParseString(configData);
        foreach (XSheetRow row in mXST.Rows)
        {
            // Cells are read by fixed index. Each int.Parse throws on blank or non-numeric text,
            // so numeric columns must be filled, while string columns may hold any text.
            int TemplateID = int.Parse(row[0]);
            string AttackName = row[1];
            int AttackType = int.Parse(row[2]);
            int Buff = int.Parse(row[3]);
            int SplashBuff = int.Parse(row[4]);
            string AttackParam = row[5];
            int PhysicalDamage = int.Parse(row[6]);
            int MagicDamage = int.Parse(row[7]);
            int SplashPhysicalDamage = int.Parse(row[8]);
            int SplashMagicDamage = int.Parse(row[9]);
            int DamageRadius = int.Parse(row[10]);
            int Force = int.Parse(row[11]);
            string DeathAnim = row[12];
            string BulletModel = row[13];
            string HitEffect = row[14];
            string Audio1 = row[15];
            string Audio2 = row[16];
            string Effect1 = row[17];
            string Effect2 = row[18];
            string Effect3 = row[19];
            int ShakeID = int.Parse(row[20]);
            
            AttackTemplate mtemplate = new AttackTemplate(TemplateID, AttackName, AttackType, Buff, SplashBuff, AttackParam, PhysicalDamage, MagicDamage, SplashPhysicalDamage, SplashMagicDamage, DamageRadius, Force, DeathAnim, BulletModel, HitEffect, Audio1, Audio2, Effect1, Effect2, Effect3, ShakeID);
            // Add throws on a duplicate TemplateID; rows added before the failure remain.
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


    public XTable AttackParamTable
    {
        get
        {
            // The conversion runs once per template and the result is reused. If GetTable returns
            // null, the next read tries again.
            if (mAttackParamXTable == null)
            {
                mAttackParamXTable = XDataExchange.Lua.GetTable(mAttackParam);
            }
            return mAttackParamXTable;
        }
    }

    /// <summary>
    /// Chooses the key from mDamageRadius alone; the damage and buff fields play no part.
    /// </summary>
    public string DamageTypeKey
    {
        get {
            string _rtn = string.Empty;
            // Only a radius of exactly 0 counts as single-target; any other value, including a
            // negative one, gives "AreaSplash". Example: DamageRadius 0 gives "SingleTarget", and
            // DamageRadius 3 gives "AreaSplash".
            if (mDamageRadius == 0)
            {
                _rtn = "SingleTarget";
            }
            else
            {
                _rtn = "AreaSplash";
            }
            return _rtn;
        }
    }
}
