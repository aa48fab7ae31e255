/*
 * Drives one spawned enemy through its life: a position tween raises it into view, Invoke timers
 * run a repeating wind-up-then-shoot cycle, and after ExistTime it retreats by replaying the same
 * tween backwards. m_bAlreadyShow tells the two tween completions apart: the first arms the enemy
 * and the second reports an escape. A hit from a player projectile cancels the cycle, then either
 * restarts it or, once HP is spent, reports the kill, fades out and destroys Parent. On both exits
 * Parent's position is sent to the generator so that spot can be reused.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour 
{

	private GameObject m_TargetParent;

	public GameObject Parent;

	public UIPanel ViewRect;

	private GameObject m_GameController;

	private BoxCollider m_BoxCollider;

	private GameObject Bullet;

	private AudioSource m_Sound;

	/// <summary>
	/// False until the rise-in tween has finished once; OnFinishedPosition reads it to tell the
	/// rise-in from the retreat.
	/// </summary>
	private bool m_bAlreadyShow;

	private TweenAlpha m_TweenAlpha;

	private TweenPosition m_TweenPosition;

	public float BulletSpeed;

	public float BulletTimeGap;

	public float BeginAttack;

	public float ExistTime = 1f;

	public int HP = 1;

	private UISpriteAnimationCustom[] m_Anims;

	private float m_fReadyFireTime;

	private UISprite m_Sprite;
	
	private string m_strInitialSpriteName;

	public float ShowUpTime;

	public float HideTime;

	public int ScoreNum;

	public float ATKPoint;

	private string m_strTag;

	void Awake()
	{
		m_Sprite = GetComponent<UISprite>();
		m_strInitialSpriteName = m_Sprite.spriteName;

		m_TargetParent = GameObject.Find ("GameWorld");

		m_GameController = GameObject.Find ("GameController");

		m_Anims = GetComponents<UISpriteAnimationCustom>();
		// The wind-up lasts three frames of the first animation: at 12 fps that is 1/12 * 3 = 0.25
		// s before Fire spawns the bullet.
		m_fReadyFireTime = 1f / m_Anims[0].framesPerSecond  * 3;

		m_BoxCollider = GetComponent<BoxCollider> ();

		m_bAlreadyShow = false;

		m_TweenAlpha = GetComponent<TweenAlpha> ();
		EventDelegate.Add (m_TweenAlpha.onFinished, OnFinishedAlpha);

		m_TweenPosition = GetComponent<TweenPosition> ();
		EventDelegate.Add (m_TweenPosition.onFinished, OnFinishedPosition);

		m_Sound = GetComponent<AudioSource> ();
	}

	void Start()
	{
		// Only instantiated copies become live enemies. Their name without the "(Clone)" suffix
		// ("Foo(Clone)" becomes "Foo") is the key into the enemy data table and the tag sent with
		// kill and escape messages.
		string parentName = Parent.name;
		int cloneIndex = parentName.IndexOf("(Clone)");

		if (cloneIndex >= 0 && (DataManager.GetInstance ().m_eEnemyState == DataManager.EnemyState.STATE_INGAME ||
			DataManager.GetInstance ().m_eEnemyState == DataManager.EnemyState.STATE_TIPS)) {
			ViewRect.depth = 1;

			parentName = parentName.Substring (0, cloneIndex);

			m_strTag = parentName;

			if (DataManager.GetInstance ().m_DictEnemyData != null && DataManager.GetInstance ().m_DictEnemyData.ContainsKey (parentName)) {
				var eData = DataManager.GetInstance ().m_DictEnemyData [parentName];
				// Table values replace the inspector values only when positive, so a zero or
				// negative entry keeps the prefab's setting.
				if (eData.m_fBulletSpeed > 0) {
					BulletSpeed = eData.m_fBulletSpeed;
				}
				if (eData.m_fAtkInterval > 0) {
					BulletTimeGap = eData.m_fAtkInterval;
				}
				if (eData.m_iScore > 0) {
					ScoreNum = eData.m_iScore;
				}
				if (eData.m_fExistInterval > 0) {
					ExistTime = eData.m_fExistInterval;
				}
				if(eData.m_fATK > 0)
				{
					ATKPoint = eData.m_fATK;
				}
				if(eData.m_iHP > 0)
				{
					HP = eData.m_iHP;
				}

				var weaponName = eData.m_strWeaponType;

				// An unknown weapon type falls back to the "bu001" bullet entry, so Bullet is
				// still set.
				if(DataManager.GetInstance().m_DictBulletObjects.ContainsKey(weaponName))
				{
					Bullet = DataManager.GetInstance().m_DictBulletObjects[weaponName];
				}
				else
				{
					Bullet = DataManager.GetInstance().m_DictBulletObjects["bu001"];
				}
			}

			ShowUp ();
		} else {
			// In any other case, such as the prefab itself or a state outside game and tips, the
			// view is only resized and the enemy never rises or attacks.
			ViewRect.SetRect (5, 20, 290, 432);
		}
	}

	private void ShowUp()
	{
		// ResetToBeginning before PlayForward makes the tween start again from its from value even
		// if it has already run.
		m_TweenPosition.duration = ShowUpTime;
		m_TweenPosition.enabled = true;
		m_TweenPosition.ResetToBeginning ();
		m_TweenPosition.PlayForward ();
	}

	private void Hide()
	{
		// Both timers are stopped so the attack cycle ends whichever half of it is pending. The
		// collider goes off so the retreating enemy cannot be hit.
		CancelInvoke ("CreateBullet");
		CancelInvoke ("Fire");

		m_BoxCollider.enabled = false;

		transform.localPosition = m_TweenPosition.to;

		Invoke ("JumpDown", 0.1f);
	}

	private void JumpDown()
	{
		// Swaps the tween's ends so the same component plays the retreat. The swap stays on the
		// component, and Parent is destroyed when this tween finishes.
		var fromValue = m_TweenPosition.to;
		var toValue = m_TweenPosition.from;

		m_TweenPosition.from = fromValue;
		m_TweenPosition.to = toValue;

		m_TweenPosition.duration = HideTime;
		m_TweenPosition.ResetToBeginning ();
		m_TweenPosition.PlayForward ();
	}

	public void CreateBullet()
	{
		// Switches to the attack animation and fires once the wind-up time has passed; Fire then
		// schedules the next CreateBullet, which closes the loop.
		m_Anims[1].enabled = false;
		m_Anims[0].enabled = true;
		m_Anims[0].ResetToBeginning ();
		Invoke ("Fire", m_fReadyFireTime);
	}

	private void Fire()
	{
		GameObject newObject = Instantiate(Bullet) as GameObject;
		newObject.transform.parent = m_TargetParent.transform;
		newObject.transform.localScale = Vector3.one;
		// The bullet is placed under GameWorld and starts 0.05 world units below the enemy.
		newObject.transform.position = new Vector3 (transform.position.x, transform.position.y - 0.05f, transform.position.z);

		BulletScript bulletInfo = newObject.GetComponent<BulletScript>();
		bulletInfo.BulletSpeed = BulletSpeed;
		bulletInfo.BulletATK = ATKPoint;
		
		// A negative gap ends the loop after this shot; a zero gap starts the next wind-up at
		// once.
		if (BulletTimeGap >= 0) {
			Invoke ("CreateBullet", BulletTimeGap);
		}
	}

	void OnTriggerEnter(Collider other)
	{		
		// Either projectile tag interrupts any pending wind-up and plays the hit animation and
		// sound.
		if (other.gameObject.CompareTag("Bullet0") || other.gameObject.CompareTag("Missile"))
		{
			CancelInvoke ("Fire");
			CancelInvoke ("CreateBullet");

			m_Anims[0].enabled = false;
			m_Anims[1].enabled = true;
			m_Anims[1].ResetToBeginning ();

			m_Sound.Play();

			// A missile kills at once whatever HP is left; with HP 3 it takes three regular
			// bullets.
			HP -= 1;
			if(HP <= 0 || other.gameObject.CompareTag("Missile"))
			{
				// Disabled so further hits during the death fade are not counted twice, and the
				// pending retreat is dropped so a dead enemy does not also run away.
				m_BoxCollider.enabled = false;
				CancelInvoke ("Hide");
				// The receiver reads this array by position: time since level load, score, data
				// key, then Parent's local position.
				object[] obj = {Time.timeSinceLevelLoad, ScoreNum, m_strTag, Parent.transform.localPosition, };
				m_GameController.SendMessage("EnemyBeKilled", obj);
				Invoke ("Dead", 0.3f);
			}else
			{
				// A survivor waits BeginAttack seconds before its next wind-up.
				Invoke ("CreateBullet", BeginAttack);
			}
			Destroy(other.gameObject);
		}
	}

	/// <summary>
	/// 外星人被砲彈擊中死亡
	/// </summary>
	private void Dead()
	{
		m_TweenAlpha.enabled = true;
		m_TweenAlpha.ResetToBeginning ();
		m_TweenAlpha.PlayForward ();
	}

	void OnFinishedAlpha()
	{
		// The generator matches this local position against its list of free spots.
		Vector3 enemyPos = Parent.transform.localPosition;

		GameObject enemyGenerator = GameObject.Find ("EnemyGenerator");

		if (enemyGenerator != null) {
			enemyGenerator.SendMessage("PortalAddBack", enemyPos);
		}

		Destroy (Parent);
	}

	private void OnFinishedPosition()
	{
		if (!m_bAlreadyShow) {
			m_bAlreadyShow = true;

			Invoke ("JumpBack", 0.1f);
		} else {
			Vector3 enemyPos = Parent.transform.localPosition;
			
			GameObject enemyGenerator = GameObject.Find ("EnemyGenerator");
			enemyGenerator.SendMessage("PortalAddBack", enemyPos);
			
			object[] obj = {m_strTag, enemyPos, };
			
			// The escape is reported with the data key and position after the spot has been handed
			// back.
			m_GameController.SendMessage("EnemyRun", obj);
			
			Destroy (Parent);
		}
	}

	private void JumpBack()
	{
		transform.localPosition = Vector3.zero;

		m_BoxCollider.enabled = true;

		// In the tips state the enemy stays up without attacking or retreating.
		if (DataManager.GetInstance ().m_eEnemyState != DataManager.EnemyState.STATE_TIPS) {
			Invoke ("CreateBullet", BeginAttack);
			Invoke ("Hide", ExistTime);
		}
	}

	public void FireEnd()
	{
		// Restores the sprite name captured in Awake, replacing whatever frame an animation left.
		m_Sprite.spriteName = m_strInitialSpriteName;
	}
}
