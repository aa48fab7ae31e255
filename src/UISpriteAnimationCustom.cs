using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cycles the sprite names of the UISprite on the same object at framesPerSecond. A run that does
/// not loop stops at its last frame and runs onFinished.
/// </summary>
public class UISpriteAnimationCustom : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string[] spriteNames = new string[0];
	public bool loop = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private UISprite m_Sprite;
	private float m_fDelta;
	private int m_iIndex;
	private bool m_bPlaying = true;

	void Awake()
	{
		m_Sprite = GetComponent<UISprite>();
	}

	void Update()
	{
		if (!m_bPlaying || spriteNames.Length == 0 || framesPerSecond <= 0)
			return;

		m_fDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (m_bPlaying && m_fDelta >= rate)
		{
			m_fDelta -= rate;
			if (m_iIndex + 1 < spriteNames.Length)
			{
				m_iIndex++;
			}
			else if (loop)
			{
				m_iIndex = 0;
			}
			else
			{
				m_bPlaying = false;
				EventDelegate.Execute(onFinished);
				return;
			}
			m_Sprite.spriteName = spriteNames[m_iIndex];
		}
	}

	public void ResetToBeginning()
	{
		m_bPlaying = true;
		m_fDelta = 0f;
		m_iIndex = 0;
		if (m_Sprite != null && spriteNames.Length > 0)
		{
			m_Sprite.spriteName = spriteNames[0];
		}
	}

	public void Play()
	{
		m_bPlaying = true;
	}
}
