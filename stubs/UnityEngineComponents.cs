// Stand-in for the engine's built-in components and services (UnityEngine): physics bodies, renderers, animator, audio, time, input, prefs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// No collision detection: contacts are reported by calling the handlers, as the physics engine would.
	public class Rigidbody2D : Component
	{
		const float FixedStep = 0.02f;
		public Vector2 velocity;
		public float gravityScale = 1f;
		public bool isKinematic;
		public float angularVelocity;

		// A force acts for one physics step on a body of mass 1; a kinematic body takes no forces and no gravity.
		public void AddForce(Vector2 force) { if (!isKinematic) { velocity += force * FixedStep; } }

		internal override void Tick(float deltaTime)
		{
			if (!isKinematic) { velocity += new Vector2(0, -9.81f) * (gravityScale * deltaTime); }
			transform.position += (Vector3)(velocity * deltaTime);
			transform.Rotate(new Vector3(0, 0, angularVelocity * deltaTime));
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 center;
		public Vector2 size = new Vector2(1, 1);
	}

	public class Collision2D
	{
		public Collision2D(GameObject other) { gameObject = other; }
		public GameObject gameObject { get; private set; }
	}

	public class Texture : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);

		public Material() { }
		public Material(Material source)
		{
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}
	}

	// No renderer: only what the scripts read and write is kept.
	public class Renderer : Component
	{
		[SerializeField] bool isEnabled = true;
		[SerializeField] Material sharedMaterial;
		bool ownMaterial;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		// Asking for the material gives this renderer its own copy, as the engine does.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime;
	}

	// Holds the parameters the scripts set and plays one clip of one second on scaled time.
	public class Animator : Behaviour
	{
		public float speed = 1f;
		float normalizedTime;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { normalizedTime = normalizedTime }; }

		internal override void Tick(float deltaTime)
		{
			if (enabled) { normalizedTime += deltaTime * speed; }
		}
	}

	public class AudioClip : Object { }

	// No audio output: playing records the clip.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
	}

	// Alive for duration seconds after it is made active.
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		float age;

		public bool IsAlive(bool withChildren = true) { return age < duration; }
		internal override void Tick(float deltaTime) { age += deltaTime; }
		internal override void ActiveChanged(bool active) { if (active) { age = 0; } }
	}

	public class ScriptableObject : Object { }

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { PlayerLoop.Write("" + message); }
		public static void LogError(object message) { PlayerLoop.Write("Error: " + message); }
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue = 0) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { ints[key] = value; }
		public static void DeleteAll() { ints.Clear(); }
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxPlayer, IPhonePlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform { get { return PlayerLoop.Platform; } }
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(string name) { PlayerLoop.RequestLoad(name, false); }
		public static void LoadLevelAdditive(string name) { PlayerLoop.RequestLoad(name, true); }
		public static void Quit() { PlayerLoop.QuitRequested = true; }
	}

	public static class Screen
	{
		public static int width { get { return PlayerLoop.ScreenWidth; } }
		public static int height { get { return PlayerLoop.ScreenHeight; } }
	}

	public enum KeyCode { None, Escape, Home, Menu }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	// What the player does is set by the host before a frame (PlayerLoop.Keys, Mouse..., Touches).
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return PlayerLoop.KeysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && PlayerLoop.MouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && (PlayerLoop.MouseHeld || PlayerLoop.MouseDown); }
		public static Vector3 mousePosition { get { return PlayerLoop.MousePosition; } }
		public static int touchCount { get { return PlayerLoop.Touches.Count; } }
		public static Touch[] touches { get { return PlayerLoop.Touches.ToArray(); } }
	}

	// Layer numbers are given to names as they are first asked for; 0 is Default.
	public static class LayerMask
	{
		static readonly List<string> names = new List<string> { "Default" };

		public static int NameToLayer(string name)
		{
			if (!names.Contains(name)) { names.Add(name); }
			return names.IndexOf(name);
		}

		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Count ? names[layer] : ""; }
	}
}
