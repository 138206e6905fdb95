/*
 * Streams trees around the camera on a grid of chunks. SolveInput must run first. It reads every
 * child of each input type's parent transform into a TreeInstance record, files the record by cell
 * and type, indexes it by id and destroys the placeholders. Check is then given a position. Its
 * first call squares the configured distances, and later calls resolve only after moving more than
 * resolveThreshold. Resolve gives the 3×3 cells around the camera per-tree LODs and shadow
 * settings. Other cells are either cleared beyond distance or shown at the coarsest LOD.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

[System.Serializable]
public class Trees
{
	[System.Serializable]
	public class TreesInput
	{
		public string name;
		public int maxWoodCount;
		public int durability;
		public int shadowDistance;
		[HideInInspector]
		public int shadowDistanceQuad;
		public ShadowCastingMode shadowMode = ShadowCastingMode.On;

		[System.Serializable]
		public class treeLOD
		{
			public GameObject prefab;
			public int distance;
			[HideInInspector]
			public int distanceQuad;
		}
		public treeLOD[] lods;

		public Transform parentTForm;
		public AnimationCurve fallingAngleCurve;
	}
	public TreesInput[] input;

	int treeTypeCount;

	public int distance = 500;
	/// <summary>
	/// These squared values are recomputed from the public fields on the first Check.
	/// </summary>
	int distanceQuad = 500*500;
	public int resolveThreshold = 10;
	int resolveThresholdQuad = 10*10;

	public int minXPos = -1000;
	public int minZPos = -1000;
	public int chunkSize = 100;
	public int xSize = 20;
	public int zSize = 20;

	/// <summary>
	/// -1 differs from every clamped cell index, so the first Resolve runs the far-cell pass.
	/// </summary>
	int currentXCell = -1;
	int currentZCell = -1;

	public class TreesChunk
	{
		public enum TreesChunkState
		{
			None,
			Near,
			Far
		}
		/// <summary>
		/// None means the chunk has no parent or tree objects. Near and Far mean they exist, at
		/// per-tree LOD or at the coarsest LOD.
		/// </summary>
		public TreesChunkState state;
		/// <summary>
		/// Indexed by the type's position in input, matching the k loops in Resolve.
		/// </summary>
		public TreesSubChunk[] subChunks;
		public Transform parent;
	}
	TreesChunk[,] chunks;

	public class TreesSubChunk
	{
		public List<TreeInstance> instances;

		public TreesSubChunk()
		{
			instances = new List<TreeInstance>();
		}
	}
	
	public class TreeInstance
	{
		// Instance Data:
		public int id;
		public string name;
		/// <summary>
		/// Index into the type's lods of the object now shown, or -1 before any is created.
		/// </summary>
		public int lodNumber;
		public GameObject instance;
		public Renderer renderer;

		// Basic Data:
		public Vector3 position;
		public Quaternion rotation;
		public int maxWoodCount;
		public int woodCount;
		public int maxDurability;
		public float durability;
		public bool destroyed;
		public int state;

		public TreeInstance(int _id, string _name, int _woodCount, int _durability, Vector3 _position, Quaternion _rotation)
		{
			id = _id;
			name = _name;
			maxWoodCount = woodCount = _woodCount;
			maxDurability = _durability;
			durability = _durability;
			destroyed = false;
			
			lodNumber = -1;
			instance = null;
			position = _position;
			rotation = _rotation;
		}
	}
	
	public Dictionary<int, TreeInstance> dictionary;

	bool started = false;
	Vector3 currentCameraPos;

	/// <summary>
	/// Every chunk gets one empty sub-chunk per input type before filling begins, so each cell and
	/// type index is valid even with no trees.
	/// </summary>
	public void SolveInput()
	{
		treeTypeCount = input.Length;
		chunks = new TreesChunk[xSize, zSize];
		dictionary = new Dictionary<int, TreeInstance>();
		
		for (int i=0; i<xSize; ++i)
		{
			for (int j=0; j<zSize; ++j)
			{
				chunks[i, j] = new TreesChunk();
				chunks[i, j].subChunks = new TreesSubChunk[treeTypeCount];

				for (int k = 0; k < treeTypeCount; ++k)
				{
					chunks[i, j].subChunks[k] = new TreesSubChunk();
				}
				chunks[i, j].state = TreesChunk.TreesChunkState.None;
				chunks[i, j].parent = null;
			}
		}

		for (int i=0; i<treeTypeCount; ++i)
		{
			for (int j=0; j<input[i].parentTForm.childCount; ++j)
			{
				Transform tForm = input[i].parentTForm.GetChild (j);
				// Cell index from world position: with minXPos -1000 and chunkSize 100, x = 250
				// gives floor(1250/100) = 12. Positions outside the grid are clamped into edge
				// cells.
				int _x = Mathf.Clamp (Mathf.FloorToInt ((tForm.position.x - minXPos) / chunkSize),
				                      0, xSize - 1);
				int _z = Mathf.Clamp (Mathf.FloorToInt ((tForm.position.z - minZPos) / chunkSize),
				                      0, zSize - 1);
				// name = "Tree_{0000}"
				int id = int.Parse(tForm.name.Substring(5));
				TreeInstance ti = new TreeInstance(id, input[i].name, input[i].maxWoodCount, 
				                                   input[i].durability, tForm.position, tForm.rotation);
				chunks[_x, _z].subChunks[i].instances.Add (ti);
				// Dictionary.Add throws on a repeated id, so each placeholder's numeric suffix
				// must be unique across all types.
				dictionary.Add(ti.id, ti);
			}
			
			// Removes the placeholder hierarchy. Trees are later created only from LOD prefabs.
			Object.Destroy (input[i].parentTForm.gameObject);
		}
	}

	public void Check(Vector3 newPos)
	{
		if (started)
		{
			float sqrPosDif = (newPos - currentCameraPos).sqrMagnitude;
			// Squared distances are compared, so a threshold of 10 means a move of more than 10
			// units (100 squared) triggers Resolve.
			if (sqrPosDif > resolveThresholdQuad)
			{
				Resolve(newPos);
			}
		}
		else
		{
			// On the first call, this resets the center cell and precomputes every squared
			// threshold used in later comparisons.
			started = true;
			currentXCell = -1;
			currentZCell = -1;
			distanceQuad = distance*distance;
			resolveThresholdQuad = resolveThreshold*resolveThreshold;
			for (int i=0; i<treeTypeCount; ++i)
			{
				input[i].shadowDistanceQuad = input[i].shadowDistance*input[i].shadowDistance;
				for (int j=0; j<input[i].lods.Length; ++j)
				{
					input[i].lods[j].distanceQuad = input[i].lods[j].distance*input[i].lods[j].distance;
				}
			}
			Resolve(newPos);
		}
	}

	void Resolve(Vector3 newPos)
	{
		currentCameraPos = newPos;

		int centerXCell = Mathf.Clamp (Mathf.FloorToInt ((currentCameraPos.x - minXPos) / chunkSize),
		                               0, xSize - 1);
		int centerZCell = Mathf.Clamp (Mathf.FloorToInt ((currentCameraPos.z - minZPos) / chunkSize),
		                               0, zSize - 1);

		// Far cells are handled when the center cell differs from currentXCell or currentZCell.
		bool isNeededCheckingFar = ((centerXCell != currentXCell)
				|| (centerZCell != currentZCell));

		// The near block is the cells within one index of the center on both axes. Indices beyond
		// the grid simply never occur in the loop.
		int leftXCell = centerXCell - 1, rightXCell = centerXCell + 1,
			bottomZCell = centerZCell - 1, topZCell = centerZCell + 1;

		for (int i=0; i<xSize; ++i)
		{
			for (int j=0; j<zSize; ++j)
			{
				if (i < leftXCell || i > rightXCell || j < bottomZCell || j > topZCell)
				{
					if (isNeededCheckingFar)
					{	
						// Far distance is measured between cell indices times chunkSize, not from
						// the camera. With chunkSize 100 and distance 500, a cell 3 across and 4
						// up gives 250000, which is not greater than 250000, so the cell stays.
						int dX = (i - centerXCell)*chunkSize;
						int dZ = (j - centerZCell)*chunkSize;
						float dSqr = dX*dX + dZ*dZ;
						if (dSqr > distanceQuad)
						{
							if (chunks[i, j].state != TreesChunk.TreesChunkState.None)
							{
								// Destroying the chunk parent removes all of the chunk's tree
								// objects at once.
								Object.Destroy(chunks[i, j].parent.gameObject);
								chunks[i, j].state = TreesChunk.TreesChunkState.None;
							}
						}
						else
						{
							if (chunks[i, j].state == TreesChunk.TreesChunkState.None)
							{
								// A newly reached far chunk gets a parent and every standing tree
								// at the last LOD. These trees get no Tree component and no shadow
								// change.
								chunks[i, j].parent = new GameObject("Trees_" + i.ToString() + "_" + j.ToString()).transform;
								for (int k=0; k<treeTypeCount; ++k)
								{
									int lastLodIndex = input[k].lods.Length-1;
									foreach (TreeInstance ti in chunks[i, j].subChunks[k].instances)
									{
										if (ti.destroyed)
										{
											continue;
										}
										
										ti.instance = Object.Instantiate(input[k].lods[lastLodIndex].prefab, ti.position, ti.rotation);
										ti.instance.transform.parent = chunks[i, j].parent;
										ti.instance.name = "FarTree";
										ti.renderer = ti.instance.GetComponent<Renderer>();
										ti.lodNumber = lastLodIndex;
									}
								}
								chunks[i, j].state = TreesChunk.TreesChunkState.Far;
							}
							else if (chunks[i, j].state != TreesChunk.TreesChunkState.Far)
							{
								// A chunk leaving the near block is downgraded. Only trees not
								// already at the last LOD are replaced.
								for (int k=0; k<treeTypeCount; ++k)
								{
									int lastLodIndex = input[k].lods.Length-1;
									foreach (TreeInstance ti in chunks[i, j].subChunks[k].instances)
									{
										if (ti.destroyed)
										{
											continue;
										}
										
										if (ti.lodNumber != lastLodIndex)
										{
											if (ti.instance != null)
											{
												Object.Destroy(ti.instance);
											}
											ti.instance = Object.Instantiate(input[k].lods[lastLodIndex].prefab, ti.position, ti.rotation);
											ti.instance.transform.parent = chunks[i, j].parent;
											ti.instance.name = "FarTree";
											ti.renderer = ti.instance.GetComponent<Renderer>();
											ti.lodNumber = lastLodIndex;
										}
									}
								}
								chunks[i, j].state = TreesChunk.TreesChunkState.Far;
							}
						}
					}
				}
				else //close cells
				{
					// A near chunk coming from None needs all its objects created. An existing
					// chunk only swaps trees whose LOD changed.
					bool isNeededCreation = false;
					if (chunks[i, j].state == TreesChunk.TreesChunkState.None)
					{
						chunks[i, j].parent = new GameObject("Trees_" + i.ToString() + "_" + j.ToString()).transform;
						isNeededCreation = true;
					}

					chunks[i, j].state = TreesChunk.TreesChunkState.Near;

					for (int k=0; k<treeTypeCount; ++k)
					{
						int lastLodIndex = input[k].lods.Length-1;

						foreach (TreeInstance ti in chunks[i, j].subChunks[k].instances)
						{
							if (ti.destroyed)
							{
								continue;
							}

							float sqrMagnitude = (currentCameraPos - ti.position).sqrMagnitude;
							int lodIndex = lastLodIndex;
							// Walks from the coarsest LOD down and takes each finer level while
							// the tree is inside its distance, stopping at the first miss. With
							// LOD distances 20, 60 and 200, a tree 40 away (1600 squared) passes 2
							// and 1 and fails 0, so it gets LOD 1.
							for (int n=lastLodIndex; n>-1; --n)
							{
								if (sqrMagnitude < input[k].lods[n].distanceQuad)
								{
									lodIndex = n;
								}
								else
								{
									break;
								}
							}

							if (isNeededCreation)
							{
								ti.instance = Object.Instantiate(input[k].lods[lodIndex].prefab, ti.position, ti.rotation);
								ti.instance.transform.parent = chunks[i, j].parent;
								ti.instance.name = "Tree_LOD";
								ti.renderer = ti.instance.GetComponent<Renderer>();
								ti.lodNumber = lodIndex;
								// Only LOD 0 objects get a Tree component, so only the finest
								// level can be felled through DestroyTree.
								if (lodIndex == 0)
                                {
                                    Tree tree = ti.instance.AddComponent<Tree> ();
                                    tree.instance = ti;
                                    tree.fallingCurve = input[k].fallingAngleCurve;
                                }
							}
							else if (ti.lodNumber != lodIndex)
							{
								// The old object is destroyed before its replacement is created,
								// and lodNumber records the new level.
								Object.Destroy(ti.instance);
								ti.instance = Object.Instantiate(input[k].lods[lodIndex].prefab, ti.position, ti.rotation);
								ti.instance.transform.parent = chunks[i, j].parent;
								ti.instance.name = "Tree_LOD";
								ti.renderer = ti.instance.GetComponent<Renderer>();
								ti.lodNumber = lodIndex;
								if (lodIndex == 0)
								{
									Tree tree = ti.instance.AddComponent<Tree> ();
									tree.instance = ti;
									tree.fallingCurve = input[k].fallingAngleCurve;
								}
							}

							// Trees within shadowDistance use the type's shadowMode, and the rest
							// in near chunks cast no shadows. The renderer is written only when
							// its mode differs.
							if (sqrMagnitude <= input[k].shadowDistanceQuad)
							{
								if (ti.renderer.shadowCastingMode !=
								    input[k].shadowMode)
								{
									ti.renderer.shadowCastingMode = input[k].shadowMode;
								}
							}
							else if (ti.renderer.shadowCastingMode !=
							         ShadowCastingMode.Off)
							{
								ti.renderer.shadowCastingMode = ShadowCastingMode.Off;
							}
						}
					}
				}
			}
		}
	}
}
