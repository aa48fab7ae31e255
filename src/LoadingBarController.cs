/*
 * Shows LoadingProgress each frame as a percentage label and as the bar's x scale, which reaches
 * 420 at 100.
 */
using UnityEngine;

public class LoadingBarController : MonoBehaviour {

	public int LoadingProgress;
	public UILabel ProgressLabel;
	public GameObject LoadingBar;

	private float m_fMaxScale;

	// Use this for initialization
	void Awake () {

		LoadingProgress = 0;
		m_fMaxScale = 420.0f;
	}
	
	// Update is called once per frame
	void Update () {
		ProgressLabel.text = LoadingProgress.ToString()+"%";

		// At 50 the width is 420 * 0.5 = 210, and a negative progress gives a width of 0.
		float tmpScale = m_fMaxScale * ((float)LoadingProgress/100.0f);
		LoadingBar.transform.localScale = new Vector3((tmpScale>0)?tmpScale:0,1,1);
	}

	void ResetInitialState()
	{
		LoadingProgress = 0;
	}

	void UpdateProgress(int progress)
	{
		// Values above 100 are clamped to 100, so the bar never grows past 420.
		if(progress <= 100)
		{
			LoadingProgress = progress;
		}
		else {
			LoadingProgress = 100;
		}
	}
}
