/*
 * Tracks which 2×2-chunk groups of the map are current, near or far for the player, and enables or
 * disables animal spawn records to match. Awake prepares the tree, bush and stone streamers, turns
 * the spawn points under each point list into AnimalPRMS records, and builds the group grid from
 * this object's position. Each fixed step, Refresh runs when the player leaves its chunk plus a
 * 10-unit margin, or when needUpdate is set. Refresh builds a LocationChunksMask and drives each
 * group's SetFar, SetNear and SetCurrent. The three streamers receive the player position every
 * step and apply their own movement thresholds.
 */
using UnityEngine;
using System.Collections.Generic;
using Survival;

public class LocationController : MonoBehaviour {

  /// <summary>
  /// Set as the last step of Awake, after every group and animal record exists.
  /// </summary>
  public static LocationController Instance;

  #region COLLECT_FIELD
  /// <summary>
  /// Counts of chunks along x and z. Groups are 2×2 chunks, so integer division drops an odd last
  /// row or column; for example, 5 gives 2 groups.
  /// </summary>
  public int xCount;
  public int zCount;
  private int xGroupCount;
  private int zGroupCount;

  public float chunkSize;

  private LocationChunkGoup[,] chunkGroop;

  /// <summary>
  /// Player x/z box; leaving it triggers Refresh. Here Vector2.y holds world z.
  /// </summary>
  private Vector2 playerLimitsMin;
  private Vector2 playerLimitsMax;
  private bool needUpdate;
  #endregion

  #region WORLD_FIELD
  public Trees trees;
  public Stones stones;
  public Bushes bushes;

  public Survival.Animals animalsScript;
  public Survival.AnimalController animalController;
  public List<Survival.AnimalPRMS> animals;
  #endregion


  #region COLLECT_METHOD
  void Awake() {
    trees.SolveInput();
    bushes.SolveInput();
    stones.SolveInput();

    animals = new List<Survival.AnimalPRMS>();

    PointList[] lists = animalsScript.pointLists;

    for (int i = 0; i < lists.Length; i++) {
      Transform[] points = new Transform[lists[i].parentOfPoints.childCount];

      for (int j = 0; j < points.Length; j++) {
        points[j] = lists[i].parentOfPoints.GetChild(j);
      }

      for (int j = 0; j < points.Length; j++) {
        Survival.AnimalPRMS prms = new Survival.AnimalPRMS();

        // The id is the number in the point's name from character 7 onward. int.Parse throws if
        // that part is not an integer.
        prms.id = int.Parse(points[j].name.Substring(7));

        prms.type = lists[i].type;
        prms.position = points[j].position;
        animals.Add(prms);

        MonoBehaviour.Destroy(points[j].gameObject);
      }
    }

    xGroupCount = xCount / 2;
    zGroupCount = zCount / 2;
    chunkGroop = new LocationChunkGoup[xGroupCount, zGroupCount];

    for (int i = 0; i < xGroupCount; i++) {
      for (int j = 0; j < zGroupCount; j++) {
        // Group (i, j) starts 2·i and 2·j chunks from this object's x/z. Example: position (0, 0),
        // chunkSize 50, group (1, 2) gives min (100, 200) and max (200, 300).
        Vector2 minPosition = new Vector2(transform.position.x, transform.position.z) +
                             (i * 2) * chunkSize * (new Vector2(1.0f, 0.0f)) +
                             (j * 2) * chunkSize * (new Vector2(0.0f, 1.0f));

        Vector2 maxPosition = new Vector2(transform.position.x, transform.position.z) +
                             ((i + 1) * 2) * chunkSize * (new Vector2(1.0f, 0.0f)) +
                             ((j + 1) * 2) * chunkSize * (new Vector2(0.0f, 1.0f));

        chunkGroop[i, j] = new LocationChunkGoup(minPosition, maxPosition, i, j, this, animals); 
      }
    }

    // A far-off box, so that unless the player starts inside it, the first FixedUpdate with a
    // player calls Refresh.
    playerLimitsMin = new Vector2(-90000.0f, -90000.0f);
    playerLimitsMax = new Vector2(-80000.0f, -80000.0f);

    Instance = this;
  }

  void Start() {

  }
  #endregion

  #region UPDATE_METHOD
  void FixedUpdate() {
    if (PlayerController.Instance != null) {
      Vector3 position = PlayerController.Instance.transform.position;

      if (needUpdate) {
        Refresh(PlayerController.Instance.transform.position);
      }
      else {
        if (position.x < playerLimitsMin.x ||
            position.z < playerLimitsMin.y ||
            position.x > playerLimitsMax.x ||
            position.z > playerLimitsMax.y
        ) {
          Refresh(PlayerController.Instance.transform.position);
        }
      }

      bushes.Check(position);
      trees.Check(position);
      stones.Check(position);
    }
  }
  #endregion

