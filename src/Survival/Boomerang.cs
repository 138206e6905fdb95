/*
 * Launches and scores hits the same way as the arrow, with two differences. The spinning model is
 * swept with a capsule instead of a ray, and the object is not turned to face its motion. Nothing
 * happens in Update until StartBoomerang has run.
 */
using UnityEngine;

namespace Survival
{
	public class Boomerang : MonoBehaviour 
	{
		public float lifeTime;
		public int enemyLayer;
		public int[] collisionLayers;
		int layerMask;
		bool started = false;
		Vector3 prevPos;
		Rigidbody rigidbody;
		public float damage;
		public GameObject model;
		float modelAngle;

		public TrailRenderer[] trails;

		// Use this for initialization
		void Start () 
		{
		}
		
		// Update is called once per frame
		void Update () 
		{
			if (started && Game.Instance.state == Game.GameState.Game)
			{
				if (model.layer != 0)
				{
					model.layer = 0;
				}

				// Only the first trail is checked. When it is off, every trail and its object are
				// switched on together.
				if (!trails[0].enabled)
				{
					foreach (TrailRenderer trail in trails)
					{
						trail.enabled = true;
						trail.gameObject.SetActive(true);
					}
				}

				if (lifeTime > 0.0f)
				{
					lifeTime -= Time.deltaTime;

					// Spins the model at 720 degrees per second, wrapped back below 360.
					modelAngle += Time.deltaTime*360*2;
					if (modelAngle > 360)
					{
						modelAngle -= 360;
					}
					model.transform.localRotation = 
						Quaternion.Euler(90.0f, 0.0f, modelAngle);

					Vector3 currentPos = transform.position;

					Vector3 forward = (currentPos - prevPos).normalized;
					Vector3 up = model.transform.up;
					// Crossing the motion with the model's up axis gives the sideways axis that
					// sets the capsule's width.
					Vector3 left = Vector3.Cross(forward, up);
					Vector3 side = left.normalized;

					float magnitude = Vector3.Distance(prevPos, currentPos);

					RaycastHit hit = new RaycastHit();

					// The capsule spans 0.25 either side of the path with radius 0.2. It starts 1
					// unit behind prevPos and is cast for the step length plus that unit, so it
					// covers from just behind the last position to the current one.
					if (Physics.CapsuleCast(
					        prevPos - forward*1.0f - side*0.25f,
					        prevPos - forward*1.0f + side*0.25f,
					        0.2f, forward, out hit, magnitude + 1.0f, layerMask))
					{
						// A hit on any masked layer ends the flight. Only enemy-layer bodies with
						// a HitableObject take damage (±20%).
						if(hit.collider.gameObject.layer == enemyLayer)
						{
							HitableObject hitable = hit.collider.attachedRigidbody != null ?
								hit.collider.attachedRigidbody.gameObject.GetComponent<HitableObject>() : null;

							if (hitable != null)
							{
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

					prevPos = currentPos;

				}
				else
				{
					Destroy(gameObject);
				}
			}
		}
		
		public void StartBoomerang(Vector3 velocity)
		{
			layerMask = 0;
			foreach(int i in collisionLayers)
			{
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
