/*
 * Animates the felling of one tree. DestroyTree marks its TreeInstance record as destroyed with no
 * wood, detaches the record from this object and removes the collider. FixedUpdate then tilts the
 * tree for six seconds and destroys it.
 */
using UnityEngine;

public class Tree : MonoBehaviour {
	public Trees.TreeInstance instance;
	public AnimationCurve fallingCurve;

	public bool destroing = false;
	float timer;
	Vector3 fallingDirection;
	Vector3 sideDirection;

	Quaternion originalRotation;

	public void DestroyTree(Vector3 direction)
	{
		if(!destroing)
		{
			destroing = true;
			originalRotation = instance.instance.transform.rotation;
			fallingDirection = direction;

			// This is a horizontal axis perpendicular to the fall direction, so rotating about it
			// tips the tree along that direction.
			sideDirection = Vector3.Cross(Vector3.up, fallingDirection);

			instance.destroyed = true;
			instance.woodCount = 0;
			instance.durability = 0;
			instance.instance = null;
		
			timer = 0;

			Collider treeCollider = GetComponent<Collider>();
			if(treeCollider != null)
			{
				Destroy(treeCollider);
			}
		}
	}

	void FixedUpdate()
	{
		if (destroing)
		{
			if(timer < 6f)
			{
				timer += Time.fixedDeltaTime;
				float angle = fallingCurve.Evaluate(timer);
				// Rotation is restored before each RotateAround, so the curve value is the total
				// tilt in degrees at that time, not a step.
				transform.rotation = originalRotation;
				transform.RotateAround(transform.position, sideDirection, angle);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}
