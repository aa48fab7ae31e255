/*
 * Spawns falling props under the GameWorld object from prefabs cached in DataManager, and tracks
 * them so GameEnd can destroy them all. Props are requested by condition code, which spawns every
 * tool whose condition matches, or for the missile tool i003 by chance. Each new prop receives
 * Initialized and then StartDropping via SendMessage.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropsGenerator : MonoBehaviour
{
    private GameObject m_targetParent;
    public float DropingSpeed;
    private List<GameObject> m_PropsObjects;
    private AudioSource m_Sound;

    void Awake()
    {
        m_targetParent = GameObject.Find("GameWorld");
        m_PropsObjects = new List<GameObject>();
        m_Sound = GetComponent<AudioSource>();
    }

    private void GenerateConditionData(object[] passObject)
    {
        string conditionCode = (string)passObject[0];
        Vector3 position = (Vector3)passObject[1];
        Dictionary<string, ToolData> dictToolData = DataManager.GetInstance().m_DictToolData;
        foreach (string toolId in dictToolData.Keys)
        {
            ToolData tool = dictToolData[toolId];
            if (conditionCode.Equals(tool.m_strConditionCode))
            {
                GenerateProp(toolId, position);
            }
        }
    }

    private void GenerateMissileProp(Vector3 position)
    {
        // Missile will appears with some probability
        ToolData tool = DataManager.GetInstance().m_DictToolData["i003"];
        // Always spawns while the enemy state is STATE_TIPS. Otherwise Random.Range(1, 100) yields
        // 1 to 99, so a probability of 0.3 spawns on rolls up to 30, about 30 in 99.
        if (DataManager.GetInstance().m_eEnemyState == DataManager.EnemyState.STATE_TIPS || Random.Range(1, 100) <= tool.m_fProbability * 100)
        {
            GenerateProp(tool.m_strToolId, position);
        }

    }

    private void GenerateProp(string key, Vector3 position)
    {
        // Skips keys missing from the cache or mapped to a null or destroyed prefab.
        if (DataManager.GetInstance().m_DictToolObjects.ContainsKey(key) && DataManager.GetInstance().m_DictToolObjects[key])
        {
            m_Sound.Play();
            GameObject prop = GameObject.Instantiate(DataManager.GetInstance().m_DictToolObjects[key]) as GameObject;
            prop.SendMessage("Initialized", key);
            prop.transform.parent = m_targetParent.transform;
            prop.transform.localScale = Vector3.one;
            prop.transform.localPosition = position;
            prop.SendMessage("StartDropping", DropingSpeed);
            m_PropsObjects.Add(prop);
            // Drops entries for props already destroyed elsewhere, so the list doesn't keep
            // growing.
            m_PropsObjects.RemoveAll(item => item == null);
        }
    }

    private void GameEnd()
    {
        for (int i = 0; i < m_PropsObjects.Count; ++i)
        {
            Destroy(m_PropsObjects[i]);
            m_PropsObjects[i] = null;
        }
        m_PropsObjects.Clear();
    }
}
