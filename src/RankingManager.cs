/*
 * Shows three leaderboards (personal, world, friends) in a scrolling grid. Choosing a tab sets
 * m_Func to that tab's fetch method and calls it for page 1; OnGetRecordDone appends each page to
 * DataManager's rank list and calls m_Func for the next page until the last one, then queues
 * progress 100. Update handles one queued message per frame and, on 100, builds the rows in
 * ShowResult after a short delay. A guest picking the friends tab goes through Facebook init,
 * login and bind first, and a successful bind queues an "FB" marker that saves the record and
 * opens the tab. m_eRetryState tells the retry box which step to repeat.
 */
using System;
using Facebook.MiniJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class RankingManager : BaseControl {
	//Delegate
	private delegate void GetRecordFunc(int page);

	//Public variable
	public GoogleAnalyticsV3 googleAnalytics;

	public UIPanel ScrollViewPanel;
	public GameObject ScrollViewGrid;
	public UISprite DownArrow;
	public UISprite UPArrow;
	public UIScrollBar ScrollBar;

	//Private variable
	private UIButton m_Person;
	private UIButton m_World;
	private UIButton m_Friends;

	/// <summary>
	/// Stops a second successful login callback from starting another bind in the same attempt;
	/// FriendsTouched clears it for each new attempt.
	/// </summary>
	private bool m_bFBLoginCallback;
	/// <summary>
	/// Active tab: 0 personal, 1 world, any other value friends; ShowResult uses 0 to pick the row
	/// prefab.
	/// </summary>
	private int m_iButtonTag;
	/// <summary>
	/// Fetch method of the active tab; OnGetRecordDone and RetryRightCallback call it, and Start
	/// sets it through ButtonOnTouched(0) before any request.
	/// </summary>
	private GetRecordFunc m_Func;

	private GameObject m_LoadingBar;

	//Message
	protected override void Awake() {
		base.Awake();

		m_iButtonTag = 0;
		m_Func = null;

		m_Person = GameObject.Find("Person").GetComponent<UIButton>();
		m_World = GameObject.Find("World").GetComponent<UIButton>();
		m_Friends = GameObject.Find("Friends").GetComponent<UIButton>();

		m_LoadingBar = GameObject.Find("LoadingBar");
		
		m_bFBLoginCallback = false;
	}

	// Use this for initialization
	void Start () {
		AsyncImageDownload.CreateSingleton();

		GATrackingScreen("排行榜");
		
		ButtonOnTouched(0);
	}

	//Private function
	private void ButtonOnTouched(int iType) {
		// All tab sprites are reset so only the chosen tab is highlighted, and the loading bar is
		// reset before the fetch begins.
		m_Person.normalSprite = "UI_ranking_button_normal";
		m_World.normalSprite = "UI_ranking_button_normal";
		m_Friends.normalSprite = "UI_ranking_button_normal";

		m_iButtonTag = iType;

		m_LoadingBar.SetActive(true);
		m_LoadingBar.SendMessage("ResetInitialState");

		if (iType == 0) {
			GATrackingScreen("個人排行榜");
			m_Person.normalSprite = "UI_ranking_button_clicked";
			m_Func = DoGetPersonalRecord;
			m_Func(1);
		} else if (iType == 1) {
			GATrackingScreen("全球排行榜");
			m_World.normalSprite = "UI_ranking_button_clicked";
			m_Func = DoGetWorldRecord;
			m_Func(1);
		} else {
			GATrackingScreen("好友排行榜");
			m_Friends.normalSprite = "UI_ranking_button_clicked";
			m_Func = DoGetFriendsRecord;
			m_Func(1);
		}
	}

	private void DoGetPersonalRecord(int page) {
		m_bIsApiRunning = true;
		m_eRetryState = RETRY_STATE.RETRY_GET_PERSONAL_RECORD;
		// Page 1 starts a new listing, so the shared list is cleared; later pages append to it.
		if (page == 1) {
			DataManager.GetInstance().m_ListRankData.Clear();
		}

		ApiTaskHelper.doGetPersonalRecord(OnGetRecordDone, page, DataManager.GetInstance().m_strFENTATRAToken);
	}

	private void DoGetWorldRecord(int page) {
		m_bIsApiRunning = true;
		m_eRetryState = RETRY_STATE.RETRY_GET_WORLD_RECORD;
		if (page == 1) {
			DataManager.GetInstance().m_ListRankData.Clear();
		}

		ApiTaskHelper.doGetWorldRecord(OnGetRecordDone, page, DataManager.GetInstance().m_strFENTATRAToken);
	}

	private void DoGetFriendsRecord(int page) {
		m_bIsApiRunning = true;
		m_eRetryState = RETRY_STATE.RETRY_GET_FRIENDS_RECORD;
		if (page == 1) {
			DataManager.GetInstance().m_ListRankData.Clear();
		}

		// The friends query also sends the Facebook access token.
		ApiTaskHelper.doGetFriendsRecord(OnGetRecordDone, page, DataManager.GetInstance().m_strFENTATRAToken, FB.AccessToken);
	}

	/// <summary>
	/// Example with total_pages 3: page 1 clears the list, adds "myself" and its rows, queues 50
	/// and requests page 2; page 2 adds rows, queues 50 and requests page 3; on page 3 page equals
	/// totalPages, so 100 is queued and Update builds the rows.
	/// </summary>
	private void OnGetRecordDone(ApiTaskHelper.API_STATE state, string resultString) {
		if (state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS) {
			//Success
			if (DataManager.IsDebugMode) print("OnGetRecordDone " + resultString);
			MessageData data = new MessageData();
			try {
				IDictionary jsonObject = Json.Deserialize(resultString) as IDictionary;
				if (jsonObject != null) {
					string status = null;
					if (jsonObject["status"] != null) {
						status = jsonObject["status"].ToString();
					}
					if (status != null && status.Equals("ok")) {
						data.target = m_LoadingBar;
						data.funcName = "UpdateProgress";

						int page = 0;
						if (jsonObject["current_page"] != null) {
							// A missing current_page leaves page at 0, and TryParse also writes 0
							// when parsing fails; 0 is below any positive total, so page 1 is
							// requested next.
							Int32.TryParse(jsonObject["current_page"].ToString(), out page);
						}

						// The player's own entry is added only with the first page (page 0 or 1),
						// ahead of that page's rows.
						if (jsonObject["myself"] != null && page < 2) {
							IDictionary myself = jsonObject["myself"] as IDictionary;
							if (myself != null) {
								RankData rd = new RankData();
								rd.SetData(myself);
								DataManager.GetInstance().m_ListRankData.Add(rd);
							}
						}
						if (jsonObject["rank_data"] != null) {
							List<object> rankData = jsonObject["rank_data"] as List<object>;
							if (rankData != null) {
								//iterate over all items of the list
								foreach (object rank in rankData) { 
									RankData rd = new RankData();
									// Each element is passed on as IDictionary; an element that is
									// not an object reaches SetData as null.
									rd.SetData(rank as IDictionary);
									DataManager.GetInstance().m_ListRankData.Add(rd);
								}
							}
						}

						int totalPages = 0;
						if (jsonObject["total_pages"] != null) {
							Int32.TryParse(jsonObject["total_pages"].ToString(), out totalPages);
						}
						// Intermediate pages queue 50 and request the next page directly from this
						// callback; the return skips clearing m_bIsApiRunning, so it stays set
						// until the final page or a failure.
						if (page < totalPages) {
							data.value = 50F;
							m_MsgQueue.Enqueue(data);

							m_Func(page+1);

							return;
						}
						
						data.value = 100F;
					} else {
						data.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				} else {
					data.retryMessage = Localization.Get("UnknownErrorMsg");
				}

				m_MsgQueue.Enqueue(data);
			} catch (Exception ex) {
				if (DataManager.IsDebugMode) print("OnGetRecordDone Error " + ex.ToString());
				data.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(data);
			}
		} else if (state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT) {
			//Timeout
			if (DataManager.IsDebugMode) print("OnGetRecordDone timeout");
			MessageData data = new MessageData();
			data.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(data);
		} else if (state == ApiTaskHelper.API_STATE.API_STATE_ERROR) {
			//Error
			if (DataManager.IsDebugMode) print("OnGetRecordDone error " + resultString);
			MessageData data = new MessageData();
			data.retryMessage = resultString;
			m_MsgQueue.Enqueue(data);
		}
		// Reached after the final page and after every failure.
		m_bIsApiRunning = false;
	}
	
	/// <summary>
	/// Resumes at the step stored in m_eRetryState: a failed Facebook login goes back through
	/// FriendsTouched, a failed bind repeats the bind, and a failed fetch restarts the active tab
	/// from page 1, which clears the list.
	/// </summary>
	override protected void RetryRightCallback(GameObject obj) {
		base.RetryRightCallback(obj);

		m_LoadingBar.SetActive(true);
		m_LoadingBar.SendMessage("ResetInitialState");
		
		if (m_eRetryState == RETRY_STATE.RETRY_FB_SDK_LOGIN) {
			FriendsTouched();
		} else if (m_eRetryState == RETRY_STATE.RETRY_FB_BIND) {
			DoFBBind();
		} else {
			m_Func(1);
		}
	}
	
	override protected void RetryLeftCallback(GameObject obj) {
        base.RetryLeftCallback(obj);
		
		m_LoadingBar.SetActive(false);
    }

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so the children are also detached to keep
	/// the old rows out of the grid's Reposition in ShowResult.
	/// </summary>
	private void RemoveAllChildren() {
		UIGrid grid = ScrollViewGrid.GetComponent<UIGrid>();
		foreach (Transform child in grid.transform) {
			Destroy(child.gameObject);            
		}
		grid.transform.DetachChildren();
	}

	/// <summary>
	/// The personal tab uses the user-row prefab and passes list index plus one as the position, so
	/// the third row gets {2, 3, score}; other tabs pass the server rank and flag index 0 as first.
	/// </summary>
	private void ShowResult() {
		m_LoadingBar.SetActive(false);
		
		string objectName;
		if (m_iButtonTag == 0) {
			objectName = "RankingUserObject";
		} else {
			objectName = "RankingObject";
		}

		RemoveAllChildren();

		for (int i=0; i<DataManager.GetInstance().m_ListRankData.Count; i++) {
			RankData rd = DataManager.GetInstance().m_ListRankData[i];

			GameObject newObj = Instantiate(Resources.Load(objectName)) as GameObject;
			newObj.transform.parent = ScrollViewGrid.transform;
			newObj.transform.localScale = Vector3.one;
			newObj.transform.localPosition = Vector3.zero;
			if (m_iButtonTag != 0) {
				bool isFirst = false;
				if (i == 0) {
					isFirst = true;
				}
				object[] parameters = {i, rd.m_iRank, rd.m_iScore, isFirst, rd.m_strNickName, rd.m_strMemberPic};
				newObj.SendMessage("InitializeData", parameters);
			} else {
				object[] parameters = {i, i+1, rd.m_iScore};
				newObj.SendMessage("InitializeUserData", parameters);
			}
		}

		UIGrid grid = ScrollViewGrid.GetComponent<UIGrid>();
		grid.Reposition();
		// The scroll position goes back to the top after the grid is refilled.
		ScrollBar.value = 0.0F;
	}

	//Public function
	//SimpleButton
	public void NewGameButtonOnTouched() {
		if (m_bIsApiRunning == true) return;
		// Reports time spent on this screen as whole seconds since the scene loaded.
		GATrackingEvent((long)Time.timeSinceLevelLoad);
		if (DataManager.GetInstance().m_bIsFirstPlay == true) {
			Application.LoadLevel("StoryScene");
		} else {
			DataManager.GetInstance().m_strNextSceneName = "InGameScene";
			Application.LoadLevel("LoadingScene");
		}
	}
	public void MenuButtonOnTouched() {
		if (m_bIsApiRunning == true) return;
		GATrackingEvent((long)Time.timeSinceLevelLoad);
		Application.LoadLevel("MenuScene");
	}
	public void CollectButtonOnTouched() {
		if (m_bIsApiRunning == true) return;
		GATrackingEvent((long)Time.timeSinceLevelLoad);
		Application.LoadLevel("CollectionScene");
	}

	//Message
	void Update () {
		if (m_MsgQueue != null && m_MsgQueue.Count > 0) {
			MessageData data = m_MsgQueue.Dequeue();

			if (data.target != null) {
            	data.target.SendMessage(data.funcName, data.value);
			}

			if (data.retryMessage != null) {
				OpenRetryBox(data.retryMessage, gameObject.transform);
			}

			// The "FB" marker has no target and is queued only after a successful bind; it saves
			// the login record, logs the conversion and opens the friends tab. Otherwise 100 means
			// the final page arrived, and rows are built 0.3 seconds later.
			if ("FB".Equals(data.funcName)) {
				DataManager.GetInstance().m_strLoginRecord = "FB";
				PlayerPrefs.SetString("LoginRecord", DataManager.GetInstance().m_strLoginRecord);
				PlayerPrefs.Save();

				GATrackingFB();

				ButtonOnTouched(2);
			} else if (data.value != null && (float)data.value == 100F) {
				Invoke("ShowResult", 0.3F);
			}
        }
	}

	public void ScrollOnValueChanged() {
		// A hidden scroll bar hides both arrows; at the top (0) only the down arrow shows, within
		// 0.001 of 1 only the up arrow shows, and in between both are shown.
		if (ScrollBar.alpha == 0.0F) {
			DownArrow.alpha = 0.0F;
			UPArrow.alpha = 0.0F;
		} else {
			if (ScrollBar.value == 0.0F) {
				DownArrow.alpha = 1.0F;
				UPArrow.alpha = 0.0F;
			} else if (ScrollBar.value >= 1F-0.001F) {
				DownArrow.alpha = 0.0F;
				UPArrow.alpha = 1.0F;
			} else {
				DownArrow.alpha = 1.0F;
				UPArrow.alpha = 1.0F;
			}
		}
	}

	//Event
	public void PersonTouched() {
		if (m_bIsApiRunning == true) return;
		ButtonOnTouched(0);
	}
	public void WorldTouched() {
		if (m_bIsApiRunning == true) return;
		ButtonOnTouched(1);
	}
	public void FriendsTouched() {
		if (m_bIsApiRunning == true) return;
		// A Facebook account opens the tab at once; a guest goes through init, login and bind
		// first, with the loading bar shown.
		if ("FB".Equals(DataManager.GetInstance().m_strLoginRecord)) {
			ButtonOnTouched(2);
		} else {
			m_eRetryState = RETRY_STATE.RETRY_FB_SDK_LOGIN;
            m_LoadingBar.SetActive(true);
            m_LoadingBar.SendMessage("ResetInitialState");

			m_bFBLoginCallback = false;
            // FB.Init runs again when the SDK is not initialized or on Android; otherwise login
            // starts immediately.
            if (!FB.IsInitialized || Application.platform == RuntimePlatform.Android) {
                FB.Init(OnFBInitComplete);
            } else {
                OnFBInitComplete();
            }
        }
	}

	private void OnFBInitComplete() {
		DoFBLogin();
	}

	private void DoFBLogin() {
		FB.Login("read_stream,publish_stream,user_checkins,friends_checkins,publish_checkins,email,user_friends", OnFBLoginCallback);
	}

	private void OnFBLoginCallback(FBResult result) {
		if (result.Error != null) {
			print("fb has error occur " + result.Error);
			OpenRetryBox(Localization.Get("UnknownErrorMsg"), gameObject.transform);
			return;
		}

		if (!FB.IsLoggedIn) {
			if (DataManager.IsDebugMode) print("fb is not login");
			OpenRetryBox(Localization.Get("FBFailedMsg"), gameObject.transform);
		} else {
			// Only the first successful callback of an attempt starts a bind.
			if (!m_bFBLoginCallback) {
				m_bFBLoginCallback = true;
				if (DataManager.IsDebugMode) print("OnFBLoginCallback");

				DoFBBind();
			}
		}
	}

	private void DoFBBind() {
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
				IDictionary jsonObject = Json.Deserialize(resultString) as IDictionary;
				// If the reply is not an object or has no "status", this line throws, and the
				// catch queues the generic error.
				string status = jsonObject["status"].ToString();
				if (status.Equals("ok")) {
					// "FB" is only a marker for Update; this message has no target.
					data.funcName = "FB";
					DataManager.GetInstance().m_strLoginRecord = "FB";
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

	private void GATrackingEvent(long time) {
		// The elapsed seconds are sent in the event's value field.
		googleAnalytics.LogEvent("停留時間", "排行榜", string.Empty, time);
	}

	private void GATrackingFB() {
		googleAnalytics.LogEvent("訪客帳號轉臉書", "好友排行榜", string.Empty, 0);
	}

	private void GATrackingScreen(string title) {
		googleAnalytics.LogScreen(title);
	}
}
