// Stand-in for the Unity engine: input, physics queries, GUI, screen and render settings, and Debug.
// The pointer is what the host set (PlayerLoop.SetPointer), taken at the start of each frame: its position is
// mousePosition; the left button goes down or up on the frame the pressed state changes (one-frame events,
// as Unity has them); on a touch-screen platform (Android, WP8Player) the pointer is also one finger, counted
// while it is down and on the frame it lifts. No key is ever pressed. There is no physics engine: a raycast
// tests the enabled box colliders of the active objects on the mask's layers, nearest first. GUI draws nothing;
// Debug writes to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum KeyCode { Escape = 27, F1 = 282, Menu = 319 }

	public struct Touch
	{
		public TouchPhase phase;
	}

	public static class Input
	{
		static Vector3 msSetPosition, msPosition, msLastPosition;
		static bool msSetPressed, msPressed, msWasPressed;

		// The host's pointer, for the frames from the next one on.
		internal static void SetPointer(Vector2 position, bool pressed)
		{
			msSetPosition = position;
			msSetPressed = pressed;
		}

		// At the start of a frame: what the host set is this frame's pointer.
		internal static void NextFrame()
		{
			msLastPosition = msPosition;
			msWasPressed = msPressed;
			msPosition = msSetPosition;
			msPressed = msSetPressed;
		}

		internal static void Reset()
		{
			msSetPosition = msPosition = msLastPosition = Vector3.zero;
			msSetPressed = msPressed = msWasPressed = false;
		}

		static bool TouchScreen
		{
			get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player; }
		}

		public static int touchCount { get { return TouchScreen && (msPressed || msWasPressed) ? 1 : 0; } }
		public static Vector3 mousePosition { get { return msPosition; } }

		// As Unity, an index past touchCount is an error.
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
			TouchPhase phase = !msWasPressed ? TouchPhase.Began : !msPressed ? TouchPhase.Ended
				: msPosition == msLastPosition ? TouchPhase.Stationary : TouchPhase.Moved;
			return new Touch { phase = phase };
		}

		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && msPressed && !msWasPressed; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !msPressed && msWasPressed; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody>() : null; } }
	}

	public static class Physics
	{
		// As Unity's default mask: every layer but Ignore Raycast (2).
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, ~(1 << 2)); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		// As Unity, a collider the ray starts inside is not hit.
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<KeyValuePair<float, RaycastHit>> hits = new List<KeyValuePair<float, RaycastHit>>();
			foreach (GameObject go in PlayerLoop.SceneObjects)
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					float d;
					if (box.enabled && box.Entered(ray, out d) && d <= distance)
						hits.Add(new KeyValuePair<float, RaycastHit>(d, new RaycastHit { collider = box }));
				}
			}
			return hits.OrderBy(h => h.Key).Select(h => h.Value).ToArray();
		}
	}

	public static class GUI
	{
		// Nothing is drawn.
		public static void Label(Rect position, string text) { }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class RenderSettings
	{
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogError(object message) { Console.Error.WriteLine(message ?? "Null"); }
	}
}
