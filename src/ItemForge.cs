/*
 * Drives the forge panel where a store item's level is raised. Globals.ShowForge activates the
 * panel and sends Init with the item. Init keeps the item, the cost of its next level and where
 * its stat values come from, and UpdateShow fills the panel from those. The gold and gem buttons
 * run UpgradeItem, which turns the editor costs into an ItemForgeCost for that currency, asks the
 * item to upgrade and, on success or a failed roll, switches to the result view through
 * ShowFeedback. OK and the material purchase both call Init again, so the panel is rebuilt from
 * the item's new state.
 */
using System.Collections;
using UnityEngine;

public class ItemForge : MonoBehaviour {
        [HideInInspector]
        public UILabel titleLabel;
        public GameObject itemGO;
        [HideInInspector]
        public UISprite weaponSprite;
        [HideInInspector]
        public UISprite armorSprite;
        [HideInInspector]
        public UISprite accessorySprite;
        [HideInInspector]
        public UISprite accessorySpriteBorder;
        public GameObject effectsCamera;
        public ParticleSystem itemEffect;
        
        public GameObject goldButton;
        public GameObject gemButton;
        public GameObject okButton;
        
        public UILabel goldButtonValue;
        public UILabel goldButtonSuccess;
        public UILabel gemButtonValue;
        public UILabel gemButtonSuccess;
        
        public GameObject materialGO;
        [HideInInspector]
        public UISprite materialSprite;
        [HideInInspector]
        public UILabel materialLabel;
        [HideInInspector]
        public UILabel levelCurrentLabel;
        [HideInInspector]
        public UILabel levelUpgradeLabel;
        
        [HideInInspector]
        public GameObject forgeStatsGrid;
        
        /// <summary>
        /// Shared state set by Init and read by every button handler and by UpdateShow; the buttons
        /// assume Init has already run.
        /// </summary>
        public StoreItem selectedItem;
        private ItemForgeCostEditor selectedForgeCost;
        private ItemBuffs selectedItemBuffs;
        /// <summary>
        /// Only one of selectedItemBuffs and accessoryBuffs is set for each item, chosen by its
        /// type; the other keeps whatever an earlier item set.
        /// </summary>
        private StatModifierByLevel accessoryBuffs;
        
        /// <summary>
        /// Three rows, indexed from the top; Awake fills them from the grid.
        /// </summary>
        private Transform[] forgeStatsList = new Transform[Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE];
        private UISprite[] forgeStatIcon = new UISprite[Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE];
        private UILabel[] forgeCurrentStats = new UILabel[Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE];
        private UILabel[] forgeUpgradeStats = new UILabel[Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE];
        
        /// <summary>
        /// Indexed by the UPGRADE_MATERIAL value: FIRE 0, EARTH 1, WATER 2.
        /// </summary>
        public StoreItem[] materialStoreItems = new StoreItem[3];
        
        [HideInInspector]
        public UILabel materialButtonAmount;
        [HideInInspector]
        public UILabel materialButtonCost;
        [HideInInspector]
        public UISprite materialButtonCurrency;
        
        private void Awake() {
                // One row per grid child, in child order. Each child needs stat_sprite,
                // stat_current_label and stat_upgrade_label children, and UpdateShow later touches
                // all three rows, so the grid must have that many.
                for (int index = 0; index < forgeStatsGrid.transform.childCount; index++) {
                        forgeStatsList[index] = forgeStatsGrid.transform.GetChild(index);
                        forgeStatIcon[index] = forgeStatsList[index].Find("stat_sprite").GetComponent<UISprite>();
                        forgeCurrentStats[index] = forgeStatsList[index].Find("stat_current_label").GetComponent<UILabel>();
                        forgeUpgradeStats[index] = forgeStatsList[index].Find("stat_upgrade_label").GetComponent<UILabel>();
                }
        }
        
