/*
 * Places and removes player-built structures in the scene. Each call to UpdateBuilding dispatches
 * on the selected item's type to a placement routine. That routine raycasts from the main camera,
 * creates the highlight preview on first use, snaps it to terrain or to existing pieces, and
 * reports whether the spot is valid; ResetTempItem then tints the preview. OK spawns the real
 * model at the preview's pose, records it in a per-type list and uses up one from the inventory
 * stack, while Cancel discards the preview. DestroyBuilding removes a piece by its tag, cascading
 * from a floor to what stands on it and from a doorway to its doors. The routines share the one
 * preview item, the isOK flag and the layer mask built in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

namespace Survival
{
	public class Building : MonoBehaviour {

		/// <summary>
		/// Singleton reference set in Awake; if several instances awake, the last assignment wins.
		/// </summary>
		public static Building Instance;
		/// <summary>
		/// Item being placed: bType selects the placement routine, hlModel and model name Resources
		/// prefabs for preview and final piece, and count is the remaining stack.
		/// </summary>
		public ITEM_BUILDING building;
		public CharacterInventory inventory;
		public Camera cam;
		/// <summary>
		/// Preview instance; null until a placement routine first runs, and reset to null by Cancel
		/// or OK so the next call spawns a fresh one.
		/// </summary>
		TempBuildingItem item;
		/// <summary>
		/// Helper transform used only to compute the bonfire preview's LookAt rotation.
		/// </summary>
		Transform temp;
		/// <summary>
		/// Result of the latest placement check; OK builds only while this is true.
		/// </summary>
		bool isOK;
		/// <summary>
		/// Layer index, not a mask; shifted as 1 &lt;&lt; terrainLayer wherever a mask is needed.
		/// </summary>
		public int terrainLayer;
		public int buildingsLayer; 
		/// <summary>
		/// Combined terrain and buildings mask used by every camera ray and probe ray.
		/// </summary>
		int layerMask;
		/// <summary>
		/// Registry lists of placed pieces, one per type; OK appends and DestroyBuilding removes.
		/// </summary>
		[HideInInspector] public List<Transform> floors;
		[HideInInspector] public List<Transform> walls;
		[HideInInspector] public List<Transform> wallWindows;
		[HideInInspector] public List<Transform> wallDoors;
		[HideInInspector] public List<Transform> roofs;
		[HideInInspector] public List<Transform> doors;
		[HideInInspector] public List<Transform> bonfires;
		[HideInInspector] public List<Transform> furnaces;
		[HideInInspector] public List<Garden> gardens;

		void Awake()
		{
			Instance = this;

			floors = new List<Transform>();
			walls = new List<Transform>();
			wallWindows = new List<Transform>();
			wallDoors = new List<Transform>();
			roofs = new List<Transform>();
			doors = new List<Transform>();
			bonfires = new List<Transform>();
			furnaces = new List<Transform>();
		}

        void Start()
        {
			// For example, terrainLayer 8 and buildingsLayer 9 give 256 | 512 = 768.
			layerMask = (1 << terrainLayer) | (1 << buildingsLayer);
			// Created once and reused on each bonfire check instead of allocating per call.
			temp = new GameObject("___temp_building").transform;
        }
			

		/// <summary>
		/// Each case runs a check that moves the preview and returns validity, then recolours the
		/// preview; the three wall variants share BuildingWall. A type with no case leaves the
		/// preview and isOK untouched.
		/// </summary>
		public void UpdateBuilding()
		{
			switch (building.bType) {
				case ITEM.BuildingTYPE.Bonfire :
				{
					isOK = BuilgingBonfire ();
					ResetTempItem (isOK);
				}
					break;
				case ITEM.BuildingTYPE.Foundation :
					
					{
						isOK = BuildingFloor ();
						ResetTempItem (isOK);
					}
					break;
				case ITEM.BuildingTYPE.Wall :
					
					{
						isOK = BuildingWall ();
						ResetTempItem (isOK);
					}
					break;
				case ITEM.BuildingTYPE.WallWithWindow :


					{
						isOK = BuildingWall ();
						ResetTempItem (isOK);
					}
					break;
				case ITEM.BuildingTYPE.WallWithDoor :


					{
						isOK = BuildingWall ();
						ResetTempItem (isOK);
					}
					break;
				case ITEM.BuildingTYPE.Roof :

					
					{
						isOK = BuildingRoof ();
						ResetTempItem (isOK);
					}
					break;
				case ITEM.BuildingTYPE.Door :

					
					{
						isOK = BuildingDoor ();
						ResetTempItem (isOK);
					}
					break;
				case ITEM.BuildingTYPE.Garden :
					{
						isOK = BuildingGarden ();
						ResetTempItem (isOK);
					}
					break;
				case ITEM.BuildingTYPE.Furnace :
					{
						isOK = BuilgingFurnace ();
						ResetTempItem (isOK);
					}
					break;
				
			}
		}

		/// <summary>
		/// Sets red and green of every material's _TintColor from isOK: valid gives r 0, g 1
		/// (green), invalid gives r 1, g 0 (red); blue and alpha keep their values.
		/// </summary>
		void ResetTempItem(bool ok)
		{
			foreach (var rend in item.renderers) {
				foreach (var material in rend.materials) {
					Color color = material.GetColor ("_TintColor");
					color.r = isOK ? 0 : 1;
					color.g = isOK ? 1 : 0;
					material.SetColor ("_TintColor", color);
				}
			
			}
		}

		TempBuildingItem CreateTempBuilding(ITEM_BUILDING _building)
		{
			// The hlModel prefab must carry a TempBuildingItem on its root, since the result is
			// used without a null check.
			GameObject go = Instantiate (Resources.Load<GameObject> (_building.hlModel));
			TempBuildingItem tempItem = go.GetComponent<TempBuildingItem> ();
			go.name = tempItem.name;
			return tempItem;
		}

		public void Cancel()
		{
			// Does nothing when no preview exists, so it can be called repeatedly.
			if (item != null) {
				Destroy (item.gameObject);
				item = null;
			}

		}
		/// <summary>
		/// Acts only if the last check passed; the new piece takes the preview's position and
		/// rotation, so UpdateBuilding must have run first.
		/// </summary>
		public void OK()
		{
			if (isOK) {
				GameObject go = Instantiate (Resources.Load<GameObject> (building.model), item.transform.position, item.transform.rotation);
				switch (building.bType) {
					case ITEM.BuildingTYPE.Bonfire:
						{
							bonfires.Add (go.transform);
						}
						break;
					case ITEM.BuildingTYPE.Foundation :


						{
							floors.Add (go.transform);
						}
						break;
					case ITEM.BuildingTYPE.Wall :


						{
							walls.Add (go.transform);
						}
						break;
					case ITEM.BuildingTYPE.WallWithWindow :


						{
							wallWindows.Add (go.transform);
						}
						break;
					case ITEM.BuildingTYPE.WallWithDoor :


						{
							wallDoors.Add (go.transform);
						}
						break;
					case ITEM.BuildingTYPE.Roof :


						{
							roofs.Add (go.transform);
						}
						break;
					case ITEM.BuildingTYPE.Door :


						{
							doors.Add (go.transform);
						}
						break;
					case ITEM.BuildingTYPE.Garden :
						{
							// The garden gets its Garden component at spawn time and starts as a
							// pumpkin plot.
							Garden garden = go.AddComponent<Garden> ();
							gardens.Add (garden);
							garden.Type = Garden.PlantType.Pumpkin;
						}
						break;
					case ITEM.BuildingTYPE.Furnace:
						{
							furnaces.Add (go.transform);
						}
						break;
				}
				Destroy (item.gameObject);
				item = null;
				// A stack of 3 drops to 2 and the button label shows 2; at 1 the item leaves the
				// inventory and building mode ends.
				if (building.count > 1) {
					building.count--;
					Game.Instance.gameUI.buildButtonCountText.text = building.count.ToString ();
				} else {
					inventory.items.Remove (building);
					PlayerController.Instance.CancelBuilding ();
				}


			}
		}

	


		/// <summary>
		/// Casts through the screen point at half width and 30% height, up to 4 units. Valid when
		/// the surface is under 45° from horizontal and either it is terrain with no building
		/// collider within radius 1, or it is a Floor-tagged building.
		/// </summary>
		bool BuilgingBonfire()
        {
			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.3f, 0));
			bool isHit = Physics.Raycast (ray, out hit, 4f, layerMask);
			if (item == null) {
				item = CreateTempBuilding (building);
			}
			bool result = false;
			if (isHit) {

				float angle = Vector3.Angle (hit.normal, Vector3.up);

				Collider[] col = Physics.OverlapSphere (hit.point, 1f, 1 << buildingsLayer);
				result = (angle < 45f) && (((hit.collider.gameObject.layer == terrainLayer) && col.Length < 1) || (hit.collider.gameObject.layer == buildingsLayer && hit.collider.gameObject.tag == "Floor"));
				item.transform.position = hit.point;
				temp.position = hit.point;
				// LookAt needs an up hint not parallel to the normal: on gentle slopes the normal
				// is near vertical, so Vector3.right is used; on steep faces Vector3.up is used.
				temp.LookAt (hit.point + hit.normal, ((angle > 45f) && (angle < 135f)) ? Vector3.up : Vector3.right);
				item.transform.rotation = temp.rotation;
				// Turns the preview so its up axis, rather than its forward axis, follows the
				// surface normal.
				item.transform.Rotate (new Vector3 (90, 0, 0));
			} else {
				// On a miss the preview floats 4 units along the ray and the result stays false.
				item.transform.position = ray.origin + ray.direction * 4f;
			}
			return result;
		}

		/// <summary>
		/// Casts at 40% screen height, up to 6 units. It snaps to a neighbouring floor when one is
		/// found; otherwise it places freely on sufficiently level terrain.
		/// </summary>
		bool BuildingFloor()
		{

			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.4f, 0));
			bool isHit = Physics.Raycast (ray, out hit, 6f, layerMask);
			if (item == null) {
				item = CreateTempBuilding (building);
			}
			bool result = false;
			if (isHit) {
				result = true;
				item.transform.position = hit.point;
				item.transform.rotation = PlayerController.Instance.transform.rotation ;
				// Only terrain or a Floor-tagged building is accepted; every later return false
				// overrides the true set above.
				if (hit.collider.gameObject.layer != terrainLayer) {
					if (hit.collider.gameObject.layer != buildingsLayer || hit.collider.gameObject.tag != "Floor")
						return false;
				}
				GameObject go = null;
				// Anchor is the floor hit directly; otherwise it is the Floor-tagged collider
				// within 4 units whose object origin lies nearest the hit point.
				if ((hit.collider.gameObject.layer == buildingsLayer && hit.collider.gameObject.tag == "Floor")) {
					go = hit.collider.gameObject;
				} else {
					Collider[] col = Physics.OverlapSphere (item.transform.position, 4f, 1 << buildingsLayer);
			
					foreach (var c in col) {
						if (c.gameObject.tag == "Floor") {
							if (go != null) {
								if (Vector3.Distance (hit.point, c.gameObject.transform.position) <
								    Vector3.Distance (hit.point, go.transform.position)) {
									go = c.gameObject;
								}
							} else {
								go = c.gameObject;
							}
						}
					}
				}

				if (go != null) {
			
					Vector3 localPoint = go.transform.InverseTransformPoint (hit.point);
					// Accepts only points near the anchor's own level: a hit at local y -1.0 or
					// 0.3 is rejected, one at -0.5 passes.
					if (localPoint.y < -0.8f || localPoint.y > 0.2f)
						return false;
					// The side index chooses which neighbouring slot to use; an occupied slot
					// rejects the placement before the preview is moved.
					int localSide = Buildings.FloorSideOfLocalPoint (localPoint);

					if (Buildings.CheckOtherFloorOrBuildingsForFloor (localSide, go.transform, 1 << buildingsLayer))
						return false;
			
					item.transform.position = Buildings.PointOfFloorSide (localSide, go.transform);
					item.transform.rotation = go.transform.rotation;
			
					// Five downward probes: the centre from local height 1 over 3 units, and four
					// corners at ±1.4 from height 0.19 over 2.19 units. Each must hit terrain, so
					// a snapped floor cannot hang over empty space or sit on another building.
					Ray probeRay = new Ray (item.transform.TransformPoint (1.4f, 1, 1.4f), Vector3.down);
					RaycastHit probeHit = new RaycastHit ();
					for (int i = 0; i < 5; i++) {
						if (i == 0) {
							probeRay = new Ray (item.transform.TransformPoint (0, 1, 0), Vector3.down);
						}
						if (i == 1) {
							probeRay = new Ray (item.transform.TransformPoint (1.4f, 0.19f, 1.4f), Vector3.down);
						}
						if (i == 2) {
							probeRay = new Ray (item.transform.TransformPoint (1.4f, 0.19f, -1.4f), Vector3.down);
						}
						if (i == 3) {
							probeRay = new Ray (item.transform.TransformPoint (-1.4f, 0.19f, 1.4f), Vector3.down);
						}
						if (i == 4) {
							probeRay = new Ray (item.transform.TransformPoint (-1.4f, 0.19f, -1.4f), Vector3.down);
						}
						if (Physics.Raycast (probeRay, out probeHit, (i == 0 ? 3 : 2.19f), layerMask)) {
					
							if (probeHit.collider.gameObject.layer != terrainLayer) {
								return false;
							}
						} else {
							return false;
						}
					}




				} else {
			
					// Free placement probes four corners from local height 1 over 6 units; i = 0,
					// 1, 2, 3 map to (1.4, 1.4), (-1.4, 1.4), (-1.4, -1.4), (1.4, -1.4). Any miss
					// or non-terrain hit rejects.
					Vector3[] posGround = new Vector3[4];
					Ray probeRay = new Ray (item.transform.TransformPoint (1.4f, 1, 1.4f), Vector3.down);
					RaycastHit probeHit = new RaycastHit ();

					for (int i = 0; i < 4; i++) {
						probeRay = new Ray (item.transform.TransformPoint (i < 1 || i > 2 ? 1.4f : -1.4f, 1, i > 1 ? -1.4f : 1.4f), Vector3.down);
						if (Physics.Raycast (probeRay, out probeHit, 6f, layerMask)) {
							if (probeHit.collider.gameObject.layer == terrainLayer) {
								posGround [i] = probeHit.point;
							} else {
								return false;
							}

						} else {
							return false;
						}
					}
					float maxY = posGround [0].y;
					float minY = posGround [0].y;
					foreach (Vector3 pos in posGround) {
						if (maxY < pos.y) {
							maxY = pos.y;
						}
						if (minY > pos.y) {
							minY = pos.y;
						}
					}

					// Ground heights 10.0, 10.5, 10.9 and 11.2 span 1.2, which passes, so the
					// floor sits at 11.3; a span of 1.4 or more rejects.
					if (maxY - minY < 1.4f) {
						Vector3 posi = item.transform.position;
						posi.y = maxY + 0.1f;
						item.transform.position = posi;
					} else {
						return false;
					}
				}
			} else {
				item.transform.position = ray.origin + ray.direction * 6f;
				item.transform.rotation = PlayerController.Instance.transform.rotation;
			}
			return result;
		}

		/// <summary>
		/// Casts at 30% height, up to 6 units, and must hit a Floor. The side of that floor under
		/// the hit sets the wall's rotation and slot.
		/// </summary>
		bool BuildingWall()
		{

			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.3f, 0));
			bool isHit = Physics.Raycast (ray, out hit, 6f, layerMask);
			if (item == null) {
				item = CreateTempBuilding (building);
			}
			bool result = false;
			if (isHit) {
				result = true;
				item.transform.position = hit.point;
				item.transform.rotation = PlayerController.Instance.transform.rotation ;
				if (hit.collider.gameObject.layer != buildingsLayer || hit.collider.gameObject.tag != "Floor")
					return false;
				GameObject go = hit.collider.gameObject;
				Vector3 localPoint = go.transform.InverseTransformPoint (hit.point);
				int localSide = Buildings.FloorSideOfLocalPoint (localPoint);
				item.transform.rotation = go.transform.rotation;
				item.transform.Rotate (0, Buildings.WallRotationAngleOfFloorSide (localSide, go.transform), 0);

				// Any building collider within 0.15 of the slot's check point means a wall already
				// stands there; the preview keeps its snapped rotation but stays at the hit point.
				Collider[] col = Physics.OverlapSphere (Buildings.CheckingWallPointOfFloorSide (localSide, go.transform), 0.15f, 1 << buildingsLayer);
				if (col.Length > 0) {
					return false;
				}

				item.transform.position = Buildings.WallPointOfFloorSide (localSide, go.transform);
			} else {
				item.transform.position = ray.origin + ray.direction * 6f;
				item.transform.rotation = PlayerController.Instance.transform.rotation;
			}
			return result;
		}

		/// <summary>
		/// Casts at 40% height, up to 6 units. It accepts a Wall, Window or DoorWay, placing the
		/// roof on top of it, or an existing Roof, extending it sideways.
		/// </summary>
		bool BuildingRoof()
		{

			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.4f, 0));
			bool isHit = Physics.Raycast (ray, out hit, 6f, layerMask);
			if (item == null) {
				item = CreateTempBuilding (building);
			}
			bool result = false;
			if (isHit) {
				result = true;
				item.transform.position = hit.point;
				item.transform.rotation = PlayerController.Instance.transform.rotation ;
				if (hit.collider.gameObject.layer != buildingsLayer || (hit.collider.gameObject.tag != "Wall" &&
				    hit.collider.gameObject.tag != "Window" && hit.collider.gameObject.tag != "DoorWay" && hit.collider.gameObject.tag != "Roof"))
					return false;

				if (hit.collider.gameObject.tag == "Wall" || hit.collider.gameObject.tag == "Window" || hit.collider.gameObject.tag == "DoorWay") {
					GameObject go = hit.collider.gameObject;
					item.transform.rotation = go.transform.rotation;
					// Rejects when any building collider lies within 0.15 of the roof point above
					// the wall.
					Collider[] col = Physics.OverlapSphere (Buildings.RoofPointOfWall (go.transform), 0.15f, 1 << buildingsLayer);
					if (col.Length > 0) {
						return false;
					}

					item.transform.position = Buildings.RoofPointOfWall (go.transform);
				}else if (hit.collider.gameObject.tag == "Roof") {
					GameObject go = hit.collider.gameObject;
					item.transform.rotation = go.transform.rotation;

					Vector3 localPoint = go.transform.InverseTransformPoint (hit.point);
					int localSide = Buildings.RoofSideOfLocalPoint (localPoint);

					if (Buildings.CheckOtherRoofOrBuildingsForRoof (localSide, go.transform, 1 << buildingsLayer))
						return false;

					item.transform.position = Buildings.PointOfRoofSide (localSide, go.transform);

					// An extended roof needs support: at least one collider near the floor point
					// below it, and the first one returned must be tagged Floor.
					Collider[] col = Physics.OverlapSphere (Buildings.FloorPointForRoof (item.transform), 0.15f, 1 << buildingsLayer);
					if (col.Length < 1 || col[0].gameObject.tag != "Floor") {
						return false;
					}
				}

			
			} else {
				item.transform.position = ray.origin + ray.direction * 6f;
				item.transform.rotation = PlayerController.Instance.transform.rotation;
			}
			return result;
		}

		/// <summary>
		/// Casts at 30% height, up to 6 units. A door goes into a DoorWay, either hit directly or
		/// found in the wall slot of the floor side that was hit.
		/// </summary>
		bool BuildingDoor()
		{

			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.3f, 0));
			bool isHit = Physics.Raycast (ray, out hit, 6f, layerMask);
			if (item == null) {
				item = CreateTempBuilding (building);
			}
			bool result = false;
			if (isHit) {
				result = true;
				item.transform.position = hit.point;
				item.transform.rotation = PlayerController.Instance.transform.rotation ;
				if (hit.collider.gameObject.layer != buildingsLayer || (hit.collider.gameObject.tag != "Floor" &&
				    hit.collider.gameObject.tag != "DoorWay"))
					return false;
				GameObject go = hit.collider.gameObject.tag == "DoorWay" ? hit.collider.gameObject : null;
				if (hit.collider.gameObject.tag == "Floor") {
					GameObject floor = hit.collider.gameObject;
					Vector3 localPoint = floor.transform.InverseTransformPoint (hit.point);
					int localSide = Buildings.FloorSideOfLocalPoint (localPoint);
					item.transform.rotation = floor.transform.rotation;
					item.transform.Rotate (0, Buildings.WallRotationAngleOfFloorSide (localSide, floor.transform), 0);
					Collider[] col = Physics.OverlapSphere (Buildings.CheckingWallPointOfFloorSide (localSide, floor.transform), 0.15f, 1 << buildingsLayer);
					if (col.Length < 0) {
						return false;
					}
					// Every collider in the wall slot must be a DoorWay; the last one becomes the
					// anchor, and an empty slot leaves it null and rejects below.
					foreach (var c in col) {
						go = c.gameObject;
						if (go.gameObject.tag != "DoorWay") {
							return false;
						}
					}

				}
				if (go == null) {

					return false;
				}
				item.transform.rotation = go.transform.rotation;


				// Checks the two door-leaf spots at local x ±0.75, height 1.5, which
				// DestroyDoorWay also searches. Any collider there other than a DoorWay, such as a
				// door already fitted, rejects.
				Collider[] cols = Physics.OverlapSphere (go.transform.TransformPoint (-0.75f, 1.5f, 0), 0.3f, 1 << buildingsLayer);
				foreach (var c in cols) {
					if (c.gameObject.tag != "DoorWay") {
						return false;
					}
				}
				cols = Physics.OverlapSphere (go.transform.TransformPoint (0.75f, 1.5f, 0), 0.3f, 1 << buildingsLayer);
				foreach (var c in cols) {
					if (c.gameObject.tag != "DoorWay") {
						return false;
					}
				}
				// The door snaps to the doorway's origin with its rotation.
				item.transform.position = go.transform.TransformPoint(0, 0, 0);
			} else {
				item.transform.position = ray.origin + ray.direction * 6f;
				item.transform.rotation = PlayerController.Instance.transform.rotation;
			}
			return result;
		}

		/// <summary>
		/// Works like BuildingFloor for Garden-tagged plots, with smaller offsets and limits;
		/// result starts true and becomes false only on a miss or an early return.
		/// </summary>
		bool BuildingGarden()
		{
			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.4f, 0));
			bool isHit = Physics.Raycast (ray, out hit, 6f, layerMask);
			bool result = true;
			if (item == null) {
				item = CreateTempBuilding (building);
			}
			if (isHit) {
				item.transform.position = hit.point;
				item.transform.rotation = PlayerController.Instance.transform.rotation;
				if (hit.collider.gameObject.layer != terrainLayer) {
					if (hit.collider.gameObject.layer != buildingsLayer || hit.collider.gameObject.tag != "Garden")
						return false;
				}
				GameObject go = null;
				if ((hit.collider.gameObject.layer == buildingsLayer && hit.collider.gameObject.tag == "Garden")) {
					go = hit.collider.gameObject;
				} else {
					Collider[] col = Physics.OverlapSphere (item.transform.position, 4f, 1 << buildingsLayer);

					foreach (var c in col) {
						if (c.gameObject.tag == "Garden") {
							if (go != null) {
								if (Vector3.Distance (hit.point, c.gameObject.transform.position) <
									Vector3.Distance (hit.point, go.transform.position)) {
									go = c.gameObject;
								}
							} else {
								go = c.gameObject;
							}
						}
					}
				}

				if (go != null) {

					Vector3 localPoint = go.transform.InverseTransformPoint (hit.point);
					// Local height window is -0.6 to 0.2 relative to the anchor plot.
					if (localPoint.y < -0.6f || localPoint.y > 0.2f) 
						return false;			
					int localSide = Buildings.GardenSideOfLocalPoint (localPoint);

					if (Buildings.CheckOtherGardenOrBuildingsForGarden (localSide, go.transform, 1 << buildingsLayer))
						return false;

					item.transform.position = Buildings.PointOfGardenSide (localSide, go.transform);
					item.transform.rotation = go.transform.rotation;

					Ray probeRay = new Ray (item.transform.TransformPoint (0.95f, 1, 0.95f), Vector3.down);
					RaycastHit probeHit = new RaycastHit ();
					// All five probes start at local height 1 and reach 2 units down; each must
					// hit terrain.
					for (int i = 0; i < 5; i++) {
						if (i == 0) {
							probeRay = new Ray (item.transform.TransformPoint (0, 1, 0), Vector3.down);
						}
						if (i == 1) {
							probeRay = new Ray (item.transform.TransformPoint (0.95f, 1, 0.95f), Vector3.down);
						}
						if (i == 2) {
							probeRay = new Ray (item.transform.TransformPoint (0.95f, 1, -0.95f), Vector3.down);
						}
						if (i == 3) {
							probeRay = new Ray (item.transform.TransformPoint (-0.95f, 1, 0.95f), Vector3.down);
						}
						if (i == 4) {
							probeRay = new Ray (item.transform.TransformPoint (-0.95f, 1, -0.95f), Vector3.down);
						}
						if (Physics.Raycast (probeRay, out probeHit, 2f, layerMask)) {

							if (probeHit.collider.gameObject.layer != terrainLayer) {
								return false;
							}
						} else {
							return false;
						}
					}




				} else {
				
					Vector3[] posGround = new Vector3[4];
					Ray probeRay = new Ray (item.transform.TransformPoint (0.95f, 1, 0.95f), Vector3.down);
					RaycastHit probeHit = new RaycastHit ();

					for (int i = 0; i < 4; i++) {
						// Corners at ±0.95 in the same order as the floor probes: (0.95, 0.95),
						// (-0.95, 0.95), (-0.95, -0.95), (0.95, -0.95).
						probeRay = new Ray (item.transform.TransformPoint (i < 1 || i > 2 ? 0.95f : -0.95f, 1, i > 1 ? -0.95f : 0.95f), Vector3.down);
						if (Physics.Raycast (probeRay, out probeHit, 2f, layerMask)) {
							if (probeHit.collider.gameObject.layer == terrainLayer) {
								posGround [i] = probeHit.point;
							} else {
								return false;
							}

						} else {
							return false;
						}
					}
					float maxY = posGround [0].y;
					float minY = posGround [0].y;
					foreach (Vector3 pos in posGround) {
						if (maxY < pos.y) {
							maxY = pos.y;
						}
						if (minY > pos.y) {
							minY = pos.y;
						}
					}

					// Heights 5.0, 5.3, 5.6 and 5.7 span 0.7, which passes, and the plot sits at
					// 5.7 with no added offset; a span of 0.8 or more rejects.
					if (maxY - minY < 0.8f) {
						Vector3 posi = item.transform.position;
						posi.y = maxY;
						item.transform.position = posi;
					} else {
						return false;
					}
				}
			} else {
				result = false;
				item.transform.position = ray.origin + ray.direction * 6f;
				item.transform.rotation = PlayerController.Instance.transform.rotation;
			}
			return result;
		}

		/// <summary>
		/// Casts at 30% height, up to 4 units. Valid when the slope is under 30° and either the
		/// spot is terrain with no building collider within 1.5, or it is a Floor.
		/// </summary>
		bool BuilgingFurnace()
		{
			RaycastHit hit = new RaycastHit ();
			Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width * 0.5f, Screen.height * 0.3f, 0));
			bool isHit = Physics.Raycast (ray, out hit, 4f, layerMask);
			if (item == null) {
				item = CreateTempBuilding (building);
			}
			bool result = false;
			if (isHit) {

				float angle = Vector3.Angle (hit.normal, Vector3.up);

				Collider[] col = Physics.OverlapSphere (hit.point, 1.5f, 1 << buildingsLayer);
				result = (angle < 30f) && (((hit.collider.gameObject.layer == terrainLayer) && col.Length < 1) || (hit.collider.gameObject.layer == buildingsLayer && hit.collider.gameObject.tag == "Floor"));
				item.transform.position = hit.point;
				item.transform.rotation = PlayerController.Instance.transform.rotation;
				// The preview is turned 180° about Y from the player's facing, both on a hit and
				// on a miss.
				item.transform.Rotate (new Vector3 (0, 180, 0));
			} else {
				item.transform.position = ray.origin + ray.direction * 4f;
				item.transform.rotation = PlayerController.Instance.transform.rotation;
				item.transform.Rotate (new Vector3 (0, 180, 0));
			}
			return result;
		}

		/// <summary>
		/// Dispatches on tag: a Window goes to wallWindows, a DoorWay and a Floor cascade through
		/// helpers, and an unmatched tag does nothing.
		/// </summary>
		public void DestroyBuilding(GameObject building)
		{
			switch (building.tag) {
				case "Bonfire":
					{
						bonfires.Remove (building.transform);
						Destroy (building);
					}
					break;
				case "Wall" :
					
					{
						walls.Remove (building.transform);
						Destroy (building);
					}
					break;
				case "Window" :
					
					{
						wallWindows.Remove (building.transform);
						Destroy (building);
					}
					break;
				case "DoorWay" :
					
					{
						DestroyDoorWay (building);
					}
					break;
				case "Roof" :
					
					{
						roofs.Remove (building.transform);
						Destroy (building);
					}
					break;
				case "Floor" :

					{
						DestroyFloor (building);
					}
					break;
				case "Garden" :
					{
						Garden garden = building.GetComponent<Garden> ();
						// A garden is removed from the list only when it has a Garden component,
						// but it is destroyed either way.
						if (garden != null) {
							gardens.Remove (garden);
						}
						Destroy (building);
					}
					break;
				case "Door":
					{
						// When the collider belongs to a child, the parent is what OK spawned and
						// registered, so the whole parent is removed and destroyed.
						if (building.transform.parent != null) {
							doors.Remove (building.transform.parent);
							Destroy (building.transform.parent.gameObject);
						} else {
							doors.Remove (building.transform);
							Destroy (building);
						}
					}
					break;
				case "Furnace" :
					{
						furnaces.Remove (building.transform);
						Destroy (building);
					}
					break;
			}
		}

		void DestroyFloor(GameObject building)
		{
			floors.Remove (building.transform);
			// Removing a floor also removes, recursively through DestroyBuilding, every structure
			// whose origin lies within 1.5 of its centre horizontally, from 1.5 below to 5 above it.
			// Walls, roofs and further floors standing on it go with it.
			Collider[] col = Physics.OverlapSphere (building.transform.position, 6f, 1 << buildingsLayer);

			foreach (var c in col) {
				// Skipping the floor itself stops it from dispatching straight back into
				// DestroyFloor.
				if (c.gameObject == building)
					continue;
				// Tested in the floor's local frame: an object at local (1.4, 2, 0) is removed,
				// while one at (0, 5.5, 0) or (1.6, 0, 0) stays.
				Vector3 localpoint = building.transform.InverseTransformPoint (c.transform.position);
				bool isInGround = Mathf.Abs(localpoint.x) < 1.5f && Mathf.Abs(localpoint.z) < 1.5f && localpoint.y < 5f && localpoint.y > -1.5f;
				if (isInGround) {
					DestroyBuilding (c.gameObject);
				}
			}
			Destroy (building);
		}

		void DestroyDoorWay(GameObject building)
		{
			wallDoors.Remove (building.transform);
			// Doors from both spheres are gathered first, and Contains skips duplicates, so a door
			// reached by both spheres is destroyed only once.
			List<Transform> doorsDestroy = new List<Transform> ();
			Collider[] col = Physics.OverlapSphere (building.transform.TransformPoint (-0.75f, 1.5f, 0), 0.3f, 1 << buildingsLayer);

			foreach (var c in col) {
				if (c.gameObject.tag == "Door" && !doorsDestroy.Contains(c.transform)) {
					doorsDestroy.Add (c.transform);
				}
			}
			col = Physics.OverlapSphere (building.transform.TransformPoint (0.75f, 1.5f, 0), 0.3f, 1 << buildingsLayer);
			foreach (var c in col) {
				if (c.gameObject.tag == "Door" && !doorsDestroy.Contains(c.transform)) {
					doorsDestroy.Add (c.transform);
				}
			}
			foreach (var d in doorsDestroy) {
				// DestroyBuilding handles each door, including removing its parent when the
				// collider sits on a child.
				DestroyBuilding (d.gameObject);

			}
			Destroy (building);
		}


	}
}
