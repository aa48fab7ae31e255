/*
 * Holds one prop's settings, filled from DataManager data when the prop spawns. PropsGenerator
 * reaches the private Initialized and StartDropping methods through SendMessage, in that order.
 */
using UnityEngine;

public class PropDetailInfo : MonoBehaviour
{
    public GameObject PropObject;
    public float AddTime;
    public float KeepTime;
    public float MissileSpeed;
    public int MissileCount;
    public float MissileScope;
    public string ToolId;
    public AudioClip[] ToolSound;
    private UIPanel m_Panel;

    void Awake()
    {
        m_Panel = GetComponent<UIPanel>();
    }

    /// <summary>
    /// Needs the UIPanel fetched in Awake on this same object.
    /// </summary>
    public void SetDepth(int depth)
    {
        m_Panel.depth = depth;
    }

    private void StartDropping(float fSpeed)
    {
        Rigidbody rigidbody = GetComponent<Rigidbody>();
        rigidbody.velocity = Vector3.down * fSpeed;
    }
    
    /// <summary>
    /// Looks up the tool by key, then its effect. Category E sets KeepTime, Va sets AddTime, and
    /// Mis sets missile speed and scope with a count of 1. A non-positive value, or a zero value
    /// for Va, keeps the inspector default. A missing key throws KeyNotFoundException.
    /// </summary>
    private void Initialized(string key)
    {
        ToolId = key;
        ToolData toolData = DataManager.GetInstance().m_DictToolData[key];
        EffectData effectData = DataManager.GetInstance().m_DictEffectData[toolData.m_strEffectCode];
        if ("E".Equals(effectData.m_strCategory))
        {
            if (effectData.m_fKeepTime > 0)
            {
                KeepTime = effectData.m_fKeepTime;
            }
        }
        else if ("Va".Equals(effectData.m_strCategory))
        {
            if (effectData.m_fValue != 0)
            {
                AddTime = effectData.m_fValue;
            }
        }
        else if ("Mis".Equals(effectData.m_strCategory))
        {
            if (effectData.m_fSpeed > 0)
            {
                MissileSpeed = effectData.m_fSpeed;
            }
            if (effectData.m_fScope > 0)
            {
                MissileScope = effectData.m_fScope;
            }
            MissileCount = 1;
        }
    }
}
