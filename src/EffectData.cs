/*
 * Holds one effect's settings parsed from a JSON object, such as the keep time and click reduction
 * the dizzy trap reads. The constructor sets empty strings and zero numbers. SetData copies fields
 * from the dictionary and leaves everything at its defaults when the dictionary is null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Effect data.
/// </summary>
public class EffectData
{
	/// <summary>效果 id</summary>
	public string m_strEffectId;
	
	/// <summary>類別</summary>
	public string m_strCategory;
	
	/// <summary>效果名稱</summary>
	public string m_strName;
	
	/// <summary>效果澹明</summary>
	public string m_strEffect;
	
	/// <summary>對象</summary>
	public string m_strTarget;
	
	/// <summary>持續時間</summary>
	public float m_fKeepTime;
	
	/// <summary>點擊縮短</summary>
	public float m_fClickReduceTime;
	
	/// <summary>道具</summary>
	public string m_strItem;
	
	/// <summary>數值</summary>
	public float m_fValue;
	
	/// <summary>速度</summary>
	public float m_fSpeed;
	
	/// <summary>範圍</summary>
	public float m_fScope;
	
	/// <summary>效果描述</summary>
	public string m_strDesp;
	
	/// <summary>
	/// 初始化
	/// </summary>
	public EffectData()
	{
		m_strEffectId = string.Empty;
		m_strCategory = string.Empty;
		m_strName = string.Empty;
		m_strEffect = string.Empty;
		m_strTarget = string.Empty;
		// Zero keep and click-reduce times make the dizzy trap fall back to its inspector values.
		m_fKeepTime = 0f;
		m_fClickReduceTime = 0f;
		m_strItem = string.Empty;
		m_fValue = 0f;
		m_fSpeed = 0f;
		m_fScope = 0f;
		m_strDesp = string.Empty;
	}
	
	/// <summary>
	/// 設定資料
	/// </summary>
	/// <param name="jsonData">Json資料</param>
	public void SetData(IDictionary jsonData)
	{
		if(jsonData != null)
		{
			// String fields are read unconditionally, so these keys, and item and description
			// below, must be present with non-null values.
			m_strEffectId = jsonData["effect_id"].ToString();
			m_strCategory = jsonData["category"].ToString();
			m_strName = jsonData["name"].ToString();
			m_strEffect = jsonData["effect"].ToString();
			m_strTarget = jsonData["target"].ToString();
			
			float fkeepTime;
			// Numeric fields are optional: a null or unparsable value keeps the current value,
			// zero after construction.
			if(jsonData["keep_time"] != null && float.TryParse(jsonData["keep_time"].ToString(), out fkeepTime))
			{
				m_fKeepTime = fkeepTime;
			}
			
			float fclickReduceTime;
			if(jsonData["click_reducetime"] != null && float.TryParse(jsonData["click_reducetime"].ToString(), out fclickReduceTime))
			{
				m_fClickReduceTime = fclickReduceTime;
			}
			
			m_strItem = jsonData["item"].ToString();
			float fvalue;
			if(jsonData["value"] != null && float.TryParse(jsonData["value"].ToString(), out fvalue))
			{
				m_fValue = fvalue;
			}
			
			float fspeed;
			if(jsonData["speed"] != null && float.TryParse(jsonData["speed"].ToString(), out fspeed))
			{
				m_fSpeed = fspeed;
			}
			
			float fscope;
			if(jsonData["scope"] != null && float.TryParse(jsonData["scope"].ToString(), out fscope))
			{
				m_fScope = fscope;
			}
			
			m_strDesp = jsonData["description"].ToString();
		}
	}
}
