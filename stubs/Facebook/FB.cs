// Stand-in for the Facebook SDK's sign-in (FB, FBResult): Init answers at once, Login signs in with
// an access token of this device; only a test's own call (FB.NextLogin) makes it fail or cancel.
using UnityEngine;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Error { get; private set; }

	public FBResult(string error)
	{
		Error = error;
	}
}

public static class FB
{
	static bool s_Cancel;
	static string s_Error;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string AccessToken { get; private set; }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		Debug.Log("[facebook] init");
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		string error = s_Error;
		bool cancel = s_Cancel;
		s_Error = null;
		s_Cancel = false;
		IsLoggedIn = error == null && !cancel;
		AccessToken = IsLoggedIn ? "fb-" + SystemInfo.deviceUniqueIdentifier : string.Empty;
		Debug.Log("[facebook] login " + (error != null ? "error" : cancel ? "cancelled" : "ok"));
		if (callback != null) callback(new FBResult(error));
	}

	/// <summary>For tests: the next Login is cancelled by the user, or fails with the error.</summary>
	public static void NextLogin(bool cancel, string error)
	{
		s_Cancel = cancel;
		s_Error = error;
	}
}
