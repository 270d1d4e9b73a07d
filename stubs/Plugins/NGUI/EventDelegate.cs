// Stand-in for NGUI's EventDelegate: a callback kept in a widget's event list (onClick, onChange,
// onFinished) and run when the widget raises that event.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	/// <summary>
	/// Adds the callback unless the list already holds it.
	/// </summary>
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate del in list)
		{
			if (del.mCallback == callback) return;
		}
		list.Add(new EventDelegate(callback));
	}

	/// <summary>
	/// Makes the callback the only delegate of the list.
	/// </summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	/// <summary>
	/// Runs every delegate of the list in order. The list is read by index, so a callback that
	/// clears or extends the list does not break the loop.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			EventDelegate del = list[i];
			if (del != null && del.mCallback != null) del.mCallback();
		}
	}
}
