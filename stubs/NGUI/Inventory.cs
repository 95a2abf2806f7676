// Small working replacement for NGUI's inventory example classes, written from the way EquipItems,
// EquipRandomItem, UIEquipmentSlot, UIStorageSlot and InvAttachmentPoint call them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket }
	public int id16;
	public string name = "";
	public Slot slot;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
	/// <summary>The prefab attached to the wearer when the item is equipped.</summary>
	public GameObject attachment;
}

[Serializable]
public class InvGameItem
{
	/// <summary>Twelve grades.</summary>
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }
	public int id;
	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;
	public InvBaseItem baseItem;
	InvGameItem() { }
	public InvGameItem(int id, InvBaseItem baseItem) { this.id = id; this.baseItem = baseItem; }
	public string name { get { return baseItem != null ? quality + " " + baseItem.name : ""; } }
}

public class InvDatabase : MonoBehaviour
{
	static readonly List<InvDatabase> live = new List<InvDatabase>();
	public List<InvBaseItem> items = new List<InvBaseItem>();
	/// <summary>The databases in the scene.</summary>
	public static InvDatabase[] list { get { return live.ToArray(); } }
	void OnEnable() { live.Add(this); }
	void OnDisable() { live.Remove(this); }
	public static InvBaseItem FindByID(int id)
	{
		return live.SelectMany(d => d.items).FirstOrDefault(i => i.id16 == id);
	}
}

public class InvEquipment : MonoBehaviour
{
	readonly Dictionary<InvBaseItem.Slot, InvGameItem> items = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	public InvGameItem Equip(InvGameItem item)
	{
		return item != null && item.baseItem != null ? Replace(item.baseItem.slot, item) : item;
	}

	/// <summary>Puts the item in the slot, attaches its prefab at that slot's attachment points, and
	/// gives back what the slot held. An item that does not fit the slot is given back.</summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (item != null && item.baseItem.slot != slot) return item;
		InvGameItem previous = GetItem(slot);
		items[slot] = item;
		// The attachment points are the project's InvAttachmentPoint behaviours, found by name.
		foreach (MonoBehaviour point in GetComponentsInChildren<MonoBehaviour>(true))
			if (point.GetType().Name == "InvAttachmentPoint" && (InvBaseItem.Slot)point.GetType().GetField("slot").GetValue(point) == slot)
				Engine.Call(point, "Attach", item != null ? item.baseItem.attachment : null);
		return previous;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		InvGameItem item;
		return items.TryGetValue(slot, out item) ? item : null;
	}
}

public class UIItemStorage : MonoBehaviour
{
	public int maxItemCount = 8;
	readonly Dictionary<int, InvGameItem> items = new Dictionary<int, InvGameItem>();
	public InvGameItem GetItem(int slot) { InvGameItem item; return items.TryGetValue(slot, out item) ? item : null; }
	public InvGameItem Replace(int slot, InvGameItem item)
	{
		if (slot < 0 || slot >= maxItemCount) return item;
		InvGameItem previous = GetItem(slot);
		items[slot] = item;
		return previous;
	}
}

/// <summary>A slot that shows its item's name, and swaps the item in hand with its own on a click.</summary>
public abstract class UIItemSlot : MonoBehaviour
{
	public static InvGameItem held;
	public UILabel label;
	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);
	void OnClick() { held = Replace(held); }
	void Update()
	{
		InvGameItem item = observedItem;
		if (label != null) label.text = item != null ? item.name : "";
	}
}
