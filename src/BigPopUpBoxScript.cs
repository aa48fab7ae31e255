using UnityEngine;

public class BigPopUpBoxScript : MonoBehaviour
{
	public UIPanel Window;
	public UILabel TitleLabel;
	public UILabel MessageLabel;
	public GameObject AlertLabel;
	public GameObject RightButton;
	public GameObject LeftButton;
	public GameObject CloseButton;
	
	public UIGrid Grid;
	public UIScrollBar ScrollBar;
	public UIPanel ScrollViewPanel;
	
	public GameObject VersionLabel;
	
	public delegate void CallbackDelegate(GameObject obj);
	
	private CallbackDelegate rightCallback;
	private CallbackDelegate leftCallback;
	
	void InitializedServiceAgreement(object[] passObject)
	{
		// Expects [0] an int depth and [1], [2] CallbackDelegates; any other types make these
		// casts throw.
		int depth = (int)passObject[0];
		rightCallback = (CallbackDelegate)passObject[1];
		leftCallback = (CallbackDelegate)passObject[2];
		
		Window.depth = depth;
		ScrollViewPanel.depth = depth+1;
		TitleLabel.text = Localization.Get("ServiceAgreementTitle");
		MessageLabel.text = Localization.Get("ServiceAgreementContent");
		// Sizes the grid cell to the full message height before repositioning.
		Grid.cellHeight = MessageLabel.height;
		Grid.Reposition();
		ScrollBar.value = 0.0f;
		
		CloseButton.SetActive(false);
		VersionLabel.SetActive(false);
	}
	
	void InitializedCopyright(object[] passObject)
	{
		int depth = (int)passObject[0];
		
		Window.depth = depth;
		ScrollViewPanel.depth = depth+1;
		TitleLabel.text = Localization.Get("CopyrightTitle");
		MessageLabel.text = Localization.Get("CopyrightContent");
		Grid.cellHeight = MessageLabel.height;
		Grid.Reposition();
		ScrollBar.value = 0.0f;
		
		RightButton.SetActive(false);
		LeftButton.SetActive(false);
		AlertLabel.SetActive(false);
		
		UILabel vl = VersionLabel.GetComponent<UILabel>();
		if(vl)
		{
			vl.text = "ver "+DataManager.GetInstance().m_strBundleVersion;
		}
	}
	
	public void RightButtonOnTouched()
	{
		// Stays null after InitializedCopyright, so touching does nothing.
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
	
	public void CloseButtonOnTouched()
	{
		Destroy(this.gameObject);
	}
}
