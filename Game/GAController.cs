/*
 * Keeps onboarding analytics milestones in a lazily created singleton backed by the persistent
 * file Account/GA.data. The first access to Instance loads the saved flags and guide position.
 * Setting any milestone flag to true rewrites the whole file. CountNG advances the stored guide
 * step and sends a design event only when the step moves forward.
 */
using UnityEngine;

/// <summary>
/// 游戏分析
/// </summary>
public class GAController
{
    /// <summary>
    /// True only when the saved file parsed into a table, so it stays false on a first run.
    /// </summary>
    public bool mIsCreateFile;
    private bool mIsShowLogo;//logo显示
    private bool mIsStartLoading;//开始加载
    private bool mIsEndLoading;//加载完毕
    private bool mIsStartMakeName;//开始命名
    private bool mIsEndMakeName;//结束命名

    private static GAController mInstance;
    public static GAController Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GAController();
                mInstance.LoadFile();
            }
            return mInstance;
        }
    }

    public bool IsShowLogo
    {
        get
        {
            return mIsShowLogo;
        }
        set
        {
            mIsShowLogo = value;
            // Only a true value triggers a save; setting false changes memory and reaches the file
            // only with a later save.
            if (mIsShowLogo)
            {
                SaveFile();
            }

        }
    }

    public bool IsStartLoading
    {
        get
        {
            return mIsStartLoading;
        }
        set
        {
            mIsStartLoading = value;
            if (mIsStartLoading)
            {
                SaveFile();
            }

        }
    }

    public bool IsEndLoading
    {
        get
        {
            return mIsEndLoading;
        }
        set
        {
            mIsEndLoading = value;
            if (mIsEndLoading)
            {
                SaveFile();
            }

        }
    }

    public bool IsStartMakeName
    {
        get
        {
            return mIsStartMakeName;
        }
        set
        {
            mIsStartMakeName = value;
            if (mIsStartMakeName)
            {
                SaveFile();
            }

        }
    }

    public bool IsEndMakeName
    {
        get
        {
            return mIsEndMakeName;
        }
        set
        {
            mIsEndMakeName = value;
            if (mIsEndMakeName)
            {
                SaveFile();
            }

        }
    }

    private int mNGBig;
    private int mNGSmall;

    public void CountNG(int bigID, int smallId)
    {
        // Steps compare as (big, small) pairs: with 2,5 stored, 2,6 and 3,1 advance, while 2,5 and
        // 1,9 are ignored. The event pads each part to three digits, so 3 and 7 give 003_007.
        if ((bigID == mNGBig && smallId > mNGSmall) || bigID > mNGBig)
        {
            mNGBig = bigID;
            mNGSmall = smallId;
            SaveFile();
            GA.API.Design.NewEvent("new_user:start_guide:" + string.Format("{0:000}_{1:000}", bigID, smallId));
        }
    }

    public void SaveFile()
    {
		// Every field is written on each save, with flags stored as 1 or 0.
		XTable save = new XTable();//暂时使用luatable
        save["IsShowLogo"] = IsShowLogo ? 1 : 0;
        save["IsStartLoading"] = IsStartLoading ? 1 : 0;
        save["IsEndLoading"] = IsEndLoading ? 1 : 0;
        save["IsStartMakeName"] = IsStartMakeName ? 1 : 0;
        save["IsEndMakeName"] = IsEndMakeName ? 1 : 0;
        save["NGBig"] = mNGBig;
        save["NGSmall"] = mNGSmall;
        XFile.CreatePersisitentFile("Account/GA.data", XDataExchange.Lua.GetString(save));
    }

    private void LoadFile()
    {
        // Loading assigns the backing fields, not the properties, so it does not trigger a save. A
        // missing or unparsable file leaves every default, and each key is read only if present.
        string gaString = XFile.LoadPersisitentFile("Account/GA.data");
        XTable result = XDataExchange.Lua.GetTable(gaString);
        if (result != null)
        {
            mIsCreateFile = true;

            if (result.Contains("IsShowLogo"))
            {
                mIsShowLogo = result.Int("IsShowLogo") == 1 ? true : false;
            }
            if (result.Contains("IsStartLoading"))
            {
                mIsStartLoading = result.Int("IsStartLoading") == 1 ? true : false;
            }
            if (result.Contains("IsEndLoading"))
            {
                mIsEndLoading = result.Int("IsEndLoading") == 1 ? true : false;
            }
            if (result.Contains("IsStartMakeName"))
            {
                mIsStartMakeName = result.Int("IsStartMakeName") == 1 ? true : false;
            }
            if (result.Contains("IsEndMakeName"))
            {
                mIsEndMakeName = result.Int("IsEndMakeName") == 1 ? true : false;
            }
            if (result.Contains("NGBig"))
            {
                mNGBig = result.Int("NGBig");
            }
            if (result.Contains("NGSmall"))
            {
                mNGSmall = result.Int("NGSmall");
            }
        }
    }
}
