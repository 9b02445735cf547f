using UnityEngine;

/// <summary>
/// The slots the player carries consumables and accessories in. An accessory in a slot gives its
/// modifier, at the accessory's level, to the player's StatController.
/// </summary>
public class ItemSlots : MonoBehaviour
{
	public StoreItem[] slots = new StoreItem[3];
	public UISprite[] slotIcons = new UISprite[0];
	public UILabel[] slotQtLabels = new UILabel[0];

	private StatModifier[] slotModifiers = new StatModifier[3];

	public void EquipConsumable(StoreItem item, int slot)
	{
		RemoveModifier(slot);
		slots[slot] = item;
		ActivateModifier(slot);
		UpdateSlotShow();
	}

	/// <summary>
	/// An item already in a slot stays there; otherwise it takes the first free slot.
	/// </summary>
	public void AutoEquipConsumable(StoreItem item)
	{
		if (FindEquippedSlot(item) >= 0) {
			UpdateSlotShow();
			return;
		}

		for (int slot = 0; slot < slots.Length; slot++) {
			if (slots[slot] == null) {
				EquipConsumable(item, slot);
				item.EquipItem(slot);
				return;
			}
		}
	}

	public void SelectConsumable(StoreItem item)
	{
		AutoEquipConsumable(item);
	}

	public int FindEquippedSlot(StoreItem item)
	{
		return System.Array.IndexOf(slots, item);
	}

	public void ActivateModifier(int slot)
	{
		StoreItem item = slots[slot];
		if (item == null || item.type != StoreItem.ItemType.Accessory) return;

		slotModifiers[slot] = item.accessoryModifier.TransformToStatModifier(item.GetItemLevel(), 0f);
		GameObject.FindWithTag("Player").GetComponent<StatController>().AddModifier(slotModifiers[slot]);
	}

	public void RemoveModifier(int slot)
	{
		if (slotModifiers[slot] == null) return;

		GameObject.FindWithTag("Player").GetComponent<StatController>().RemoveModifier(slotModifiers[slot]);
		slotModifiers[slot] = null;
	}

	public void UpdateSlotShow()
	{
		for (int slot = 0; slot < slots.Length && slot < slotIcons.Length; slot++) {
			StoreItem item = slots[slot];
			slotIcons[slot].spriteName = item == null ? string.Empty : IconDictionary.consumableID_IconsDct[item.itemID];
			slotQtLabels[slot].text = item != null && item.type == StoreItem.ItemType.Consumable ? PlayerPrefs.GetInt(item.itemQtKey, 0).ToString() : string.Empty;
		}
	}

	/// <summary>
	/// A new run shows the slots with the quantities saved now.
	/// </summary>
	public void NewGameStarted()
	{
		UpdateSlotShow();
	}
}
