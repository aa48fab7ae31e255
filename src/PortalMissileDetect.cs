/*
 * When an object tagged Missile enters this trigger and has a MissileLauncher on itself or a
 * parent, a MissileBlast prefab from Resources is spawned as a child at this object's origin and
 * given the launcher's ToolId.
 */
using UnityEngine;

public class PortalMissileDetect : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Missile"))
        {
            MissileLauncher launcher = other.gameObject.GetComponentInParent<MissileLauncher>();
            if (launcher)
            {
                GameObject blast = Resources.Load("MissileBlast") as GameObject;
                // Only the copy is parented and moved, so the loaded asset itself stays untouched.
                blast = (GameObject)GameObject.Instantiate(blast);
                blast.transform.parent = gameObject.transform;
                blast.transform.localScale = Vector3.one;
                blast.transform.localPosition = Vector3.zero;
                blast.SendMessage("Initialized", launcher.ToolId);
            }
        }
    }

}
