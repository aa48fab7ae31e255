/*
 * Sets up a message pop-up either as a two-button box with right and left callbacks or as a
 * one-button confirm box. Setup reads an object[] whose first two elements are the panel depth and
 * the message text. Button captions are texture keys handed to LocalizeChangeTexture. Touches pass
 * the pop-up's GameObject to the stored callbacks, and the center button opens the store page for
 * the running platform.
 */
using UnityEngine;

public class PopUpBoxScript : MonoBehaviour
{
	public UIPanel Window;
	public UILabel MessageLabel;
	public GameObject RightLabel;
	public GameObject LeftLabel;
	public GameObject CenterLabel;
	public GameObject RightButton;
	public GameObject LeftButton;
	public GameObject CenterButton;
	
	public delegate void CallbackDelegate(GameObject obj);
	
	private CallbackDelegate rightCallback;
	private CallbackDelegate leftCallback;
	
	void Initialized(object[] passObject)
	{
		// Layout: [0] int depth, [1] message, [2]/[3] right/left texture keys, [4]/[5] callbacks.
		int depth = (int)passObject[0];
		string messageText = (string)passObject[1];
		string rightText = (string)passObject[2];
		string leftText = (string)passObject[3];
		rightCallback = (CallbackDelegate)passObject[4];
		leftCallback = (CallbackDelegate)passObject[5];
		
		CenterButton.SetActive(false);
		
		Window.depth = depth;
		MessageLabel.text = messageText;
		LocalizeChangeTexture rt = RightLabel.GetComponent<LocalizeChangeTexture>();
		// OnLocalize appends _en, _jp or _cn by language and loads that texture, e.g. key Yes in
		// English loads Yes_en; any other language loads the bare key.
		rt.key = rightText;
		rt.OnLocalize();
		LocalizeChangeTexture lt = LeftLabel.GetComponent<LocalizeChangeTexture>();
		lt.key = leftText;
		lt.OnLocalize();
	}
	
	void InitializedConfirmBox(object[] passObject)
	{
		int depth = (int)passObject[0];
		string messageText = (string)passObject[1];
		string confirmText = (string)passObject[2];
		
		RightButton.SetActive(false);
		LeftButton.SetActive(false);
		
		Window.depth = depth;
		MessageLabel.text = messageText;
		LocalizeChangeTexture ct = CenterLabel.GetComponent<LocalizeChangeTexture>();
		ct.key = confirmText;
		ct.OnLocalize();
	}
	
	/// <summary>
	/// Re-texts a box that is already set up; callbacks and button visibility stay as they were.
	/// </summary>
	void ChangeUI(object[] passObject)
	{
		int depth = (int)passObject[0];
		string messageText = (string)passObject[1];
		string rightText = (string)passObject[2];
		string leftText = (string)passObject[3];
		
		Window.depth = depth;
		MessageLabel.text = messageText;
		LocalizeChangeTexture rt = RightLabel.GetComponent<LocalizeChangeTexture>();
		rt.key = rightText;
		rt.OnLocalize();
		LocalizeChangeTexture lt = LeftLabel.GetComponent<LocalizeChangeTexture>();
		lt.key = leftText;
		lt.OnLocalize();
	}
	
	public void RightButtonOnTouched()
	{
		if(rightCallback!=null)
		{
			rightCallback.Invoke(this.gameObject);
		}
	}
	
	public void LeftButtonOnTouched()
	{
		if(leftCallback!=null)
		{
			leftCallback.Invoke(this.gameObject);
		}
	}
	
	public void CenterButtonOnTouched()
	{
		// Only Android and iPhone open a store page; on other platforms this does nothing.
		if(Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL ("market://details?id=YOUR_PACKAGE_NAME");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL ("itms-apps://itunes.apple.com/app/idYOUR_APP_ID");
		}
	}
}