  #region PUBLIC_LOGIC
  public void Refresh(Vector3 newPos) {
    // Groups span two chunks, hence the divisor chunkSize * 2. Example: origin 0, chunkSize 50,
    // player x 130 gives 130 / 100 = 1.3, so group 1. That group's center x is 150, so chunkX is
    // 0.
    float fGroupX = (newPos.x - transform.position.x) / (chunkSize * 2);
    float fGroupZ = (newPos.z - transform.position.z) / (chunkSize * 2);

    int groupX = Mathf.Clamp(Mathf.FloorToInt(fGroupX), 0, (xGroupCount - 1));
    int groupZ = Mathf.Clamp(Mathf.FloorToInt(fGroupZ), 0, (zGroupCount - 1));

    // chunkX and chunkZ pick the quarter of the group the player stands in: 1 when past the
    // center, 0 when at or before it.
    int chunkX = newPos.x > chunkGroop[groupX, groupZ].center.x ? 1 : 0;
    int chunkZ = newPos.z > chunkGroop[groupX, groupZ].center.y ? 1 : 0;

    // The 10-unit margin keeps a player pacing along a chunk edge from calling Refresh again and
    // again.
    playerLimitsMin = chunkGroop[groupX, groupZ].chunks[chunkX, chunkZ].minPosition - new Vector2(10.0f, 10.0f);
    playerLimitsMax = chunkGroop[groupX, groupZ].chunks[chunkX, chunkZ].maxPosition + new Vector2(10.0f, 10.0f);

    LocationChunksMask mask = new LocationChunksMask(groupX, groupZ, chunkX, chunkZ);

    for (int i = 0; i < xGroupCount; i++) {
      for (int j = 0; j < zGroupCount; j++) {
        // minGroupIndex and maxGroupIndex span the current group and its three neighbors, a 2×2
        // block of groups, and every group outside that block becomes far. Indices outside the
        // grid match no i or j, so the block is smaller at map edges.
        bool inBlockX = i == mask.minGroupIndex[0] || i == mask.maxGroupIndex[0];
        bool inBlockZ = j == mask.minGroupIndex[1] || j == mask.maxGroupIndex[1];

        if (!inBlockX || !inBlockZ) {
          chunkGroop[i, j].SetFar();
        }
      }
    }

    for (int i = 0; i < mask.nearGroups.Length; i++) {
      int[] groupIndexes = new int[] { mask.nearGroups[i].groupIndexes[0], mask.nearGroups[i].groupIndexes[1] };

      // Neighbors of an edge group can have index -1 or the group count, so those are skipped.
      if (groupIndexes[0] > -1 && groupIndexes[0] < xGroupCount && groupIndexes[1] > -1 && groupIndexes[1] < zGroupCount) {
        LocationChunkGoup group = chunkGroop[mask.nearGroups[i].groupIndexes[0], mask.nearGroups[i].groupIndexes[1]];
        group.SetNear(mask.nearGroups[i].chunks);
      }
    }

    if (chunkGroop[mask.currentIndex[0], mask.currentIndex[1]].state != LocationChunkGoup.LocationChunkGoupState.Current) {
      LocationChunkGoup group = chunkGroop[mask.currentIndex[0], mask.currentIndex[1]];
      group.SetCurrent();
    }
  }
  #endregion

  public void NeedUpdate() {
    needUpdate = true;
  }
}

#region ChunkGroup
/// <summary>
/// One 2×2 block of chunks with its own bounds, a scene object at its center, and the animals whose
/// spawn points fall inside it. Its state decides whether those animals are enabled.
/// </summary>
public class LocationChunkGoup {

  /// <summary>
  /// None lasts only until the first Refresh, which gives every group in the grid one of the other
  /// three states.
  /// </summary>
  public enum LocationChunkGoupState { None, Current, Near, Far }
  public LocationChunkGoupState state;

  #region MAIN_OBJECT
  private Transform tform;
  #endregion

  #region BORDERS
  public Vector2 minPosition;
  public Vector2 maxPosition;
  #endregion

  #region CHUNKS
  public Vector2 center;
  public LocationChunk[,] chunks;
  #endregion

  #region SCRIPT
  public LocationController location;
  #endregion

  #region ENTITYS
  public List<StonesPRMS> stones;
  public List<Survival.AnimalPRMS> animals = new List<Survival.AnimalPRMS>();
  #endregion

