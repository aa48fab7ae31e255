/*
 * Runs one timed round: Awake looks up scene objects by name and picks the background, Start logs
 * retention, seeds per-enemy counters and sorts the generation conditions, and CountingDown plays
 * a countdown before broadcasting GameStart. During play, EnemyBeKilled and EnemyRun, reached by
 * SendMessage, update kill, escape, combo and score counts and tell the enemy and props generators
 * which conditions are met. EndOfGameTime blocks input, broadcasts GameEnd and two seconds later
 * posts the score. The server reply is queued and handled in Update, one message per frame, and
 * ends in the result screen or a retry box.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameController : BaseControl
{
    /// <summary>
    /// Receives every event sent through GATracking, so it must be assigned in the Inspector or
    /// GATracking throws on the null reference.
    /// </summary>
    public GoogleAnalyticsV3 googleAnalytics;

    private UITexture m_BGTexture;

    /// <summary>
    /// Assigned to the background only when SetUpDayNightBGChanging finds it is day; at night the
    /// background keeps the texture the scene gave it.
    /// </summary>
    public Texture DayTexture;

    // Loading bar
    private GameObject m_LoadingBar;

    // Begin count sprite
    private UISprite m_SpriteCounter;
    private UISprite m_SpriteStartEnd;
    /// <summary>
    /// Countdown step, starting at 1; CountingDown raises it once per second until it reaches
    /// MAX_COUNT.
    /// </summary>
    private int m_iCounter = 1;

    // Counter audio
    private AudioSource m_Sound;
    /// <summary>
    /// CountingDown plays element m_iCounter-1 for counter values 1 to 4, so at least four clips
    /// are needed.
    /// </summary>
    public AudioClip[] CounterAudioClips;

    // Game time
    public static int _TotalGameTime = 45;
    /// <summary>
    /// With m_iCounter starting at 1, a value of 5 gives four countdown steps, the last showing the
    /// start hint, and the game starts on the fifth call.
    /// </summary>
    private const int MAX_COUNT = 5;
    /// <summary>
    /// Inspector value copied into the static _TotalGameTime in Awake, replacing the default of 45.
    /// </summary>
    public int TotalGameTime;

    // Combo
    private GameObject m_ComboManager;
    /// <summary>
    /// Number of kills chained within ComboTimeGap of each other; the first kill of a chain leaves
    /// it at 0 and the second makes it 1.
    /// </summary>
    private int m_iComboCount;
    /// <summary>
    /// False until the first kill, so the very first kill can never extend a combo.
    /// </summary>
    private bool m_bAlreadyKillOneEnemy;
    /// <summary>
    /// Timestamp passed with the previous kill, compared against the next kill's timestamp.
    /// </summary>
    private float m_fLastKillEnemyTime;
    /// <summary>
    /// Largest gap between kill timestamps, inclusive, that keeps a combo going; EnemyBeKilled
    /// reads this field, not the static copy.
    /// </summary>
    public float ComboTimeGap;
    public static float _ComboTimeGap = 1.0f;

    // Score
    private GameObject m_ScoreManager;
    /// <summary>
    /// Score of the current round, reset to 0 in Awake, raised by EnemyBeKilled and sent to the
    /// server by DoUpdateFightResult.
    /// </summary>
    public static int _TotalScore = 0;

    /// <summary>
    /// Enemy conditions keyed as CountType_KillRun_EnemyCode; lookups use a leading 1 for
    /// cumulative counts and 0 for consecutive counts, and a middle 0 for kills and 1 for escapes.
    /// </summary>
    private Dictionary<string, List<ConditionData>> m_EGenerateData = new Dictionary<string, List<ConditionData>>();
    /// <summary>
    /// Combo conditions grouped by the combo count that fires them; a group fires each time
    /// m_iComboCount reaches that exact value.
    /// </summary>
    private Dictionary<int, List<ConditionData>> m_CGenerateData = new Dictionary<int, List<ConditionData>>();
    /// <summary>
    /// Score conditions grouped by score threshold; a group fires once when _TotalScore reaches it
    /// and is then removed, so it cannot fire again this round.
    /// </summary>
    private Dictionary<int, List<ConditionData>> m_SGenerateData = new Dictionary<int, List<ConditionData>>();

    private GameObject m_PropsGenerator;

    // Game blocking
    private BoxCollider m_BlockingLayer;

    // Game pause
    private GameObject m_GamePauseLayer;

    // Fighter
    private GameObject m_OMIPlayer;

    // Audio
    public AudioClip BackgoundAudioClip;
    public AudioClip ShowResultAudioClip;

    // New enemies
    private string m_strNewEnemies;

    // Enemy data
    private GameObject m_EnemyGenerator;
    /// <summary>
    /// Consecutive kills per enemy code; all four counter dictionaries are seeded in Start with one
    /// zero entry per enemy code.
    /// </summary>
    private Dictionary<string, int> m_DictContinueKill;
    private Dictionary<string, int> m_DictContinueRun;
    /// <summary>
    /// Cumulative kills per enemy code; the en000 entry rises on every kill, and
    /// DoUpdateFightResult reports the codes with a positive count.
    /// </summary>
    private Dictionary<string, int> m_DictAddKill;
    private Dictionary<string, int> m_DictAddRun;
    /// <summary>
    /// Code of the previous kill, empty before the first kill; decides whether a kill continues a
    /// streak.
    /// </summary>
    private string m_strLastEnemyKill;
    private string m_strLastEnemyRun;
    /// <summary>
    /// Returns the live dictionary itself, so callers see later kills, and any change they make
    /// alters the counts used for conditions and reporting.
    /// </summary>
    public Dictionary<string, int> KillEnemyCountDict
    {
        get
        {
            return m_DictAddKill;
        }
    }

    // Missile
    private Rect m_MissileDetectRect;

    protected override void Awake()
    {
        base.Awake();

        m_strNewEnemies = string.Empty;

        m_BGTexture = GameObject.Find("BGTexture").GetComponent<UITexture>();

        // Needs m_BGTexture from the lookup above; also sets the shared day flag that Start uses
        // to filter conditions.
        SetUpDayNightBGChanging();

        // Each lookup needs an object with exactly this name in the scene; when Find returns null,
        // the GetComponent calls throw here and the plain fields stay null.
        m_SpriteCounter = GameObject.Find("GameCounter").GetComponent<UISprite>();
		m_SpriteStartEnd = GameObject.Find("GameHint").GetComponent<UISprite>();

        m_LoadingBar = GameObject.Find("LoadingBar");

        m_ComboManager = GameObject.Find("ComboManager");

        m_ScoreManager = GameObject.Find("ScoreManager");

        m_PropsGenerator = GameObject.Find("PropsGenerator");
        m_EnemyGenerator = GameObject.Find("EnemyGenerator");

        m_BlockingLayer = GameObject.Find("GameBlockLayer").GetComponent<BoxCollider>();

        m_GamePauseLayer = GameObject.Find("GamePauseLayer");

        m_OMIPlayer = GameObject.Find("OMIPlayer");

        m_Sound = GetComponent<AudioSource>();

        // Copies Inspector values into statics and clears the score, so each scene load starts
        // from these values.
        _TotalGameTime = TotalGameTime;
        _TotalScore = 0;
        _ComboTimeGap = ComboTimeGap;

        // Missile detect range
        GameObject missileTriggerBox = GameObject.Find("MissileTriggerBox");
        BoxCollider missileTriggerBoxCollider = missileTriggerBox.GetComponent<BoxCollider>();
        Vector3 boxColliderCenter = missileTriggerBox.transform.position;
        Vector3 boxColliderSize = missileTriggerBoxCollider.bounds.size;
        // Builds a rectangle centred on the trigger box's transform position with the collider's
        // world size; a position of (0, -1) and a size of (2, 1) give a rect spanning x -1 to 1
        // and y -1.5 to -0.5.
        m_MissileDetectRect = new Rect(boxColliderCenter.x - (boxColliderSize.x * 0.5f),
                                       boxColliderCenter.y - (boxColliderSize.y * 0.5f),
                                       boxColliderSize.x,
                                       boxColliderSize.y);
    }

    /// <summary>
    /// Treats 05:00 through 17:00 as day: hours 5 to 16 count at any minute and hour 17 only at
    /// minute 0, so 17:00 is day and 17:01 is night.
    /// </summary>
    public void SetUpDayNightBGChanging()
    {
        int iHour = DateTime.Now.Hour;
        int iMinute = DateTime.Now.Minute;
        DataManager.GetInstance().m_bIsDay = (iHour >= 5 && iHour <= 17 && (iHour == 17 ? iMinute == 0 : true));
        if (DataManager.GetInstance().m_bIsDay)
        {
            m_BGTexture.mainTexture = DayTexture;
        }
    }
	
	void Start()
    {
        // Retention
        if (!DataManager.GetInstance().m_bRetentionSendOrExpire)
        {
            // Runs only while m_bRetentionSendOrExpire is false; the previous open time is read
            // from the OpenAppDate preference.
            DateTime dtPrevOpen = Convert.ToDateTime(PlayerPrefs.GetString("OpenAppDate"));
            DateTime dtNowOpen = DateTime.Now;
            TimeSpan tsAppOpen = dtNowOpen.Subtract(dtPrevOpen);
            // Whole hours; the bands below are 24–35 hours (next day) and 168–335 hours (one to two
            // weeks).
            long timeIntervalHours = (long)tsAppOpen.TotalHours;

            bool bInRetentionNow = false;
            if (timeIntervalHours >= 24 && timeIntervalHours < 36)
            {
                bInRetentionNow = true;
                // Tracking.
                object[] objPass = new object[4] { "留存率", "次日留存", string.Empty, timeIntervalHours };
                GATracking(objPass);
            }
            else if (timeIntervalHours >= 168 && timeIntervalHours < 336)
            {
                bInRetentionNow = true;
                // Tracking.
                object[] objPass = new object[4] { "留存率", "週留存", string.Empty, timeIntervalHours };
                GATracking(objPass);
            }

            // When a band is hit, or two weeks or more have passed, Retention is saved as 1; from
            // 336 hours on, no event is sent, only the flag.
            if (bInRetentionNow || timeIntervalHours >= 336)
            {
                PlayerPrefs.SetInt("Retention", 1);
                PlayerPrefs.Save();
            }
        }

        // Switches the shared enemy state to in-game before any enemy logic starts.
        DataManager.GetInstance().m_eEnemyState = DataManager.EnemyState.STATE_INGAME;

        // Fresh queue for server replies; Update drains it one message per frame.
        m_MsgQueue = new Queue<MessageData>();

        m_LoadingBar.SetActive(false);

        m_DictContinueKill = new Dictionary<string, int>();
        m_DictContinueRun = new Dictionary<string, int>();
        m_DictAddKill = new Dictionary<string, int>();
        m_DictAddRun = new Dictionary<string, int>();
        // Every enemy code in DataManager gets a zero entry, including en000, which EnemyBeKilled
        // and EnemyRun increment without checking, so the enemy data must contain that code.
        foreach (string strEnemyCode in DataManager.GetInstance().m_DictEnemyData.Keys)
        {
            m_DictContinueKill.Add(strEnemyCode, 0);
            m_DictContinueRun.Add(strEnemyCode, 0);
            m_DictAddKill.Add(strEnemyCode, 0);
            m_DictAddRun.Add(strEnemyCode, 0);
        }
        m_strLastEnemyKill = string.Empty;
        m_strLastEnemyRun = string.Empty;

        // Enemy generate conditions
        m_EGenerateData.Clear();
        if (DataManager.GetInstance().m_DictConditions.ContainsKey("E"))
        {
            List<ConditionData> eConditions = DataManager.GetInstance().m_DictConditions["E"];
            foreach (ConditionData data in eConditions)
            {
                // Keeps a condition whose appear time is not C by day, is not B by night, or is A:
                // by day B and A are kept and C is dropped, at night C and A are kept and B is
                // dropped, and any other value passes in both.
                if ((DataManager.GetInstance().m_bIsDay && !"C".Equals(data.m_strAppearTime)) ||
                    (!DataManager.GetInstance().m_bIsDay && !"B".Equals(data.m_strAppearTime)) || "A".Equals(data.m_strAppearTime))
                {
                    // For example, count type 1, kill/run 0 and code en001 give 1_0_en001, the
                    // form EnemyBeKilled builds for cumulative kills.
                    string strKey = data.m_strCountType + "_" + data.m_strKillRun + "_" + data.m_strEnemyCode;
                    if (!m_EGenerateData.ContainsKey(strKey))
                    {
                        List<ConditionData> dataList = new List<ConditionData>();
                        dataList.Add(data);
                        m_EGenerateData.Add(strKey, dataList);
                    }
                    else
                    {
                        m_EGenerateData[strKey].Add(data);
                    }
                }
            }
        }

        // Combo generate conditions
        m_CGenerateData.Clear();
        if (DataManager.GetInstance().m_DictConditions.ContainsKey("C"))
        {
            List<ConditionData> cConditions = DataManager.GetInstance().m_DictConditions["C"];
            foreach (ConditionData data in cConditions)
            {
                // Same appear-time filter as for the enemy conditions.
                if ((DataManager.GetInstance().m_bIsDay && !"C".Equals(data.m_strAppearTime)) ||
                    (!DataManager.GetInstance().m_bIsDay && !"B".Equals(data.m_strAppearTime)) || "A".Equals(data.m_strAppearTime))
                {
                    int iCombo = data.m_iCombo;
                    if (!m_CGenerateData.ContainsKey(iCombo))
                    {
                        List<ConditionData> dataList = new List<ConditionData>();
                        dataList.Add(data);
                        m_CGenerateData.Add(iCombo, dataList);
                    }
                    else
                    {
                        m_CGenerateData[iCombo].Add(data);
                    }
                }
            }
        }

        // Score generate conditions
        m_SGenerateData.Clear();
        if (DataManager.GetInstance().m_DictConditions.ContainsKey("S"))
        {
            List<ConditionData> sConditions = DataManager.GetInstance().m_DictConditions["S"];
            foreach (ConditionData data in sConditions)
            {
                // Same appear-time filter again, so score thresholds also depend on the time of
                // day at scene start.
                if ((DataManager.GetInstance().m_bIsDay && !"C".Equals(data.m_strAppearTime)) ||
                    (!DataManager.GetInstance().m_bIsDay && !"B".Equals(data.m_strAppearTime)) || "A".Equals(data.m_strAppearTime))
                {
                    int iScore = data.m_iScore;
                    if (!m_SGenerateData.ContainsKey(iScore))
                    {
                        List<ConditionData> dataList = new List<ConditionData>();
                        dataList.Add(data);
                        m_SGenerateData.Add(iScore, dataList);
                    }
                    else
                    {
                        m_SGenerateData[iScore].Add(data);
                    }
                }
            }
        }

        // Counting down
        CountingDown();
	}

    /// <summary>
    /// Retrying after a server error repeats the whole upload, including the loading bar reset and
    /// the killed-enemy list.
    /// </summary>
    protected override void RetryRightCallback(GameObject obj)
    {
        base.RetryRightCallback(obj);
        DoUpdateFightResult();
    }

    protected override void RetryLeftCallback(GameObject obj)
    {
        base.RetryLeftCallback(obj);
        // Declining the retry hides the loading bar again.
        m_LoadingBar.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Handles at most one queued message per frame: the target call first, then a retry box if
        // a retry text was set.
        if (m_MsgQueue != null && m_MsgQueue.Count > 0)
        {
            MessageData tData = m_MsgQueue.Dequeue();
            if (tData.target != null)
            {
                tData.target.SendMessage(tData.funcName, tData.value);
            }

            if (tData.retryMessage != null)
            {
                OpenRetryBox(tData.retryMessage, gameObject.transform);
            }

            // A value of 100 marks the loading bar completion queued after a successful upload, so
            // the result screen opens 0.3 seconds later; retry-only messages have a null value and
            // skip this.
            if (tData.value != null && (float)tData.value == 100f)
            {
                Invoke("ShowResult", 0.3f);
            }
        }

        // Game is not blocked
        bool bGameNotBlocking = (!IsOpenBlockLayer());

        // Touches are ignored while the block layer collider is enabled; CountingDown disables it
        // at the start and EndOfGameTime enables it at the end.
        if (bGameNotBlocking && Input.touchCount > 0)
        {
            for (int i = Input.touchCount - 1; i >= 0; --i)
            {
                Touch touch = Input.GetTouch(i);

                // Converts the touch to world space with the UI camera so it can be compared with
                // the missile rect, which is in world units.
                Vector3 touchCurrentPos = UICamera.currentCamera.ScreenToWorldPoint(touch.position);
                if (!m_MissileDetectRect.Contains(touchCurrentPos))
                {
                    continue;
                }

                // Only a touch that ends inside the rect fires, so one tap fires once; several
                // touches ending in the same frame each fire their own missile.
                if (touch.phase == TouchPhase.Ended)
                {
                    m_OMIPlayer.SendMessage("TriggerMissile", touchCurrentPos);
                }
            }
        }
    }

    public void MissileTrigger()
    {

    }

    #region Begin and End

    // Counting down for starting game
    void CountingDown()
    {
        // Counter values 1 to 3 show UI_start_01 to UI_start_03 and value 4 swaps to the start
        // hint, each playing clip counter-1; the method reschedules itself every second, so the
        // game starts on the fifth call, about four seconds after Start.
        if (m_iCounter < MAX_COUNT)
        {
			if(m_iCounter < MAX_COUNT - 1)
			{
				m_SpriteCounter.spriteName = "UI_start_0" + m_iCounter;
			}
			else
			{
				m_SpriteCounter.enabled = false;
				m_SpriteStartEnd.enabled = true;
			}

            m_Sound.PlayOneShot(CounterAudioClips[m_iCounter-1]);
            m_iCounter++;
            Invoke("CountingDown", 1f);
        }
        else
        {
            m_SpriteStartEnd.enabled = false;
            // Touch input is unblocked only here, once the countdown is over.
            OpenBlockLayer(false);

            // Send message that game is start
            GameObject gameWorld = GameObject.Find("GameWorld");
            // BroadcastMessage reaches every script under GameWorld that has a GameStart method.
            gameWorld.BroadcastMessage("GameStart");

            // Change audio
            m_Sound.clip = BackgoundAudioClip;
            // The background music loops on the same AudioSource that played the countdown clips.
            m_Sound.loop = true;
            m_Sound.Play();
        }
    }

    private void OpenBlockLayer(bool opened)
    {
        m_BlockingLayer.enabled = opened;
    }

    public bool IsOpenBlockLayer()
    {
        return m_BlockingLayer.enabled;
    }

    // When game is over
    public void EndOfGameTime()
    {
        // Time since the menu timestamp is reported only when one was stored. The first round
        // reports it as first play and clears the first-play flag in memory and in PlayerPrefs,
        // but leaves the timestamp. Later rounds report it and clear the timestamp, so each stored
        // timestamp is reported once.
        if (DataManager.GetInstance().m_strMenuDateTime.Length > 0)
        {
            DateTime dtMenu = DateTime.Now;
            DateTime dtMenuBef = Convert.ToDateTime(DataManager.GetInstance().m_strMenuDateTime);
            TimeSpan tsMenu = dtMenu.Subtract(dtMenuBef);
            long timeIntervalSeconds = (long)tsMenu.TotalSeconds;

            if (DataManager.GetInstance().m_bIsFirstPlay)
            {
                // Tracking.
                object[] objPass = new object[4] { "遊玩時間", "首次遊玩時間", "遊戲結束", timeIntervalSeconds };
                GATracking(objPass);

                DataManager.GetInstance().m_bIsFirstPlay = false;
                PlayerPrefs.SetInt("FirstPlay", 0);
                PlayerPrefs.Save();
            }
            else
            {
                // Tracking.
                object[] objPass = new object[4] { "遊玩時間", "遊玩時間", "遊戲結束", timeIntervalSeconds };
                GATracking(objPass);

                DataManager.GetInstance().m_strMenuDateTime = string.Empty;
            }
        }

        // Tracking.
        object[] objPass2 = new object[4] { "遊玩時間", "正式遊戲遊玩時間", "遊戲結束", (long)Time.timeSinceLevelLoad };
        // Measured from scene load, so this figure includes the countdown.
        GATracking(objPass2);

        m_SpriteStartEnd.spriteName = "UI_timeup";
        m_SpriteStartEnd.enabled = true;

        AudioSource sound = m_SpriteStartEnd.GetComponent<AudioSource>();
        sound.Play();

        // Blocks touch input from here on, so no missile fires after time is up.
        OpenBlockLayer(true);

        // Send message that game is over
        GameObject gameWorld = GameObject.Find("GameWorld");
        // Every script under GameWorld is told to stop; the upload then waits two seconds.
        gameWorld.BroadcastMessage("GameEnd");

        // To update success fight result
        Invoke("DoUpdateFightResult", 2f);
    }

    // To update success fight result
    void DoUpdateFightResult()
    {
        // Turns off the player's collider before the upload, and again on each retry, since
        // RetryRightCallback calls this method too.
        BoxCollider playerCollider = m_OMIPlayer.GetComponent<BoxCollider>();
        playerCollider.enabled = false;

        m_LoadingBar.SetActive(true);
        m_LoadingBar.SendMessage("ResetInitialState");

        // Cleared here and refilled from the server reply, so it holds only codes from the latest
        // successful reply.
        DataManager.GetInstance().m_ListNewCollected.Clear();

        string strEnemiesKilled = string.Empty;
        // Joins the codes with a positive kill count using underscores, skipping entries whose
        // enemy data id is en000. With en000's id being en000, kills of en000 5, a 2, b 0 and c 1
        // give a_c_, and the trailing underscore is trimmed to a_c.
        foreach (string strEnemyCode in m_DictAddKill.Keys)
        {
            if (m_DictAddKill[strEnemyCode] > 0)
            {
                EnemyData enemyData = DataManager.GetInstance().m_DictEnemyData[strEnemyCode];
                if (!"en000".Equals(enemyData.m_strEnemyId))
                {
                    strEnemiesKilled += strEnemyCode + "_";
                }
            }
        }
        if (strEnemiesKilled.Length > 0)
        {
            strEnemiesKilled = strEnemiesKilled.Substring(0, strEnemiesKilled.Length - 1);
        }

        // Marks an upload in progress; OnUpdateFightResultDone clears it whatever the outcome.
        m_bIsApiRunning = true;

        // Sends the round score, the killed-enemy list and the stored token; the result comes back
        // through OnUpdateFightResultDone.
        ApiTaskHelper.doUpdateFightResult( new ApiTaskHelper.CallbackDelegate(OnUpdateFightResultDone), _TotalScore, strEnemiesKilled, DataManager.GetInstance().m_strFENTATRAToken );
    }

    /// <summary>
    /// Turns the server reply into one queued MessageData for Update. A success with status ok
    /// fills the loading bar to 100, which later opens the result. Any other status, a reply that
    /// is not a JSON object, or an exception queues the unknown-error retry text. A timeout queues
    /// the network message, and an error passes the server text as the retry message.
    /// </summary>
    void OnUpdateFightResultDone(ApiTaskHelper.API_STATE state, string resultString)
    {
        m_bIsApiRunning = false;

        if( state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS )
        {
            if (DataManager.IsDebugMode)
			    print("OnUpdateFightResult " + resultString);
        
            MessageData data = new MessageData();
            try
            {
                IDictionary rootDict = Facebook.MiniJSON.Json.Deserialize(resultString) as IDictionary;
                if( rootDict != null )
                {
                    string strStatus = null;
                    if (rootDict["status"] != null)
                    {
                        strStatus = rootDict["status"].ToString();
                    }

                    if (strStatus != null && strStatus.Equals("ok"))
                    {
                        if (rootDict["new_max"] != null)
                        {
                            string strNewMax = rootDict["new_max"].ToString();
                            // Only the exact string Y marks a new high score; any other value
                            // clears the flag, and a missing key leaves it unchanged.
                            if ("Y".Equals(strNewMax))
                            {
                                DataManager.GetInstance().m_bIsNewHighScore = true;
                            }
                            else
                            {
                                DataManager.GetInstance().m_bIsNewHighScore = false;
                            }
                        }
                        
                        if (rootDict["new_enemies"] != null)
                        {
                            m_strNewEnemies = rootDict["new_enemies"].ToString();
                            // Single quotes are replaced with double quotes so MiniJSON can parse
                            // the text as a JSON list; ShowResult saves this rewritten text.
                            m_strNewEnemies = m_strNewEnemies.Replace("'", "\"");
                            List<object> newEnemies = Facebook.MiniJSON.Json.Deserialize(m_strNewEnemies) as List<object>;
                            if( newEnemies != null )
                            {
                                foreach (object obj in newEnemies)
                                {
                                    string strEnemyCode = obj.ToString();
                                    if (strEnemyCode.Length > 0)
                                    {
                                        DataManager.GetInstance().m_ListNewCollected.Add(strEnemyCode);
                                        if (DataManager.GetInstance().m_DictConditions.ContainsKey("B"))
                                        {
                                            List<ConditionData> bConditions = DataManager.GetInstance().m_DictConditions["B"];
                                            foreach (ConditionData condition in bConditions)
                                            {
                                                // Condition codes are lower-cased before comparison,
                                                // while the server code is compared as received, so
                                                // a match needs the server code in lower case.
                                                string strCode = condition.m_strEnemyCode.ToLower();
                                                if (strCode.Length > 0 && strCode.Equals(strEnemyCode))
                                                {
                                                    DataManager.GetInstance().m_DictEnemyData[strCode].m_bCollected = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Update sends UpdateProgress with 100 to the loading bar and, seeing 100,
                        // schedules ShowResult.
                        data.target = m_LoadingBar;
                        data.funcName = "UpdateProgress";
                        data.value = 100f;
                    }
                    else
                    {
                        data.retryMessage = Localization.Get("UnknownErrorMsg");
                    }
                }
                else
                {
                    data.retryMessage = Localization.Get("UnknownErrorMsg");
                }

                // Queued rather than acted on here; Update does the UI work on a later frame.
                m_MsgQueue.Enqueue(data);
            }
            catch (Exception exception)
            {
                if (DataManager.IsDebugMode)
                    print("OnUpdateFightResult Error " + exception.ToString());
                
                // Any exception during parsing or the collection updates ends in the same
                // unknown-error retry; changes made before the exception stay in place.
                data.retryMessage = Localization.Get("UnknownErrorMsg");
                m_MsgQueue.Enqueue(data);
            }
        }
        else if( state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT )
        {
            if (DataManager.IsDebugMode)
			    print("OnUpdateFightResult timeout");
            
            MessageData data = new MessageData();
            data.retryMessage = Localization.Get("NetworkConnectFailedMsg");
            m_MsgQueue.Enqueue(data);
        }
        else if( state == ApiTaskHelper.API_STATE.API_STATE_ERROR )
        {
            if (DataManager.IsDebugMode)
			    print("OnUpdateFightResult error " + resultString);
            
            MessageData data = new MessageData();
            data.retryMessage = resultString;
            m_MsgQueue.Enqueue(data);
        }
    }

    /// <summary>
    /// Saves the new-enemy text under NewCollected (empty when the reply had none), switches to the
    /// result music and loads the GameResult prefab from Resources under GameWorld with unit scale
    /// and zero local position.
    /// </summary>
    public void ShowResult()
    {
        PlayerPrefs.SetString("NewCollected", m_strNewEnemies);
        PlayerPrefs.Save();

        m_Sound.Pause();
        m_Sound.clip = ShowResultAudioClip;
        m_Sound.Play();

        GameObject goResult = GameObject.Instantiate(Resources.Load("GameResult")) as GameObject;
        goResult.transform.parent = GameObject.Find("GameWorld").transform;
        goResult.transform.localScale = Vector3.one;
        goResult.transform.localPosition = Vector3.zero;
    }

    #endregion

    #region Game pause

    /// <summary>
    /// Does nothing while already paused. Otherwise it stops game time with timeScale 0 and asks
    /// the pause layer to open; GamePauseController sets timeScale back to 1 when it closes or
    /// leaves the scene.
    /// </summary>
    public void GameResumeNPause()
    {
        if (GamePauseController._GameIsPause)
        {
            return;
        }

        Time.timeScale = 0f;
        m_GamePauseLayer.SendMessage("Open", true);
    }

    #endregion

    #region Combo

    void ComboNeedUpdate()
    {
        m_ComboManager.SendMessage("ComboUpdate", m_iComboCount);
    }

    #endregion


    #region Score

    void ScoreNeedUpdate()
    {
        m_ScoreManager.SendMessage("ScoreUpdate");
    }

    #endregion

    #region Differnet Enemies

    /// <summary>
    /// passObject must hold a float timestamp, an int base score, a string enemy code and a Vector3
    /// position, in that order; any other types throw on the casts.
    /// </summary>
    void EnemyBeKilled(object[] passObject)
    {
        float fTimeStamp = (float)passObject[0];
        int iScorePlus = (int)passObject[1];
        string strEnemyCode = (string)passObject[2];
        Vector3 vEnemyPos = (Vector3)passObject[3];

        // Add kill count
        m_DictAddKill["en000"]++;
        m_DictContinueKill["en000"]++;

        if (m_DictAddKill.ContainsKey(strEnemyCode))
        {
            m_DictAddKill[strEnemyCode]++;
        }

        // The first kill, or a kill of the same code as the previous one, extends that code's
        // streak; a different code sets the new code's streak to 0 and leaves the old code's count
        // as it was.
        if (m_strLastEnemyKill.Length == 0 || m_strLastEnemyKill.Equals(strEnemyCode))
        {
            if (m_DictContinueKill.ContainsKey(strEnemyCode))
            {
                m_DictContinueKill[strEnemyCode]++;
            }
        }
        else
        {
            m_DictContinueKill[strEnemyCode] = 0;
        }
        m_strLastEnemyKill = strEnemyCode;

        // Enemy generate
        foreach (string strCode in m_DictAddKill.Keys)
        {
            // Every code with a positive cumulative count is rechecked on each kill, not only the
            // killed code, so a count still sitting on a multiple fires its condition again.
            if (m_DictAddKill[strCode] <= 0)
                continue;

            string strKey = "1_0_" + strCode;
            if (m_EGenerateData.ContainsKey(strKey))
            {
                List<ConditionData> dataList = m_EGenerateData[strKey];
                foreach (ConditionData data in dataList)
                {
                    // Fires when the count is a positive multiple of m_iAmount: with amount 3,
                    // counts 3, 6 and 9 fire, while 4 or 5 set the condition flag false; an amount
                    // of 0 or less never fires.
                    if (data.m_iAmount > 0 && m_DictAddKill[strCode] > 0 && (m_DictAddKill[strCode] % data.m_iAmount == 0))
                    {
                        DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = true;

                        // The enemy generator gets the condition code, and the props generator
                        // gets the code plus the killed enemy's position.
                        m_EnemyGenerator.SendMessage("GenerateConditionData", data.m_strConditionCode);

                        object[] passObject2 = new object[2] { data.m_strConditionCode, vEnemyPos };
                        m_PropsGenerator.SendMessage("GenerateConditionData", passObject2);
                    }
                    else
                    {
                        DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = false;
                    }
                }
            }
        }

        // Same test on consecutive kills, using the key prefix 0_0_.
        foreach (string strCode in m_DictContinueKill.Keys)
        {
            if (m_DictContinueKill[strCode] <= 0)
                continue;
            string strKey = "0_0_" + strCode;
            if (m_EGenerateData.ContainsKey(strKey))
            {
                List<ConditionData> dataList = m_EGenerateData[strKey];
                foreach (ConditionData data in dataList)
                {
                    if (data.m_iAmount > 0 && m_DictContinueKill[strCode] > 0 && (m_DictContinueKill[strCode] % data.m_iAmount == 0))
                    {
                        DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = true;

                        m_EnemyGenerator.SendMessage("GenerateConditionData", data.m_strConditionCode);

                        object[] passObject2 = new object[2] { data.m_strConditionCode, vEnemyPos };
                        m_PropsGenerator.SendMessage("GenerateConditionData", passObject2);
                    }
                    else
                    {
                        DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = false;
                    }
                }
            }
        }

        // Combo generate
        if (m_bAlreadyKillOneEnemy && ((fTimeStamp - m_fLastKillEnemyTime) <= ComboTimeGap))
        {
            // Reached only when this kill's timestamp is within ComboTimeGap of the previous kill,
            // inclusive.
            ++m_iComboCount;

            // Conditions for an exact combo count fire only when the count reaches that value, so
            // at most once per chain.
            if (m_CGenerateData.ContainsKey(m_iComboCount))
            {
                List<ConditionData> dataList = m_CGenerateData[m_iComboCount];
                foreach (ConditionData data in dataList)
                {
                    DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = true;

                    m_EnemyGenerator.SendMessage("GenerateConditionData", data.m_strConditionCode);

                    object[] passObject3 = new object[2] { data.m_strConditionCode, vEnemyPos };
                    m_PropsGenerator.SendMessage("GenerateConditionData", passObject3);
                }
            }

            // The bonus is 5% of the base score for each started block of ten combo, truncated:
            // base 100 gives 105 at combo 1 to 9 and 110 at combo 10 to 19, while base 10 at combo
            // 3 gives 10 + (int)0.5 = 10.
            iScorePlus = iScorePlus + (int)(iScorePlus * ((m_iComboCount / 10) + 1) * 0.05);
            ComboNeedUpdate();
        }
        else
        {
            // A broken chain clears every combo condition flag and resets the count, so the next
            // quick kill starts again at 1.
            foreach (int iCombo in m_CGenerateData.Keys)
            {
                List<ConditionData> dataList = m_CGenerateData[iCombo];
                foreach (ConditionData data in dataList)
                {
                    DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = false;
                }
            }

            m_iComboCount = 0;
            m_ComboManager.SendMessage("HideCombo");
        }

        // Every kill asks the props generator about a missile prop at the enemy position.
        m_PropsGenerator.SendMessage("GenerateMissileProp", vEnemyPos);

        m_bAlreadyKillOneEnemy = true;
        // Stored after the combo test, so the next kill is compared with this one.
        m_fLastKillEnemyTime = fTimeStamp;

        // Calculate score
        _TotalScore += iScorePlus;

        // Reached thresholds are collected and removed after the loop, because a Dictionary cannot
        // be changed while it is being enumerated.
        List<int> listRemove = new List<int>();
        // Score generate
        foreach (int iScore in m_SGenerateData.Keys)
        {
            // Every threshold at or below the new total fires on the same kill, so a jump from 90
            // to 130 fires both 100 and 120; score conditions go only to the enemy generator.
            if (iScore <= _TotalScore)
            {
                listRemove.Add(iScore);

                List<ConditionData> dataList = m_SGenerateData[iScore];
                foreach (ConditionData data in dataList)
                {
                    DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = true;

                    m_EnemyGenerator.SendMessage("GenerateConditionData", data.m_strConditionCode);
                }
            }
        }

        foreach (int iScore in listRemove)
        {
            m_SGenerateData.Remove(iScore);
        }

        ScoreNeedUpdate();
    }

    /// <summary>
    /// passObject must hold the escaped enemy's code and position. Escapes update the run counters
    /// and the enemy conditions the same way kills do, but never change combo or score.
    /// </summary>
    void EnemyRun(object[] passObject)
    {
        string strEnemyCode = (string)passObject[0];
        Vector3 vEnemyPos = (Vector3)passObject[1];

        // Add run count
        m_DictAddRun["en000"]++;
        m_DictContinueRun["en000"]++;

        if (m_DictAddRun.ContainsKey(strEnemyCode))
        {
            m_DictAddRun[strEnemyCode]++;

        }

        // Same streak rule as for kills: a code different from the previous escape sets the new
        // code's streak to 0.
        if (m_strLastEnemyRun.Length == 0 || m_strLastEnemyRun.Equals(strEnemyCode))
        {
            if (m_DictContinueRun.ContainsKey(strEnemyCode))
            {
                m_DictContinueRun[strEnemyCode]++;
            }
        }
        else
        {
            m_DictContinueRun[strEnemyCode] = 0;
        }
        m_strLastEnemyRun = strEnemyCode;

        // Enemy generate
        foreach (string strCode in m_DictAddRun.Keys)
        {
            if (m_DictAddRun[strCode] <= 0)
                continue;
            // Middle "1" selects escape conditions, tested against the run counts.
            string strKey = "1_1_" + strCode;
            if (m_EGenerateData.ContainsKey(strKey))
            {
                List<ConditionData> eConditions = m_EGenerateData[strKey];
                foreach (ConditionData data in eConditions)
                {
                    if (data.m_iAmount > 0 && m_DictAddRun[strCode] > 0 && (m_DictAddRun[strCode] % data.m_iAmount == 0))
                    {
                        DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = true;

                        m_EnemyGenerator.SendMessage("GenerateConditionData", data.m_strConditionCode);

                        object[] passObject2 = new object[2] { data.m_strConditionCode, vEnemyPos };
                        m_PropsGenerator.SendMessage("GenerateConditionData", passObject2);
                    }
                    else
                    {
                        DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = false;
                    }
                }
            }
        }

        foreach (string strCode in m_DictContinueRun.Keys)
        {
            if (m_DictContinueRun[strCode] <= 0)
                continue;
            // Consecutive escapes use the key prefix 0_1_.
            string strKey = "0_1_" + strCode;
            if (m_EGenerateData.ContainsKey(strKey))
            {
                List<ConditionData> eConditions = m_EGenerateData[strKey];
                foreach (ConditionData data in eConditions)
                {
                    if (data.m_iAmount > 0 && m_DictContinueRun[strCode] > 0 && (m_DictContinueRun[strCode] % data.m_iAmount == 0))
                    {
                        DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = true;

                        m_EnemyGenerator.SendMessage("GenerateConditionData", data.m_strConditionCode);

                        object[] passObject2 = new object[2] { data.m_strConditionCode, vEnemyPos };
                        m_PropsGenerator.SendMessage("GenerateConditionData", passObject2);
                    }
                    else
                    {
                        DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = false;
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// passObject must hold category, action and label strings and a boxed long value; an int or
    /// float value throws on the cast. GamePauseController reaches this private method through
    /// SendMessage.
    /// </summary>
    private void GATracking(object[] passObject)
    {
        string strCategory = (string)passObject[0];
        string strAction = (string)passObject[1];
        string strLabel = (string)passObject[2];
        long lngValue = (long)passObject[3];
        googleAnalytics.LogEvent(strCategory, strAction, strLabel, lngValue);
    }
}
