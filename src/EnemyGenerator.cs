/*
 * Decides which enemy types may spawn and places them on a fixed grid of ten spots. Start filters
 * the condition lists by day or night and marks which conditions are met. GameStart and
 * GenerateConditionData turn met conditions into per-type spawn flags. Update spawns every flagged
 * type; GenerateEnemyFactory clears the flag and, when the type has a show interval, a coroutine
 * sets it again after a delay scaled by GameTimeSettingData. Spots leave the free list when used
 * and return through PortalAddBack, which enemies send when they die or escape.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyGenerator : MonoBehaviour 
{
	/// <summary>
	/// One speed-up step: Rate shortens the show interval while the time difference computed in
	/// GenerateEnemyFactory is at most MaxTime.
	/// </summary>
	[System.Serializable]
	public class GameTimeSetting
	{
		public float MaxTime;
		public float Rate;
	}
	
	/// <summary>
	/// Ten fixed local positions under GameWorld, laid out in three rows of 3, 4 and 3.
	/// </summary>
	private List<Vector3> m_listEnemyPos = new List<Vector3>()
	{
		//row 1
		new Vector3(-381, 603, 0),new Vector3(-22, 603, 0),new Vector3(335, 603, 0),//row 2
		new Vector3(-519, 357, 0),new Vector3(-178, 357, 0),new Vector3(177, 357, 0),new Vector3(532, 357, 0),//row 3
		new Vector3(-382, 98, 0),new Vector3(-31, 98, 0),new Vector3(339, 98, 0)
	};

	public GameTimeSetting[] GameTimeSettingData;

	/// <summary>
	/// Spots not currently taken; it starts as a copy of all ten.
	/// </summary>
	private List<Vector3> m_PositionRemainList;

	private GameObject m_targetParent;

	/// <summary>
	/// Parallel lists: the flag at index i says whether the enemy type at key i spawns on the next
	/// Update. Both are filled in the same order in Start.
	/// </summary>
	private List<string> m_ListGenerateEnemyKeys;
	private List<bool> m_ListGenerateEnemyValue;

	/// <summary>
	/// The day/night-eligible conditions of each group, keyed by condition code, filled in Start
	/// and read by GameStart.
	/// </summary>
	private Dictionary<string, ConditionData> m_NGenerateData = new Dictionary<string, ConditionData> ();
	private Dictionary<string, ConditionData> m_BGenerateData = new Dictionary<string, ConditionData> ();
	private Dictionary<string, ConditionData> m_SPGenerateData = new Dictionary<string, ConditionData> ();

	void Awake()
	{
		m_PositionRemainList = new List<Vector3> (m_listEnemyPos);
		m_targetParent = GameObject.Find ("GameWorld");

		m_ListGenerateEnemyKeys = new List<string> ();
		m_ListGenerateEnemyValue = new List<bool> ();
	}

	void Start()
	{
		// The keys are copied first because writing through the indexer while enumerating the
		// dictionary's Keys would throw. Every condition starts unmet.
		List<string> keys = new List<string> (DataManager.GetInstance ().m_DictConditionSatisfy.Keys);
		foreach(string key in keys)
		{
			DataManager.GetInstance().m_DictConditionSatisfy[key] = false;
		}

		foreach(string key in DataManager.GetInstance().m_DictEnemyData.Keys)
		{
			m_ListGenerateEnemyKeys.Add(key);
			m_ListGenerateEnemyValue.Add(false);
		}

		/*
			檢查是否達成基礎顯示條件
		*/
		List<ConditionData> NConditionDatas = DataManager.GetInstance().m_DictConditions["N"];
		foreach(ConditionData cData in NConditionDatas)
		{
			// By day any appear time except "C" passes, by night any except "B"; the same test is
			// repeated for the B and SP groups.
			if((DataManager.GetInstance().m_bIsDay && !"C".Equals(cData.m_strAppearTime)) || (!DataManager.GetInstance().m_bIsDay && (!"B".Equals(cData.m_strAppearTime) || "A".Equals(cData.m_strAppearTime))))
			{
				DataManager.GetInstance().m_DictConditionSatisfy[cData.m_strConditionCode] = true;
				// N conditions are met as soon as they pass the time test. Dictionary.Add throws
				// if a condition code appears twice in the group.
				m_NGenerateData.Add (cData.m_strConditionCode, cData);
			}	
		}
		/*
			檢查是否達成第二組合條件
		*/
		List<ConditionData> BConditionDatas = DataManager.GetInstance().m_DictConditions["B"];
		foreach(ConditionData cData in BConditionDatas)
		{
			if((DataManager.GetInstance().m_bIsDay && !"C".Equals(cData.m_strAppearTime)) || (!DataManager.GetInstance().m_bIsDay && (!"B".Equals(cData.m_strAppearTime) || "A".Equals(cData.m_strAppearTime))))
			{
				// A B condition is met only when its named enemy has been collected. Unmet ones
				// are still stored, and GameStart skips them.
				if(DataManager.GetInstance().m_DictEnemyData.ContainsKey(cData.m_strEnemyCode) && DataManager.GetInstance().m_DictEnemyData[cData.m_strEnemyCode].m_bCollected)
				{
					DataManager.GetInstance().m_DictConditionSatisfy[cData.m_strConditionCode] = true;
				}
				m_BGenerateData.Add (cData.m_strConditionCode, cData);
			}
		}
		/*
			檢查是否達成特別條件
		*/
		List<ConditionData> SPConditionDatas = DataManager.GetInstance().m_DictConditions["SP"];
		foreach(ConditionData cData in SPConditionDatas)
		{
			if((DataManager.GetInstance().m_bIsDay && !"C".Equals(cData.m_strAppearTime)) || (!DataManager.GetInstance().m_bIsDay &&(!"B".Equals(cData.m_strAppearTime) || "A".Equals(cData.m_strAppearTime))))
			{
				// An SP condition is met once the stored loading count reaches the condition's
				// required count.
				if(DataManager.GetInstance().m_iPressLoading >= cData.m_iLoading)
				{
					DataManager.GetInstance().m_DictConditionSatisfy[cData.m_strConditionCode] = true;
				}
				m_SPGenerateData.Add (cData.m_strConditionCode, cData);
			}
		}
	}

	private void GameEnd()
	{
		// Stops any pending CanGenerateNext coroutines, so no type is flagged again after the game
		// ends.
		StopAllCoroutines ();
	}

	private void GenerateConditionData(string conditionCode)
	{
		Dictionary<string, EnemyData> enemyDatas = DataManager.GetInstance().m_DictEnemyData;
		foreach(string key in enemyDatas.Keys)
		{
			EnemyData eData = enemyDatas[key];
			// For categories other than "A", a match on either condition is enough; condition 2 is
			// compared lowercased and skipped when empty. Category "A" enemies need a matching
			// code and both conditions already satisfied. A type is flagged only when its prefab
			// is present.
			if(!"A".Equals(eData.m_strConditionCategory) && (conditionCode.Equals(eData.m_strCondition1Code) || eData.m_strCondition2Code.Length > 0 && conditionCode.Equals(eData.m_strCondition2Code.ToLower())))
			{
				if(DataManager.GetInstance().m_DictEnemyObjects.ContainsKey(key) && DataManager.GetInstance().m_DictEnemyObjects[key] != null)
				{
					int idx = m_ListGenerateEnemyKeys.FindIndex(x => x == eData.m_strEnemyId);
					if(idx >= 0 && idx < m_ListGenerateEnemyValue.Count)
					{
						m_ListGenerateEnemyValue[idx] = true;
					}
				}
			}
			else if((conditionCode.Equals(eData.m_strCondition1Code) || conditionCode.Equals(eData.m_strCondition2Code.ToLower())) && DataManager.GetInstance().m_DictConditionSatisfy[eData.m_strCondition1Code] && DataManager.GetInstance().m_DictConditionSatisfy[eData.m_strCondition2Code.ToLower()])
			{
				if(DataManager.GetInstance().m_DictEnemyObjects.ContainsKey(key) && DataManager.GetInstance().m_DictEnemyObjects[key] != null)
				{
					int idx = m_ListGenerateEnemyKeys.FindIndex(x => x == eData.m_strEnemyId);
					if(idx >= 0 && idx < m_ListGenerateEnemyValue.Count)
					{
						m_ListGenerateEnemyValue[idx] = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// For each met condition of each group, flags every non-"A" enemy whose first condition is
	/// that code and whose prefab exists. N conditions count as met without checking the satisfied
	/// table.
	/// </summary>
	private void GameStart()
	{
		Dictionary<string, EnemyData> enemyDatas = DataManager.GetInstance().m_DictEnemyData;
		/*
			先處理基礎顯示基礎為無條件
		*/
		List<string> keys = new List<string>(m_NGenerateData.Keys);
		foreach(string key in keys)
		{
			ConditionData cData = m_NGenerateData[key];
			if(cData.m_strConditionCode.Length > 0)
			{
				List<string> enemyKeys = new List<string>(enemyDatas.Keys);
				foreach(string enemyKey in enemyKeys)
				{
					EnemyData eData = enemyDatas[enemyKey];
					if(cData.m_strConditionCode.Equals(eData.m_strCondition1Code) && !"A".Equals(eData.m_strConditionCategory) && DataManager.GetInstance().m_DictEnemyObjects.ContainsKey(enemyKey) && DataManager.GetInstance().m_DictEnemyObjects[enemyKey] != null)
					{
						int idx = m_ListGenerateEnemyKeys.FindIndex(x => x == eData.m_strEnemyId);
						if(idx >= 0 && idx < m_ListGenerateEnemyValue.Count)
						{
							m_ListGenerateEnemyValue[idx] = true;
						}
					}
				}
			}
		}
		keys = new List<string>(m_BGenerateData.Keys);
		foreach(string key in keys)
		{
			ConditionData cData = m_BGenerateData[key];
			if(cData.m_strConditionCode.Length > 0 && DataManager.GetInstance().m_DictConditionSatisfy[cData.m_strConditionCode])
			{
				List<string> enemyKeys = new List<string>(enemyDatas.Keys);
				foreach(string enemyKey in enemyKeys)
				{
					EnemyData eData = enemyDatas[enemyKey];
					if(cData.m_strConditionCode.Equals(eData.m_strCondition1Code) && !"A".Equals(eData.m_strConditionCategory) && DataManager.GetInstance().m_DictEnemyObjects.ContainsKey(eData.m_strEnemyId) && DataManager.GetInstance().m_DictEnemyObjects[eData.m_strEnemyId] != null)
					{
						int idx = m_ListGenerateEnemyKeys.FindIndex(x => x == eData.m_strEnemyId);
						if(idx >= 0 && idx < m_ListGenerateEnemyValue.Count)
						{
							m_ListGenerateEnemyValue[idx] = true;
						}
					}
				}
			}
		}
		keys = new List<string>(m_SPGenerateData.Keys);
		foreach(string key in keys)
		{
			ConditionData cData = m_SPGenerateData[key];
			if(DataManager.GetInstance().m_DictConditionSatisfy[cData.m_strConditionCode])
			{
				List<string> enemyKeys = new List<string>(enemyDatas.Keys);
				foreach(string enemyKey in enemyKeys)
				{
					EnemyData eData = enemyDatas[enemyKey];
					if(cData.m_strConditionCode.Equals(eData.m_strCondition1Code) && !"A".Equals(eData.m_strConditionCategory) && DataManager.GetInstance().m_DictEnemyObjects.ContainsKey(enemyKey) && DataManager.GetInstance().m_DictEnemyObjects[enemyKey] != null)
					{
						int idx = m_ListGenerateEnemyKeys.FindIndex(x => x == eData.m_strEnemyId);
						if(idx >= 0 && idx < m_ListGenerateEnemyValue.Count)
						{
							m_ListGenerateEnemyValue[idx] = true;
						}
					}
				}
			}
		}
	}

	private void Update()
	{
		// Flags can be set by a coroutine or a message between frames. Each flagged type spawns
		// once here, because GenerateEnemyFactory clears its flag.
		for (int i=0; i<m_ListGenerateEnemyKeys.Count; i++) {
			if(m_ListGenerateEnemyValue[i])
			{
				GenerateEnemyFactory(m_ListGenerateEnemyKeys[i]);
			}
		}
	}

	private void GenerateEnemyFactory(string enemyCode)
	{
		int idx = m_ListGenerateEnemyKeys.FindIndex(x => x == enemyCode);
		if(idx >= 0 && idx < m_ListGenerateEnemyValue.Count)
		{
			m_ListGenerateEnemyValue[idx] = false;
		}

		EnemyData eData = DataManager.GetInstance().m_DictEnemyData[enemyCode];
		// Spawns min(free spots, show amount), counted before any spot is taken; with no free spots
		// nothing spawns.
		int showAmount = m_PositionRemainList.Count < eData.m_iShowAmount ? m_PositionRemainList.Count : eData.m_iShowAmount;
		for(int i=0;i<showAmount;i++)
		{
			// Picks a random free spot. Random.Range with int arguments excludes the upper bound,
			// so with 3 free spots it returns 0, 1 or 2. The chosen spot is removed so no two
			// enemies share it.
			int indexMax = m_PositionRemainList.Count-1 > 0 ? m_PositionRemainList.Count-1 : 0;
			int number = Random.Range(0, indexMax + 1);

			Vector3 pos = m_PositionRemainList[number];

			m_PositionRemainList.RemoveAt (number);

			GameObject newObject = Instantiate(DataManager.GetInstance().m_DictEnemyObjects[enemyCode]) as GameObject;
			newObject.transform.parent = m_targetParent.transform;
			newObject.transform.localScale = Vector3.one;
			newObject.transform.localPosition = pos;
		}

		//處理間隔時間
		if(eData.m_fShowInterval > 0)
		{
			foreach(GameTimeSetting st in GameTimeSettingData)
			{
				// The difference of the two game-time counters picks the first setting, in array
				// order, whose MaxTime it does not exceed; a 4 s interval with Rate 0.25 waits 3
				// s. When the difference equals the total, or no setting fits, no coroutine starts
				// and the type stays unflagged.
				int currentTime = GameController._TotalGameTime - TimeController._CurrentGameTime;
				if(currentTime <= st.MaxTime && currentTime != GameController._TotalGameTime)
				{
					StartCoroutine(CanGenerateNext(eData.m_fShowInterval * (1 - st.Rate), enemyCode));
					break;
				}
			}
		}
	}

	private IEnumerator CanGenerateNext(float time, string enemyCode)
	{
		// After the delay the type is flagged again. The next factory call spawns only as many
		// enemies as there are free spots, possibly none.
		yield return new WaitForSeconds(time);
		
		int idx = m_ListGenerateEnemyKeys.FindIndex(x => x == enemyCode);
		if(idx >= 0 && idx < m_ListGenerateEnemyValue.Count)
		{
			m_ListGenerateEnemyValue[idx] = true;
		}
	}

	private void PortalAddBack(Vector3 pos)
	{
		// List.Find returns Vector3.zero when nothing matches, so a nonzero grid spot is re-added
		// only when it is not already free, which keeps each spot in the list at most once.
		if (m_PositionRemainList.Find (x => x.Equals (pos)).Equals (null) || m_PositionRemainList.Find (x => x.Equals (pos)).Equals (Vector3.zero)) {
			m_PositionRemainList.Add (pos);
		}
	}
}
