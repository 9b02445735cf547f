using UnityEngine;

/// <summary>
/// The store's skill panel: its buy button, the panels it opens, and the skill slots.
/// </summary>
public class StoreSkill : MonoBehaviour
{
	public GameObject buyButton;
	public GameObject equipSkillPanel;
	public GameObject upgradeSkillPanel;
	public StoreItem[] skillSlots = new StoreItem[2];

	/// <summary>
	/// Equips the card's skill into the first free slot, or the last slot when all are taken.
	/// </summary>
	public void AutoEquipSkill(GameObject skillCard)
	{
		StoreItem item = skillCard.GetComponent<StoreItem>();
		int slot = System.Array.IndexOf(skillSlots, item);
		if (slot < 0) {
			slot = System.Array.FindIndex(skillSlots, s => s == null);
		}
		if (slot < 0) {
			slot = skillSlots.Length - 1;
			skillSlots[slot].UnEquipItem();
		}
		skillSlots[slot] = item;
		item.EquipItem(slot);
	}

	public void ShowEquipSkillPanel()
	{
		equipSkillPanel.SetActive(true);
	}

	public void ShowUpgradeSkillPanel()
	{
		upgradeSkillPanel.SetActive(true);
	}
}
