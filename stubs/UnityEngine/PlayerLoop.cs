// Stand-in for the Unity engine: the player loop (frames, messages, Destroy, level loads) and Time.
//
// Host API, for the Player and the tests:
//   PlayerLoop.Frame()                  runs one frame.
//   PlayerLoop.Run(int frames)          runs that many frames; stops early once Application.Quit was called.
//   PlayerLoop.Pause(bool paused)       sends OnApplicationPause(paused) to every active behaviour.
//   PlayerLoop.PassRealtime(float s)    real time passes with no frame (the app is in the background).
//   PlayerLoop.SetPointer(Vector2 position, bool pressed)
//                                       the player's pointer (screen pixels from the bottom left; the left
//                                       button, or one finger on a touch screen, down or not) from the next
//                                       frame on, as Input reports it.
//   PlayerLoop.Quit()                   sends OnApplicationQuit to every active behaviour (once; Application.Quit
//                                       only asks: the host calls this when it ends its loop).
//   PlayerLoop.Reset()                  destroys every object at once (OnDestroy, as a scene unload); clears time, the quit
//                                       flag, coroutines, invokes, pending destroys and level loads, registered
//                                       scenes, the Resources cache and Errors; seeds Random with 0; sets
//                                       Application's persistentDataPath, platform and targetFrameRate back to their
//                                       defaults; the pointer at (0, 0), up.
//   PlayerLoop.QuitRequested            true once Application.Quit (or PlayerLoop.Quit) was called.
//   PlayerLoop.Errors                   exceptions thrown by game code inside messages, coroutines and invokes
//                                       since Reset; each is logged and the loop goes on, as in Unity.
//   Application.RegisterScene(string name, System.Action build)   the builder that LoadLevel(name) runs.
//   Application.persistentDataPath      settable.
//   Application.platform                settable (WindowsPlayer by default).
//
// A frame: the pointer takes what the host set; time moves one step — 1/Application.targetFrameRate when that
// is above 0, else 1/30 s. Time.deltaTime is the step times Time.timeScale, and Time.time adds it;
// Time.realtimeSinceStartup adds the unscaled step (so a headless run is repeatable). Then: Start for the
// behaviours not started yet, Update, the Invokes that are due, the coroutines that can go on, LateUpdate; then
// the Destroys that are due, then a level asked for by Application.LoadLevel (every object destroyed, then the
// scene's builder).
// Awake runs when a component is added to an object active in the scene, else when the object first becomes
// active; OnEnable/OnDisable follow the behaviour's enabled flag and its object's activeInHierarchy;
// OnDestroy runs when a behaviour that had its Awake is destroyed. Messages are found by name on each
// MonoBehaviour class, public or private, with Unity's parameters (a FixedUpdate(float) is not a message).
// OnGUI is not called: nothing is drawn. Deactivating an object stops its behaviours' coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		sealed class PendingDestroy { public Object Target; public double Due; }
		sealed class PendingInvoke { public MonoBehaviour Owner; public MethodInfo Method; public double Due; public int Frame; }

		static readonly List<GameObject> msObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> msBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> msCoroutines = new List<Coroutine>();
		static readonly List<PendingDestroy> msDestroys = new List<PendingDestroy>();
		static readonly List<PendingInvoke> msInvokes = new List<PendingInvoke>();
		static readonly Dictionary<(Type, string), MethodInfo> msMethods = new Dictionary<(Type, string), MethodInfo>();
		static readonly object[] msNoArgs = new object[0];
		static readonly Type[] msBoolArg = { typeof(bool) };
		static string msPendingLevel;
		static bool msQuitSent;

		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested { get; internal set; }

		internal static int FrameCount { get; private set; }
		internal static List<GameObject> SceneObjects { get { return msObjects; } }
		internal static float Step
		{
			get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f; }
		}

		public static void Frame()
		{
			FrameCount++;
			Input.NextFrame();
			float step = Step;
			Time.msTime += step * Time.timeScale;
			Time.msRealtime += step;

			foreach (MonoBehaviour b in msBehaviours.ToArray())
			{
				if (b.mLive && !b.mStarted && !b.mDestroyed)
				{
					b.mStarted = true;
					Send(b, "Start");
				}
			}
			SendToStarted("Update");
			RunInvokes();
			foreach (Coroutine c in msCoroutines.ToArray())
				if (c.Ready) c.Step();
			msCoroutines.RemoveAll(c => c.mDone);
			SendToStarted("LateUpdate");

			foreach (PendingDestroy d in msDestroys.ToArray())
			{
				if (d.Due <= Time.msTime + 1E-9)
				{
					msDestroys.Remove(d);
					DestroyNow(d.Target);
				}
			}
			LoadPendingLevel();
			Compact();
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in msBehaviours.ToArray())
				if (b.mAwoken && !b.mDestroyed && b.gameObject.activeInHierarchy)
					Send(b, "OnApplicationPause", msBoolArg, new object[] { paused });
		}

		public static void PassRealtime(float seconds) { Time.msRealtime += seconds; }

		public static void SetPointer(Vector2 position, bool pressed) { Input.SetPointer(position, pressed); }

		public static void Quit()
		{
			QuitRequested = true;
			if (msQuitSent) return;
			msQuitSent = true;
			foreach (MonoBehaviour b in msBehaviours.ToArray())
				if (b.mAwoken && !b.mDestroyed && b.gameObject.activeInHierarchy)
					Send(b, "OnApplicationQuit");
		}

		public static void Reset()
		{
			// As a scene unload: every behaviour gets its OnDestroy, so the game's own lists let go of it.
			foreach (GameObject go in msObjects.ToArray())
				if (!go.mDestroyed) DestroyTree(go);
			foreach (Coroutine c in msCoroutines) c.mDone = true;
			msObjects.Clear();
			msBehaviours.Clear();
			msCoroutines.Clear();
			msDestroys.Clear();
			msInvokes.Clear();
			msPendingLevel = null;
			FrameCount = 0;
			Time.msTime = 0;
			Time.msRealtime = 0;
			Time.timeScale = 1f;
			QuitRequested = false;
			msQuitSent = false;
			Errors.Clear();
			Resources.Clear();
			Application.ResetSettings();
			Input.Reset();
			Random.Seed(0);
		}

		// ---- inside the engine ----

		internal static void AddToScene(GameObject go)
		{
			go.mInScene = true;
			msObjects.Add(go);
		}

		internal static void Register(MonoBehaviour b) { msBehaviours.Add(b); }

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}

		// Found on the class or a base class, public or private.
		internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
		{
			MethodInfo found;
			if (msMethods.TryGetValue((type, name + parameters.Length), out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, parameters, null);
				if (found != null) break;
			}
			msMethods[(type, name + parameters.Length)] = found;
			return found;
		}

		static void Send(MonoBehaviour b, string message) { Send(b, message, Type.EmptyTypes, msNoArgs); }

		static void Send(MonoBehaviour b, string message, Type[] parameters, object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), message, parameters);
			if (m == null) return;
			try { m.Invoke(b, args); }
			catch (Exception e) { Report(e); }
		}

		static void SendToStarted(string message)
		{
			foreach (MonoBehaviour b in msBehaviours.ToArray())
				if (b.mLive && b.mStarted && !b.mDestroyed) Send(b, message);
		}

		internal static void Sync(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.mDestroyed || b.gameObject == null) return;
			GameObject go = b.gameObject;
			if (!go.activeInHierarchy)
			{
				if (b.mLive)
				{
					b.mLive = false;
					Send(b, "OnDisable");
				}
				b.StopAllCoroutines();
				return;
			}
			if (!b.mAwoken)
			{
				b.mAwoken = true;
				Send(b, "Awake");
			}
			bool live = b.enabled && go.activeInHierarchy && !b.mDestroyed;
			if (live && !b.mLive)
			{
				b.mLive = true;
				Send(b, "OnEnable");
			}
			else if (!live && b.mLive)
			{
				b.mLive = false;
				Send(b, "OnDisable");
			}
		}

		internal static void SyncTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray()) Sync(c);
			foreach (Transform child in go.transform.mChildren.ToArray()) SyncTree(child.gameObject);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			owner.mCoroutines.Add(c);
			msCoroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void AddInvoke(MonoBehaviour owner, MethodInfo method, float delay)
		{
			msInvokes.Add(new PendingInvoke { Owner = owner, Method = method, Due = Time.msTime + delay, Frame = FrameCount });
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke i in msInvokes.ToArray())
			{
				if (i.Owner.mDestroyed) msInvokes.Remove(i);
				else if (i.Frame < FrameCount && i.Due <= Time.msTime + 1E-9)
				{
					msInvokes.Remove(i);
					try { i.Method.Invoke(i.Owner, msNoArgs); }
					catch (Exception e) { Report(e); }
				}
			}
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			msDestroys.Add(new PendingDestroy { Target = target, Due = Time.msTime + delay });
		}

		static void DestroyNow(Object target)
		{
			if (target.mDestroyed) return;
			if (target is GameObject go)
			{
				Transform parent = go.transform.mParent;
				DestroyTree(go);
				if (parent != null) parent.mChildren.Remove(go.transform);
			}
			else if (target is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (target is Component c)
			{
				DestroyComponent(c);
				if (c.gameObject != null) c.gameObject.mComponents.Remove(c);
			}
			else
			{
				target.mDestroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.mChildren.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.mComponents.ToArray()) DestroyComponent(c);
			go.mDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour b)
			{
				if (b.mLive)
				{
					b.mLive = false;
					Send(b, "OnDisable");
				}
				if (b.mAwoken) Send(b, "OnDestroy");
				b.StopAllCoroutines();
			}
			c.mDestroyed = true;
		}

		internal static void LoadLevel(string name) { msPendingLevel = name; }

		static void LoadPendingLevel()
		{
			if (msPendingLevel == null) return;
			Action build = Application.SceneBuilder(msPendingLevel);
			msPendingLevel = null;
			foreach (GameObject go in msObjects.ToArray())
				if (!go.mDestroyed && go.transform.mParent == null) DestroyNow(go);
			foreach (PendingDestroy d in msDestroys.ToArray())
				if (d.Target.mDestroyed) msDestroys.Remove(d);
			Compact();
			build();
		}

		static void Compact()
		{
			msObjects.RemoveAll(go => go.mDestroyed);
			msBehaviours.RemoveAll(b => b.mDestroyed);
		}
	}

	public static class Time
	{
		internal static double msTime;
		internal static double msRealtime;

		public static float deltaTime { get { return PlayerLoop.Step * timeScale; } }
		// Frames are evenly spaced here, so the smoothed delta is the delta.
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return (float)msTime; } }
		public static float realtimeSinceStartup { get { return (float)msRealtime; } }
		public static float timeScale { get; set; } = 1f;
	}
}
