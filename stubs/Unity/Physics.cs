// Stand-in for the Unity engine (UnityEngine): Rigidbody and the box and sphere trigger colliders,
// in world units; Host moves bodies by velocity each fixed step and sends OnTriggerEnter.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 m_Velocity;

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}
	}

	public abstract class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		internal Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

		public abstract Bounds bounds { get; }

		internal virtual bool Overlaps(Collider other)
		{
			SphereCollider sphere = other as SphereCollider;
			if (sphere != null) return sphere.Overlaps(this);
			return bounds.Intersects(other.bounds);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 worldSize = Vector3.Scale(s, size);
				return new Bounds(transform.position, new Vector3(Mathf.Abs(worldSize.x), Mathf.Abs(worldSize.y), Mathf.Abs(worldSize.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius;
				return new Bounds(transform.position, new Vector3(2 * r, 2 * r, 2 * r));
			}
		}

		internal override bool Overlaps(Collider other)
		{
			Vector3 c = bounds.center;
			Bounds b = other.bounds;
			// Distance is measured in x and y only, and WorldRadius scales by the larger of the x
			// and y scales, so z never counts; Unity's sphere works in all three axes.
			float dx = Mathf.Max(b.min.x - c.x, Mathf.Max(0f, c.x - b.max.x));
			float dy = Mathf.Max(b.min.y - c.y, Mathf.Max(0f, c.y - b.max.y));
			float r = WorldRadius;
			return dx * dx + dy * dy <= r * r;
		}
	}
}
