/*
 * Drives the player: walking from touch messages, an automatic fire loop, damage and traps from
 * enemy bullets, and tool pickups. Behaviour is delegated to a PlayerState object. Each state's
 * AddEvent replaces State with the next state, built from the current one, so the fire phase and
 * the static damage and trap flags carry over. Firing runs on Invoke: CreateBullet schedules
 * EndOfFire and FireNext, which step the fire phase through AddFireEvent until another bullet is
 * made. Pickups are routed by effect category, and per-tool counts decide which spawn conditions
 * are reported to the enemy generator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Last x passed to DoMove; StateWalk walks right when it is positive and left otherwise.
    /// </summary>
    private float m_fMovingX;
    /// <summary>
    /// Scene x at Start, taken before the player is moved to 0; FixedUpdate uses its absolute value
    /// as the walking limit on both sides.
    /// </summary>
    private float m_fBoundX;
    public float MovingSpeed;
    public float AttackTimeGap;
    public float BulletSpeed;
    public float MovingX
    {
        get
        {
            return m_fMovingX;
        }
        set
        {
            m_fMovingX = value;
        }
    }
    private bool m_bMoveLeft;
    private GameObject m_Bullet;
    private GameObject m_targetParent;
    private GameObject m_TimeObject;
    private GameObject m_DamageLayer;
    private GameObject m_MissileManager;
    private GameObject m_EnemyGenerator;
    /// <summary>
    /// Maps each tool id to the spawn conditions that count it, after the day and night filter in
    /// Start.
    /// </summary>
    private Dictionary<string, List<ConditionData>> m_IGenerateData = new Dictionary<string, List<ConditionData>>();
    /// <summary>
    /// Pickups per tool id, seeded with 0 for every tool in the tool data; "i000" also rises on
    /// every pickup outside the tips scene.
    /// </summary>
    private Dictionary<string, int> m_DictToolCount = new Dictionary<string, int>();
    private UISpriteAnimationCustom[] m_arrPlayerAnims;
    private AudioSource m_Sound;
    public AudioClip AudioClipDamage;
    public AudioClip AudioClipInvincible;
    private Rigidbody m_Rigidbody;
    /// <summary>
    /// Time for 1.5 frames of the fire animation, e.g. 0.15 s at 10 frames per second; EndOfFire
    /// runs this long after each shot.
    /// </summary>
    private float m_fFireAnimSeconds;

    /// <summary>
    /// Values are indexes into m_arrPlayerAnims, so the UISpriteAnimationCustom components must sit
    /// on the object in this order.
    /// </summary>
    public enum PlayerAnim
    {
        STAND = 0,
        WALK_LEFT,
        WALK_RIGHT,
        FIRE,
        DAMAGE
    }

    /// <summary>
    /// Effect code of the trapping bullet, read by StateTrapped to pick the trap effect object.
    /// </summary>
    private string m_strTrapName;
    public string TrapName
    {
        get
        {
            return m_strTrapName;
        }
    }

    public enum PlayerFSM
    {
        STATE_STAND = 0,
        STATE_FIRE,
        STATE_WALK,
        STATE_DAMAGE,
        STATE_TRAPPED,
        STATE_END
    }
    /// <summary>
    /// Current state object; states replace it themselves from AddEvent.
    /// </summary>
    private PlayerState m_State;
    public PlayerState State
    {
        get
        {
            return m_State;
        }
        set
        {
            m_State = value;
        }
    }

    /// <summary>
    /// Fire phases cycle from ATTACK to RELOAD_BEGIN to RELOAD_END and back to ATTACK, which makes
    /// a bullet.
    /// </summary>
    public enum FireFSM
    {
        STATE_FIRE_ATTACK = 0,
        STATE_FIRE_RELOAD_BEGIN,
        STATE_FIRE_RELOAD_END
    }

    public abstract class PlayerState
    {
        /// <summary>
        /// Static, so every state instance shares them and the flags survive the swap to a new
        /// state; StateDamage and StateTrapped clear them and the end messages set them.
        /// </summary>
        protected static bool m_bDamageEnd = true;
        protected static bool m_bTrappedEnd = true;

        protected PlayerController m_PlayerController;
        /// <summary>
        /// Set by each concrete state's constructor to the CurrentState of the state it replaces.
        /// </summary>
        protected PlayerFSM m_LastState;
        public PlayerFSM LastState
        {
            get
            {
                return m_LastState;
            }
            set
            {
                m_LastState = value;
            }
        }

        protected PlayerFSM m_CurrentState;
        public PlayerFSM CurrentState
        {
            get
            {
                return m_CurrentState;
            }
            set
            {
                m_CurrentState = value;
            }
        }

        protected FireFSM m_FireState;
        public FireFSM FireState
        {
            get
            {
                return m_FireState;
            }
            set
            {
                m_FireState = value;
            }
        }

        public PlayerController PlayerController
        {
            get
            {
                return m_PlayerController;
            }
            set
            {
                m_PlayerController = value;
            }
        }

        public void DamageEnd()
        {
            m_bDamageEnd = true;
        }

        public void TrappedEnd()
        {
            m_bTrappedEnd = true;
        }

        /// <summary>
        /// END is terminal: every AddEvent and both fire methods return early once CurrentState is
        /// END.
        /// </summary>
        protected void EndOfGame()
        {
            m_CurrentState = PlayerFSM.STATE_END;
            m_PlayerController.ChangeAnimations(PlayerAnim.STAND);
        }

        /// <summary>
        /// Fire phase changes come from the Invoke timers; a change not listed below leaves the
        /// phase as it is. Bullets are made in any state except DAMAGE, TRAPPED and END, and WALK
        /// only skips the FIRE animation.
        /// </summary>
        public void AddFireEvent(FireFSM state)
        {
            if (m_CurrentState == PlayerFSM.STATE_END)
            {
                return;
            }
            if (state.Equals(FireFSM.STATE_FIRE_ATTACK) && m_FireState.Equals(FireFSM.STATE_FIRE_RELOAD_END))
            {
                // End of reload, start another round of fire
                m_FireState = state;
                if (!m_CurrentState.Equals(PlayerFSM.STATE_DAMAGE) && !m_CurrentState.Equals(PlayerFSM.STATE_TRAPPED))
                {
                    if (!m_CurrentState.Equals(PlayerFSM.STATE_WALK))
                    {
                        m_PlayerController.ChangeAnimations(PlayerAnim.FIRE);
                    }
                    m_PlayerController.CreateBullet();
                }
            }
            else if (state.Equals(FireFSM.STATE_FIRE_RELOAD_BEGIN) && m_FireState.Equals(FireFSM.STATE_FIRE_ATTACK))
            {
                // End of fire, start reloading game object
                m_FireState = state;
                if (!m_CurrentState.Equals(PlayerFSM.STATE_WALK) && !m_CurrentState.Equals(PlayerFSM.STATE_DAMAGE) && !m_CurrentState.Equals(PlayerFSM.STATE_TRAPPED))
                {
                    m_PlayerController.ChangeAnimations(PlayerAnim.STAND);
                }
            }
            else if (state.Equals(FireFSM.STATE_FIRE_RELOAD_END) && !m_FireState.Equals(FireFSM.STATE_FIRE_ATTACK))
            {
                // End of reload, start another round of fire
                m_FireState = state;
                if (!m_CurrentState.Equals(PlayerFSM.STATE_DAMAGE) && !m_CurrentState.Equals(PlayerFSM.STATE_TRAPPED))
                {
                    AddFireEvent(FireFSM.STATE_FIRE_ATTACK);
                }
            }
        }

        /// <summary>
        /// Advances one phase at once and is called when a StateFire is built; from RELOAD_END it
        /// fires immediately, which restarts the Invoke loop after damage or a trap.
        /// </summary>
        public void NextFireState()
        {
            if (m_CurrentState == PlayerFSM.STATE_END)
            {
                return;
            }
            if (m_FireState.Equals(FireFSM.STATE_FIRE_ATTACK))
            {
                m_FireState = FireFSM.STATE_FIRE_RELOAD_BEGIN;
                m_PlayerController.ChangeAnimations(PlayerAnim.STAND);
            }
            else if (m_FireState.Equals(FireFSM.STATE_FIRE_RELOAD_BEGIN))
            {
                m_FireState = FireFSM.STATE_FIRE_RELOAD_END;
                m_PlayerController.ChangeAnimations(PlayerAnim.STAND);
            }
            else if (m_FireState.Equals(FireFSM.STATE_FIRE_RELOAD_END))
            {
                m_FireState = FireFSM.STATE_FIRE_ATTACK;
                if (!m_CurrentState.Equals(PlayerFSM.STATE_WALK))
                {
                    m_PlayerController.ChangeAnimations(PlayerAnim.FIRE);
                }
                m_PlayerController.CreateBullet();
            }
        }

        public abstract void AddEvent(PlayerFSM state);
    }
    private void Start()
    {
        // Groups the conditions stored under "i" by their tool id.
        if (DataManager.GetInstance().m_DictConditions != null && DataManager.GetInstance().m_DictConditions.ContainsKey("i"))
        {
            List<ConditionData> lstCondition = DataManager.GetInstance().m_DictConditions["i"];
            foreach (ConditionData condData in lstCondition)
            {
                // Special condition should be excluded by day and night settings
                if (!((DataManager.GetInstance().m_bIsDay && !"C".Equals(condData.m_strAppearTime))
                    || (!DataManager.GetInstance().m_bIsDay && !"B".Equals(condData.m_strAppearTime))
                    || "A".Equals(condData.m_strAppearTime)))
                {
                    // A condition is kept when its appear time is "A", or it is day and the time
                    // is not "C", or it is night and the time is not "B"; by day "C" is dropped,
                    // by night "B".
                    continue;
                }
                string strRelTool = condData.m_strTool;
                if (!m_IGenerateData.ContainsKey(strRelTool))
                {
                    List<ConditionData> lstConditionData = new List<ConditionData>();
                    lstConditionData.Add(condData);
                    m_IGenerateData.Add(strRelTool, lstConditionData);
                }
                else
                {
                    m_IGenerateData[strRelTool].Add(condData);
                }
            }
        }
        m_DictToolCount.Clear();
        if (DataManager.GetInstance().m_DictToolData != null)
        {
            foreach (string strToolKey in DataManager.GetInstance().m_DictToolData.Keys)
            {
                m_DictToolCount.Add(strToolKey, 0);
            }
        }

        m_fMovingX = transform.position.x;
        m_bMoveLeft = false;
        // The bound is taken before the move to x 0 below.
        m_fBoundX = m_fMovingX;
        m_Bullet = Resources.Load("PlayerBullet") as GameObject;
        m_targetParent = GameObject.Find("GameWorld");
        m_TimeObject = GameObject.Find("GameTimeBar");
        m_DamageLayer = GameObject.Find("DamageLayer");
        m_MissileManager = GameObject.Find("MissileManager");
        m_EnemyGenerator = GameObject.Find("EnemyGenerator");
        m_arrPlayerAnims = GetComponents<UISpriteAnimationCustom>();
        m_Sound = GetComponent<AudioSource>();
        m_Rigidbody = GetComponent<Rigidbody>();
        m_fFireAnimSeconds = 1.5f / m_arrPlayerAnims[(int)PlayerAnim.FIRE].framesPerSecond;

        transform.position = new Vector3(0, transform.position.y, transform.position.z);
        // Starting at RELOAD_END lets the first StateFire fire straight away; the end calls reset
        // the shared flags left by a previous round.
        State = new StateStand(this, PlayerFSM.STATE_STAND, FireFSM.STATE_FIRE_RELOAD_END);
        State.TrappedEnd();
        State.DamageEnd();
    }

    /// <summary>
    /// Starts the fire loop; the state is built here only when this message comes before Start.
    /// </summary>
    private void GameStart()
    {
        if (State == null)
        {
            State = new StateStand(this, PlayerFSM.STATE_STAND, FireFSM.STATE_FIRE_RELOAD_END);
            State.TrappedEnd();
            State.DamageEnd();
        }
        State.AddEvent(PlayerFSM.STATE_FIRE);
    }

    private void FixedUpdate()
    {
        if (m_State!=null && m_State.CurrentState.Equals(PlayerFSM.STATE_WALK))
        {
            if (!m_Rigidbody.velocity.Equals(Vector3.zero))
            {
                // Stops the walk when |x| is within 0.05 of the bound and the body moves outward:
                // with bound 3, moving left at x -2.97 stops, while moving right from there does
                // not.
                if (Mathf.Abs(Mathf.Abs(transform.position.x) - Mathf.Abs(m_fBoundX)) <= 0.05f)
                {
                    if ((m_Rigidbody.velocity.x < 0f && m_bMoveLeft && transform.position.x < 0f) || (m_Rigidbody.velocity.x > 0 && !m_bMoveLeft && transform.position.x > 0f))
                    {
                        m_Rigidbody.velocity = Vector3.zero;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used by StateDamage and StateTrapped on entry and by DoStop before standing.
    /// </summary>
    public void StopMoving()
    {
        m_Rigidbody.velocity = Vector3.zero;
    }

    private void FireNext()
    {
        State.AddFireEvent(FireFSM.STATE_FIRE_RELOAD_END);
    }

    /// <summary>
    /// An x of exactly 0 counts as left. Each call builds a new StateWalk, so the direction follows
    /// every call.
    /// </summary>
    private void DoMove(float x)
    {
        if (x > 0)
        {
            m_bMoveLeft = false;
        }
        else
        {
            m_bMoveLeft = true;
        }
        m_fMovingX = x;
        State.AddEvent(PlayerFSM.STATE_WALK);
    }

    private void DoStop()
    {
        // No stop is applied on a frame where the mouse button went down.
        if(!Input.GetMouseButtonDown(0))
        {
            StopMoving();
            m_State.AddEvent(PlayerFSM.STATE_STAND);
        }
    }

    /// <summary>
    /// The velocity stays until StopMoving or the bound check in FixedUpdate clears it.
    /// </summary>
    public void DoWalkRight()
    {
        m_Rigidbody.velocity = Vector3.right * MovingSpeed;
    }

    public void DoWalkLeft()
    {
        m_Rigidbody.velocity = Vector3.left * MovingSpeed;
    }

    /// <summary>
    /// Enables only the chosen animation and rewinds it only when it was off, so repeated calls do
    /// not restart a running animation.
    /// </summary>
    public void ChangeAnimations(PlayerAnim movement)
    {
        for (int i = 0; i < m_arrPlayerAnims.Length; i++)
        {
            if (i == ((int)movement))
            {
                if (!m_arrPlayerAnims[i].enabled)
                {
                    m_arrPlayerAnims[i].ResetToBeginning();
                    m_arrPlayerAnims[i].enabled = true;
                }
            }
            else
            {
                m_arrPlayerAnims[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Invoked 0.2 s after StateDamage starts; with the flag set, the FIRE request moves on to
    /// StateFire.
    /// </summary>
    private void DamageEnd()
    {
        State.DamageEnd();
        State.AddEvent(PlayerFSM.STATE_FIRE);
    }

    public void CreateBullet()
    {
        GameObject bullet = (GameObject)GameObject.Instantiate(m_Bullet);
        bullet.transform.parent = m_targetParent.transform;
        bullet.transform.localScale = Vector3.one;
        bullet.transform.position = transform.position;

        BulletScript bulletScript = bullet.GetComponent<BulletScript>();
        bulletScript.BulletSpeed = BulletSpeed;
        bulletScript.BulletATK = 0;

        // Both timers are set per shot: EndOfFire moves the phase to RELOAD_BEGIN, and FireNext,
        // after AttackTimeGap, moves it to RELOAD_END and the next shot.
        Invoke("EndOfFire", m_fFireAnimSeconds);
        Invoke("FireNext", AttackTimeGap);
    }

    private void EndOfFire()
    {
        State.AddFireEvent(FireFSM.STATE_FIRE_RELOAD_BEGIN);
    }

    /// <summary>
    /// Sent by the ice trap when it breaks and called directly when a trapping effect is cleared;
    /// it releases StateTrapped into StateFire.
    /// </summary>
    private void TrappedEnd()
    {
        State.TrappedEnd();
        State.AddEvent(PlayerFSM.STATE_FIRE);
    }

    private void TriggerMissile(Vector3 touchPosition)
    {
        // Ignored while time is stopped, and while damaged or trapped.
        if (Time.timeScale == 0f)
        {
            return;
        }
        if (!State.CurrentState.Equals(PlayerFSM.STATE_DAMAGE) && !State.CurrentState.Equals(PlayerFSM.STATE_TRAPPED))
        {
            m_MissileManager.SendMessage("GoLaunching", touchPosition);
        }
    }

    private void EnemyGetClicked(Vector3 position)
    {
    }

    void OnTriggerEnter(Collider other)
    {
        string tag = other.gameObject.tag;
        // Any tag containing "Bullet" except exactly "Bullet0" hurts the player.
        if (!tag.Equals("Bullet0") && tag.Contains("Bullet")) 
        {
            // Damage to player
            m_DamageLayer.SendMessage("Show");

            BulletScript hitBullet = other.gameObject.GetComponent<BulletScript>();
            if (DataManager.GetInstance().m_eEnemyState != DataManager.EnemyState.STATE_TIPS)
            {
                m_TimeObject.SendMessage("LostTime", hitBullet.BulletATK);
            }
            string effectCode = "";
            // Check the type of bullet
            BulletData bulletData = DataManager.GetInstance().m_DictBulletData[hitBullet.BulletID];
            string bulletEffectCode = bulletData.m_strEffectCode;
            // A plain bullet starts DAMAGE unless the player is trapped; while trapped it only
            // costs time.
            if (!State.CurrentState.Equals(PlayerFSM.STATE_TRAPPED) && bulletEffectCode.Length == 0)
            {
                m_Sound.PlayOneShot(AudioClipDamage);
                State.AddEvent(PlayerFSM.STATE_DAMAGE);
            }
            else if (bulletEffectCode.Length > 0)
            {
                effectCode = bulletEffectCode;
                EffectData effectData = DataManager.GetInstance().m_DictEffectData[effectCode];
                // Effects ef002 and ef003 trap the player through StateTrapped; any other effect
                // spawns its trap prefab, with at most one Trap-tagged object at a time.
                if ("ef002".Equals(effectData.m_strEffectId) || "ef003".Equals(effectData.m_strEffectId))
                {
                    m_strTrapName = effectCode;
                    State.AddEvent(PlayerFSM.STATE_TRAPPED);
                }
                else
                {
                    GameObject existingTrap = GameObject.FindGameObjectWithTag("Trap");
                    if (existingTrap == null)
                    {
                        GameObject trap = Resources.Load(effectCode) as GameObject;
                        trap = (GameObject)GameObject.Instantiate(trap);
                        trap.transform.parent = gameObject.transform;
                        trap.transform.localScale = Vector3.one;
                        trap.transform.localPosition = Vector3.zero;
                    }
                }
            }
            Destroy(other.gameObject);
        }
        else if (tag.Contains("Prop"))
        {
            PropDetailInfo toolInfo = other.gameObject.GetComponent<PropDetailInfo>();
            string strToolId = toolInfo.ToolId;
            if (DataManager.GetInstance().m_eEnemyState != DataManager.EnemyState.STATE_TIPS)
            {
                // Requires "i000" among the tool data keys, since only those are seeded.
                m_DictToolCount["i000"]++;
                ToolData toolData = DataManager.GetInstance().m_DictToolData[strToolId];
                string effectCode = toolData.m_strEffectCode;
                EffectData effectData = DataManager.GetInstance().m_DictEffectData[effectCode];
                // Category "Va" adds time, "E" starts a lasting effect and "Mis" loads missiles;
                // other categories still count toward conditions below.
                if ("Va".Equals(effectData.m_strCategory))
                {
                    object[] args = { strToolId, toolInfo.AddTime };
                    m_TimeObject.SendMessage("AddTime", args);
                }
                else if ("E".Equals(effectData.m_strCategory))
                {
                    // Relies on Unity naming instances with a "(Clone)" suffix to find an active
                    // copy of this effect; finding one restarts its time instead.
                    GameObject effectObject = GameObject.Find(effectCode + "(Clone)");
                    if (effectObject == null)
                    {
                        effectObject = Resources.Load(effectCode) as GameObject;
                        effectObject = (GameObject)GameObject.Instantiate(effectObject);
                        effectObject.transform.parent = gameObject.transform;
                        effectObject.transform.localScale = Vector3.one;
                        effectObject.transform.localPosition = Vector3.zero;
                        object[] args = {strToolId, toolInfo.KeepTime};
                        effectObject.SendMessage("Initialize", args);

                        // A new effect removes every current trap, and ending an ef002 or ef003
                        // trap also releases the trapped state.
                        GameObject[] currTraps = GameObject.FindGameObjectsWithTag("Trap");
                        foreach (GameObject trap in currTraps)
                        {
                            string effectName = trap.name;
                            int index = effectName.IndexOf("(Clone)");
                            effectName = effectName.Substring(0, index);
                            EffectData ed = DataManager.GetInstance().m_DictEffectData[effectName];
                            trap.SendMessage("DoDestroyed");
                            if ("ef002".Equals(ed.m_strEffectId) || "ef003".Equals(ed.m_strEffectId))
                            {
                                TrappedEnd();
                            }
                        }
                    }
                    else
                    {
                        effectObject.SendMessage("ResetTime");
                    }
                }
                else if ("Mis".Equals(effectData.m_strCategory))
                {
                    object[] args = { strToolId, toolInfo.MissileCount, toolInfo.MissileSpeed, toolInfo.MissileScope };
                    m_MissileManager.SendMessage("Initialized", args);
                }

                // When the picked tool is "i000" it is counted twice on this pickup. Only the counts
                // this pickup raised, the picked tool's and "i000", are checked.
                m_DictToolCount[strToolId]++;
                foreach (string strToolKey in m_DictToolCount.Keys)
                {
                    if (m_DictToolCount[strToolKey] <= 0 || (strToolKey != strToolId && strToolKey != "i000"))
                    {
                        continue;
                    }
                    if (m_IGenerateData.ContainsKey(strToolKey))
                    {
                        List<ConditionData> lstConditionData = m_IGenerateData[strToolKey];
                        foreach (ConditionData condData in lstConditionData)
                        {
                            // Reported on each multiple of the amount: with amount 3, counts 3, 6
                            // and 9 satisfy the condition and every other count clears it.
                            if (condData.m_iAmount > 0 && m_DictToolCount[strToolKey] % condData.m_iAmount == 0)
                            {
                                DataManager.GetInstance().m_DictConditionSatisfy[condData.m_strConditionCode] = true;
                                m_EnemyGenerator.SendMessage("GenerateConditionData", condData.m_strConditionCode);
                            }
                            else
                            {
                                DataManager.GetInstance().m_DictConditionSatisfy[condData.m_strConditionCode] = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // In the tips scene every pickup loads missiles and advances the tips sequence,
                // whatever its category.
                object[] args = { strToolId, toolInfo.MissileCount, toolInfo.MissileSpeed, toolInfo.MissileScope };
                m_MissileManager.SendMessage("Initialized", args);

                GameObject gameController = GameObject.Find("GameController");
                gameController.SendMessage("NextState");
            }
            Destroy(other.gameObject);
        }
    }

    /// <summary>
    /// Builds a fresh standing state at RELOAD_END with both shared flags set, as in Start.
    /// </summary>
    private void PlayerResetState()
    {
        State = new StateStand(this, PlayerFSM.STATE_STAND, FireFSM.STATE_FIRE_RELOAD_END);
        State.TrappedEnd();
        State.DamageEnd();
    }

    private void GameEnd()
    {
        m_Rigidbody.velocity = Vector3.zero;
        State.AddEvent(PlayerFSM.STATE_END);
        // Destroys the traps and effects parented to the player, then detaches them so they leave
        // the hierarchy at once, though Destroy completes at frame end.
        foreach(Transform child in this.gameObject.transform)
        {
            Destroy(child.gameObject);
        }
        this.gameObject.transform.DetachChildren();
    }
}
