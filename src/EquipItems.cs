/*
 * On start, equips every item listed in itemIDs onto this object's InvEquipment, adding that
 * component if it is missing. Each item gets a random quality and level. The component then
 * removes itself, so this runs only once.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();
			int itemTypes = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int itemID = itemIDs[i];
				// An ID with no database entry is logged and skipped, and the other IDs still get
				// equipped.
				InvBaseItem baseItem = InvDatabase.FindByID(itemID);

				if (baseItem != null)
				{
					InvGameItem item = new InvGameItem(itemID, baseItem);
					// Random.Range with int arguments excludes the upper bound, so the quality is
					// one of 0 to 11.
					item.quality = (InvGameItem.Quality)Random.Range(0, itemTypes);
					item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
					eq.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + itemID);
			}
		}

		// We only needed to equip the items once, so we can now remove this component
		Destroy(this);
	}
}
