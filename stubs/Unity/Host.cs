// Stand-in for the Unity engine (UnityEngine): the player loop. Host is not Unity API; it is the
// one entry the host program (example/) uses to register scenes and prefabs, set the paths, step
// frames, feed input and list the active objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameSeconds = 1f / 30f;

		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static List<AsyncOperation> s_Loading = new List<AsyncOperation>();
		internal static bool s_Building;
		internal static bool s_BuildingPrefab;

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		static List<Invocation> s_Invokes = new List<Invocation>();
		static List<Object> s_DestroyQueue = new List<Object>();
		static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
		static Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static string s_PendingScene;
		static HashSet<long> s_Overlaps = new HashSet<long>();

		/// <summary>Where Debug.Log lines go.</summary>
		public static Action<string> Log = Console.WriteLine;

		public static string SceneName { get; private set; }
		public static bool QuitRequested { get; internal set; }
		internal static string ResourcesPath { get; set; }
		public static IList<GameObject> Objects { get { return s_Objects.AsReadOnly(); } }

		public static void SetPaths(string persistentDataPath, string streamingAssetsPath, string resourcesPath)
		{
			System.IO.Directory.CreateDirectory(persistentDataPath);
			Application.s_PersistentDataPath = persistentDataPath;
			Application.s_StreamingAssetsPath = streamingAssetsPath;
			ResourcesPath = resourcesPath;
			PlayerPrefs.Load();
		}

		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

		public static void RegisterPrefab(string name, Func<GameObject> build) { s_PrefabBuilders[name] = build; }

		/// <summary>Drops every object, timer and prefab and resets time, for a fresh start in one process.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) Kill(go);
			s_Objects.Clear();
			s_Coroutines.Clear();
			s_Loading.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_Prefabs.Clear();
			s_Overlaps.Clear();
			s_PendingScene = null;
			SceneName = null;
			QuitRequested = false;
			Time.Reset();
			Input.Clear();
			AudioListener.pause = false;
			AudioListener.volume = 1f;
		}

		public static void LoadScene(string name)
		{
			s_PendingScene = name;
			SwitchScene();
		}

		internal static void RequestScene(string name) { s_PendingScene = name; }

		/// <summary>Builds a prefab once (for Resources.Load) or anew (for an asset bundle); null when none has the name.</summary>
		internal static GameObject Prefab(string name, bool fresh)
		{
			GameObject prefab;
			if (!fresh && s_Prefabs.TryGetValue(name, out prefab) && prefab) return prefab;
			Func<GameObject> build;
			if (!s_PrefabBuilders.TryGetValue(name, out build)) return null;
			bool was = s_BuildingPrefab;
			s_BuildingPrefab = true;
			try { prefab = build(); }
			finally { s_BuildingPrefab = was; }
			prefab.name = name;
			if (!fresh) s_Prefabs[name] = prefab;
			return prefab;
		}

		/// <summary>Runs one frame: physics, Start, Update, Invoke, coroutines, then destruction and scene switch.</summary>
		public static void Step()
		{
			Time.Advance();
			if (Time.timeScale > 0f) PhysicsStep(Time.deltaTime);

			List<MonoBehaviour> behaviours = Running();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.m_Started && Runs(mb))
				{
					mb.m_Started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.m_Started && Runs(mb)) Call(mb, "Update");
			}

			foreach (Invocation inv in s_Invokes.FindAll(i => i.time <= Time.time))
			{
				if (!s_Invokes.Remove(inv)) continue;
				if (!inv.target.m_Destroyed) Call(inv.target, inv.method);
			}

			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (!s_Coroutines.Contains(co)) continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
				{
					s_Coroutines.Remove(co);
					continue;
				}
				if (co.CanResume && !StepCoroutine(co)) s_Coroutines.Remove(co);
			}

			s_Loading.RemoveAll(op => !op.Tick());
			foreach (Object o in s_DestroyQueue.ToArray()) DestroyNow(o);
			s_DestroyQueue.Clear();
			Input.Clear();
			if (s_PendingScene != null) SwitchScene();
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.enabled && mb.m_Awoken && mb.gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) list.Add(mb);
				}
			}
			return list;
		}

		static void SwitchScene()
		{
			string name = s_PendingScene;
			s_PendingScene = null;
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!KeptOnLoad(go)) Kill(go);
			}
			s_Coroutines.RemoveAll(c => c.m_Owner.m_Destroyed);
			s_Loading.Clear();
			s_Invokes.RemoveAll(i => i.target.m_Destroyed);
			s_Overlaps.Clear();
			Action build;
			if (!s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene " + name + " is not registered");
				return;
			}
			Time.LevelLoaded();
			SceneName = name;
			Log("[scene] " + name);
			List<GameObject> before = new List<GameObject>(s_Objects);
			s_Building = true;
			try { build(); }
			finally { s_Building = false; }
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!before.Contains(go) && go.activeInHierarchy) AwakeObject(go);
			}
		}

		static bool KeptOnLoad(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.m_Parent)
			{
				if (t.gameObject.m_KeepOnLoad) return true;
			}
			return false;
		}

		internal static void Register(GameObject go)
		{
			if (!go.m_IsPrefab) s_Objects.Add(go);
		}

		internal static void AwakeHierarchy(GameObject go)
		{
			if (!go.m_Active) return;
			AwakeObject(go);
			foreach (Transform child in go.transform.m_Children.ToArray()) AwakeHierarchy(child.gameObject);
		}

		static void AwakeObject(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!c.m_Awoken) AwakeComponent(c);
			}
		}

		internal static void AwakeComponent(Component c)
		{
			c.m_Awoken = true;
			if (c is MonoBehaviour) Call((MonoBehaviour)c, "Awake");
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			s_Invokes.Add(new Invocation { target = target, method = method, time = Time.time + Math.Max(delay, 0f) });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_Invokes.RemoveAll(i => i.target == (object)target && i.method == method);
		}

		internal static bool StepCoroutine(Coroutine co)
		{
			try
			{
				return co.Step();
			}
			catch (Exception ex)
			{
				co.m_Done = true;
				LogException(ex);
				return false;
			}
		}

		internal static void DestroyLater(Object obj)
		{
			if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				Kill(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				c.m_Destroyed = true;
				c.gameObject.m_Components.Remove(c);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void Kill(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			s_Objects.Remove(go);
			foreach (Transform child in go.transform.m_Children.ToArray()) Kill(child.gameObject);
		}

		#region messages

		static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		static void Call(MonoBehaviour target, string name)
		{
			Invoke(target, FindMethod(target.GetType(), name), null);
		}

		static void Invoke(MonoBehaviour target, MethodInfo method, object value)
		{
			if (method == null) return;
			try
			{
				ParameterInfo[] ps = method.GetParameters();
				object[] args = new object[ps.Length];
				if (ps.Length == 1) args[0] = Convert(value, ps[0].ParameterType);
				method.Invoke(target, args);
			}
			catch (TargetInvocationException ex)
			{
				LogException(ex.InnerException ?? ex);
			}
			catch (Exception ex)
			{
				LogException(ex);
			}
		}

		static object Convert(object value, Type type)
		{
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			if (value is IConvertible && (type.IsPrimitive || type.IsEnum)) return System.Convert.ChangeType(value, type.IsEnum ? Enum.GetUnderlyingType(type) : type);
			return value;
		}

		/// <summary>Calls the method on every MonoBehaviour of the object that has it; false when none has.</summary>
		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), name);
				if (m == null) continue;
				received = true;
				Invoke(mb, m, value);
			}
			return received;
		}

		internal static void LogException(Exception ex)
		{
			Log(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
		}

		#endregion

		#region instantiate

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool was = s_BuildingPrefab;
			s_BuildingPrefab = false;
			GameObject copy;
			try { copy = CloneTree(original, map); }
			finally { s_BuildingPrefab = was; }
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			}
			if (copy.activeInHierarchy) AwakeHierarchy(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			dst.m_Active = src.m_Active;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localScale = src.transform.localScale;
			dst.transform.localEulerAngles = src.transform.localEulerAngles;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = dst;
				dst.m_Components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject nchild = CloneTree(child.gameObject, map);
				nchild.transform.m_Parent = dst.transform;
				dst.transform.m_Children.Add(nchild.transform);
			}
			return dst;
		}

		static readonly object Skip = new object();

		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = CopyValue(f.GetValue(src), map);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object)
			{
				object mapped;
				return map.TryGetValue(v, out mapped) ? mapped : v;
			}
			Type type = v.GetType();
			if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return v;
			if (type.IsArray)
			{
				Array a = (Array)v;
				Array na = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), map);
					if (e != Skip) na.SetValue(e, i);
				}
				return na;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v)
				{
					object ne = CopyValue(e, map);
					if (ne != Skip) list.Add(ne);
				}
				return list;
			}
			if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(v, copy, type, map);
				return copy;
			}
			return Skip;
		}

		#endregion

		#region physics

		static void PhysicsStep(float dt)
		{
			// FixedUpdate runs exactly once per Step, whereas Unity runs it on a fixed timestep,
			// zero or more times per frame.
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.m_Started && Runs(mb)) Call(mb, "FixedUpdate");
			}
			// Bodies move and colliders are gathered in one pass; bounds are read only after every move.
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					Rigidbody rb = c as Rigidbody;
					// Position changes only by velocity times dt here, and overlapping bodies are
					// never pushed apart as they are by Unity's physics solver.
					if (rb != null && !rb.m_Destroyed) go.transform.position = go.transform.position + rb.velocity * dt;
					Collider col = c as Collider;
					if (col != null && col.enabled && !col.m_Destroyed) colliders.Add(col);
				}
			}
			HashSet<long> now = new HashSet<long>();
			List<Collider[]> entered = new List<Collider[]>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider a = colliders[i];
				Rigidbody ra = a.attachedRigidbody;
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider b = colliders[j];
					// Pairs where neither collider is a trigger are skipped, so OnCollisionEnter
					// is never sent, unlike Unity, which sends it for such contacts when a
					// rigidbody is involved.
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody rb = b.attachedRigidbody;
					if (ra == null && rb == null) continue;
					if (ra != null && ra == rb) continue;
					if (!a.Overlaps(b)) continue;
					long key = ((long)a.GetHashCode() << 32) ^ (uint)b.GetHashCode();
					now.Add(key);
					// Only OnTriggerEnter is sent, once when a pair starts to overlap; Unity also
					// sends OnTriggerStay on each physics step and OnTriggerExit when the
					// colliders part.
					if (!s_Overlaps.Contains(key)) entered.Add(new Collider[] { a, b });
				}
			}
			s_Overlaps = now;
			foreach (Collider[] pair in entered)
			{
				if (!pair[0].m_Destroyed && pair[0].gameObject.activeInHierarchy) Deliver(pair[0].gameObject, "OnTriggerEnter", pair[1]);
				if (!pair[1].m_Destroyed && pair[1].gameObject.activeInHierarchy) Deliver(pair[1].gameObject, "OnTriggerEnter", pair[0]);
			}
		}

		#endregion
	}
}
