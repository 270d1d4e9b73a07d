/*
 * Shows one reward entry: the sprite named by icon and its count as text.
 */
using UnityEngine;

public class PveBattleRewardIcon : MonoBehaviour {

	public UISprite SpriteIcon;
	public UILabel LabelNumber;

	public void InitInfo(string icon,int number)
	{
	    SpriteIcon.spriteName=icon;
		LabelNumber.text=number+"";
	}
}
