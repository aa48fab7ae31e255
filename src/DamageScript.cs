/*
 * Flashes the RedLayer texture and shakes the UI camera for VisibleTime seconds when Show is
 * called, then recentres the camera and hides the layer.
 */
using UnityEngine;

public class DamageScript : MonoBehaviour 
{
	private UITexture m_Sprite;

	public float VisibleTime;

	public float ShakePower;

	public float ShakeDelay;

	private void Awake()
	{
		m_Sprite = GameObject.Find("RedLayer").GetComponent<UITexture>();
	}

	private void Show()
	{
		// Cancelling both timers makes a repeated hit restart the effect instead of stacking
		// schedules.
		CancelInvoke("Shaking");
		CancelInvoke("Disappear");

		m_Sprite.enabled = true;
		Shaking();
		Invoke("Disappear", VisibleTime);
	}

	private void Shaking()
	{
		// Flips x between -ShakePower and +ShakePower every ShakeDelay seconds; y and z become
		// zero because the whole position is replaced.
		if(UICamera.currentCamera.transform.position.x >= 0)
        {
			UICamera.currentCamera.transform.position = Vector3.left * ShakePower;
		}
		else
        { 
			UICamera.currentCamera.transform.position = Vector3.right * ShakePower;
		}
		Invoke("Shaking", ShakeDelay);
	}

	private void Disappear()
	{
		CancelInvoke("Shaking");
		UICamera.currentCamera.transform.position = Vector3.zero;
		m_Sprite.enabled = false;
	}
}
