// Stand-in for the tween packages (DaikonForge.Tween with its easing and splines; iTween, iTweenPath): values really move over scaled time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DaikonForge.Tween.Easing
{
	public delegate float EasingFunction(float t);
}

namespace DaikonForge.Tween
{
	using DaikonForge.Tween.Easing;

	public enum EasingType { Linear, QuadEaseInOut }

	public static class TweenEasingFunctions
	{
		public static EasingFunction GetFunction(EasingType type)
		{
			if (type == EasingType.QuadEaseInOut) { return t => t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t; }
			return t => t;
		}
	}

	public enum TweenLoopType { None }
	public enum TweenGroupMode { Sequential, Concurrent }

	public abstract class TweenBase
	{
		bool stopped;
		internal abstract void Begin();
		// Advances by the scaled delta; false once finished.
		internal abstract bool Advance(float deltaTime);

		protected void Run()
		{
			stopped = false;
			Begin();
			PlayerLoop.AddTicker(dt => !stopped && Advance(dt));
		}

		public void Stop() { stopped = true; }
	}

	public class Tween<T> : TweenBase
	{
		static readonly Func<T, T, float, T> lerp = MakeLerp();
		static readonly Func<T, T, T> add = MakeAdd();

		T startValue, endValue, from, to;
		float delay, duration = 1f, elapsed;
		bool endRelative;
		EasingFunction easing = t => t;
		Action<T> onExecute;
		Action<TweenBase> onCompleted;

		static Func<T, T, float, T> MakeLerp()
		{
			if (typeof(T) == typeof(float)) { return (Func<T, T, float, T>)(object)new Func<float, float, float, float>((a, b, t) => a + (b - a) * t); }
			if (typeof(T) == typeof(Vector2)) { return (Func<T, T, float, T>)(object)new Func<Vector2, Vector2, float, Vector2>(Vector2.Lerp); }
			return (Func<T, T, float, T>)(object)new Func<Vector3, Vector3, float, Vector3>(Vector3.Lerp);
		}

		static Func<T, T, T> MakeAdd()
		{
			if (typeof(T) == typeof(float)) { return (Func<T, T, T>)(object)new Func<float, float, float>((a, b) => a + b); }
			if (typeof(T) == typeof(Vector2)) { return (Func<T, T, T>)(object)new Func<Vector2, Vector2, Vector2>((a, b) => a + b); }
			return (Func<T, T, T>)(object)new Func<Vector3, Vector3, Vector3>((a, b) => a + b);
		}

		public Tween<T> SetStartValue(T value) { startValue = value; return this; }
		public Tween<T> SetEndValue(T value) { endValue = value; return this; }
		public Tween<T> SetEndRelative(bool relative) { endRelative = relative; return this; }
		public Tween<T> SetDelay(float seconds) { delay = seconds; return this; }
		public Tween<T> SetDuration(float seconds) { duration = seconds; return this; }
		public Tween<T> SetEasing(EasingFunction function) { easing = function; return this; }
		public Tween<T> SetLoopType(TweenLoopType type) { return this; }
		public Tween<T> OnExecute(Action<T> action) { onExecute = action; return this; }
		public Tween<T> OnCompleted(Action<TweenBase> action) { onCompleted = action; return this; }
		public Tween<T> Play() { Run(); return this; }

		internal override void Begin()
		{
			elapsed = -delay;
			from = startValue;
			to = endRelative ? add(startValue, endValue) : endValue;
		}

		internal override bool Advance(float deltaTime)
		{
			elapsed += deltaTime;
			if (elapsed < 0) { return true; }
			float t = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
			if (onExecute != null) { onExecute(lerp(from, to, easing(t))); }
			if (elapsed < duration) { return true; }
			if (onCompleted != null) { onCompleted(this); }
			return false;
		}
	}

	public class TweenGroup : TweenBase
	{
		readonly List<KeyValuePair<TweenBase, float>> items = new List<KeyValuePair<TweenBase, float>>();
		TweenGroupMode mode;
		int index;
		float waited;
		List<TweenBase> running;

		public TweenGroup SetMode(TweenGroupMode groupMode) { mode = groupMode; return this; }
		public TweenGroup AppendTween(TweenBase tween) { items.Add(new KeyValuePair<TweenBase, float>(tween, 0)); return this; }
		public TweenGroup AppendDelay(float seconds) { items.Add(new KeyValuePair<TweenBase, float>(null, seconds)); return this; }
		public TweenGroup Play() { Run(); return this; }

		internal override void Begin()
		{
			index = 0;
			waited = 0;
			running = items.Where(i => i.Key != null && mode == TweenGroupMode.Concurrent).Select(i => i.Key).ToList();
			running.ForEach(t => t.Begin());
			if (mode == TweenGroupMode.Sequential) { StartItem(); }
		}

