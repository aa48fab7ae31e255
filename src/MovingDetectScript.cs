/*
 * Turns touches on the player's movement strip into DoMove and DoStop messages to OMIPlayer.
 * Update acts only when the game controller has no block layer open, or when the tips controller
 * has none and the tips scene runs or the game is not paused. It then sends DoMove with the world
 * x of a touch inside the strip, or DoStop when none qualifies.
 */
using UnityEngine;

public class MovingDetectScript : MonoBehaviour {

	private Rect m_DetectRect;
	private BoxCollider m_BoxCollider;
	private GameObject m_OMIPlayer;
	private GameController m_GameController;
	private TipsController m_TipController;

	void Awake()
	{
		m_OMIPlayer = GameObject.Find("OMIPlayer");
		//get collider
		m_BoxCollider = GetComponent<BoxCollider>();
		//get Detect size and position
		Vector3 position = gameObject.transform.position;
    	Vector3 size = m_BoxCollider.bounds.size;
    	
    	m_GameController = GameObject.Find("GameController").GetComponent<GameController>();
    	m_TipController = GameObject.Find("GameController").GetComponent<TipsController>();
    	
    	// Built once from the transform position and collider size, so the strip stays where the
    	// object was at Awake.
    	m_DetectRect = new Rect( position.x-size.x/2, position.y-size.y/2, size.x, size.y );
	}

    void Update()
    {
		bool tipsCheck = false;
		bool controlCheck = false;
		
		if( m_GameController && !m_GameController.IsOpenBlockLayer() )
		{
			controlCheck = true;
		}
		else if( m_TipController && !m_TipController.IsOpenBlockLayer() )
		{
			if( DataManager.GetInstance().m_eEnemyState == DataManager.EnemyState.STATE_TIPS )
			{
				tipsCheck = true;
			}
			else if( !GamePauseController._GameIsPause )
			{
				tipsCheck = true;
			}
		}
		
		if( (controlCheck || tipsCheck) && Input.touchCount > 0 )
		{
			// Touches are scanned from the highest index down, stopping at the first held touch
			// inside the strip; with no touches at all nothing is sent.
			bool needStop = true;
			
			//遍歷點
			for (int i=Input.touchCount-1;i>=0;i--)
	        {
				Touch touchPoint = Input.GetTouch(i);
	            Vector3 worldPoint = UICamera.currentCamera.ScreenToWorldPoint (touchPoint.position); 
				if( m_DetectRect.Contains(worldPoint) )
				{
					if( touchPoint.phase == TouchPhase.Began ||
						touchPoint.phase == TouchPhase.Moved ||
						touchPoint.phase == TouchPhase.Stationary )
					{
						needStop = false;
						m_OMIPlayer.SendMessage("DoMove",worldPoint.x);
						break;
					}
				}
			}
			
			//click not on player
			if( needStop == true )
			{
				m_OMIPlayer.SendMessage("DoStop");
			}
		}
    }
}