        private void Init(GameObject item) {
                Debug.Log("forge init1");
                selectedItem = item.GetComponent<StoreItem>();
                // forgeUpgradeCost is indexed by the current level, so an item at level 2 reads
                // entry 2, the cost of reaching level 3; at MAX_ITEM_LEVEL no cost is picked and
                // selectedForgeCost keeps its last value.
                if (selectedItem.itemLevel < Constants.MAX_ITEM_LEVEL) {
                        selectedForgeCost = selectedItem.forgeUpgradeCost[selectedItem.itemLevel];
                }
                Debug.Log("forge init2");
                // Weapons and armour take their per-level values from the ItemBuffs on their item
                // object; an accessory carries its one modifier itself.
                if (selectedItem.type == StoreItem.ItemType.Armor || selectedItem.type == StoreItem.ItemType.Weapon) {
                        selectedItemBuffs = selectedItem.itemObject.GetComponent<ItemBuffs>();
                } else if (selectedItem.type == StoreItem.ItemType.Accessory) {
                        accessoryBuffs = selectedItem.accessoryModifier;
                }
                UpdateShow();
                Debug.Log("forge initend");
        }
        
        private void GemButton() {
                UpgradeItem(ItemCost.CURRENCY_TYPE.GEM);
                // Sent after the attempt, so the level reported is the one the item has then.
                EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_UPGRADE, Constants.ANALYTICS_ACT_UPGRADE_GEMS, selectedItem.itemID, selectedItem.itemLevel, true);
        }
        
        private void GoldButton() {
                UpgradeItem(ItemCost.CURRENCY_TYPE.GOLD);
                EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_UPGRADE, Constants.ANALYTICS_ACT_UPGRADE_GOLD, selectedItem.itemID, selectedItem.itemLevel, true);
        }
        
        private void CancelButton() {
                // Closing leaves Time.timeScale as it is.
                effectsCamera.SetActive(false);
                gameObject.SetActive(false);
        }
        
        private void MaterialButton() {
                BuyMaterial();
        }
        
        private void OkButton() {
                // Re-running Init rebuilds the panel for the item's current level and the next
                // level's cost.
                Init(selectedItem.gameObject);
        }
        
        private void UpgradeItem(ItemCost.CURRENCY_TYPE currency) {
                // The chosen currency's price and chance are put on the item before its own
                // UpgradeItem runs.
                selectedItem.itemForgeCost = selectedForgeCost.TransformToItemForgeCost(currency);
                switch (selectedItem.UpgradeItem()) {
                // Unavailable and failed-by-charge leave the panel in its choosing state; only a
                // lost roll or a success switches to the result view.
                case UPGRADE_RETURN.UNAVAIABLE:
                        break;
                case UPGRADE_RETURN.FAILED_BY_CHARGE:
                        break;
                case UPGRADE_RETURN.FAILED_BY_RANDOM:
                        StartCoroutine(ShowFeedback(false));
                        break;
                case UPGRADE_RETURN.SUCCESS:
                        // The store card's button is refreshed before the success feedback starts.
                        selectedItem.UpdateBuyButton();
                        StartCoroutine(ShowFeedback(true));
                        break;
                }
        }
        
        private void BuyMaterial() {
                // The material enum's value picks the store item, e.g. EARTH is 1; Init then
                // refreshes the owned count shown.
                materialStoreItems[(int)selectedForgeCost.material].BuyItem();
                Init(selectedItem.gameObject);
        }
        
        private void UpdateShow() {
                Debug.Log("forge show1");
                // Back to the choosing view: item shifted left to -120, OK hidden, and every stat
                // row and icon hidden before the ones that fit are shown.
                materialGO.SetActive(true);
                goldButton.SetActive(true);
                gemButton.SetActive(true);
                itemGO.transform.localPosition = new Vector3(-120f, 0f, 0f);
                okButton.SetActive(false);
                for (int index = 0; index < Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE; index++) {
                        forgeStatsList[index].gameObject.SetActive(false);
                }
                weaponSprite.alpha = 0f;
                armorSprite.alpha = 0f;
                accessorySprite.alpha = 0f;
                accessorySpriteBorder.alpha = 0f;
                Debug.Log("forge show2");
                titleLabel.text = Localization.Get("STR_FORGE_TITLE") + ": " + Localization.Get(selectedItem.itemNameTarget.gameObject.GetComponent<UILocalize>().key);
                Debug.Log("get dict:" + selectedItem.type.ToString() + " " + selectedItem.itemID + " " + IconDictionary.weaponID_IconsDct.ContainsKey(selectedItem.itemID) + " " + IconDictionary.weaponID_IconsDct.ContainsKey("barbarian_sword_04"));
                // Each type looks up its icon in its own dictionary by item ID, and the indexer
                // throws if the ID has no entry. Any other type keeps all sprites transparent.
                switch (selectedItem.type) {
                case StoreItem.ItemType.Weapon:
                        weaponSprite.alpha = 1f;
                        weaponSprite.spriteName = IconDictionary.weaponID_IconsDct[selectedItem.itemID];
                        break;
                case StoreItem.ItemType.Armor:
                        armorSprite.alpha = 1f;
                        armorSprite.spriteName = IconDictionary.armorID_IconsDct[selectedItem.itemID];
                        break;
                case StoreItem.ItemType.Accessory:
                        accessorySpriteBorder.alpha = 1f;
                        accessorySprite.alpha = 1f;
                        accessorySprite.spriteName = IconDictionary.consumableID_IconsDct[selectedItem.itemID];
                        break;
                }
                levelCurrentLabel.text = "Level " + selectedItem.itemLevel.ToString();
                Debug.Log("forge show3");
                if (selectedItem.itemLevel < Constants.MAX_ITEM_LEVEL) {
                        int materialIndex = (int)selectedForgeCost.material;
                        // The owned count turns red when short: 2 owned of 5 needed gives
                        // [dd0000]2[ffffff]/5, the bracketed hex codes being the label's colour
                        // tags.
                        string materialColor = Profile.material[materialIndex] < selectedForgeCost.materialCost ? "[dd0000]" : "[ffffff]";
                        materialLabel.text = materialColor + Profile.material[materialIndex].ToString() + "[ffffff]/" + selectedForgeCost.materialCost.ToString();
                        materialSprite.spriteName = IconDictionary.material_IconsDct[selectedForgeCost.material];
                        levelUpgradeLabel.text = "Level " + (selectedItem.itemLevel + 1).ToString();
                        goldButtonValue.text = selectedForgeCost.goldCost.ToString();
                        // The chance is shown as stored, on the 0 to 100 scale, so 40 reads as the
                        // localized success word followed by 40%.
                        goldButtonSuccess.text = Localization.Get("STR_SUCCESS") + " " + selectedForgeCost.goldSuccessChance.ToString() + "%";
                        gemButtonValue.text = selectedForgeCost.gemCost.ToString();
                        gemButtonSuccess.text = Localization.Get("STR_SUCCESS") + " " + selectedForgeCost.gemSuccessChance.ToString() + "%";
                        // The buy-material button shows the stone amount, the currency icon (coin
                        // or gem) and the price of the matching material's store item.
                        StoreItem materialItem = materialStoreItems[materialIndex];
                        materialButtonAmount.text = "+ " + materialItem.forgeStoneAmount.ToString();
                        if (materialItem.itemCost.currency == ItemCost.CURRENCY_TYPE.GOLD) {
                                materialButtonCurrency.spriteName = "icon_coin";
                        } else if (materialItem.itemCost.currency == ItemCost.CURRENCY_TYPE.GEM) {
                                materialButtonCurrency.spriteName = "icon_gem";
                        }
                        materialButtonCost.text = materialItem.itemCost.cost.ToString();
                } else {
                        // At max level only the owned count is shown, against "--", and both
                        // buttons show the max-level text.
                        materialLabel.text = Profile.material[(int)selectedForgeCost.material].ToString() + "/--";
                        levelUpgradeLabel.text = Localization.Get("STR_MAX_LEVEL") + " Level";
                        goldButtonValue.text = Localization.Get("STR_MAX_LEVEL");
                        goldButtonSuccess.text = string.Empty;
                        gemButtonValue.text = Localization.Get("STR_MAX_LEVEL");
                        gemButtonSuccess.text = string.Empty;
                }
                Debug.Log("forge show4");
                // An accessory has its one modifier; weapons and armour have a row per buff.
                int statCount = selectedItem.type == StoreItem.ItemType.Accessory ? 1 : selectedItemBuffs.buffsByLevel.Length;
                // A lone stat goes in the middle row: statCount 1 gives rowOffset 1, so row 1. Two
                // buffs take rows 0 and 1; a fourth buff would land at row 3 and is skipped.
                int rowOffset = statCount == 1 ? 1 : 0;
                for (int i = 0; i < statCount; i++) {
                        int row = i + rowOffset;
                        if (row >= Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE) {
                                continue;
                        }
                        forgeStatsList[row].gameObject.SetActive(true);
                        // statsToUpgrade and buffsByLevel are indexed by i, the buff, not by the
                        // shifted row.
                        forgeStatIcon[row].spriteName = ItemUpgrade.statIconsDct[selectedItem.statsToUpgrade[i]];
                        if (selectedItem.type == StoreItem.ItemType.Armor || selectedItem.type == StoreItem.ItemType.Weapon) {
                                // Amount is indexed by level: at level 2 the row shows Amount[2]
                                // now and Amount[3] after upgrading. At level 5 Amount[5] is read,
                                // so Amount needs six entries.
                                forgeCurrentStats[row].text = selectedItemBuffs.buffsByLevel[i].Amount[selectedItem.itemLevel].ToString();
                                if (selectedItem.itemLevel == Constants.MAX_ITEM_LEVEL) {
                                        forgeUpgradeStats[row].text = Localization.Get("STR_MAX_LEVEL");
                                } else {
                                        forgeUpgradeStats[row].text = selectedItemBuffs.buffsByLevel[i].Amount[selectedItem.itemLevel + 1].ToString();
                                }
                        } else if (selectedItem.type == StoreItem.ItemType.Accessory) {
                                // Same per-level reading for the accessory's single modifier.
                                forgeCurrentStats[row].text = accessoryBuffs.Amount[selectedItem.itemLevel].ToString();
                                if (selectedItem.itemLevel == Constants.MAX_ITEM_LEVEL) {
                                        forgeUpgradeStats[row].text = Localization.Get("STR_MAX_LEVEL");
                                } else {
                                        forgeUpgradeStats[row].text = accessoryBuffs.Amount[selectedItem.itemLevel + 1].ToString();
                                }
                        }
                }
                // Two rows sit lower at -60; one or three rows sit at -42.
                forgeStatsGrid.transform.localPosition = statCount == 2 ? new Vector3(0f, -60f, 0f) : new Vector3(0f, -42f, 0f);
                Debug.Log("forge showend");
        }
        
        private IEnumerator ShowFeedback(bool success) {
                // Result view: costs and buttons hidden, item centred, OK shown so the player can
                // go back to the choosing view.
                materialGO.SetActive(false);
                goldButton.SetActive(false);
                gemButton.SetActive(false);
                itemGO.transform.localPosition = Vector3.zero;
                okButton.SetActive(true);
                if (success) {
                        // WaitForSeconds counts scaled time, so the scale goes to 1 while the
                        // effect and its sound play, then to 0 after one second, stopping scaled
                        // time.
                        Time.timeScale = 1f;
                        titleLabel.text = Localization.Get("STR_FORGE_SUCCESS");
                        if (!effectsCamera.activeSelf) {
                                effectsCamera.SetActive(true);
                        }
                        itemEffect.Play(true);
                        itemEffect.GetComponent<AudioSource>().Play();
                        yield return new WaitForSeconds(1f);
                        Time.timeScale = 0f;
                } else {
                        titleLabel.text = Localization.Get("STR_FORGE_FAILED");
                        // On a lost roll the upgrade side shows the current level in red, and each
                        // visible row's upgrade value is replaced by its current value in red,
                        // showing that nothing changed.
                        levelUpgradeLabel.text = "[dd0000]Level " + selectedItem.itemLevel.ToString();
                        for (int index = 0; index < Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE; index++) {
                                if (forgeStatsList[index].gameObject.activeSelf) {
                                        forgeUpgradeStats[index].text = "[dd0000]" + forgeCurrentStats[index].text;
                                }
                        }
                }
                yield return new WaitForSeconds(0f);
        }
}
