using UnityEngine;

public class NoticeInfo : MonoBehaviour {

	public UITexture TexturePicture;
	public UILabel LabelContent;


	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Picture and text download independently and can arrive in either order.
	/// </summary>
	public void InitInfo (string photoUrl, string contentUrl)
	{
		GameApp.msInstance.DownLoadImg (photoUrl, (picture) => {
				TexturePicture.mainTexture = picture;
		});

		GameApp.msInstance.DownLoadText (contentUrl, (content) => {
				LabelContent.text = content;
		});
	}
}
