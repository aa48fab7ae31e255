/*
 * Keeps a stock of up to five missiles, shows it on five UI slots and launches one per touch with
 * a reload gap. Initialized adds missiles from a picked-up tool and stores that tool's id, speed
 * and scope for later launches. GoLaunching spawns a MissileLauncher child and passes it those
 * values. It then lowers the stock and blocks further launches until DoReloading runs after
 * LaunchTimeGap.
 */
using UnityEngine;

public class MissileManager : MonoBehaviour {

	//final variable
	private const int m_iMaxMissileCount = 5;	//目前飛彈圖片， 最多為 5
	
	//prefab
	private GameObject m_MissleLauncher;
	
	//Missile items
	private GameObject[] m_MissileItem = new GameObject[m_iMaxMissileCount];
	
	//Missile properties
	private string m_strToolId;
	private int m_iMissileCount;	//目前畫面上飛彈數量
	private bool m_bCanLaunching;
	private int m_iAddCount;
	private float m_fSpeed;
	private float m_fScope;
	
	public float LaunchTimeGap;

    void Start()
    {
    	//load prefab
    	m_MissleLauncher = Resources.Load("MissileLauncher") as GameObject;
    	
    	//get ui element
    	m_MissileItem[0] = GameObject.Find("MissileItem1");
    	m_MissileItem[1] = GameObject.Find("MissileItem2");
    	m_MissileItem[2] = GameObject.Find("MissileItem3");
    	m_MissileItem[3] = GameObject.Find("MissileItem4");
    	m_MissileItem[4] = GameObject.Find("MissileItem5");
    	
    	//set empty
    	m_bCanLaunching = true;
    	m_iMissileCount = 0;
    }
    
    void Initialized(object[] passObject)
    {
    	// Each pickup replaces the tool id, speed and scope used by every stocked missile.
    	m_strToolId = (string)passObject[0];
    	m_iAddCount = (int)passObject[1];
    	m_fSpeed = (float)passObject[2];
    	m_fScope = (float)passObject[3];
		
		// Stock is capped at five: 3 plus 2 gives 5. In the tips scene missiles are added only
		// when the stock is empty, so 2 plus 1 stays 2.
		if(m_iMissileCount+m_iAddCount >= m_iMaxMissileCount )
		{
			//had maximum amounts
			m_iMissileCount = m_iMaxMissileCount;
		}
		else if( DataManager.GetInstance().m_eEnemyState != DataManager.EnemyState.STATE_TIPS || m_iMissileCount == 0)
		{
			//count is not full
    		m_iMissileCount += m_iAddCount;
		}
		
		ShowMissile();
    }
    
    //Message from Collider 
    void GoLaunching(Vector3 touchPosition)
    {
    	
    	//check is OK to launch or not
    	if( m_iMissileCount > 0 && !string.IsNullOrEmpty(m_strToolId) )
    	{
    		//check reload
			if(m_bCanLaunching == true)
			{
				m_bCanLaunching = false;
				
				//spawn a launcher
				GameObject myMissileLauncher= Instantiate(m_MissleLauncher) as GameObject;
				
				myMissileLauncher.transform.parent=gameObject.transform;
				myMissileLauncher.transform.localScale=Vector3.one;
				myMissileLauncher.transform.localPosition=Vector3.zero;
				
				//pass parameter to launcher
				object[] passObject = {touchPosition, m_strToolId, m_fSpeed, m_fScope};
				// After the data is handed over the stock drops by one; the count check above
				// keeps it from going below zero.
				myMissileLauncher.SendMessage("SetUpLaunchingData", passObject);
				
				//deduct missile count
				m_iMissileCount--;
				
				//re-launch limit
				Invoke("DoReloading", LaunchTimeGap);
			}
    		
			//update sprite image
			ShowMissile();
    	}
    }
	
    //重新計算當前導彈畫面上的顯示
    private void ShowMissile()
    {
    	//計算導彈最多換幾個
		if( m_iMissileCount > 0 )
		{
			// Slots below the count show full and the rest empty; a count of 3 fills slots 0 to 2.
			for(int i=0; i<m_iMaxMissileCount; i++)
			{				
				UISprite targetImage = m_MissileItem[i].GetComponent<UISprite>();
				
				//show img
				if( i < m_iMissileCount )
				{
					targetImage.spriteName = "Object_missile_noempty";
				}
				else
				{
					targetImage.spriteName = "Object_missile_empty";
				}
			}
		}
		else
		{
			//all empty
			foreach( GameObject obj in m_MissileItem)
			{
				UISprite targetImage = obj.GetComponent<UISprite>();
				targetImage.spriteName = "Object_missile_empty";
			}
		}
    }
    
    private void DoReloading()
    {
    	m_bCanLaunching = true;
    }
}
