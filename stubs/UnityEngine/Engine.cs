// Stand-in for the Unity player loop (UnityEngine): the scene's objects, lifecycle messages
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutines and the frame loop. The
// host program drives it through the public members of Engine; the scripts only see Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances the clock by exactly this step, unlike Unity, whose deltaTime
		/// follows the real time each frame took, so timings here are exact multiples of 1/60 s.
		/// </summary>
		public const float FrameTime = 1f / 60f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static bool loading;
		internal static int frameCount;

		/// <summary>Errors and exceptions logged since the last Reset, as Unity's console would show them.</summary>
		public static readonly List<string> Errors = new List<string>();

		/// <summary>Unloads the scene, as loading another one would, and puts time, input and the screen back.</summary>
		public static void Reset()
		{
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			Errors.Clear();
			frameCount = 0;
			Time.Reset();
			Input.SetMouse("up", 0, 0);
			Input.EndFrame();
			Screen.SetResolution(1080, 1920, true);
			Screen.orientation = ScreenOrientation.Portrait;
			Resources.Clear();
			PlayerPrefs.Unload();
			DG.Tweening.DOTween.Clear();
		}

		/// <summary>While a scene loads, objects are built and filled in without lifecycle messages.</summary>
		public static void BeginLoad() => loading = true;

		/// <summary>Ends the load: Awake and OnEnable reach every active object in the order it was made.</summary>
		public static void EndLoad()
		{
			loading = false;
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
				if (go.activeInHierarchy) Propagate(go, true);
		}

		/// <summary>One frame of 1/60 s: Start where due, Update, tweens, then coroutines.</summary>
		public static void Frame()
		{
			frameCount++;
			Time.Advance(FrameTime);
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb.alive && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
			// This loop sends no FixedUpdate or LateUpdate, unlike Unity's player loop, which
			// calls both every frame; only Start and Update reach the scripts here.
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb.alive && mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
			DG.Tweening.DOTween.Tick(FrameTime * Time.timeScale, FrameTime);
			foreach (Coroutine co in coroutines.ToList())
				if (!co.done && co.startFrame != frameCount && co.ready()) Advance(co);
			coroutines.RemoveAll(c => c.done);
			Input.EndFrame();
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		/// <summary>Every live component of the type on the scene's objects, active or not, in creation order.</summary>
		public static IEnumerable<Component> SceneComponents(Type type) =>
			objects.Where(o => o.alive).SelectMany(o => o.components).Where(c => type.IsInstanceOfType(c) && c.alive);

		internal static void Created(GameObject go) => objects.Add(go);

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			if (!loading && c.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
			if (mb.enabled && mb.alive && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (loading || go.activeInHierarchy == wasActive) return;
			Propagate(go, !wasActive);
		}

		/// <summary>Sends the messages of an activation change to the object and its children it reaches.</summary>
		static void Propagate(GameObject go, bool on, bool root = true)
		{
			if (on ? !go.activeInHierarchy : !root && !go.activeSelfFlag) return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (on && go.activeInHierarchy) Wake(mb);
				else if (!on)
				{
					StopCoroutines(mb);
					if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToList()) Propagate(child.gameObject, on, false);
		}

		internal static void Destroy(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) { go.activeSelfFlag = false; Propagate(go, false); }
				go.transform.parentTransform?.children.Remove(go.transform);
				go.transform.parentTransform = null;
				MarkDestroyed(go);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb);
					if (mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) Send(mb, "OnDisable");
					if (mb.awoken) Send(mb, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				if (mb.awoken) Send(mb, "OnDestroy");
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			objects.Remove(go);
			foreach (Transform child in go.transform.children.ToList()) MarkDestroyed(child.gameObject);
		}

		/// <summary>Takes an object out of the scene, as a prefab asset: it gets no messages until copied.</summary>
		internal static void MakePrefab(GameObject go)
		{
			go.inScene = false;
			objects.Remove(go);
			foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
		}

		/// <summary>A deep copy whose references into the original point into the copy instead.</summary>
		internal static Object Instantiate(Object original)
		{
			if (original is Component comp)
			{
				var copyObject = (GameObject)Instantiate(comp.gameObject);
				return copyObject.components[comp.gameObject.components.IndexOf(comp)];
			}
			if (!(original is GameObject source))
			{
				Object plain = original.ShallowCopy();
				plain.destroyed = false;
				return plain;
			}
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			foreach (Object o in map.Values.ToList())
				if (o is Component c && !(c is Transform)) FixReferences(c, map);
			if (!loading && copy.activeInHierarchy) Propagate(copy, true);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var t = new RectTransform { localPosition = source.transform.localPosition, localRotation = source.transform.localRotation, localScale = source.transform.localScale };
			var go = new GameObject(t, source.name) { layer = source.layer, tag = source.tag, activeSelfFlag = source.activeSelfFlag };
			map[source] = go;
			map[source.transform] = t;
			t.parentTransform = parent;
			parent?.children.Add(t);
			objects.Add(go);
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				// The shallow copy carries over every field, private and non-serialized ones too,
				// unlike Unity, which clones only serialized fields and leaves the rest at their
				// initial values.
				var cc = (Component)c.ShallowCopy();
				cc.gameObject = go;
				go.components.Add(cc);
				map[c] = cc;
				if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; behaviours.Add(mb); }
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, t, map);
			return go;
		}

		static void FixReferences(Component c, Dictionary<Object, Object> map)
		{
			for (Type type = c.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
					else if (value is Array array)
					{
						var copy = (Array)array.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
						f.SetValue(c, copy);
					}
					else if (value is IList list && f.FieldType.IsGenericType)
					{
						var copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
						f.SetValue(c, copy);
					}
				}
			}
		}

		/// <summary>Calls a script's message by name, private or public, as Unity does; exceptions are logged.</summary>
		public static object Send(MonoBehaviour mb, string method, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), method, args.Length);
			if (m == null) return null;
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator) && (method == "Start" || method == "OnEnable"))
					mb.StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
				if (m != null) return m;
			}
			return null;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, startFrame = frameCount };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == owner) co.done = true;
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e) { Debug.LogException(e); co.done = true; return; }
			co.ready = WaitFor(co.routine.Current, co.owner);
		}

		static Func<bool> WaitFor(object current, MonoBehaviour owner)
		{
			switch (current)
			{
				case WaitForSeconds ws:
					double end = Time.scaledClock + ws.seconds - 1e-6;
					return () => Time.scaledClock >= end;
				case CustomYieldInstruction custom:
					return () => !custom.keepWaiting;
				case Coroutine co:
					return () => co.done;
				case IEnumerator nested:
					Coroutine inner = StartCoroutine(owner, nested);
					return () => inner == null || inner.done;
				default:
					return () => true;
			}
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int startFrame;
		internal Func<bool> ready = () => true;
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double until;
		public WaitForSecondsRealtime(float seconds) { until = Time.unscaledClock + seconds - 1e-6; }
		public override bool keepWaiting => Time.unscaledClock < until;
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}
}
