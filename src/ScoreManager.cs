/*
 * Shows GameController._TotalScore as digit sprites under this object. Start creates six digits
 * and ScoreUpdate adds more when the score gets longer. ScoreUpdate then writes the digits from
 * the rightmost slot leftward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour
{
	const int MAX_COUNT = 6;

	private GameObject m_ScoreNum;
	private List<GameObject> m_ListNumbers;
	private float m_fScoreWidth;
	private float m_fScoreNumWidth;

	private float m_fGap = 10;

	// Use this for initialization
	void Awake ()
	{
		UISprite ScoreLabelSprite = (UISprite)this.GetComponent(typeof(UISprite));
		m_fScoreWidth = ScoreLabelSprite.width;
	}

	void Start ()
	{
		m_ScoreNum = Resources.Load("ScoreNum") as GameObject;

		UISprite ScoreNumSprite = m_ScoreNum.GetComponent<UISprite>();
		m_fScoreNumWidth = ScoreNumSprite.width;

		m_ListNumbers = new List<GameObject>();

		for(int i=0;i<MAX_COUNT;i++)
		{
			GameObject number = Instantiate(m_ScoreNum) as GameObject;
			number.transform.parent = this.gameObject.transform;
			number.transform.localScale = Vector3.one;
			m_ListNumbers.Add(number);
		}
		ResetNumberPosition();
	}
	
	private void ScoreUpdate()
	{
		int scoreLength = GameController._TotalScore.ToString().Length;
		// Extra digit objects are appended, and all positions are recomputed so the new ones
		// continue the row.
		if(scoreLength > m_ListNumbers.Count)
		{
			int addCount = scoreLength - m_ListNumbers.Count;
			for(int i=0;i<addCount;i++)
			{
				GameObject number = Instantiate(m_ScoreNum) as GameObject;
				number.transform.parent = this.gameObject.transform;
				number.transform.localScale = Vector3.one;
				m_ListNumbers.Add(number);
			}
			ResetNumberPosition();
		}

		int num = GameController._TotalScore;
		int idx = m_ListNumbers.Count - 1;

		// Only as many slots as the score has digits are rewritten; 1234 fills the last four. A
		// score of 0 changes nothing, and leading slots keep whatever sprite they already had.
		while(num != 0)
		{
			int remainder = num % 10;
			
			UISprite numSprite = m_ListNumbers[idx].GetComponent<UISprite>();
			numSprite.spriteName = "UI_number_0"+remainder;
			num /= 10;
			idx--;
		}

	}

	void ResetNumberPosition()
	{
		// Neighbouring digits overlap by m_fGap because each step is the digit width minus the
		// gap.
		float xPos = m_fScoreWidth/2 - m_fGap;
		foreach(GameObject number in m_ListNumbers)
		{
			number.transform.localPosition = new Vector3(xPos,0,0);
			xPos += (m_fScoreNumWidth - m_fGap);
		}
	}
}
