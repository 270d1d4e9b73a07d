// Stand-in for the Unity engine: Application, Resources (blank placeholders, there is no art), WWW and WWWForm
// (file:// read from disk, http:// through HttpClient on a background task), SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		Android = 11,
		WP8Player = 26,
	}

	public static class Application
	{
		static readonly Dictionary<string, Action> msScenes = new Dictionary<string, Action>();
		static string msPersistentDataPath;

		// Host: the builder that LoadLevel(name) runs once the old scene's objects are gone.
		public static void RegisterScene(string name, Action build) { msScenes[name] = build; }

		internal static Action SceneBuilder(string name) { return msScenes[name]; }

		// Host-settable; by default a folder "persistent" beside the running program. It exists once read.
		public static string persistentDataPath
		{
			get
			{
				string path = msPersistentDataPath ?? Path.Combine(AppContext.BaseDirectory, "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
			set { msPersistentDataPath = value; }
		}

		// The folder "StreamingAssets" beside the running program.
		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		// Host-settable; WindowsPlayer by default.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

		// Sets the length of a frame (PlayerLoop.cs); -1 (the default) means 1/30 s.
		public static int targetFrameRate { get; set; } = -1;

		// The old scene is destroyed and the new one built at the end of the current frame.
		public static void LoadLevel(string name)
		{
			if (!msScenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			PlayerLoop.LoadLevel(name);
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		// Ends the host's loop (PlayerLoop.QuitRequested).
		public static void Quit() { PlayerLoop.QuitRequested = true; }

		internal static void ResetSettings()
		{
			msScenes.Clear();
			msPersistentDataPath = null;
			platform = RuntimePlatform.WindowsPlayer;
			targetFrameRate = -1;
		}
	}

	// There is no art: each asset is a blank placeholder, the same object for the same path and type.
	// A GameObject is a prefab named after the path's last part, with no child and no component but its
	// Transform; a component type T gives a T on such a prefab; any other type an empty asset of that type.
	// Load(path) with no type gives a prefab, except under "Audio/", where the game keeps its clips: an AudioClip.
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> msCache = new Dictionary<(string, Type), Object>();

		public static Object Load(string path)
		{
			return Load(path, path.StartsWith("Audio/") ? typeof(AudioClip) : typeof(GameObject));
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
			Object asset;
			if (msCache.TryGetValue((path, type), out asset) && asset) return asset;
			asset = null;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject))
			{
				asset = new GameObject(name, false);
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				asset = new GameObject(name, false).CreateComponent(type);
			}
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
			}
			if (asset != null) msCache[(path, type)] = asset;
			return asset;
		}

		internal static void Clear() { msCache.Clear(); }
	}

	// Fields sent as application/x-www-form-urlencoded.
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// file:// (or a plain path) is read at once; http(s):// is a GET, or a POST of the form, on a background task.
	// On failure error is set, text is "" and bytes empty (a non-2xx answer keeps its body).
	public sealed class WWW
	{
		static readonly HttpClient msHttp = new HttpClient();

		volatile bool mDone;
		byte[] mBytes = new byte[0];
		string mError;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Task.Run(() => Fetch(url, form));
				return;
			}
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
			if (!File.Exists(path)) path = Uri.UnescapeDataString(path);
			try { mBytes = File.ReadAllBytes(path); }
			catch (Exception e) { mError = "Couldn't open file " + path + ": " + e.Message; }
			mDone = true;
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await msHttp.GetAsync(url)
					: await msHttp.PostAsync(url, new FormUrlEncodedContent(form.mFields));
				mBytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				mBytes = new byte[0];
				mError = e.Message;
			}
			mDone = true;
		}

		public bool isDone { get { return mDone; } }
		public string error { get { return mDone ? mError : null; } }
		public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }

		// UTF-8, without a byte order mark.
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		// Nothing is drawn here: the texture only keeps the downloaded image's bytes.
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (tex != null) tex.mData = bytes;
		}
	}

	public static class SystemInfo
	{
		// Stable for this machine and user.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}
}
