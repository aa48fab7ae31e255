/*
 * Shows a combo count as one digit sprite per decimal digit beside this label. It slides the label
 * in with a position tween that reverses when it finishes, then hides label and digits after
 * GameController._ComboTimeGap unless another update arrives first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboManager : MonoBehaviour 
{
	private UISprite m_Sprite;
	
	private GameObject m_ComboNum;
	
	private float m_fComboNumWidth;
	
	private TweenPosition m_TweenPosition;

	private List<GameObject> m_ListNumbers;
	
	private void Awake()
	{
		m_Sprite = GetComponent<UISprite>();
		m_ComboNum = Resources.Load("ComboNum") as GameObject;
		
		UISprite Sprite = m_ComboNum.GetComponent<UISprite>();
		m_fComboNumWidth = Sprite.width;
		
		m_TweenPosition = GetComponent<TweenPosition>();
		EventDelegate.Add(m_TweenPosition.onFinished, OnFinishedPosition);

		m_ListNumbers = new List<GameObject>();
	}
	
	private void ComboUpdate(int combo)
	{
		// Cancelling first restarts the hide timer, so a fast run of combos stays on screen.
		CancelInvoke("HideCombo");

		DeleteAllChild();

		// Digits come out lowest first, e.g. 305 adds 5, 0, 3 in that order; a combo of 0 adds no
		// digits.
		for(;combo != 0; combo /= 10)
		{
			int number = combo % 10;
			GameObject numberObj = Instantiate(m_ComboNum) as GameObject;
			numberObj.transform.parent = gameObject.transform;
			numberObj.transform.localScale = Vector3.one;

			m_ListNumbers.Add(numberObj);

			UISprite Sprite = numberObj.GetComponent<UISprite>();
			Sprite.spriteName = "UI_combo_number_0" + number;
		}

		float left = m_Sprite.width/2;

		// Walking the list backwards puts the highest digit leftmost, starting half the label's
		// width from its centre and stepping one prefab digit width each time.
		for(int i=(m_ListNumbers.Count-1); i>=0; i--)
		{
			m_ListNumbers[i].transform.localPosition = new Vector3(left, 0, 0);
			left += m_fComboNumWidth;
		}

		m_Sprite.enabled = true;

		m_TweenPosition.ResetToBeginning();
		m_TweenPosition.PlayForward();
		
		Invoke("HideCombo", GameController._ComboTimeGap);
	}

	private void DeleteAllChild()
	{
		for(int i = 0; i < m_ListNumbers.Count; i++)
		{
			Destroy(m_ListNumbers[i]);
			m_ListNumbers[i] = null;
		}

		m_ListNumbers.Clear();
	}
	                                                            
	private void HideCombo()
	{
		m_Sprite.enabled = false;

		DeleteAllChild();
	}
	
	private void OnFinishedPosition()
	{
		m_TweenPosition.PlayReverse();
	}
}
