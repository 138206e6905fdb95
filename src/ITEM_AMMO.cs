/*
 * Ammo item adding ammo kind, damage and model name; Clone copies the base fields plus these three
 * into a new ITEM_AMMO.
 */
using UnityEngine;

public class ITEM_AMMO : ITEM
{
	public AmmoTYPE aType;
	public int damage;
	public string model;

    public override ITEM Clone()
    {
        return new ITEM_AMMO
        {
            ID = this.ID, num = this.num, name = this.name, picture = this.picture, type = this.type, count = this.count, aType = this.aType,
            damage = this.damage, model = this.model
        };
    }
}
