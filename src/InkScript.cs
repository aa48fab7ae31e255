/*
 * Lets the player wipe an ink blot by dragging back and forth across it with the button held.
 * Update maps the pointer into the blot's local space and, inside the vertical band, records each
 * entry into the left or right edge zone. Every two side changes after the first edge touch fade
 * the blot, and the third such wipe destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InkScript : MonoBehaviour {
	private enum MobDirection
	{
		Left,
		Right
	}
	
	private int m_iMoveOverCount;
	private UISprite m_Sprite;
	private float m_fDetectWidth;
	private float m_fDetectHeight;
	private Stack<MobDirection> m_MoveOverStack;
	private bool m_bIsPressed;

	void Awake()
	{
		m_Sprite = GetComponent<UISprite>();
		// Edge zones start 100 units inside each side: a 600-wide sprite gives 200, so only |x|
		// above 200 counts.
		m_fDetectWidth = m_Sprite.width/2-100;
		m_fDetectHeight = m_Sprite.height/2-100;
		
		m_iMoveOverCount = 0;
		
		m_MoveOverStack = new Stack<MobDirection>();
		
		m_bIsPressed = false;
	}

	public void Mob()
	{
		m_iMoveOverCount++;
		if(m_iMoveOverCount == 1)
		{
			m_Sprite.alpha = 0.7f;
		}
		else if( m_iMoveOverCount == 2)
		{
			m_Sprite.alpha = 0.3f;
		}
		else
		{
			Destroy(this.gameObject);
		}
	}


	void Update()
	{
		if( Input.GetMouseButtonDown(0) )
		{
			m_bIsPressed = true;
		}
		else if( Input.GetMouseButtonUp(0) )
		{
			m_bIsPressed = false;
		}
		
		if( !m_bIsPressed) return;
		
		Vector3 MousePoint = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
		
		Vector3 localPoint = this.transform.InverseTransformPoint(MousePoint);
		
		//check y range
		if( Mathf.Abs(localPoint.y) <= m_fDetectHeight )
		{
			//check x range
			if( Mathf.Abs(localPoint.x) > m_fDetectWidth )
			{
				if( m_MoveOverStack.Count == 0 )
				{
					if( localPoint.x > 0)
					{
						m_MoveOverStack.Push(MobDirection.Right);
					}
					else
					{
						m_MoveOverStack.Push(MobDirection.Left);
					}
				}
				else
				{
					if( localPoint.x > 0 )
					{
						// The stack records the side reached, Right on the right and Left on the
						// left; pushes happen only when the side changes.
						if( !MobDirection.Right.Equals(m_MoveOverStack.Peek()) )
						{
							m_MoveOverStack.Push(MobDirection.Right);
						}
					}
					else
					{
						if( !MobDirection.Left.Equals(m_MoveOverStack.Peek()) )
						{
							m_MoveOverStack.Push(MobDirection.Left);
						}
					}
					
					// Three entries means left-right-left or the reverse; popping two leaves the
					// first side, so the next wipe needs two more side changes.
					if( m_MoveOverStack.Count == 3 )
					{
						m_MoveOverStack.Pop();
						m_MoveOverStack.Pop();
						this.Mob();
					}
					
				}
			}

		}

	}
}
