/*
 * Builds the result screen and plays it as a timed sequence driven by Invoke. ShowResult hides the
 * rank and collect tags when they do not apply and sorts the killed enemies by score. It lays the
 * enemies out two per row in a scroll grid, then starts the score count-up. After the count-up,
 * either the high-score banner is shown, with the public NewHighScoreShowEnd resuming afterwards,
 * or enemy cells are revealed one every 0.5 s. A newly collected enemy pauses the reveals on a
 * popup until NewCollectionTrigger advances them. m_iResultEnemyId indexes both m_ResultEnemyList
 * and m_EnemyId, which are filled in the same order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResultManager : MonoBehaviour
{
	public UIPanel ScrollViewPanel;
	public GameObject ScrollViewGrid;
	public GameObject ScoreLabel;
	public UISprite DownArrow;
	public UISprite UPArrow;
	public UIScrollBar ScrollBar;
	public GameObject NewRankTag;
	public GameObject NewCollectTag;

	public GameObject NewHighScore;
	public GameObject NewCollection;
	public GameObject NewCollectionEnemy;
	public UILabel NewCollectionLabel;

	public AudioClip ScoreUpdateAudioClip;
	public AudioClip NewCollectionAudioClip;

	/// <summary>
	/// Records the current stage of the result sequence; the stage is only written by the methods
	/// below.
	/// </summary>
	private enum SHOWSTATE
	{
		STATE_SCORE = 0,
		STATE_HIGH_SCORE = 1,
		STATE_ENEMY = 2,
		STATE_NEW_COLLECTION = 3,
		STATE_END = 4,
	}

	private GameObject m_NewEnemyObj;

	private int m_iResultEnemyId;
	private List<GameObject> m_ResultEnemyList;
	private float m_fGap = 10;

	private GameObject m_ScoreNum;
	private List<GameObject> m_ListNumbers;
	private float m_fScoreWidth;
	private float m_fScoreNumWidth;
	private List<int> m_ScoreSplitNum;
	private int m_iScoreIdx;
	private int m_iCountScore;

	public List<string> m_EnemyId;
	public List<int> m_EnemyCount;

	private SHOWSTATE m_eShowState;

	// Use this for initialization
	void Awake ()
	{
		m_eShowState = SHOWSTATE.STATE_SCORE;

		UISprite ScoreLabelSprite = ScoreLabel.GetComponent<UISprite>();
		m_fScoreWidth = ScoreLabelSprite.width;
		m_ScoreNum = Resources.Load("ScoreNum") as GameObject;

		UISprite ScoreNumSprite = m_ScoreNum.GetComponent<UISprite>();
		m_fScoreNumWidth = ScoreNumSprite.width * 1.1f;
		
		m_iCountScore = 0;
		m_iScoreIdx = 0;

		m_NewEnemyObj = null;
		m_iResultEnemyId = 0;
		m_ResultEnemyList = new List<GameObject>();
		m_EnemyId = new List<string>();
		m_EnemyCount = new List<int>();
	}
	
	void Start ()
	{
		DataManager.GetInstance().m_eEnemyState = DataManager.EnemyState.STATE_RESULT;
		ShowResult();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Returns the first position whose enemy score is at least num, or -1 if there is none, so
	/// inserting there keeps m_EnemyId sorted by ascending score. An enemy with the same score as
	/// one already listed is inserted before it. Ids missing from m_DictEnemyData are passed over
	/// in the comparison.
	/// </summary>
	private int CheckIndex(int num)
	{
		for(int i=0;i<m_EnemyId.Count;i++)
		{
			if(DataManager.GetInstance().m_DictEnemyData.ContainsKey(m_EnemyId[i])
			&& DataManager.GetInstance().m_DictEnemyData[m_EnemyId[i]].m_iScore >= num)
				return i;
		}

		return -1;
	}

	private void ShowResult()
	{
		if(!DataManager.GetInstance().m_bIsNewHighScore)
		{
			NewRankTag.SetActive(false);
		}

		if(DataManager.GetInstance().m_ListNewCollected.Count == 0)
		{
			NewCollectTag.SetActive(false);
		}

		m_EnemyId.Clear();
		m_EnemyCount.Clear();
		GameObject gcObj = GameObject.Find("GameController");
		GameController gc = gcObj.GetComponent<GameController>();
		foreach(string key in gc.KillEnemyCountDict.Keys)
		{
			if(gc.KillEnemyCountDict[key] > 0)
			{
				EnemyData data = DataManager.GetInstance().m_DictEnemyData[key];
				// The id "en000" is left out of the result list even when its kill count is above
				// zero.
				if("en000".Equals(data.m_strEnemyId))
				{
					// Ignore
				}
				else
				{
					int index = CheckIndex(data.m_iScore);
					if(index < 0)
					{
						m_EnemyCount.Add(gc.KillEnemyCountDict[key]);
						m_EnemyId.Add(key);
					}
					else
					{
						m_EnemyCount.Insert(index,gc.KillEnemyCountDict[key]);
						m_EnemyId.Insert(index,key);
					}
				}
			}
		}

		m_ScoreSplitNum = new List<int>();
		int num = GameController._TotalScore;

		// Digits are stored least significant first, so 305 becomes [5,0,3]. A score of 0 leaves
		// the list empty.
		while(num != 0)
		{
			int remainder = num % 10;
			
			m_ScoreSplitNum.Add(remainder);
			num /= 10;
		}

		m_ListNumbers = new List<GameObject>();
		// At least six digit objects are made; a seven-digit score such as 1234567 gets seven.
		int digit = (GameController._TotalScore.ToString().Length < 6)?6:GameController._TotalScore.ToString().Length;
		for(int i=0;i<digit;i++)
		{
			GameObject number = Instantiate(m_ScoreNum) as GameObject;
			number.transform.parent = ScoreLabel.transform;
			number.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
			m_ListNumbers.Add(number);
		}
		ResetNumberPosition();

		float width = ScrollViewPanel.GetViewSize().x;
		int enemyCount = m_EnemyId.Count;
		// This is the number of rows, rounded up, so five enemies need three rows and the last row
		// has only a left cell.
		int gridCount = (enemyCount%2 == 0)?enemyCount/2:enemyCount/2+1;
		


		for(int i=0;i<gridCount;i++)
		{
			GameObject subGrid = new GameObject();
			subGrid.transform.parent = ScrollViewGrid.transform;
			subGrid.transform.localScale = Vector3.one;
			subGrid.transform.localPosition = Vector3.zero;
			
			// Cells sit at minus or plus a quarter of the panel's view width, which is the centre
			// of each half.
			CreateResultObject(subGrid.transform, -width/4, m_EnemyId[i*2], m_EnemyCount[i*2]);

			if(i*2+1 < enemyCount)
				CreateResultObject(subGrid.transform, width/4, m_EnemyId[i*2+1], m_EnemyCount[i*2+1]);
		}

		if(ScrollBar.alpha == 0)
		{
			DownArrow.alpha = 0;
			UPArrow.alpha = 0;
		}
		else
		{
			DownArrow.alpha = 1;
			UPArrow.alpha = 0;
		}

		ScoreUpdate();
	}

	/// <summary>
	/// Digits start at half the label width minus the gap, and each one steps by its width minus
	/// the gap, so neighbours overlap by m_fGap. m_fScoreNumWidth already includes the 1.1 scale
	/// given to each digit.
	/// </summary>
	void ResetNumberPosition()
	{
		float xPos = m_fScoreWidth/2 - m_fGap;
		foreach(GameObject number in m_ListNumbers)
		{
			number.transform.localPosition = new Vector3(xPos,0,0);
			xPos += (m_fScoreNumWidth - m_fGap);
		}
	}

	/// <summary>
	/// Runs once per 0.1 s tick and counts the current digit up from 0 one step at a time. It
	/// writes the digit into m_ListNumbers from the right end. When the digit is reached, the next
	/// tick moves to the next digit and skips zeros. For 305, ticks show 1 to 5 in the last slot,
	/// then skip the 0, then show 1 to 3 two slots left. Ticks continue, one index per tick, until
	/// every digit object has been passed.
	/// </summary>
	void ScoreUpdate()
	{
		AudioSource sound = ScoreLabel.GetComponent<AudioSource>();
		sound.PlayOneShot(ScoreUpdateAudioClip);

		if(m_iScoreIdx < m_ScoreSplitNum.Count && m_iCountScore != m_ScoreSplitNum[m_iScoreIdx])
		{
			m_iCountScore++;
			UISprite numSprite = m_ListNumbers[m_ListNumbers.Count - 1 - m_iScoreIdx].GetComponent<UISprite>();
			numSprite.spriteName = "UI_number_0" + m_iCountScore;
		}
		else
		{
			m_iCountScore = 0;
			m_iScoreIdx++;

			while(m_iScoreIdx < m_ScoreSplitNum.Count && m_ScoreSplitNum[m_iScoreIdx] == m_iCountScore)
			{
				m_iScoreIdx++;
			}
		}

		if(m_iScoreIdx < m_ListNumbers.Count)
		{
			Invoke("ScoreUpdate",0.1f);
		}
		else
		{
			sound.Stop();

			m_iResultEnemyId = 0;
			if(DataManager.GetInstance().m_bIsNewHighScore)
			{
				Invoke("ShowNewHighScore",0.5f);

			}
			else
			{
				m_eShowState = SHOWSTATE.STATE_ENEMY;
				ShowEnemyResult();
			}
		}
	}

	/// <summary>
	/// An empty list returns at once. Otherwise each call reveals one cell and then either
	/// schedules the next cell, pauses for a new-collection popup, or marks the end at the last
	/// cell.
	/// </summary>
	void ShowEnemyResult()
	{
		if(m_iResultEnemyId >= m_ResultEnemyList.Count)
		{
			return;
		}

		GameObject obj = m_ResultEnemyList[m_iResultEnemyId];
		obj.SendMessage("StartToShow");

		if(DataManager.GetInstance().m_ListNewCollected.Count > 0)
		{
			if(DataManager.GetInstance().m_ListNewCollected.Contains(m_EnemyId[m_iResultEnemyId]))
			{
				m_eShowState = SHOWSTATE.STATE_NEW_COLLECTION;
				Invoke("ShowNewCollection",0.5f);
			}
			else if(m_iResultEnemyId+1 < m_ResultEnemyList.Count)
			{
				m_iResultEnemyId++;
				Invoke("ShowEnemyResult",0.5f);
			}
			else
			{
				m_eShowState = SHOWSTATE.STATE_END;
			}

		}
		else
		{
			if(m_iResultEnemyId+1 < m_ResultEnemyList.Count)
			{
				m_iResultEnemyId++;
				Invoke("ShowEnemyResult",0.5f);
			}
			else
			{
				m_eShowState = SHOWSTATE.STATE_END;
			}
		}

	}

	void ShowNewHighScore()
	{
		m_eShowState = SHOWSTATE.STATE_HIGH_SCORE;
		AudioSource sound = NewHighScore.GetComponent<AudioSource>();
		sound.Play();

		// Makes the banner fully visible and enables its TweenAlpha to start the fade.
		UITexture CongratulationLabelTexture = NewHighScore.GetComponent<UITexture>();
		TweenAlpha CongratulationLabelTweenAlpha = NewHighScore.GetComponent<TweenAlpha>();
		CongratulationLabelTexture.alpha = 1;
		CongratulationLabelTweenAlpha.enabled = true;
	}

	void CreateResultObject(Transform parent, float x, string enemyId, int count)
	{
		GameObject obj = Instantiate(Resources.Load("ResultObject")) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(x,0,0);
		
		// SendMessage carries a single argument, so the id and count are packed in order into an
		// array that ResultObjectManager.InitializeData unpacks.
		object[] passValue = {enemyId,count};
		obj.SendMessage("InitializeData",passValue);
		m_ResultEnemyList.Add(obj);
	}

	public void RankButtonOnTouched()
	{
		Application.LoadLevel("RankingScene");
	}

	public void NewGameButtonOnTouched()
	{
		// The target scene is stored in DataManager before LoadingScene is loaded.
		DataManager.GetInstance().m_strNextSceneName = "InGameScene";
		Application.LoadLevel("LoadingScene");
	}

	public void CollectButtonOnTouched()
	{
		Application.LoadLevel("CollectionScene");
	}

	public void MenuButtonOnTouched()
	{
		Application.LoadLevel("MenuScene");
	}

	/// <summary>
	/// Hides both arrows when the scroll bar is invisible. Only the down arrow shows at a value of
	/// 0.016 or less, and only the up arrow shows at exactly 1. Both show anywhere in between.
	/// </summary>
	public void ScrollOnValueChanged()
	{
		if(ScrollBar.alpha == 0)
		{
			DownArrow.alpha = 0;
			UPArrow.alpha = 0;
		}
		else if(ScrollBar.value <= 0.016)
		{
			DownArrow.alpha = 1;
			UPArrow.alpha = 0;
		}
		else if(ScrollBar.value == 1)
		{
			DownArrow.alpha = 0;
			UPArrow.alpha = 1;
		}
		else
		{
			DownArrow.alpha = 1;
			UPArrow.alpha = 1;
		}
	}

	public void NewHighScoreShowEnd()
	{
		m_eShowState = SHOWSTATE.STATE_ENEMY;
		ShowEnemyResult();
	}

	void ShowNewCollection()
	{
		// Find returns the matching id or null, and a null id fails the ContainsKey check, which
		// ends the sequence.
		string enemyId = DataManager.GetInstance().m_ListNewCollected.Find(item=>item.Equals(m_EnemyId[m_iResultEnemyId]));
		AudioSource sound = (AudioSource)NewCollection.GetComponent(typeof(AudioSource));
		if(DataManager.GetInstance().m_DictEnemyData.ContainsKey(enemyId))
		{
			sound.PlayOneShot(NewCollectionAudioClip);

			EnemyData data = DataManager.GetInstance().m_DictEnemyData[enemyId];
			m_NewEnemyObj = Instantiate(DataManager.GetInstance().m_DictEnemyObjects[enemyId]) as GameObject;
			m_NewEnemyObj.transform.parent = NewCollectionEnemy.transform;
			m_NewEnemyObj.transform.localScale = Vector3.one;
			m_NewEnemyObj.transform.localPosition = Vector3.zero;
			m_NewEnemyObj.SendMessage("SetDepth",14);
			NewCollectionLabel.text = data.m_strName;
			// The popup is brought into view at y 140, and NewCollectionTrigger later moves it
			// back to y 5000.
			NewCollection.transform.localPosition = new Vector3(0,140,0);
		}
		else
		{
			sound.Stop();
			m_eShowState = SHOWSTATE.STATE_END;
		}
	}

	/// <summary>
	/// Destroys the displayed enemy, moves the popup away and advances past the collected enemy
	/// before resuming the reveals.
	/// </summary>
	public void NewCollectionTrigger()
	{
		if(m_NewEnemyObj != null)
		{
			Destroy(m_NewEnemyObj);
			m_NewEnemyObj = null;
		}

		NewCollection.transform.localPosition = new Vector3(0,5000,0);
		m_eShowState = SHOWSTATE.STATE_ENEMY;
		m_iResultEnemyId++;
		ShowEnemyResult();
	}
}
