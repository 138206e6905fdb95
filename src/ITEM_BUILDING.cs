/*
 * Building item holding a piece kind plus two model names; Clone returns a new ITEM_BUILDING with
 * base and these fields copied.
 */
using UnityEngine;

public class ITEM_BUILDING : ITEM
{
	public BuildingTYPE bType;
	public string model;
	public string hlModel;

    public override ITEM Clone()
    {
        return new ITEM_BUILDING
        {
            ID = this.ID, num = this.num, name = this.name, picture = this.picture, type = this.type, count = this.count, bType = this.bType,
            model = this.model, hlModel = this.hlModel
        };
    }
}
