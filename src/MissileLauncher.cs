/*
 * Flies one missile from the player to a touched point and ends it where it passes the target.
 * SetUpLaunchingData takes the target, tool id, speed and blast radius. Half a second later
 * StartLaunching places the missile at the player, plays its sound, aims it and sets its velocity.
 * FixedUpdate watches the squared distance to the target; when it starts growing, it stops the
 * missile, turns on the range trigger and destroys the launcher 0.1 s later.
 */
using UnityEngine;


public class MissileLauncher : MonoBehaviour {

	//Prefab
	public GameObject MissileObject;
	public GameObject MissileTarget;
	public GameObject MissileBody;
	public SphereCollider MissileRangeCollider;
	
	public AudioClip DefaultMissileSound;
	
	public string ToolId;
	
	private GameObject m_OMIPlayer;
	
	private AudioSource m_MissileSound;
	
	private Rigidbody m_RigidBody;
	
	private float m_fLastSqrMag;
	
	private Vector3 m_TargetPosition;
    private Vector3 m_Direction;
    private float m_fSpeed;
    private bool m_bStartLaunch;

	// Use this for initialization
	void Awake () {
		m_OMIPlayer = GameObject.Find("OMIPlayer");
		
		m_RigidBody = MissileObject.GetComponent<Rigidbody>();
		m_MissileSound = MissileObject.GetComponent<AudioSource>();
        // Infinity makes the first measured distance always smaller, so the first step never
        // counts as an overshoot.
        m_fLastSqrMag = float.PositiveInfinity;
        m_bStartLaunch = false;
	}
	
	void Start()
	{
		//disable missile object
		MissileObject.SetActive(false);
	}
	
	void SetUpLaunchingData(object[] passObject)
	{
		m_TargetPosition = (Vector3)passObject[0];
		MissileTarget.transform.position = m_TargetPosition;
		ToolId = (string)passObject[1];
		m_fSpeed = (float)passObject[2];
		MissileRangeCollider.radius = (float)passObject[3];
		
		// The message arrives right after Instantiate, before Start; the delay lets Start's
		// SetActive(false) run first instead of undoing the activation.
		Invoke("StartLaunching", 0.5f);
	}
	
    private void StartLaunching()
    {
    	//enable missile object
    	MissileObject.SetActive(true);
    	MissileObject.transform.position = m_OMIPlayer.transform.position;
		
		GameObject toolObject = DataManager.GetInstance().m_DictToolObjects[ToolId];
		PropDetailInfo script = null;
		if( toolObject )
		{
			script = toolObject.GetComponent<PropDetailInfo>();
		}
		if( script && script.ToolSound.Length > 0 && script.ToolSound[0] )
		{
			m_MissileSound.PlayOneShot(script.ToolSound[0]);
		}
		else
		{
			m_MissileSound.PlayOneShot(DefaultMissileSound);
		}
    	
    	m_Direction = (m_TargetPosition - m_OMIPlayer.transform.position).normalized;
    	
		Vector3 speed = m_Direction * m_fSpeed;
		
		float crossZ = Vector3.Cross(Vector3.up, m_Direction).z;
		// Turns the sprite from pointing up to the flight direction; a target straight to the
		// right gives crossZ -1 and a -90 degree turn about z.
		MissileObject.transform.Rotate(new Vector3(0,0, crossZ>0? Vector3.Angle(Vector3.up,m_Direction):-Vector3.Angle(Vector3.up,m_Direction)));
		
		m_RigidBody.velocity = speed;
		
		m_bStartLaunch = true;
    }

  
    
    void FixedUpdate()
    {
    	if( MissileObject == null || !m_bStartLaunch )
    		return;
    	
    	float currentSqrMag = (m_TargetPosition - MissileBody.transform.position).sqrMagnitude;
        
        //check 是否射過頭了
        if( currentSqrMag > m_fLastSqrMag )
        {
        	if( !m_RigidBody.velocity.Equals(Vector3.zero) )
        	{
	        	//速度砍為０
	             m_RigidBody.velocity = Vector3.zero;
	             
	             //打到地板， enable collider
	             MissileRangeCollider.enabled = true;
	             MissileRangeCollider.isTrigger = true;
	             Invoke("HitGround", 0.1f);
	       }
        }
       
        m_fLastSqrMag = currentSqrMag;
    }
    
    void HitGround()
    {
    	Destroy(this.gameObject);
    }
}
