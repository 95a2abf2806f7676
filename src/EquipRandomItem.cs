/*
 * On click, builds an item from a random entry in the first database's item list, using the list
 * index as its ID, gives it a random quality and level, and equips it on the assigned equipment;
 * it does nothing when there is no equipment or no items.
 */
using UnityEngine;

/// <summary>
/// Demo script that equips a random item.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		var dbs = InvDatabase.list;

		var baseItems = dbs[0].items;
		if (baseItems.Count == 0) return;

		var itemTypes = 12;
		var id = Random.Range(0, baseItems.Count);
		var baseItem = baseItems[id];
		var item = new InvGameItem(id, baseItem);
		item.quality = (InvGameItem.Quality)Random.Range(0, itemTypes);
		item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
		equipment.Equip(item);
	}
}