  public LocationChunkGoup(Vector2 _minPosition, Vector2 _maxPosition, int xIndex, int zIndex, LocationController _location, List<Survival.AnimalPRMS> readedAnimals) {
    state = LocationChunkGoupState.None;

    minPosition = _minPosition;
    maxPosition = _maxPosition;
    center = Vector2.Lerp(minPosition, maxPosition, 0.5f);

    tform = new GameObject("__Location_" + xIndex.ToString("D2") + "_" + zIndex.ToString("D2")).transform;
    tform.position = new Vector3(center.x, 0.0f, center.y);
    tform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

    chunks = new LocationChunk[2, 2];
    for (int i = 0; i < 2; i++) {
      for (int j = 0; j < 2; j++) {
        // The group is cut into quarters at its midpoint. Example: group min (0, 0), max (100,
        // 100) gives chunk [1, 0] spanning (50, 0) to (100, 50).
        Vector2 min = minPosition + Vector2.Scale((maxPosition - minPosition), new Vector2(i * 0.5f, j * 0.5f));
        Vector2 max = minPosition + Vector2.Scale((maxPosition - minPosition), new Vector2((i + 1) * 0.5f, (j + 1) * 0.5f));

        chunks[i, j] = new LocationChunk(min, max, tform);
      }
    }

    location = _location;

    foreach (Survival.AnimalPRMS animal in readedAnimals) {
      // Bounds are half-open, [min, max), so an animal on a shared edge belongs only to the group
      // above it or to its right. The animal's z is compared with Vector2.y.
      if (animal.position.x >= minPosition.x && animal.position.x < maxPosition.x &&
          animal.position.z >= minPosition.y && animal.position.z < maxPosition.y
      ) {
        animals.Add(animal);
      }
    }
  }

  #region CHUNK_SET_METHODS
  public void SetCurrent() {
    if (state == LocationChunkGoupState.Current) {
      return;
    }
    state = LocationChunkGoupState.Current;

    SetCurremtAnimals();
  }

  /// <summary>
  /// There is no early return here, because a group can stay near while the player's quarter, and
  /// with it the mask, changes.
  /// </summary>
  public void SetNear(bool[,] chunkMask) {
    state = LocationChunkGoupState.Near;

    SetNearAnimals(chunkMask);
  }

  public void SetFar() {
    if (state == LocationChunkGoupState.Far) {
      return;
    }
    state = LocationChunkGoupState.Far;

    SetFarAnimals();
  }
  #endregion

  #region ANIMAL_SET_METHODS
  /// <summary>
  /// Enables each animal of this group whose type has an entry in animalController.animalData; an
  /// animal of an unlisted type is left as it was. A pair is added to the type's list only when no
  /// pair with the same id is already there.
  /// </summary>
  void SetCurremtAnimals() {
    foreach (Survival.AnimalPRMS animal in animals) {
      List<Survival.AnimalPair> list = null;

      for (int i = 0; i < location.animalController.animalData.Length; i++) {
        if (animal.type == location.animalController.animalData[i].type) {
          list = location.animalController.animalData[i].animalInstances;
          break;
        }
      }

      if (list != null) {
        bool exist = false;
        foreach (Survival.AnimalPair pair in list) {
          if (pair.parametrs.id == animal.id) {
            exist = true;
            animal.enabled = true;
            break;
          }
        }

        if (!exist) {
          Survival.AnimalPair pair = new Survival.AnimalPair();
          // The pair holds this same AnimalPRMS object. Its fields are assigned through foreach
          // variables, which means it is a class, so later enabled changes made here reach the
          // pair.
          pair.parametrs = animal;
          animal.enabled = true;

          list.Add(pair);
        }
      }
    }
  }

