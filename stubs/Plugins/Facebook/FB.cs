// Stand-in for the Facebook SDK's FB class and FBResult. A sign-in service is not rebuilt: Init
// completes and nobody is signed in, so Login answers, with no error, that nobody signed in (as a
// sign-in that the player does not finish), and every other request answers with an error, until
// a test's own call (TestSignIn) signs a user in. While signed in, Login answers signed in, UserId is the user's
// id, API answers /me, /me/picture (there are no pictures here: its url is empty) and /me/friends
// from that user, Feed and AppRequest answer success with new ids, and Logout signs the user out.
// As with the real SDK, answers arrive on a later frame, never inside the call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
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

	private static string msUserId;
	private static string msUserName;
	private static (string Id, string Name)[] msFriends;
	/// <summary>The last id given to a post or a request.</summary>
	private static int msLastId;

	public static bool IsLoggedIn
	{
		get { return msUserId != null; }
	}

	public static string UserId
	{
		get { return msUserId ?? string.Empty; }
	}

	/// <summary>
	/// FOR TESTS ONLY: signs this user, with these friends, in. Nothing in the game or the Player
	/// calls it.
	/// </summary>
	public static void TestSignIn(string id, string name, params (string Id, string Name)[] friends)
	{
		msUserId = id;
		msUserName = name;
		msFriends = friends;
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		Debug.Log("FB.Init");
		if (onInitComplete != null) Answer(() => onInitComplete());
	}

	/// <summary>
	/// Never an error: signed out, the answer is that of a sign-in that nobody completes, not signed in.
	/// </summary>
	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Succeed("FB.Login " + scope, new { is_logged_in = IsLoggedIn, user_id = msUserId }, callback);
	}

	public static void Logout()
	{
		Debug.Log("FB.Logout " + UserId);
		msUserId = null;
	}

	/// <summary>
	/// The Graph paths of the signed-in user: /me, /me/picture and /me/friends; the query's fields
	/// are not looked at.
	/// </summary>
	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		string request = "FB.API " + method + " " + query;
		object picture = new { data = new { url = string.Empty, is_silhouette = true } };
		switch (query.Split('?')[0])
		{
			case "/me":
				Reply(request, () => new { name = msUserName, id = msUserId }, callback);
				break;
			case "/me/picture":
				Reply(request, () => picture, callback);
				break;
			case "/me/friends":
				Reply(request, () => new { data = msFriends.Select(friend => new { name = friend.Name, id = friend.Id, picture }) }, callback);
				break;
			default:
				Fail(request, "No such Graph path here", callback);
				break;
		}
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		Reply("FB.Feed " + link, () => new { id = msUserId + "_" + ++msLastId }, callback);
	}

	/// <summary>
	/// Sent to the given ids, or, with none given, to every friend (no dialog picks them here).
	/// </summary>
	public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Reply("FB.AppRequest " + message, () => new { request = (++msLastId).ToString(), to = to ?? msFriends.Select(friend => friend.Id).ToArray() }, callback);
	}

	public static void GetDeepLink(FacebookDelegate callback)
	{
		Fail("FB.GetDeepLink", NotAvailable, callback);
	}

	/// <summary>
	/// The answer as JSON text for a signed-in user; an error when nobody is signed in.
	/// </summary>
	private static void Reply(string request, Func<object> answer, FacebookDelegate callback)
	{
		if (!IsLoggedIn)
		{
			Fail(request, NotAvailable, callback);
			return;
		}
		Succeed(request, answer(), callback);
	}

	private static void Succeed(string request, object answer, FacebookDelegate callback)
	{
		string text = JsonSerializer.Serialize(answer);
		Debug.Log(request);
		if (callback != null) Answer(() => callback(new FBResult(text, null)));
	}

	private static void Fail(string request, string error, FacebookDelegate callback)
	{
		Debug.Log(request + ": " + error);
		if (callback != null) Answer(() => callback(new FBResult(null, error)));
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
