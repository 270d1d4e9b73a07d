// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour and Transform —
// the scene's objects, their components and hierarchy, Find, SetActive, Destroy and Instantiate.
// Destroy is deferred to the end of the frame, as in Unity; a destroyed object then compares equal to null
// and converts to false. Resources.Load placeholders are assets: they are not in the scene (Find does not
// see them, they get no messages) until they are instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int msNextId;
		int mId = ++msNextId;
		string mName = "";
		internal bool mDestroyed;

		public virtual string name { get { return mName; } set { mName = value ?? ""; } }

		public int GetInstanceID() { return mId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool an = IsNull(a), bn = IsNull(b);
			return an && bn;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o == null ? IsNull(this) : ReferenceEquals(this, o); }
		public override int GetHashCode() { return mId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, t); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		// A copy placed at the original's world position and rotation.
		public static Object Instantiate(Object original)
		{
			if (original is GameObject g) return Cloner.Clone(g, g.transform.position, g.transform.rotation);
			if (original is Component c) return Cloner.Clone(c, c.transform.position, c.transform.rotation);
			return Cloner.Clone(original, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.mId = ++msNextId;
			return copy;
		}
	}

	// Marks a non-public field that Instantiate copies, as Unity does.
	[AttributeUsage(AttributeTargets.Field)]
	internal sealed class SerializeField : Attribute { }

	public class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mInScene;
		Transform mTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		// inScene false: an asset (a Resources.Load placeholder or the copy being built by Instantiate).
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (inScene) PlayerLoop.AddToScene(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		/// <summary>
		/// Any int is kept in this stub, whereas Unity accepts only layers 0 to 31 and logs an
		/// error for any other value.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept in this stub, whereas Unity throws when the tag is not one defined in
		/// the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return mInScene && !mDestroyed && ActiveChain; }
		}

		// activeSelf of this object and all its parents.
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.mParent)
					if (!t.mGameObject.mActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			PlayerLoop.SyncTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// The type is looked up by its name in every loaded assembly.
		public Component AddComponent(string className)
		{
			Type type = FindComponentType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: no component class named '" + className + "'");
				return null;
			}
			return AddComponent(type);
		}

		internal Component AddComponent(Type type)
		{
			Component c = CreateComponent(type);
			if (c != null && mInScene) PlayerLoop.Sync(c);
			return c;
		}

		// Made through its constructor, private or public, as Unity does; no message yet.
		internal Component CreateComponent(Type type)
		{
			if (type == typeof(Transform)) return mTransform;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: cannot add " + type.FullName);
				return null;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour mb) PlayerLoop.Register(mb);
			return c;
		}

		static readonly Dictionary<string, Type> msTypeCache = new Dictionary<string, Type>();

		static Type FindComponentType(string className)
		{
			Type found;
			if (msTypeCache.TryGetValue(className, out found)) return found;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && (t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t))
					{
						msTypeCache[className] = t;
						return t;
					}
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents)
				if (c is T t && !c.mDestroyed) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
				if (c is T t && !c.mDestroyed) list.Add(t);
			return list.ToArray();
		}

		// Depth first, on active objects only.
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.ActiveChain) return;
			foreach (Component c in go.mComponents)
				if (c is T t && !c.mDestroyed) list.Add(t);
			foreach (Transform child in go.mTransform.mChildren.ToArray())
				Collect(child.mGameObject, includeInactive, list);
		}

		// By name, or by path "A/B/C" (a path starting with '/' starts at a root); active objects only.
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			int first = rooted ? 1 : 0;
			foreach (GameObject go in PlayerLoop.SceneObjects)
			{
				if (!go.activeInHierarchy) continue;
				Transform t = go.mTransform;
				int i = parts.Length - 1;
				while (i >= first && t != null && t.mGameObject.name == parts[i])
				{
					t = t.mParent;
					i--;
				}
				if (i < first && (!rooted || t == null)) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject != null ? mGameObject.transform : null; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		/// <summary>
		/// Like GameObject.tag, this setter takes any string, whereas Unity throws for a tag the
		/// project does not define.
		/// </summary>
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

		public override string name
		{
			get { return mGameObject != null ? mGameObject.name : base.name; }
			set { if (mGameObject != null) mGameObject.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (mGameObject != null && mGameObject.mInScene) PlayerLoop.Sync(this);
			}
		}
	}

	// Local position, rotation and scale, kept against the parent; world values are worked out through the parents.
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// Setting the parent keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get { return mParent; }
			set
			{
				if (mParent == value) return;
				for (Transform t = value; t != null; t = t.mParent)
					if (t == this) { Debug.LogError("A transform cannot be its own parent"); return; }
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				if (mParent != null) mParent.mChildren.Remove(this);
				mParent = value;
				if (value != null) value.mChildren.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				mLocalScale = new Vector3(Divide(worldScale.x, ps.x), Divide(worldScale.y, ps.y), Divide(worldScale.z, ps.z));
				if (mGameObject.mInScene) PlayerLoop.SyncTree(mGameObject);
			}
		}

		static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

		public int childCount { get { return mChildren.Count; } }
		/// <summary>
		/// An index out of range throws the List's ArgumentOutOfRangeException here, whereas Unity
		/// throws a UnityException saying that the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return mChildren[index]; }

		// Children by name, or a path "A/B" below this transform; inactive ones too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.mChildren)
					if (child.mGameObject.name == part) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < mChildren.Count; i++) yield return mChildren[i];
		}

		/// <summary>
		/// The lossy scale is applied per axis along this transform's own axes. With a
		/// non-uniformly scaled parent and a rotated child, Unity's localToWorldMatrix can shear,
		/// so Unity can give a different point than this stub does.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
		}

		// Moves along its own axes.
		public void Translate(Vector3 translation) { position += rotation * translation; }

		// Turns about its own axes by Euler angles.
		public void Rotate(Vector3 eulerAngles) { mLocalRotation = mLocalRotation * Quaternion.Euler(eulerAngles); }
	}

	// Instantiate: copies an object tree with its components. Fields are copied as Unity serialises them:
	// public fields and fields marked [SerializeField] (not static, readonly or [NonSerialized]) holding a
	// value, a string, an engine object, an array or List<> of those, or a [Serializable] class of the game
	// (that one shared, not copied).
	// References to objects inside the copied tree point to their copies.
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(source, null, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
				if (kv.Key is Component c && !(c is Transform))
				{
					CopyFields(c, (Component)kv.Value, map);
					// An Animation's clips are serialised with it too.
					if (c is Animation animation)
						animation.CopyClipsTo((Animation)kv.Value);
				}
			root.transform.position = position;
			root.transform.rotation = rotation;
			AddToScene(root);
			PlayerLoop.SyncTree(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.layer = source.layer;
			go.tag = source.tag;
			go.mActiveSelf = source.mActiveSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform t = go.transform;
			t.mParent = parent;
			if (parent != null) parent.mChildren.Add(t);
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (Component c in source.mComponents)
				if (!(c is Transform) && !c.mDestroyed)
					map[c] = go.CreateComponent(c.GetType());
			foreach (Transform child in source.transform.mChildren)
				CopyTree(child.gameObject, t, map);
			return go;
		}

		static void AddToScene(GameObject go)
		{
			PlayerLoop.AddToScene(go);
			foreach (Transform child in go.transform.mChildren) AddToScene(child.gameObject);
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Copyable(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool Copyable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			// A [Serializable] class of the game's own; not object, collections or other library classes.
			return t.IsClass && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			// An instance of a [Serializable] class is returned as it is, so the clone and the
			// original share it, whereas Unity's Instantiate gives the clone its own copy.
			return value;
		}
	}
}
