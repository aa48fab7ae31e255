/*
 * Drives the pause overlay: Open fades a black layer in or out, and AnimEnd, called when the fade
 * finishes, either shows the buttons or restores time scale, clears the static pause flag and
 * moves the panel off screen. Restart and back-to-menu first show a confirm layer, and ConfirmYes
 * reports play time through the game controller, resets time scale and loads the chosen scene.
 */
using UnityEngine;

public class GamePauseController : MonoBehaviour {

    /// <summary>
    /// GameController.GameResumeNPause reads this to ignore a second pause; it is set in Open(true)
    /// and cleared in Awake and at the end of a fade-out.
    /// </summary>
    public static bool _GameIsPause = false;

    private TweenAlpha m_BlackTweenAlpha;
    private GameObject m_PauseSprite;
    private GameObject m_BackButton;
    private GameObject m_ReStartButton;
    private GameObject m_BackToMenuButton;

    private bool m_bOpen;

    // Confirm layer
    private int m_iButtonTag;
    /// <summary>
    /// Shown by moving it to the origin and hidden by moving it far up, not by deactivating it.
    /// </summary>
    private GameObject m_ConfirmLayer;
    private LocalizeChangeTexture m_ConfimTitle;

    void Awake()
    {
        m_BlackTweenAlpha = GameObject.Find("BlackLayer").GetComponent<TweenAlpha>();

        m_PauseSprite = GameObject.Find("PauseSprite");
        m_BackButton = GameObject.Find("BackButton");
        m_ReStartButton = GameObject.Find("ReStartButton");
        m_BackToMenuButton = GameObject.Find("BackToMenuButton");

        m_ConfirmLayer = GameObject.Find("Confirm");
        m_ConfimTitle = GameObject.Find("ConfirmTitle").GetComponent<LocalizeChangeTexture>();

        m_bOpen = false;
        _GameIsPause = false;
    }

	// Use this for initialization
	void Start () {
        SetVisible(false);
	}

    private void SetVisible(bool visible)
    {
        m_PauseSprite.SetActive(visible);
        m_BackButton.SetActive(visible);
        m_ReStartButton.SetActive(visible);
        m_BackToMenuButton.SetActive(visible);
    }

    public void BackButtonTouched()
    {
        Open(false);
    }

    /// <summary>
    /// Tag 0 makes ConfirmYes reload the game scene; the confirm title key is switched to match.
    /// </summary>
    public void ReStartButtonTouched()
    {
        m_iButtonTag = 0;
        m_ConfimTitle.key = "UI_pause_confirm_retry";
        m_ConfimTitle.OnLocalize();

        m_ConfirmLayer.transform.localPosition = Vector3.zero;
    }

    public void ConfirmYes()
    {
        GameObject gameController = GameObject.Find("GameController");

        // Same play-time tracking as GameController.EndOfGameTime, but with a leaving label in
        // place of the game-over label.
        if (DataManager.GetInstance().m_strMenuDateTime.Length > 0)
        {
            System.DateTime dtMenu = System.DateTime.Now;
            System.DateTime dtMenuBef = System.Convert.ToDateTime(DataManager.GetInstance().m_strMenuDateTime);
            System.TimeSpan tsMenu = dtMenu.Subtract(dtMenuBef);
            long timeIntervalSeconds = (long)tsMenu.TotalSeconds;

            if (DataManager.GetInstance().m_bIsFirstPlay)
            {
                // Tracking.
                object[] objPass = new object[4] { "遊玩時間", "首次遊玩時間", "離開遊戲", timeIntervalSeconds };
                gameController.SendMessage("GATracking", objPass);

                DataManager.GetInstance().m_bIsFirstPlay = false;
                PlayerPrefs.SetInt("FirstPlay", 0);
                PlayerPrefs.Save();
            }
            else
            {
                // Tracking.
                object[] objPass = new object[4] { "遊玩時間", "遊玩時間", "離開遊戲", timeIntervalSeconds };
                gameController.SendMessage("GATracking", objPass);

                DataManager.GetInstance().m_strMenuDateTime = string.Empty;
            }
        }

        // Tracking.
        object[] objPass2 = new object[4] { "遊玩時間", "正式遊戲遊玩時間", "離開遊戲", (long)Time.timeSinceLevelLoad };
        gameController.SendMessage("GATracking", objPass2);

        Time.timeScale = 1f; // Must be resume, if not, system has some problem.

        // Tag 1, set by BackToMenuButtonTouched, loads the menu; any other value, including the
        // default 0, reloads the game scene.
        if (m_iButtonTag == 0)
        {
            Application.LoadLevel("InGameScene");
        }
        else
        {
            Application.LoadLevel("MenuScene");
        }
    }

    public void ConfirmNo()
    {
        m_ConfirmLayer.transform.localPosition = new Vector3(0, 8000, 0f);
    }

    public void BackToMenuButtonTouched()
    {
        m_iButtonTag = 1;
        m_ConfimTitle.key = "UI_pause_confirm_tomenu";
        m_ConfimTitle.OnLocalize();

        m_ConfirmLayer.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Opening moves the panel to the origin and fades black from 0 to 0.7 alpha. Closing hides the
    /// buttons at once and fades back, and the rest of closing waits for AnimEnd.
    /// </summary>
    private void Open(bool open)
    {
        m_bOpen = open;
        m_BlackTweenAlpha.enabled = true;
        if (open)
        {
            gameObject.transform.localPosition = Vector3.zero;
            _GameIsPause = true;
            m_BlackTweenAlpha.from = 0f;
            m_BlackTweenAlpha.to = 0.7f;
            m_BlackTweenAlpha.ResetToBeginning();
        }
        else
        {
            SetVisible(false);
            m_BlackTweenAlpha.from = 0.7f;
            m_BlackTweenAlpha.to = 0f;
            m_BlackTweenAlpha.ResetToBeginning();
        }
    }

    // Call by TweenAlpha on finished
    public void AnimEnd()
    {
        if (m_bOpen)
        {
            SetVisible(true);
        }
        else
        {
            Time.timeScale = 1f;
            _GameIsPause = false;
            gameObject.transform.localPosition = new Vector3(0, 5000, 0f);
        }
    }
}
