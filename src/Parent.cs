/*
 * Serializable pairs that link a scene parent Transform to a prefab; the tree variant adds a
 * farPrefab.
 */
using UnityEngine;
using System;

#region PARENT_PREFAB
[Serializable]
public class ParentPrefabPair {
  public Transform parent;
  public GameObject prefab;
}
#endregion

#region TREES_PARENT_PREFAB
[Serializable]
public class TreesParentPrefabPair {
  public Transform parent;
  public GameObject prefab;
  public GameObject farPrefab;
}
#endregion
