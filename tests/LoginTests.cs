// First start, asset check and guest login into the menu, and the rules it rests on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

public class LoginTests
{
	[Fact]
	public void NewGuestLogsInThroughTheBoxesAndLoadsTheServersData()
	{
		Play.StartServer(true);
		// The server's one update bundle is fetched after the local bundle.
		StringWriter served = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured only while the start runs and is restored before any
		// assertion. The served text therefore holds just what was written during start-up,
		// including the server's request line.
		Console.SetOut(served);
		Play.Start(true);
		Assert.True(Play.Until(() => Play.Find("GuestLoginButton") != null));
		Console.SetOut(console);
		Assert.Contains("GET /bundles/update.unity3d", served.ToString());
		Assert.NotNull(Play.Find("FBLoginButton"));
		Assert.Null(Play.Find("LoadingBar"));
		DataManager dm = DataManager.GetInstance();
		// Before any login, the bundles have already produced 12 enemy objects, four bullets and 3
		// tools.
		Assert.Equal(12, dm.m_DictEnemyObjects.Count);
		Assert.Equal(new[] { "bu001", "bu002", "bu003", "bu004" }, dm.m_DictBulletObjects.Keys.OrderBy(k => k));
		Assert.Equal(3, dm.m_DictToolObjects.Count);

		Play.Do("tap GuestLoginButton");
		// The guest flow: Right moves to the second prompt and Left goes back to the first. Right
		// twice reaches the service agreement, and Right once more accepts it and enters the menu.
		Assert.Equal(Localization.Get("GuestLogin1"), Play.Text("MessageLabel"));
		Assert.Equal("UI_login02_guest_en", Play.Find("RightLabel").GetComponent<UITexture>().mainTexture.name);
		Assert.Equal("UI_login02_fb_en", Play.Find("LeftLabel").GetComponent<UITexture>().mainTexture.name);
		Play.Do("tap RightButton");
		Assert.Equal(Localization.Get("GuestLogin2"), Play.Text("MessageLabel"));
		Play.Do("tap LeftButton");
		Assert.Equal(Localization.Get("GuestLogin1"), Play.Text("MessageLabel"));
		Play.Do("tap RightButton");
		Play.Do("tap RightButton");
		Assert.Equal(Localization.Get("ServiceAgreementTitle"), Play.Text("TitleLabel"));
		Play.Do("tap RightButton");
		Play.InScene("MenuScene");

		JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
		Dictionary<string, string[]> byCategory = data["conditions"].AsArray()
			.GroupBy(c => (string)c["category"]).ToDictionary(g => g.Key, g => g.Select(c => (string)c["condition_code"]).ToArray());
		// Category keys are compared sorted, so dictionary order does not matter there. Within a
		// category, the codes must keep the order they have in data.json.
		Assert.Equal(byCategory.Keys.OrderBy(k => k), dm.m_DictConditions.Keys.OrderBy(k => k));
		foreach (string category in byCategory.Keys)
			Assert.Equal(byCategory[category], dm.m_DictConditions[category].Select(c => c.m_strConditionCode));
		// Bullet, tool and effect keys, by contrast, are compared in file order.
		Assert.Equal(data["bullets"].AsArray().Select(b => (string)b["bullet_id"]), dm.m_DictBulletData.Keys);
		Assert.Equal(data["tools"].AsArray().Select(t => (string)t["tool_id"]), dm.m_DictToolData.Keys);
		Assert.Equal(data["effects"].AsArray().Select(e => (string)e["effect_id"]), dm.m_DictEffectData.Keys);
		Assert.Equal(new[] { "ef001", "ef002", "ef003", "ef004" }, dm.m_DictEffectObjects.Keys);

		Assert.Equal("Guest", PlayerPrefs.GetString("LoginRecord"));
		JsonNode account = Play.ServerState()["accounts"][0];
		// The stored device token and credentials must be the ones the server recorded for its
		// first account.
		Assert.Equal(PlayerPrefs.GetString("DeviceToken"), (string)account["device_token"]);
		Assert.Equal((string)account["account"], PlayerPrefs.GetString("Account"));
		Assert.Equal((string)account["password"], PlayerPrefs.GetString("Password"));
	}

