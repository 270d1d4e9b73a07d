// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel,
// UIPanel) and UIAtlas: they keep what they are given (text, sprite name, atlas, colour, fill);
// nothing is drawn.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	/// <summary>
	/// The nearest UIRect on the objects above this one, or null.
	/// </summary>
	public UIRect parent
	{
		get
		{
			Transform t = transform.parent;
			while (t != null)
			{
				UIRect rect = t.GetComponent<UIRect>();
				if (rect != null) return rect;
				t = t.parent;
			}
			return null;
		}
	}
}

public class UIWidget : UIRect
{
	public Color color = Color.white;

	/// <summary>
	/// The alpha of the widget's colour.
	/// </summary>
	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
}

public class UIBasicSprite : UIWidget
{
	private float mFillAmount = 1f;

	/// <summary>
	/// The filled part of the sprite, kept between 0 and 1.
	/// </summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp(value, 0f, 1f); }
	}
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UIPanel : UIRect
{
}

/// <summary>
/// A sprite atlas; there is no art here, so an atlas holds no sprites.
/// </summary>
public class UIAtlas : MonoBehaviour
{
}
