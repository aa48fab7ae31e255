/*
 * Fills one collection grid cell. InitializeData, sent by CollectionManager right after it
 * instantiates the cell, reads the entry for its key from the shared dictionary. It then picks the
 * board sprite, the placeholder or enemy instance, and which labels and badges show. A click sends
 * the key back to CollectionManager's ShowDesp.
 */
using UnityEngine;

public class CollectionOMIScript : MonoBehaviour {
	
	public GameObject OMIObject;
	public GameObject NewObject;
	public GameObject WantedLabel;
	public UILabel OMILabel;
	
	private UIButton m_Button;
	private string m_EnemyKey;
	
	void Awake()
	{
		m_Button = GetComponent<UIButton>();
	}
	
	void InitializeData(string key)
	{
		m_EnemyKey = key;
		// The key must exist in the dictionary, or the indexer throws.
		CollectionData data = DataManager.GetInstance().m_DictCollectionData[m_EnemyKey];
		
		if (!data.m_bCollected)
		{
			UISprite sprite = OMIObject.GetComponent<UISprite>();
			string code = key.Substring(key.Length - 2);
			
			int iCode;
			// Uses the same placeholder rule as ShowDesp: the last two id characters up to 24,
			// otherwise the en001 sprite.
			if (!int.TryParse(code, out iCode) || iCode > 24)
			{
				sprite.spriteName = "UI_collection_badomi_en001";
			}
			else
			{
				sprite.spriteName = "UI_collection_badomi_" + key;
            }

            m_Button.normalSprite = "UI_collection_board_not get";
			NewObject.SetActive(false);
		}
		else
		{
			UISprite sprite = OMIObject.GetComponent<UISprite>();
			sprite.enabled = false;
			
			if (DataManager.GetInstance().m_DictEnemyObjects.ContainsKey(m_EnemyKey))
			{
				GameObject instance = Instantiate(DataManager.GetInstance().m_DictEnemyObjects[m_EnemyKey]) as GameObject;
				instance.transform.parent = OMIObject.transform;
				instance.transform.localScale = Vector3.one;
				instance.transform.localPosition = Vector3.zero;
				instance.SendMessage("SetDepth", 2);
			}
			
			m_Button.normalSprite = "UI_collection_board_getted";
			WantedLabel.SetActive(false);
			
			// The NEW badge stays visible only for collected entries flagged new.
			if (!data.m_bIsNew)
			{
				NewObject.SetActive(false);
			}
		}
		
		OMILabel.text = data.m_strName;
	}
	
	public void OnClicked()
	{
		GameObject collectionManager = GameObject.Find("CollectionManager");
		collectionManager.SendMessage("ShowDesp", m_EnemyKey);
	}
}
