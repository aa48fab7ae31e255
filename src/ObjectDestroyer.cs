/*
 * Destroys any object entering this trigger whose tag contains "Bullet" or "Prop".
 */
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag.Contains("Bullet") || other.gameObject.tag.Contains("Prop"))
        {
            Destroy(other.gameObject);
        }
    }
}
