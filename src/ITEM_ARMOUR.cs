/*
 * Armour item with slot kind, durability values, protection value and a broken flag; Clone copies
 * base and armour fields into a fresh ITEM_ARMOUR.
 */
using UnityEngine;

public class ITEM_ARMOUR : ITEM
{
	public ArmourTYPE armType;
	public int maxDurability;
	public float durability;
	public int armour;
	public bool broken;

    public override ITEM Clone()
    {
        return new ITEM_ARMOUR {
            ID = this.ID, num = this.num, name = this.name, picture = this.picture, type = this.type, count = this.count, armType = this.armType,
            maxDurability = this.maxDurability, durability = this.durability, armour = this.armour, broken = this.broken
        };
    }
}