	[Fact]
	public void WithoutTheServerARetryBoxWaitsAndRetryGoesOn()
	{
		Play.StopServer();
		Play.Start(true);
		Assert.True(Play.Until(() => Play.Find("PopUpBox(Clone)") != null));
		// With no server, the retry box numbers its step as #02.
		Assert.StartsWith("#02 ", Play.Text("MessageLabel"));
		Play.StartServer(true);
		Play.Do("tap RightButton");
		Assert.True(Play.Until(() => Play.Find("GuestLoginButton") != null));
	}

	[Fact]
	public void AHigherServerVersionAsksForTheUpdateOnly()
	{
		Play.StartServer(true, "1.2.0.0");
		Play.Start(true);
		Assert.True(Play.Until(() => Play.Find("PopUpBox(Clone)") != null));
		Assert.Equal(Localization.Get("NeedUpdateMsg"), Play.Text("MessageLabel"));
		Assert.Null(Play.Find("RightButton"));
		Program.Frames(30);
		// Thirty frames after the update prompt, still nothing has been loaded and no login button
		// has appeared.
		Assert.Empty(DataManager.GetInstance().m_DictEnemyObjects);
		Assert.Null(Play.Find("GuestLoginButton"));
	}

	[Fact]
	public void VersionCheckAsksNoUpdateForALowerOrEqualVersionOrOneOfAnotherLength()
	{
		MethodInfo check = typeof(LoginControl).GetMethod("CheckVersion", BindingFlags.Instance | BindingFlags.NonPublic);
		// Calls the private CheckVersion with the local version first and the candidate second;
		// true means an update is asked for.
		Func<string, bool> needs = v => (bool)check.Invoke(new LoginControl(), new object[] { "1.1.0.0", v });
		Assert.False(needs("1.1.0.0"));
		Assert.False(needs("1.0.9.9"));
		// Equal, lower, and a version with only three parts all ask for no update.
		Assert.False(needs("1.2.0"));
	}

	[Fact]
	public void RetryBoxNumbersTheStepAndMapsSocketCodesAndEmptyText()
	{
		Play.StopServer();
		Play.Start(true);
		LoginControl login = GameObject.Find("UI Root").GetComponent<LoginControl>();
		MethodInfo open = typeof(BaseControl).GetMethod("OpenRetryBox", BindingFlags.Instance | BindingFlags.NonPublic);
		Func<string, string> box = message =>
		{
			open.Invoke(login, new object[] { message, login.transform });
			Program.Frames(1);
			// Opens the box on the login's transform, waits a frame, and reads the label of the
			// last PopUpBox the tag search finds, taken as the newest one.
			return GameObject.FindGameObjectsWithTag("PopUpBox").Last().GetComponentInChildren<UILabel>().text;
		};
		FieldInfo step = typeof(BaseControl).GetField("m_eRetryState", BindingFlags.Instance | BindingFlags.NonPublic);
		// Enum.ToObject sets the private step enum to 3 without naming its type; the prefix then
		// reads #03.
		step.SetValue(login, Enum.ToObject(step.FieldType, 3));
		// Socket code 10051 maps to the connect-failed text. Code 10061 and an empty message map
		// to the unknown-error text, and any other text is shown as it is.
		Assert.Equal("#03 " + Localization.Get("NetworkConnectFailedMsg"), box("10051"));
		Assert.Equal("#03 " + Localization.Get("UnknownErrorMsg"), box("10061"));
		Assert.Equal("#03 " + Localization.Get("UnknownErrorMsg"), box(""));
		Assert.Equal("#03 server says no", box("server says no"));
	}

