using UnityEngine;

/// <summary>
/// Loads a texture whose name is the key plus a language suffix.
/// </summary>
public class LocalizeChangeTexture : MonoBehaviour {

	 // The key to use when localizing this object.
	public string key;
		
	void Start () {
		OnLocalize();
	}

	/// <summary>
	/// Perform the localization. This function can also be called manually.
	/// </summary>
		
	public void OnLocalize ()
	{
		// Replace the key with a localized value
		UITexture texture = GetComponent<UITexture>();
		if (texture)
		{
			string k = key;
			
			// Languages without a suffix, Traditional Chinese among them, use the bare key.
			if(Localization.language.Equals("English"))
			{
				k += "_en";
			}
			else if(Localization.language.Equals("Japanese"))
			{
				k += "_jp";
			}
			else if(Localization.language.Equals("SimplifiedChinese"))
			{
				k += "_cn";
			}
		
			texture.mainTexture = Resources.Load(k) as Texture;
		}
	}	
	
}
