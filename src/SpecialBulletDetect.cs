/*
 * Renames the tag of any entering object containing "Bullet", except "Bullet0" and "Bullet1", to
 * "BulletX".
 */
using UnityEngine;

public class SpecialBulletDetect : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		string colliderTag = other.gameObject.tag;
		if(!colliderTag.Equals("Bullet0") && !colliderTag.Equals("Bullet1") && colliderTag.Contains("Bullet"))
		{
			other.gameObject.tag = "BulletX";
		}
	}
}