		void StartItem()
		{
			if (index < items.Count && items[index].Key != null) { items[index].Key.Begin(); }
		}

		internal override bool Advance(float deltaTime)
		{
			if (mode == TweenGroupMode.Concurrent)
			{
				running.RemoveAll(t => !t.Advance(deltaTime));
				return running.Count > 0;
			}
			if (index >= items.Count) { return false; }
			var item = items[index];
			bool busy = item.Key != null ? item.Key.Advance(deltaTime) : (waited += deltaTime) < item.Value;
			if (!busy)
			{
				index++;
				waited = 0;
				StartItem();
			}
			return index < items.Count;
		}
	}

	// Follows its nodes in straight lines at an even pace.
	public class Spline
	{
		public readonly List<Vector3> ControlPoints;

		public Spline(IEnumerable<Vector3> points) { ControlPoints = points.ToList(); }

		public Vector3 GetPosition(float t)
		{
			if (ControlPoints.Count == 0) { return Vector3.zero; }
			float total = 0;
			for (int i = 1; i < ControlPoints.Count; i++) { total += Vector3.Distance(ControlPoints[i - 1], ControlPoints[i]); }
			float left = Mathf.Clamp01(t) * total;
			for (int i = 1; i < ControlPoints.Count; i++)
			{
				float length = Vector3.Distance(ControlPoints[i - 1], ControlPoints[i]);
				if (left <= length && length > 0) { return Vector3.Lerp(ControlPoints[i - 1], ControlPoints[i], left / length); }
				left -= length;
			}
			return ControlPoints[ControlPoints.Count - 1];
		}
	}

	public class SplineObject : MonoBehaviour
	{
		[SerializeField] List<Vector3> nodes = new List<Vector3>();

		// The spline as last calculated from the nodes.
		public Spline Spline { get; private set; }

		public void AddNode(Vector3 position) { nodes.Add(position); }

		public void CalculateSpline() { Spline = new Spline(nodes); }
	}

	public static class TweenTransformExtensions
	{
		public static Tween<Vector3> TweenScale(this Transform transform)
		{
			return new Tween<Vector3>().SetStartValue(transform.localScale).SetEndValue(transform.localScale).OnExecute(v => transform.localScale = v);
		}

		public static Tween<Vector3> TweenPosition(this Transform transform)
		{
			return new Tween<Vector3>().SetStartValue(transform.position).SetEndValue(transform.position).OnExecute(v => transform.position = v);
		}

		public static Tween<float> TweenPath(this Transform transform, Spline path, bool orientToPath = true)
		{
			return new Tween<float>().SetStartValue(0f).SetEndValue(1f).OnExecute(t => transform.position = path.GetPosition(t));
		}
	}
}

public class iTweenPath : MonoBehaviour
{
	public List<Vector3> nodes = new List<Vector3>();
}

// Moves objects over scaled time; one move an object at a time.
public static class iTween
{
	public enum EaseType { easeOutQuad }

	class Move
	{
		public GameObject target;
		public Vector3 from, to;
		public float time, elapsed;
		public bool stopped, relative;
	}

	static readonly List<Move> moves = new List<Move>();

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) { table[args[i]] = args[i + 1]; }
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Start(target, (Vector3)args["position"], args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f, false);
	}

	public static void MoveBy(GameObject target, Vector3 amount, float time) { Start(target, amount, time, true); }

	// Every move eases out (quadratic).
	static void Start(GameObject target, Vector3 to, float time, bool relative)
	{
		Stop(target);
		var move = new Move { target = target, to = to, time = time, relative = relative, elapsed = -1 };
		moves.Add(move);
		PlayerLoop.AddTicker(dt => Advance(move, dt));
	}

	static bool Advance(Move move, float deltaTime)
	{
		if (move.stopped || !move.target) { moves.Remove(move); return false; }
		Transform t = move.target.transform;
		if (move.elapsed < 0)
		{
			move.from = t.position;
			if (move.relative) { move.to += move.from; }
			move.elapsed = 0;
		}
		move.elapsed += deltaTime;
		float k = move.time <= 0 ? 1f : Mathf.Clamp01(move.elapsed / move.time);
		t.position = Vector3.Lerp(move.from, move.to, k * (2 - k));
		if (k < 1f) { return true; }
		moves.Remove(move);
		return false;
	}

	public static void Stop()
	{
		moves.ForEach(m => m.stopped = true);
		moves.Clear();
	}

	public static void Stop(GameObject target)
	{
		foreach (var m in moves.Where(m => m.target == target).ToList())
		{
			m.stopped = true;
			moves.Remove(m);
		}
	}
}
