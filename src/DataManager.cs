/*
 * Holds the game's shared settings, saved preferences, data tables and in-game object lookups in
 * one instance, created on demand by GetInstance. Initialized reads locale, sound, first-play,
 * login, account and flag values from PlayerPrefs and creates and saves a device token on first
 * run. It also restores the newly collected enemy IDs from JSON and creates every data and object
 * dictionary empty. Scripts such as the cloud sprite and the dizzy trap read these fields
 * directly. Initialized must therefore run before any dictionary is used, and running it again
 * empties them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Data manager.
/// </summary>
public class DataManager
{
	#region public
    /// <summary>
    /// Static, so it lives apart from the instance and starts false; nothing here sets it.
    /// </summary>
    public static bool   IsDebugMode;

	/// <summary>登入資訊</summary>
	public string m_strLoginRecord;

	/// <summary>App版號</summary>
	public string m_strBundleVersion;

	/// <summary>platform</summary>
	public string m_strPlatform;

	/// <summary>目前語言</summary>
	public string m_strLanguage;

	/// <summary>目前語系</summary>
	public string m_strLocale;

	/// <summary>DeviceToken</summary>
	public string m_strDeviceToken;

	/// <summary>音效關閉</summary>
	public bool m_bSoundOff;

	/// <summary>設備晝夜</summary>
	public bool m_bIsDay;

	/// <summary>版本更新是否按過跳過按鈕</summary>
	public int m_iPressLoading;

	/// <summary>夜光打開Notification App</summary>
	public bool m_bOpenApp;

	/// <summary>retention是否送或過期</summary>
	public bool m_bRetentionSendOrExpire;

	/// <summary>IP位置</summary>
	public string m_strAppIP;

	/// <summary>Port號碼</summary>
	public int m_iAppPort;

	/// <summary>FacebookAccessToken</summary>
	public string m_strFBAccessToken;

	/// <summary>BBGTOKEN</summary>
	public string m_strFENTATRAToken;

	/// <summary>SeX</summary>
	public string m_strSex;

	/// <summary>流水號</summary>
	public string m_strAccount;

	/// <summary>密碼</summary>
	public string m_strPassword;

    /// <summary>是否第一次遊玩遊戲</summary>
    public bool m_bIsFirstPlay;

    /// <summary>選單事件時間</summary>
    public string m_strMenuDateTime;

    /// <summary>是否為劇情進入遊戲</summary>
    public bool m_bIsFromStory;

    /// <summary>下個場景要呼叫的場景名稱</summary>
    public string m_strNextSceneName;

	/// <summary>敵人狀態</summary>
	public enum EnemyState
    {
        /// <summary>
        /// Numbered 0 to 4 in declaration order; STATE_TIPS makes the dizzy trap run a click-only
        /// countdown with no timed tween.
        /// </summary>
        STATE_NONE = 0,
        STATE_INGAME,
        STATE_TIPS,
        STATE_COLLECT,
        STATE_RESULT
    };
    #endregion

	/// <summary>敵人狀態變數</summary>
	public EnemyState m_eEnemyState;

    /// <summary>图片存放路径</summary>
    public string m_strImagePath = Application.persistentDataPath + "/ImageCache/";
	
	/// <summary>Assets path</summary>
	public string m_strStreamingAssetsPath = string.Empty;

	/// <summary>條件資料集</summary>
	public Dictionary<string, List<ConditionData>> m_DictConditions;

	/// <summary>條件判斷資料集</summary>
	public Dictionary<string, bool> m_DictConditionSatisfy;

	/// <summary>敵人資料集</summary>
	public Dictionary<string, EnemyData> m_DictEnemyData;

	/// <summary>子彈資料集</summary>
	public Dictionary<string, BulletData> m_DictBulletData;

	/// <summary>特效資料集</summary>
	public Dictionary<string, EffectData> m_DictEffectData;

	/// <summary>道具資料集</summary>
	public Dictionary<string, ToolData> m_DictToolData;

	/// <summary>圖鑑資料集</summary>
	public Dictionary<string, CollectionData> m_DictCollectionData;

    /// <summary>排行榜</summary>
    public List<RankData> m_ListRankData;

    /// <summary>新發現的敵人</summary>
    public List<string> m_ListNewCollected;

    /// <summary>新紀錄</summary>
    public bool m_bIsNewHighScore;

    /// <summary>遊戲內敵人GameObject</summary>
    public Dictionary<string, GameObject> m_DictEnemyObjects;
	
	/// <summary>遊戲內道具GameObject</summary>
	public Dictionary<string, GameObject> m_DictToolObjects;

	/// <summary>遊戲內子彈GameObject</summary>
	public Dictionary<string, GameObject> m_DictBulletObjects;

	/// <summary>遊戲內特效GameObject</summary>
	public Dictionary<string, GameObject> m_DictEffectObjects;

	#region private
	/// <summary>實體</summary>
	static DataManager m_Instance = null;
	#endregion
	
	/// <summary>建構子</summary>
	private DataManager()
	{}
	
	/// <summary>拿DataManager的實體</summary>
	/// <returns>DataManager實體</returns>
	public static DataManager GetInstance()
	{
		// Created on the first call; later calls return the same object, whose fields stay null or
		// default until Initialized runs.
		if (m_Instance == null) 
		{
			m_Instance = new DataManager();
		}
		return  m_Instance;
	}

	/// <summary>
	/// 初始化資料
	/// </summary>
	public void Initialized() 
	{
        m_strBundleVersion = "1.1.0.0";

		#region 抓取連線設定
		// 抓取 Assets 的路徑
		if(Application.platform != RuntimePlatform.Android)
		{
			m_strStreamingAssetsPath = "file://" + Application.streamingAssetsPath;
		}
		else
		{
			m_strStreamingAssetsPath = Application.streamingAssetsPath;
		}

		m_bIsFromStory = false;
		m_strNextSceneName = string.Empty;

        // A saved Locale wins. Otherwise the language comes from the DevicesLanguage preference,
        // English if absent, and becomes the locale without being saved here.
        m_strLocale = PlayerPrefs.GetString("Locale", string.Empty);

        if(m_strLocale.Length > 0)
            Localization.language = m_strLocale;
        else
        {
            Localization.language = PlayerPrefs.GetString("DevicesLanguage", "English");
            m_strLocale = Localization.language;
        }
            

        //判斷是了os
        if (Application.platform == RuntimePlatform.Android)
        {
            m_strPlatform = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_strPlatform = "ios";
        }
        // This has to follow the language choice above, since the Language key is looked up in the
        // language just set.
        m_strLanguage = Localization.Get("Language");

		//設定下拉是否關音效
		m_bSoundOff = PlayerPrefs.GetInt("SoundOff")==0? false : true;

        // The default of 1 makes a player with no saved FirstPlay count as first-time.
        m_bIsFirstPlay = (PlayerPrefs.GetInt("FirstPlay", 1) == 0) ? false : true;
        m_strMenuDateTime = string.Empty;

		//登入記錄
		m_strLoginRecord = PlayerPrefs.GetString("LoginRecord", string.Empty);

		//抓帳密
        m_strAccount = PlayerPrefs.GetString("Account", string.Empty);
        m_strPassword = PlayerPrefs.GetString("Password", string.Empty);

		string strTemp = PlayerPrefs.GetString("DeviceToken", string.Empty);
        // On the first run the device's unique identifier is stored, so later runs read back the
        // same token.
        if (strTemp.Length == 0)
        {
            m_strDeviceToken = SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString("DeviceToken", m_strDeviceToken);
            PlayerPrefs.Save();
        }
        else
        {
            m_strDeviceToken = strTemp;
        }

        m_bIsNewHighScore = false;

        string strNewCollected = PlayerPrefs.GetString("NewCollected", string.Empty);
        m_ListNewCollected = new List<string>();

        if (strNewCollected.Length > 0)
        {
            // The preference holds a JSON array, and each element is kept in its string form, e.g.
            // ["E01","E02"] gives two IDs.
            List<object> newCollectedArray = Facebook.MiniJSON.Json.Deserialize(strNewCollected) as List<object>;
            foreach (object enemyId in newCollectedArray)
            {
                m_ListNewCollected.Add(enemyId.ToString());
            }
        }

		m_eEnemyState = EnemyState.STATE_NONE;
		// Each call replaces these with new empty collections, dropping anything loaded before.
		m_DictConditions 			= new Dictionary<string, List<ConditionData>>();
		m_DictConditionSatisfy 		= new Dictionary<string, bool>();
		m_DictEnemyData 			= new Dictionary<string, EnemyData>();
		m_DictBulletData 			= new Dictionary<string, BulletData>();
		m_DictEffectData 			= new Dictionary<string, EffectData>();
		m_DictToolData				= new Dictionary<string, ToolData>();
		m_DictCollectionData		= new Dictionary<string, CollectionData>();
		m_ListRankData				= new List<RankData>();

		// Night is the setting each time this runs.
		m_bIsDay = false;


        m_DictEnemyObjects = new Dictionary<string, GameObject>();
        m_DictToolObjects = new Dictionary<string, GameObject>();
        m_DictBulletObjects = new Dictionary<string, GameObject>();
        m_DictEffectObjects = new Dictionary<string, GameObject>();

        m_iPressLoading = PlayerPrefs.GetInt("PressLoading", 0);
        // Any nonzero stored value counts as true, and a missing key counts as false.
        m_bOpenApp = (PlayerPrefs.GetInt("OpenApp", 0) != 0) ? true : false;
        m_bRetentionSendOrExpire = (PlayerPrefs.GetInt("Retention", 0) != 0) ? true : false;
        #endregion
    }
}
