/*
 * Plays the blast sound for a missile hit, using the tool's second sound when present and the
 * default otherwise; BlastEnd destroys the blast object.
 */
using UnityEngine;

public class MissileBlastScript : MonoBehaviour {

	public AudioSource BlastSound;
	public AudioClip DefaultBlastSound;

	void Initialized(string toolId)
	{
		GameObject toolObject = DataManager.GetInstance().m_DictToolObjects[toolId];
		PropDetailInfo script = null;
		if( toolObject )
		{
			script = toolObject.GetComponent<PropDetailInfo>();
		}
		if( script && script.ToolSound.Length > 1 && script.ToolSound[1] )
		{
			BlastSound.PlayOneShot(script.ToolSound[1]);
		}
		else
		{
			BlastSound.PlayOneShot(DefaultBlastSound);
		}
	}

    public void BlastEnd()
    {
    	Destroy(this.gameObject);
    }
}