  /// <summary>
  /// Masked quarters enable their animals as SetCurremtAnimals does, and unmasked quarters disable
  /// theirs. Both branches use the same half-open test, so an animal on the line between two
  /// quarters is handled by one of them.
  /// </summary>
  void SetNearAnimals(bool[,] chunkMask) {
    for (int i = 0; i < 2; i++) {
      for (int j = 0; j < 2; j++) {
        if (chunkMask[i, j]) {
          foreach (Survival.AnimalPRMS animal in animals) {
            if (animal.position.x >= chunks[i, j].minPosition.x && animal.position.x < chunks[i, j].maxPosition.x &&
              animal.position.z >= chunks[i, j].minPosition.y && animal.position.z < chunks[i, j].maxPosition.y
            ) {
              List<Survival.AnimalPair> list = null;

              for (int k = 0; k < location.animalController.animalData.Length; k++) {
                if (animal.type == location.animalController.animalData[k].type) {
                  list = location.animalController.animalData[k].animalInstances;
                  break;
                }
              }

              if (list != null) {
                bool exist = false;
                foreach (Survival.AnimalPair pair in list) {
                  if (pair.parametrs.id == animal.id) {
                    exist = true;
                    animal.enabled = true;
                    break;
                  }
                }

                if (!exist) {
                  Survival.AnimalPair pair = new Survival.AnimalPair();
                  pair.parametrs = animal;
                  animal.enabled = true;

                  list.Add(pair);
                }
              }
            }
          }
        }
        else {
          foreach (Survival.AnimalPRMS animal in animals) {
            if (animal.position.x >= chunks[i, j].minPosition.x && animal.position.x < chunks[i, j].maxPosition.x &&
              animal.position.z >= chunks[i, j].minPosition.y && animal.position.z < chunks[i, j].maxPosition.y
            ) {
              animal.enabled = false;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Only the flag changes. Any pairs already in the animal controller's lists stay.
  /// </summary>
  void SetFarAnimals() {
    foreach (Survival.AnimalPRMS animal in animals) {
      animal.enabled = false;
    }
  }
  #endregion
}
#endregion

#region Chunk
public class LocationChunk {

  #region BORDERS
  public Vector2 minPosition;
  public Vector2 maxPosition;
  #endregion

  public Transform treesParent;
  public Transform stonesParent;
  public Transform bushesParent;

  public LocationChunk(Vector2 _minPosition, Vector2 _maxPosition, Transform tform) {
    minPosition = _minPosition;
    maxPosition = _maxPosition;
  }
}
#endregion

#region ChunkMask
/// <summary>
/// Works out, from the player's group and quarter, which neighboring groups count as near and which
/// of their quarters face the player. Example: group (3, 5), quarter (1, 0) gives x neighbor (4, 5)
/// with quarters [0, *], z neighbor (3, 4) with quarters [*, 1], and diagonal (4, 4) with only [0,
/// 1]. The block runs from min (3, 4) to max (4, 5).
/// </summary>
public class LocationChunksMask {
  public int[] currentIndex;
  public int[] minGroupIndex;
  public int[] maxGroupIndex;

  public LocationNearGroupMask[] nearGroups;

  public LocationChunksMask(int groupIndexX, int groupIndexZ, int chunkIndexX, int chunkIndexZ) {
    currentIndex = new int[2] { groupIndexX, groupIndexZ };

    nearGroups = new LocationNearGroupMask[3];

    nearGroups[0] = new LocationNearGroupMask();
    // This is the neighbor on the x side the player is nearer to. Its marked quarters are the half
    // that borders the current group.
    nearGroups[0].groupIndexes = new int[2] { (chunkIndexX > 0 ? groupIndexX + 1 : groupIndexX - 1), groupIndexZ };

    nearGroups[0].chunks = new bool[2, 2];
    nearGroups[0].chunks[0, 0] = chunkIndexX > 0;
    nearGroups[0].chunks[0, 1] = chunkIndexX > 0;
    nearGroups[0].chunks[1, 0] = chunkIndexX <= 0;
    nearGroups[0].chunks[1, 1] = chunkIndexX <= 0;

    nearGroups[1] = new LocationNearGroupMask();
    nearGroups[1].groupIndexes = new int[2] { groupIndexX, (chunkIndexZ > 0 ? groupIndexZ + 1 : groupIndexZ - 1) };

    nearGroups[1].chunks = new bool[2, 2];
    nearGroups[1].chunks[0, 0] = chunkIndexZ > 0;
    nearGroups[1].chunks[0, 1] = chunkIndexZ <= 0;
    nearGroups[1].chunks[1, 0] = chunkIndexZ > 0;
    nearGroups[1].chunks[1, 1] = chunkIndexZ <= 0;

    nearGroups[2] = new LocationNearGroupMask();
    // The diagonal takes x from nearGroups[0] and z from nearGroups[1]. Its single marked quarter
    // is the corner touching the player's quarter.
    nearGroups[2].groupIndexes = new int[2] { nearGroups[0].groupIndexes[0], nearGroups[1].groupIndexes[1] };

    nearGroups[2].chunks = new bool[2, 2];
    nearGroups[2].chunks[0, 0] = chunkIndexX > 0 && chunkIndexZ > 0;
    nearGroups[2].chunks[0, 1] = chunkIndexX > 0 && chunkIndexZ <= 0;
    nearGroups[2].chunks[1, 0] = chunkIndexX <= 0 && chunkIndexZ > 0;
    nearGroups[2].chunks[1, 1] = chunkIndexX <= 0 && chunkIndexZ <= 0;

    minGroupIndex = new int[2] {
      Mathf.Min(groupIndexX, nearGroups[0].groupIndexes[0]),
      Mathf.Min(groupIndexZ, nearGroups[1].groupIndexes[1])
    };

    maxGroupIndex = new int[2] {
      Mathf.Max(groupIndexX, nearGroups[0].groupIndexes[0]),
      Mathf.Max(groupIndexZ, nearGroups[1].groupIndexes[1])
    };
  }

  public class LocationNearGroupMask {
    public int[] groupIndexes;
    public bool[,] chunks;
  }
}
#endregion
