/*
 * Streams stone objects around a moving position as the bush streamer does, but each stone also
 * carries gameplay state. SolveInput sorts the child transforms under each input's parent into a
 * grid of chunks per stone type. For each one it builds a StoneInstance with the type's stone
 * count, durability and models, registers it by id in dictionary, and destroys the placeholders.
 * Check and Resolve then keep the 3×3 block of chunks around the position live. Resolve
 * instantiates stones within distance using the model selected by their state, attaches a Stone
 * component pointing back to the record, and switches shadows per type.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Collections.Generic;

/// <summary>
/// Plain data holder with the per-stone fields that StoneInstance also keeps: id, placement,
/// counts, state, durability and the destroyed flag.
/// </summary>
public class StonesPRMS {
  public int id;
  public Vector3 position;
  public Quaternion rotation;
  public int maxStoneCount;
  public int stoneCount;
  public int state;
  public int durability;
  public bool destroyed;
}

[Serializable]
public class Stones {

  #region SERIALIZED_CLASSES
  [Serializable]
  public class StonesInput {
    public string name;
    public int maxStoneCount;
    public int durability;
    public int shadowDistance;
    /// <summary>
    /// Check fills this in from shadowDistance on its first call, so values set here are
    /// overwritten.
    /// </summary>
    [HideInInspector]
    public int shadowDistanceQuad;
    public GameObject[] models;
    public Transform parentTForm;
  }

  public class StoneChunk {
    public bool isEnable;
    public StoneSubChunk[] subChunks;
    public Transform parent;
  }

  public class StoneSubChunk {
    public List<StoneInstance> instances;

    public StoneSubChunk() {
      instances = new List<StoneInstance>();
    }
  }

  public class StoneInstance {
    public int id;
    public string name;
    public int lodNumber;
    public GameObject instance;
    public Renderer renderer;

    public Vector3 position;
    public Quaternion rotation;
    public GameObject[] models;

    public int maxStoneCount;
    public int stoneCount;
    public int maxDurability;
    public float durability;
    public bool destroyed;

    /// <summary>
    /// Index into models used when the stone is instantiated. It starts at 0, the first model.
    /// </summary>
    public int state;

    /// <summary>
    /// Current and max values both start from the type's settings. Durability is stored as a float
    /// and its max as an int.
    /// </summary>
    public StoneInstance(int _id, string _name, int _stoneCount, int _durability, GameObject[] _models, Vector3 _position, Quaternion _rotation) {
      id = _id;
      name = _name;
      maxStoneCount = _stoneCount;
      stoneCount = _stoneCount;
      maxDurability = _durability;
      durability = _durability;
      models = _models;
      destroyed = false;
      lodNumber = -1;

      instance = null;
      position = _position;
      rotation = _rotation;
    }
  }
  #endregion

  public StonesInput[] input;
  private int stoneTypeCount;
  private StoneChunk[,] chunks;

  /// <summary>
  /// One table for all types, keyed by the id parsed from each placeholder's name. Dictionary.Add
  /// throws on a repeated id, so ids must be unique across every type.
  /// </summary>
  public Dictionary<int, StoneInstance> dictionary;

  #region CHUNK_CHECK
  public int distance = 500;
  private int distanceQuad = 250000;

  public int resolveThreshold = 10;
  private int resolveThresholdQuad = 100;

  public int minXPos = -1000;
  public int minZPos = -1000;
  public int chunkSize = 100;
  public int xSize = 20;
  public int zSize = 20;
  #endregion

  private int currentXCell = -1;
  private int currentZCell = -1;

  private Vector3 currentCameraPos;
  private bool started;

  public void SolveInput() {
    stoneTypeCount = input.Length;

    chunks = new StoneChunk[xSize, zSize];
    dictionary = new Dictionary<int, StoneInstance>();

    for (int i = 0; i < xSize; i++) {
      for (int j = 0; j < zSize; j++) {
        chunks[i, j] = new StoneChunk();
        chunks[i, j].subChunks = new StoneSubChunk[stoneTypeCount];
        for (int k = 0; k < stoneTypeCount; k++) {
          chunks[i, j].subChunks[k] = new StoneSubChunk();
        }
        chunks[i, j].isEnable = false;
        chunks[i, j].parent = null;
      }
    }

    for (int i = 0; i < stoneTypeCount; i++) {
      for (int j = 0; j < input[i].parentTForm.childCount; j++) {
        Transform stoneTransform = input[i].parentTForm.GetChild(j);

        int x = Mathf.Clamp(Mathf.FloorToInt((stoneTransform.position.x - minXPos) / chunkSize), 0, xSize - 1);
        int z = Mathf.Clamp(Mathf.FloorToInt((stoneTransform.position.z - minZPos) / chunkSize), 0, zSize - 1);
        // The id is the number in the name from character 6 onward. int.Parse throws if that part
        // is not an integer.
        int id = int.Parse(stoneTransform.name.Substring(6));

        StoneInstance inst = new StoneInstance(id, input[i].name, input[i].maxStoneCount, input[i].durability, input[i].models, stoneTransform.position, stoneTransform.rotation);
        chunks[x, z].subChunks[i].instances.Add(inst);

        dictionary.Add(inst.id, inst);
      }
      MonoBehaviour.Destroy(input[i].parentTForm.gameObject);
    }
  }

  #region CHUNK_CHECK_LOGIC
  public void Check(Vector3 newPos) {
    if (started) {
      float posDelta = (newPos - currentCameraPos).sqrMagnitude;
      if (posDelta > resolveThresholdQuad) {
        Resolve(newPos);
      }
    }
    else {
      started = true;

      currentXCell = -1;
      currentZCell = -1;

      distanceQuad = distance * distance;
      resolveThresholdQuad = resolveThreshold * resolveThreshold;

      for (int i = 0; i < stoneTypeCount; i++) {
        // Per-type shadow distances are squared here, so Resolve can compare them against
        // sqrMagnitude.
        input[i].shadowDistanceQuad = input[i].shadowDistance * input[i].shadowDistance;
      }

      Resolve(newPos);
    }
  }


  private void Resolve(Vector3 newPos) {
    currentCameraPos = newPos;

    #region CHUNK_LOGIC_1
    int x = Mathf.Clamp(Mathf.FloorToInt((currentCameraPos.x - minXPos) / chunkSize), 0, xSize - 1);
    int z = Mathf.Clamp(Mathf.FloorToInt((currentCameraPos.z - minZPos) / chunkSize), 0, zSize - 1);

    bool processOut = x != currentXCell || z != currentZCell;

    int minX = x - 1;
    int maxX = x + 1;

    int minZ = z - 1;
    int maxZ = z + 1;
    #endregion

    for (int i = 0; i < xSize; i++) {
      for (int j = 0; j < zSize; j++) {

        #region CHUNK_LOGIC_2
        // Neighbor indices past the grid edge match no i or j, so edge positions keep a smaller
        // block. Destroying a chunk's container removes its stone objects along with it.
        if (i < minX || i > maxX || j < minZ || j > maxZ) {
            if (chunks[i, j].isEnable) {
              chunks[i, j].isEnable = false;
              MonoBehaviour.Destroy(chunks[i, j].parent.gameObject);
            }
        }
        else {
        #endregion
          if (!chunks[i, j].isEnable) {
            chunks[i, j].isEnable = true;
            chunks[i, j].parent = new GameObject("Stones_" + i.ToString() + "_" + j.ToString()).transform;
          }
          for (int k = 0; k < stoneTypeCount; k++) {
            foreach (StoneInstance inst in chunks[i, j].subChunks[k].instances) {
              // Destroyed stones keep their record in the chunk and in dictionary, but they are
              // skipped here, so no object is created for them.
              if (inst.destroyed) {
                continue;
              }

              float dist = (currentCameraPos - inst.position).sqrMagnitude;

              if (dist > distanceQuad && inst.instance != null) {
                MonoBehaviour.Destroy(inst.instance.gameObject);
              }
              else if (dist <= distanceQuad) {
                if (inst.instance == null) {
                  // A stone whose state has changed gets the matching model the next time it has
                  // no object, for example after its chunk is dropped and re-entered.
                  inst.instance = MonoBehaviour.Instantiate(inst.models[inst.state], inst.position, inst.rotation);
                  inst.instance.transform.parent = chunks[i, j].parent;
                  inst.instance.name = "Stone_";

                  inst.renderer = inst.instance.GetComponent<Renderer>();

                  // The added Stone component is given the record itself, so changes made through
                  // it land in the same StoneInstance that dictionary returns.
                  Stone stone = inst.instance.AddComponent<Stone>();
                  stone.instance = inst;
                }

                // Unlike bushes, the near mode here is On, and the shadow distance comes from the
                // stone's type.
                if (dist <= input[k].shadowDistanceQuad) {
                  if (inst.renderer.shadowCastingMode != ShadowCastingMode.On) {
                    inst.renderer.shadowCastingMode = ShadowCastingMode.On;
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
