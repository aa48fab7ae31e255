/*
 * Runs an ice block that traps the player until its time bar finishes or, in the tips scene, until
 * enough clicks shrink the bar. Start reads the keep time and per-click reduction from the effect
 * data, then plays the bar's TweenScale. Update swaps in the cracked sprite once the tween is half
 * done. Each click either advances the tween or shrinks the bar by hand. Breaking plays the first
 * sprite animation, sends TrappedEnd to the player, hides the sprite and destroys the object half
 * a second later.
 */
using UnityEngine;

public class IceTrap : MonoBehaviour {

	private const int m_iIceBrokenSpriteCount = 4;
	public GameObject IceObject;
	public GameObject TimeBar;
	public float RemainTime;
	public float SpeedUpTime;
	
	private UISprite m_Sprite;
	private TweenScale m_TimeTweenScale;
	private UISpriteAnimationCustom[] m_Anims;
	private AudioSource m_Sound;
	private bool m_bBrokenHalf;
	private float m_fScaleUnit;
	private bool m_bIsBreak;
	
	// Use this for initialization
	void Awake () {
		m_Sprite = IceObject.GetComponent<UISprite>();
		
		//get tween scale	
		m_TimeTweenScale = TimeBar.GetComponent<TweenScale>();
		EventDelegate.Add(m_TimeTweenScale.onFinished, this.TimesUpDisappear);
		
		m_Anims = IceObject.GetComponents<UISpriteAnimationCustom>();
		
		//取得 object 身上的sound
		m_Sound = GetComponent<AudioSource>();
	}
	
	void Start()
	{
		string effectName = name;
        int cloneIndex = effectName.IndexOf("(Clone)");
        // The name must contain "(Clone)", as an instantiated copy's does; the part before it keys
        // the effect data.
        effectName = effectName.Substring(0, cloneIndex);
    	EffectData data = DataManager.GetInstance().m_DictEffectData[effectName];
		
		//get effect data
		if(data.m_fKeepTime > 0)
		{
			RemainTime = data.m_fKeepTime;
		}
		if(data.m_fClickReduceTime > 0)
		{
			SpeedUpTime = data.m_fClickReduceTime;
		}
    	// Fraction of the bar one click removes in the tips scene, e.g. SpeedUpTime 1 and
    	// RemainTime 5 give 0.2.
    	m_fScaleUnit = SpeedUpTime / RemainTime;
		m_bIsBreak = false;
		
		if( DataManager.GetInstance().m_eEnemyState != DataManager.EnemyState.STATE_TIPS )
		{
			m_TimeTweenScale.duration = RemainTime;
			m_TimeTweenScale.ResetToBeginning();
			m_TimeTweenScale.PlayForward();
		}
	}
	
	void Update()
	{
		//check it is half broken
		if( !m_bBrokenHalf && m_TimeTweenScale.tweenFactor >= 0.5f  )
		{
			m_bBrokenHalf = true;
			BrokenHalfPercentage();
		}
	}

	//menu trapped animation end and disappear
	void TimesUpDisappear()
	{
		//disappear
		m_Anims[0].enabled = true;
		m_Anims[0].ResetToBeginning();
		m_Anims[0].Play();
		//set playstate
		GameObject player = GameObject.Find("OMIPlayer");
		player.SendMessage("TrappedEnd");
		// Waits for the four break frames to play; at 10 frames per second that is 0.4 s.
		Invoke("ShouldDisappear", (1.0f/m_Anims[0].framesPerSecond)*m_iIceBrokenSpriteCount );
	}
	
	void ShouldDisappear()
	{
		m_Sprite.enabled = false;
		Invoke("UnLockExtraAttack", 0.5f);
		if( DataManager.GetInstance().m_eEnemyState == DataManager.EnemyState.STATE_TIPS )
		{
			//Tip場景中，則需顯示"下一個"的按鈕，繼續提示場景
			GameObject gameController = GameObject.Find("GameController");
			gameController.SendMessage("ShowNextButton");
		}
	}
	
	void UnLockExtraAttack()
	{
		Destroy(this.gameObject);
	}
	
	//message from collider
	public void IceOnClick()
	{
		m_Sound.Play();
		if( DataManager.GetInstance().m_eEnemyState != DataManager.EnemyState.STATE_TIPS )
		{
			// Skips ahead by the same fraction as m_fScaleUnit, since duration equals RemainTime;
			// the tween's finish then calls TimesUpDisappear.
			m_TimeTweenScale.tweenFactor += SpeedUpTime/m_TimeTweenScale.duration;
		}
		else
		{
			float orgScale = TimeBar.transform.localScale.x;
			if( orgScale-m_fScaleUnit > 0 )
			{
				TimeBar.transform.localScale = new Vector3(orgScale-m_fScaleUnit,1,1);
				if( orgScale-m_fScaleUnit <= 0.5f )
				{
					BrokenHalfPercentage();
				}
			}
			else
			{
				if( !m_bIsBreak )
				{
					m_bIsBreak = true;
					TimeBar.transform.localScale = Vector3.zero;
					TimesUpDisappear();
				}
			}
		}
	}
	

	void BrokenHalfPercentage()
	{
		if( !m_Sprite.spriteName.Equals("Effect_ice_07") )
		{
			m_Sprite.spriteName = "Effect_ice_07";
			m_Sound.Play();
		}
	}	
	
	void DoDestroyed()
	{
		Destroy(this.gameObject);
	}

}
