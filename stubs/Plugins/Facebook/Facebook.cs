// Stand-in for the Facebook SDK's types in namespace Facebook (the delegates, HttpMethod, IFacebook,
// AndroidFacebook, FBComponentFactory). There is no Facebook sign-in service here.
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isGameShown);

	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		GET,
	}

	/// <summary>
	/// A platform's Facebook implementation.
	/// </summary>
	public interface IFacebook
	{
	}

	/// <summary>
	/// The Android implementation; it has nothing to talk to here.
	/// </summary>
	public class AndroidFacebook : MonoBehaviour, IFacebook
	{
	}

	public static class FBComponentFactory
	{
		internal const string ObjectName = "UnityFacebookSDKPlugin";

		/// <summary>
		/// The T on the SDK's own object, added on first use; the object is made when missing.
		/// </summary>
		public static T GetComponent<T>() where T : MonoBehaviour
		{
			GameObject go = GameObject.Find(ObjectName);
			if (go == null) go = new GameObject(ObjectName);
			T component = go.GetComponent<T>();
			if (component == null) component = go.AddComponent<T>();
			return component;
		}
	}
}
