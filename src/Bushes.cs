/*
 * Streams bush prefabs in and out around a moving position. SolveInput sorts the child transforms
 * under each input's parent into a fixed grid of chunks, with one list per bush type, and then
 * removes those placeholders. Check then receives the player position and rebuilds only after a
 * move beyond resolveThreshold. Each rebuild keeps the 3×3 block of chunks around the position
 * live. It instantiates bushes within distance, switches their shadows by shadowDistance, and
 * destroys the container of every other live chunk.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Collections.Generic;

[Serializable]
public class Bushes {

  [Serializable]
  public class BushesInput {
    public GameObject prefab;
    public Transform parentTForm;
    public ShadowCastingMode shadowMode = ShadowCastingMode.On;
  }

  /// <summary>
  /// One entry per bush type. The entry's index is also the subchunk index k in every chunk, so the
  /// order must stay fixed after SolveInput.
  /// </summary>
  public BushesInput[] input;

  private int bushTypeCount;
  private BushesChunk[,] chunks;

  #region CHUNK_CHECK
  public int distance = 70;
  /// <summary>
  /// Squared copies let distances be compared with sqrMagnitude, with no square root. Check
  /// recomputes all three from the public values on its first call, so these initial numbers are
  /// replaced.
  /// </summary>
  private int distanceQuad = 4900;

  public int shadowDistance = 20;
  private int shadowDistanceQuad = 400;

  public int resolveThreshold = 10;
  private int resolveThresholdQuad = 100;

  public int minXPos = -1000;
  public int minZPos = -1000;
  public int chunkSize = 100;
  public int xSize = 10;
  public int zSize = 10;
  #endregion

  private Vector3 currentCameraPos;
  private bool started;

  public void SolveInput() {
    bushTypeCount = input.Length;

    chunks = new BushesChunk[xSize, zSize];

    for (int i = 0; i < xSize; i++) {
      for (int j = 0; j < zSize; j++) {
        chunks[i, j] = new BushesChunk();
        chunks[i, j].subChunks = new BushesSubChunk[bushTypeCount];
        for (int k = 0; k < bushTypeCount; k++) {
          chunks[i, j].subChunks[k] = new BushesSubChunk();
        }
        chunks[i, j].isEnable = false;
        chunks[i, j].parent = null;
      }
    }

    for (int i = 0; i < bushTypeCount; i++) {
      for (int j = 0; j < input[i].parentTForm.childCount; j++) {
        Transform bushTransform = input[i].parentTForm.GetChild(j);

        // Example with the defaults: x = -850 gives (-850 + 1000) / 100 = 1.5, floor 1. x = 5000
        // gives 60, which is clamped to 9.
        int x = Mathf.Clamp(Mathf.FloorToInt((bushTransform.position.x - minXPos) / chunkSize), 0, xSize - 1);
        int z = Mathf.Clamp(Mathf.FloorToInt((bushTransform.position.z - minZPos) / chunkSize), 0, zSize - 1);

        BushInstance inst = new BushInstance(bushTransform.position, bushTransform.rotation);
        chunks[x, z].subChunks[i].instances.Add(inst);
      }
      MonoBehaviour.Destroy(input[i].parentTForm.gameObject);
    }
  }

  public class BushesChunk {
    public BushesSubChunk[] subChunks;
    public bool isEnable;
    public Transform parent;
  }

  public class BushesSubChunk {
    public List<BushInstance> instances;

    public BushesSubChunk() {
      instances = new List<BushInstance>();
    }
  }

  public class BushInstance {
    public GameObject instance;
    public Renderer renderer;

    public Vector3 position;
    public Quaternion rotation;

    public BushInstance(Vector3 _position, Quaternion _rotation) {
      instance = null;
      position = _position;
      rotation = _rotation;
    }
  }

  #region CHUNK_CHECK_LOGIC
  public void Check(Vector3 newPos) {
    // Squared lengths are compared. With resolveThreshold 10, a move of 11 units (121 > 100)
    // triggers Resolve, but a move of exactly 10 does not.
    if (started) {
      float posDelta = (newPos - currentCameraPos).sqrMagnitude;
      if (posDelta > resolveThresholdQuad) {
        Resolve(newPos);
      }
    }
    else {
      started = true;

      distanceQuad = distance * distance;
      shadowDistanceQuad = shadowDistance * shadowDistance;
      resolveThresholdQuad = resolveThreshold * resolveThreshold;

      Resolve(newPos);
    }
  }


  private void Resolve(Vector3 newPos) {
    currentCameraPos = newPos;

    #region CHUNK_LOGIC_1
    int x = Mathf.Clamp(Mathf.FloorToInt((currentCameraPos.x - minXPos) / chunkSize), 0, xSize - 1);
    int z = Mathf.Clamp(Mathf.FloorToInt((currentCameraPos.z - minZPos) / chunkSize), 0, zSize - 1);

    // Neighbors may fall at -1 or at xSize. They match no loop index, so a position in an edge
    // cell keeps a block only two cells wide.
    int minX = x - 1;
    int maxX = x + 1;

    int minZ = z - 1;
    int maxZ = z + 1;
    #endregion

    for (int i = 0; i < xSize; i++) {
      for (int j = 0; j < zSize; j++) {

        #region CHUNK_LOGIC_2
        if (i < minX || i > maxX || j < minZ || j > maxZ) {
          if (chunks[i, j].isEnable) {
            chunks[i, j].isEnable = false;
            // Destroying the chunk container also destroys the bushes parented to it. Once Unity
            // reports those objects as null, they are instantiated again when the chunk comes back
            // into range.
            MonoBehaviour.Destroy(chunks[i, j].parent.gameObject);
          }
        }
        else { 
        #endregion
          if (!chunks[i, j].isEnable) {
            chunks[i, j].isEnable = true;
            chunks[i, j].parent = new GameObject("Bushes_" + i.ToString() + "_" + j.ToString()).transform;
          }
          for (int k = 0; k < bushTypeCount; k++) {
            foreach (BushInstance inst in chunks[i, j].subChunks[k].instances) {
              float dist = (currentCameraPos - inst.position).sqrMagnitude;

              if (dist > distanceQuad && inst.instance != null) {
                MonoBehaviour.Destroy(inst.instance.gameObject);
              }
              else if (dist <= distanceQuad) {
                if (inst.instance == null) {
                  inst.instance = MonoBehaviour.Instantiate(input[k].prefab, inst.position, inst.rotation);
                  inst.instance.transform.parent = chunks[i, j].parent;
                  inst.instance.name = "Bush";

                  inst.renderer = inst.instance.GetComponent<Renderer>();
                }

                // Within shadowDistance the type's configured mode is applied; farther out,
                // shadows are off. The mode is written only when it differs.
                if (dist <= shadowDistanceQuad) {
                  if (inst.renderer.shadowCastingMode != input[k].shadowMode) {
                    inst.renderer.shadowCastingMode = input[k].shadowMode;
                  }
                }
                else if (inst.renderer.shadowCastingMode != ShadowCastingMode.Off) {
                  inst.renderer.shadowCastingMode = ShadowCastingMode.Off;
                }
              }
            }
          }
        #region CHUNK_LOGIC_3
        }
        #endregion
      }
    }
  }

  #endregion
}
