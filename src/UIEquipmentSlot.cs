/*
 * Connects a UI item slot to one slot of an InvEquipment: the item shown is read from it, and
 * swaps go through its Replace.
 */
using UnityEngine;

/// <summary>
/// This script binds inventory equipment slots to an InvEquipment slots.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	// Item that this slot belongs to
	protected override InvGameItem observedItem
	{
		get
		{
			return (equipment != null) ? equipment.GetItem(slot) : null;
		}
	}

	// Try to equip the specified item
	protected override InvGameItem Replace (InvGameItem item)
	{
		// With no equipment set, the offered item is handed back as not taken.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
