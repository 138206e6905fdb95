/*
 * Links a scene object to its Stones.StoneInstance record through one field.
 */
using UnityEngine;

public class Stone : MonoBehaviour {
	public Stones.StoneInstance instance;
}
