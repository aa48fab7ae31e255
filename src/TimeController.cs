/*
 * Runs the game countdown from a TweenScale whose tweenFactor moves from 0 to 1 over
 * _TotalGameTime seconds. The remaining seconds are derived from it each frame and drawn as two
 * digit sprites. Start indexes the "T" conditions by time. Each new second fires the matching
 * unsatisfied conditions at EnemyGenerator through GenerateConditionData. LostTime and AddTime
 * move the time by shifting tweenFactor, and GameStart enables the tween.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeController : MonoBehaviour
{
	public static int _CurrentGameTime = 45;

	private TweenScale m_TimeTweenScale;
	private UISprite m_SpriteDecimal;
	private UISprite m_SpriteDigit;
	
	private GameObject m_GameTimeLeft;
	private GameObject m_GameTimeRight;

	private GameObject m_EnemyGenerator;
	private AudioSource m_AddTimeSound;
	private float m_iLastGameTime;

	private Dictionary<int,List<ConditionData>> m_TGenerateData = new Dictionary<int, List<ConditionData>>();

	public AudioClip DefaultAddTimeSound;

	void Awake()
	{
		m_TimeTweenScale = GameObject.Find ("GameTimeMiddle").GetComponent<TweenScale>();
		m_SpriteDecimal = GameObject.Find("GameTimeDecimal").GetComponent<UISprite>();
		m_SpriteDigit = GameObject.Find("GameTimeDigit").GetComponent<UISprite>();
		m_EnemyGenerator = GameObject.Find("EnemyGenerator");
		m_GameTimeLeft = GameObject.Find("GameTimeLeft");
		m_GameTimeRight = GameObject.Find("GameTimeRight");
		m_AddTimeSound = GetComponent<AudioSource>();
	}

	void Start()
	{
		_CurrentGameTime = GameController._TotalGameTime;
		m_iLastGameTime = _CurrentGameTime;
		m_TimeTweenScale.duration = GameController._TotalGameTime;
		SetGameTimeNumber();

		List<ConditionData> conditionData = DataManager.GetInstance().m_DictConditions["T"];

		foreach(ConditionData data in conditionData)
		{
			// An entry is kept on day when its appear time is not "C", at night when it is not
			// "B", and always when it is "A".
			if( (DataManager.GetInstance().m_bIsDay && (!"C".Equals(data.m_strAppearTime)))
			|| ((!DataManager.GetInstance().m_bIsDay && (!"B".Equals(data.m_strAppearTime)))
				||("A".Equals(data.m_strAppearTime))))
			{
				// Positive keys are seconds left, matched against the remaining time; negative keys
				// encode seconds passed, matched later as current minus total.
				int time = (data.m_iTimePass > 0)?-data.m_iTimePass:data.m_iTimeLeft;

				if(!m_TGenerateData.ContainsKey(time))
				{
					List<ConditionData> list = new List<ConditionData>();
					list.Add(data);
					m_TGenerateData.Add(time,list);
				}
				else
				{
					m_TGenerateData[time].Add(data);
				}
			}
		}
	}
	
	void Update()
	{
		// Remaining time is rounded up: with a total of 45 and a factor of 0.5, it is ceil(22.5) =
		// 23.
		_CurrentGameTime = Mathf.CeilToInt(GameController._TotalGameTime * (1 - m_TimeTweenScale.tweenFactor));
		
		// A factor of exactly 0 skips all updates, which covers the time before GameStart enables
		// the tween.
		if(_CurrentGameTime >=0 && m_TimeTweenScale.tweenFactor != 0)
		{
			SetGameTimeNumber();

			if(_CurrentGameTime == 0)
			{
				m_GameTimeLeft.SetActive(false);
				m_GameTimeRight.SetActive(false);
			}

			if(m_iLastGameTime != _CurrentGameTime)
			{
				m_iLastGameTime = _CurrentGameTime;
				
				List<ConditionData> list = null;

				if(m_TGenerateData.ContainsKey(_CurrentGameTime))
				{
					list = m_TGenerateData[_CurrentGameTime];
				}
				// A time-passed key due in the same second is taken as well.
				if(m_TGenerateData.ContainsKey(_CurrentGameTime - GameController._TotalGameTime))
				{
					list = new List<ConditionData>(list ?? new List<ConditionData>());
					list.AddRange(m_TGenerateData[_CurrentGameTime - GameController._TotalGameTime]);
				}
				if(list != null)
				{
					foreach(ConditionData data in list)
					{
						// The flag is set before the message is sent, so each condition code fires
						// at most once per game. The code must already be a key of
						// m_DictConditionSatisfy.
						if(!DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode])
						{
							DataManager.GetInstance().m_DictConditionSatisfy[data.m_strConditionCode] = true;
							m_EnemyGenerator.SendMessage("GenerateConditionData", data.m_strConditionCode);
						}
					}
					// Removes only the positive key; entries found by the time-passed key stay in
					// the dictionary.
					m_TGenerateData.Remove(_CurrentGameTime);
				}
			}
		}
	}

	void SetGameTimeNumber()
	{
		// The remaining time is split into a tens digit and a ones digit; 23 gives sprites ending
		// in 2 and 3.
		int decimalNum = _CurrentGameTime / 10;
		int digitNum = _CurrentGameTime % 10;
		m_SpriteDecimal.spriteName = "UI_number_0"+decimalNum;
		m_SpriteDigit.spriteName = "UI_number_0"+digitNum;
	}

	void LostTime(float fTime)
	{
		if(m_TimeTweenScale.tweenFactor > 0)
		{
			// Time is lost only while the tween runs, and only if elapsed time plus fTime stays
			// within the total. With a total of 45, a factor of 0.2 and an fTime of 5, ceil(9 + 5)
			// = 14 passes, and the factor grows by 5/45.
			if(Mathf.CeilToInt(GameController._TotalGameTime*m_TimeTweenScale.tweenFactor + fTime) <= GameController._TotalGameTime)
			m_TimeTweenScale.tweenFactor += fTime/GameController._TotalGameTime;
		}
	}

	void AddTime(object[] passValue)
	{
		string toolId = (string)passValue[0];
		// The unboxing cast requires passValue[1] to be a boxed float.
		float time = (float)passValue[1];

		GameObject toolObj = DataManager.GetInstance().m_DictToolObjects[toolId];

		if(toolObj)
		{
			PropDetailInfo info = toolObj.GetComponent<PropDetailInfo>();
			if(info.ToolSound.Length > 0 && info.ToolSound[0])
			{
				m_AddTimeSound.PlayOneShot(info.ToolSound[0]);
			}
			else
			{
				m_AddTimeSound.PlayOneShot(DefaultAddTimeSound);
			}

			// When the added time covers all elapsed time, the factor resets to 0. Otherwise the
			// factor drops by time/total. For example, a factor of 0.5 with 5 seconds added goes
			// to 0.5 - 5/45, about 0.389.
			if(Mathf.CeilToInt(GameController._TotalGameTime*m_TimeTweenScale.tweenFactor - time) <= 0)
			{
				m_TimeTweenScale.tweenFactor = 0;
			}
			else if(Mathf.CeilToInt(m_TimeTweenScale.tweenFactor * GameController._TotalGameTime) < GameController._TotalGameTime)
			{
				m_TimeTweenScale.tweenFactor -= time/GameController._TotalGameTime;
			}
		}
	}

	void GameStart()
	{
		m_TimeTweenScale.enabled = true;
	}
}
