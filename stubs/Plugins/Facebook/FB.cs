// Stand-in for the Facebook SDK's FB class and FBResult. A sign-in service is not rebuilt: Init
// completes, nobody is ever logged in, and every request answers with an error. As with the real
// SDK, answers arrive on a later frame, never inside the call.
using System;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
	public Texture2D Texture { get; private set; }
}

public static class FB
{
	private const string NotAvailable = "Facebook is not available here";

	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static string UserId
	{
		get { return string.Empty; }
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		Debug.Log("FB.Init");
		if (onInitComplete != null) Answer(() => onInitComplete());
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Fail("FB.Login " + scope, callback);
	}

	public static void Logout()
	{
		Debug.Log("FB.Logout: nobody is logged in");
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Fail("FB.API " + method + " " + query, callback);
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		Fail("FB.Feed " + link, callback);
	}

	public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Fail("FB.AppRequest " + message, callback);
	}

	public static void GetDeepLink(FacebookDelegate callback)
	{
		Fail("FB.GetDeepLink", callback);
	}

	private static void Fail(string request, FacebookDelegate callback)
	{
		Debug.Log(request + ": " + NotAvailable);
		if (callback != null) Answer(() => callback(new FBResult(null, NotAvailable)));
	}

	private static void Answer(Action answer)
	{
		PluginAnswers.Later(FBComponentFactory.ObjectName, answer);
	}

	/// <summary>
	/// The loader of a platform whose implementation is built in.
	/// </summary>
	public abstract class CompiledFacebookLoader : MonoBehaviour
	{
		protected abstract IFacebook fb { get; }
	}

	/// <summary>
	/// The loader of a platform whose implementation is fetched by class name.
	/// </summary>
	public abstract class RemoteFacebookLoader : MonoBehaviour
	{
		protected abstract string className { get; }
	}
}
