// Stand-in for NGUI's Localization and UILocalize. The localisation table is an asset of the Unity
// project, which is not here, so no key has a text: a key is its own text, as NGUI gives it for a key
// it does not know.
using UnityEngine;

public static class Localization
{
	public static string Get(string key)
	{
		return key;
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