	/// <summary>A one-shot HTTP peer on a free port: answers each connection with the next reply and records the bodies.</summary>
	static int Peer(Func<int, string[]> answers, List<string> requests)
	{
		// Port 0 lets the system pick a free port. The answers get that port so that a reply, such
		// as a redirect, can point back at this same peer.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Queue<string> replies = new Queue<string>(answers(port));
		new Thread(() =>
		{
			while (replies.Count > 0)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					NetworkStream s = client.GetStream();
					byte[] buffer = new byte[4096];
					// A single read of up to 4096 bytes is taken as the whole request.
					int n = s.Read(buffer, 0, buffer.Length);
					requests.Add(Encoding.UTF8.GetString(buffer, 0, n));
					byte[] reply = Encoding.UTF8.GetBytes(replies.Dequeue());
					s.Write(reply, 0, reply.Length);
					// Closing the send side marks the end of the body for an HTTP/1.0 client. The
					// loop then drains until the client closes, so the connection is not reset
					// under it.
					client.Client.Shutdown(SocketShutdown.Send);
					while (s.Read(buffer, 0, buffer.Length) > 0) { }
				}
			}
			// The listener stops after the last queued reply. The thread is a background one, so
			// it never keeps the test process alive.
			listener.Stop();
		}) { IsBackground = true }.Start();
		return port;
	}

	static Tuple<ApiTaskHelper.API_STATE, string> Post(string url, string body)
	{
		Tuple<ApiTaskHelper.API_STATE, string> result = null;
		SocketConnect.GetInstance().PostData(url, body, "utf-8", (state, text) => result = Tuple.Create(state, text));
		// Polls for at most 200 × 10 ms, about two seconds. The result stays null if no callback
		// came by then, which is why later calls use ?.
		for (int i = 0; i < 200 && result == null; i++) Thread.Sleep(10);
		return result;
	}

	[Fact]
	public void SocketExchangeReturnsTheBodyFailsOnEmptyAndFollowsARedirect()
	{
		List<string> requests = new List<string>();
		int port = Peer(p => new[] { "HTTP/1.0 200 OK\r\nX: y\r\n\r\n {\"status\":\"ok\"} \r\n" }, requests);
		Tuple<ApiTaskHelper.API_STATE, string> ok = Post("http://127.0.0.1:" + port + "/a.php", "x=1");
		Assert.Equal(ApiTaskHelper.API_STATE.API_STATE_SUCCESS, ok.Item1);
		// The body is returned with its surrounding spaces and CRLF trimmed.
		Assert.Equal("{\"status\":\"ok\"}", ok.Item2);
		Assert.Contains("POST /a.php HTTP/1.0", requests[0]);
		// "x=1" is 3 bytes, and the header is written with no space after the colon.
		Assert.Contains("Content-Length:3", requests[0]);

		port = Peer(p => new[] { "HTTP/1.0 200 OK\r\n\r\n  \r\n" }, requests);
		// A body of whitespace only counts as an error.
		Assert.Equal(ApiTaskHelper.API_STATE.API_STATE_ERROR, Post("http://127.0.0.1:" + port + "/a.php", "x=1").Item1);

		requests.Clear();
		port = Peer(p => new[] { "HTTP/1.0 302 Found\r\nLocation:http://127.0.0.1:" + p + "/next.php?token=abc&page=2\r\n\r\n", "HTTP/1.0 200 OK\r\n\r\nmoved" }, requests);
		Tuple<ApiTaskHelper.API_STATE, string> moved = Post("http://127.0.0.1:" + port + "/a.php", "x=1");
		Assert.Equal("moved", moved.Item2);
		Assert.Contains("POST /next.php HTTP/1.0", requests[1]);
		// The second connection follows the Location path and keeps its query string.
		Assert.Contains("token=abc&page=2", requests[1]);

		// A character split between two 2048-byte reads comes out whole.
		string body = new string('a', 2048 - 20) + "中文";
		port = Peer(p => new[] { "HTTP/1.0 200 OK\r\n\r\n" + body }, requests);
		Assert.Equal(body, Post("http://127.0.0.1:" + port + "/a.php", "x=1").Item2);

		// On iPhone a refused connect still reaches the caller, and the next post connects anew.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
		// Opening and then stopping a listener yields a port where a connect is refused.
		closed.Stop();
		Application.platform = RuntimePlatform.IPhonePlayer;
		try
		{
			// With ?., a missing callback fails the assertion as null instead of throwing.
			Assert.Equal(ApiTaskHelper.API_STATE.API_STATE_ERROR, Post("http://127.0.0.1:" + closedPort + "/a.php", "x=1")?.Item1);
			port = Peer(p => new[] { "HTTP/1.0 200 OK\r\n\r\nagain" }, requests);
			Assert.Equal("again", Post("http://127.0.0.1:" + port + "/a.php", "x=1")?.Item2);
		}
		finally
		{
			Application.platform = RuntimePlatform.Android;
			// The platform and the shared connection are reset even if an assertion fails, so
			// later tests start from Android with no open connection.
			SocketConnect.GetInstance().Closed();
		}
	}
}
