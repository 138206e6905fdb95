using UnityEngine;

namespace Survival
{
	/// <summary>
	/// Placement geometry for Building: the sides of floor, roof and garden pieces, the snap points
	/// on those sides and the checks for what already stands there.
	/// </summary>
	public static class Buildings
	{
		// Sides: side s (0..3) is the direction (sin(90s), 0, cos(90s)) in the piece's local space:
		// 0 = +z, 1 = +x, 2 = -z, 3 = -x. A local point is on the side of whichever of x and z is
		// larger in absolute value, with that coordinate's sign.
		// Floor (tag "Floor"): root at the centre of its top, a 3 x 0.5 x 3 box centred 0.25 below
		// the root. Neighbouring floors are 3 apart.
		// Walls (tags "Wall", "Window", "DoorWay"): root at the bottom centre, 3 wide (local x),
		// 3 tall, 0.2 thick (local z), local +z pointing away from the floor centre; a wall stands
		// 1.4 from the floor centre, just inside the floor's edge. A doorway's opening is 1.5 wide
		// and 2.4 tall.
		// Door (tag "Door"): at the doorway's root with its rotation, the leaf spanning local x
		// -0.75..0.75 and 0..2.4 high.
		// Roof (tag "Roof"): root at its centre, a 3 x 0.2 x 3 box, on the wall tops over the floor
		// centre (3 above the floor's top). Neighbouring roofs are 3 apart.
		// Garden (tag "Garden"): root at the centre of its top, a 1.9 x 0.2 x 1.9 box. Neighbouring
		// gardens are 2 apart.

		const float floorStep = 3f;
		const float wallInset = 1.4f;
		const float wallHeight = 3f;
		const float gardenStep = 2f;
		// Radius of the sphere that finds a piece already in a neighbouring slot.
		const float slotRadius = 0.5f;

		#region Floor
		public static int FloorSideOfLocalPoint(Vector3 localPoint)
		{
			return SideOfLocalPoint(localPoint);
		}

		/// <summary>
		/// True when something of layerMask fills the floor slot on that side (tested at the middle
		/// of where its box would be).
		/// </summary>
		public static bool CheckOtherFloorOrBuildingsForFloor(int side, Transform floor, int layerMask)
		{
			Vector3 point = floor.TransformPoint(SideDirection(side) * floorStep + new Vector3(0f, -0.25f, 0f));
			return Physics.OverlapSphere(point, slotRadius, layerMask).Length > 0;
		}

		public static Vector3 PointOfFloorSide(int side, Transform floor)
		{
			return floor.TransformPoint(SideDirection(side) * floorStep);
		}
		#endregion

		#region Wall
		/// <summary>
		/// Turn about the floor's up axis, applied after copying the floor's rotation, that points
		/// a wall's local +z to that side.
		/// </summary>
		public static float WallRotationAngleOfFloorSide(int side, Transform floor)
		{
			return 90f * side;
		}

		/// <summary>
		/// A point high in the wall slot on that side (2.7 up, above a doorway's opening), inside
		/// the solid part of any wall kind standing there, on this floor or on the neighbour's
		/// shared edge.
		/// </summary>
		public static Vector3 CheckingWallPointOfFloorSide(int side, Transform floor)
		{
			return floor.TransformPoint(SideDirection(side) * 1.5f + new Vector3(0f, 2.7f, 0f));
		}

		public static Vector3 WallPointOfFloorSide(int side, Transform floor)
		{
			return floor.TransformPoint(SideDirection(side) * wallInset);
		}
		#endregion

		#region Roof
		/// <summary>
		/// The roof slot on top of the wall, over the centre of the floor it stands on.
		/// </summary>
		public static Vector3 RoofPointOfWall(Transform wall)
		{
			return wall.TransformPoint(0f, wallHeight, -wallInset);
		}

		public static int RoofSideOfLocalPoint(Vector3 localPoint)
		{
			return SideOfLocalPoint(localPoint);
		}

		public static bool CheckOtherRoofOrBuildingsForRoof(int side, Transform roof, int layerMask)
		{
			return Physics.OverlapSphere(PointOfRoofSide(side, roof), slotRadius, layerMask).Length > 0;
		}

		public static Vector3 PointOfRoofSide(int side, Transform roof)
		{
			return roof.TransformPoint(SideDirection(side) * floorStep);
		}

		/// <summary>
		/// A point inside the box of the floor that a roof at this place would stand over.
		/// </summary>
		public static Vector3 FloorPointForRoof(Transform roof)
		{
			return roof.TransformPoint(0f, -wallHeight - 0.25f, 0f);
		}
		#endregion

		#region Garden
		public static int GardenSideOfLocalPoint(Vector3 localPoint)
		{
			return SideOfLocalPoint(localPoint);
		}

		public static bool CheckOtherGardenOrBuildingsForGarden(int side, Transform garden, int layerMask)
		{
			return Physics.OverlapSphere(PointOfGardenSide(side, garden), slotRadius, layerMask).Length > 0;
		}

		public static Vector3 PointOfGardenSide(int side, Transform garden)
		{
			return garden.TransformPoint(SideDirection(side) * gardenStep);
		}
		#endregion

		static int SideOfLocalPoint(Vector3 localPoint)
		{
			if (Mathf.Abs(localPoint.x) > Mathf.Abs(localPoint.z))
			{
				return localPoint.x > 0f ? 1 : 3;
			}
			return localPoint.z >= 0f ? 0 : 2;
		}

		static Vector3 SideDirection(int side)
		{
			switch (side)
			{
			case 0:
				return new Vector3(0f, 0f, 1f);
			case 1:
				return new Vector3(1f, 0f, 0f);
			case 2:
				return new Vector3(0f, 0f, -1f);
			default:
				return new Vector3(-1f, 0f, 0f);
			}
		}
	}
}

namespace Buildings
{
	/// <summary>
	/// Kinds of placed structure as saves store them. Saves keep the number, so the order must not
	/// change.
	/// </summary>
	public enum BuildingType
	{
		Floor,
		Wall,
		WallWindow,
		WallDoor,
		Roof,
		Door,
		Bonfire,
		Furnace
	}
}
