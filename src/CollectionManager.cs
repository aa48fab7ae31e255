/*
 * Runs the collection screen. It fetches the collected-enemy list page by page, stores each entry
 * in the shared DataManager dictionary, then lays out one grid cell per entry and shows the
 * collected percentage. The API callback only builds MessageData items and enqueues them on the
 * inherited m_MsgQueue; Update takes one per frame to advance the loading bar, open a retry box,
 * or, at value 100, schedule ShowResult. Clicking a cell sends ShowDesp back here to open the
 * description panel, and CloseDesp hides it.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using System;

using UnityEngine;

public class CollectionManager : BaseControl {

	public GoogleAnalyticsV3 googleAnalytics;
	
	public UIPanel ScrollViewPanel;
	public GameObject ScrollViewGrid;
	public UISprite DownArrow;
	public UISprite UPArrow;
	public UIScrollBar ScrollBar;
	
	private GameObject m_Description;
	private GameObject m_OMIObject;
	private GameObject m_cOMIObject;
	private UILabel m_OMIName;
	private UILabel m_OMIDesp;
	private UISprite m_Digit1;
	private UISprite m_Digit2;
	private UISprite m_Digit3;
	private GameObject m_LoadingBar;
	
	/// <summary>
	/// Counts entries marked collected across all pages and is reset when page 1 is requested; it
	/// is the numerator of the percentage in ShowResult.
	/// </summary>
	private int m_iCollectdNum;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_Description = GameObject.Find("DescriptionObject");
		m_OMIObject = GameObject.Find("OMISprite");
		m_OMIName = GameObject.Find("OMIName").GetComponent<UILabel>();
		m_OMIDesp = GameObject.Find("OMIDesp").GetComponent<UILabel>();
		
		m_Digit1 = GameObject.Find("num1").GetComponent<UISprite>();
		m_Digit2 = GameObject.Find("num2").GetComponent<UISprite>();
		m_Digit3 = GameObject.Find("num3").GetComponent<UISprite>();
		m_LoadingBar = GameObject.Find("LoadingBar");
	}
	
	// Use this for initialization
	void Start ()
	{
		GATrackingScreen();
		DataManager.GetInstance().m_eEnemyState = DataManager.EnemyState.STATE_COLLECT;
		m_Description.SetActive(false);
		
		m_eRetryState = RETRY_STATE.RETRY_GET_COLLECTION;
		DoGetCollectedEnemyList(1);
	}

	void DoGetCollectedEnemyList (int page)
	{
		m_bIsApiRunning = true;
		
		// Page 1 starts a fresh fetch, so the count and the shared dictionary are emptied; later
		// pages append to them.
		if (page == 1)
		{
			m_iCollectdNum = 0;
			DataManager.GetInstance().m_DictCollectionData.Clear();
		}
		
		ApiTaskHelper.doGetCollectedEnemyList (new ApiTaskHelper.CallbackDelegate (OnGetCollectedEnemyListDone), page, DataManager.GetInstance().m_strFENTATRAToken, DataManager.GetInstance().m_strLanguage);
	}

	void OnGetCollectedEnemyListDone (ApiTaskHelper.API_STATE state, string resultString)
	{
		if (state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS) 
		{
			if(DataManager.IsDebugMode)
				print ("OnGetCollectedEnemyListDone " + resultString);
			
			// One message carries either a progress step for the loading bar or a retryMessage
			// that Update shows in a retry box.
			MessageData animMsgData = new MessageData();
			
			try {
				var jsonObject = Json.Deserialize(resultString) as IDictionary;
				
				if (jsonObject != null)
				{
					string status = null;
					
					if (jsonObject["status"] != null)
					{
						status = jsonObject["status"].ToString();
					}
					
					if (status != null && status.Equals("ok"))
					{
						animMsgData.target = m_LoadingBar;
						animMsgData.funcName = "UpdateProgress";
						
						if (jsonObject["enemies"] != null) {
							// Collected Enemy List
							List<object> collectedEnemyList = jsonObject["enemies"] as List<object>;	
							
							foreach (object enemyItem in collectedEnemyList)
							{
								CollectionData data = new CollectionData();
								data.SetData(enemyItem as IDictionary);
								
								// Entries with id en000 are dropped, so they appear neither in the
								// grid nor in the percentage.
								if (!data.m_strEnemyId.Equals("en000"))
								{
									if (data.m_bCollected)
									{
										m_iCollectdNum++;
										
										// An entry is flagged new only when it is collected and
										// its id is in m_ListNewCollected; CollectionOMIScript
										// then keeps its NEW badge visible.
										if (DataManager.GetInstance().m_ListNewCollected.Count > 0)
										{
											if (DataManager.GetInstance().m_ListNewCollected.Find(item => item.Equals(data.m_strEnemyId)) != null)
											{
												data.m_bIsNew = true;
											}
										}
									}
									
									// Dictionary.Add throws on a repeated id, and the catch below
									// turns that into the unknown-error retry box.
									DataManager.GetInstance().m_DictCollectionData.Add(data.m_strEnemyId, data);
								}

							}
						}	
						
						// A missing or unparsable total_pages stays 0, so no further page is
						// requested.
						int totalPage = 0;
						if (jsonObject["total_pages"] != null)
						{
							int.TryParse(jsonObject["total_pages"].ToString(), out totalPage);
						}
						
						int currentPage = 0;
						if (jsonObject["current_page"] != null)
						{
							int.TryParse(jsonObject["current_page"].ToString(), out currentPage);
						}						
						
						// For example, current_page 1 of total_pages 3 queues a 50 step and
						// requests page 2. The return skips clearing m_bIsApiRunning while that
						// request is pending, and only the last page reaches 100.
						if (currentPage < totalPage)
						{
							animMsgData.value = 50.0f;
							m_MsgQueue.Enqueue(animMsgData);
							
							DoGetCollectedEnemyList(currentPage + 1);
							return;
						}
						
						animMsgData.value = 100.0f;
						
					}
					else
					{
						animMsgData.retryMessage = Localization.Get("UnknownErrorMsg");
					}
				}
				else
				{
					animMsgData.retryMessage = Localization.Get("UnknownErrorMsg");
				}
					
				m_MsgQueue.Enqueue(animMsgData);
			} 
			catch (Exception ex)
			{
				if(DataManager.IsDebugMode)
					print ("OnGetCollectedEnemyListDone Error " + ex.ToString ());
				animMsgData.retryMessage = Localization.Get("UnknownErrorMsg");
				m_MsgQueue.Enqueue(animMsgData);
			}
				
		} 
		else if (state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT) 
		{
			if(DataManager.IsDebugMode)
				print ("OnGetCollectedEnemyListDone timeout");
			
			MessageData animMsgData = new MessageData();
			
			animMsgData.retryMessage = Localization.Get("NetworkConnectFailedMsg");
			m_MsgQueue.Enqueue(animMsgData);
		} 
		else if (state == ApiTaskHelper.API_STATE.API_STATE_ERROR) 
		{
			if(DataManager.IsDebugMode)
				print ("OnGetCollectedEnemyListDone error " + resultString);
			
			MessageData animMsgData = new MessageData();
			
			// For API errors, the result string itself becomes the retry text.
			animMsgData.retryMessage = resultString;
			m_MsgQueue.Enqueue(animMsgData);
		}

		m_bIsApiRunning = false;
	}
	
	protected override void RetryRightCallback(GameObject obj)
	{
		base.RetryRightCallback(obj);
		
		m_LoadingBar.SetActive(true);
		m_LoadingBar.SendMessage("ResetInitialState");
		
		DoGetCollectedEnemyList(1);
	}
	
	protected override void RetryLeftCallback(GameObject obj)
	{
		base.RetryLeftCallback(obj);
		
		m_LoadingBar.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_MsgQueue != null && m_MsgQueue.Count > 0)
		{
			
			MessageData animMsgData = m_MsgQueue.Dequeue();
			
			if (animMsgData.target != null)
			{
				animMsgData.target.SendMessage(animMsgData.funcName, animMsgData.value);
			}
			
			if (animMsgData.retryMessage != null)
			{
				OpenRetryBox(animMsgData.retryMessage, gameObject.transform);
			}
			
			// ShowResult runs 0.3 seconds after the final 100 step.
			if ((float)animMsgData.value == 100.0f)
			{
				Invoke("ShowResult", 0.3f);
			}
		}
	}
	
	void RemoveAllChildren()
	{
		UIGrid grid = ScrollViewGrid.GetComponent<UIGrid>();
		
		foreach (Transform child in grid.transform)
		{
			Destroy(child.gameObject);
		}
		
		// Destroy takes effect only after the current frame, so the children are also detached
		// now; otherwise the grid's Reposition in ShowResult would still lay them out.
		grid.transform.DetachChildren();
	}
	
	void ShowResult()
	{
		m_LoadingBar.SetActive(false);
		
		float fViewX = ScrollViewPanel.GetViewSize().x;
		
		RemoveAllChildren();
		
		List<string> keyList = new List<string>(DataManager.GetInstance().m_DictCollectionData.Keys);
		int iDataCount = DataManager.GetInstance().m_DictCollectionData.Count;
		
		// Rows of three, rounded up: 7 entries give 7 / 3 + 1 = 3 rows, and the last row holds
		// only keyList[6] in the left slot.
		int iTotalOMINum = iDataCount % 3 == 0 ? iDataCount / 3 : iDataCount / 3 + 1;
		
		for (int i = 0; i < iTotalOMINum; i++)
		{
			GameObject omiGroup = new GameObject();
			omiGroup.transform.parent = ScrollViewGrid.transform;	
			omiGroup.transform.localScale = Vector3.one;
			omiGroup.transform.localPosition = Vector3.zero;
			
			// The left, middle and right cells sit at minus a third, zero and plus a third of the
			// panel's view width.
			CreateResultObject(omiGroup.transform, -fViewX / 3.0f, keyList[i * 3]);
			
			if (i * 3 + 1 < iDataCount)
			{
				CreateResultObject(omiGroup.transform, 0 , keyList[i * 3 + 1]);
			}
			
			if (i * 3 + 2 < iDataCount)
			{
				CreateResultObject(omiGroup.transform, fViewX / 3.0f , keyList[i * 3 + 2]);
			}
		}
		
		UIGrid grid = ScrollViewGrid.GetComponent<UIGrid>();
		grid.Reposition();
		
		// The percentage is truncated to an integer: 5 collected of 24 entries gives 20.83, shown
		// as 20, so num2 gets digit 2 and num3 gets digit 0.
		int iPercent = (int)(((float)m_iCollectdNum / (float)keyList.Count) * 100.0f);
		// Below 10 only num3 shows; from 10 to 99, num2 and num3 show; at 100, num1 is set to one
		// and the other two digits are left unchanged.
		if (iPercent < 10)
		{
            m_Digit3.spriteName = "UI_number_0" + iPercent;
            
            m_Digit1.enabled = false;
			m_Digit2.enabled = false;
		}
		else if (iPercent < 100)
		{
			m_Digit1.enabled = false;
            m_Digit2.spriteName = "UI_number_0" + iPercent / 10;
            
			m_Digit3.spriteName = "UI_number_0" + iPercent % 10;
		}
		else
		{
			m_Digit1.spriteName = "UI_number_01";
		}
		
		// New flags last for this visit only: both the in-memory list and the saved NewCollected
		// preference are emptied after the grid is built.
		DataManager.GetInstance().m_ListNewCollected.Clear();
		PlayerPrefs.SetString("NewCollected", string.Empty);
		PlayerPrefs.Save();
	}
	
	void CreateResultObject(Transform parent, float x, string key)
	{
		// The cell prefab is loaded from Resources and receives its key through InitializeData in
		// CollectionOMIScript.
		GameObject omi = Instantiate(Resources.Load("CollectionOMIObject")) as GameObject;
		omi.transform.parent = parent;
		omi.transform.localScale = Vector3.one;
		
		omi.transform.localPosition = new Vector3(x, 0,0);
		
		omi.SendMessage("InitializeData", key);
	}
	
	void ShowDesp(string key)
	{
		if (!DataManager.GetInstance().m_DictCollectionData.ContainsKey(key)) {
			return;
		}

		CollectionData data = DataManager.GetInstance().m_DictCollectionData[key];
	
		m_OMIName.text = data.m_strName;
		
		UISprite OMISprite = m_OMIObject.GetComponent<UISprite>();
		if (data.m_bCollected)
		{
			OMISprite.enabled = false;
			// Collected entries replace the placeholder sprite with an instance of the enemy
			// prefab; this indexer needs the id to be present in m_DictEnemyObjects.
			m_cOMIObject = Instantiate(DataManager.GetInstance().m_DictEnemyObjects[data.m_strEnemyId]) as GameObject;
			m_cOMIObject.transform.parent = m_OMIObject.transform;
			m_cOMIObject.transform.localScale = Vector3.one;
			m_cOMIObject.transform.localPosition = Vector3.zero;
			
			m_OMIDesp.text = data.m_strObtainedDesp;
		}
		else
		{
			// Uncollected entries pick a placeholder from the id's last two characters: en007
			// gives 7, so the sprite is UI_collection_badomi_en007. A value above 24, or
			// non-numeric text, falls back to the en001 sprite.
			string code = key.Substring(key.Length - 2);
			int iCode;
			if (!int.TryParse(code, out iCode) || iCode > 24)
			{
				OMISprite.spriteName = "UI_collection_badomi_en001";
			}
			else
			{
				OMISprite.spriteName = "UI_collection_badomi_" + key;
			}

            OMISprite.enabled = true;
			
			m_OMIDesp.text = data.m_strUnobtainedDesp;
		}
		
		m_Description.SetActive(true);
		
		if (m_cOMIObject != null)
		{
			m_cOMIObject.SendMessage("SetDepth", 4);
		}
	}
	
	public void CloseDesp()
	{
		// Clearing the field means a later ShowDesp for an uncollected entry skips the SetDepth
		// call below.
		Destroy(m_cOMIObject);
		m_cOMIObject = null;
		
		m_Description.SetActive(false);
	}
	
	void GATrackingEvent (long time)
	{
		googleAnalytics.gameObject.SetActive(true);
		googleAnalytics.LogEvent("停留時間", "圖鑑", string.Empty, time);
	}
	
	void GATrackingScreen ()
	{
		googleAnalytics.LogScreen("圖鑑使用率");
	}

	#region ClickButton Function
	public void RankButtonOnTouched()
	{
		if (m_bIsApiRunning)
			return;
		
		GATrackingEvent((long)Time.timeSinceLevelLoad);
		
		Application.LoadLevel("RankingScene");
	}
	
	public void NewGameButtonOnTouched()
	{
		if (m_bIsApiRunning)
			return;
		
		GATrackingEvent((long)Time.timeSinceLevelLoad);
		
		
		// A first play goes to the story scene; otherwise the target scene name is stored and the
		// loading scene is opened.
		if (DataManager.GetInstance().m_bIsFirstPlay)
		{
			Application.LoadLevel("StoryScene");
		}
		else
		{
			DataManager.GetInstance().m_strNextSceneName = "InGameScene";
			Application.LoadLevel("LoadingScene");
		}
	}
		
	public void MenuButtonOnTouched()
	{
		if (m_bIsApiRunning)
			return;
		
		GATrackingEvent((long)Time.timeSinceLevelLoad);
		
		Application.LoadLevel("MenuScene");
	}
	
	public void ScrollOnValueChanged()
	{
		// A hidden scroll bar (alpha 0) hides the up arrow. A value at or below 0.016 shows only
		// the down arrow, exactly 1 shows only the up arrow, and anything between shows both.
		if (ScrollBar.alpha == 0.0f)
			UPArrow.alpha = 0.0f;
		else if (ScrollBar.value <= 0.016)
		{
			
			DownArrow.alpha = 1.0f;
			UPArrow.alpha = 0.0f;
		}
		else if (ScrollBar.value == 1.0f)
		{
			DownArrow.alpha = 0.0f;
			UPArrow.alpha = 1.0f;
		}
		else
		{
			DownArrow.alpha = 1.0f;
			UPArrow.alpha = 1.0f;
		}
	}
	#endregion
}
