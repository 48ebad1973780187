// Stand-in for the Unity engine: the world of objects, the life cycle and the frame loop. This is
// the driver's side: whoever runs the game (the example host, the tests) builds scenes, runs
// frames and listens to what the engine reports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// One line per thing the host would show: "LoadLevel <name>", "Quit", "OpenURL <url>",
		// "Log <message>", "Error <message>" (a script threw, or misused the engine).
		public static event Action<string> Report;

		// Every scene loaded, in order.
		public static List<string> loadedScenes = new List<string>();

		// What the scripts' callbacks threw; like the engine, a frame logs them and goes on.
		public static List<Exception> exceptions = new List<Exception>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Collider> colliders = new List<Collider>();
		internal static List<Rigidbody> rigidbodies = new List<Rigidbody>();
		internal static List<Animation> animations = new List<Animation>();
		internal static List<Camera> cameras = new List<Camera>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frameCount;
		private static int pass;   // the update pass running; like the engine, a pass skips what is enabled during it
		private static List<GameObject> prefabs = new List<GameObject>();

		private static List<Object> pendingDestroy = new List<Object>();
		private static int holdDepth;
		private static List<Component> heldComponents = new List<Component>();
		private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static string pendingLoad;
		private static AsyncOperation pendingLoadOperation;
		private static float fixedTimeLeft;

		// A fresh world: every object dropped without callbacks, time, screen, input and records
		// back to their start values.
		public static void Reset()
		{
			foreach (GameObject go in objects)
				Drop(go);
			foreach (GameObject prefab in prefabs)
			{
				foreach (GameObject go in Tree(prefab))
					Drop(go);
			}
			prefabs.Clear();
			objects.Clear();
			components.Clear();
			behaviours.Clear();
			colliders.Clear();
			rigidbodies.Clear();
			animations.Clear();
			cameras.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			holdDepth = 0;
			heldComponents.Clear();
			scenes.Clear();
			pendingLoad = null;
			pendingLoadOperation = null;
			fixedTimeLeft = 0f;
			frameCount = 0;
			loadedScenes.Clear();
			exceptions.Clear();
			Report = null;
			Physics.Reset();
			Resources.Reset();
			Time.Reset();
			Screen.width = 800;
			Screen.height = 480;
			Input.Reset();
			Application.Reset();
			Debug.logs.Clear();
			Random.seed = 0;
		}

		private static void Drop(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
		}

		// Runs build with the life cycle held, then Awake and OnEnable for the active objects it
		// made, in creation order, as a scene load does.
		public static void BuildScene(Action build)
		{
			holdDepth++;
			try
			{
				build();
			}
			finally
			{
				holdDepth--;
			}
			if (holdDepth == 0)
				ReleaseHeld();
		}

		// Makes a prefab: the object that build returns, with its descendants, is kept out of the
		// world (no life cycle, no frames, not found, not unloaded); Instantiate makes live copies.
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			GameObject root;
			holdDepth++;
			try
			{
				root = build();
			}
			finally
			{
				holdDepth--;
			}
			MakeAsset(root);
			if (holdDepth == 0)
				ReleaseHeld();
			return root;
		}

		// The builder that Application.LoadLevel runs for that scene name.
		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// OnApplicationPause(paused) to every behaviour on an active object.
		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		// OnApplicationFocus(focused) to every behaviour on an active object.
		public static void Focus(bool focused)
		{
			Broadcast("OnApplicationFocus", focused);
		}

		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
			for (int i = 0; i < frames; i++)
				Frame(deltaTime);
		}

		// One frame: Start, FixedUpdate steps with physics, Update, coroutines, animations,
		// LateUpdate, destroys, then a scene load if one was asked for.
		public static void Frame(float deltaTime = 1f / 60f)
		{
			frameCount++;
			Time.realtimeSinceStartup += deltaTime;
			Time.deltaTime = Math.Min(deltaTime, Time.maximumDeltaTime) * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			StartBehaviours();

			float frameDelta = Time.deltaTime;
			fixedTimeLeft += frameDelta;
			while (Time.fixedDeltaTime > 0f && fixedTimeLeft >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedTimeLeft -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				int count = behaviours.Count;
				pass++;
				for (int i = 0; i < count; i++)
				{
					MonoBehaviour b = behaviours[i];
					if (Runs(b) && b.fixedUpdateCall != null)
						Call(b.fixedUpdateCall);
				}
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;

			int updates = behaviours.Count;
			pass++;
			for (int i = 0; i < updates; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (Runs(b) && b.updateCall != null)
					Call(b.updateCall);
			}

			int routines = coroutines.Count;
			for (int i = 0; i < routines; i++)
			{
				Coroutine c = coroutines[i];
				if (c.done)
					continue;
				if (c.owner.destroyed || c.owner.owner.destroyed || !c.owner.owner.activeSelf)
					c.done = true;
				else if (Ready(c))
					Step(c);
			}

			int animated = animations.Count;
			for (int i = 0; i < animated; i++)
			{
				Animation a = animations[i];
				if (!a.destroyed && a.enableCalled)
					a.Advance(Time.deltaTime);
			}

			int lates = behaviours.Count;
			pass++;
			for (int i = 0; i < lates; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (Runs(b) && b.lateUpdateCall != null)
					Call(b.lateUpdateCall);
			}

			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}

			if (pendingLoad != null)
			{
				string name = pendingLoad;
				AsyncOperation operation = pendingLoadOperation;
				pendingLoad = null;
				pendingLoadOperation = null;
				LoadNow(name);
				operation.isDone = true;
			}

			Compact();
		}

		// Start once for every running behaviour not started yet (ones made meanwhile too).
		private static void StartBehaviours()
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started || b.destroyed || !b.enableCalled)
					continue;
				b.started = true;
				FindCalls(b);
				Call(b, "Start", null);
			}
		}

		private static bool Runs(MonoBehaviour b)
		{
			return b.started && b.enableCalled && !b.destroyed && b.enabledPass != pass;
		}

		private static void Compact()
		{
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
			behaviours.RemoveAll(c => c.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			rigidbodies.RemoveAll(c => c.destroyed);
			animations.RemoveAll(c => c.destroyed);
			cameras.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Scene loads ----

		internal static AsyncOperation RequestLoad(string name)
		{
			pendingLoad = name;
			if (pendingLoadOperation == null)
				pendingLoadOperation = new AsyncOperation();
			return pendingLoadOperation;
		}

		private static void LoadNow(string name)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && (object)go.transformComponent.parent == null && !go.dontDestroy)
					DestroyNow(go);
			}
			pendingDestroy.Clear();
			Application.loadedLevelName = name;
			loadedScenes.Add(name);
			Raise("LoadLevel " + name);
			Action build;
			if (scenes.TryGetValue(name, out build))
				BuildScene(build);
		}

		// ---- Objects and the life cycle ----

		internal static void AddObject(GameObject go)
		{
			objects.Add(go);
		}

		internal static void AddComponent(Component c)
		{
			if (c.owner.asset)
				return;
			components.Add(c);
			if (c is MonoBehaviour)
				behaviours.Add((MonoBehaviour)c);
			if (c is Collider)
				colliders.Add((Collider)c);
			if (c is Rigidbody)
				rigidbodies.Add((Rigidbody)c);
			if (c is Animation)
				animations.Add((Animation)c);
			if (c is Camera)
				cameras.Add((Camera)c);
		}

		// A new component's life cycle: now if its object is active, later if not, or when the
		// scene being built is done.
		internal static void Wake(Component c)
		{
			if (holdDepth > 0)
			{
				c.held = true;
				heldComponents.Add(c);
				return;
			}
			Activate(c);
		}

		private static void ReleaseHeld()
		{
			Component[] held = heldComponents.ToArray();
			heldComponents.Clear();
			foreach (Component c in held)
				c.held = false;
			foreach (Component c in held)
				Activate(c);
		}

		private static void MakeAsset(GameObject root)
		{
			prefabs.Add(root);
			foreach (GameObject go in Tree(root))
			{
				go.asset = true;
				objects.Remove(go);
				foreach (Component c in go.components)
				{
					c.held = false;
					heldComponents.Remove(c);
					components.Remove(c);
					if (c is MonoBehaviour)
						behaviours.Remove((MonoBehaviour)c);
					if (c is Collider)
						colliders.Remove((Collider)c);
					if (c is Rigidbody)
						rigidbodies.Remove((Rigidbody)c);
					if (c is Animation)
						animations.Remove((Animation)c);
					if (c is Camera)
						cameras.Remove((Camera)c);
				}
			}
		}

		// Awake once ever, then OnEnable if enabled; only on an active object.
		internal static void Activate(Component c)
		{
			GameObject go = c.owner;
			if (c.destroyed || c.held || go.asset || !go.activeSelf)
				return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour)
					Call((MonoBehaviour)c, "Awake", null);
			}
			if (c.destroyed || !go.activeSelf || c.enableCalled || !c.IsEnabled)
				return;
			c.enableCalled = true;
			c.EngineEnable();
			if (c is MonoBehaviour)
			{
				((MonoBehaviour)c).enabledPass = pass;
				Call((MonoBehaviour)c, "OnEnable", null);
			}
		}

		internal static void Deactivate(Component c)
		{
			if (!c.enableCalled)
				return;
			c.enableCalled = false;
			c.EngineDisable();
			if (c is MonoBehaviour)
				Call((MonoBehaviour)c, "OnDisable", null);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelf == value)
				return;
			go.activeSelf = value;
			ActiveChanged(go);
		}

		// Every flag of the subtree is set before any callback runs; like the engine, each object
		// gets its callbacks after its children.
		internal static void SetActiveRecursively(GameObject root, bool value)
		{
			List<GameObject> changed = new List<GameObject>();
			foreach (GameObject go in Tree(root, true))
			{
				if (go.activeSelf != value)
				{
					go.activeSelf = value;
					changed.Add(go);
				}
			}
			foreach (GameObject go in changed)
				ActiveChanged(go);
		}

		private static void ActiveChanged(GameObject go)
		{
			if (go.destroyed)
				return;
			Component[] list = go.components.ToArray();
			if (go.activeSelf)
			{
				foreach (Component c in list)
					Activate(c);
			}
			else
			{
				StopCoroutines(go, null);
				foreach (Component c in list)
					Deactivate(c);
			}
		}

		// The object and its descendants, parents first (or each after its children).
		internal static List<GameObject> Tree(GameObject root, bool childrenFirst = false)
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(root, list, childrenFirst);
			return list;
		}

		private static void AddTree(GameObject go, List<GameObject> list, bool childrenFirst)
		{
			if (!childrenFirst)
				list.Add(go);
			foreach (Transform child in go.transformComponent.children)
				AddTree(child.gameObject, list, childrenFirst);
			if (childrenFirst)
				list.Add(go);
		}

		// ---- Destroy ----

		internal static void DestroyLater(Object obj)
		{
			if (!obj || pendingDestroy.Contains(obj))
				return;
			pendingDestroy.Add(obj);
		}

		// OnDisable, then OnDestroy, then the object (with its children) equals null.
		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject)
			{
				GameObject root = (GameObject)obj;
				List<GameObject> tree = Tree(root);
				foreach (GameObject go in tree)
				{
					StopCoroutines(go, null);
					foreach (Component c in go.components.ToArray())
						Deactivate(c);
				}
				foreach (GameObject go in tree)
				{
					foreach (Component c in go.components.ToArray())
					{
						if (c.awoken && c is MonoBehaviour)
							Call((MonoBehaviour)c, "OnDestroy", null);
					}
				}
				foreach (GameObject go in tree)
				{
					go.destroyed = true;
					foreach (Component c in go.components)
						c.destroyed = true;
				}
				Transform parent = root.transformComponent.parent;
				if ((object)parent != null)
					parent.children.Remove(root.transformComponent);
			}
			else if (obj is Transform)
			{
				Error("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				Deactivate(c);
				if (c is MonoBehaviour)
					StopCoroutines(null, (MonoBehaviour)c);
				if (c.awoken && c is MonoBehaviour)
					Call((MonoBehaviour)c, "OnDestroy", null);
				c.destroyed = true;
				c.owner.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		// ---- Coroutines ----

		private static void StopCoroutines(GameObject go, MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
			{
				if ((object)c.owner == owner || (object)c.owner.owner == go)
					c.done = true;
			}
		}

		private static bool Ready(Coroutine c)
		{
			object wait = c.waitingFor;
			if (wait is WaitForSeconds)
				return Time.time >= c.resumeTime;
			if (wait is AsyncOperation)
				return ((AsyncOperation)wait).isDone;
			if (wait is Coroutine)
				return ((Coroutine)wait).done;
			return frameCount > c.yieldFrame;
		}

		internal static void Step(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext())
				{
					c.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				c.done = true;
				Fail(e);
				return;
			}
			c.waitingFor = c.routine.Current;
			c.yieldFrame = frameCount;
			if (c.waitingFor is WaitForSeconds)
				c.resumeTime = Time.time + ((WaitForSeconds)c.waitingFor).seconds;
		}

		// ---- Messages ----

		private static Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The most derived method of that name (any visibility) taking argCount arguments, else
		// one taking none; null if there is neither.
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			Dictionary<string, MethodInfo> known;
			if (!methods.TryGetValue(type, out known))
			{
				known = new Dictionary<string, MethodInfo>();
				methods[type] = known;
			}
			string key = name + "/" + argCount;
			MethodInfo found;
			if (known.TryGetValue(key, out found))
				return found;
			MethodInfo fallback = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (n == argCount)
					{
						found = m;
						break;
					}
					if (n == 0 && fallback == null)
						fallback = m;
				}
			}
			if (found == null)
				found = fallback;
			known[key] = found;
			return found;
		}

		private static void FindCalls(MonoBehaviour b)
		{
			if (b.callsFound)
				return;
			b.callsFound = true;
			b.updateCall = MessageCall(b, "Update");
			b.fixedUpdateCall = MessageCall(b, "FixedUpdate");
			b.lateUpdateCall = MessageCall(b, "LateUpdate");
		}

		private static Action MessageCall(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m == null || m.GetParameters().Length != 0 || m.ReturnType != typeof(void))
				return null;
			return (Action)m.CreateDelegate(typeof(Action), b);
		}

		private static void Call(Action call)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				Fail(e);
			}
		}

		// Calls a message on one behaviour; a returned IEnumerator runs as a coroutine.
		internal static void Call(MonoBehaviour b, string name, object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args == null ? 0 : args.Length);
			if (m != null)
				Invoke(b, m, m.GetParameters().Length == 0 ? null : args);
		}

		internal static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Fail(e.InnerException ?? e);
				return;
			}
			catch (Exception e)
			{
				Fail(e);
				return;
			}
			if (result is IEnumerator)
				b.StartCoroutine((IEnumerator)result);
		}

		// SendMessage: every MonoBehaviour of the object.
		internal static void Send(GameObject go, string name, object[] args)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed)
					Call((MonoBehaviour)c, name, args);
			}
		}

		private static void Broadcast(string name, bool value)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.awoken && b.owner.activeSelf)
					Call(b, name, new object[] { value });
			}
		}

		// ---- Reports ----

		internal static void Raise(string line)
		{
			if (Report != null)
				Report(line);
		}

		internal static void Error(string message)
		{
			Raise("Error " + message);
		}

		internal static void Fail(Exception e)
		{
			exceptions.Add(e);
			Error(e.GetType().Name + ": " + e.Message);
		}
	}
}
