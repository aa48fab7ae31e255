/*
 * Five concrete player states. Each is built from the state it replaces, taking its CurrentState
 * as LastState along with its fire phase, so firing continues across state changes. Initialized
 * sets the animation and movement for the new state, and AddEvent picks the next state by
 * assigning PlayerController.State. Requests a state has no branch for are dropped. DAMAGE and
 * TRAPPED lock the player until DamageEnd or TrappedEnd sets the shared flag, and END is final in
 * every state.
 */
using UnityEngine;

//----------------------
public class StateDamage : PlayerController.PlayerState
{
	public StateDamage(PlayerController.PlayerState state) : this( state.PlayerController, state.CurrentState, state.FireState)
	{
	}
	public StateDamage(PlayerController playerController, PlayerController.PlayerFSM state, PlayerController.FireFSM fireState)
	{
		m_LastState = state;
		m_FireState = fireState;
		m_PlayerController = playerController;
		
		Initialized();
	}
	
	private void Initialized()
	{
		// Clears the shared flag; DamageEnd on the controller, invoked 0.2 s later, sets it again
		// and asks for FIRE.
		m_bDamageEnd = false;
		m_CurrentState = PlayerController.PlayerFSM.STATE_DAMAGE;
		
		m_PlayerController.StopMoving();
		m_PlayerController.ChangeAnimations(PlayerController.PlayerAnim.DAMAGE);
		// A string Invoke on the controller reaches its private DamageEnd, so the hit lasts 0.2 s.
		m_PlayerController.Invoke("DamageEnd", 0.2f);
	}
	
	public override void AddEvent(PlayerController.PlayerFSM state)
	{
		if( m_CurrentState.Equals(PlayerController.PlayerFSM.STATE_END) )
		{
			return;
		}
		
		// While the hit lasts only TRAPPED and END are taken. Once it ends, STAND, WALK, DAMAGE
		// and FIRE are taken, while TRAPPED and END are not.
		if( m_bDamageEnd )
		{
			//need change state
			if( state.Equals(PlayerController.PlayerFSM.STATE_STAND) )
			{
				m_PlayerController.State = new StateStand(this);
			}
			else if( state.Equals(PlayerController.PlayerFSM.STATE_WALK) )
			{
				m_PlayerController.State = new StateWalk(this);
			}
			else if( state.Equals(PlayerController.PlayerFSM.STATE_DAMAGE) )
			{
				m_PlayerController.State = new StateDamage(this);
			}
			else if( state.Equals(PlayerController.PlayerFSM.STATE_FIRE) )
			{
				m_PlayerController.State = new StateFire(this);
			}
		}
		else
		{
			if( state.Equals(PlayerController.PlayerFSM.STATE_TRAPPED) )
			{
				m_PlayerController.State = new StateTrapped(this);
			}
			else if( state.Equals(PlayerController.PlayerFSM.STATE_END) )
			{
				EndOfGame();
			}
		}
	}
}

//----------------------
public class StateFire : PlayerController.PlayerState
{
	public StateFire(PlayerController.PlayerState state) : this( state.PlayerController, state.CurrentState, state.FireState)
	{
	}
	public StateFire(PlayerController playerController, PlayerController.PlayerFSM state, PlayerController.FireFSM fireState)
	{
		m_LastState = state;
		m_FireState = fireState;
		m_PlayerController = playerController;
		
		Initialized();
	}
	
	private void Initialized()
	{
		if( !m_LastState.Equals(PlayerController.PlayerFSM.STATE_WALK) )
		{
			m_CurrentState = PlayerController.PlayerFSM.STATE_FIRE;
		}
		
		// Steps the fire phase at once; arriving at RELOAD_END from damage or a trap, this fires a
		// bullet and restarts the timers.
		NextFireState();
	}
	
	/// <summary>
	/// STAND and FIRE are not handled, so a stop or a repeated fire request leaves the player in
	/// this state.
	/// </summary>
	public override void AddEvent(PlayerController.PlayerFSM state)
	{
		if( m_CurrentState.Equals(PlayerController.PlayerFSM.STATE_END) )
		{
			return;
		}
		
		if( state.Equals(PlayerController.PlayerFSM.STATE_WALK) )
		{
			m_PlayerController.State = new StateWalk(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_DAMAGE) )
		{
			m_PlayerController.State = new StateDamage(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_TRAPPED) )
		{
			m_PlayerController.State = new StateTrapped(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_END) )
		{
			EndOfGame();
		}
	}
}

//----------------------
public class StateStand : PlayerController.PlayerState
{
	public StateStand(PlayerController.PlayerState state) : this(state.PlayerController, state.CurrentState, state.FireState)
	{
	}
	
	public StateStand(PlayerController playerController, PlayerController.PlayerFSM state, PlayerController.FireFSM fireState)
	{
		m_FireState = fireState;
		m_LastState = state;
		m_PlayerController = playerController;
		
		Initialized();
	}
	
	/// <summary>
	/// Only the animation changes; DoStop stops the body before asking for STAND.
	/// </summary>
	private void Initialized()
	{
		m_CurrentState = PlayerController.PlayerFSM.STATE_STAND;
		m_PlayerController.ChangeAnimations(PlayerController.PlayerAnim.STAND);
	}
	
