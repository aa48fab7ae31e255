/*
 * Holds one enemy's stats, display texts, unlock condition codes and collected flag parsed from a
 * JSON object. The constructor gives defaults, notably one hit point and 0.1 attack, and SetData
 * overwrites them from the dictionary. A null dictionary leaves the object unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Enemy.
/// </summary>
public class EnemyData
{
	/// <summary>Enemy id</summary>
	public string m_strEnemyId;

	/// <summary>Name</summary>
	public string m_strName;
	
	/// <summary>Image</summary>
	public string m_strImage;

	/// <summary>HP</summary>
	public int m_iHP;
	
	/// <summary>ATK</summary>
	public float m_fATK;

	/// <summary>Score</summary>
	public int m_iScore;
	
	/// <summary>ATK Interval</summary>
	public float m_fAtkInterval;

	/// <summary>Bullet Speed</summary>
	public float m_fBulletSpeed;
	
	/// <summary>Show amount</summary>
	public int m_iShowAmount;
	
	/// <summary>Show interval</summary>
	public float m_fShowInterval;
	
	/// <summary>Exist Interval</summary>
	public float m_fExistInterval;
	
	/// <summary>Weapon type</summary>
	public string m_strWeaponType;
	
	/// <summary>Condition Category</summary>
	public string m_strConditionCategory;
	
	/// <summary>Condition1 code</summary>
	public string m_strCondition1Code;
	
	/// <summary>Condition2 code</summary>
	public string m_strCondition2Code;

	/// <summary>Unobtained description</summary>
	public string m_strUnobtainedDesp;

	/// <summary>Obtained description</summary>
	public string m_strObtainedDesp;
	
	/// <summary>Collected</summary>
	public bool m_bCollected;

	/// <summary>
	/// 初始化
	/// </summary>
	public EnemyData ()
	{
		m_strEnemyId = string.Empty;
		m_strName = string.Empty;
		m_strImage = string.Empty;
		// HP 1 and ATK 0.1 are what an enemy keeps when the JSON lacks or garbles those numbers.
		m_iHP = 1;
		m_fATK = 0.1f;
		m_iScore = 0;
		m_fAtkInterval = 0f;
		m_fBulletSpeed = 0f;
		m_iShowAmount = 0;
		m_fShowInterval = 0f;
		m_fExistInterval = 0f;
        m_strWeaponType = string.Empty;
        m_strConditionCategory = string.Empty;
		m_strCondition1Code = string.Empty;
		m_strCondition2Code = string.Empty;
		m_strUnobtainedDesp = string.Empty;
		m_strObtainedDesp = string.Empty;
		m_bCollected = false;
	}

	/// <summary>
	/// 设定資料
	/// </summary>
	/// <param name="jsonData">Json 資料</param>
	public void SetData (IDictionary jsonData)
	{
		if(jsonData != null)
		{
			// These string keys, and the six read after the numbers, must be present and non-null,
			// since ToString is called on them directly.
			m_strEnemyId = jsonData["enemy_id"].ToString();
			m_strName = jsonData["name"].ToString();
			m_strImage = jsonData["image"].ToString();

			int nHP;
			// Each numeric field is optional: a null or unparsable value, e.g. hp "ten", keeps the
			// earlier value.
			if(jsonData["hp"] != null && int.TryParse(jsonData["hp"].ToString(), out nHP))
			{
				m_iHP = nHP;
			}

			float fATK;
			if(jsonData["atk"] != null && float.TryParse(jsonData["atk"].ToString(), out fATK))
			{
				m_fATK = fATK;
			}

			int nScore;
			if(jsonData["score"] != null && int.TryParse(jsonData["score"].ToString(), out nScore))
			{
				m_iScore = nScore;
			}

			float fAtkInterval;
			if(jsonData["atk_interval"] != null && float.TryParse(jsonData["atk_interval"].ToString(), out fAtkInterval))
			{
				m_fAtkInterval = fAtkInterval;
			}
			
			float fBulletSpeed;
			if(jsonData["bullet_speed"] != null && float.TryParse(jsonData["bullet_speed"].ToString(), out fBulletSpeed))
			{
				m_fBulletSpeed = fBulletSpeed;
			}

			// The data key show_mount fills m_iShowAmount.
			int nShowMount;
			if(jsonData["show_mount"] != null && int.TryParse(jsonData["show_mount"].ToString(), out nShowMount))
			{
				m_iShowAmount = nShowMount;
			}

			float fShowInterval;
			if(jsonData["show_interval"] != null && float.TryParse(jsonData["show_interval"].ToString(), out fShowInterval))
			{
				m_fShowInterval = fShowInterval;
			}

			float fExistInterval;
			if(jsonData["exist_interval"] != null && float.TryParse(jsonData["exist_interval"].ToString(), out fExistInterval))
			{
				m_fExistInterval = fExistInterval;
			}

            m_strWeaponType = jsonData["weapon_type"].ToString(); 
			// The condition_op key fills the condition category.
			m_strConditionCategory = jsonData["condition_op"].ToString();
			m_strCondition1Code = jsonData["condition1_code"].ToString();
			m_strCondition2Code = jsonData["condition2_code"].ToString();
			m_strUnobtainedDesp = jsonData["unobtained_description"].ToString();
			m_strObtainedDesp = jsonData["obtained_description"].ToString();

			// Any non-empty string counts as collected, even "0". A missing or empty value leaves
			// the flag as it was, so SetData can set it but never clears it.
			if(jsonData["collected"] != null)
			{
				string strCollected = jsonData["collected"].ToString();
				if(strCollected.Length > 0)
				{
					m_bCollected = true;
				}
			}
		}
	}
}
