/*
 * Holds one condition record that SetData copies from a parsed JSON object, with text fields
 * copied as strings and numeric fields parsed as integers. Strings start empty and integers start
 * at -1. An integer also stays -1 when its value is null or not an integer.
 */
using System.Collections.Generic;
using System.Collections;

public class ConditionData {
	
	public string m_strConditionCode;
	public string m_strCategory;
	public string m_strAppearTime;
	public int	m_iTimeLeft;
	public int	m_iTimePass;
	public string m_strCountType;
	public string m_strKillRun;
	public string m_strEnemyCode;
	public string m_strTool;
	public int	m_iAmount;
	public int	m_iCombo;
	public int	m_iScore;
	public string m_strImgCode;
	public int 	m_iLoading;
	
	public ConditionData ()
	{
		m_strConditionCode	= string.Empty;
		m_strCategory		= string.Empty;
		m_strAppearTime		= string.Empty;
		m_iTimeLeft			= -1;
		m_iTimePass			= -1;
		m_strCountType		= string.Empty;
		m_strKillRun		= string.Empty;
		m_strEnemyCode		= string.Empty;
		m_strTool			= string.Empty;
		m_iAmount			= -1;
		m_iCombo			= -1;
		m_iScore			= -1;
		m_strImgCode		= string.Empty;
		m_iLoading			= -1;
	}
	
	public void SetData (IDictionary jsonData)
	{
		if (jsonData != null ) {
			// Each string key here needs a non-null value, since ToString is called on it
			// directly. A null jsonData leaves every default in place.
			m_strConditionCode	= jsonData["condition_code"].ToString();
			m_strCategory		= jsonData["category"].ToString();
			m_strAppearTime		= jsonData["appear_time"].ToString();
			
			int iTimeLeft;
			// For example, time_left "30" sets 30, while "3.5" or null keeps -1; each numeric
			// field follows this pattern.
			if (jsonData["time_left"] != null && int.TryParse(jsonData["time_left"].ToString(), out iTimeLeft))
			{
				m_iTimeLeft = iTimeLeft;
			}
			
			int iTimePass;
			if (jsonData["time_pass"] != null && int.TryParse(jsonData["time_pass"].ToString(), out iTimePass))
			{
				m_iTimePass = iTimePass;
			}
			
			m_strCountType		= jsonData["count_type"].ToString();
			m_strKillRun		= jsonData["kill_run"].ToString();
			m_strEnemyCode		= jsonData["enemy_code"].ToString();
			m_strTool			= jsonData["tool"].ToString();

			int iAmount;
			if (jsonData["amount"] != null && int.TryParse(jsonData["amount"].ToString(), out iAmount))
			{
				m_iAmount = iAmount;
			}
			
			int iCombo;
			if (jsonData["combo"] != null && int.TryParse(jsonData["combo"].ToString(), out iCombo))
			{
				m_iCombo = iCombo;
			}
			
			int iScore;
			if (jsonData["score"] != null && int.TryParse(jsonData["score"].ToString(), out iScore))
			{
				m_iScore = iScore;
			}
			
			m_strImgCode		= jsonData["img_code"].ToString();
			
			int iLoading;
			if (jsonData["loading"] != null && int.TryParse(jsonData["loading"].ToString(), out iLoading))
			{
				m_iLoading = iLoading;
			}
		}
	}
}
