/*
 * Loads a fixed set of Lua and datasheet assets into memory as byte arrays keyed by file name, and
 * hands them out as UTF-8 text. The constructor registers the built-in master assets, and
 * SetServerConfigInfo merges in a server-supplied list of temp assets with CRCs and download
 * addresses; it should run before LoadAsyc so that LoadCoroutine sees the merged list.
 * LoadCoroutine walks every registered entry and reads it from the master location or the temp
 * cache. It downloads the entry again when the local read fails or the cached CRC does not match,
 * decompresses compressed entries, and stores each result. Progress and LoadingInfomation report
 * the coroutine's advance to callers.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Describes one asset: where it lives, what kind it is, whether it is stored compressed, where to
/// download it, and the CRC32 its bytes must match.
/// </summary>
public class StreamingAssetInfo
{
    public string FileName;
    public EStreamingAssetFolder AssetFolder;
    public EStreamingAssetType AssetType;
    public bool Compressed;
    public string ServerURI;
    /// <summary>
    /// CRC32 of the bytes as stored, before decompression; compared against cached and downloaded
    /// data in LoadCoroutine.
    /// </summary>
    public UInt32 CrcValue;

    public StreamingAssetInfo()
    {
    }

    /// <summary>
    /// Builds a temp-folder entry that is uncompressed and has an optional download address.
    /// </summary>
    public StreamingAssetInfo( string fileName, EStreamingAssetType assetType, UInt32 crc, string serverURI = "" )
    {
        FileName = fileName;
        AssetFolder = EStreamingAssetFolder.Temp;
        AssetType = assetType;
        CrcValue = crc;
        Compressed = false;
        ServerURI = serverURI;
    }

    /// <summary>
    /// Builds an entry for a chosen folder that is compressed by default and has no download
    /// address.
    /// </summary>
    public StreamingAssetInfo( string fileName, EStreamingAssetFolder folder, EStreamingAssetType assetType, UInt32 crc, bool compressed = true )
    {
        FileName = fileName;
        AssetFolder = folder;
        AssetType = assetType;
        CrcValue = crc;
        ServerURI = String.Empty;
        Compressed = compressed;
    }
};

public class ResLoader : MonoBehaviour
{
    /// <summary>
    /// All known assets keyed by file name; this list drives both LoadCoroutine and Progress.
    /// </summary>
    Dictionary<string, StreamingAssetInfo> mAssetsInfo = new Dictionary<string, StreamingAssetInfo>();

    /// <summary>
    /// Loaded bytes keyed by file name, already decompressed for entries marked Compressed.
    /// </summary>
    Dictionary<string, byte[]> mAssetLoaded;

    /// <summary>
    /// Number of entries stored in mAssetLoaded; Progress divides it by the number of registered
    /// assets.
    /// </summary>
    int mLoadedNum;
    private string mUpdatesBasicURL = "http://203.0.113.10:5500/xampp/Updates/";
    #region properties

    public string LoadingInfomation
    {
        set;
        get;
    }

    /// <summary>
    /// Fraction of registered assets loaded, from 0 to 1; for example, 13 loaded out of 26 gives
    /// 0.5. An empty list reports 1, so code waiting on this value does not stall.
    /// </summary>
    public float Progress
    {
        get
        {
            if( mAssetsInfo.Count == 0 )
                return 1f;

            return mLoadedNum * 1.0f / (mAssetsInfo.Count * 1.0f);
        }
    }

    #endregion

    #region public interface

    /// <summary>
    /// Registers the master entries with CRC 0; master entries are not CRC-checked when they are
    /// read.
    /// </summary>
    public ResLoader()
    {
        mAssetLoaded = new Dictionary<string, byte[]>();
        mLoadedNum = 0;

        this.Add(new StreamingAssetInfo("Language.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Lua, 0));
        this.Add(new StreamingAssetInfo("Config.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Lua, 0));
        this.Add(new StreamingAssetInfo("UserTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("SkillTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("BuildTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("BuffTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("BulletTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("FacilityTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("MonsterTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("CastleTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("InvokeFunctionTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("AttackStylesTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("ShopTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("AttackTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("MagicTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("TechnologyTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("LevelTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("AchievementTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("DailyQuestTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("PassiveSkillTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("NPCCastleTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("TaskTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("TaskGroupTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("ExpeditionaryRewardTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("SocialShareTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));
        this.Add(new StreamingAssetInfo("PayTemplate.dat", EStreamingAssetFolder.Master, EStreamingAssetType.Datasheet, 0));

    }

    /// <summary>
    /// Drops both the asset list and the loaded data; Progress then reports 1 until entries are
    /// added again.
    /// </summary>
    public void Quit()
    {
        mAssetsInfo.Clear();
        mAssetLoaded.Clear();
    }

    /// <summary>
    /// Starts the load on this component's coroutine scheduler and returns before any asset is
    /// read.
    /// </summary>
    public void LoadAsyc()
    {
        StartCoroutine(LoadCoroutine());
    }

    /// <summary>
    /// ReturnCode 0 marks the client as current; any other code opens a two-button window that can
    /// send the user to NewClientUrl. In both cases the method then parses DConfig as datasheets
    /// and LConfig as Lua files into temp entries.
    /// </summary>
    public void SetServerConfigInfo(XTable message)
    {
        int restultCode = message.Int("ReturnCode");
        if (restultCode == 0) {
            GameApp.mIsNewVersion = true;
        }
        else {
            GameApp.MailSystem.ClearReplayId();
            XTable cfg = new XTable();
            cfg["Type"] = 2;
            cfg["NewClientUrl"] = message.String("NewClientUrl");
            GameApp.GameGui.OpenUI(EUiPanel.WindowTwoButton, cfg, new OnClickYesXT(OnlickYes));
            GameApp.mIsNewVersion = false;
        }
        String D_CONFIG = message.String("DConfig");
        String L_CONFIG = message.String("LConfig");
        String basic = message.String("BasicAddress");

        // DConfig is a semicolon-separated list of "crc,fileName" pairs, for example
        // "123,A.dat;456,B.dat". Pieces of two characters or fewer after trimming, such as the
        // empty piece after a trailing semicolon, are skipped. A malformed number makes
        // UInt32.Parse throw.
        var strs = D_CONFIG.Split(';');
        foreach (var file in strs) {
            if (file.Trim().Length > 2) {
                var args = file.Split(',');
                StreamingAssetInfo ainfo = new StreamingAssetInfo();
                ainfo.AssetFolder = EStreamingAssetFolder.Temp;
                ainfo.CrcValue = UInt32.Parse(args[0].Trim());
                ainfo.FileName = args[1].Trim();
                ainfo.AssetType = EStreamingAssetType.Datasheet;
                ainfo.Compressed = true;
                // The download address is the server's BasicAddress with the file name appended.
                ainfo.ServerURI = basic + ainfo.FileName;
                // An entry is stored when its name is new or its CRC differs from the existing
                // one. A server entry with a built-in name therefore replaces the master entry and
                // moves it to the temp folder, while an equal CRC keeps the existing entry.
                if (!mAssetsInfo.ContainsKey(ainfo.FileName) || mAssetsInfo[ainfo.FileName].CrcValue != ainfo.CrcValue) {
                    mAssetsInfo[ainfo.FileName] = ainfo;
                }
            }
        }
        // Same format and rules as DConfig, but the entries are typed as Lua.
        strs = L_CONFIG.Split(';');
        foreach (var file in strs) {
            if (file.Trim().Length > 2) {
                var args = file.Split(',');
                StreamingAssetInfo ainfo = new StreamingAssetInfo();
                ainfo.AssetFolder = EStreamingAssetFolder.Temp;
                ainfo.CrcValue = UInt32.Parse(args[0].Trim());
                ainfo.FileName = args[1].Trim();
                ainfo.AssetType = EStreamingAssetType.Lua;
                ainfo.Compressed = true;
                ainfo.ServerURI = basic + ainfo.FileName;
                if (!mAssetsInfo.ContainsKey(ainfo.FileName) || mAssetsInfo[ainfo.FileName].CrcValue != ainfo.CrcValue) {
                    mAssetsInfo[ainfo.FileName] = ainfo;
                }
            }
        }
    }

    /// <summary>
    /// Handles the window's confirming button by opening the new client address and quitting the
    /// application.
    /// </summary>
    private void OnlickYes(XTable message)
    {
        String url = message.String("NewClientUrl");
        Application.OpenURL(url);
        Application.Quit();
    }

    /// <summary>
    /// Returns the asset's bytes decoded as UTF-8, or an empty string when that name has not been
    /// loaded yet.
    /// </summary>
    public string GetDataSheetFile(string key)
    {
        if (mAssetLoaded.ContainsKey(key))
            return Encoding.UTF8.GetString(mAssetLoaded[key], 0, mAssetLoaded[key].Length);

        return String.Empty;
    }

    /// <summary>
    /// Does the same lookup and decoding as GetDataSheetFile.
    /// </summary>
    public string GetLuaFile(string key)
    {
        if (mAssetLoaded.ContainsKey(key))
            return Encoding.UTF8.GetString(mAssetLoaded[key], 0, mAssetLoaded[key].Length);

        return String.Empty;
    }

    #endregion

    #region helper

    /// <summary>
    /// Dictionary.Add throws on a duplicate file name, unlike the indexer used in
    /// SetServerConfigInfo.
    /// </summary>
    private void Add(StreamingAssetInfo sai)
    {
        mAssetsInfo.Add(sai.FileName, sai);
    }

    /// <summary>
    /// Processes entries one at a time in dictionary order and yields while each web request runs,
    /// so only one request is pending at a time. Changing mAssetsInfo while this runs, through
    /// SetServerConfigInfo or Quit, makes the next enumeration step throw.
    /// </summary>
    IEnumerator LoadCoroutine()
    {
        foreach (var kv in mAssetsInfo)
        {
            bool bNeedUpdate = false;

            byte[] fileData = new byte[0];
            LoadingInfomation = "Loading " + kv.Value.FileName;
            string uri = String.Empty;
            // Reads master entries through WWW at the address XFile builds; any request error
            // marks the entry for download.
            if (kv.Value.AssetFolder == EStreamingAssetFolder.Master)
            {
                uri = XFile.GetAssetURI(kv.Value.FileName, kv.Value.AssetType);

                var www = new WWW(uri);
                yield return www;

                if (www.error != null)
                {
                    bNeedUpdate = true;
                }
                else
                {
                    fileData = www.bytes;
                }
            }
            else
            {
                // Reads temp entries directly from the cache; a missing file (null) or a CRC other
                // than the listed one marks the entry for download.
                uri = XFile.GetStreamingAssetsTempAssetURI(kv.Value.FileName, kv.Value.AssetType);

                fileData = XFile.StreamingAssetsTempAssetFileDirectRead(uri);
                if (fileData == null)
                {
                    bNeedUpdate = true;
                }
                else
                {
                    Crc32 crc32 = new Crc32();
                    crc32.AddData(fileData);

                    if (crc32.Crc32Value != kv.Value.CrcValue)
                    {
                        bNeedUpdate = true;
                    }
                }
            }


            if (bNeedUpdate)
            {
                // Downloads from ServerURI. Only a successful download whose CRC matches is
                // written to the temp cache under the entry's key, so a later run can read it
                // locally.
                var updateWWW = new WWW(kv.Value.ServerURI);
                yield return updateWWW;

                // A download whose CRC is not the listed one is neither kept nor loaded.
                Crc32 downloadCrc32 = new Crc32();
                downloadCrc32.AddData(updateWWW.bytes);
                bool bDownloadValid = downloadCrc32.Crc32Value == kv.Value.CrcValue;

                if (updateWWW.error != null || !bDownloadValid)
                {
                }
                else
                {
                    XFile.CreateStreamingAssetsTempFile(kv.Key, updateWWW.bytes, kv.Value.AssetType);
                }
                // Matching bytes are used even when the cache write was skipped; otherwise the
                // entry continues with an empty array.
                fileData = bDownloadValid ? updateWWW.bytes : new byte[0];
            }

            // Decompression runs after the CRC checks, so the CRC always covers the compressed
            // form.
            if (kv.Value.Compressed)
            {
                fileData = CLZF2.Decompress(fileData);
            }

            // Store loaded asset
            if (!mAssetLoaded.ContainsKey(kv.Value.FileName))
            {
                // Only the first result for each name is kept, so a second run of the coroutine
                // adds nothing and does not advance mLoadedNum.
                mAssetLoaded.Add(kv.Value.FileName, fileData);
                mLoadedNum++;
            }
        }
    }

    /// <summary>
    /// Builds a path under Unity's streaming assets folder; assetType does not affect the result.
    /// </summary>
    public string GetAssetUrl(string fileName, EStreamingAssetType assetType)
    {
        return Path.Combine(Application.streamingAssetsPath, fileName);
    }

    #endregion
}
