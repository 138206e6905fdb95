/*
 * Torch item tracking a current and maximum time, both starting at 10; Clone copies them along
 * with the base fields.
 */
using UnityEngine;

public class ITEM_TORCH : ITEM
{
	public float maxTime = 10;
	public float time = 10;

    public override ITEM Clone()
    {
        return new ITEM_TORCH
        {
            ID = this.ID, num = this.num, name = this.name, picture = this.picture, type = this.type, count = this.count, maxTime = this.maxTime,
            time = this.time
        };
    }
}
