// Plain stand-in of the Unity engine's runtime services (time, input, prefs, application, log, screen, camera), written for these scripts.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float deltaTime { get { return Engine.FrameTime; } }
		/// <summary>
		/// Equals the frame time in this stub, unlike Unity, where the fixed step is its own
		/// setting with a default of 0.02 seconds.
		/// </summary>
		public static float fixedDeltaTime { get { return Engine.FrameTime; } }
		/// <summary>
		/// This is the same as time here, unlike Unity, where it counts real seconds and ignores
		/// the time scale.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum KeyCode
	{
		None,
		Return,
		Escape,
		Space,
		Menu
	}

	public static class Input
	{
		internal static Touch[] s_touches = new Touch[0];
		internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		internal static Vector3 s_mousePosition;

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static Vector3 mousePosition { get { return s_mousePosition; } }

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keys.Contains(key);
		}

		//the mouse follows the first touch, as on a device
		public static bool GetMouseButton(int button)
		{
			// The button argument is ignored in this stub, so every button reads the first touch,
			// while Unity reports each mouse button on its own.
			return s_touches.Length > 0 && s_touches[0].phase != TouchPhase.Ended && s_touches[0].phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_touches.Length > 0 && s_touches[0].phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_touches.Length > 0 && s_touches[0].phase == TouchPhase.Ended;
		}
	}

	//kept in a file of "key=value" lines, written on every change
	public static class PlayerPrefs
	{
		static Dictionary<string, int> s_ints = new Dictionary<string, int>();
		static string s_path;

		internal static void Open(string path)
		{
			s_path = path;
			s_ints.Clear();
			if (path != null && File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int eq = line.LastIndexOf('=');
					if (eq > 0)
					{
						s_ints[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
					}
				}
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return s_ints.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			s_ints[key] = value;
			Save();
		}

		public static void Save()
		{
			if (s_path != null)
			{
				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, int> pair in s_ints)
				{
					lines.Add(pair.Key + "=" + pair.Value);
				}
				File.WriteAllLines(s_path, lines);
			}
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		LinuxPlayer
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		/// <summary>
		/// This is a fixed path in this stub, unlike Unity, where the data folder depends on the
		/// platform and the install location.
		/// </summary>
		public static string dataPath { get { return "/app/Data"; } }

		public static void Quit()
		{
			Engine.Quit();
		}

		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Engine.ErrorCount++;
			Engine.Log("ERROR " + message);
		}

		public static void LogException(Exception e)
		{
			Engine.LogException(e);
		}
	}

	public static class Screen
	{
		public static int width { get { return Engine.ScreenWidth; } }
		public static int height { get { return Engine.ScreenHeight; } }
	}

	//looks along its transform's forward; perspective by fieldOfView or orthographic by orthographicSize
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Live<Camera>())
				{
					if (c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int GetScreenWidth() { return Screen.width; }
		public int GetScreenHeight() { return Screen.height; }

		//half height of the view at the given depth
		float HalfHeight(float depth)
		{
			return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(local.z);
			return new Vector3(0.5f + local.x / (2f * h * aspect), 0.5f + local.y / (2f * h), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(s));
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic)
			{
				return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, 0f)), transform.forward);
			}
			return new Ray(transform.position, ViewportToWorldPoint(new Vector3(v.x, v.y, 1f)) - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			return ViewportPointToRay(ScreenToViewportPoint(s));
		}
	}
}
