/*
 * Spawns cloud prefabs loaded from Resources under the GameWorld object, each at this spawner's x
 * and z with a random height, scale and rightward speed taken from the public Min/Max pairs. Each
 * spawn schedules the next one after a random gap, so the single call from Start keeps clouds
 * coming.
 */
using UnityEngine;

public class CloudGenerator : MonoBehaviour 
{
	private GameObject m_Cloud;
	private GameObject m_targetParent;

	public float MinSpeed;
	public float MaxSpeed;

	public float MinY;
	public float MaxY;

	public float MinScale;
	public float MaxScale;

	public float MinTimeGap;
	public float MaxTimeGap;

	private void Awake ()
	{
		m_Cloud = Resources.Load("Cloud") as GameObject;
		m_targetParent = GameObject.Find("GameWorld");
	}

	private void Start ()
	{
		GenerateCloud();
	}

	private void GenerateCloud ()
	{
		float speed = Random.Range(MinSpeed, MaxSpeed);
		float y = Random.Range(MinY, MaxY);
		float scale = Random.Range(MinScale, MaxScale);
		float time = Random.Range(MinTimeGap, MaxTimeGap);

		GameObject cloud = Instantiate(m_Cloud) as GameObject;
		cloud.transform.parent = m_targetParent.transform;
		cloud.transform.localScale = new Vector3 (scale, scale, 1f);
		cloud.transform.localPosition = new Vector3 (gameObject.transform.localPosition.x, y, gameObject.transform.localPosition.z);

		Rigidbody rigidbody = cloud.GetComponent<Rigidbody>();
		rigidbody.velocity = Vector3.right * speed;

		// The gap is drawn again for every cloud, so spacing varies between MinTimeGap and
		// MaxTimeGap.
		Invoke("GenerateCloud", time);
	}
}
