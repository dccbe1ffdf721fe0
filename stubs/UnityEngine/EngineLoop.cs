// Stands in for the Unity engine's player loop: lifecycle calls, frames, coroutines and end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// What the engine does between the scripts: the host and tests call <see cref="RunFrame"/> to run a frame
	/// (Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys) and <see cref="Reset"/> to start afresh.
	/// </summary>
	public static class EngineLoop
	{
		/// <summary>Real seconds a frame takes; Time.deltaTime is this times Time.timeScale.</summary>
		public static float FrameStep { get; set; } = 1f / 60f;

		private static readonly List<GameObject> gameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
				RunFrame();
		}

		public static void RunFrame()
		{
			Time.Advance(FrameStep);
			MonoBehaviour[] current = behaviours.ToArray();
			foreach (MonoBehaviour b in current)
			{
				if (!b.started && Runs(b))
				{
					b.started = true;
					if (Messages.Call(b, "Start") is IEnumerator routine)
						StartCoroutine(b, routine);
				}
			}
			// As in the engine, a behaviour enabled during the updates gets its first Update in the next frame.
			MonoBehaviour[] updating = Array.FindAll(current, b => b.started && Runs(b));
			foreach (MonoBehaviour b in updating)
			{
				if (Runs(b))
					Hook(b, 0)?.Invoke();
			}
			StepCoroutines(false);
			foreach (MonoBehaviour b in current)
			{
				if (b.started && Runs(b))
					Hook(b, 1)?.Invoke();
			}
			StepCoroutines(true);
			DestroyPending();
			SceneManagement.SceneManager.LoadPending();
		}

		/// <summary>Destroys the open scene's objects, all but those kept with DontDestroyOnLoad; as in the engine, every one is disabled before any is destroyed.</summary>
		internal static void UnloadScene()
		{
			List<GameObject> scene = gameObjects.FindAll(go => !go.isDestroyed && !go.isAsset && !go.dontDestroyOnLoad && go.transform.parent == null);
			List<Component> all = new List<Component>();
			foreach (GameObject go in scene)
				go.CollectInChildren(typeof(Component), true, all);
			foreach (Component c in all)
			{
				if (c.enableCalled)
					Disable(c);
			}
			foreach (GameObject go in scene)
			{
				if (!go.isDestroyed)
					DestroyNow(go);
			}
			pendingDestroys.Clear();
			gameObjects.RemoveAll(go => go.isDestroyed);
			behaviours.RemoveAll(b => b.isDestroyed);
		}

		/// <summary>Destroys every object, drops coroutines and pending work, and sets the clocks back to zero.</summary>
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.isDestroyed && go.transform.parent == null)
					DestroyNow(go);
			}
			gameObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			FrameStep = 1f / 60f;
			Time.Reset();
			Application.ResetState();
		}

		/// <summary>Makes a prefab template: a GameObject outside the scene whose scripts don't run until it is instantiated.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		private static bool Runs(Behaviour b)
		{
			return !b.isDestroyed && b.enabled && b.gameObject.IsLive;
		}

		private static Action Hook(MonoBehaviour b, int index)
		{
			if (b.hooks == null)
				b.hooks = new[] { Bind(b, "Update"), Bind(b, "LateUpdate") };
			return b.hooks[index];
		}

		private static Action Bind(MonoBehaviour b, string name)
		{
			MethodInfo method = Messages.Lifecycle(b.GetType(), name);
			if (method == null)
				return null;
			Action call = method.ReturnType == typeof(void)
				? (Action)Delegate.CreateDelegate(typeof(Action), b, method)
				: () => method.Invoke(b, null);
			return () =>
			{
				try
				{
					call();
				}
				catch (Exception e)
				{
					Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
				}
			};
		}

		internal static void Register(GameObject go)
		{
			gameObjects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.isDestroyed)
					yield return go;
			}
		}

		/// <summary>Objects of the type in the scene (active ones only), in the order they were made; with <paramref name="firstOnly"/>, at most one.</summary>
		internal static List<Object> FindObjects(Type type, bool firstOnly, bool includeInactive = false)
		{
			List<Object> found = new List<Object>();
			List<Component> components = new List<Component>();
			for (int i = 0; i < gameObjects.Count; i++)
			{
				GameObject go = gameObjects[i];
				if (includeInactive ? go.isDestroyed || go.transform.root.gameObject.isAsset : !go.IsLive)
					continue;
				if (type == typeof(GameObject))
					found.Add(go);
				else
				{
					components.Clear();
					go.Collect(type, components);
					found.AddRange(components);
				}
				if (firstOnly && found.Count > 0)
					return found;
			}
			return found;
		}

		// ---- lifecycle ----

		internal static void ComponentAdded(Component component)
		{
			if (component is MonoBehaviour b)
				behaviours.Add(b);
			Sync(component);
		}

		/// <summary>Lets the loop run the behaviour's Start, Update and LateUpdate from now on.</summary>
		internal static void Track(MonoBehaviour b)
		{
			behaviours.Add(b);
		}

		/// <summary>Applies a change to the hierarchy or active state, then runs OnDisable/Awake/OnEnable where it is due.</summary>
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			change();
			List<Component> all = new List<Component>();
			go.CollectInChildren(typeof(Component), true, all);
			foreach (Component c in all)
			{
				if (c.enableCalled && !(c.gameObject.IsLive && ((Behaviour)c).enabled))
					Disable(c);
			}
			foreach (Component c in all)
			{
				if (!c.gameObject.IsLive)
					StopAllCoroutinesOf(c);
			}
			foreach (Component c in all)
				Sync(c);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.enableCalled && !b.enabled)
				Disable(b);
			else
				Sync(b);
		}

		/// <summary>Runs Awake and OnEnable on a component whose object is live, if they are due.</summary>
		private static void Sync(Component c)
		{
			if (c.isDestroyed || !c.gameObject.IsLive)
				return;
			Behaviour b = c as Behaviour;
			if (b == null)
				return;
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Call(b, "Awake");
			}
			if (!b.enableCalled && b.enabled && !b.isDestroyed && b.gameObject.IsLive)
			{
				b.enableCalled = true;
				Messages.Call(b, "OnEnable");
			}
		}

		private static void Disable(Component c)
		{
			c.enableCalled = false;
			Messages.Call(c, "OnDisable");
		}

		internal static void ScriptableObjectCreated(ScriptableObject obj)
		{
			Messages.Call(obj, "Awake");
			Messages.Call(obj, "OnEnable");
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		private static void DestroyPending()
		{
			List<Object> due = new List<Object>();
			for (int i = 0; i < pendingDestroys.Count; i++)
			{
				if (pendingDestroys[i].Value <= Time.time)
				{
					due.Add(pendingDestroys[i].Key);
					pendingDestroys.RemoveAt(i--);
				}
			}
			foreach (Object obj in due)
			{
				if (obj)
					DestroyNow(obj);
			}
			gameObjects.RemoveAll(go => go.isDestroyed);
			behaviours.RemoveAll(b => b.isDestroyed);
		}

		/// <summary>Destroys at once: OnDisable, then OnDestroy for scripts that were awake, then the object equals null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				List<Component> all = new List<Component>();
				go.CollectInChildren(typeof(Component), true, all);
				foreach (Component c in all)
				{
					if (c.enableCalled)
						Disable(c);
				}
				foreach (Component c in all)
				{
					StopAllCoroutinesOf(c);
					if (c.awoken && !c.isDestroyed)
						Messages.Call(c, "OnDestroy");
				}
				foreach (Component c in all)
				{
					c.isDestroyed = true;
					if (c is Transform t)
						t.gameObject.isDestroyed = true;
				}
				go.transform.DetachFromParent();
			}
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the Transform of a GameObject isn't allowed; destroy the GameObject.");
					return;
				}
				if (c.enableCalled)
					Disable(c);
				StopAllCoroutinesOf(c);
				if (c.awoken)
					Messages.Call(c, "OnDestroy");
				c.isDestroyed = true;
				c.gameObject.components.Remove(c);
			}
			else if (obj is ScriptableObject so)
			{
				Messages.Call(so, "OnDisable");
				Messages.Call(so, "OnDestroy");
				so.isDestroyed = true;
			}
			else
			{
				obj.isDestroyed = true;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine);
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		private static void StopAllCoroutinesOf(Component owner)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (ReferenceEquals(c.owner, owner))
					Finish(c);
			}
		}

		private static void Finish(Coroutine c)
		{
			c.finished = true;
			coroutines.Remove(c);
		}

		/// <summary>Resumes at once the routines that waited for the one that just ended.</summary>
		private static void ResumeWaiters(Coroutine ended)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.waitingOn == ended && !c.finished)
					Step(c);
			}
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.finished || c.atEndOfFrame != endOfFrame)
					continue;
				if (!endOfFrame && c.lastStepFrame == Time.frameCount)
					continue;
				if (c.ready != null && !c.ready())
					continue;
				Step(c);
			}
		}

		/// <summary>Runs the routine up to its next yield and notes what it waits for.</summary>
		private static void Step(Coroutine c)
		{
			c.lastStepFrame = Time.frameCount;
			c.ready = null;
			c.waitingOn = null;
			c.atEndOfFrame = false;
			while (!c.finished)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						Finish(c);
						ResumeWaiters(c);
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				if (current is Coroutine other)
				{
					if (other.finished)
						continue;
					c.waitingOn = other;
					c.ready = () => other.finished;
				}
				else if (current is WaitForSeconds wait)
				{
					float until = Time.time + wait.seconds;
					c.ready = () => Time.time >= until;
				}
				else if (current is WaitForEndOfFrame)
				{
					c.atEndOfFrame = true;
				}
				return;
			}
		}
	}
}
