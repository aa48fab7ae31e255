/*
 * Runs a timed shield that destroys every colliding object whose tag contains "Bullet", except
 * exactly "Bullet0". Initialize is sent with the tool id and keep time; it plays the tool's first
 * sound or the default and starts the time bar tween, whose finish destroys the shield. ResetTime
 * restarts the bar when the same effect is picked up again.
 */
using UnityEngine;

public class InvincibleScript : MonoBehaviour {

	public float RemainTime;
	public GameObject TimeBar;
	public AudioClip DefaultSound;
	
	private TweenScale m_TimeTweenScale;
	private AudioSource m_Sound;
	
	void Awake () {
		//get tween scale	
		m_TimeTweenScale = TimeBar.GetComponent<TweenScale>();
		EventDelegate.Add(m_TimeTweenScale.onFinished, this.TimesUpDisappear);
		
		//取得 object 身上的sound
		m_Sound = GetComponent<AudioSource>();
	}

	void Initialize(object[] passValue)
	{        
        string itemId = (string)passValue[0];
        float keeptime = (float)passValue[1];
		
		GameObject toolObject = DataManager.GetInstance().m_DictToolObjects[itemId];
		// With no tool object found, no sound plays and the bar never starts.
		if( toolObject )
		{
			PropDetailInfo script = toolObject.GetComponent<PropDetailInfo>();
			if( script.ToolSound.Length > 0 && script.ToolSound[0] )
				m_Sound.clip = script.ToolSound[0];
			else
				m_Sound.clip = DefaultSound;
		    
			m_Sound.Play();
			
			//get keep time
			if( keeptime > 0 )
				RemainTime = keeptime;
				
			m_TimeTweenScale.duration = RemainTime;
			m_TimeTweenScale.ResetToBeginning();
			m_TimeTweenScale.PlayForward();
		}
	}
	
	void ResetTime()
	{
		m_Sound.Stop();
		
		m_TimeTweenScale.ResetToBeginning();
		m_TimeTweenScale.PlayForward();
		
		m_Sound.Play();
	}

	void OnTriggerEnter(Collider other) 
	{
		string otherTag = other.gameObject.tag;
		if(!otherTag.Equals("Bullet0") && otherTag.Contains("Bullet"))
		{
			Destroy(other.gameObject);
		}
    }
    
    void TimesUpDisappear()
	{
		Destroy(this.gameObject);
	}
}
