/*
 * Destroys every object that enters this object's trigger collider.
 */
using UnityEngine;

public class CloudDestroyer : MonoBehaviour 
{
	private void OnTriggerEnter(Collider other)
	{
		Destroy(other.gameObject);
	}
}