	/// <summary>
	/// STAND itself is the only request ignored here.
	/// </summary>
	public override void AddEvent(PlayerController.PlayerFSM state)
	{
		if( m_CurrentState.Equals(PlayerController.PlayerFSM.STATE_END) )
		{
			return;
		}
		
		if( state.Equals(PlayerController.PlayerFSM.STATE_WALK) )
		{
			m_PlayerController.State = new StateWalk(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_FIRE) )
		{
			m_PlayerController.State = new StateFire(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_DAMAGE) )
		{
			m_PlayerController.State = new StateDamage(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_TRAPPED) )
		{
			m_PlayerController.State = new StateTrapped(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_END) )
		{
			EndOfGame();
		}
	}
}

//-------------
public class StateTrapped : PlayerController.PlayerState
{
	public StateTrapped(PlayerController.PlayerState state) : this(state.PlayerController, state.CurrentState, state.FireState)
	{
	}
	public StateTrapped(PlayerController playerController, PlayerController.PlayerFSM state, PlayerController.FireFSM fireState)
	{
		m_LastState = state;
		m_FireState = fireState;
		m_PlayerController = playerController;
		
		Initialized();
	}
	
	private void Initialized()
	{
		m_CurrentState = PlayerController.PlayerFSM.STATE_TRAPPED;
		
		// Stops the body and shows the stand animation for the length of the trap.
		m_PlayerController.StopMoving();
		m_PlayerController.ChangeAnimations(PlayerController.PlayerAnim.STAND);

		// Cleared until TrappedEnd; meanwhile only END is taken, so damage, walking and firing
		// wait.
		m_bTrappedEnd = false;

		// TrapName must be a key of the effect objects table; the effect is parented to the
		// player, so GameEnd destroys it too.
		GameObject trapEffect = Object.Instantiate(DataManager.GetInstance().m_DictEffectObjects[m_PlayerController.TrapName]) as GameObject;
		trapEffect.transform.parent = m_PlayerController.gameObject.transform;
		trapEffect.transform.localScale = Vector3.one;
		trapEffect.transform.localPosition = Vector3.zero;
	}
	
	public override void AddEvent(PlayerController.PlayerFSM state)
	{
		//check state lock
		if( m_CurrentState.Equals(PlayerController.PlayerFSM.STATE_END) )
		{
			return;
		}
		
		// After release, TRAPPED and END requests are not handled.
		if( m_bTrappedEnd )
		{
			//need change state
			if( state.Equals(PlayerController.PlayerFSM.STATE_STAND) )
			{
				m_PlayerController.State = new StateStand(this);
			}
			else if( state.Equals(PlayerController.PlayerFSM.STATE_WALK) )
			{
				m_PlayerController.State = new StateWalk(this);
			}
			else if( state.Equals(PlayerController.PlayerFSM.STATE_FIRE) )
			{
				m_PlayerController.State = new StateFire(this);
			}
			else if( state.Equals(PlayerController.PlayerFSM.STATE_DAMAGE) )
			{
				m_PlayerController.State = new StateDamage(this);
			}
		}
		else
		{
			if( state.Equals(PlayerController.PlayerFSM.STATE_END) )
			{
				EndOfGame();
			}
		}
	}
}

//-----------------
public class StateWalk : PlayerController.PlayerState
{
	public StateWalk(PlayerController.PlayerState state) : this(state.PlayerController, state.CurrentState, state.FireState)
	{
	}
	
	public StateWalk(PlayerController playerController, PlayerController.PlayerFSM state, PlayerController.FireFSM fireState)
	{
		m_LastState = state;
		m_FireState = fireState;
		m_PlayerController = playerController;
		
		Initialized();
	}
	
	private void Initialized()
	{
		m_CurrentState = PlayerController.PlayerFSM.STATE_WALK;
		
		// Direction follows the sign of MovingX, with 0 walking left; the body keeps this velocity
		// until StopMoving or the bound check clears it.
		if(m_PlayerController.MovingX > 0)
		{
			m_PlayerController.ChangeAnimations(PlayerController.PlayerAnim.WALK_RIGHT);
			m_PlayerController.DoWalkRight();
		}
		else
		{
			m_PlayerController.ChangeAnimations(PlayerController.PlayerAnim.WALK_LEFT);
			m_PlayerController.DoWalkLeft();
		}
	}
	
	/// <summary>
	/// FIRE is not handled, so GameStart's request is dropped while walking; the fire loop still
	/// runs through AddFireEvent.
	/// </summary>
	public override void AddEvent(PlayerController.PlayerFSM state)
	{
		if( m_CurrentState.Equals(PlayerController.PlayerFSM.STATE_END) )
		{
			return;
		}
		
		if( state.Equals(PlayerController.PlayerFSM.STATE_STAND) )
		{
			m_PlayerController.State = new StateStand(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_WALK) )
		{
			// A new StateWalk on each WALK request re-reads MovingX, turning the player when the
			// touch crosses sides.
			m_PlayerController.State = new StateWalk(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_DAMAGE) )
		{
			m_PlayerController.State = new StateDamage(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_TRAPPED) )
		{
			m_PlayerController.State = new StateTrapped(this);
		}
		else if( state.Equals(PlayerController.PlayerFSM.STATE_END) )
		{
			EndOfGame();
		}
	}
}
