/*
 * Food item with HP and SP values; Clone returns a new ITEM_FOOD copying these and the base
 * fields.
 */
using UnityEngine;

public class ITEM_FOOD : ITEM
{
	public int HP;
	public int SP;

    public override ITEM Clone()
    {
        return new ITEM_FOOD {
            ID = this.ID, num = this.num, name = this.name, picture = this.picture, type = this.type, count = this.count,
            HP = this.HP, SP = this.SP
        };
    }
}
