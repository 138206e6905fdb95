/*
 * Weapon item holding kind, durability, broken flag, model name and three damage values; Clone
 * copies the base and all weapon fields into a new ITEM_WEAPON, so changing a copy's durability
 * leaves the source item untouched.
 */
using UnityEngine;

public class ITEM_WEAPON : ITEM
{
	public WeaponTYPE wType;
	public int maxDurability;
	public float durability;
	public int damage;
	public int treeDamage;
	public int stoneDamage;
	public string model;
	public bool broken;

    public override ITEM Clone()
    {
        return new ITEM_WEAPON {
            ID = this.ID, num = this.num, name = this.name, picture = this.picture, type = this.type, count = this.count, wType = this.wType,
            maxDurability = this.maxDurability, durability = this.durability, damage = this.damage, treeDamage = this.treeDamage, stoneDamage = this.stoneDamage,
            model = this.model, broken = this.broken
        };
    }
}
