/*
 * Holds one bullet's id, name, image and effect code as strings. They start empty until SetData
 * copies them from a parsed JSON object, and a null object leaves them unchanged.
 */
using System.Collections.Generic;
using System.Collections;

public class BulletData {
	
	public string m_strBulletId;
	public string m_strName;
	public string m_strImage;
	public string m_strEffectCode;
	
	public BulletData ()
	{
		m_strBulletId	= string.Empty;
		m_strName		= string.Empty;
		m_strImage		= string.Empty;
		m_strEffectCode = string.Empty;
	}
	
	public void SetData (IDictionary jsonData)
	{
		if (jsonData != null ) {
			m_strBulletId	= jsonData["bullet_id"].ToString();
			m_strName		= jsonData["name"].ToString();
			m_strImage		= jsonData["image"].ToString();
			m_strEffectCode	= jsonData["effect_code"].ToString();
		}
	}
}
