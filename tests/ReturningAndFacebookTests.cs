// A returning player logs in by itself; Facebook players go through the sign-in stand-in.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ReturningAndFacebookTests
{
	static JsonArray Accounts()
	{
		// The state file is read again on every call, so each call sees what the server has
		// written since.
		return Play.ServerState()["accounts"].AsArray();
	}

	[Fact]
	public void ReturningGuestLogsInWithTheSavedAccountWithoutButtons()
	{
		Play.GuestInMenu();
		Play.Start(false);
		// The flag is latched with |= on every polled frame. A login button or popup that appears
		// for even one frame fails the test, even if it is gone by the time the menu is reached.
		bool buttons = false;
		Assert.True(Play.Until(() =>
		{
			buttons |= Play.Find("GuestLoginButton") != null || Play.Find("PopUpBox(Clone)") != null;
			return Host.SceneName == "MenuScene";
		}));
		Assert.False(buttons);
		// Automatic login must not create a second account, and the data manager holds the saved
		// account's name.
		Assert.Single(Accounts());
		Assert.Equal((string)Accounts()[0]["account"], DataManager.GetInstance().m_strAccount);

		// A saved password with form characters in it is sent as it is.
		Play.EditServerState(state => state["accounts"][0]["password"] = "a+b&c=d é");
		// The server's account and the player's prefs get the same password, with +, &, = and a
		// space in it.
		PlayerPrefs.SetString("Password", "a+b&c=d é");
		PlayerPrefs.Save();
		Play.Start(false);
		// The wait also ends on a popup, so a rejected login fails at once on the scene check
		// instead of waiting out the timeout.
		Assert.True(Play.Until(() => Host.SceneName == "MenuScene" || Play.Find("PopUpBox(Clone)") != null));
		Assert.Equal("MenuScene", Host.SceneName);
	}

	[Fact]
	public void FacebookLoginSignsInAndIsRememberedForTheNextStart()
	{
		// A fresh server and an empty player folder, with no guest account.
		Play.StartServer(true);
		Play.Start(true);
		Assert.True(Play.Until(() => Play.Find("FBLoginButton") != null));
		Play.Do("tap FBLoginButton");
		Assert.Null(Play.Find("FBLoginButton"));
		Assert.Null(Play.Find("GuestLoginButton"));
		Assert.True(Play.Until(() => Play.Find("BigPopUpBox(Clone)") != null));
		// When the agreement box appears, the loading bar's progress reads 12.
		Assert.Equal(12, Play.Find("LoadingBar").GetComponent<LoadingBarController>().LoadingProgress);
		Play.Do("tap RightButton");
		Play.InScene("MenuScene");
		Assert.Equal("FB", PlayerPrefs.GetString("LoginRecord"));
		Assert.Equal(FB.AccessToken, (string)Accounts()[0]["fb_token"]);

		Play.Start(false);
		// After a restart, the agreement box must not appear on any frame before the menu, and no
		// second account is made.
		bool agreement = false;
		Assert.True(Play.Until(() =>
		{
			agreement |= Play.Find("BigPopUpBox(Clone)") != null;
			return Host.SceneName == "MenuScene";
		}));
		Assert.False(agreement);
		Assert.Single(Accounts());
	}

	[Fact]
	public void CancelledOrFailedFacebookLoginOpensTheRetryBoxAndRetrySignsInAgain()
	{
		Play.StartServer(true);
		Play.Start(true);
		Assert.True(Play.Until(() => Play.Find("FBLoginButton") != null));
		// NextLogin queues the outcome of the next sign-in. By the asserts that follow, (true,
		// null) gives the failed-login message and (false, "network down") gives the unknown-error
		// message.
		FB.NextLogin(true, null);
		Play.Do("tap FBLoginButton");
		Assert.EndsWith(Localization.Get("FBFailedMsg"), Play.Text("MessageLabel"));
		FB.NextLogin(false, "network down");
		// Each RightButton tap retries the sign-in with whatever outcome is queued. The last retry
		// has nothing queued and reaches the agreement box.
		Play.Do("tap RightButton");
		Assert.EndsWith(Localization.Get("UnknownErrorMsg"), Play.Text("MessageLabel"));
		Play.Do("tap RightButton");
		Assert.True(Play.Until(() => Play.Find("BigPopUpBox(Clone)") != null));
	}

	[Fact]
	public void ARejectedSavedPasswordOpensRetryBoxOneWhoseLeftButtonEndsTheProgram()
	{
		Play.GuestInMenu();
		// Restarting the server fresh drops the guest's account, so the password saved in the kept
		// player folder is rejected. The popup message then begins with "#01 ".
		Play.StartServer(true);
		Play.Start(false);
		Assert.True(Play.Until(() => Play.Find("PopUpBox(Clone)") != null));
		Assert.StartsWith("#01 ", Play.Text("MessageLabel"));
		// The left button of this box asks the host to quit, and the login buttons are never
		// shown.
		Play.Do("tap LeftButton");
		Assert.True(Host.QuitRequested);
		Assert.Null(Play.Find("GuestLoginButton"));
	}
}
