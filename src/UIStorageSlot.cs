/*
 * Connects a UI item slot to one numbered slot of a UIItemStorage, both when reading and when
 * replacing the item there.
 */
using UnityEngine;

/// <summary>
/// This script binds inventory slots to ItemStorage slots.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public UIItemStorage storage;
	public int slot = 0;

	// Item that this slot belongs to
	protected override InvGameItem observedItem
	{
		get
		{
			return (storage != null) ? storage.GetItem(slot) : null;
		}
	}

	// Try to store the specified item
	protected override InvGameItem Replace (InvGameItem item)
	{
		// With no storage set, the item is returned as not taken.
		return (storage != null) ? storage.Replace(slot, item) : item;
	}
}
