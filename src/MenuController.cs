/*
 * Drives the main menu: it restores the saved language and sound choices into the options box,
 * stores the first login locally, sends button clicks to scenes, and upgrades a guest account to a
 * Facebook account. The upgrade is a chain of callbacks, FBOnClick to FB.Init, OnFBInitComplete,
 * DoFBLogin, OnFBLoginCallback, DoFBBind and OnFBBindDone, which moves the loading bar to 33, 66
 * and 100. After the first step the UI is not changed directly; MessageData items are queued and
 * Update applies one per frame. m_eRetryState records which step failed, so the retry box can
 * resume at that step.
 */
using System;
using Facebook.MiniJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class MenuController : BaseControl {
	/// <summary>
	/// Values are only compared by name; 0 is also the default of m_eChoseLanguage until
	/// SetUpOption assigns it.
	/// </summary>
	enum LANGUAGE {
		TRA_CHINESE = 0,
		JAPANESE,
		SIM_CHINESE,
		ENGLISH
	}

    //Variable
	private GameObject m_LoadingBar;
    private GameObject m_PanelView;
	private GameObject m_OptionBox;
	/// <summary>
	/// Receives every event sent through GATracking.
	/// </summary>
	public GoogleAnalyticsV3 googleAnalytics;

	/// <summary>
	/// Language whose button is highlighted; each click handler sets it before SetLocale reads it.
	/// </summary>
	private LANGUAGE m_eChoseLanguage;

    //Message
    protected override void Awake() {
        base.Awake();

		// GameObject.Find only finds active objects, so these lookups must happen while the
		// loading bar and option box are still active; Start hides them afterwards.
		m_LoadingBar = GameObject.Find("LoadingBar");
        m_PanelView = GameObject.Find("Panel");
		m_OptionBox = GameObject.Find("OptionBox");
    }
	
	// Use this for initialization
	void Start () {
		DataManager.GetInstance().m_bIsFromStory = false;
		DataManager.GetInstance().m_strMenuDateTime = System.DateTime.Now.ToString();

		m_LoadingBar.SetActive(false);

		// SetUpOption finds its buttons with GameObject.Find, which skips inactive objects, so it
		// has to run before the option box is hidden on the next step.
		SetUpOption();

		m_OptionBox.SetActive(false);

        // An empty saved record means no login has been stored on this device yet; the current
        // login type, account and password are copied from DataManager, and the login type is
        // reported to analytics only this once.
        if (PlayerPrefs.GetString("LoginRecord").Length == 0) {
            PlayerPrefs.SetString("LoginRecord", DataManager.GetInstance().m_strLoginRecord);
            PlayerPrefs.SetString("Account", DataManager.GetInstance().m_strAccount);
            PlayerPrefs.SetString("Password", DataManager.GetInstance().m_strPassword);
            PlayerPrefs.Save();

            if ("FB".Equals(DataManager.GetInstance().m_strLoginRecord)) {
				GATracking("登入", "FB帳號", string.Empty);
			} else {
				GATracking("登入", "訪客帳號", string.Empty);
			}
        }

		// A Facebook account needs no upgrade button, so it is deactivated.
		if ("FB".Equals(DataManager.GetInstance().m_strLoginRecord)) {
			GameObject FBButton = GameObject.Find("FBButton");
			FBButton.SetActive(false);
		}
	}

	private void SetUpOption() {
		// Maps the stored locale name to the enum: "SimplifiedChinese" picks simplified, any other
		// name containing "Chinese" (for example "TraditionalChinese") picks traditional,
		// "Japanese" picks Japanese, and every other name falls back to English.
		if (DataManager.GetInstance().m_strLocale.Contains("Chinese")) {
			if (DataManager.GetInstance().m_strLocale.Equals("SimplifiedChinese")) {
				m_eChoseLanguage = LANGUAGE.SIM_CHINESE;
			} else {
				m_eChoseLanguage = LANGUAGE.TRA_CHINESE;
			}
		} else if (DataManager.GetInstance().m_strLocale.Equals("Japanese")) {
			m_eChoseLanguage = LANGUAGE.JAPANESE;
		} else {
			m_eChoseLanguage = LANGUAGE.ENGLISH;
		}
		// false only highlights the matching button and relocalizes labels; nothing is saved,
		// since the locale already came from stored data.
		SetLocale(false);

		SetSound(!DataManager.GetInstance().m_bSoundOff);
	}

    //Message
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
        // At most one queued message is handled per frame; a message can carry a progress update
        // for a target, a retry prompt, or both.
        if (m_MsgQueue != null && m_MsgQueue.Count > 0) {
            BaseControl.MessageData data = m_MsgQueue.Dequeue();

			if (data.target != null) {
            	data.target.SendMessage(data.funcName, data.value);
			}

			if (data.retryMessage != null) {
				OpenRetryBox(data.retryMessage, gameObject.transform);
			}

			// 100 is only queued by OnFBBindDone after a successful bind, so the account is now
			// Facebook: the record is saved, the conversion is logged and the game starts.
			// Retry-only messages have a null value and skip this. OnFBBindDone already cleared
			// m_bIsApiRunning, so PlayOnClick is not blocked.
			if (data.value != null && float.Parse(data.value.ToString()) == 100F) {
				DataManager.GetInstance().m_strLoginRecord = "FB";
				PlayerPrefs.SetString("LoginRecord", DataManager.GetInstance().m_strLoginRecord);
				PlayerPrefs.Save();

				GATracking("訪客帳號轉臉書", "主選單", string.Empty);

				PlayOnClick();
			}
        }
	}

	/// <summary>
	/// Resumes the Facebook flow at the step stored in m_eRetryState: a failed login restarts from
	/// FB.Init, while a failed bind repeats only the bind request.
	/// </summary>
	override protected void RetryRightCallback(GameObject obj) {
		base.RetryLeftCallback(obj);

		if (m_eRetryState == RETRY_STATE.RETRY_FB_SDK_LOGIN) {
			FBOnClick();
		} else if (m_eRetryState == RETRY_STATE.RETRY_FB_BIND) {
			DoFBBind();
		}
	}

	/// <summary>
	/// Giving up hides the loading bar and brings back the menu panel that FBOnClick hid.
	/// </summary>
	override protected void RetryLeftCallback(GameObject obj) {
		base.RetryLeftCallback(obj);

		m_LoadingBar.SetActive(false);
		m_PanelView.SetActive(true);
	}

	//Public function
	public void FBOnClick() {
		m_PanelView.SetActive(false);
		m_LoadingBar.SetActive(true);

		// Until the bind starts, every failure is retried from the start of the flow.
		m_eRetryState = RETRY_STATE.RETRY_FB_SDK_LOGIN;

		FB.Init(OnFBInitComplete);
	}

	//Private function
	private void DoFBLogin() {
		FB.Login("read_stream,publish_stream,user_checkins,friends_checkins,publish_checkins,email,user_friends", OnFBLoginCallback);
	}

	private void OnFBLoginCallback(FBResult result) {
		// An SDK error or a login that did not complete both open the retry box; m_eRetryState is
		// still RETRY_FB_SDK_LOGIN, so a retry reruns the whole flow.
		if (result.Error != null) {
			print("fb has error occur " + result.Error);
			OpenRetryBox(Localization.Get("UnknownErrorMsg"), gameObject.transform);
			return;
		}

		if (!FB.IsLoggedIn) {
			if (DataManager.IsDebugMode) print("fb is not login");

			OpenRetryBox(Localization.Get("FBFailedMsg"), gameObject.transform);
		} else {
			if (DataManager.IsDebugMode) print("OnFBLoginCallback");

			// Progress 66 goes through the queue like the later steps, and the bind request starts
			// right away.
			MessageData data = new MessageData();
            data.target = m_LoadingBar;
			data.funcName = "UpdateProgress";
			data.value = 66F;
			m_MsgQueue.Enqueue(data);

			DoFBBind();
		}
	}

	private void DoFBBind() {
		// Marks a request in flight so the scene-change buttons ignore clicks; OnFBBindDone clears
		// it before anything else.
		m_bIsApiRunning = true;
		m_eRetryState = RETRY_STATE.RETRY_FB_BIND;

		ApiTaskHelper.doFBBind(OnFBBindDone, DataManager.GetInstance().m_strFENTATRAToken, "1", "fb", FB.AccessToken);
	}

	private void OnFBBindDone(ApiTaskHelper.API_STATE state, string resultString) {
		m_bIsApiRunning = false;
		if (state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS) {
			//Success
			if (DataManager.IsDebugMode) print("OnFBBindDone " + resultString);
			MessageData data = new MessageData();
			try {
				// A reply that is not a JSON object, or whose status is not "ok", queues the
				// generic error; only "ok" queues progress 100 and sets the in-memory login
				// record, which Update then saves.
				IDictionary jsonObject = Json.Deserialize(resultString) as IDictionary;
				if (jsonObject != null) {
					string status = null;
					if (jsonObject["status"] != null) {
						status = jsonObject["status"].ToString();
					}
					if (status != null && status.Equals("ok")) {
						data.target = m_LoadingBar;
						data.funcName = "UpdateProgress";
						data.value = 100F;

						DataManager.GetInstance().m_strLoginRecord = "FB";
					} else {
						data.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				} else {
					data.retryMessage = Localization.Get("UnknownErrorMsg");
				}

				m_MsgQueue.Enqueue(data);
			} catch (Exception ex) {
				if (DataManager.IsDebugMode) print("OnFBBindDone Error " + ex.ToString());
				data.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(data);
			}
		} else if (state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT) {
			//Timeout
			MessageData data = new MessageData();
			data.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(data);

			if (DataManager.IsDebugMode) print("OnFBBindDone timeout");
		} else if (state == ApiTaskHelper.API_STATE.API_STATE_ERROR) {
			//Error
			MessageData data = new MessageData();
			// For a server error the raw result text is shown in the retry box.
			data.retryMessage = resultString;
			m_MsgQueue.Enqueue(data);

			if (DataManager.IsDebugMode) print("OnFBBindDone error " + resultString);
		}
	}

	private void OnFBInitComplete() {
		// Init progress is sent directly instead of through the queue; login starts only once init
		// has completed.
		m_LoadingBar.SendMessage("UpdateProgress", 33);

		DoFBLogin();
	}

	private void SetSound(bool setOn) {
        UIButton UISoundOnButton = GameObject.Find("SoundOnButton").GetComponent<UIButton>();
        UIButton UISoundOffButton = GameObject.Find("SoundOffButton").GetComponent<UIButton>();

        // The active option is drawn as clicked; muting both pauses the AudioListener and sets its
        // volume to 0.
        if (setOn) {
			UISoundOnButton.normalSprite = "Button_sub_click";
			UISoundOffButton.normalSprite = "Button_sub_normal";

            AudioListener.pause = false;
            AudioListener.volume = 1.0F;
        } else {
			UISoundOffButton.normalSprite = "Button_sub_click";
			UISoundOnButton.normalSprite = "Button_sub_normal";

            AudioListener.pause = true;
            AudioListener.volume = 0.0F;
        }
	}

	/// <summary>
	/// With needSet true the locale is also stored in DataManager, applied to Localization,
	/// m_strLanguage is refreshed from the new language's "Language" entry, and the name is
	/// persisted under "Locale"; with false only the highlight and labels change.
	/// </summary>
	private void SetLocale(bool needSet) {
		UIButton tButton = GameObject.Find("TChineseButton").GetComponent<UIButton>();
		UIButton jButton = GameObject.Find("JapanButton").GetComponent<UIButton>();
		UIButton sButton = GameObject.Find("SChineseButton").GetComponent<UIButton>();
		UIButton eButton = GameObject.Find("EnglishButton").GetComponent<UIButton>();

		// All four buttons are reset first, so only the chosen one ends up drawn as clicked.
		tButton.normalSprite = "Button_sub_normal";
		jButton.normalSprite = "Button_sub_normal";
		sButton.normalSprite = "Button_sub_normal";
		eButton.normalSprite = "Button_sub_normal";

		string nextLanguage;
		if (m_eChoseLanguage == LANGUAGE.ENGLISH) {
			eButton.normalSprite = "Button_sub_click";
			nextLanguage = "English";
		} else if (m_eChoseLanguage == LANGUAGE.JAPANESE) {
			jButton.normalSprite = "Button_sub_click";
			nextLanguage = "Japanese";
		} else if (m_eChoseLanguage == LANGUAGE.SIM_CHINESE) {
			sButton.normalSprite = "Button_sub_click";
			nextLanguage = "SimplifiedChinese";
		} else {
			// Any other value, including the default 0, selects traditional Chinese.
			tButton.normalSprite = "Button_sub_click";
			nextLanguage = "TraditionalChinese";
		}

		if (needSet) {
			DataManager.GetInstance().m_strLocale = nextLanguage;
			Localization.language = nextLanguage;
			DataManager.GetInstance().m_strLanguage = Localization.Get("Language");
			PlayerPrefs.SetString("Locale", nextLanguage);
			PlayerPrefs.Save();
		}

		// Runs after the new language is applied, so these labels are localized with it.
		gameObject.BroadcastMessage("OnLocalize");
	}

	public void SoundOnClick() {
		// The setting is kept in DataManager and persisted as 0 or 1 under "SoundOff" before it is
		// applied.
		DataManager.GetInstance().m_bSoundOff = false;
		PlayerPrefs.SetInt("SoundOff", 0);
		PlayerPrefs.Save();
		SetSound(true);
	}

	public void SoundOffClick() {
		DataManager.GetInstance().m_bSoundOff = true;
		PlayerPrefs.SetInt("SoundOff", 1);
		PlayerPrefs.Save();
		SetSound(false);
	}

	public void TChineseOnClick() {
		m_eChoseLanguage = LANGUAGE.TRA_CHINESE;
		SetLocale(true);
	}

	public void JapaneseOnClick() {
		m_eChoseLanguage = LANGUAGE.JAPANESE;
		SetLocale(true);
	}

	public void SChineseOnClick() {
		m_eChoseLanguage = LANGUAGE.SIM_CHINESE;
		SetLocale(true);
	}

	public void EnglishOnClick() {
		m_eChoseLanguage = LANGUAGE.ENGLISH;
		SetLocale(true);
	}

	public void OptionOnClick() {
		m_OptionBox.SetActive(true);
	}

	public void OptionCloseOnClick() {
		m_OptionBox.SetActive(false);
	}

	public void TipsOnClick() {
		// Scene changes are ignored while a request is in flight; LoadingScene reads
		// m_strNextSceneName to know where to go.
		if (m_bIsApiRunning == true) return;
		DataManager.GetInstance().m_strNextSceneName = "TipsScene";
		Application.LoadLevel("LoadingScene");
	}

	public void CopyrightOnClick() {
		if (m_OptionBox != null) m_OptionBox.SetActive(false);
		OpenBigPopUpBox(1, gameObject.transform);
	}

	public void CollectOnClick() {
		if (m_bIsApiRunning == true) return;
		Application.LoadLevel("CollectionScene");
	}

	public void RankingOnClick() {
		if (m_bIsApiRunning == true) return;
		Application.LoadLevel("RankingScene");
	}

	public void PlayOnClick() {
		if (m_bIsApiRunning == true) return;
        // First play goes straight to the story scene; otherwise the game scene is reached through
        // LoadingScene via m_strNextSceneName.
        if (DataManager.GetInstance().m_bIsFirstPlay == true) {
            Application.LoadLevel("StoryScene");
        } else {
            DataManager.GetInstance().m_strNextSceneName = "InGameScene";
            Application.LoadLevel("LoadingScene");
        }
	}

	private void GATracking(string category, string action, string label) {
		// Every event is logged with value 0.
		googleAnalytics.LogEvent(category, action, label, 0);
	}
}
