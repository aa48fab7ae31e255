/*
 * Runs a scripted tutorial as a state machine over TIPSTATE. ShowCurrentState sets up each state,
 * and ShowTipWord types the state's tip. When typing ends, it either shows the next button or
 * hands control to the player. NextState then moves to the following enum value. EnemyBeKilled,
 * received by message, reports kills and jumps the state ahead. The enabled flag of
 * m_BlockingLayer is shared: states toggle it, and Update reads touches only while it is off. Both
 * the final state and the skip button leave through LoadNextScene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TipsController : MonoBehaviour {
	
	/// <summary>
	/// Member order is the tutorial's order: NextState increments the value, so each state's
	/// successor is the next member, though several states are also entered by direct assignment.
	/// </summary>
	private enum TIPSTATE {
		STATE1_ENEMY_SHOW,
		STATE1_SHOWTIP1,
		STATE1_OPERATE,
		STATE1_SHOWTIP2,
		STATE2_ENEMY_SHOW,
		STATE2_SHOWTIP1,
		STATE2_SHOWTIP2,
		STATE2_ENEMY_EFFECT1_DESP,
		STATE2_ENEMY_EFFECT2_DESP,
		STATE2_ENEMY_EFFECT3_DESP,
		STATE2_SHOWTIP3,
		STATE2_OPERATE,
		STATE3_SHOWTIP1,
		STATE3_TOOL1_DESP,
		STATE3_TOOL2_DESP,
		STATE3_TOOL3_DESP,
		STATE3_GET_MISSILE,
		STATE4_ENEMIES_SHOW,
		STATE4_SHOWTIP1,
		STATE4_SHOWTIP2,
		STATE4_SHOWTIP3,
		STATE4_SHOWTIP4,
		STATE4_TIPEND,
	}
	public GoogleAnalyticsV3 googleAnalytics;

	private UITexture m_BGTexture;
	public Texture DayTexture;
	
	private GameObject m_targetParent;
	private GameObject m_PropsGenerator;
	private BoxCollider m_BlockingLayer;
	
	private UILabel m_TipLabel;
	private GameObject m_TipNext;
	private GameObject m_TipHand;
	private UI2DSpriteAnimationCustom[] m_TipHandAnims;
	private GameObject m_TipObject;
	private GameObject m_TipTeller;
	
	private bool m_bBlastEnd;
	
	private GameObject m_MissileTrigger;
	private GameObject m_OMIPlayer;
	
	private AudioSource m_PropSound;
	
	private Rect m_MissileDetectRect;
	
	/// <summary>
	/// Ten fixed slots in three rows: indices 0–2 at y 603, 3–6 at y 357, 7–9 at y 98.
	/// </summary>
	private List<Vector3> m_listEnemyPos;
	
	private GameObject m_EnemyObj;
	private TIPSTATE m_eTipState;
	
	public TipsController()
	{
		m_listEnemyPos = new List<Vector3>();
		m_listEnemyPos.Add(new Vector3(-381.0f,603.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(-22.0f,603.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(335.0f,603.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(-519.0f,357.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(-178.0f,357.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(177.0f,357.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(532.0f,357.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(-382.0f,98.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(-31.0f,98.0f,0.0f));
		m_listEnemyPos.Add(new Vector3(339.0f,98.0f,0.0f));
	}
	/// <summary>
	/// Looks up scene objects by name; each must exist, or the chained GetComponent calls throw.
	/// This has to run before Start deactivates TipNext, TipHand and MissileTriggerBox, because
	/// GameObject.Find only returns active objects.
	/// </summary>
	void Awake()
	{
		DataManager.GetInstance().m_eEnemyState = DataManager.EnemyState.STATE_TIPS;
		m_targetParent = GameObject.Find("GameWorld");
		
		m_BGTexture = GameObject.Find("BGTexture").GetComponent<UITexture>();
		
		SetUpDayNightBGChanging();
		
		m_PropsGenerator = GameObject.Find("PropsGenerator");
		m_BlockingLayer = GameObject.Find("GameBlockLayer").GetComponent<BoxCollider>();
		
		m_OMIPlayer = GameObject.Find("OMIPlayer");
		
		m_TipLabel = GameObject.Find("TipContent").GetComponent<UILabel>();
		m_TipNext = GameObject.Find("TipNext");
		m_TipHand = GameObject.Find("TipHand");
		// Needs at least eight components: per language, indices 0/1 serve TraditionalChinese, 2/3
		// SimplifiedChinese, 4/5 English and 6/7 any other language. The even one is used in stage
		// 1, the odd one in later stages.
		m_TipHandAnims = m_TipHand.GetComponents<UI2DSpriteAnimationCustom>();
		m_TipObject = null;
		m_TipTeller = GameObject.Find("Teller");
		m_bBlastEnd = false;
		
		m_MissileTrigger = GameObject.Find("MissileTriggerBox");
		m_PropSound = GameObject.Find("ObjectCenter").GetComponent<AudioSource>();
		
		// Touches count only inside x 0.05–0.35, y 0.15–0.45, measured in UICamera world units.
		m_MissileDetectRect = new Rect(0.05f,0.15f,0.3f,0.3f);
	}
	void Start()
	{	
		m_TipNext.SetActive(false);
		m_TipHand.SetActive(false);
		m_MissileTrigger.SetActive(false);
		m_eTipState = TIPSTATE.STATE1_ENEMY_SHOW;
		// The tutorial begins at STATE1_ENEMY_SHOW 0.5 s after start.
		Invoke("ShowCurrentState", 0.5f);
	}
	
	/// <summary>
	/// Cancels any pending ShowTipWord so an unfinished tip stops typing, hides the next button and
	/// advances one member. For example, STATE1_SHOWTIP2 moves to STATE2_ENEMY_SHOW.
	/// </summary>
	public void NextState()
	{
		CancelInvoke("ShowTipWord");
		m_TipNext.SetActive(false);
		m_eTipState++;
		ShowCurrentState();
	}
	
	/// <summary>
	/// Does the entry work of the current state. Enemy-show states spawn enemies, switch themselves
	/// to the following tip state and re-enter after 0.5 s. Tip states reset the typing counter and
	/// start ShowTipWord. States without a branch here, such as STATE1_OPERATE, do nothing.
	/// </summary>
	private void ShowCurrentState()
	{
		if(m_eTipState==TIPSTATE.STATE1_ENEMY_SHOW)
		{
			// The dictionary is indexed directly, so the key must be present; the enemy goes to
			// slot 5, at (177, 357).
			m_EnemyObj = Instantiate(DataManager.GetInstance().m_DictEnemyObjects["en001"]) as GameObject;
			m_EnemyObj.transform.parent = m_targetParent.transform;
			m_EnemyObj.transform.localScale = Vector3.one;
			m_EnemyObj.transform.localPosition = m_listEnemyPos[5];
			
			m_eTipState = TIPSTATE.STATE1_SHOWTIP1;
			Invoke("ShowCurrentState", 0.5f);
		}
		else if(m_eTipState==TIPSTATE.STATE1_SHOWTIP1)
		{
			m_iShowWordSize = 0;
			m_strShowTip = Localization.Get("Tip1");
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE2_ENEMY_SHOW)
		{
			m_EnemyObj = Instantiate(DataManager.GetInstance().m_DictEnemyObjects["en010"]) as GameObject;
			m_EnemyObj.transform.parent = m_targetParent.transform;
			m_EnemyObj.transform.localScale = Vector3.one;
			m_EnemyObj.transform.localPosition = m_listEnemyPos[4];
			
			m_eTipState = TIPSTATE.STATE2_SHOWTIP1;
			Invoke("ShowCurrentState", 0.5f);
		}
		else if(m_eTipState==TIPSTATE.STATE2_SHOWTIP1)
		{
			m_strShowTip = Localization.Get("Tip3");
			m_iShowWordSize = 0;
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE2_SHOWTIP2)
		{
			m_strShowTip = Localization.Get("Tip4");
			m_iShowWordSize = 0;
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE2_ENEMY_EFFECT1_DESP||
			m_eTipState==TIPSTATE.STATE2_ENEMY_EFFECT2_DESP||
			m_eTipState==TIPSTATE.STATE2_ENEMY_EFFECT3_DESP)
		{
			ShowEnemyEffect();
		}
		else if(m_eTipState==TIPSTATE.STATE2_SHOWTIP3)
		{
			m_strShowTip = Localization.Get("Tip8");
			m_iShowWordSize = 0;
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE2_OPERATE)
		{
			// Opens play by removing the blocking layer, resetting and starting the player, and
			// having the enemy fire at 1 s gaps; EnemyBeKilled ends this state.
			m_BlockingLayer.enabled = false;
			m_OMIPlayer.SendMessage("PlayerResetState");
			m_OMIPlayer.SendMessage("GameStart");
			EnemyController enemy = m_EnemyObj.GetComponentInChildren<EnemyController>();
			enemy.BulletTimeGap = 1.0f;
			enemy.CreateBullet();
		}
		else if(m_eTipState==TIPSTATE.STATE3_TOOL1_DESP||
			m_eTipState==TIPSTATE.STATE3_TOOL2_DESP||
			m_eTipState==TIPSTATE.STATE3_TOOL3_DESP)
		{
			ShowTool();
		}
		else if(m_eTipState==TIPSTATE.STATE3_GET_MISSILE)
		{
			// Removes the last tool shown by ShowTool, closes play and asks the props generator
			// for a missile prop at slot 4; nothing is typed and no next button appears here.
			if(m_TipObject != null)
			{
				Destroy(m_TipObject);
				m_TipObject = null;
			}
			m_TipTeller.SetActive(true);
			m_TipLabel.text = string.Empty;
			m_BlockingLayer.enabled = true;
			m_OMIPlayer.SendMessage("PlayerResetState");
			m_PropsGenerator.SendMessage("GenerateMissileProp", m_listEnemyPos[4]);
		}
		else if(m_eTipState==TIPSTATE.STATE4_ENEMIES_SHOW)
		{
			// Seven enemies go to slots 1, 2, 4, 5, 6, 8 and 9, leaving slots 0, 3 and 7 empty.
			int[] posOrder = {1, 2, 4, 5, 6, 8, 9};
			for(int i=0; i<posOrder.Length; i++)
			{
				GameObject obj = Instantiate(DataManager.GetInstance().m_DictEnemyObjects["en001"]) as GameObject;
				obj.transform.parent = m_targetParent.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = m_listEnemyPos[posOrder[i]];
			}
			
			m_eTipState = TIPSTATE.STATE4_SHOWTIP1;
			Invoke("ShowCurrentState", 0.5f);
		}
		else if(m_eTipState==TIPSTATE.STATE4_SHOWTIP1)
		{
			m_strShowTip = Localization.Get("Tip13");
			m_iShowWordSize = 0;
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE4_SHOWTIP2)
		{
			m_strShowTip = Localization.Get("Tip14");
			m_iShowWordSize = 0;
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE4_SHOWTIP3)
		{
			// Closes play again after the missile step and hides the odd-index hand hint before
			// typing Tip15.
			m_BlockingLayer.enabled = true;
			if(Localization.language.Equals("TraditionalChinese"))
			{
				m_TipHandAnims[1].enabled = false;
			}
			else if(Localization.language.Equals("SimplifiedChinese"))
			{
				m_TipHandAnims[3].enabled = false;
			}
			else if(Localization.language.Equals("English"))
			{
				m_TipHandAnims[5].enabled = false;
			}
			else
			{
				m_TipHandAnims[7].enabled = false;
			}
			m_TipHand.SetActive(false);
			
			m_strShowTip = Localization.Get("Tip15");
			m_iShowWordSize = 0;
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE4_SHOWTIP4)
		{
			m_strShowTip = Localization.Get("Tip16");
			m_iShowWordSize = 0;
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE4_TIPEND)
		{
			LoadNextScene();
		}
	}
	
	/// <summary>
	/// Outside story mode it returns to MenuScene; in story mode it records InGameScene in
	/// DataManager, then loads LoadingScene.
	/// </summary>
	void LoadNextScene()
	{
		if(!DataManager.GetInstance().m_bIsFromStory)
		{
			Application.LoadLevel("MenuScene");
		}
		else
		{
			DataManager.GetInstance().m_strNextSceneName = "InGameScene";
			Application.LoadLevel("LoadingScene");
		}
	}
	
	/// <summary>
	/// Reveals one more character per call and reschedules itself every 0.05 s; callers reset
	/// m_iShowWordSize to 0 first. With a three-character tip, the calls show 1, 2 and then 3
	/// characters. On the third call 3+1&gt;3 holds, so the end-of-tip branch runs about 0.1 s
	/// after the first call.
	/// </summary>
	private void ShowTipWord()
	{
		m_iShowWordSize++;
		string str = m_strShowTip.Substring(0, m_iShowWordSize);
		m_TipLabel.text = str;
		if(m_iShowWordSize+1>m_strShowTip.Length)
		{
			// Stage 1: once the first tip is typed, the hand hint appears and play starts;
			// EnemyBeKilled takes over from here.
			if(m_eTipState==TIPSTATE.STATE1_SHOWTIP1)
			{
				m_eTipState = TIPSTATE.STATE1_OPERATE;
				if(Localization.language.Equals("TraditionalChinese"))
				{
					m_TipHandAnims[0].enabled = true;
				}
				else if(Localization.language.Equals("SimplifiedChinese"))
				{
					m_TipHandAnims[2].enabled = true;
				}
				else if(Localization.language.Equals("English"))
				{
					m_TipHandAnims[4].enabled = true;
				}
				else
				{
					m_TipHandAnims[6].enabled = true;
				}
				m_TipHand.SetActive(true);
				m_BlockingLayer.enabled = false;
				m_OMIPlayer.SendMessage("GameStart");
			}
			else if(m_eTipState==TIPSTATE.STATE1_SHOWTIP2||
				m_eTipState==TIPSTATE.STATE2_SHOWTIP1||
				m_eTipState==TIPSTATE.STATE2_SHOWTIP2||
				m_eTipState==TIPSTATE.STATE2_ENEMY_EFFECT1_DESP||
				m_eTipState==TIPSTATE.STATE2_SHOWTIP3||
				m_eTipState==TIPSTATE.STATE3_SHOWTIP1||
				m_eTipState==TIPSTATE.STATE3_TOOL1_DESP||
				m_eTipState==TIPSTATE.STATE3_TOOL2_DESP||
				m_eTipState==TIPSTATE.STATE3_TOOL3_DESP||
				m_eTipState==TIPSTATE.STATE4_SHOWTIP1||
				m_eTipState==TIPSTATE.STATE4_SHOWTIP3||
				m_eTipState==TIPSTATE.STATE4_SHOWTIP4)
			{
				// These states wait for the next button. STATE2_ENEMY_EFFECT2_DESP,
				// STATE2_ENEMY_EFFECT3_DESP and the other unlisted states take no action here when
				// typing ends.
				ShowNextButton();
			}
			else if(m_eTipState==TIPSTATE.STATE4_SHOWTIP2)
			{
				// Missile step: opens play, points the hand at slot 5 plus 50 on x and shows the
				// missile trigger. Update then fires on touch, and the first resulting kill
				// advances through EnemyBeKilled.
				m_BlockingLayer.enabled = false;
				if(Localization.language.Equals("TraditionalChinese"))
				{
					m_TipHandAnims[1].enabled = true;
				}
				else if(Localization.language.Equals("SimplifiedChinese"))
				{
					m_TipHandAnims[3].enabled = true;
				}
				else if(Localization.language.Equals("English"))
				{
					m_TipHandAnims[5].enabled = true;
				}
				else
				{
					m_TipHandAnims[7].enabled = true;
				}
				m_TipHand.transform.localPosition = m_listEnemyPos[5]+new Vector3(50.0f,0.0f,0.0f);
				m_TipHand.SetActive(true);
				m_MissileTrigger.SetActive(true);
			}
		}
		else
		{
			Invoke("ShowTipWord", 0.05f);
		}
	}
	
	private void ShowNextButton()
	{
		// STATE2_ENEMY_EFFECT1_DESP leaves the hand alone because ShowEnemyEffect does not show it
		// in that state; in other states the odd-index hint is switched off and the hand hidden.
		if(m_eTipState!=TIPSTATE.STATE2_ENEMY_EFFECT1_DESP)
		{
			if(Localization.language.Equals("TraditionalChinese"))
			{
				m_TipHandAnims[1].enabled = false;
			}
			else if(Localization.language.Equals("SimplifiedChinese"))
			{
				m_TipHandAnims[3].enabled = false;
			}
			else if(Localization.language.Equals("English"))
			{
				m_TipHandAnims[5].enabled = false;
			}
			else
			{
				m_TipHandAnims[7].enabled = false;
			}
			m_TipHand.SetActive(false);
		}
		
		m_TipNext.SetActive(true);
	}
	
	/// <summary>
	/// The tip text and the count of its characters shown so far, shared by the state methods and
	/// ShowTipWord.
	/// </summary>
	private string m_strShowTip;
	private int m_iShowWordSize;
	
	/// <summary>
	/// Sends DoDestroyed to the previous effect rather than destroying it. It then attaches the
	/// current state's effect at the player's origin and types the matching tip.
	/// </summary>
	private void ShowEnemyEffect()
	{
		if(m_TipObject!=null)
		{
			m_TipObject.SendMessage("DoDestroyed");
		}
		
		string effectid = string.Empty;
		if(m_eTipState==TIPSTATE.STATE2_ENEMY_EFFECT1_DESP)
		{
			effectid = "ef001";
			m_strShowTip = Localization.Get("Tip5");
		}
		else if(m_eTipState==TIPSTATE.STATE2_ENEMY_EFFECT2_DESP)
		{
			effectid = "ef002";
			m_strShowTip = Localization.Get("Tip6");
		}
		else if(m_eTipState==TIPSTATE.STATE2_ENEMY_EFFECT3_DESP)
		{
			effectid = "ef003";
			m_strShowTip = Localization.Get("Tip7");
		}
		
		m_TipObject = Instantiate(Resources.Load(effectid)) as GameObject;
		m_TipObject.transform.parent = m_OMIPlayer.transform;
		m_TipObject.transform.localScale = Vector3.one;
		m_TipObject.transform.localPosition = Vector3.zero;
		
		// From the second effect on, the hand points 50 units to the right of the player.
		if(m_eTipState!=TIPSTATE.STATE2_ENEMY_EFFECT1_DESP)
		{
			if(Localization.language.Equals("TraditionalChinese"))
			{
				m_TipHandAnims[1].enabled = true;
			}
			else if(Localization.language.Equals("SimplifiedChinese"))
			{
				m_TipHandAnims[3].enabled = true;
			}
			else if(Localization.language.Equals("English"))
			{
				m_TipHandAnims[5].enabled = true;
			}
			else
			{
				m_TipHandAnims[7].enabled = true;
			}
			m_TipHand.transform.localPosition = m_OMIPlayer.transform.localPosition+new Vector3(50.0f,0.0f,0.0f);
			m_TipHand.SetActive(true);
		}
		
		m_iShowWordSize = 0;
		ShowTipWord();
	}
	
	/// <summary>
	/// Shows the current tool state's prop at ObjectCenter with a sound, hides the teller and types
	/// the tool's tip.
	/// </summary>
	private void ShowTool()
	{
		if(m_TipObject!=null)
		{
			Destroy(m_TipObject);
			m_TipObject = null;
		}
		
		string propid = string.Empty;
		if(m_eTipState==TIPSTATE.STATE3_TOOL1_DESP){
			m_strShowTip = Localization.Get("Tip10");
			propid = "i002";
		}
		else if(m_eTipState==TIPSTATE.STATE3_TOOL2_DESP){
			m_strShowTip = Localization.Get("Tip11");
			propid = "i001";
		}
		else if(m_eTipState==TIPSTATE.STATE3_TOOL3_DESP){
			m_strShowTip = Localization.Get("Tip12");
			propid = "i003";
		}
		
		GameObject itemCenter = GameObject.Find("ObjectCenter");
		// Instantiates only when the key exists and its prefab is non-null.
		if(DataManager.GetInstance().m_DictToolObjects.ContainsKey(propid)&&
			DataManager.GetInstance().m_DictToolObjects[propid])
		{
			m_TipObject = Instantiate(DataManager.GetInstance().m_DictToolObjects[propid]) as GameObject;
			m_TipObject.transform.parent = itemCenter.transform;
			m_TipObject.transform.localScale = Vector3.one;
			m_TipObject.transform.localPosition = Vector3.zero;
			m_PropSound.Play();
		}
		
		PropDetailInfo info = m_TipObject.GetComponent<PropDetailInfo>();
		
		info.SetDepth(10);
		
		m_TipTeller.SetActive(false);
		
		m_iShowWordSize = 0;
		ShowTipWord();
	}
	
	/// <summary>
	/// Receives kill notifications by message and ignores its parameter. It acts only in the three
	/// states below, and a kill at any other time changes nothing.
	/// </summary>
	private void EnemyBeKilled(object[] passObject)
	{
		if(m_eTipState==TIPSTATE.STATE1_OPERATE)
		{
			m_eTipState = TIPSTATE.STATE1_SHOWTIP2;
			m_OMIPlayer.SendMessage("GameEnd");
			
			if(Localization.language.Equals("TraditionalChinese"))
			{
				m_TipHandAnims[0].enabled = false;
			}
			else if(Localization.language.Equals("SimplifiedChinese"))
			{
				m_TipHandAnims[2].enabled = false;
			}
			else if(Localization.language.Equals("English"))
			{
				m_TipHandAnims[4].enabled = false;
			}
			else
			{
				m_TipHandAnims[6].enabled = false;
			}
			m_TipHand.SetActive(false);
			
			m_BlockingLayer.enabled = false;
			
			m_iShowWordSize = 0;
			m_strShowTip = Localization.Get("Tip2");
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE2_OPERATE)
		{
			// Clears leftover enemy bullets, ink and the instantiated ef001 clone so none carries
			// into the tool stage, then stops play.
			GameObject[] bullets = GameObject.FindGameObjectsWithTag("EnemyBullet");
			for(int i=0;i<bullets.Length;i++)
			{
				Destroy(bullets[i]);
				bullets[i] = null;
			}
			
			GameObject[] inks = GameObject.FindGameObjectsWithTag("Ink");
			for(int i=0;i<inks.Length;i++)
			{
				Destroy(inks[i]);
				inks[i] = null;
			}
			
			GameObject ef001 = GameObject.Find("ef001(Clone)");
			if(ef001!=null)ef001.SendMessage("DoDestroyed");
			
			m_OMIPlayer.SendMessage("GameEnd");
			
			m_eTipState = TIPSTATE.STATE3_SHOWTIP1;
			// Recentres the player on slot 4's x, keeping its y and z; the missile prop is later
			// generated at slot 4.
			m_OMIPlayer.transform.localPosition = new Vector3(m_listEnemyPos[4].x,m_OMIPlayer.transform.localPosition.y,m_OMIPlayer.transform.localPosition.z);
			
			m_iShowWordSize = 0;
			m_strShowTip = Localization.Get("Tip9");
			ShowTipWord();
		}
		else if(m_eTipState==TIPSTATE.STATE4_SHOWTIP2&&!m_bBlastEnd)
		{
			// Only the first kill during the missile step advances the tutorial, to
			// STATE4_SHOWTIP3.
			m_bBlastEnd = true;
			
			m_eTipState = TIPSTATE.STATE4_SHOWTIP3;
			ShowCurrentState();
		}
	}
	
	public void SetUpDayNightBGChanging()
	{
		int hour = System.DateTime.Now.Hour;
		int min = System.DateTime.Now.Minute;
		// Day runs from 05:00 through 17:00 inclusive: 17:00 is day, while 17:01 and 04:59 are
		// not. Only the day case swaps in DayTexture; at night the scene's background stays.
		DataManager.GetInstance().m_bIsDay = (hour>=5&&hour<=17)&&((hour==17)?min==0:true);
		
		if(DataManager.GetInstance().m_bIsDay)
		{
			m_BGTexture.mainTexture = DayTexture;
		}
	}
	
	/// <summary>
	/// Leaves the tutorial at once from any state, after logging a screen view.
	/// </summary>
	public void SkipButtonOnClick()
	{
		googleAnalytics.LogScreen("略過新手教學");
		LoadNextScene();
	}
	
	void Update()
	{
		// Touches are read only while the blocking layer is off, from last to first. Touches
		// outside m_MissileDetectRect are skipped. A touch ending inside it during STATE4_SHOWTIP2
		// sends TriggerMissile with its world position.
		bool isNotBlocking = !IsOpenBlockLayer();
		
		if(isNotBlocking)
		{
			if(Input.touchCount > 0)
			{
				for(int i = Input.touchCount - 1; i >= 0; i--)
				{
					Touch myTouch = Input.GetTouch(i);
					Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(myTouch.position);
					
					if(!m_MissileDetectRect.Contains(pos))
					{	
						continue;
					}
					
					if(myTouch.phase == TouchPhase.Ended)
                	{
						if(m_eTipState==TIPSTATE.STATE4_SHOWTIP2)
						{
							m_OMIPlayer.SendMessage("TriggerMissile", pos);
						}
                	}
				}
			}
		}
	}
	
	public void MissileTrigger()
	{
		
	}
	
	/// <summary>
	/// Returns early once m_bBlastEnd is set. Otherwise it sends the i003 prefab's missile count,
	/// speed and scope, together with the id, to MissileManager's Initialized; the key must be in
	/// the dictionary.
	/// </summary>
	private void CheckTipMissileHit()
	{
		if(m_bBlastEnd)
		{
			return;
		}
		
		GameObject propObj = DataManager.GetInstance().m_DictToolObjects["i003"];
		if(propObj)
		{
			PropDetailInfo pdi = propObj.GetComponent<PropDetailInfo>();
			
			object[] passObject = {"i003", pdi.MissileCount, pdi.MissileSpeed, pdi.MissileScope};
			
			GameObject manager = GameObject.Find("MissileManager");
			manager.SendMessage("Initialized",passObject);
		}
	}
	
	private void OpenBlockLayer(bool opened)
	{
		m_BlockingLayer.enabled = opened;
	}
	
	/// <summary>
	/// Update ignores touches while this returns true.
	/// </summary>
	public bool IsOpenBlockLayer(){
		return m_BlockingLayer.enabled;
	}
}
