/*
 * Moves a projectile along Direction at BulletSpeed from its first frame, plays its sound, and
 * records its prefab name as BulletID. While tagged Bullet0 or BulletBlock, it becomes BulletBlock
 * on entering an InkBulletBlockDown trigger. It turns back to Bullet0 once each such entry is
 * matched by an InkBulletBlockUp trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletScript : MonoBehaviour
{
	//方向
	public Vector3 Direction;

	// 速度
	private float m_fBulletSpeed;

	// 傷害
	private float m_fBulletATK;

    /// <summary>
    /// Only the count matters here, one entry per unmatched Down trigger: Down, Down, Up leaves one
    /// entry, so the bullet stays BulletBlock.
    /// </summary>
    private Queue<string> m_qInkBlock;

    // 子彈的 ID
    public string BulletID;

    private AudioSource m_Sound;

	//子彈傷害
	public float BulletATK
	{
		get { return m_fBulletATK; }
		set { m_fBulletATK = value; }
	}

	//子彈速度
	public float BulletSpeed
	{
		get {return m_fBulletSpeed; }
		set {m_fBulletSpeed = value; }
	}

	private void Awake()
	{
        m_qInkBlock = new Queue<string>();
        m_Sound = GetComponent<AudioSource>();
	}

	private void Start()
	{
        m_Sound.Play();
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		// Velocity is set once, here, so Direction and BulletSpeed must be assigned before Start
		// runs; later changes do not steer the bullet.
		rigidbody.velocity = Direction * m_fBulletSpeed;
		string strBulletName = gameObject.name;
		// The ID is the name before the (Clone) suffix that instantiated copies carry, e.g.
		// Bullet2(Clone) gives Bullet2.
		int nCloneIndex = strBulletName.IndexOf("(Clone)");
		strBulletName = strBulletName.Substring(0, nCloneIndex);
		BulletID = strBulletName;
	}

	private void OnTriggerEnter(Collider other)
	{
        if (gameObject.CompareTag("Bullet0") || gameObject.CompareTag("BulletBlock"))
        {
            if (other.gameObject.CompareTag("InkBulletBlockDown"))
            {
                gameObject.tag = "BulletBlock";
                m_qInkBlock.Enqueue(other.gameObject.tag);
            }
            else if (other.gameObject.CompareTag("InkBulletBlockUp"))
            {
                // An Up trigger with nothing queued is ignored, so the count never goes below
                // zero.
                if (m_qInkBlock.Count > 0)
                {
                    m_qInkBlock.Dequeue();

                    if (m_qInkBlock.Count == 0)
                    {
                        gameObject.tag = "Bullet0";
                    }
                }
            }
        }
	}
}
