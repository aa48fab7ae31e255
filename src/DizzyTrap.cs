/*
 * Runs a trap whose time bar must empty before the player's trapped state ends, and each click on
 * the trap shortens the wait. Its timing comes from the effect data entry named like this object.
 * When time is up it hides the sprite, stops the sound, sends TrappedEnd to the OMIPlayer object
 * and removes itself half a second later. In the tips state it also asks GameController to show
 * its next button.
 */
using UnityEngine;

public class DizzyTrap : MonoBehaviour 
{
	private UISprite m_Sprite;
	
	private TweenScale m_TimeTweenScale;
	private AudioSource m_Sound;

	private float m_fScaleUnit;

	public GameObject DizzyObject;
	public GameObject TimeBar;

	public float RemainTime;
	public float SpeedUpTime;

	private void Awake()
	{
		m_Sprite = DizzyObject.GetComponent<UISprite>();
		
		m_TimeTweenScale = TimeBar.GetComponent<TweenScale>();
		EventDelegate.Add(m_TimeTweenScale.onFinished, TimesUpDisappear);
        m_Sound = GetComponent<AudioSource>();
	}
	
	private void Start()
	{
		string strEffectName = gameObject.name;
		int nCloneIndex = strEffectName.IndexOf("(Clone)");
		strEffectName = strEffectName.Substring(0, nCloneIndex);

		// Positive keep and click-reduce times from the data override the inspector values; zero
		// or negative ones leave them.
		EffectData stEffect = DataManager.GetInstance().m_DictEffectData[strEffectName];
		if(stEffect.m_fKeepTime > 0)
        {
			RemainTime = stEffect.m_fKeepTime;
		}
		if(stEffect.m_fClickReduceTime > 0)
        {
			SpeedUpTime = stEffect.m_fClickReduceTime;
		}

		// The share of the bar one click removes in tips mode, e.g. 1 s off a 5 s trap gives 0.2,
		// so about five clicks.
		m_fScaleUnit = SpeedUpTime/RemainTime;
        m_Sound.Play();
		if(DataManager.GetInstance().m_eEnemyState != DataManager.EnemyState.STATE_TIPS)
        {
			m_TimeTweenScale.duration = RemainTime;
			m_TimeTweenScale.ResetToBeginning();
			m_TimeTweenScale.PlayForward();
		}
	}

	private void TimesUpDisappear()
	{
		m_Sprite.enabled = false;
        m_Sound.Stop();

		GameObject Player = GameObject.Find("OMIPlayer");
		Player.SendMessage("TrappedEnd");

		Invoke ("UnLockExtraAttack", 0.5f);

		if(DataManager.GetInstance().m_eEnemyState == DataManager.EnemyState.STATE_TIPS)
        {
			GameObject GameController = GameObject.Find("GameController");
			GameController.SendMessage("ShowNextButton");
		}
	}

	private void UnLockExtraAttack()
	{
		Destroy(gameObject);
	}

	public void DizzyOnClick()
	{
        if (DataManager.GetInstance().m_eEnemyState != DataManager.EnemyState.STATE_TIPS)
        {
            // Jumps the tween ahead by SpeedUpTime seconds, e.g. 1/5 = 0.2 of its length; the
            // tween's finish event then ends the trap.
            m_TimeTweenScale.tweenFactor += (SpeedUpTime / m_TimeTweenScale.duration);
        }
        else
        {
			float timeBarScaleX = TimeBar.transform.localScale.x;
			// Shrinks the bar by hand. A step that would reach zero or below zeroes the bar and
			// ends the trap, and the second check stops clicks on an empty bar from ending it
			// again.
			if(timeBarScaleX - m_fScaleUnit > 0)
            {
                TimeBar.transform.localScale = new Vector3(timeBarScaleX - m_fScaleUnit, 1f, 1f);
			}
			else if(timeBarScaleX > 0)
            {
                TimeBar.transform.localScale = Vector3.zero;
				TimesUpDisappear();
			}
		}
	}

	/// <summary>
	/// Destroys the trap at once, without the half-second delay used after time runs out.
	/// </summary>
	private void DoDestroyed()
	{
		Destroy(gameObject);
	}
}
