using UnityEngine;

/// <summary>
/// Cycles the frames of the UI2DSprite on the same object at framesPerSecond while enabled.
/// </summary>
public class UI2DSpriteAnimationCustom : MonoBehaviour
{
	public int framesPerSecond = 8;
	public Sprite[] frames = new Sprite[0];

	private UI2DSprite m_Sprite;
	private float m_fDelta;
	private int m_iIndex;

	void Awake()
	{
		m_Sprite = GetComponent<UI2DSprite>();
	}

	void Update()
	{
		if (frames.Length == 0 || framesPerSecond <= 0)
			return;

		m_fDelta += Time.deltaTime;
		while (m_fDelta >= 1f / framesPerSecond)
		{
			m_fDelta -= 1f / framesPerSecond;
			m_iIndex = (m_iIndex + 1) % frames.Length;
			m_Sprite.sprite2D = frames[m_iIndex];
		}
	}
}
