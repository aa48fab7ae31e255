// Stand-in for the Unity engine (UnityEngine): time, input, screen and camera, application and
// scene loading, PlayerPrefs, logging and audio (state only, no sound).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float s_LevelLoadTime;

		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }

		internal static void Advance()
		{
			unscaledDeltaTime = Host.FrameSeconds;
			deltaTime = Host.FrameSeconds * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = time; }

		internal static void Reset()
		{
			timeScale = 1f;
			time = 0f;
			s_LevelLoadTime = 0f;
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static List<Touch> s_Touches = new List<Touch>();
		static bool s_MouseDown;
		static bool s_MouseUp;
		static bool s_Escape;

		public static int touchCount { get { return s_Touches.Count; } }
		public static Vector3 mousePosition { get; private set; }

		public static Touch GetTouch(int index) { return s_Touches[index]; }
		/// <summary>
		/// Only the left button (0) is ever reported and any other button reads false, unlike
		/// Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && s_Escape; }

		/// <summary>Host: one finger at a screen position in this frame's phase.</summary>
		public static void FeedTouch(Vector2 screenPosition, TouchPhase phase)
		{
			s_Touches.Add(new Touch { position = screenPosition, phase = phase });
		}

		/// <summary>Host: the mouse at a screen position, pressed or released in this frame.</summary>
		public static void FeedMouse(Vector2 screenPosition, bool down, bool up)
		{
			mousePosition = screenPosition;
			s_MouseDown = down;
			s_MouseUp = up;
		}

		public static void FeedEscape() { s_Escape = true; }

		internal static void Clear()
		{
			s_Touches.Clear();
			s_MouseDown = false;
			s_MouseUp = false;
			s_Escape = false;
		}
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;

		/// <summary>Orthographic: the screen's height spans 2 × orthographicSize world units around the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = 2f * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			// The input z is ignored, the result's z is always 0 and camera rotation is not
			// applied; Unity places the point at the input z distance in front of the camera.
			return new Vector3(c.x + (position.x - Screen.width / 2f) * unit, c.y + (position.y - Screen.height / 2f) * unit, 0f);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		IPhonePlayer = 8,
		Android = 11
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string m_Scene;
		float m_Progress;
		bool m_Done;

		public bool allowSceneActivation = true;
		public float progress { get { return m_Progress; } }

		internal override bool Ready { get { return m_Done; } }

		/// <summary>Called each frame by its loader: climbs to 0.9, then switches once activation is allowed.</summary>
		internal bool Tick()
		{
			if (m_Progress < 0.9f) m_Progress = Math.Min(0.9f, m_Progress + 0.15f);
			else if (allowSceneActivation)
			{
				m_Progress = 1f;
				m_Done = true;
				if (m_Scene != null) Host.RequestScene(m_Scene);
			}
			return !m_Done;
		}
	}

	public static class Application
	{
		internal static string s_PersistentDataPath = string.Empty;
		internal static string s_StreamingAssetsPath = string.Empty;

		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static int targetFrameRate;
		public static string persistentDataPath { get { return s_PersistentDataPath; } }
		public static string streamingAssetsPath { get { return s_StreamingAssetsPath; } }

		public static void Quit()
		{
			PlayerPrefs.Save();
			Host.QuitRequested = true;
		}

		/// <summary>
		/// Only logs the URL; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[open url] " + url); }

		public static void LoadLevel(string name) { Host.RequestScene(name); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Scene = name;
			Host.s_Loading.Add(op);
			return op;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			s_Values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return s_Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int i;
			// Ints are kept as text, so a key written with SetString that holds digits reads back
			// as a number here. Unity keeps the types apart and returns the default.
			return s_Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
		}

		public static void SetString(string key, string value) { s_Values[key] = value; }
		public static void SetInt(string key, int value) { s_Values[key] = value.ToString(); }

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
		}
	}

	public static class SystemInfo
	{
		/// <summary>One identifier per data folder, as a phone keeps one per install.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(path).Trim();
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Log(message == null ? "Null" : message.ToString()); }
		internal static void LogError(object message) { Host.Log("[error] " + message); }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;

		public void Play() { }
		public void Stop() { }
		public void Pause() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1f;
	}
}
