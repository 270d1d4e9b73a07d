using System.IO;
using UnityEngine;

/// <summary>
/// The game's files. Persistent files (account, settings) live under Application.persistentDataPath.
/// The shipped data files lie directly in Application.streamingAssetsPath, whatever their kind (as
/// ResLoader.GetAssetUrl has it); newer copies fetched from the update server are kept in the
/// "Temp" folder under the persistent path, also by file name alone.
/// </summary>
public class XFile
{
    private const string TempFolder = "Temp";

    /// <summary>
    /// Writes content to path (relative to the persistent folder), creating its folders.
    /// </summary>
    public static void CreatePersisitentFile(string path, string content)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, path);
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        File.WriteAllText(fullPath, content);
    }

    /// <summary>
    /// The text of path (relative to the persistent folder); "" when there is no such file.
    /// </summary>
    public static string LoadPersisitentFile(string path)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, path);
        if (!File.Exists(fullPath))
        {
            return string.Empty;
        }
        return File.ReadAllText(fullPath);
    }

    /// <summary>
    /// The file:// address of a shipped data file, for WWW.
    /// </summary>
    public static string GetAssetURI(string fileName, EStreamingAssetType type)
    {
        return "file://" + Path.Combine(Application.streamingAssetsPath, fileName);
    }

    /// <summary>
    /// Keeps a data file fetched from the update server in the temp folder.
    /// </summary>
    public static void CreateStreamingAssetsTempFile(string fileName, byte[] data, EStreamingAssetType type)
    {
        string fullPath = GetStreamingAssetsTempAssetURI(fileName, type);
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        File.WriteAllBytes(fullPath, data);
    }

    /// <summary>
    /// Where the temp copy of a data file lies; it is read straight from disk, not through WWW,
    /// so this is a plain path.
    /// </summary>
    public static string GetStreamingAssetsTempAssetURI(string fileName, EStreamingAssetType type)
    {
        return Path.Combine(Path.Combine(Application.persistentDataPath, TempFolder), fileName);
    }

    /// <summary>
    /// The bytes of a temp copy; null when it has not been fetched yet.
    /// </summary>
    public static byte[] StreamingAssetsTempAssetFileDirectRead(string uri)
    {
        if (!File.Exists(uri))
        {
            return null;
        }
        return File.ReadAllBytes(uri);
    }
}
