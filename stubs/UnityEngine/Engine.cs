// Stand-in for the Unity engine (UnityEngine): the host-facing Engine (frame loop, scenes, lifecycle, coroutines, destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FixedStep = 1f / 30f;
		public static string DataPath;
		public static string ResourcesRoot;
		public static string Identifier = "com.ralnonia.colorbynumber", Version = "1.0";
		public static int ScreenWidth = 1080, ScreenHeight = 1920;

		internal static int epoch, frame, tick, loadedLevel = -1, deferAwake;
		internal static double time;
		internal static bool loadingTemplate;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static int nextLevel = -1, nextLevelFrame;
		static AsyncOperation nextLevelOp;
		internal static Vector2[] fingers = new Vector2[0], lastFingers = new Vector2[0];
		internal static Touch[] touches = new Touch[0];
		internal static Vector3 mousePosition;

		public static void RegisterScene(int index, Action build) => scenes[index] = build;

		// The root objects of the scene (kept ones too), active or not, in creation order.
		public static GameObject[] Roots => objects.Where(g => g.alive && g.transform.parentT == null).ToArray();

		public static void LoadScene(int index)
		{
			if (!scenes.TryGetValue(index, out var build)) throw new ArgumentException("No scene registered as " + index);
			foreach (var go in objects.ToArray())
				if (go.alive && go.transform.parentT == null && !go.keep) Kill(go);
			objects.RemoveAll(g => !g.alive);
			loadedLevel = index;
			deferAwake++;
			try { build(); }
			finally { deferAwake--; }
			foreach (var go in objects.ToArray())
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour mb) AwakeOne(mb);
		}

		public static void Frame()
		{
			frame++;
			tick++;
			// Game time moves by FixedStep times Time.timeScale each frame, whatever time really
			// passes; Unity's step follows the real time elapsed.
			time += FixedStep * Time.timeScale;
			touches = MakeTouches();
			foreach (var mb in behaviours.ToArray())
			{
				AwakeOne(mb);
				if (!mb.awoken || mb.started || !mb.enabled || !mb.alive || !mb.go.activeInHierarchy) continue;
				mb.started = true;
				if (Call(mb, HooksOf(mb.GetType()).start, null) is IEnumerator routine) mb.StartCoroutine(routine);
			}
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.enabled && mb.alive && mb.go.activeInHierarchy) Call(mb, HooksOf(mb.GetType()).update, null);
			RunCoroutines(false);
			// OnGUI runs once a frame here; Unity calls it once per GUI event, often several times
			// a frame.
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.enabled && mb.alive && mb.go.activeInHierarchy) Call(mb, HooksOf(mb.GetType()).gui, null);
			tick++;
			RunCoroutines(true);
			for (int i = 0; i < doomed.Count;)
			{
				if (doomed[i].at > time) { i++; continue; }
				var o = doomed[i].obj;
				doomed.RemoveAt(i);
				Kill(o);
			}
			if (nextLevel >= 0 && frame >= nextLevelFrame)
			{
				int n = nextLevel;
				var op = nextLevelOp;
				nextLevel = -1;
				nextLevelOp = null;
				LoadScene(n);
				if (op != null) { op.progress = 1f; op.isDone = true; }
			}
			lastFingers = fingers;
			objects.RemoveAll(g => !g.alive);
			behaviours.RemoveAll(mb => !mb.alive);
		}

		public static void Frames(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / FixedStep - 1e-4); n > 0; n--) Frame();
		}

		public static void SetTouches(params Vector2[] positions)
		{
			fingers = (Vector2[])(positions ?? new Vector2[0]).Clone();
			if (fingers.Length > 0) mousePosition = fingers[0];
			touches = MakeTouches();
		}

		static Touch[] MakeTouches()
		{
			var t = new Touch[fingers.Length];
			for (int i = 0; i < t.Length; i++)
				t[i] = new Touch(fingers[i], i >= lastFingers.Length ? TouchPhase.Began
					: fingers[i].x != lastFingers[i].x || fingers[i].y != lastFingers[i].y ? TouchPhase.Moved : TouchPhase.Stationary);
			return t;
		}

		public static void SendApplicationPause(bool paused) => Broadcast(h => h.pause, paused);
		public static void SendApplicationFocus(bool focus) => Broadcast(h => h.focus, focus);
		static void Broadcast(Func<Hooks, MethodInfo> pick, bool value)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.alive && mb.go.activeInHierarchy) Call(mb, pick(HooksOf(mb.GetType())), new object[] { value });
		}

		public static void Reset()
		{
			epoch++;
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			doomed.Clear();
			Resources.cache.Clear();
			time = 0;
			frame = tick = deferAwake = 0;
			loadedLevel = nextLevel = -1;
			nextLevelOp = null;
			PlayerPrefs.prefs = null;
			fingers = lastFingers = new Vector2[0];
			touches = new Touch[0];
			mousePosition = Vector3.zero;
			Time.timeScale = 1f;
			GUI.color = Color.white;
			// Seeded with 0, so every reset gives the same sequence; Unity seeds its generator
			// differently at each start.
			Random.rng = new System.Random(0);
			Application.DropObjectHandlers();
		}

		// ---- objects and lifecycle

		internal static void Register(GameObject go)
		{
			if (loadingTemplate) return;
			go.inScene = true;
			objects.Add(go);
		}

		internal sealed class Hooks { public MethodInfo awake, start, update, gui, pause, focus, destroy; }
		static readonly Dictionary<Type, Hooks> hooks = new Dictionary<Type, Hooks>();
		internal static Hooks HooksOf(Type type)
		{
			if (hooks.TryGetValue(type, out var h)) return h;
			MethodInfo find(string name, params Type[] args)
			{
				for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
					if (m != null) return m;
				}
				return null;
			}
			// Only these seven messages are ever sent here; Unity also sends others such as
			// OnEnable, OnDisable, FixedUpdate and LateUpdate.
			return hooks[type] = new Hooks
			{
				awake = find("Awake"), start = find("Start"), update = find("Update"), gui = find("OnGUI"),
				pause = find("OnApplicationPause", typeof(bool)), focus = find("OnApplicationFocus", typeof(bool)), destroy = find("OnDestroy")
			};
		}

		// Exceptions thrown by scripts are logged and the engine goes on, as Unity does.
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void AwakeOne(MonoBehaviour mb)
		{
			if (mb.awoken || deferAwake > 0 || !mb.go.inScene || !mb.alive || !mb.go.activeInHierarchy) return;
			mb.awoken = true;
			Call(mb, HooksOf(mb.GetType()).awake, null);
		}

		internal static void AwakeTree(GameObject go)
		{
			if (deferAwake > 0 || !go.inScene || !go.alive || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) AwakeOne(mb);
			foreach (var child in go.transform.children.ToArray()) AwakeTree(child.go);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj) doomed.Add((obj, time + t));
		}

		static void Kill(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				KillTree(go);
				go.transform.parentT?.children.Remove(go.transform);
			}
			else if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			else if (o is Component c) { Gone(c); c.go.components.Remove(c); }
			else o.destroyed = true;
			StopInactiveCoroutines();
		}

		static void KillTree(GameObject go)
		{
			go.destroyed = true;
			foreach (var c in go.components.ToArray()) Gone(c);
			foreach (var child in go.transform.children) KillTree(child.go);
		}

		// OnDestroy runs on scripts that were awoken, as in Unity.
		static void Gone(Component c)
		{
			if (c is MonoBehaviour mb && mb.awoken) Call(mb, HooksOf(mb.GetType()).destroy, null);
			c.destroyed = true;
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		// Coroutines of destroyed or inactive owners stop for good, as in Unity.
		internal static void StopInactiveCoroutines()
		{
			foreach (var c in coroutines.ToArray()) if (!OwnerOk(c)) Stop(c);
		}

		static bool OwnerOk(Coroutine c) => c.owner.alive && c.owner.go.activeInHierarchy;

		// Runs the routine up to its next yield and notes what it waits for.
		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more)
			{
				Stop(c);
				foreach (var w in c.waiters.ToArray())
					if (!w.done && w.wait == c && OwnerOk(w)) Step(w);
				return;
			}
			object wait = c.routine.Current;
			c.yieldTick = tick;
			if (wait is IEnumerator nested) wait = StartCoroutine(c.owner, nested);
			c.wait = wait;
			if (wait is WaitForSeconds s) c.until = time + s.seconds;
			else if (wait is Coroutine child) { if (child.done) c.wait = null; else child.waiters.Add(c); }
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (!OwnerOk(c)) { Stop(c); continue; }
				if (c.yieldTick >= tick || endOfFrame != c.wait is WaitForEndOfFrame) continue;
				bool ready;
				try
				{
					switch (c.wait)
					{
						case WaitForSeconds _: ready = time >= c.until; break;
						case WaitUntil u: ready = u.predicate(); break;
						case Coroutine _: ready = false; break;
						case AsyncOperation op: ready = op.isDone; break;
						case WWW www: www.Wait(); ready = true; break;
						default: ready = true; break;
					}
				}
				catch (Exception e) { Debug.LogException(e); Stop(c); continue; }
				if (ready && !c.done && OwnerOk(c)) Step(c);
			}
		}

		// ---- scenes

		internal static void RequestLevel(int index, int dueFrame, AsyncOperation op)
		{
			nextLevel = index;
			nextLevelFrame = dueFrame;
			nextLevelOp = op;
		}
	}
}
