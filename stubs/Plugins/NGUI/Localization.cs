// Stand-in for NGUI's Localization and UILocalize: the text for a key comes from the localisation
// file Localization.csv in the streaming assets when one ships ("KEY,<language>" header line, then
// one "key,text" line per key); a key with no text is its own text.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Localization
{
	private static Dictionary<string, string> msTexts;

	public static string Get(string key)
	{
		if (msTexts == null) msTexts = Load(Path.Combine(Application.streamingAssetsPath, "Localization.csv"));
		string text;
		return key != null && msTexts.TryGetValue(key, out text) ? text : key;
	}

	private static Dictionary<string, string> Load(string path)
	{
		Dictionary<string, string> texts = new Dictionary<string, string>();
		if (!File.Exists(path)) return texts;
		string[] lines = File.ReadAllLines(path);
		for (int i = 1; i < lines.Length; i++)
		{
			int comma = lines[i].IndexOf(',');
			if (comma > 0) texts[lines[i].Substring(0, comma)] = lines[i].Substring(comma + 1);
		}
		return texts;
	}
}

public class UILocalize : MonoBehaviour
{
	/// <summary>
	/// Sets the label on this object to the text for the key, with {0}, {1}... filled from args.
	/// </summary>
	public void SetKey(string key, params object[] args)
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null) return;
		string text = Localization.Get(key);
		label.text = args != null && args.Length > 0 ? string.Format(text, args) : text;
	}
}
