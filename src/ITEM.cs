/*
 * Base inventory item with category enums and common fields; subclasses add type-specific fields
 * and override Clone so that a copy keeps its runtime type.
 */
using UnityEngine;
using System;

public class ITEM : IComparable<ITEM>, IEquatable<ITEM>
{
	public enum ITEM_TYPE
	{
		Resource, Food, Weapon, Armour, Ammo, Building, Other
	}

	public enum WeaponTYPE
	{
		Hands, Dagger,

		OneHandAxe, TwoHandAxe,

		OneHandHammer, TwoHandHammer,

		Spear,

		Bow, Crossbow
	}

	public enum ArmourTYPE
	{
		Feet, Legs, Body, Head, Hands
	}

	public enum AmmoTYPE
	{
		Arrow, Bolt
	}

	public enum BuildingTYPE
	{
		Foundation, Wall, WallWithWindow, WallWithDoor, Roof, Door, Bonfire, Garden, Furnace
	}

	public int ID;
	public int num;
	public string name;
	public string picture;
	public ITEM_TYPE type;
    public int count;

    /// <summary>
    /// Orders by num only; a null other counts as smaller, so this item sorts after it.
    /// </summary>
    public int CompareTo(ITEM other)
    {
        if (other == null)
        {
            return 1;
        }

        return this.num.CompareTo(other.num);
    }

    /// <summary>
    /// Equality likewise looks only at num, so two items with different counts or IDs but equal num
    /// are equal.
    /// </summary>
    public bool Equals(ITEM other)
    {
        if (other == null)
        {
            return false;
        }

        return this.num.Equals(other.num);
    }

    public virtual ITEM Clone()
    {
        return new ITEM { ID = this.ID, num = this.num, name = this.name, picture = this.picture, type = this.type, count = this.count };
    }
}
