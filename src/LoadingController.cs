/*
 * Runs a loading screen that first downloads every page of the player's collected-enemy list into
 * the shared DataManager, then loads the next scene in the background while a progress bar fills.
 * Network callbacks do not touch the UI directly; they put a MessageData on m_MsgQueue, and Update
 * handles one message per frame. When the 30 percent message arrives, loading starts. Update maps
 * load progress onto 30 to 54, and WaitToChangeScene then counts it up to 99. Only
 * LoadingFinished, which fires after LoadingTime, allows 100, and the scene is activated 0.2
 * seconds after the bar reaches 100.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

public class LoadingController : BaseControl
{
    AsyncOperation async;
    public float LoadingTime;
    /// <summary>
    /// Seconds per one-point step of the bar after the load reaches 0.8, chosen so about 40 steps
    /// fill the time left until LoadingTime.
    /// </summary>
    float m_fUnitTime;

    UILabel m_HintLabel;
    GameObject m_LoadingBar;
    int m_iProgress;

    bool m_bSceneLoadFinished = false;

    protected override void Awake()
    {
        base.Awake();

        m_LoadingBar = GameObject.Find("LoadingBar");
        m_HintLabel = GameObject.Find("HintLabel").GetComponent<UILabel>();

        m_bSceneLoadFinished = false;
    }

    void Start()
    {
        int iHintCount = 0;
        foreach (string key in Localization.dictionary.Keys)
        {
            if (key.Contains("Hint"))
                iHintCount++;
        }

        // The integer Random.Range excludes its upper bound, so with three matching keys only
        // Hint1 or Hint2 is picked.
        int index = UnityEngine.Random.Range(1, iHintCount);

        string strKeyHint = "Hint" + index;
        m_HintLabel.text = Localization.Get(strKeyHint);

        DoGetCollectedEnemyList(1);

        Invoke("LoadingFinished", LoadingTime);
    }

    void StartLoadingScene()
    {
        StartCoroutine(loadScene());
    }

    void Update()
    {
        if (m_MsgQueue != null && m_MsgQueue.Count > 0)
        {
            MessageData message = m_MsgQueue.Dequeue();

            if (message.target != null)
            {
                message.target.SendMessage(message.funcName, message.value);

                // The 30 percent message is queued only after the last enemy page arrives, so
                // scene loading never starts before the enemy data is complete.
                if ((float)message.value == 30.0f)
                    StartLoadingScene();
            }

            if (message.retryMessage != null)
                OpenRetryBox(message.retryMessage, gameObject.transform);
        }

        if (async != null && !m_bSceneLoadFinished)
        {
            // Maps load progress 0 to 1 onto bar values 30 to 60; for example, progress 0.5 gives
            // 45.
            m_iProgress = 30 + (int)(30.0f * async.progress);

            m_LoadingBar.SendMessage("UpdateProgress", m_iProgress);

            // Because allowSceneActivation is false, Unity holds the load at 0.9, so this
            // threshold is reached once and hands control to WaitToChangeScene. At 0.8 the bar
            // shows 54.
            if (async.progress >= 0.8f)
            {
                m_bSceneLoadFinished = true;

                // Example: LoadingTime 6 and 2 seconds elapsed gives 0.1 seconds per step.
                m_fUnitTime = (LoadingTime - Time.timeSinceLevelLoad) / 40.0f;
                StartCoroutine(WaitToChangeScene());
            }
        }
    }

    protected override void RetryRightCallback(GameObject obj)
    {
        base.RetryRightCallback(obj);
        // Requests page 1 again, which clears the partly filled enemy dictionary first.
        DoGetCollectedEnemyList(1);
    }

    protected override void RetryLeftCallback(GameObject obj)
    {
        base.RetryLeftCallback(obj);
        Application.LoadLevel("MenuScene");
    }

    void DoGetCollectedEnemyList(int page)
    {
        // Only the first page clears the dictionary, so later pages add to the entries already
        // loaded.
        if (page == 1)
            DataManager.GetInstance().m_DictEnemyData.Clear();

        ApiTaskHelper.doGetCollectedEnemyList(OnGetCollectedEnemyListDone, page, DataManager.GetInstance().m_strFENTATRAToken, DataManager.GetInstance().m_strLanguage);
    }

    void OnGetCollectedEnemyListDone(ApiTaskHelper.API_STATE state, string resultString)
    {
        // Lets the base class's retry handling know which request failed.
        m_eRetryState = RETRY_STATE.RETRY_GET_ENEMY_LIST;

        if (state == ApiTaskHelper.API_STATE.API_STATE_SUCCESS)
        {
            if (DataManager.IsDebugMode)
                print("OnGetEnemyListDone " + resultString);

            MessageData message = new MessageData();

            try
            {
                IDictionary dict = Json.Deserialize(resultString) as IDictionary;

                if (dict != null)
                {
                    string status = null;

                    if (dict["status"] != null)
                        status = dict["status"].ToString();

                    if (status != null && status.Equals("ok"))
                    {
                        if (dict["enemies"] != null)
                        {
                            List<System.Object> enemies = dict["enemies"] as List<System.Object>;

                            foreach (System.Object _enemy in enemies)
                            {
                                EnemyData data = new EnemyData();
                                data.SetData(_enemy as IDictionary);

                                // Dictionary.Add throws on a repeated enemy id; the catch below
                                // then shows the unknown-error retry box.
                                DataManager.GetInstance().m_DictEnemyData.Add(data.m_strEnemyId, data);
                            }
                        }

                        int totalPages = 0;
                        // Missing page fields stay at 0, so 0 < 0 is false and the download is
                        // treated as finished.
                        if (dict["total_pages"] != null)
                            int.TryParse(dict["total_pages"].ToString(), out totalPages);

                        int currentPage = 0;
                        if (dict["current_page"] != null)
                            int.TryParse(dict["current_page"].ToString(), out currentPage);

                        if (currentPage < totalPages)
                        {
                            // Each page's callback requests the next page, so pages arrive one
                            // after another. The early return skips queuing a message until the
                            // last page.
                            DoGetCollectedEnemyList(currentPage + 1);
                            return;
                        }
                        else
                        {
                            message.target = m_LoadingBar;
                            message.funcName = "UpdateProgress";
                            message.value = 30.0f;

                            m_iProgress = 30;
                        }
                    }
                    else
                    {
                        message.retryMessage = Localization.Get("UnknownErrorMsg");
                    }
                }
                else
                {
                    message.retryMessage = Localization.Get("UnknownErrorMsg");
                }

                m_MsgQueue.Enqueue(message);
            }
            catch (Exception ex)
            {
                if (DataManager.IsDebugMode)
                    print("OnGetEnemyListDone Error " + ex.ToString());

                message.retryMessage = Localization.Get("UnknownErrorMsg");
                m_MsgQueue.Enqueue(message);
            }
        }
        else if(state == ApiTaskHelper.API_STATE.API_STATE_TIMEOUT)
        {
            MessageData message = new MessageData();
            message.retryMessage = Localization.Get("NetworkConnectFailedMsg");
            m_MsgQueue.Enqueue(message);

            if (DataManager.IsDebugMode)
                print("OnGetEnemyListDone timeout");
        }
        else if(state == ApiTaskHelper.API_STATE.API_STATE_ERROR)
        {
            MessageData message = new MessageData();
            message.retryMessage = resultString;
            m_MsgQueue.Enqueue(message);

            if (DataManager.IsDebugMode)
                print("OnGetEnemyListDone error " + resultString);
        }
    }

    IEnumerator loadScene()
    {
        if ("TipsScene".Equals(DataManager.GetInstance().m_strNextSceneName))
        {
            StringBuilder sb = new StringBuilder();

            // Joins the localized strings Tip1 through Tip16, with no separator, into PreLabel
            // before the tips scene loads.
            for (int i = 1; i <= 16; i++)
            {
                sb.Append(Localization.Get("Tip" + i));
            }

            UILabel preLabel = GameObject.Find("PreLabel").GetComponent<UILabel>();

            if (preLabel)
            {
                preLabel.text = sb.ToString();
            }
        }

        async = Application.LoadLevelAsync(DataManager.GetInstance().m_strNextSceneName);
        async.allowSceneActivation = false;

        yield return async;
    }

    IEnumerator WaitToChangeScene()
    {
        while (true)
        {
            if (m_iProgress < 100)
                m_LoadingBar.SendMessage("UpdateProgress", m_iProgress);
            else
            {
                m_LoadingBar.SendMessage("UpdateProgress", 100);
                break;
            }

            yield return new WaitForSeconds(m_fUnitTime);

            // Stops at 99, so the bar can only reach 100 after LoadingFinished sets it; this keeps
            // the scene from changing before LoadingTime has passed.
            if (m_iProgress + 1 < 100)
                m_iProgress++;
        }

        Invoke("ChangeScene", 0.2f);
    }

    void ChangeScene()
    {
        // Saves the count gathered by PressLoading just before the new scene is activated.
        PlayerPrefs.SetInt("PressLoading", DataManager.GetInstance().m_iPressLoading);
        PlayerPrefs.Save();

        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Setting 100 here is the only way WaitToChangeScene's loop can end.
    /// </summary>
    void LoadingFinished()
    {
        // If the scene load is still running when LoadingTime fires, this looks again shortly, so
        // the bar reaches 100 once the load has finished.
        if (m_bSceneLoadFinished)
            m_iProgress = 100;
        else
            Invoke("LoadingFinished", 0.1f);
    }

    public void PressLoading()
    {
        DataManager.GetInstance().m_iPressLoading++;
    }
}
