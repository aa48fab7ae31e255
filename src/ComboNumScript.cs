/*
 * Makes each digit pop when created: its scale tween plays forward from the start and plays in
 * reverse once it finishes.
 */
using UnityEngine;

public class ComboNumScript : MonoBehaviour 
{
	private TweenScale m_TweenScale;
	
	private void Awake()
	{
		m_TweenScale = GetComponent<TweenScale>();
		EventDelegate.Add(m_TweenScale.onFinished, OnFinishedScale);
	}
	
	private void Start()
	{
		m_TweenScale.ResetToBeginning();
		m_TweenScale.PlayForward();
	}

	private void OnFinishedScale()
	{
		m_TweenScale.PlayReverse();
	}
}
