// Stand-in for the Unity engine: MonoBehaviour with its coroutines and Invoke, and what a coroutine may yield
// (null: the next frame; WaitForSeconds: scaled time; WWW: until done; Coroutine or IEnumerator: until it ends).
// A coroutine runs at once up to its first yield, then goes on after Update in a later frame (PlayerLoop.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mLive, mStarted;
		internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

		// As Unity: refused (logged, null) while the object is not active.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine);
		}

		// A method of this class, public or private, with no parameter, returning IEnumerator.
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName, Type.EmptyTypes);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in mCoroutines) c.mDone = true;
			mCoroutines.Clear();
		}

		// Calls the method (no parameter, public or private) after time seconds of scaled time, in a later frame.
		public void Invoke(string methodName, float time)
		{
			MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName, Type.EmptyTypes);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			PlayerLoop.AddInvoke(this, m, time);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class Coroutine
	{
		readonly MonoBehaviour mOwner;
		readonly IEnumerator mRoutine;
		internal bool mDone;
		object mWait;
		double mWaitUntil;
		int mYieldFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			mOwner = owner;
			mRoutine = routine;
		}

		internal bool Ready
		{
			get
			{
				if (mDone || PlayerLoop.FrameCount <= mYieldFrame) return false;
				if (mWait is WaitForSeconds) return Time.msTime + 1E-9 >= mWaitUntil;
				if (mWait is WWW www) return www.isDone;
				if (mWait is Coroutine c) return c.mDone;
				return true;
			}
		}

		internal void Step()
		{
			mYieldFrame = PlayerLoop.FrameCount;
			bool more;
			try { more = mRoutine.MoveNext(); }
			catch (Exception e)
			{
				PlayerLoop.Report(e);
				more = false;
			}
			if (!more || mDone)
			{
				mDone = true;
				mOwner.mCoroutines.Remove(this);
				return;
			}
			object wait = mRoutine.Current;
			if (wait is IEnumerator nested) wait = PlayerLoop.StartCoroutine(mOwner, nested);
			else if (wait is WaitForSeconds w) mWaitUntil = Time.msTime + w.mSeconds;
			mWait = wait;
		}
	}
}
