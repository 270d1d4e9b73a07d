// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenRotation, TweenScale): each frame the
// tween moves its transform's value from `from` to `to` over `duration` seconds of Time.deltaTime;
// when the time is up it stops and runs onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseInOut,
	}

	public Method method = Method.Linear;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float mTime;

	public void AddOnFinished(EventDelegate.Callback del)
	{
		onFinished.Add(new EventDelegate(del));
	}

	/// <summary>
	/// Starts the tween again from its beginning.
	/// </summary>
	protected void Restart()
	{
		mTime = 0f;
		enabled = true;
	}

	void Update()
	{
		mTime += Time.deltaTime;
		float factor = duration > 0f ? Mathf.Clamp(mTime / duration, 0f, 1f) : 1f;
		if (method == Method.EaseInOut)
		{
			// Slow at both ends, fastest in the middle.
			double pi2 = Math.PI * 2.0;
			factor = (float)(factor - Math.Sin(factor * pi2) / pi2);
		}
		OnUpdate(factor);

		if (mTime >= duration)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	/// <summary>
	/// Sets the tweened value for a factor from 0 (from) to 1 (to).
	/// </summary>
	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from + (to - from) * factor;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localRotation = Quaternion.Euler(from + (to - from) * factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from + (to - from) * factor;
	}

	/// <summary>
	/// Tweens the object's scale from what it is now to `scale`, reusing its TweenScale if it
	/// has one.
	/// </summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = go.GetComponent<TweenScale>();
		if (comp == null) comp = go.AddComponent<TweenScale>();
		comp.from = go.transform.localScale;
		comp.to = scale;
		comp.duration = duration;
		comp.Restart();
		return comp;
	}
}
