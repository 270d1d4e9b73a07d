using UnityEngine;

public class BuildingInfoIcon : MonoBehaviour
{
	public UISprite Face;
	public UILabel Number;
	public UILocalize Name;
	
	/// <summary>
	/// Inits the icon.
	/// </summary>
	/// <param name="number">Number.</param>
	public void InitIcon(string face,int number,string name)
	{
		Face.spriteName = face;
		Number.text = number + string.Empty;
		// Name is optional, so prefabs without the localized label still get a face and a number.
		if (Name != null)
		{
			Name.SetKey(name);
		}
	}
	
	/// <summary>
	/// Updates the number.
	/// </summary>
	/// <param name="number">Number.</param>
	public void UpdateNumber(int number)
	{
		// Only the count changes; the face and name stay as InitIcon set them.
		Number.text = number+string.Empty;
	}
}
