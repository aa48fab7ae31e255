// Helpers for the tests: the server stand-in in this process and the example host's scenes, run
// frame by frame as a player would.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	static GameServer s_Server;

	/// <summary>The player's data folder; one path for all tests, emptied by Start(fresh).</summary>
	public static readonly string PlayerData = Path.Combine(Path.GetTempPath(), "game-tests", "player");
	public static readonly string ServerData = Path.Combine(Path.GetTempPath(), "game-tests", "server");

	/// <summary>Starts the server stand-in on port 80, with its state kept unless fresh.</summary>
	public static void StartServer(bool fresh, string appver = null)
	{
		StopServer();
		if (fresh && Directory.Exists(ServerData)) Directory.Delete(ServerData, true);
		using (System.Net.Sockets.TcpClient probe = new System.Net.Sockets.TcpClient())
		{
			try { probe.Connect("127.0.0.1", 80); }
			catch (System.Net.Sockets.SocketException) { probe.Close(); }
			if (probe.Connected) throw new InvalidOperationException("another program holds port 80");
		}
		s_Server = new GameServer(ServerData, 80, appver);
		s_Server.Start();
	}

	/// <summary>The server stand-in's saved state: its accounts and scores.</summary>
	public static System.Text.Json.Nodes.JsonNode ServerState()
	{
		return System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(ServerData, "state.json")));
	}

	/// <summary>Stops the server, changes its saved state and starts it again on that state.</summary>
	public static void EditServerState(Action<System.Text.Json.Nodes.JsonNode> change)
	{
		StopServer();
		System.Text.Json.Nodes.JsonNode state = ServerState();
		change(state);
		File.WriteAllText(Path.Combine(ServerData, "state.json"), state.ToJsonString());
		StartServer(false);
	}

	public static void StopServer()
	{
		if (s_Server != null) s_Server.Stop();
		s_Server = null;
	}

	/// <summary>Starts the game as the host does, with an empty data folder when fresh.</summary>
	public static void Start(bool fresh)
	{
		if (fresh && Directory.Exists(PlayerData)) Directory.Delete(PlayerData, true);
		Program.FrameSleepMilliseconds = 1;
		Program.Start(Program.RepositoryRoot(), PlayerData);
	}

	/// <summary>Runs frames until the condition holds; false when it has not after the seconds of game time and of real time.</summary>
	public static bool Until(Func<bool> condition, float seconds = 20)
	{
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < seconds * 30 || watch.Elapsed.TotalSeconds < seconds; i++)
		{
			if (condition()) return true;
			Program.Frames(1);
		}
		return condition();
	}

	public static void Do(string command)
	{
		string result = Program.Command(command);
		Assert.True(result == string.Empty, command + ": " + result);
	}

	public static GameObject Find(string name) { return GameObject.Find(name); }

	/// <summary>The components T of every object in the scene, in the order the objects were made.</summary>
	public static T[] All<T>() where T : Component
	{
		return Host.Objects.Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();
	}

	public static float PlayerX() { return Find("OMIPlayer").transform.position.x / Build.PixelToWorld; }

	/// <summary>Holds the walking strip toward x until the player should stand within the tolerance of it.</summary>
	public static void WalkTo(float x, float tolerance)
	{
		float distance = Math.Abs(x - PlayerX());
		if (distance > tolerance) Do("hold " + (x > PlayerX() ? 300 : -300) + " -700 " + (distance / 576f).ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public static string Text(string name) { return Find(name).GetComponent<UILabel>().text; }

	public static string SpriteName(string name) { return Find(name).GetComponent<UISprite>().spriteName; }

	public static void InScene(string scene, float seconds = 20)
	{
		Assert.True(Until(() => Host.SceneName == scene, seconds), "expected " + scene + ", in " + Host.SceneName);
		Program.Frames(2);
	}

	/// <summary>A new guest from an empty data folder, logged in and in the menu.</summary>
	public static void GuestInMenu(bool freshServer = true)
	{
		if (freshServer || s_Server == null) StartServer(freshServer);
		Start(true);
		Assert.True(Until(() => Find("GuestLoginButton") != null));
		Do("tap GuestLoginButton");
		Do("tap RightButton");
		Do("tap RightButton");
		Do("tap RightButton");
		InScene("MenuScene");
	}

	/// <summary>A new guest's first play: the story, the tips skipped, the loading screen, then the round.</summary>
	public static void ToRound()
	{
		GuestInMenu();
		Do("tap PlayButton");
		InScene("TipsScene", 60);
		Do("tap SkipButton");
		InScene("InGameScene");
	}
}
