// The host's part: does what the Unity player does for the game's scripts. It sets the paths,
// registers the scenes and prefabs, loads LoginScene, runs frames of 1/30 s and takes typed
// commands on standard input (see README), printing the log, scene switches and `show`.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	/// <summary>Real time given to each frame, so the socket callbacks land.</summary>
	public static int FrameSleepMilliseconds = 4;

	public static void Main(string[] args)
	{
		string repo = RepositoryRoot();
		string data = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(repo, ".data", "player");
		Start(repo, data);
		Console.WriteLine("data folder " + data + "; commands: tap NAME, touch X Y, hold X Y SECONDS, swipe X1 Y1 X2 Y2, wait SECONDS, show [NAME], key escape, quit");
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			string result = Command(line);
			if (result == null) break;
			if (result.Length > 0) Console.Write(result);
		}
		PlayerPrefs.Save();
	}

	/// <summary>Sets the paths, registers the scenes and prefabs and loads LoginScene.</summary>
	public static void Start(string repo, string dataFolder)
	{
		// The scripts' socket callbacks block pool threads while they wait on the next request.
		ThreadPool.SetMinThreads(32, 32);
		Host.Reset();
		DataManager.IsDebugMode = Environment.GetEnvironmentVariable("GAME_DEBUG") == "1";
		Host.SetPaths(dataFolder, Path.Combine(repo, "src", "StreamingAssets"), Path.Combine(repo, "src", "Resources"));
		Prefabs.Register();
		Scenes.Register();
		Host.LoadScene("LoginScene");
		Frames(3);
	}

	public static string RepositoryRoot()
	{
		for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources"))) return dir.FullName;
		}
		return Directory.GetCurrentDirectory();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count && !Host.QuitRequested; i++)
		{
			Host.Step();
			Thread.Sleep(FrameSleepMilliseconds);
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>UI pixels from the screen centre to screen pixels from its lower left corner.</summary>
	static Vector2 ScreenPoint(float x, float y) { return new Vector2(x + Screen.width / 2f, y + Screen.height / 2f); }

	/// <summary>Runs one typed command; null when the program should end, else what it prints.</summary>
	public static string Command(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "quit":
				return null;
			case "tap":
				GameObject target = GameObject.Find(line.Trim().Substring(4).Trim());
				if (target == null) return "no active object " + line.Trim().Substring(4).Trim() + "\n";
				target.SendMessage("OnClick");
				Frames(2);
				break;
			case "touch":
				Hold(ScreenPoint(F(w[1]), F(w[2])), 0);
				break;
			case "hold":
				Hold(ScreenPoint(F(w[1]), F(w[2])), F(w[3]));
				break;
			case "swipe":
				Swipe(ScreenPoint(F(w[1]), F(w[2])), ScreenPoint(F(w[3]), F(w[4])));
				break;
			case "wait":
				Frames((int)Math.Round(F(w[1]) / Host.FrameSeconds));
				break;
			case "key":
				Input.FeedEscape();
				Frames(1);
				break;
			case "show":
				return Show(w.Length > 1 ? line.Trim().Substring(5).Trim() : null);
			default:
				return "unknown command " + w[0] + "\n";
		}
		return string.Empty;
	}

	/// <summary>A finger (and the mouse) pressed at a point for some seconds, then lifted.</summary>
	static void Hold(Vector2 p, float seconds)
	{
		Input.FeedTouch(p, TouchPhase.Began);
		Input.FeedMouse(p, true, false);
		Frames(1);
		int frames = (int)Math.Round(seconds / Host.FrameSeconds);
		for (int i = 0; i < frames; i++)
		{
			Input.FeedTouch(p, TouchPhase.Stationary);
			Input.FeedMouse(p, false, false);
			Frames(1);
		}
		Input.FeedTouch(p, TouchPhase.Ended);
		Input.FeedMouse(p, false, true);
		Frames(2);
	}

	/// <summary>A mouse drag from one point to another over a third of a second.</summary>
	static void Swipe(Vector2 from, Vector2 to)
	{
		const int steps = 10;
		for (int i = 0; i <= steps; i++)
		{
			Vector2 p = new Vector2(from.x + (to.x - from.x) * i / steps, from.y + (to.y - from.y) * i / steps);
			Input.FeedMouse(p, i == 0, false);
			Frames(1);
		}
		Input.FeedMouse(to, false, true);
		Frames(2);
	}

	/// <summary>Every active object under NAME (all when none), with its label text, sprite, texture and alpha.</summary>
	public static string Show(string name)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("[" + Host.SceneName + "]\n");
		foreach (GameObject go in Host.Objects)
		{
			if (!go.activeInHierarchy || go.transform.parent != null) continue;
			if (name == null) Describe(go, 0, sb);
			else Find(go, name, sb);
		}
		return sb.ToString();
	}

	static void Find(GameObject go, string name, StringBuilder sb)
	{
		if (go.name == name)
		{
			Describe(go, 0, sb);
			return;
		}
		foreach (Transform child in go.transform)
		{
			if (child.gameObject.activeSelf) Find(child.gameObject, name, sb);
		}
	}

	static void Describe(GameObject go, int depth, StringBuilder sb)
	{
		sb.Append(new string(' ', depth * 2)).Append(go.name);
		UILabel label = go.GetComponent<UILabel>();
		if (label != null) sb.Append(" text=\"").Append(label.text.Replace("\n", "\\n")).Append('"').Append(label.enabled ? string.Empty : " (hidden)");
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null) sb.Append(" sprite=").Append(sprite.spriteName).Append(sprite.enabled ? string.Empty : " (hidden)");
		UITexture texture = go.GetComponent<UITexture>();
		if (texture != null) sb.Append(" texture=").Append(texture.mainTexture != null ? texture.mainTexture.name : "none").Append(texture.enabled ? string.Empty : " (hidden)");
		UI2DSprite sprite2D = go.GetComponent<UI2DSprite>();
		if (sprite2D != null && sprite2D.sprite2D != null) sb.Append(" sprite=").Append(sprite2D.sprite2D.name);
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null && widget.alpha != 1f) sb.Append(" alpha=").Append(widget.alpha.ToString("0.00", CultureInfo.InvariantCulture));
		LoadingBarController bar = go.GetComponent<LoadingBarController>();
		if (bar != null) sb.Append(" progress=").Append(bar.LoadingProgress);
		Vector3 p = go.transform.position / Build.PixelToWorld;
		sb.Append(" at ").Append(((int)Math.Round(p.x)).ToString()).Append(',').Append(((int)Math.Round(p.y)).ToString()).Append('\n');
		foreach (Transform child in go.transform)
		{
			if (child.gameObject.activeSelf) Describe(child.gameObject, depth + 1, sb);
		}
	}
}
