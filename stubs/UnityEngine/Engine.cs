// Plain stand-in of the Unity host's side (scenes, frames, messages, invokes, coroutines, input feed), written for these scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<Component> s_components = new List<Component>();
		static List<Invocation> s_invokes = new List<Invocation>();
		static List<Coroutine> s_coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, GameObject[]> s_scenes = new Dictionary<string, GameObject[]>();
		static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static string s_pendingLevel;
		static int s_fixedSteps;

		public static float FrameTime = 0.02f;
		public static int ScreenWidth = 960;
		public static int ScreenHeight = 640;
		public static int ErrorCount;
		public static bool HasQuit;
		public static string LoadedScene;
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		public static Action<string> Output = Console.WriteLine;

		public static void Log(string line)
		{
			Output(line);
		}

		//everything back to a new run: live objects dropped without messages, time, input, prefs in memory
		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
			}
			foreach (Component c in s_components)
			{
				c.m_destroyed = true;
			}
			s_objects.Clear();
			s_components.Clear();
			s_invokes.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_scenes.Clear();
			s_pendingLevel = null;
			LoadedScene = null;
			s_fixedSteps = 0;
			Time.time = 0f;
			Time.frameCount = 0;
			Input.s_touches = new Touch[0];
			Input.s_keys.Clear();
			ErrorCount = 0;
			HasQuit = false;
			Platform = RuntimePlatform.LinuxPlayer;
			PlayerPrefs.Open(null);
			Physics.Reset();
			iTween.tweens.Clear();
			NGUITools.soundVolume = 1f;
			Random.seed = 1;
		}

		public static string PrefsPath
		{
			set { PlayerPrefs.Open(value); }
		}

		public static void RegisterScene(string name, params GameObject[] roots)
		{
			s_scenes[name] = roots;
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.transform.m_parent == null)
				{
					DestroyNow(go);
				}
			}
			LoadedScene = name;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			foreach (GameObject root in s_scenes[name])
			{
				CloneTree(root, null, map);
			}
			Finish(map);
		}

		//one frame: starts, fixed step and physics, update, invokes and coroutines, late update, destroys
		public static void Step()
		{
			Time.time += FrameTime;
			Time.frameCount++;
			RunStarts();
			// FixedUpdate, the physics step and WaitForFixedUpdate resumes run exactly once per
			// frame here, one FrameTime apart. Unity runs them on its own fixed timestep, zero or
			// several times per rendered frame.
			Broadcast("FixedUpdate", true);
			Physics.Step();
			s_fixedSteps++;
			RunCoroutines(2);
			RunStarts();
			Broadcast("Update", true);
			RunInvokes();
			RunCoroutines(0);
			Broadcast("LateUpdate", true);
			Input.s_keys.Clear();
			for (int i = 0; i < s_destroys.Count; i++)
			{
				if (s_destroys[i].Value <= Time.time + 0.0001f)
				{
					Object o = s_destroys[i].Key;
					s_destroys.RemoveAt(i--);
					DestroyNow(o);
				}
			}
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				LoadScene(level);
			}
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !HasQuit; i++)
			{
				Step();
			}
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.s_touches = touches;
			if (touches.Length > 0)
			{
				Input.s_mousePosition = touches[0].position;
			}
		}

		public static void PressKey(KeyCode key)
		{
			Input.s_keys.Add(key);
		}

		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", false, paused);
		}

		public static void Quit()
		{
			if (!HasQuit)
			{
				Broadcast("OnApplicationQuit", false);
				foreach (GameObject go in s_objects.ToArray())
				{
					if (go.transform.m_parent == null)
					{
						DestroyNow(go);
					}
				}
				HasQuit = true;
			}
		}

		internal static void LoadLevel(string name)
		{
			s_pendingLevel = name;
		}

		public static List<T> Live<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in s_components)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
			return list;
		}

		//a message to every component of the object that has the method; true when one had it
		public static bool Send(GameObject go, string message, object arg = null)
		{
			bool found = false;
			if (go == null || !go.activeInHierarchy)
			{
				return false;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				found |= Call(c, message, arg);
			}
			return found;
		}

		static void Broadcast(string message, bool update, object arg = null)
		{
			foreach (Component c in s_components.ToArray())
			{
				if (c.m_destroyed || !c.m_awoken || (update && (!c.m_started || !c.m_enabledState)))
				{
					continue;
				}
				Call(c, message, arg);
			}
		}

		static void RunStarts()
		{
			foreach (Component c in s_components.ToArray())
			{
				if (!c.m_started && c.m_enabledState && !c.m_destroyed)
				{
					c.m_started = true;
					Call(c, "Start", null);
				}
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int maxParams)
		{
			string key = type.FullName + ":" + name + ":" + maxParams;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name == name && m.GetParameters().Length <= maxParams && !m.IsGenericMethod && (found == null || m.GetParameters().Length > 0))
					{
						found = m;
					}
				}
			}
			s_methods[key] = found;
			return found;
		}

		static bool Call(Component c, string name, object arg)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 1);
			if (m == null)
			{
				return false;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
			{
				return false;
			}
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator && c is MonoBehaviour)
				{
					StartCoroutine((MonoBehaviour)c, (IEnumerator)result, null);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void LogException(Exception e)
		{
			ErrorCount++;
			string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Output("ERROR " + e.GetType().Name + ": " + e.Message + " " + where);
		}

		//Invoke
		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			s_invokes.Add(new Invocation { target = target, method = method, time = Time.time + time });
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_invokes.ToArray())
			{
				if (inv.time <= Time.time + 0.0001f)
				{
					s_invokes.Remove(inv);
					if (!inv.target.m_destroyed)
					{
						MethodInfo m = FindMethod(inv.target.GetType(), inv.method, 0);
						try
						{
							m.Invoke(inv.target, null);
						}
						catch (TargetInvocationException e)
						{
							Debug.LogException(e.InnerException);
						}
					}
				}
			}
		}

		//Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method)
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (co.owner == owner && (method == null || co.method == method))
				{
					co.done = true;
				}
			}
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
				}
			}
			catch (Exception e)
			{
				co.done = true;
				Debug.LogException(e);
			}
			if (co.done)
			{
				s_coroutines.Remove(co);
				return;
			}
			object y = co.routine.Current;
			co.frame = Time.frameCount;
			co.mode = 0;
			if (y is WaitForSeconds)
			{
				co.mode = 1;
				co.wake = Time.time + ((WaitForSeconds)y).seconds;
			}
			else if (y is WaitForFixedUpdate)
			{
				co.mode = 2;
				co.frame = s_fixedSteps;
			}
			else if (y is Coroutine)
			{
				co.mode = 3;
				co.inner = (Coroutine)y;
			}
		}

		static void RunCoroutines(int phase)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.done || co.owner.m_destroyed)
				{
					s_coroutines.Remove(co);
					continue;
				}
				bool due = phase == 2 ? co.mode == 2 && s_fixedSteps > co.frame
					: (co.mode == 0 && Time.frameCount > co.frame) || (co.mode == 1 && co.wake <= Time.time + 0.0001f) || (co.mode == 3 && co.inner.done);
				if (due)
				{
					Advance(co);
				}
			}
		}

		//Lifecycle
		internal static void Register(Component c)
		{
			c.m_live = true;
			s_components.Add(c);
		}

		//Awake (once) and OnEnable for the object and, when deep, its children, if active in the hierarchy
		internal static void Activate(GameObject go, bool deep)
		{
			if (!go.activeInHierarchy || go.m_destroyed)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				if (!c.m_awoken && !c.m_destroyed)
				{
					c.m_awoken = true;
					Call(c, "Awake", null);
				}
				Refresh(c);
			}
			if (deep)
			{
				foreach (Transform child in go.transform)
				{
					Activate(child.m_go, true);
				}
			}
		}

		//sends OnEnable / OnDisable when the component's running state changes
		internal static void Refresh(Component c)
		{
			Behaviour b = c as Behaviour;
			bool should = c.m_awoken && !c.m_destroyed && c.m_go.activeInHierarchy && (b == null || b.m_enabled);
			if (should != c.m_enabledState)
			{
				c.m_enabledState = should;
				Call(c, should ? "OnEnable" : "OnDisable", null);
			}
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_activeSelf == value)
			{
				return;
			}
			go.m_activeSelf = value;
			if (!go.m_live)
			{
				return;
			}
			if (value)
			{
				Activate(go, true);
			}
			else
			{
				Deactivate(go);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				Refresh(c);
				if (c is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)c, null);
				}
			}
			foreach (Transform child in go.transform)
			{
				Deactivate(child.m_go);
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null))
			{
				s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform)
				{
					DestroyNow(child.m_go);
				}
				foreach (Component c in go.m_components.ToArray())
				{
					DestroyNow(c);
				}
				go.m_destroyed = true;
				s_objects.Remove(go);
				if (go.transform.m_parent != null)
				{
					go.transform.m_parent.m_children.Remove(go.transform);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				comp.m_destroyed = true;
				if (comp.m_enabledState)
				{
					comp.m_enabledState = false;
					Call(comp, "OnDisable", null);
				}
				if (comp.m_awoken)
				{
					Call(comp, "OnDestroy", null);
				}
				if (!(comp is Transform))
				{
					comp.m_go.m_components.Remove(comp);
				}
				s_components.Remove(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		//Instantiate: copies the hierarchy live, then Awake / OnEnable
		internal static Object Instantiate(Object original)
		{
			GameObject src = original as GameObject ?? ((Component)original).m_go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(src, null, map);
			copy.name = src.name + "(Clone)";
			copy.transform.m_localPosition = src.transform.position;
			copy.transform.m_localRotation = src.transform.rotation;
			Finish(map);
			return original is GameObject ? (Object)copy : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_activeSelf = src.m_activeSelf;
			go.m_live = true;
			s_objects.Add(go);
			Transform t = go.transform, st = src.transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			map[src] = go;
			foreach (Component c in src.m_components)
			{
				Component copy = c is Transform ? t : (Component)Activator.CreateInstance(c.GetType(), true);
				if (copy != t)
				{
					copy.m_go = go;
					go.m_components.Add(copy);
				}
				map[c] = copy;
				Register(copy);
			}
			foreach (Transform child in st)
			{
				CloneTree(child.m_go, t, map);
			}
			return go;
		}

		//fills the copies' fields, then wakes every copied object, even one an Awake has moved away
		static void Finish(Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			foreach (Object copy in new List<Object>(map.Values))
			{
				if (copy is GameObject)
				{
					Activate((GameObject)copy, false);
				}
			}
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool stub = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) || (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
					{
						continue;
					}
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, !stub));
				}
			}
			if (src is Behaviour)
			{
				((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
			}
		}

		//serialized arrays, lists and strings are never null, as Unity loads them
		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, bool serialized)
		{
			if (v == null)
			{
				if (serialized && type.IsArray)
				{
					return Array.CreateInstance(type.GetElementType(), 0);
				}
				if (serialized && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					return Activator.CreateInstance(type);
				}
				return serialized && type == typeof(string) ? "" : null;
			}
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (type.IsArray)
			{
				Array src = (Array)v;
				Array arr = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					arr.SetValue(CopyValue(src.GetValue(i), type.GetElementType(), map, false), i);
				}
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
				{
					list.Add(CopyValue(item, type.GetGenericArguments()[0], map, false));
				}
				return list;
			}
			// Any other reference value is returned as is, so the clone shares the instance with
			// its source. Unity copies a serializable class by value and leaves a non-serialized
			// type at its default.
			return v;
		}
	}
}
