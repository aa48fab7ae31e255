/*
 * Builds URL-encoded form requests for the login and game servers and hands each one, with the
 * caller's callback, to SocketConnect's PostData. Five calls resolve LOGIN_HOST through DNS, take
 * its first address and add app_id: the three logins, the bind and the asset request. Those five
 * catch exceptions so the callback receives API_STATE_ERROR with a socket error code or an empty
 * string. The game-data calls instead read the server IP and port from the DataManager singleton,
 * send a page or score with the session token, and let exceptions reach their caller. Every string
 * argument goes through Escape before it is formatted into the body.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;


public class ApiTaskHelper
{
	/// <summary>
	/// Only the five DNS-resolving methods use this host and port; the game-data methods ignore
	/// them.
	/// </summary>
	private const string LOGIN_HOST = "login.example";
	private const int LOGIN_PORT = 80;
	
	/// <summary>
	/// Sent as app_id only to the login host; game-server requests omit it.
	/// </summary>
	private const string THE_APP_ID = "2";
	
	/// <summary>
	/// Each path is appended directly after the port in the URL template, so every path must begin
	/// with '/'.
	/// </summary>
	private const string FB_LOGIN_NAME = "/social_login.php";
	private const string GUEST_LOGIN_NAME = "/guest_login.php";
	private const string ACCOUNT_LOGIN_NAME = "/account_login.php";
	private const string FB_BIND_NAME = "/bundle_account.php";
	
	private const string GET_ASSETS_NAME = "/get_assets.php";
	
	private const string GET_ENEMY_LIST_NAME = "/get_enemy_list.php";
	private const string GET_CONDITION_LIST_NAME = "/get_condition_list.php";
	private const string GET_BULLET_LIST_NAME = "/get_bullet_list.php";
	private const string GET_EFFECT_LIST_NAME = "/get_effect_list.php";
	private const string GET_TOOL_LIST_NAME = "/get_tool_list.php";
	
	private const string UPDATE_FIGHT_RESULT_NAME = "/fight_result.php";
	private const string GET_COLLECTED_ENEMY_LIST_NAME = "/get_collected_enemy_list.php";
	
	private const string GET_PERSONAL_RECORD_NAME = "/get_personal_record.php";
	private const string GET_WORLD_RECORD_NAME = "/get_world_record.php";
	private const string GET_FRIENDS_RECORD_NAME = "/get_fb_record.php";

	
	/// <summary>
	/// Within this file only API_STATE_ERROR is produced, and only from the catch blocks.
	/// </summary>
	public enum API_STATE
	{
		API_STATE_SUCCESS = 0,
		API_STATE_TIMEOUT = 1,
		API_STATE_ERROR = 2
	}
	
	/// <summary>
	/// On the error paths in this file, result is the SocketException's ErrorCode as decimal text,
	/// or an empty string for any other exception.
	/// </summary>
	public delegate void CallbackDelegate(API_STATE state, string result);
	
	public ApiTaskHelper()
	{
	}
	
	/// <summary>
	/// The format indices follow the argument order, so with social "x" the body starts
	/// "app_id=2&amp;social=x&amp;access_token=". Adding a field means adding both a placeholder
	/// and an argument at the same position.
	/// </summary>
	public static void doFBLogin(CallbackDelegate calFunc, 
	                             string social, 
	                             string accessToken,
	                             string platform,
	                             string language)
	{
		string _strParam;
		_strParam = "app_id={0}";
		_strParam += "&social={1}";
		_strParam += "&access_token={2}";
		_strParam += "&platform={3}";
		_strParam += "&language={4}";
		_strParam = String.Format(_strParam, THE_APP_ID, Escape(social), Escape(accessToken), Escape(platform), Escape(language));

		string _strURL;
		// The template is filled only after DNS resolution inside the try, so a lookup failure
		// reaches the catch blocks instead of the caller.
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
        try
        {
		IPHostEntry _iphostEntry;
		// GetHostEntry blocks until the lookup finishes. A failed lookup throws SocketException,
		// and an empty AddressList makes the indexing below throw, which the general catch
		// handles.
		_iphostEntry = Dns.GetHostEntry(LOGIN_HOST);
		_strURL = String.Format(_strURL, UrlHost(_iphostEntry.AddressList[0]), LOGIN_PORT, FB_LOGIN_NAME);
		
		// If PostData itself throws, the catches below still report to calFunc.
		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
		}
		catch (SocketException ex)
        {
		    // SocketException is caught before the general catch so that its ErrorCode reaches the
		    // callback as text instead of an empty string.
		    if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, ex.ErrorCode.ToString());
		    }
		}
		catch (Exception ex)
		{
		    // Any other exception is logged only in debug mode, and the callback receives an empty
		    // result without any detail.
		    if (DataManager.IsDebugMode)
			    Debug.Log("doFBLogin " + ex);
			    
			if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, string.Empty);
		    }
		}

	}
	
	/// <summary>
	/// Uses the same resolve-and-post sequence as doFBLogin against the guest login path,
	/// identifying the player by device token.
	/// </summary>
	public static void doGuestLogin(CallbackDelegate calFunc, 
	                                string deviceToken,
	                                string platform,
	                                string language)
	{
		string _strParam;
		_strParam = "app_id={0}";
		_strParam += "&device_token={1}";
		_strParam += "&platform={2}";
		_strParam += "&language={3}";
		_strParam = String.Format(_strParam, THE_APP_ID, Escape(deviceToken), Escape(platform), Escape(language));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
        try
        {		
		IPHostEntry _iphostEntry;
		_iphostEntry = Dns.GetHostEntry(LOGIN_HOST);
		_strURL = String.Format(_strURL, UrlHost(_iphostEntry.AddressList[0]), LOGIN_PORT, GUEST_LOGIN_NAME);
		
		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
		}
		catch (SocketException ex)
        {
		    if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, ex.ErrorCode.ToString());
		    }
		}
		catch (Exception ex)
		{
			if (DataManager.IsDebugMode)
			    Debug.Log("doGuestLogin " + ex);

			if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, string.Empty);
		    }
		}
	}
	
	/// <summary>
	/// Uses the same flow against the account login path, sending account, password and device
	/// token after app_id in that order.
	/// </summary>
	public static void doAccountLogin(CallbackDelegate calFunc, 
	                                  string account,
	                                  string password,
	                                  string deviceToken,
	                                  string platform,
	                                  string language)
	{
		string _strParam;
		_strParam = "app_id={0}";
		_strParam += "&account={1}";
		_strParam += "&password={2}";
		_strParam += "&device_token={3}";
		_strParam += "&platform={4}";
		_strParam += "&language={5}";
		_strParam = String.Format(_strParam, THE_APP_ID, Escape(account), Escape(password), Escape(deviceToken), Escape(platform), Escape(language));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
        try
        {
		IPHostEntry _iphostEntry;
		_iphostEntry = Dns.GetHostEntry(LOGIN_HOST);
		_strURL = String.Format(_strURL, UrlHost(_iphostEntry.AddressList[0]), LOGIN_PORT, ACCOUNT_LOGIN_NAME);
		
		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
		}
		catch (SocketException ex)
        {
		    if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, ex.ErrorCode.ToString());
		    }
		}
		catch (Exception ex)
		{
			if (DataManager.IsDebugMode)
			    Debug.Log("doAccountLogin " + ex);
			    
			if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, string.Empty);
		    }
		}
	}
	
	/// <summary>
	/// Uses the same flow against the bind path; fentatraToken is sent under the field name token,
	/// and mode is passed through escaped with no check on its value.
	/// </summary>
	public static void doFBBind(CallbackDelegate calFunc, 
	                            string fentatraToken,
	                            string mode,
	                            string social,
	                            string accessToken)
	{
		string _strParam;
		_strParam = "app_id={0}";
		_strParam += "&token={1}";
		_strParam += "&mode={2}";
		_strParam += "&social={3}";
		_strParam += "&access_token={4}";
		_strParam = String.Format(_strParam, THE_APP_ID, Escape(fentatraToken), Escape(mode), Escape(social), Escape(accessToken));
		
		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
        try
        {
		IPHostEntry _iphostEntry;
		_iphostEntry = Dns.GetHostEntry(LOGIN_HOST);
		_strURL = String.Format(_strURL, UrlHost(_iphostEntry.AddressList[0]), LOGIN_PORT, FB_BIND_NAME);
		
		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
		}
        catch (SocketException ex)
        {
		    if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, ex.ErrorCode.ToString());
		    }
		}
		catch (Exception ex)
		{
			if (DataManager.IsDebugMode)
			    Debug.Log("doFBBind " + ex);

			if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, string.Empty);
		    }
		}
	}
	
	/// <summary>
	/// Uses the same flow against the asset path; the platform argument is sent under the field
	/// name os, not platform.
	/// </summary>
	public static void doGetAssets(CallbackDelegate calFunc,
                                   string platform,
                                   string version)
	{
		string _strParam;
		_strParam = "app_id={0}";
		_strParam += "&os={1}";
		_strParam += "&version={2}";
		_strParam = String.Format(_strParam, THE_APP_ID, Escape(platform), Escape(version));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
        try
        {		
		IPHostEntry _iphostEntry;
		_iphostEntry = Dns.GetHostEntry(LOGIN_HOST);
		_strURL = String.Format(_strURL, UrlHost(_iphostEntry.AddressList[0]), LOGIN_PORT, GET_ASSETS_NAME);
		
		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
		}
		catch (SocketException ex)
        {
		    if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, ex.ErrorCode.ToString());
		    }
		}
		catch (Exception ex)
		{
			if (DataManager.IsDebugMode)
			    Debug.Log("doGetAssets " + ex);

			if (calFunc != null)
		    {
		        calFunc(API_STATE.API_STATE_ERROR, string.Empty);
		    }
		}
	}



	/// <summary>
	/// Game-data calls have no DNS step and no try/catch. The host and port are read from
	/// DataManager at call time, so it must already hold them. Any exception from PostData
	/// propagates to the caller and is not reported to calFunc by this method.
	/// </summary>
	public static void doGetEnemyList(CallbackDelegate calFunc,
									  int page,
									  string token,
									  string language)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam += "&language={2}";
		// page is an int formatted as-is, so page 3 with token "t" and language "en" gives
		// page=3&token=t&language=en.
		_strParam = String.Format(_strParam, page, Escape(token), Escape(language));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		// m_strAppIP goes in without passing through UrlHost, so it must already be in URL host
		// form.
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_ENEMY_LIST_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}

	/// <summary>
	/// Sends only page and token; no language field is included.
	/// </summary>
	public static void doGetConditionList(CallbackDelegate calFunc,
										  int page,
										  string token)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam = String.Format(_strParam, page, Escape(token));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_CONDITION_LIST_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}
	
	/// <summary>
	/// Same page-and-token request as doGetConditionList, on the bullet list path.
	/// </summary>
	public static void doGetBulletList(CallbackDelegate calFunc,
									   int page,
									   string token)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam = String.Format(_strParam, page, Escape(token));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_BULLET_LIST_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}
	
	/// <summary>
	/// Same page-and-token request, on the effect list path.
	/// </summary>
	public static void doGetEffectList(CallbackDelegate calFunc,
									   int page,
									   string token)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam = String.Format(_strParam, page, Escape(token));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_EFFECT_LIST_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}
	
	/// <summary>
	/// Same page-and-token request, on the tool list path.
	/// </summary>
	public static void doGetToolList(CallbackDelegate calFunc,
									 int page,
									 string token)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam = String.Format(_strParam, page, Escape(token));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_TOOL_LIST_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}
	
	/// <summary>
	/// score is formatted as an int, and enemyIds is escaped as a single string, so any separators
	/// inside it are encoded along with the rest.
	/// </summary>
	public static void doUpdateFightResult(CallbackDelegate calFunc,
										   int score,
										   string enemyIds,
										   string token)
	{		
		string _strParam;
		_strParam = "score={0}";
		_strParam += "&enemy_ids={1}";
		_strParam += "&token={2}";
		_strParam = String.Format(_strParam, score, Escape(enemyIds), Escape(token));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, UPDATE_FIGHT_RESULT_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}
		
	/// <summary>
	/// Sends the same fields as doGetEnemyList (page, token and language) on the collected-enemy
	/// path.
	/// </summary>
	public static void doGetCollectedEnemyList(CallbackDelegate calFunc,
											   int page,
											   string token,
											   string language)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam += "&language={2}";
		_strParam = String.Format(_strParam, page, Escape(token), Escape(language));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_COLLECTED_ENEMY_LIST_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}
	
	/// <summary>
	/// Same page-and-token request, on the personal record path.
	/// </summary>
	public static void doGetPersonalRecord(CallbackDelegate calFunc,
										   int page,
										   string token)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam = String.Format(_strParam, page, Escape(token));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_PERSONAL_RECORD_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}
	
	/// <summary>
	/// Same page-and-token request, on the world record path.
	/// </summary>
	public static void doGetWorldRecord(CallbackDelegate calFunc,
										int page,
										string token)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam = String.Format(_strParam, page, Escape(token));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_WORLD_RECORD_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}
	
	/// <summary>
	/// Sends access_token alongside the session token, so the friends record request carries both.
	/// </summary>
	public static void doGetFriendsRecord(CallbackDelegate calFunc,
										  int page,
										  string token,
										  string accessToken)
	{		
		string _strParam;
		_strParam = "page={0}";
		_strParam += "&token={1}";
		_strParam += "&access_token={2}";
		_strParam = String.Format(_strParam, page, Escape(token), Escape(accessToken));

		string _strURL;
		_strURL = "http://{0}";
		_strURL += ":{1}";
		_strURL += "{2}";
		_strURL = String.Format(_strURL, DataManager.GetInstance().m_strAppIP, DataManager.GetInstance().m_iAppPort, GET_FRIENDS_RECORD_NAME);

		SocketConnect.GetInstance().PostData(_strURL, _strParam, "utf-8", calFunc);
	}

	// Form values are sent URL-encoded, so '&', '=', '+' and non-ASCII text reach the server as given.
	private static string Escape(string value)
	{
		// A null argument becomes an empty field such as "language=" instead of throwing. A value
		// like "a b&c" becomes a%20b%26c.
		return value == null ? string.Empty : Uri.EscapeDataString(value);
	}

	// An IPv6 address stands in a URL only in brackets.
	private static string UrlHost(IPAddress address)
	{
		return address.AddressFamily == AddressFamily.InterNetworkV6 ? "[" + address + "]" : address.ToString();
	}
}
