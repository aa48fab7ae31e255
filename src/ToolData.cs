/*
 * Holds one tool's ID, name, effect code, appearance probability, condition code and description,
 * read from a JSON object by SetData; a null dictionary leaves the defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tool data.
/// </summary>
public class ToolData
{

    /// <summary>道具 id</summary>
    public string m_strToolId;

    /// <summary>名稱</summary>
    public string m_strName;

    /// <summary>效果codename</summary>
    public string m_strEffectCode;

    /// <summary>出現機率</summary>
    public float m_fProbability;

    /// <summary>條件codename</summary>
    public string m_strConditionCode;

    /// <summary>道具描述</summary>
    public string m_strDesp;

    public ToolData()
    {
        m_strToolId = string.Empty;
        m_strName = string.Empty;
        m_strEffectCode = string.Empty;
        m_fProbability = 0f;
        m_strConditionCode = string.Empty;
        m_strDesp = string.Empty;
    }

    public void SetData(IDictionary jsonData)
    {
        if (jsonData != null)
        {
            // Every key except probability must be present and non-null, since ToString is called
            // on them directly.
            m_strToolId = jsonData["tool_id"].ToString();
            m_strName = jsonData["name"].ToString();
            m_strEffectCode = jsonData["effect_code"].ToString();
            if (jsonData["probability"] != null)
            {
                // Parsing straight into the field turns an unparsable probability into 0 instead
                // of keeping an earlier value; a null one is skipped.
                float.TryParse(jsonData["probability"].ToString(), out m_fProbability);
            }
            m_strConditionCode = jsonData["condition_code"].ToString();
            m_strDesp = jsonData["description"].ToString();
        }
    }
}
