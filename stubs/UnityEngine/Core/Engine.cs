// Stand-in for Unity's player loop and object registry (engine not available here): scenes, lifecycle messages, destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
	internal static class Engine
	{
		// Live scene roots (not prefab assets) in creation order.
		internal static readonly LinkedList<GameObject> s_roots = new LinkedList<GameObject>();
		internal static int s_frameCount;
		// While above zero, new components wait: the whole built hierarchy wakes up at the end.
		internal static int s_buildDepth;

		private static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		private static readonly List<MonoBehaviour> s_updaters = new List<MonoBehaviour>();
		private static readonly List<MonoBehaviour> s_lateUpdaters = new List<MonoBehaviour>();
		private static readonly List<MonoBehaviour> s_guiDrawers = new List<MonoBehaviour>();
		private static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<string, Type[]> s_scenes = new Dictionary<string, Type[]>();
		private static readonly Dictionary<string, Type> s_typesByName = new Dictionary<string, Type>();
		private static bool s_destroyedBehaviours;
		internal static string s_activeScene = string.Empty;
		private static string s_pendingScene;

		// ---- Scenes ----

		internal static void RegisterScene(string name, Type[] rootComponents)
		{
			s_scenes[name] = rootComponents;
		}

		internal static bool HasScene(string name)
		{
			return s_scenes.ContainsKey(name);
		}

		internal static void RequestScene(string name)
		{
			s_pendingScene = name;
		}

		private static void LoadPendingScene()
		{
			string name = s_pendingScene;
			s_pendingScene = null;
			List<GameObject> roots = new List<GameObject>(s_roots);
			foreach (GameObject root in roots)
			{
				if (!root.m_dontDestroyOnLoad)
				{
					DestroyNow(root);
				}
			}

			s_activeScene = name;
			List<GameObject> built = new List<GameObject>();
			s_buildDepth++;
			try
			{
				// Unity loads a scene from its saved contents. This stub builds it only from the
				// registered component types: each type gets one root object, named after the
				// type, with that component added.
				foreach (Type type in s_scenes[name])
				{
					GameObject root = new GameObject(type.Name, null, true, false, true);
					root.AddComponent(type);
					built.Add(root);
				}
			}
			finally
			{
				s_buildDepth--;
			}
			foreach (GameObject root in built)
			{
				if (!root.m_destroyed && root.activeInHierarchy)
				{
					Activated(root);
				}
			}
		}

		// ---- The frame ----

		internal static void Frame(float deltaTime)
		{
			s_frameCount++;
			if (s_pendingScene != null)
			{
				LoadPendingScene();
			}
			Time.Advance(deltaTime);

			RunStarts();
			// Unity runs its FixedUpdate and physics steps between Start and Update. This stub has
			// no fixed step, so a frame goes straight from Start to Update.
			int count = s_updaters.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour behaviour = s_updaters[i];
				if (behaviour.m_enabled && !behaviour.m_destroyed && behaviour.m_gameObject.activeInHierarchy)
				{
					Call(behaviour.m_update);
				}
			}
			Networking.UnityWebRequest.Poll();
			Coroutines.Run(false);
			count = s_lateUpdaters.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour behaviour = s_lateUpdaters[i];
				if (behaviour.m_enabled && !behaviour.m_destroyed && behaviour.m_gameObject.activeInHierarchy)
				{
					Call(behaviour.m_lateUpdate);
				}
			}
			GUI.s_labels.Clear();
			// Unity calls OnGUI several times a frame, once for layout and once for each GUI
			// event, repaint included. This stub calls it once a frame, after LateUpdate.
			count = s_guiDrawers.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour behaviour = s_guiDrawers[i];
				if (behaviour.m_enabled && !behaviour.m_destroyed && behaviour.m_gameObject.activeInHierarchy)
				{
					Call(behaviour.m_onGUI);
				}
			}
			Coroutines.Run(true);
			// Unity carries out queued destroys before the frame is rendered, so before OnGUI and
			// end-of-frame coroutines. This stub runs its destroy queue only after both, so
			// objects queued this frame still take part in them.
			RunDestroyQueue();

			if (s_destroyedBehaviours)
			{
				s_destroyedBehaviours = false;
				s_updaters.RemoveAll(b => b.m_destroyed);
				s_lateUpdaters.RemoveAll(b => b.m_destroyed);
				s_guiDrawers.RemoveAll(b => b.m_destroyed);
			}
		}

		private static void RunStarts()
		{
			int write = 0;
			for (int read = 0; read < s_startQueue.Count; read++)
			{
				MonoBehaviour behaviour = s_startQueue[read];
				if (behaviour.m_destroyed)
				{
					continue;
				}
				if (!behaviour.m_enabled || !behaviour.m_gameObject.activeInHierarchy)
				{
					s_startQueue[write++] = behaviour;
					continue;
				}
				behaviour.m_started = true;
				BehaviourType type = behaviour.m_type;
				if (type.m_update != null)
				{
					behaviour.m_update = (Action)type.m_update.CreateDelegate(typeof(Action), behaviour);
					s_updaters.Add(behaviour);
				}
				if (type.m_lateUpdate != null)
				{
					behaviour.m_lateUpdate = (Action)type.m_lateUpdate.CreateDelegate(typeof(Action), behaviour);
					s_lateUpdaters.Add(behaviour);
				}
				if (type.m_onGUI != null)
				{
					behaviour.m_onGUI = (Action)type.m_onGUI.CreateDelegate(typeof(Action), behaviour);
					s_guiDrawers.Add(behaviour);
				}
				if (type.m_start != null)
				{
					Message(behaviour, type.m_start);
				}
			}
			s_startQueue.RemoveRange(write, s_startQueue.Count - write);
		}

		// ---- Components and lifecycle ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent asking for invalid type '" + type.FullName + "'");
				return null;
			}
			Component component = CreateComponent(go, type);
			if (!go.m_placeholder)
			{
				if (s_buildDepth == 0)
				{
					Wake(component);
				}
				return component;
			}

			int firstNewComponent = go.m_components.Count - 1;
			int firstNewChild = go.m_transform.m_children.Count;
			s_buildDepth++;
			try
			{
				Placeholders.Fill(component);
			}
			finally
			{
				s_buildDepth--;
			}
			if (s_buildDepth == 0)
			{
				for (int i = firstNewComponent; i < go.m_components.Count; i++)
				{
					Wake(go.m_components[i]);
				}
				List<Transform> children = go.m_transform.m_children;
				for (int i = firstNewChild; i < children.Count; i++)
				{
					GameObject child = children[i].m_gameObject;
					if (child.m_activeSelf && !child.m_destroyed && go.activeInHierarchy && !go.m_asset)
					{
						Activated(child);
					}
				}
			}
			return component;
		}

		// Makes the component and attaches it; no message yet.
		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.m_gameObject = go;
			go.m_components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				behaviour.m_type = BehaviourType.Of(type);
			}
			return component;
		}

		// Awake now when the object is an active scene object (otherwise at its first activation).
		private static void Wake(Component component)
		{
			GameObject go = component.m_gameObject;
			if (component is MonoBehaviour behaviour && !go.m_asset && !go.m_destroyed && go.activeInHierarchy)
			{
				Awake(behaviour);
			}
		}

		// The object has become active in the hierarchy: Awake for what has not been awake yet, below it too.
		internal static void Activated(GameObject go)
		{
			List<Component> components = go.m_components;
			for (int i = 0; i < components.Count && go.m_activeSelf && !go.m_destroyed; i++)
			{
				if (components[i] is MonoBehaviour behaviour && !behaviour.m_awoken && !behaviour.m_destroyed)
				{
					Awake(behaviour);
				}
			}
			List<Transform> children = go.m_transform.m_children;
			for (int i = 0; i < children.Count && go.m_activeSelf && !go.m_destroyed; i++)
			{
				GameObject child = children[i].m_gameObject;
				if (child.m_activeSelf)
				{
					Activated(child);
				}
			}
		}

		private static void Awake(MonoBehaviour behaviour)
		{
			behaviour.m_awoken = true;
			BehaviourType type = behaviour.m_type;
			if (type.InLoop)
			{
				s_startQueue.Add(behaviour);
			}
			if (type.m_awake != null)
			{
				Message(behaviour, type.m_awake);
			}
		}

		// Calls a message; an IEnumerator one (e.g. IEnumerator Start) runs as a coroutine. Exceptions are logged, as Unity does.
		private static void Message(MonoBehaviour behaviour, MethodInfo method)
		{
			object result;
			try
			{
				result = method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return;
			}
			// Here any message that returns an IEnumerator starts a coroutine, Awake included,
			// while the owner is still active. Unity runs Start as a coroutine but does not run
			// Awake as one.
			if (result is IEnumerator routine && !behaviour.m_destroyed && behaviour.m_gameObject.activeInHierarchy)
			{
				Coroutines.Start(behaviour, routine);
			}
		}

		private static void Call(Action message)
		{
			try
			{
				message();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// ---- Destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (!Object.IsAlive(obj))
			{
				return;
			}
			s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_now + delay));
		}

		private static void RunDestroyQueue()
		{
			if (s_destroyQueue.Count == 0)
			{
				return;
			}
			double now = Time.s_now + 1e-6;
			List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
			// OnDestroy may queue more; those due now go in this frame too.
			while (true)
			{
				due.Clear();
				for (int i = s_destroyQueue.Count - 1; i >= 0; i--)
				{
					if (s_destroyQueue[i].Value <= now)
					{
						due.Add(s_destroyQueue[i]);
						s_destroyQueue.RemoveAt(i);
					}
				}
				if (due.Count == 0)
				{
					return;
				}
				for (int i = due.Count - 1; i >= 0; i--)
				{
					DestroyNow(due[i].Key);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj))
			{
				return;
			}
			if (obj is GameObject go)
			{
				DestroyTree(go);
				go.m_transform.Detach();
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
				return;
			}
			if (obj is Component component)
			{
				component.m_gameObject.m_components.Remove(component);
				DestroyComponent(component);
				return;
			}
			obj.m_destroyed = true;
		}

		private static void DestroyTree(GameObject go)
		{
			if (go.m_destroyed)
			{
				return;
			}
			List<Component> components = go.m_components;
			for (int i = 0; i < components.Count; i++)
			{
				if (components[i] is MonoBehaviour behaviour && behaviour.m_awoken && !behaviour.m_destroyed && behaviour.m_type.m_onDestroy != null)
				{
					Message(behaviour, behaviour.m_type.m_onDestroy);
				}
			}
			go.m_destroyed = true;
			List<Transform> children = go.m_transform.m_children;
			for (int i = 0; i < children.Count; i++)
			{
				DestroyTree(children[i].m_gameObject);
			}
			for (int i = 0; i < components.Count; i++)
			{
				MarkDestroyed(components[i]);
			}
		}

		private static void DestroyComponent(Component component)
		{
			if (component is MonoBehaviour behaviour && behaviour.m_awoken && behaviour.m_type.m_onDestroy != null)
			{
				Message(behaviour, behaviour.m_type.m_onDestroy);
			}
			MarkDestroyed(component);
		}

		private static void MarkDestroyed(Component component)
		{
			component.m_destroyed = true;
			if (component is MonoBehaviour behaviour)
			{
				s_destroyedBehaviours = true;
				if (behaviour.m_coroutineCount > 0)
				{
					Coroutines.StopAll(behaviour);
				}
			}
		}

		// ---- Queries ----

		// Every live scene object, depth first from the roots.
		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject root in s_roots)
			{
				Collect(root, result);
			}
			return result;
		}

		private static void Collect(GameObject go, List<GameObject> result)
		{
			if (go.m_destroyed)
			{
				return;
			}
			result.Add(go);
			List<Transform> children = go.m_transform.m_children;
			for (int i = 0; i < children.Count; i++)
			{
				Collect(children[i].m_gameObject, result);
			}
		}

		// A type by its full name, from the assemblies of this stand-in's load context.
		internal static Type FindType(string fullName)
		{
			if (s_typesByName.TryGetValue(fullName, out Type found))
			{
				return found;
			}
			AssemblyLoadContext context = AssemblyLoadContext.GetLoadContext(typeof(Engine).Assembly);
			foreach (Assembly assembly in context.Assemblies)
			{
				found = assembly.GetType(fullName, false);
				if (found != null)
				{
					break;
				}
			}
			if (found != null)
			{
				s_typesByName[fullName] = found;
			}
			return found;
		}
	}
}
