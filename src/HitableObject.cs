using UnityEngine;
using Survival;

/// <summary>
/// Contract for objects that take damage; implementers decide what a hit of the given amount does.
/// </summary>
public interface HitableObject {

	void GetHit (float damage);
}
