// Stand-in for NGUI's controls (UIButton, UIProgressBar, UISlider, UIToggle, UIInput, UIPopupList,
// UIPlayAnimation and the container/behaviour types the game names): each keeps its value and
// runs its event lists when that value changes or when it is clicked.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	/// <summary>
	/// Runs every frame while the button is held down; there is no input here to hold it.
	/// </summary>
	public List<EventDelegate> onContinuousClick = new List<EventDelegate>();

	/// <summary>
	/// A click on the button: runs onClick, unless the button is disabled.
	/// </summary>
	public void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

public class UIProgressBar : UIWidgetContainer
{
	private float mValue = 1f;

	/// <summary>
	/// The bar's value, kept between 0 and 1.
	/// </summary>
	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp(value, 0f, 1f); }
	}
}

public class UISlider : UIProgressBar
{
	/// <summary>
	/// The older name of value.
	/// </summary>
	public float sliderValue
	{
		get { return value; }
		set { this.value = value; }
	}
}

public class UIToggle : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool mValue;

	/// <summary>
	/// Whether the toggle is checked; a change runs onChange.
	/// </summary>
	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	public void Set(bool state)
	{
		value = state;
	}
}

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private string mValue = string.Empty;

	/// <summary>
	/// The typed text; a change runs onChange.
	/// </summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private string mValue;

	/// <summary>
	/// The chosen item; a change runs onChange.
	/// </summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
}

public class UICenterOnClick : MonoBehaviour
{
}

public class UIButtonActivate : MonoBehaviour
{
}

public class UIPlayAnimation : MonoBehaviour
{
	public void Play(bool forward)
	{
		Play(forward, true);
	}

	/// <summary>
	/// Plays the animation on this object or below it. The engine's Animation has no clock to run
	/// backwards, so forward and onlyIfDifferent do not change what is played.
	/// </summary>
	public void Play(bool forward, bool onlyIfDifferent)
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim != null) anim.Play();
	}
}
