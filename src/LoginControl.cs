/*
 * Drives the login scene: it checks the app version and collects asset bundle URLs from the
 * server, loads the local bundle and then each downloaded one, and then lets the player log in as
 * a guest or through Facebook, either from the buttons or automatically from a stored login
 * record. After a successful login it fetches the condition, bullet, tool and effect lists page by
 * page into DataManager, and finally loads MenuScene in the background. Network callbacks never
 * touch the UI directly. They enqueue MessageData items into m_MsgQueue, and Update drains that
 * queue one item per frame, so the loading bar and all popups are driven from the main loop.
 * m_bCheckUpdate splits the run into an asset phase and a login phase, and progress values from
 * the queue are read differently in each. m_eRetryState records the step that produced the last
 * error, so the Retry button repeats that same step.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using System.IO;

/// <summary>
/// Scene controller for login and first loading. The base class supplies m_MsgQueue, m_eRetryState,
/// RETRY_STATE and the popup and retry box helpers whose callbacks are overridden here.
/// </summary>
public class LoginControl : BaseControl
{
	/// <summary>
	/// Background load of MenuScene. It stays null until LoadMenuScene runs, and Update only tracks
	/// scene progress once it is set.
	/// </summary>
	AsyncOperation m_Async;
	/// <summary>
	/// Current asset bundle request. It is nulled after a failed load, which stops Update from
	/// reporting download progress until a retry creates a new request.
	/// </summary>
	WWW m_WWW;

	GameObject m_LoadingBar;
	GameObject m_FBLogin;
	GameObject m_GuestLogin;
	/// <summary>
	/// Chooses between the guest or account path and the Facebook path in the popup callbacks,
	/// DoLogin and OnLoginDone.
	/// </summary>
	bool m_bIsFBLogin;

	int m_iTestWaitSeconds;
	int m_iLoadingMax;
	float m_fUnitTime;
	/// <summary>
	/// Last progress value, on a 0 to 100 scale, sent to the loading bar.
	/// </summary>
	int m_iProgress;

	/// <summary>
	/// Set once scene progress reaches the threshold, so that GoMenuScene is scheduled only once.
	/// </summary>
	bool m_bSceneLoadFinished;

	/// <summary>
	/// Guards OnFBLoginCallback so that a second successful callback for the same attempt does not
	/// start a second server login. DoFBSDKLogin resets it.
	/// </summary>
	bool m_bFBLoginCallback;

	/// <summary>
	/// Step of the guest login dialog chain. The popup callbacks use it to decide what the left and
	/// right buttons do next.
	/// </summary>
	enum LOGIN_STATE
	{
		GUEST_LOGIN,
		GUEST_LOGIN_CONFIRM,
		FB_LOGIN,
		SERVICE_AGREEMENT,
	}

	LOGIN_STATE m_eLoginState;

	/// <summary>
	/// Asset loading state machine stepped by Update. LOCAL_BEGIN and UPDATE_BEGIN each start one
	/// LoadAssets coroutine and switch straight to PROGRESS, so each load starts only once. ALL_END
	/// hands over to the login phase.
	/// </summary>
	enum LOAD_ASSETS_STATE
	{
		ASSETS_LOAD_NONE,
		ASSETS_LOAD_LOCAL_BEGIN,
		ASSETS_LOAD_UPDATE_BEGIN,
		ASSETS_LOAD_PROGRESS,
		ASSETS_LOAD_END,
		ASSETS_LOAD_ALL_END,
	}

	LOAD_ASSETS_STATE m_eLoadAssetsState;

	/// <summary>
	/// Remote bundle URLs taken from the get-assets response, loaded in list order after the local
	/// bundle.
	/// </summary>
	List<string> m_ListDownloadAssets;

	/// <summary>
	/// Index of the bundle being loaded. -1 means the local bundle, and 0 to Count-1 are positions
	/// in m_ListDownloadAssets.
	/// </summary>
	int m_iDownLoadAssetIdx;

	/// <summary>
	/// False during version check and asset loading, true once login handling has begun. Update
	/// uses it to tell the 10 and 100 progress values of the asset phase from the 80 value of the
	/// login phase.
	/// </summary>
	bool m_bCheckUpdate;

	protected override void Awake()
	{
		// The base Awake runs first, ahead of the scene setup below.
		base.Awake();

		Application.targetFrameRate = 30;

		m_bFBLoginCallback = false;

		// DataManager is initialized before m_bSoundOff is read just below.
		DataManager.GetInstance().Initialized();

		m_iProgress = 0;

		m_LoadingBar = GameObject.Find("LoadingBar");
		m_FBLogin = GameObject.Find("FBLoginButton");
		m_GuestLogin = GameObject.Find("GuestLoginButton");

		// With sound switched off, the listener is both paused and muted.
		if(!DataManager.GetInstance().m_bSoundOff)
		{
			AudioListener.pause = false;
			AudioListener.volume = 1;
		}
		else
		{
			AudioListener.pause = true;
			AudioListener.volume = 0;
		}

		m_bSceneLoadFinished = false;

		m_ListDownloadAssets = new List<string>();
		// -1 marks that the local bundle has not been loaded yet.
		m_iDownLoadAssetIdx = -1;
	}
	
	/// <summary>
	/// Starts the guest confirmation chain: popup 0, then popup 1, then the service agreement. The
	/// chain continues in PopUpBoxRightCallback.
	/// </summary>
	public void GuestLoginButtonOnTouched()
	{
		m_bIsFBLogin = false;
		m_eLoginState = LOGIN_STATE.GUEST_LOGIN;
		OpenPopUpBox(0,Localization.Get("GuestLogin1"), this.gameObject.transform);
	}

	/// <summary>
	/// Hides both login buttons and resets the bar to its initial state before starting the SDK
	/// login. The same method is also reached from CheckUserData for returning Facebook users and
	/// from the left button of the first guest popup.
	/// </summary>
	public void FBLoginButtonOnTouched()
	{
		m_bIsFBLogin = true;
		m_eLoginState = LOGIN_STATE.FB_LOGIN;

		m_FBLogin.SetActive(false);
		m_GuestLogin.SetActive(false);
		m_LoadingBar.SendMessage("ResetInitialState");
		m_iProgress = 0;
		m_LoadingBar.SetActive(true);

		DoFBSDKLogin();
	}

	/// <summary>
	/// The right button moves the guest chain forward one step. After the service agreement is
	/// accepted, it starts the server login for whichever path was chosen. For Facebook this is
	/// reached only when OnFBLoginCallback has opened the agreement for a first-time user.
	/// </summary>
	protected override void PopUpBoxRightCallback(GameObject obj)
	{
		base.PopUpBoxRightCallback(obj);

		if(m_eLoginState == LOGIN_STATE.GUEST_LOGIN)
		{
			m_eLoginState = LOGIN_STATE.GUEST_LOGIN_CONFIRM;
			OpenPopUpBox(1,Localization.Get("GuestLogin2"), base.gameObject.transform);
		}
		else if(m_eLoginState == LOGIN_STATE.GUEST_LOGIN_CONFIRM)
		{
			m_eLoginState = LOGIN_STATE.SERVICE_AGREEMENT;
			OpenBigPopUpBox(0, this.gameObject.transform);
		}
		else if(m_eLoginState == LOGIN_STATE.SERVICE_AGREEMENT)
		{
			m_FBLogin.SetActive(false);
			m_GuestLogin.SetActive(false);
			m_LoadingBar.SetActive(true);
			
			if(!m_bIsFBLogin)
			{
				DoLogin();
			}
			else
			{
				DoFBLogin();
			}
		}
	}

	/// <summary>
	/// The left button goes back one step. On the first guest popup it switches to Facebook login,
	/// and on the agreement it returns to the two login buttons.
	/// </summary>
	protected override void PopUpBoxLeftCallback(GameObject obj)
	{
		base.PopUpBoxLeftCallback(obj);
		
		if(m_eLoginState == LOGIN_STATE.GUEST_LOGIN)
		{
			FBLoginButtonOnTouched();
		}
		else if(m_eLoginState == LOGIN_STATE.GUEST_LOGIN_CONFIRM)
		{
			m_eLoginState = LOGIN_STATE.GUEST_LOGIN;
			OpenPopUpBox(0,Localization.Get("GuestLogin1"), this.gameObject.transform);
		}
		else if(m_eLoginState == LOGIN_STATE.SERVICE_AGREEMENT)
		{
			m_FBLogin.SetActive(true);
			m_GuestLogin.SetActive(true);
			m_LoadingBar.SetActive(false);
		}
	}
	/// <summary>
	/// Repeats the step recorded in m_eRetryState. List fetches restart from page 1, which clears
	/// the matching DataManager dictionaries first, so pages already stored are not added twice.
	/// </summary>
	protected override void RetryRightCallback(GameObject obj)
	{
		base.RetryRightCallback(obj);

		if(m_eRetryState == RETRY_STATE.RETRY_GUEST_LOGIN)
		{
			DoGuestLogin();
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_FB_SDK_LOGIN)
		{
			DoFBSDKLogin();
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_FB_LOGIN)
		{
			DoFBLogin();
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_ACCOUNT_LOGIN)
		{
			DoAccountLogin();
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_GET_ASSETS)
		{
			DoGetAssets();
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_GET_BULLET_LIST)
		{
			DoGetBulletList(1);
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_GET_TOOL_LIST)
		{
			DoGetToolList(1);
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_GET_CONDITION_LIST)
		{
			DoGetConditionList(1);
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_GET_EFFECT_LIST)
		{
			DoGetEffectList(1);
		}
		else if(m_eRetryState == RETRY_STATE.RETRY_LOAD_ASSETS)
		{
			// An index below zero means the local bundle failed, so that one is reloaded.
			// Otherwise the remote bundle at the current index is retried.
			StartCoroutine(LoadAssets(m_iDownLoadAssetIdx < 0,m_iDownLoadAssetIdx));
		}
	}

	protected override void RetryLeftCallback(GameObject obj)
	{
		base.RetryLeftCallback(obj);

		// Declining a retry of a login step returns to the login buttons. Declining any other step
		// quits the application.
		if(m_eRetryState == RETRY_STATE.RETRY_GUEST_LOGIN || m_eRetryState == RETRY_STATE.RETRY_FB_SDK_LOGIN || m_eRetryState == RETRY_STATE.RETRY_FB_LOGIN)
		{
			m_FBLogin.SetActive(true);
			m_GuestLogin.SetActive(true);
			m_LoadingBar.SetActive(false);
		}
		else
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Reached from OnFBInitComplete. It sends a guest to the guest API, and sends Facebook users
	/// to the SDK login dialog with a comma-separated permission string. The SDK answers in
	/// OnFBLoginCallback.
	/// </summary>
	void DoLogin()
	{
		if(!m_bIsFBLogin)
		{
			DoGuestLogin();
		}
		else
		{
			FB.Login("read_stream,publish_stream,user_checkins,friends_checkins,publish_checkins,email,user_friends", OnFBLoginCallback);
		}
	}

	void DoGuestLogin()
	{
		// OnLoginDone does not set a retry state, so the state is set here and Retry repeats a
		// guest login.
		m_eRetryState = RETRY_STATE.RETRY_GUEST_LOGIN;
		ApiTaskHelper.doGuestLogin(OnLoginDone,
		                           DataManager.GetInstance().m_strDeviceToken,
		                           DataManager.GetInstance().m_strPlatform,
		                           DataManager.GetInstance().m_strLanguage);
	}

	void DoFBSDKLogin()
	{
		m_eRetryState = RETRY_STATE.RETRY_FB_SDK_LOGIN;
		m_bFBLoginCallback = false;
		// Init is called when the SDK is not yet initialized, and on Android on every attempt. In
		// all other cases the init callback is invoked directly.
		if (!FB.IsInitialized || Application.platform == RuntimePlatform.Android)
		{
			FB.Init(OnFBInitComplete, null, null);
		}
		else 
		{
			OnFBInitComplete();
		}
	}

	/// <summary>
	/// Logs in again with the account and password that an earlier OnLoginDone stored in
	/// DataManager. CheckUserData uses it for returning guests.
	/// </summary>
	void DoAccountLogin()
	{
		m_eRetryState = RETRY_STATE.RETRY_ACCOUNT_LOGIN;
		ApiTaskHelper.doAccountLogin(OnLoginDone,
		                             DataManager.GetInstance().m_strAccount,
		                             DataManager.GetInstance().m_strPassword,
		                             DataManager.GetInstance().m_strDeviceToken,
		                             DataManager.GetInstance().m_strPlatform,
		                             DataManager.GetInstance().m_strLanguage);
	}


	/// <summary>
	/// Runs when the effect list is done (progress 80 in the login phase). Dictionary.Add throws on
	/// a key that is already present, so these four entries rely on this method running once per
	/// DataManager lifetime.
	/// </summary>
	void LoadMenuScene()
	{
		DataManager.GetInstance().m_DictEffectObjects.Add("ef001", Resources.Load("ef001") as GameObject);
		DataManager.GetInstance().m_DictEffectObjects.Add("ef002", Resources.Load("ef002") as GameObject);
		DataManager.GetInstance().m_DictEffectObjects.Add("ef003", Resources.Load("ef003") as GameObject);
		DataManager.GetInstance().m_DictEffectObjects.Add("ef004", Resources.Load("ef004") as GameObject);

		StartCoroutine(loadScene());
	}
	
	/// <summary>
	/// Called through Invoke by name from Update. Allowing activation lets the prepared MenuScene
	/// replace this scene.
	/// </summary>
	void GoMenuScene()
	{
		m_Async.allowSceneActivation = true;
	}
	
	IEnumerator loadScene()
	{
		m_Async = Application.LoadLevelAsync("MenuScene");
		// Activation is held back so that Update can show scene progress first. While activation
		// is off, Unity stops reporting progress at 0.9, which is why Update uses a 0.8 threshold.
		m_Async.allowSceneActivation = false;
		yield return m_Async;
	}

	void Start()
	{
		// Records the first launch in PlayerPrefs. The date uses DateTime.ToString, so its format
		// follows the current culture.
		if(!DataManager.GetInstance().m_bOpenApp)
		{
			string dt = System.DateTime.Now.ToString();
			PlayerPrefs.SetInt("OpenApp", 1);
			// register to PlayerPrefs  
			PlayerPrefs.SetString("OpenAppDate", dt);
			PlayerPrefs.Save();
		}

		//Delete screenshot
		if(Directory.Exists(DataManager.GetInstance().m_strImagePath))
		{
			// Each file is set to Normal first so that read-only files can still be deleted.
			// Directory.Delete with recursive false throws if subdirectories remain.
			string[] fileEntries = Directory.GetFiles(DataManager.GetInstance().m_strImagePath);
			foreach(string fileName in fileEntries)
			{
				File.SetAttributes(fileName, FileAttributes.Normal);
				File.Delete(fileName);
			}
			Directory.Delete(DataManager.GetInstance().m_strImagePath,false);
		}

		string strAdUnitId = string.Empty;
		if(Application.platform == RuntimePlatform.Android)
		{
			strAdUnitId = "YOUR_ANDROID_AD_UNIT_ID";
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			strAdUnitId = "YOUR_IOS_AD_UNIT_ID";
		}
		// A banner is requested only on Android and iOS. On other platforms the id stays empty and
		// no ad is created.
		if(strAdUnitId.Length > 0)
		{
			GoogleMobileAds.Api.BannerView bannerView =  new GoogleMobileAds.Api.BannerView(strAdUnitId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
			bannerView.LoadAd(request);
		}

		// Starts the asset phase. The buttons stay hidden until CheckUserData decides whether to
		// show them.
		m_bCheckUpdate = false;
		m_eLoadAssetsState = LOAD_ASSETS_STATE.ASSETS_LOAD_NONE;
		m_FBLogin.SetActive(false);
		m_GuestLogin.SetActive(false);
		m_LoadingBar.SetActive(true);
		DoGetAssets();
	}

	/// <summary>
	/// Returns true only when updateVersion is strictly newer. The component counts must match, and
	/// components are compared as integers from left to right. For example, "1.2.3" against "1.3.0"
	/// gives equal 1s, then 3 above 2, so true. "1.2" against "1.2.1" returns false because the
	/// lengths differ. A component pair where either side is not numeric is skipped.
	/// </summary>
	bool CheckVersion(string currentVersion, string updateVersion)
	{
		string[] currentValues = currentVersion.Split(new char[]{'.'});
		string[] updateValues = updateVersion.Split(new char[]{'.'});

		if(currentValues.Length == updateValues.Length)
		{
			for(int i=0;i<currentValues.Length;i++)
			{
				int iCurrentValue = 0;
				int iUpdateValue = 0;
				if(int.TryParse(currentValues[i], out iCurrentValue)
				   && int.TryParse(updateValues[i], out iUpdateValue))
				{
					if(iUpdateValue > iCurrentValue)
					{
						return true;
					}
					if(iUpdateValue < iCurrentValue)
					{
						return false;
					}
				}
			}
		}

		return false;
	}

	void DoGetAssets()
	{
		// The list is cleared first, so that a retry does not queue the same URLs twice.
		m_ListDownloadAssets.Clear();
		ApiTaskHelper.doGetAssets(OnGetAssetsDone,
		                          DataManager.GetInstance().m_strPlatform,
		                          DataManager.GetInstance().m_strBundleVersion);
	}

	void OnGetAssetsDone(ApiTaskHelper.API_STATE state,string resultString)
	{
		// Set whatever the outcome, so that Retry on any failure here calls DoGetAssets again.
		m_eRetryState = RETRY_STATE.RETRY_GET_ASSETS;

		if(state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS)
		{
			if(DataManager.IsDebugMode)
			{
				print ("OnGetAssetsDone " + resultString);
			}

			MessageData msgData = new MessageData();
			try
			{
				IDictionary dict = Json.Deserialize(resultString) as IDictionary;
				if(dict != null)
				{
					string strStatus = null;
					if(dict["status"] != null)
					{
						strStatus = dict["status"].ToString();
					}

					if(strStatus != null && strStatus.Equals("ok"))
					{
						if(dict["appver"] != null)
						{
							string strUpdateBundleVersion = dict["appver"].ToString();
							// A newer server version enqueues the special "needUpdate" message and
							// stops. No assets are collected and no progress is sent.
							bool bNeedUpdate = CheckVersion(DataManager.GetInstance().m_strBundleVersion,strUpdateBundleVersion);
							if(bNeedUpdate)
							{
								msgData.retryMessage = "needUpdate";
								m_MsgQueue.Enqueue(msgData);
								return;
							}
						}

						if(dict["assets"] != null)
						{
							List<System.Object> assets = dict["assets"] as List<System.Object>;
							// If "assets" is not a JSON array, the cast yields null and the
							// foreach throws. The catch below turns this into the unknown-error
							// retry.
							foreach(System.Object obj in assets)
							{
								IDictionary assetsDict = obj as IDictionary;
								if(assetsDict != null)
								{
									if(assetsDict["url"] != null)
									{
										string assetsURL = assetsDict["url"].ToString();
										if(assetsURL.Length > 0)
										{
											m_ListDownloadAssets.Add(assetsURL);
										}
									}
								}
							}
						}
						// Progress 10 in the asset phase is the signal Update uses to start
						// loading the local bundle.
						msgData.target = m_LoadingBar;
						msgData.funcName = "UpdateProgress";
						msgData.value = 10f;
						m_iProgress = 10;
					}
					else
					{
						msgData.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				}
				else
				{
					msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				}
				m_MsgQueue.Enqueue(msgData);
			}
			catch(Exception ex)
			{
				if(DataManager.IsDebugMode)
				{
					print("OnGetAssetsDone Error " + ex.ToString());
				}
				msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(msgData);
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(msgData);

			if(DataManager.IsDebugMode)
			{
				print("OnGetAssetsDone timeout");
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_ERROR)
		{
			MessageData msgData = new MessageData();
			// For API errors, the server's result text itself is shown in the retry box.
			msgData.retryMessage = resultString;
			m_MsgQueue.Enqueue(msgData);

			if(DataManager.IsDebugMode)
			{
				print("OnGetAssetsDone error " + resultString);
			}
		}
	}

	/// <summary>
	/// Shared by the guest, account and Facebook logins. It keeps the retry state set by whichever
	/// of them ran, so Retry repeats that same login.
	/// </summary>
	void OnLoginDone(ApiTaskHelper.API_STATE state,string resultString)
	{
		if(state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS)
		{
			if(DataManager.IsDebugMode)
			{
				print ("OnLoginDone");
			}

			MessageData msgData = new MessageData();
			try
			{
				IDictionary dict = Json.Deserialize(resultString) as IDictionary;
				if(dict != null)
				{
					string strStatus = null;
					if(dict["status"] != null)
					{
						strStatus = dict["status"].ToString();
					}

					if(strStatus != null && strStatus.Equals("ok"))
					{
						if(dict["redirect_url"] != null)
						{
							DataManager.GetInstance().m_strAppIP = dict["redirect_url"].ToString();
						}

						if(dict["redirect_http"] != null)
						{
							// TryParse writes straight into the DataManager port field. A value
							// that does not parse leaves the port at 0.
							int.TryParse(dict["redirect_http"].ToString(), out DataManager.GetInstance().m_iAppPort);
						}

						if(dict["token"] != null)
						{
							DataManager.GetInstance().m_strFENTATRAToken = dict["token"].ToString();
						}
						
						if(dict["sex"] != null)
						{
							DataManager.GetInstance().m_strSex = dict["sex"].ToString();
						}

						if(dict["account"] != null)
						{
							DataManager.GetInstance().m_strAccount = dict["account"].ToString();
						}

						if(dict["password"] != null)
						{
							DataManager.GetInstance().m_strPassword = dict["password"].ToString();
						}

						msgData.target = m_LoadingBar;
						msgData.funcName = "UpdateProgress";
						msgData.value = 16f;
						m_iProgress = 16;

						// Storing the login kind lets CheckUserData log in automatically next
						// time, with the account login for "Guest" and the Facebook flow for "FB".
						if(!m_bIsFBLogin)
						{
							DataManager.GetInstance().m_strLoginRecord = "Guest";
						}
						else
						{
							DataManager.GetInstance().m_strLoginRecord = "FB";
						}
						// Starts the fixed fetch order: conditions (32), bullets (48), tools (64),
						// effects (80). Each list asks for the next one only after its last page.
						DoGetConditionList(1);
					}
					else
					{
						msgData.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				}
				else
				{
					msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				}
				m_MsgQueue.Enqueue(msgData);
			}
			catch(Exception ex)
			{
				if(DataManager.IsDebugMode)
				{
					print("OnLoginDone Error " + ex.ToString());
				}
				msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(msgData);
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(msgData);

			if(DataManager.IsDebugMode)
			{
				print("LoginDone timeout");
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_ERROR)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = resultString;
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("LoginDone error " + resultString);
			}
		}
	}

	/// <summary>
	/// Page 1 clears the stored bullets, so a fresh start or a retry never meets keys already
	/// added.
	/// </summary>
	void DoGetBulletList(int page)
	{
		if(page == 1)
		{
			DataManager.GetInstance().m_DictBulletData.Clear();
		}
		ApiTaskHelper.doGetBulletList(OnGetBulletListDone,
		                              page,
		                              DataManager.GetInstance().m_strFENTATRAToken);
	}
	
	void OnGetBulletListDone(ApiTaskHelper.API_STATE state,string resultString)
	{
		m_eRetryState = RETRY_STATE.RETRY_GET_BULLET_LIST;

		if(state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS)
		{
			if(DataManager.IsDebugMode)
			{
				print ("OnGetBulletListDone " + resultString);
			}
			
			MessageData msgData = new MessageData();
			try
			{
				IDictionary dict = Json.Deserialize(resultString) as IDictionary;
				if(dict != null)
				{
					string strStatus = null;
					if(dict["status"] != null)
					{
						strStatus = dict["status"].ToString();
					}
					
					if(strStatus != null && strStatus.Equals("ok"))
					{
						if(dict["bullets"] != null)
						{
							List<System.Object> bullets = dict["bullets"] as List<System.Object>;
							foreach(System.Object obj in bullets)
							{
								BulletData data = new BulletData();
								data.SetData(obj as IDictionary);
								// Add throws on a duplicate bullet id. The catch reports this as
								// an unknown error and Retry restarts from page 1.
								DataManager.GetInstance().m_DictBulletData.Add(data.m_strBulletId, data);
							}
						}

						int iTotalPage = 0;
						if(dict["total_pages"] != null)
						{
							int.TryParse(dict["total_pages"].ToString(),out iTotalPage);
						}

						int iCurrentPage = 0;
						if(dict["current_page"] != null)
						{
							int.TryParse(dict["current_page"].ToString(),out iCurrentPage);
						}

						// Pages are chained until current_page reaches total_pages. With
						// total_pages 3, pages 1 and 2 each request the next page, and page 3
						// moves on. Intermediate pages return before anything is enqueued, so the
						// bar does not move between them. Missing or unparsable page fields give 0
						// and 0, which is treated as the last page.
						if(iCurrentPage < iTotalPage)
						{
							DoGetBulletList(iCurrentPage+1);
							return;
						}
						else
						{
							msgData.target = m_LoadingBar;
							msgData.funcName = "UpdateProgress";
							msgData.value = 48f;
							m_iProgress = 48;

							DoGetToolList(1);
						}
					}
					else
					{
						msgData.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				}
				else
				{
					msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				}
				m_MsgQueue.Enqueue(msgData);
			}
			catch(Exception ex)
			{
				if(DataManager.IsDebugMode)
				{
					print("OnGetBulletListDone Error " + ex.ToString());
				}
				msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(msgData);
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("OnGetBulletListDone timeout");
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_ERROR)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = resultString;
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("OnGetBulletListDone error " + resultString);
			}
		}
	}

	/// <summary>
	/// Same paging rule as bullets. Page 1 clears the tool dictionary.
	/// </summary>
	void DoGetToolList(int page)
	{
		if(page == 1)
		{
			DataManager.GetInstance().m_DictToolData.Clear();
		}
		ApiTaskHelper.doGetToolList(OnGetToolListDone,
		                             page,
		                             DataManager.GetInstance().m_strFENTATRAToken);
	}
	
	void OnGetToolListDone(ApiTaskHelper.API_STATE state,string resultString)
	{
		// Retry after any tool-list failure restarts the tool list at page 1.
		m_eRetryState = RETRY_STATE.RETRY_GET_TOOL_LIST;

		if(state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS)
		{
			if(DataManager.IsDebugMode)
			{
				print ("OnGetToolListDone " + resultString);
			}
			
			MessageData msgData = new MessageData();
			try
			{
				IDictionary dict = Json.Deserialize(resultString) as IDictionary;
				if(dict != null)
				{
					string strStatus = null;
					if(dict["status"] != null)
					{
						strStatus = dict["status"].ToString();
					}
					
					if(strStatus != null && strStatus.Equals("ok"))
					{
						if(dict["tools"] != null)
						{
							List<System.Object> tools = dict["tools"] as List<System.Object>;
							foreach(System.Object obj in tools)
							{
								ToolData data = new ToolData();
								data.SetData(obj as IDictionary);
								DataManager.GetInstance().m_DictToolData.Add(data.m_strToolId, data);
							}
						}
						
						int iTotalPage = 0;
						if(dict["total_pages"] != null)
						{
							int.TryParse(dict["total_pages"].ToString(),out iTotalPage);
						}
						
						int iCurrentPage = 0;
						if(dict["current_page"] != null)
						{
							int.TryParse(dict["current_page"].ToString(),out iCurrentPage);
						}
						
						// Pages continue until the last one. After that the bar gets 64 and the
						// effect list starts.
						if(iCurrentPage < iTotalPage)
						{
							DoGetToolList(iCurrentPage+1);
							return;
						}
						else
						{
							msgData.target = m_LoadingBar;
							msgData.funcName = "UpdateProgress";
							msgData.value = 64f;
							m_iProgress = 64;

							DoGetEffectList(1);
						}
					}
					else
					{
						msgData.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				}
				else
				{
					msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				}
				m_MsgQueue.Enqueue(msgData);
			}
			catch(Exception ex)
			{
				if(DataManager.IsDebugMode)
				{
					print("OnGetEffectListDone Error " + ex.ToString());
				}
				msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(msgData);
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("OnGetEffectListDone timeout");
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_ERROR)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = resultString;
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("OnGetEffectListDone error " + resultString);
			}
		}
	}

	/// <summary>
	/// Page 1 clears both condition dictionaries, the per-category lists and the satisfied flags,
	/// so they stay in step.
	/// </summary>
	void DoGetConditionList(int page)
	{
		if(page == 1)
		{
			DataManager.GetInstance().m_DictConditions.Clear();
			DataManager.GetInstance().m_DictConditionSatisfy.Clear();
		}
		ApiTaskHelper.doGetConditionList(OnGetConditionListDone,
		                             		page,
		                             		DataManager.GetInstance().m_strFENTATRAToken);
	}
	
	void OnGetConditionListDone(ApiTaskHelper.API_STATE state,string resultString)
	{
		m_eRetryState = RETRY_STATE.RETRY_GET_CONDITION_LIST;
		
		if(state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS)
		{
			if(DataManager.IsDebugMode)
			{
				print ("OnGetConditionListDone " + resultString);
			}
			
			MessageData msgData = new MessageData();
			try
			{
				IDictionary dict = Json.Deserialize(resultString) as IDictionary;
				if(dict != null)
				{
					string strStatus = null;
					if(dict["status"] != null)
					{
						strStatus = dict["status"].ToString();
					}
					
					if(strStatus != null && strStatus.Equals("ok"))
					{
						if(dict["conditions"] != null)
						{
							List<System.Object> conditions = dict["conditions"] as List<System.Object>;
							foreach(System.Object obj in conditions)
							{
								ConditionData data = new ConditionData();
								data.SetData(obj as IDictionary);
								// Each condition code starts as not satisfied. A code repeated
								// across pages makes Add throw, which ends in the unknown-error
								// retry.
								DataManager.GetInstance().m_DictConditionSatisfy.Add(data.m_strConditionCode,false);
								// Conditions are grouped by category. The first condition of a
								// category creates that category's list.
								if(!DataManager.GetInstance().m_DictConditions.ContainsKey(data.m_strCategory))
								{
									List<ConditionData> dataList = new List<ConditionData>();
									dataList.Add(data);
									DataManager.GetInstance().m_DictConditions.Add(data.m_strCategory,dataList);
								}
								else
								{
									DataManager.GetInstance().m_DictConditions[data.m_strCategory].Add(data);
								}
							}
						}
						
						int iTotalPage = 0;
						if(dict["total_pages"] != null)
						{
							int.TryParse(dict["total_pages"].ToString(),out iTotalPage);
						}
						
						int iCurrentPage = 0;
						if(dict["current_page"] != null)
						{
							int.TryParse(dict["current_page"].ToString(),out iCurrentPage);
						}
						
						// After the last page, progress 32 is queued and the bullet list starts.
						if(iCurrentPage < iTotalPage)
						{
							DoGetConditionList(iCurrentPage+1);
							return;
						}
						else
						{
							msgData.target = m_LoadingBar;
							msgData.funcName = "UpdateProgress";
							msgData.value = 32f;
							m_iProgress = 32;

							DoGetBulletList(1);
						}
					}
					else
					{
						msgData.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				}
				else
				{
					msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				}
				m_MsgQueue.Enqueue(msgData);
			}
			catch(Exception ex)
			{
				if(DataManager.IsDebugMode)
				{
					print("OnGetConditionListDone Error " + ex.ToString());
				}
				msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(msgData);
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("OnGetConditionListDone timeout");
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_ERROR)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = resultString;
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("OnGetConditionListDone error " + resultString);
			}
		}
	}
	
	/// <summary>
	/// The effect list is the last fetch. Page 1 clears the effect data.
	/// </summary>
	void DoGetEffectList(int page)
	{
		if(page == 1)
		{
			DataManager.GetInstance().m_DictEffectData.Clear();
		}
		ApiTaskHelper.doGetEffectList(OnGetEffectListDone,
		                              page,
		                              DataManager.GetInstance().m_strFENTATRAToken);
	}
	
	void OnGetEffectListDone(ApiTaskHelper.API_STATE state,string resultString)
	{
		m_eRetryState = RETRY_STATE.RETRY_GET_EFFECT_LIST;

		if(state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS)
		{
			if(DataManager.IsDebugMode)
			{
				print ("OnGetEffectListDone " + resultString);
			}
			
			MessageData msgData = new MessageData();
			try
			{
				IDictionary dict = Json.Deserialize(resultString) as IDictionary;
				if(dict != null)
				{
					string strStatus = null;
					if(dict["status"] != null)
					{
						strStatus = dict["status"].ToString();
					}
					
					if(strStatus != null && strStatus.Equals("ok"))
					{
						if(dict["effects"] != null)
						{
							List<System.Object> effects = dict["effects"] as List<System.Object>;
							foreach(System.Object obj in effects)
							{
								EffectData data = new EffectData();
								data.SetData(obj as IDictionary);
								DataManager.GetInstance().m_DictEffectData.Add(data.m_strEffectId, data);
							}
						}
						
						int iTotalPage = 0;
						if(dict["total_pages"] != null)
						{
							int.TryParse(dict["total_pages"].ToString(),out iTotalPage);
						}
						
						int iCurrentPage = 0;
						if(dict["current_page"] != null)
						{
							int.TryParse(dict["current_page"].ToString(),out iCurrentPage);
						}
						
						// No further fetch follows the last page. The progress value 80 is what
						// makes Update call LoadMenuScene in the login phase.
						if(iCurrentPage < iTotalPage)
						{
							DoGetEffectList(iCurrentPage+1);
							return;
						}
						else
						{
							msgData.target = m_LoadingBar;
							msgData.funcName = "UpdateProgress";
							msgData.value = 80f;
							m_iProgress = 80;
						}
					}
					else
					{
						msgData.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				}
				else
				{
					msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				}
				m_MsgQueue.Enqueue(msgData);
			}
			catch(Exception ex)
			{
				if(DataManager.IsDebugMode)
				{
					print("OnGetEffectListDone Error " + ex.ToString());
				}
				msgData.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(msgData);
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("OnGetEffectListDone timeout");
			}
		}
		else if(state == ApiTaskHelper.API_STATE.API_STATE_ERROR)
		{
			MessageData msgData = new MessageData();
			msgData.retryMessage = resultString;
			m_MsgQueue.Enqueue(msgData);
			
			if(DataManager.IsDebugMode)
			{
				print("OnGetEffectListDone error " + resultString);
			}
		}
	}

	/// <summary>
	/// Runs once, after all asset bundles are loaded. An empty login record shows the two login
	/// buttons. "FB" restarts the Facebook flow, and any other non-empty value logs in with the
	/// stored account and password.
	/// </summary>
	void CheckUserData()
	{
		if(DataManager.GetInstance().m_strLoginRecord.Length > 0)
		{
			if("FB".Equals(DataManager.GetInstance().m_strLoginRecord))
			{
				m_bIsFBLogin = true;
			}
			else
			{
				m_bIsFBLogin = false;
			}

			m_FBLogin.SetActive(false);
			m_GuestLogin.SetActive(false);
			m_LoadingBar.SetActive(true);
			if(!m_bIsFBLogin)
			{
				DoAccountLogin();
			}
			else
			{
				FBLoginButtonOnTouched();
			}
		}
		else
		{
			m_FBLogin.SetActive(true);
			m_GuestLogin.SetActive(true);
			m_LoadingBar.SetActive(false);
		}
	}

	/// <summary>
	/// Init completion leads into DoLogin, which opens the SDK login for Facebook users.
	/// </summary>
	void OnFBInitComplete()
	{
		DoLogin();
	}

	/// <summary>
	/// SDK login errors and cancelled logins open a retry box. The retry state is still the SDK
	/// login, so Retry calls DoFBSDKLogin again.
	/// </summary>
	void OnFBLoginCallback(FBResult result) 
	{
		if(result.Error != null)
		{
			print ("fb has error occur " + result.Error);
			OpenRetryBox(Localization.Get("UnknownErrorMsg"), this.gameObject.transform);
		}
		else if (!FB.IsLoggedIn) 
		{
			if(DataManager.IsDebugMode)
			{
				print ("fb is not login");
			}
			OpenRetryBox(Localization.Get("FBFailedMsg"), this.gameObject.transform);
		}
		else if(!m_bFBLoginCallback)
		{
			m_bFBLoginCallback = true;
			if(DataManager.IsDebugMode)
			{
				print ("OnFBLoginCallback");
			}

			DataManager.GetInstance().m_strFBAccessToken = FB.AccessToken;

			MessageData msgData = new MessageData();
			msgData.target = m_LoadingBar;
			msgData.funcName = "UpdateProgress";
			msgData.value = 12f;
			m_iProgress = 12;
			m_MsgQueue.Enqueue(msgData);
			// A first-time Facebook user must accept the service agreement first. Its right button
			// then calls DoFBLogin. Users with a stored record go straight to the server login.
			if(DataManager.GetInstance().m_strLoginRecord.Length == 0)
			{
				m_eLoginState = LOGIN_STATE.SERVICE_AGREEMENT;
				OpenBigPopUpBox(0, this.gameObject.transform);
			}
			else
			{
				DoFBLogin();
			}
		}
	}

	/// <summary>
	/// Sends the SDK access token to the server login. The result is handled by the shared
	/// OnLoginDone.
	/// </summary>
	void DoFBLogin()
	{
		m_eRetryState = RETRY_STATE.RETRY_FB_LOGIN;

		ApiTaskHelper.doFBLogin(
			OnLoginDone,
			"fb",
			DataManager.GetInstance().m_strFBAccessToken,
			DataManager.GetInstance().m_strPlatform,
			DataManager.GetInstance().m_strLanguage);
	}

	/// <summary>
	/// Main loop. It handles Escape, delivers at most one queued message per frame, steps the asset
	/// state machine, reports bundle download progress, and follows the background scene load.
	/// </summary>
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		if(m_MsgQueue != null && m_MsgQueue.Count > 0)
		{
			MessageData msgData = m_MsgQueue.Dequeue();
			if(msgData.target != null)
			{
				// The value is delivered by SendMessage to the method named funcName on the
				// target, usually UpdateProgress on the loading bar.
				msgData.target.SendMessage(msgData.funcName,msgData.value);

				if(!m_bCheckUpdate)
				{
					// The casts unbox the queued float. The exact comparisons work because
					// producers assign the literal values 10f, 80f and 100f.
					if((float)msgData.value == 10f)
					{
						m_iDownLoadAssetIdx = -1;
						m_eLoadAssetsState = LOAD_ASSETS_STATE.ASSETS_LOAD_LOCAL_BEGIN;
					}
					else if((float)msgData.value == 100f)
					{
						m_bCheckUpdate = true;
						CheckUserData();
					}
				}
				else
				{
					if((float)msgData.value == 80f)
					{
						LoadMenuScene();
					}
				}
			}
			if(msgData.retryMessage != null)
			{
				// The update notice opens popup 2 and returns, which skips the asset handling for
				// this frame.
				if("needUpdate".Equals(msgData.retryMessage))
				{
					OpenPopUpBox(2,Localization.Get("NeedUpdateMsg"), this.gameObject.transform);
					return;
				}
				else
				{
					OpenRetryBox(msgData.retryMessage, this.gameObject.transform);
				}
			}
		}

		// Moving to PROGRESS in the same step that starts the coroutine keeps a second load from
		// starting on the next frame.
		if(m_eLoadAssetsState == LOAD_ASSETS_STATE.ASSETS_LOAD_LOCAL_BEGIN)
		{
			m_eLoadAssetsState = LOAD_ASSETS_STATE.ASSETS_LOAD_PROGRESS;
			StartCoroutine(LoadAssets(true,0));
		}
		else if(m_eLoadAssetsState == LOAD_ASSETS_STATE.ASSETS_LOAD_UPDATE_BEGIN)
		{
			m_eLoadAssetsState = LOAD_ASSETS_STATE.ASSETS_LOAD_PROGRESS;
			StartCoroutine(LoadAssets(false,m_iDownLoadAssetIdx));
		}
		else if(m_eLoadAssetsState == LOAD_ASSETS_STATE.ASSETS_LOAD_ALL_END)
		{
			// The bar is sent 100 directly, not through the queue. The login phase then starts
			// through CheckUserData.
			if(!m_bCheckUpdate)
			{
				m_LoadingBar.SendMessage("UpdateProgress", 100);
				m_eLoadAssetsState = LOAD_ASSETS_STATE.ASSETS_LOAD_NONE;
				
				m_bCheckUpdate = true;
				
				CheckUserData();
			}
		}

		if(m_eLoadAssetsState == LOAD_ASSETS_STATE.ASSETS_LOAD_PROGRESS)
		{
			if(m_WWW != null)
			{
				// The 90 points above the first 10 are split evenly between the local bundle and
				// each remote bundle. With 2 remote URLs, each slice is 30: the local bundle
				// covers 10 to 40, index 0 covers 40 to 70, and index 1 covers 70 to 100. A
				// request that is half done at index 0 reports 40 + 15 = 55.
				float fUnitValue = 90f/(m_ListDownloadAssets.Count + 1);
				float fStartValue = 10f;
				if(m_iDownLoadAssetIdx >= 0)
				{
					fStartValue += fUnitValue*(m_iDownLoadAssetIdx+1);
				}
				if(m_WWW.progress != 1f)
				{
					m_iProgress = (int)(fStartValue + fUnitValue* m_WWW.progress);
					m_LoadingBar.SendMessage("UpdateProgress", m_iProgress);
				}
			}
		}

		if(m_Async != null && !m_bSceneLoadFinished)
		{
			// Scene progress is mapped from 80 to 100, so a load at 0.5 shows 90. From 0.8 on, the
			// bar is set to 100 and activation is scheduled 0.1 s later through Invoke by name.
			// Renaming GoMenuScene would therefore stop the scene switch without any compile
			// error.
			if(m_Async.progress >= 0.8f)
			{
				m_iProgress = 100;
				m_LoadingBar.SendMessage("UpdateProgress", m_iProgress);
				m_bSceneLoadFinished = true;
				this.Invoke("GoMenuScene", 0.1f);
			}
			else
			{
				m_iProgress = 80 + (int)(20*m_Async.progress);
				m_LoadingBar.SendMessage("UpdateProgress", m_iProgress);
			}
		}
	}

	/// <summary>
	/// Loads one bundle and registers its enemy, bullet and tool prefabs in DataManager, then sets
	/// the next asset state for Update. For remote bundles the URL comes from m_iDownLoadAssetIdx.
	/// </summary>
	IEnumerator LoadAssets(bool local,int idx)
	{
		if(local)
		{
			m_WWW = new WWW(DataManager.GetInstance().m_strStreamingAssetsPath + (Application.platform == RuntimePlatform.IPhonePlayer ? "/AssetsBundleLocalForiOS.unity3d" :"/AssetsBundleLocalForAndroid.unity3d"));
		}
		else
		{
			string url = m_ListDownloadAssets[m_iDownLoadAssetIdx];
			// Cached under version 1, so a URL already in the cache is not downloaded again.
			m_WWW = WWW.LoadFromCacheOrDownload(url,1);
		}
		yield return m_WWW;
		
		// On failure the request is released and nulled, and the state stays PROGRESS. Nothing
		// moves until the player chooses Retry or quits.
		if(!string.IsNullOrEmpty(m_WWW.error))
		{
			if(m_WWW.assetBundle != null)
			{
				m_WWW.assetBundle.Unload(false);
			}
			print("Download Assets error occur " + m_WWW.error);
			m_WWW.Dispose ();
			m_WWW = null;
			m_eRetryState = RETRY_STATE.RETRY_LOAD_ASSETS;
			OpenRetryBox(Localization.Get("UnknownErrorMsg"), this.gameObject.transform);
		}
		else
		{
			AssetBundle bundle = m_WWW.assetBundle;

			// The bundle's "GameObjectMap" text asset lists, as JSON arrays, which prefab names to
			// load for each category. A bundle without it registers nothing.
			TextAsset gameObjectMap = bundle.Load("GameObjectMap",typeof(TextAsset)) as TextAsset;
			
			if(gameObjectMap != null)
			{
				IDictionary dict = Json.Deserialize(gameObjectMap.text) as IDictionary;
				if(dict != null)
				{
					if(dict["EnemyGameObject"] != null)
					{
						List<System.Object> enemyIds = dict["EnemyGameObject"] as List<System.Object>;
						foreach(System.Object id in enemyIds)
						{
							string enemyKey = (string)id;
							GameObject enemyObj = bundle.Load(enemyKey,typeof(GameObject)) as GameObject;

							// A key loaded by an earlier bundle is replaced. The old object is
							// destroyed with asset destruction allowed, so later bundles override
							// earlier ones.
							if(!DataManager.GetInstance().m_DictEnemyObjects.ContainsKey(enemyKey))
							{
								DataManager.GetInstance().m_DictEnemyObjects.Add(enemyKey, enemyObj);
							}
							else
							{
								DestroyImmediate(DataManager.GetInstance().m_DictEnemyObjects[enemyKey], true);
								DataManager.GetInstance().m_DictEnemyObjects[enemyKey] = enemyObj;
							}
						}
					}

					if(dict["BulletGameObject"] != null)
					{
						List<System.Object> bulletIds = dict["BulletGameObject"] as List<System.Object>;
						foreach(System.Object id in bulletIds)
						{
							string bulletKey = (string)id;
							GameObject bulletObj = bundle.Load(bulletKey,typeof(GameObject)) as GameObject;
							
							if(!DataManager.GetInstance().m_DictBulletObjects.ContainsKey(bulletKey))
							{
								DataManager.GetInstance().m_DictBulletObjects.Add(bulletKey, bulletObj);
							}
							else
							{
								DestroyImmediate(DataManager.GetInstance().m_DictBulletObjects[bulletKey], true);
								DataManager.GetInstance().m_DictBulletObjects[bulletKey] = bulletObj;
							}
						}
					}

					if(dict["ToolGameObject"] != null)
					{
						List<System.Object> toolIds = dict["ToolGameObject"] as List<System.Object>;
						foreach(System.Object id in toolIds)
						{
							string toolKey = (string)id;
							GameObject toolObj = bundle.Load(toolKey,typeof(GameObject)) as GameObject;
							
							if(!DataManager.GetInstance().m_DictToolObjects.ContainsKey(toolKey))
							{
								DataManager.GetInstance().m_DictToolObjects.Add(toolKey, toolObj);
							}
							else
							{
								DestroyImmediate(DataManager.GetInstance().m_DictToolObjects[toolKey], true);
								DataManager.GetInstance().m_DictToolObjects[toolKey] = toolObj;
							}
						}
					}
				}
			}

			// Unload(false) frees the bundle but keeps the prefabs loaded from it, which are still
			// held in DataManager.
			bundle.Unload(false);
			m_WWW.Dispose ();

			// Loading ends after the local bundle when there are no remote URLs, or after the last
			// remote URL. Otherwise the index moves to the next URL: from -1 to 0 after the local
			// bundle, or forward by one.
			if( (local && m_ListDownloadAssets.Count == 0) ||
			   (m_ListDownloadAssets.Count > 0 && m_iDownLoadAssetIdx == m_ListDownloadAssets.Count - 1))
			{
				Resources.UnloadUnusedAssets();
				m_eLoadAssetsState = LOAD_ASSETS_STATE.ASSETS_LOAD_ALL_END;
			}
			else
			{
				if(local)
				{
					m_iDownLoadAssetIdx = 0;
				}
				else
				{
					m_iDownLoadAssetIdx++;
				}
				m_eLoadAssetsState = LOAD_ASSETS_STATE.ASSETS_LOAD_UPDATE_BEGIN;
			}
		}
	}
}
