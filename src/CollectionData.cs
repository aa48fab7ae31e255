/*
 * Holds one collection entry for an enemy, filled by SetData from a parsed JSON object: its id,
 * its name, the two descriptions shown before and after it is obtained, and flags for collected
 * and newly collected.
 */
using UnityEngine;
using System.Collections;

public class CollectionData {

	public string m_strEnemyId;
	public string m_strName;
	public string m_strUnobtainedDesp;
	public string m_strObtainedDesp;
	public bool m_bCollected;
	public bool m_bIsNew;
	
	public CollectionData ()
	{
		m_strEnemyId		= string.Empty;
		m_strName			= string.Empty;
		m_strUnobtainedDesp	= string.Empty;
		m_strObtainedDesp	= string.Empty;
		m_bCollected		= false;
		m_bIsNew			= false;
	}
	
	public void SetData (IDictionary jsonData)
	{
		if (jsonData != null ) {
			m_strEnemyId		= jsonData["enemy_id"].ToString();
			m_strName			= jsonData["name"].ToString();
			m_strUnobtainedDesp	= jsonData["unobtained_description"].ToString();
			m_strObtainedDesp	= jsonData["obtained_description"].ToString();
			
			// Any non-empty text marks the entry collected; otherwise the flag stays false.
			string isCollected	= jsonData["collected"].ToString();
			if(isCollected.Length > 0)
				m_bCollected 	= true;
		}
	}
}
