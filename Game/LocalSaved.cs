/// <summary>
/// What the game keeps on this device between runs: settings, tutorial progress and the caches
/// the systems rebuild their state from. The fields live in a Lua table file under the persistent
/// folder (SavedFile); the mail cache, which can be long, has a file of its own (SaveMail).
/// LoadFile reads both; a field missing from the file keeps its default.
/// </summary>
public class LocalSaved
{
    private const string SavedPath = "Local/Saved.data";
    private const string MailsPath = "Local/Mails.data";

    private static LocalSaved msInstance = new LocalSaved();

    public static LocalSaved Instance
    {
        get { return msInstance; }
    }

    public float MusicVolume = 1f;
    public float SoundVolume = 1f;
    /// <summary>0 when push notifications are switched off.</summary>
    public int IsOpenPush = 1;
    /// <summary>1 once CS_BINDDEVICE has been sent.</summary>
    public int IsBindDevice;
    /// <summary>The tutorial node to start from.</summary>
    public int NG;
    public string Birthday = string.Empty;
    public string EveryDayCallBack = string.Empty;
    public int PalaceLevel;
    public string BuildNews = string.Empty;
    public int DailyQuestDate;
    public string DailyQuest = string.Empty;
    public string TrainingMonster = string.Empty;
    public string UpgradeBuilding = string.Empty;
    public string EvolutionHero = string.Empty;
    public string FriendsSend = string.Empty;
    public string ShieldCD = string.Empty;
    /// <summary>The mail cache, kept in the mail file.</summary>
    public string Mails = string.Empty;

    public void LoadFile()
    {
        XTable table = XDataExchange.Lua.GetTable(XFile.LoadPersisitentFile(SavedPath));
        if (table != null)
        {
            if (table.Contains("MusicVolume")) MusicVolume = table.Float("MusicVolume");
            if (table.Contains("SoundVolume")) SoundVolume = table.Float("SoundVolume");
            if (table.Contains("IsOpenPush")) IsOpenPush = table.Int("IsOpenPush");
            if (table.Contains("IsBindDevice")) IsBindDevice = table.Int("IsBindDevice");
            if (table.Contains("NG")) NG = table.Int("NG");
            if (table.Contains("Birthday")) Birthday = table.String("Birthday");
            if (table.Contains("EveryDayCallBack")) EveryDayCallBack = table.String("EveryDayCallBack");
            if (table.Contains("PalaceLevel")) PalaceLevel = table.Int("PalaceLevel");
            if (table.Contains("BuildNews")) BuildNews = table.String("BuildNews");
            if (table.Contains("DailyQuestDate")) DailyQuestDate = table.Int("DailyQuestDate");
            if (table.Contains("DailyQuest")) DailyQuest = table.String("DailyQuest");
            if (table.Contains("TrainingMonster")) TrainingMonster = table.String("TrainingMonster");
            if (table.Contains("UpgradeBuilding")) UpgradeBuilding = table.String("UpgradeBuilding");
            if (table.Contains("EvolutionHero")) EvolutionHero = table.String("EvolutionHero");
            if (table.Contains("FriendsSend")) FriendsSend = table.String("FriendsSend");
            if (table.Contains("ShieldCD")) ShieldCD = table.String("ShieldCD");
        }
        Mails = XFile.LoadPersisitentFile(MailsPath);
    }

    /// <summary>
    /// Writes every field but the mail cache.
    /// </summary>
    public void SavedFile()
    {
        XTable table = new XTable();
        table["MusicVolume"] = MusicVolume;
        table["SoundVolume"] = SoundVolume;
        table["IsOpenPush"] = IsOpenPush;
        table["IsBindDevice"] = IsBindDevice;
        table["NG"] = NG;
        table["Birthday"] = Birthday;
        table["EveryDayCallBack"] = EveryDayCallBack;
        table["PalaceLevel"] = PalaceLevel;
        table["BuildNews"] = BuildNews;
        table["DailyQuestDate"] = DailyQuestDate;
        table["DailyQuest"] = DailyQuest;
        table["TrainingMonster"] = TrainingMonster;
        table["UpgradeBuilding"] = UpgradeBuilding;
        table["EvolutionHero"] = EvolutionHero;
        table["FriendsSend"] = FriendsSend;
        table["ShieldCD"] = ShieldCD;
        XFile.CreatePersisitentFile(SavedPath, XDataExchange.Lua.GetString(table));
    }

    public void SaveMail()
    {
        XFile.CreatePersisitentFile(MailsPath, Mails);
    }

    /// <summary>
    /// Sets saved data back to its defaults and writes it: 0 clears everything (a new account
    /// starts), 1 only the fields of SavedFile, 2 only the mail cache.
    /// </summary>
    public void Clear(int clearType)
    {
        LocalSaved fresh = new LocalSaved();
        if (clearType == 0 || clearType == 2)
        {
            Mails = fresh.Mails;
            SaveMail();
        }
        if (clearType == 0 || clearType == 1)
        {
            string mails = Mails;
            msInstance = fresh;
            fresh.Mails = mails;
            fresh.SavedFile();
        }
    }
}
