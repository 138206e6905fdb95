using UnityEngine;

/// <summary>
/// Component with empty callbacks.
/// </summary>
public class TreeToMesh : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
