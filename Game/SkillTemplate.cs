/*
 * Reads the skill config sheet into SkillTemplate records kept in the static msTemplates map,
 * keyed by template ID. LoadDataSheet empties the map, parses the text with XSheet and reads 28
 * fixed columns per row. Names, Informations and InfoNumbers each become two-element lists.
 * LevelDics groups the records first by Level and then by SkillType, and is built on first read.
 * Info uses that grouping to take its text from the level-1 record of the same SkillType, and
 * InfoParam caches the two InfoNumbers as an array.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleWebJson;
using System;
using Hashtable = SimpleWebJson.JsonObject;
using ArrayList = SimpleWebJson.JsonArray;



public class SkillTemplate: IConfigTemplate{

    private int mTemplateID;
    private List<string> mName;
    private int mUpdateTo;
    private int mLevel;
    private int mType;
    private int mTarget;
    private int mFavoriteTarget;
    private int mDefenceValue;
    private float mBuffTime;
    private int mMonsterDamage;
    private int mRoomRange;
    private int mBuildingDamage;
    private float mBuffRange;
    private int mBoomNumber;
    private int mBoomDamage;
    private int mMagicBulletNumber;
    private int mMonstertype;
    private int mMagicBulletPhysicalDamage;
    private int mMagicBulletMagicDamage;
    private string mSkillEffect;
    private int mCDTime;
    private float mInitCDRatio;
    private string mIcon;
    private List<string> mInformation;
    private List<string> mInfoNumber;

    public static IConfigTemplate msInstance = new SkillTemplate();
    public static Dictionary<int, SkillTemplate> msTemplates = new Dictionary<int, SkillTemplate>();

    public int TemplateID { get { return mTemplateID; }}
    public List<string> Names { get { return mName; }}
    public int UpdateTo { get { return mUpdateTo; }}
    public int Level { get { return mLevel; }}
    public int Type { get { return mType; }}
    public int Target { get { return mTarget; }}
    public int FavoriteTarget { get { return mFavoriteTarget; }}
    public int DefenceValue { get { return mDefenceValue; }}
    public float BuffTime { get { return mBuffTime; }}
    public int MonsterDamage { get { return mMonsterDamage; }}
    public int RoomRange { get { return mRoomRange; }}
    public int BuildingDamage { get { return mBuildingDamage; }}
    public float BuffRange { get { return mBuffRange; }}
    public int BoomNumber { get { return mBoomNumber; }}
    public int BoomDamage { get { return mBoomDamage; }}
    public int MagicBulletNumber { get { return mMagicBulletNumber; }}
    public int Monstertype { get { return mMonstertype; }}
    public int MagicBulletPhysicalDamage { get { return mMagicBulletPhysicalDamage; }}
    public int MagicBulletMagicDamage { get { return mMagicBulletMagicDamage; }}
    public string SkillEffect { get { return mSkillEffect; }}
    public int CDTime { get { return mCDTime; }}
    public float InitCDRatio { get { return mInitCDRatio; }}
    public string Icon { get { return mIcon; }}
    public List<string> Informations { get { return mInformation; }}
    public List<string> InfoNumbers { get { return mInfoNumber; }}

    private SkillTemplate()
    {
        // Info treats an empty mInfo as "not yet resolved", so both constructors set it to empty;
        // a null here would make mInfo.Length throw.
        mInfo = string.Empty;
        mName = new List<string>();
        mInformation = new List<string>();
        mInfoNumber = new List<string>();
    }

    private SkillTemplate(int TemplateID,
string Name1,
string Name2,
int UpdateTo,
int Level,
int Type,
int Target,
int FavoriteTarget,
int DefenceValue,
float BuffTime,
int MonsterDamage,
int RoomRange,
int BuildingDamage,
float BuffRange,
int BoomNumber,
int BoomDamage,
int MagicBulletNumber,
int Monstertype,
int MagicBulletPhysicalDamage,
int MagicBulletMagicDamage,
string SkillEffect,
int CDTime,
float InitCDRatio,
string Icon,
string Information1,
string Information2,
string InfoNumber1,
string InfoNumber2)
    {
        // The lists are created in the constructors rather than in field initializers, so this
        // must run before the Add calls below.
        mInfo = string.Empty;
        mName = new List<string>();
        mInformation = new List<string>();
        mInfoNumber = new List<string>();
        this.mTemplateID = TemplateID;
        this.mName.Add(Name1);
        this.mName.Add(Name2);
        this.mUpdateTo = UpdateTo;
        this.mLevel = Level;
        this.mType = Type;
        this.mTarget = Target;
        this.mFavoriteTarget = FavoriteTarget;
        this.mDefenceValue = DefenceValue;
        this.mBuffTime = BuffTime;
        this.mMonsterDamage = MonsterDamage;
        this.mRoomRange = RoomRange;
        this.mBuildingDamage = BuildingDamage;
        this.mBuffRange = BuffRange;
        this.mBoomNumber = BoomNumber;
        this.mBoomDamage = BoomDamage;
        this.mMagicBulletNumber = MagicBulletNumber;
        this.mMonstertype = Monstertype;
        this.mMagicBulletPhysicalDamage = MagicBulletPhysicalDamage;
        this.mMagicBulletMagicDamage = MagicBulletMagicDamage;
        this.mSkillEffect = SkillEffect;
        this.mCDTime = CDTime;
        this.mInitCDRatio = InitCDRatio;
        this.mIcon = Icon;
        this.mInformation.Add(Information1);
        this.mInformation.Add(Information2);
        this.mInfoNumber.Add(InfoNumber1);
        this.mInfoNumber.Add(InfoNumber2);



    }

    public static SkillTemplate GetTemplate(int TemplateID)
    {
        SkillTemplate pt = null;
        msTemplates.TryGetValue(TemplateID, out pt);
        return pt;
    }

    public override void LoadDataSheet(string configData)
    {
        Clear();
        if(string.IsNullOrEmpty(configData.Trim()))
        {
            return;
        }
        XSheet sheet = XSheet.ParseString(configData);
        foreach (XSheetRow row in sheet.Rows)
        {
				    
        // Columns 0 to 27 are read by position. int.Parse throws on non-numeric text, which stops
        // the load with the earlier rows already added.
        int mTemplateID= int.Parse(row[0]);
        string mName1= row[1];
        string mName2= row[2];
        int mUpdateTo= int.Parse(row[3]);
        int mLevel= int.Parse(row[4]);
        int mType= int.Parse(row[5]);
        int mTarget= int.Parse(row[6]);
        int mFavoriteTarget= int.Parse(row[7]);
        int mDefenceValue= int.Parse(row[8]);
        // Only columns 9, 13 and 22 are converted to float, through ToFloat. Every other numeric
        // column uses int.Parse.
        float mBuffTime= ToFloat(row[9]);
        int mMonsterDamage= int.Parse(row[10]);
        int mRoomRange= int.Parse(row[11]);
        int mBuildingDamage= int.Parse(row[12]);
        float mBuffRange= ToFloat(row[13]);
        int mBoomNumber= int.Parse(row[14]);
        int mBoomDamage= int.Parse(row[15]);
        int mMagicBulletNumber= int.Parse(row[16]);
        int mMonstertype= int.Parse(row[17]);
        int mMagicBulletPhysicalDamage= int.Parse(row[18]);
        int mMagicBulletMagicDamage= int.Parse(row[19]);
        string mSkillEffect= row[20];
        int mCDTime= int.Parse(row[21]);
        float mInitCDRatio= ToFloat(row[22]);
        string mIcon= row[23];
        string mInformation1= row[24];
        string mInformation2= row[25];
        string mInfoNumber1= row[26];
        string mInfoNumber2= row[27];


			
				SkillTemplate tmpl = new SkillTemplate(
					mTemplateID,
					mName1,
					mName2,
					mUpdateTo,
					mLevel,
					mType,
					mTarget,
					mFavoriteTarget,
					mDefenceValue,
					mBuffTime,
					mMonsterDamage,
					mRoomRange,
					mBuildingDamage,
					mBuffRange,
					mBoomNumber,
					mBoomDamage,
					mMagicBulletNumber,
					mMonstertype,
					mMagicBulletPhysicalDamage,
					mMagicBulletMagicDamage,
					mSkillEffect,
					mCDTime,
					mInitCDRatio,
					mIcon,
					mInformation1,
					mInformation2,
					mInfoNumber1,
					mInfoNumber2);
				// Add throws on a duplicate ID.
				msTemplates.Add(mTemplateID, tmpl);
        }
    }

    public override void Clear()
    {
        if (msTemplates != null)
        {
            msTemplates.Clear();
        }
    }
	
    //自定义代码
    public EHeroSkillType SkillType { get { return (EHeroSkillType)mType; } }
    /// <summary>
    /// Maps Level to SkillType to record. It is filled once on the first read of LevelDics and is
    /// not reset by Clear or LoadDataSheet, so rows loaded later are missing from it.
    /// </summary>
    private static Dictionary<int, Dictionary<EHeroSkillType, SkillTemplate>> msLevelDics;
    public static Dictionary<int, Dictionary<EHeroSkillType, SkillTemplate>> LevelDics
    {
        get
        {
            if (msLevelDics == null)
            {
                msLevelDics = new Dictionary<int, Dictionary<EHeroSkillType, SkillTemplate>>();
                foreach (SkillTemplate temp in msTemplates.Values)
                {
                    if (!msLevelDics.ContainsKey(temp.Level))
                    {
                        msLevelDics.Add(temp.Level, new Dictionary<EHeroSkillType, SkillTemplate>());
                    }
                    // When several records share a Level and SkillType, the first one enumerated
                    // is kept and the others are skipped without any error.
                    if (!msLevelDics[temp.Level].ContainsKey(temp.SkillType))
                    {
                        msLevelDics[temp.Level].Add(temp.SkillType, temp);
                    }
                }
            }
            return msLevelDics;
        }
    }    

    //信息描述
    private string mInfo;
    /// <summary>
    /// Resolved on first read from the second Informations entry of the level-1 record with this
    /// SkillType. For example, a level-3 skill of type T shows LevelDics[1][T].Informations[1]. It
    /// throws KeyNotFoundException when level 1 or that type has no record.
    /// </summary>
    public string Info
    {
        get
        {
            // An empty string means "not resolved", so if the level-1 text is itself empty, the
            // lookup runs again on every read.
            if (mInfo.Length == 0)
            {                
                mInfo = LevelDics[1][SkillType].Informations[1];
            }
            return mInfo;
        }
    }

    //内容参数
    private string[] mInfoParam;
    /// <summary>
    /// On first read, copies the two InfoNumbers into a cached array; appending string.Empty turns
    /// a null entry into "". Every caller gets the same array, so writing into it changes what
    /// later reads return.
    /// </summary>
    public string[] InfoParam
    {
        get
        {
            if (mInfoParam == null)
            {
                mInfoParam = new string[2];
                mInfoParam[0] = mInfoNumber[0] + string.Empty;
                mInfoParam[1] = mInfoNumber[1] + string.Empty;
            }
            return mInfoParam;
        }
    }
}
