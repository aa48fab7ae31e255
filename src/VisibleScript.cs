/*
 * Message targets that show or hide the first UISprite found here or below and set the first
 * UIPanel's depth.
 */
using UnityEngine;

public class VisibleScript : MonoBehaviour
{
	void SetVisible(bool visible)
	{
		UISprite sprite = GetComponentInChildren<UISprite>();
		sprite.enabled = visible;
	}

	void SetDepth(int depth)
	{
		UIPanel panel = GetComponentInChildren<UIPanel>();
		panel.depth = depth;
	}
}
