/*
 * Picks the day or night cloud sprite once, at Start, from the shared DataManager day flag.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour 
{
	private UISprite m_Sprite;
	
	private void Awake()
	{
		m_Sprite = GetComponent<UISprite>();
	}

	private void Start()
	{
		if(DataManager.GetInstance().m_bIsDay)
        {
			m_Sprite.spriteName = "BG_cloud_day";
		}
		else
        {
			m_Sprite.spriteName = "BG_cloud_night";
		}
	}
}
