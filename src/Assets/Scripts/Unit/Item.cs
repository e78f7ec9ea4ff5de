/*
 * Holds an item's ID, its ItemData and a Magic; setup sets only the first two.
 */
using System;

[Serializable]
public class Item
{
	/* Variables */
	public EItemID id;
	public ItemData data;
	public Magic magic;
	/* Functions */
	public void setup(EItemID _id, ref ItemData _data)
	{
		id = _id;
		data = _data;
	}
}
