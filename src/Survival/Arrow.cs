/*
 * Flies a launched projectile by physics and finds hits by casting a ray each frame from its
 * previous to its current position. This catches targets that a fast body could pass between
 * frames. StartArrow must be called first: it builds the layer mask, makes the Rigidbody
 * non-kinematic and sets its velocity. A hit on any masked layer destroys the arrow. Enemy-layer
 * hits with a HitableObject also deal damage and set the player's bow target.
 */
using UnityEngine;

namespace Survival
{
	public class Arrow : MonoBehaviour 
	{
		public float lifeTime;
		public int enemyLayer;
		public int[] collisionLayers;
		int layerMask;
		bool started = false;
		Vector3 prevPos;
		Rigidbody rigidbody;
		public float damage;
		public GameObject child;

		public TrailRenderer trail;

		// Use this for initialization
		void Start () 
		{
		}
		
		// Update is called once per frame
		void Update () 
		{
			if (started && Game.Instance.state == Game.GameState.Game)
			{
				if (child.gameObject.layer != 0)
			    {
					child.gameObject.layer = 0;
				}

				if (!trail.enabled)
				{
					trail.enabled = true;
				}

				if (lifeTime > 0.0f)
				{
					lifeTime -= Time.deltaTime;

					Vector3 currentPos = transform.position;

					Ray ray = new Ray(prevPos, currentPos - prevPos);
					float magnitude = Vector3.Distance(prevPos, currentPos);
					RaycastHit hit = new RaycastHit();

					if (Physics.Raycast(ray, out hit, magnitude, layerMask))
					{
						if(hit.collider.gameObject.layer == enemyLayer)
						{
							currentPos = hit.point;

							HitableObject hitable = hit.collider.attachedRigidbody != null ?
								hit.collider.attachedRigidbody.gameObject.GetComponent<HitableObject>() : null;

							if (hitable != null)
							{
								// Damage varies by ±20%, so damage 10 gives 8 to 12.
								hitable.GetHit(damage*Random.Range(0.8f, 1.2f));
								UISounds.PlaySoundWithAudioSource("bag");

								PlayerController.Instance.bowTargetLabelTimer = 4.0f;
								PlayerController.Instance.bowTarget =
									hit.collider.attachedRigidbody != null ?
										hit.collider.attachedRigidbody.gameObject.GetComponent<Animal>() : null;
							}
						}

						Destroy(gameObject);
					}

					// Turns the arrow to face along its latest movement by looking at a point one
					// step further on.
					transform.LookAt(currentPos + currentPos - prevPos);
					prevPos = currentPos;
				}
				else
				{
					Destroy(gameObject);
				}
			}
		}

		public void StartArrow(Vector3 velocity)
		{
			layerMask = 0;
			foreach(int i in collisionLayers)
			{
				// Each listed layer sets its bit. The & 31 keeps the shift within 0–31, so layers
				// 8 and 9 give mask 0x300.
				layerMask |= 1 << (i & 31);
			}

			rigidbody = gameObject.GetComponent<Rigidbody>();

			started = true;

			prevPos = transform.position;

			rigidbody.isKinematic = false;
			rigidbody.velocity = velocity;
		}
	}
}
