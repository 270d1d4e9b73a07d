/*
 * Sends forms to, and fetches text from, URLs obtained through GameApp.InvokeFunction, using
 * coroutines started on this component. Uploads only log the server reply. Downloads hand the
 * reply to the ResponseMessage callback, as a table parsed from the text for replays, or as the
 * raw text under Content for the policy and notice pages.
 */
using UnityEngine;
using System.Collections;

public class WWWFileHandle : MonoBehaviour
{
	/// <summary>
	/// Set before each download. Every download coroutine keeps the callback set when it starts,
	/// invokes it once and then clears this field.
	/// </summary>
	public ResponseMessage ResponseMessage;

	void Start ()
	{
	
	}

		// Update is called once per frame
		void Update ()
		{
	
		}

		IEnumerator UploadFileCo (string url, WWWForm postForm)
		{
				WWW upload = new WWW (url, postForm);

				yield return upload;
				
				Debug.Log (upload.text);
		}

		IEnumerator DownloadFileCo (string value)
		{
				var callback = ResponseMessage;
				string downloadURL = (string)GameApp.InvokeFunction ("GetDownloadUrl");
				Debug.Log (downloadURL + value);
				WWW download = new WWW (downloadURL + value);
				
				yield return download;
				while (!download.isDone) {
						yield return new WaitForSeconds (0.1f);
				}

				// A reply of exactly "-1" is passed on as the error code "-1" with no table; any
				// other reply is reported with an empty code.
				if (download.text.Equals ("-1")) {
						callback.Invoke ("-1", null);
				} else {
						// The text is parsed once for this log and again for the callback.
						Debug.Log ("下载录像" + XDataExchange.Lua.GetTable (download.text));
						callback.Invoke (string.Empty, XDataExchange.Lua.GetTable (download.text));
				}
				ResponseMessage = null;
		}

		public void UploadReplay (string nickName, string id, XTable message)
		{
				Debug.Log ("上传录像" + XDataExchange.Lua.GetString (message));
				WWWForm postForm = new WWWForm ();
				postForm.AddField ("Id", id);
				postForm.AddField ("Name", nickName);
				// The replay table is sent as its string form in the Video field.
				postForm.AddField ("Video", XDataExchange.Lua.GetString (message));
				string uploadUrl = (string)GameApp.InvokeFunction ("GetUploadUrl");
				StartCoroutine (UploadFileCo (uploadUrl, postForm));
		}

		public void UploadFeedback (string nickName, string id, string content)
		{
				WWWForm postForm = new WWWForm ();
				postForm.AddField ("Id", id);
				postForm.AddField ("Name", nickName);
				postForm.AddField ("Content", content);
				StartCoroutine (UploadFileCo ((string)GameApp.InvokeFunction ("GetFeedBackUrl"), postForm));
		}

		public void DownloadReplay (string id)
		{
				// The query is appended to whatever GetDownloadUrl returns, so id 42 requests that
				// URL followed by ?Id=42.
				StartCoroutine (DownloadFileCo ("?Id=" + id));
		}

		public void LoadPrivacyPolicy ()
		{
				StartCoroutine (DownloadFile ((string)GameApp.InvokeFunction ("GetProvisionUrl")));
		}

		public void LoadNotice ()
		{
				StartCoroutine (DownloadFile ((string)GameApp.InvokeFunction ("GetNoticeUrl")));
		}

		IEnumerator DownloadFile (string url)
		{
				var callback = ResponseMessage;
				Debug.Log ("URL : "+url);
				WWW download = new WWW (url);
				
				yield return download;
				while (!download.isDone) {
						yield return new WaitForSeconds (0.1f);
				}
				
				if (download.text.Equals ("-1")) {
						callback.Invoke ("-1", null);
				} else {
						XTable xt = new XTable();
            				xt["Content"] = download.text;
						callback.Invoke (string.Empty, xt);
				}
				ResponseMessage = null;
		} 
}
