using UnityEngine;

/// <summary>
/// Friend entry showing the player's picture and name.
/// </summary>
public class PveFriendIcon : MonoBehaviour {

	public UITexture TextureIcon;
	public UILabel LabelName;

	private FBPlayer mPlayer;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void InitPlayer(FBPlayer player)
	{
		mPlayer=player;
		// Picture is read once; if it loads later, this icon does not refresh.
		TextureIcon.mainTexture=player.mFBPicture;
		LabelName.text=player.mFBName;
	}
}
