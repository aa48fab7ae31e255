/*
 * Builds one result cell from the id and count sent by ResultManager. An instance of the enemy's
 * prefab is placed under Enemy, hidden until StartToShow. The kill count is drawn as digit sprites
 * starting to the right of Count's centre.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultObjectManager : MonoBehaviour {

	public GameObject Enemy;
	public GameObject Count;

	private UISprite m_XSprite;
	private GameObject m_Num;
	private float m_fXWidth;
	private float m_fNumWidth;
	private GameObject m_EnemyObj;
	
	// Use this for initialization
	void Awake () {
		m_XSprite = Count.GetComponent<UISprite>();
		m_Num = Resources.Load("ScoreNum") as GameObject;
		UISprite NumSprite = m_Num.GetComponent<UISprite>();
		m_fXWidth = m_XSprite.width;
		m_fNumWidth = NumSprite.width;
	}

	void InitializeData(object[] passObject)
	{
		string enemyId = (string)passObject[0];
		// The unboxing cast requires passObject[1] to be a boxed int.
		int count = (int)passObject[1];

		List<int> countDigitList = new List<int>();
		int num = count;

		// Digits are collected least significant first; a count of 0 gives the one digit 0.
		while(num != 0 || countDigitList.Count == 0)
		{
			int remainder = num % 10;

			countDigitList.Add(remainder);
			num /= 10;
		}

		m_EnemyObj = Instantiate(DataManager.GetInstance().m_DictEnemyObjects[enemyId]) as GameObject;
		m_EnemyObj.transform.parent = Enemy.transform;
		m_EnemyObj.transform.localScale = Vector3.one;
		m_EnemyObj.transform.localPosition = Vector3.zero;
		// The enemy is drawn at panel depth 11 and stays hidden until StartToShow makes it
		// visible.
		m_EnemyObj.SendMessage("SetDepth",11);
		m_EnemyObj.SendMessage("SetVisible",false);
		// Digits start at half the width of the Count sprite and advance by a full digit width,
		// with no overlap.
		float xPos = m_fXWidth/2;

		for(int i=0;i<count.ToString().Length;i++)
		{
			GameObject number = Instantiate(m_Num) as GameObject;
			number.transform.parent = Count.transform;
			number.transform.localScale = Vector3.one;
			number.transform.localPosition = new Vector3(xPos,0,0);
			// Reads digits from most significant, clamping at index 0.
			int subIndex = ((countDigitList.Count - 1 - i) > 0)?countDigitList.Count - 1 - i : 0;
			UISprite numSprite = number.GetComponent<UISprite>();
			// For 42 the list is [2,4], so i = 0 reads index 1, which is 4, and i = 1 reads index
			// 0, which is 2.
			numSprite.spriteName = "UI_number_0"+countDigitList[subIndex];
			xPos += m_fNumWidth;
		}
	}

	void StartToShow()
	{
		m_XSprite.alpha = 1;
		m_EnemyObj.SendMessage("SetVisible",true);
	}
}
