/*
 * Covers the play area with three or four ink blots for a limited time. Start picks the positions,
 * instantiates the Ink prefab under GameWorld and schedules ClearAll after RemainTime. Update
 * drops entries whose blots were destroyed, whether wiped by the player or cleared, and once none
 * remain destroys this trap after 0.5 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class InkTrap : MonoBehaviour {

	public float RemainTime;
	
	private GameObject m_targetParent;
	private Vector3[] m_InkPosition = new Vector3[]{new Vector3(-389, 529, 0), new Vector3(363, 570, 0), new Vector3(-170, 243, 0), new Vector3(-355, -51, 0), new Vector3(322, 18, 0)};
	
	private List<GameObject> m_ListInks;
	private bool m_bHadAllClear;

	void Awake()
	{
		m_targetParent = GameObject.Find("GameWorld");
		m_ListInks = new List<GameObject>();
	}

	void Start()
	{
		string effectName = name;
        int cloneIndex = effectName.IndexOf("(Clone)");
        effectName = effectName.Substring(0, cloneIndex);
    	EffectData data = DataManager.GetInstance().m_DictEffectData[effectName];
		
		//get effect data
		if(data.m_fKeepTime > 0)
		{
			RemainTime = data.m_fKeepTime;
		}
		
		// Integer Random.Range excludes its upper bound, so this yields 3 or 4.
		int inkCount = Random.Range(3, 5);
		List<int> positionList = new List<int>(){0,1,2,3,4};
		
		for(int i=0;i<(m_InkPosition.Length-inkCount);i++)
		{
			// Removes 2 or 1 of the five slots; the upper bound excludes the last remaining index,
			// so slot 4 is always kept.
			int removeIndex = Random.Range(0, positionList.Count-1);
			positionList.RemoveAt(removeIndex);
		}
		
		GameObject inkPrefab = Resources.Load("Ink") as GameObject;
		foreach( int positionIndex in positionList)
		{
			GameObject instance = Instantiate(inkPrefab) as GameObject;
			instance.transform.parent=m_targetParent.transform;
			instance.transform.localScale=Vector3.one;
			instance.transform.localPosition=m_InkPosition[positionIndex];
			
			m_ListInks.Add(instance);
		}
		
		Invoke("ClearAll", RemainTime);
	}
	
	void ClearAll()
	{
		for(int i=0;i<m_ListInks.Count;i++)
        {
            Destroy(m_ListInks[i]);
            m_ListInks[i]=null;
        }
        m_ListInks.Clear ();
	}

	void Update()
	{
		// Destroyed objects compare equal to null in Unity, so this prunes blots removed by any
		// path.
		m_ListInks.RemoveAll(item => item == null );
		if( !m_bHadAllClear && m_ListInks.Count == 0 )
		{
			m_bHadAllClear = true;
			Invoke("UnLockExtraAttack", 0.5f);
		}
	}
	
	void UnLockExtraAttack()
	{
		DestroyObject(this.gameObject);
	}
	
	void DoDestroyed()
	{
		this.ClearAll();
		Destroy(this.gameObject);
	}
}
