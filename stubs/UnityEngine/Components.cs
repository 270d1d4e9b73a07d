// Stand-in for the Unity engine: the built-in components and assets the game touches — renderers, materials,
// shaders, textures, camera, animation, animator, audio, GUIText, colliders. Nothing is drawn or heard; each
// keeps its state (an animation plays its clip for the clip's length, a material keeps its colour, a box
// collider is the box that raycasts test).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationCullingType { BasedOnRenderers = 1 }
	public enum TextureFormat { DXT1 = 10 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> msShaders = new Dictionary<string, Shader>();

		// Every name is known here: the same Shader object for the same name.
		public static Shader Find(string name)
		{
			Shader s;
			if (!msShaders.TryGetValue(name, out s)) msShaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		internal int mWidth, mHeight;
	}

	public class Texture2D : Texture
	{
		internal byte[] mData;

		internal Texture2D() { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width;
			mHeight = height;
		}
	}

	public class Material : Object
	{
		Dictionary<string, float> mFloats = new Dictionary<string, float>();
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();

		public Texture mainTexture;
		public Shader shader;

		internal Material() { }

		internal Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			shader = source.shader;
			mFloats = new Dictionary<string, float>(source.mFloats);
			mColors = new Dictionary<string, Color>(source.mColors);
		}

		// The "_Color" property, as in Unity.
		public Color color
		{
			get { Color c; return mColors.TryGetValue("_Color", out c) ? c : Color.white; }
			set { mColors["_Color"] = value; }
		}

		public void SetFloat(string propertyName, float value) { mFloats[propertyName] = value; }
		public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material mShared;
		bool mInstanced;

		// The first read makes this renderer its own copy of the shared material, as Unity does.
		public Material material
		{
			get
			{
				if (!mInstanced)
				{
					mShared = mShared != null ? new Material(mShared) : new Material();
					mInstanced = true;
				}
				return mShared;
			}
			set
			{
				mShared = value;
				mInstanced = true;
			}
		}

		public Material[] materials { get { return new Material[] { material }; } }

		public Material sharedMaterial
		{
			get { return mShared; }
			set { mShared = value; mInstanced = false; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	// Treated as orthographic: orthographicSize is half the screen's height in world units, the camera looks
	// along its forward axis, and a screen point's z is its distance in front of the camera.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		// The first enabled, active camera whose object is tagged "MainCamera"; null if none.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in PlayerLoop.SceneObjects)
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float k = UnitsPerPixel;
			Vector3 local = new Vector3((position.x - Screen.width / 2f) * k, (position.y - Screen.height / 2f) * k, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float k = UnitsPerPixel;
			return new Vector3(local.x / k + Screen.width / 2f, local.y / k + Screen.height / 2f, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
		}
	}

	public class AnimationClip : Object
	{
		internal float mLength = 0f;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState
	{
		internal readonly Animation mAnimation;
		internal readonly AnimationClip mClip;
		internal double mStart;
		internal bool mPlaying;

		public float speed = 1f;
		public WrapMode wrapMode;

		internal AnimationState(Animation animation, AnimationClip clip)
		{
			mAnimation = animation;
			mClip = clip;
		}

		WrapMode Mode
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				return mClip.wrapMode != WrapMode.Default ? mClip.wrapMode : mAnimation.wrapMode;
			}
		}

		bool Endless { get { WrapMode m = Mode; return m == WrapMode.Loop || m == WrapMode.ClampForever; } }

		// When a clip that plays once ends: its length, at its speed, after it started.
		internal double End { get { return speed == 0f ? double.MaxValue : mStart + mClip.mLength / Math.Abs(speed); } }

		internal bool Running { get { return mPlaying && (Endless || Time.msTime <= End); } }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
		readonly List<string> mQueue = new List<string>();
		string mDefault;

		public WrapMode wrapMode;
		public bool playAutomatically = true;
		public AnimationCullingType cullingType;

		public AnimationState this[string name]
		{
			get { AnimationState s; return mStates.TryGetValue(name, out s) ? s : null; }
		}

		// The first clip added is the one Play() plays.
		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			mStates[newName] = new AnimationState(this, clip);
			if (mDefault == null) mDefault = newName;
		}

		internal void CopyClipsTo(Animation copy)
		{
			foreach (KeyValuePair<string, AnimationState> kv in mStates) copy.AddClip(kv.Value.mClip, kv.Key);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.mClip : null;
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				foreach (AnimationState s in mStates.Values) if (s.Running) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s = this[name];
			return s != null && s.Running;
		}

		public bool Play() { return mDefault != null && Play(mDefault); }

		// Stops the others; false when it has no such clip.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			mQueue.Clear();
			Begin(s, Time.msTime);
			return true;
		}

		// No blending here: the clip plays at once.
		public void CrossFade(string animation) { Play(animation); }

		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }

		// Plays once the clips now playing have ended (at once with PlayNow or when none plays).
		public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			if (queue == QueueMode.PlayNow || !isPlaying) Begin(s, Time.msTime);
			else mQueue.Add(animation);
			return s;
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			return PlayQueued(animation, queue);
		}

		public void Stop()
		{
			mQueue.Clear();
			foreach (AnimationState s in mStates.Values) s.mPlaying = false;
		}

		void Begin(AnimationState state, double start)
		{
			foreach (AnimationState s in mStates.Values) s.mPlaying = false;
			state.mPlaying = true;
			state.mStart = start;
		}

		// Starts queued clips whose turn has come, each when the one before it ended.
		void Advance()
		{
			while (mQueue.Count > 0)
			{
				double end = -1;
				foreach (AnimationState s in mStates.Values)
				{
					if (s.Running) return;
					if (s.mPlaying) end = Math.Max(end, s.End);
				}
				AnimationState next = this[mQueue[0]];
				mQueue.RemoveAt(0);
				Begin(next, end >= 0 ? end : Time.msTime);
			}
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> mBools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) { mBools[name] = value; }
	}

	public class AudioClip : Object
	{
		internal float mLength = 0f;

		// In seconds; a placeholder clip lasts 0.
		public float length { get { return mLength; } }
	}

	// Nothing is heard: the source keeps its settings and whether it plays.
	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool loop;
		public AudioClip clip;
		bool mPlaying;

		public void Play() { mPlaying = clip != null; }
		public void Stop() { mPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	// A box in its object's space: centre and size scaled, turned and moved by the object's transform.
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Whether the ray, starting outside the box, enters it, and how far along the ray.
		internal bool Entered(Ray ray, out float distance)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - transform.InverseTransformPoint(ray.origin);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			bool crosses = Slab(o.x, d.x, size.x, ref near, ref far) && Slab(o.y, d.y, size.y, ref near, ref far) && Slab(o.z, d.z, size.z, ref near, ref far);
			distance = near;
			return crosses && near >= 0f && near <= far;
		}

		// Narrows [near, far] to where the ray is between the two faces across one axis.
		static bool Slab(float origin, float direction, float size, ref float near, ref float far)
		{
			float half = Math.Abs(size) / 2f;
			if (Math.Abs(direction) < 1E-9f) return Math.Abs(origin) <= half;
			float a = (-half - origin) / direction, b = (half - origin) / direction;
			near = Math.Max(near, Math.Min(a, b));
			far = Math.Min(far, Math.Max(a, b));
			return true;
		}
	}
	public class Rigidbody : Component { }
}
