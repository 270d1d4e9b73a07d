using UnityEngine;

/// <summary>
/// Holds the name label and avatar texture that FBTest fills for each friend.
/// </summary>
public class FriendIcon : MonoBehaviour 
{
    public UILabel LabelName;
    public UITexture TextureIcon;

	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
