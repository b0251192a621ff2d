// Stand-in for the engine's object model (UnityEngine): objects, game objects, components, transforms, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[SerializeField] string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// This stub returns only the name, whereas Unity appends the type in parentheses, for
		/// example "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return PlayerLoop.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return PlayerLoop.Clone(original, position, rotation); }
		public static void Destroy(Object obj, float t = 0f) { PlayerLoop.Destroy(obj, t); }
		public static void DestroyObject(Object obj, float t = 0f) { PlayerLoop.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj) { PlayerLoop.Keep(obj); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		[SerializeField] bool active = true;
		[SerializeField] string tagName = "Untagged";
		[SerializeField] int layerIndex;

		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			PlayerLoop.Register(this);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			if (register) { PlayerLoop.Register(this); }
		}

		public Transform transform { get { return (Transform)components[0]; } }
		/// <summary>
		/// This stub accepts any string as a tag, whereas Unity throws when the tag is not defined
		/// in the project.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value; } }
		public int layer { get { return layerIndex; } set { layerIndex = value; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			if (active == value) { return; }
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy) { PlayerLoop.ActiveChanged(this, activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.type) == null) { AddComponent(req.type); }
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			PlayerLoop.Added(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public T[] GetComponents<T>() where T : class { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() where T : class { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>() where T : class
		{
			var found = new List<T>();
			if (activeInHierarchy) { Collect(this, found); }
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found) where T : class
		{
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform)
			{
				if (child.gameObject.activeSelf) { Collect(child.gameObject, found); }
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var c in components.ToArray())
			{
				if (c.destroyed) { continue; }
				MethodInfo method = PlayerLoop.FindMethod(c.GetType(), methodName, true);
				if (method == null) { continue; }
				received = true;
				PlayerLoop.Call(c, method, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name) { return PlayerLoop.Live().FirstOrDefault(g => g.name == name); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, whereas Unity throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return PlayerLoop.Live().FirstOrDefault(g => g.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return PlayerLoop.Live().Where(g => g.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public Rigidbody2D rigidbody2D { get { return owner.rigidbody2D; } }
		public Collider2D collider2D { get { return owner.collider2D; } }
		public Renderer renderer { get { return owner.renderer; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return owner.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			owner.SendMessage(methodName, value, options);
		}

		// Engine-side work of built-in components each frame (physics, animation, particles).
		internal virtual void Tick(float deltaTime) { }
		// Called when the object becomes active or inactive in the hierarchy.
		internal virtual void ActiveChanged(bool active) { }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) { if (routine != null) { PlayerLoop.StopCoroutines(this, routine); } }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, null); }
		public void Invoke(string methodName, float time) { PlayerLoop.Invoke(this, methodName, time); }
	}

	public class Transform : Component, IEnumerable
	{
		[SerializeField] Vector3 position0;
		[SerializeField] Quaternion rotation0 = Quaternion.identity;
		[SerializeField] Vector3 scale0 = Vector3.one;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return position0; } set { position0 = value; } }
		public Quaternion localRotation { get { return rotation0; } set { rotation0 = value; } }
		public Vector3 localScale { get { return scale0; } set { scale0 = value; } }
		public int childCount { get { return children.Count; } }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// The world position and rotation stay as they were.
				Vector3 p = position;
				Quaternion r = rotation;
				// Unity's parent setter also keeps the world scale by adjusting localScale. Here
				// localScale is left unchanged, so a child moved under a parent scaled by 2
				// appears twice as large.
				if (parentTransform != null) { parentTransform.children.Remove(this); }
				parentTransform = value;
				if (value != null) { value.children.Add(this); }
				position = p;
				rotation = r;
			}
		}

		public Vector3 TransformPoint(Vector3 v)
		{
			Vector3 p = position0 + rotation0 * Vector3.Scale(scale0, v);
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 p = (parentTransform == null ? v : parentTransform.InverseTransformPoint(v)) - position0;
			p = Quaternion.Inverse(rotation0) * p;
			return new Vector3(Div(p.x, scale0.x), Div(p.y, scale0.y), Div(p.z, scale0.z));
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 position
		{
			get { return parentTransform == null ? position0 : parentTransform.TransformPoint(position0); }
			set { position0 = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? rotation0 : parentTransform.rotation * rotation0; }
			set { rotation0 = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		public void Rotate(Vector3 eulers) { rotation0 = rotation0 * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) { return null; }
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> nested = new Stack<IEnumerator>();
		internal float resumeAt;
		internal int resumeFrame;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
