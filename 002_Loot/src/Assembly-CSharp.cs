public class ItemForge : UnityEngine.MonoBehaviour {
        [UnityEngine.HideInInspector]
        public UILabel titleLabel;
        public UnityEngine.GameObject itemGO;
        [UnityEngine.HideInInspector]
        public UISprite weaponSprite;
        [UnityEngine.HideInInspector]
        public UISprite armorSprite;
        [UnityEngine.HideInInspector]
        public UISprite accessorySprite;
        [UnityEngine.HideInInspector]
        public UISprite accessorySpriteBorder;
        public UnityEngine.GameObject effectsCamera;
        public UnityEngine.ParticleSystem itemEffect;
        
        public UnityEngine.GameObject goldButton;
        public UnityEngine.GameObject gemButton;
        public UnityEngine.GameObject okButton;
        
        public UILabel goldButtonValue;
        public UILabel goldButtonSuccess;
        public UILabel gemButtonValue;
        public UILabel gemButtonSuccess;
        
        public UnityEngine.GameObject materialGO;
        [UnityEngine.HideInInspector]
        public UISprite materialSprite;
        [UnityEngine.HideInInspector]
        public UILabel materialLabel;
        [UnityEngine.HideInInspector]
        public UILabel levelCurrentLabel;
        [UnityEngine.HideInInspector]
        public UILabel levelUpgradeLabel;
        
        [UnityEngine.HideInInspector]
        public UnityEngine.GameObject forgeStatsGrid;
        
        public StoreItem selectedItem;
        private ItemForgeCostEditor selectedForgeCost;
        private ItemBuffs selectedItemBuffs;
        private StatModifierByLevel accessoryBuffs;
        
        /// <summary>
        /// All four arrays share one index: a row's transform, icon, current label and upgrade
        /// label sit at the same position.
        /// </summary>
        private UnityEngine.Transform[] forgeStatsList = new UnityEngine.Transform[Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE];
        private UISprite[] forgeStatIcon = new UISprite[Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE];
        private UILabel[] forgeCurrentStats = new UILabel[Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE];
        private UILabel[] forgeUpgradeStats = new UILabel[Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE];
        
        public StoreItem[] materialStoreItems = new StoreItem[3];
        
        [UnityEngine.HideInInspector]
        public UILabel materialButtonAmount;
        [UnityEngine.HideInInspector]
        public UILabel materialButtonCost;
        [UnityEngine.HideInInspector]
        public UISprite materialButtonCurrency;
        
        public ItemForge() {
        }
        
        private void Awake() {
                // Each child of the stats grid becomes one stat row, and it must contain the three
                // named children. The grid may hold at most MAX_ITEM_STATS_TO_SHOW_ON_FORGE
                // children, or the fixed-size arrays overflow.
                for (int index = 0; index < forgeStatsGrid.transform.childCount; index++) {
                        forgeStatsList[index] = forgeStatsGrid.transform.GetChild(index);
                        forgeStatIcon[index] = forgeStatsList[index].Find("stat_sprite").GetComponent<UISprite>();
                        forgeCurrentStats[index] = forgeStatsList[index].Find("stat_current_label").GetComponent<UILabel>();
                        forgeUpgradeStats[index] = forgeStatsList[index].Find("stat_upgrade_label").GetComponent<UILabel>();
                }
        }
        
        private void Init(UnityEngine.GameObject item) {
                UnityEngine.Debug.Log("forge init1");
                selectedItem = item.GetComponent<StoreItem>();
                // At max level there is no next-level cost entry, so selectedForgeCost keeps
                // whatever it held before. The max-level branch of UpdateShow still reads its
                // material for the label.
                if (selectedItem.itemLevel < Constants.MAX_ITEM_LEVEL) {
                        // forgeUpgradeCost is indexed by the current level, so entry N is the cost
                        // of going from level N to N+1.
                        selectedForgeCost = selectedItem.forgeUpgradeCost[selectedItem.itemLevel];
                }
                UnityEngine.Debug.Log("forge init2");
                if (selectedItem.type == StoreItem.ItemType.Armor || selectedItem.type == StoreItem.ItemType.Weapon) {
                        selectedItemBuffs = selectedItem.itemObject.GetComponent<ItemBuffs>();
                } else if (selectedItem.type == StoreItem.ItemType.Accessory) {
                        accessoryBuffs = selectedItem.accessoryModifier;
                }
                UpdateShow();
                UnityEngine.Debug.Log("forge initend");
        }
        
        private void GemButton() {
                UpgradeItem(ItemCost.CURRENCY_TYPE.GEM);
                EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_UPGRADE, Constants.ANALYTICS_ACT_UPGRADE_GEMS, selectedItem.itemID, (long)selectedItem.itemLevel, true);
        }
        
        private void GoldButton() {
                UpgradeItem(ItemCost.CURRENCY_TYPE.GOLD);
                EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_UPGRADE, Constants.ANALYTICS_ACT_UPGRADE_GOLD, selectedItem.itemID, (long)selectedItem.itemLevel, true);
        }
        
        /// <summary>
        /// Closing also turns off the effects camera that a success may have switched on.
        /// </summary>
        private void CancelButton() {
                effectsCamera.SetActive(false);
                gameObject.SetActive(false);
        }
        
        private void MaterialButton() {
                BuyMaterial();
        }
        
        private void OkButton() {
                // OK re-runs the whole setup, reading the item's new level and next cost after the
                // feedback screen.
                Init(selectedItem.gameObject);
        }
        
        private void UpgradeItem(ItemCost.CURRENCY_TYPE currency) {
                // The chosen currency is fixed onto the item before the upgrade call, so that call
                // charges gold or gems according to the button that was pressed.
                selectedItem.itemForgeCost = selectedForgeCost.TransformToItemForgeCost(currency);
                // Nothing changes on screen when the upgrade is unavailable or cannot be paid.
                // Only a random roll produces feedback, whether a success or a failure.
                switch (selectedItem.UpgradeItem()) {
                case UPGRADE_RETURN.UNAVAIABLE:
                        break;
                case UPGRADE_RETURN.FAILED_BY_CHARGE:
                        break;
                case UPGRADE_RETURN.FAILED_BY_RANDOM:
                        StartCoroutine(ShowFeedback(false));
                        break;
                case UPGRADE_RETURN.SUCCESS:
                        // The buy button is refreshed only on success, because only then do the
                        // level and stats change.
                        selectedItem.UpdateBuyButton();
                        StartCoroutine(ShowFeedback(true));
                        break;
                }
        }
        
        private void BuyMaterial() {
                // The material enum value doubles as an index into materialStoreItems, so the
                // store items must be ordered to match that enum. With three slots, material
                // values must stay within 0 to 2.
                materialStoreItems[(int)selectedForgeCost.material].BuyItem();
                // The screen is rebuilt so the new material count and its colour show right away.
                Init(selectedItem.gameObject);
        }
        
        private void UpdateShow() {
                UnityEngine.Debug.Log("forge show1");
                // Restores the purchase layout. ShowFeedback hides these controls and moves the
                // item, so every call must undo that.
                materialGO.SetActive(true);
                goldButton.SetActive(true);
                gemButton.SetActive(true);
                itemGO.transform.localPosition = new UnityEngine.Vector3(-120f, 0f, 0f);
                okButton.SetActive(false);
                for (int index = 0; index < Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE; index++) {
                        forgeStatsList[index].gameObject.SetActive(false);
                }
                // All item sprites are hidden first, and only the one matching the item type is
                // shown below. This stops an icon from a previously shown item from lingering.
                weaponSprite.alpha = 0f;
                armorSprite.alpha = 0f;
                accessorySprite.alpha = 0f;
                accessorySpriteBorder.alpha = 0f;
                UnityEngine.Debug.Log("forge show2");
                titleLabel.text = Localization.Get("STR_FORGE_TITLE") + ": " + Localization.Get(selectedItem.itemNameTarget.gameObject.GetComponent<UILocalize>().key);
                UnityEngine.Debug.Log("get dict:" + selectedItem.type.ToString() + " " + selectedItem.itemID + " " + IconDictionary.weaponID_IconsDct.ContainsKey(selectedItem.itemID) + " " + IconDictionary.weaponID_IconsDct.ContainsKey("barbarian_sword_04"));
                switch (selectedItem.type) {
                case StoreItem.ItemType.Weapon:
                        weaponSprite.alpha = 1f;
                        // Each type has its own icon table keyed by itemID. An ID missing from
                        // that table throws here.
                        weaponSprite.spriteName = IconDictionary.weaponID_IconsDct[selectedItem.itemID];
                        break;
                case StoreItem.ItemType.Armor:
                        armorSprite.alpha = 1f;
                        armorSprite.spriteName = IconDictionary.armorID_IconsDct[selectedItem.itemID];
                        break;
                case StoreItem.ItemType.Accessory:
                        accessorySpriteBorder.alpha = 1f;
                        accessorySprite.alpha = 1f;
                        // Accessories take their icon from the consumable table and also show a
                        // border sprite.
                        accessorySprite.spriteName = IconDictionary.consumableID_IconsDct[selectedItem.itemID];
                        break;
                }
                levelCurrentLabel.text = "Level " + selectedItem.itemLevel.ToString();
                UnityEngine.Debug.Log("forge show3");
                if (selectedItem.itemLevel < Constants.MAX_ITEM_LEVEL) {
                        int materialIndex = (int)selectedForgeCost.material;
                        // The owned count turns red when it is below the required cost. For
                        // example, with 3 owned and 5 needed, the label reads "3/5" with the 3 in
                        // red.
                        string materialColor = Profile.material[materialIndex] < selectedForgeCost.materialCost ? "[dd0000]" : "[ffffff]";
                        // NGUI colour tags: after the owned count, the colour is reset to white
                        // for the slash and the cost.
                        materialLabel.text = materialColor + Profile.material[materialIndex].ToString() + "[ffffff]/" + selectedForgeCost.materialCost.ToString();
                        materialSprite.spriteName = IconDictionary.material_IconsDct[selectedForgeCost.material];
                        levelUpgradeLabel.text = "Level " + (selectedItem.itemLevel + 1).ToString();
                        goldButtonValue.text = selectedForgeCost.goldCost.ToString();
                        goldButtonSuccess.text = Localization.Get("STR_SUCCESS") + " " + selectedForgeCost.goldSuccessChance.ToString() + "%";
                        gemButtonValue.text = selectedForgeCost.gemCost.ToString();
                        gemButtonSuccess.text = Localization.Get("STR_SUCCESS") + " " + selectedForgeCost.gemSuccessChance.ToString() + "%";
                        StoreItem materialItem = materialStoreItems[materialIndex];
                        materialButtonAmount.text = "+ " + materialItem.forgeStoneAmount.ToString();
                        if (materialItem.itemCost.currency == ItemCost.CURRENCY_TYPE.GOLD) {
                                materialButtonCurrency.spriteName = "icon_coin";
                        } else if (materialItem.itemCost.currency == ItemCost.CURRENCY_TYPE.GEM) {
                                materialButtonCurrency.spriteName = "icon_gem";
                        }
                        materialButtonCost.text = materialItem.itemCost.cost.ToString();
                } else {
                        materialLabel.text = Profile.material[(int)selectedForgeCost.material].ToString() + "/--";
                        levelUpgradeLabel.text = Localization.Get("STR_MAX_LEVEL") + " Level";
                        goldButtonValue.text = Localization.Get("STR_MAX_LEVEL");
                        goldButtonSuccess.text = string.Empty;
                        gemButtonValue.text = Localization.Get("STR_MAX_LEVEL");
                        gemButtonSuccess.text = string.Empty;
                }
                UnityEngine.Debug.Log("forge show4");
                // An accessory has its one modifier; weapons and armour have a row per buff.
                int statCount = selectedItem.type == StoreItem.ItemType.Accessory ? 1 : selectedItemBuffs.buffsByLevel.Length;
                // A single stat is shifted down one row, so it sits in the middle slot rather than
                // the top one.
                int rowOffset = statCount == 1 ? 1 : 0;
                for (int i = 0; i < statCount; i++) {
                        int row = i + rowOffset;
                        // Stats beyond the number of prepared rows are skipped rather than indexed
                        // past the end of the row arrays.
                        if (row >= Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE) {
                                continue;
                        }
                        forgeStatsList[row].gameObject.SetActive(true);
                        // Row icons come from statsToUpgrade, matched by position with
                        // buffsByLevel. That list must be at least as long as buffsByLevel.
                        forgeStatIcon[row].spriteName = ItemUpgrade.statIconsDct[selectedItem.statsToUpgrade[i]];
                        if (selectedItem.type == StoreItem.ItemType.Armor || selectedItem.type == StoreItem.ItemType.Weapon) {
                                // Weapons and armour read per-level amounts from ItemBuffs. Amount
                                // needs an entry at itemLevel and, below max level, at itemLevel +
                                // 1.
                                forgeCurrentStats[row].text = selectedItemBuffs.buffsByLevel[i].Amount[selectedItem.itemLevel].ToString();
                                // At max level there is no next value, so the upgrade column shows
                                // the max-level text instead.
                                if (selectedItem.itemLevel == Constants.MAX_ITEM_LEVEL) {
                                        forgeUpgradeStats[row].text = Localization.Get("STR_MAX_LEVEL");
                                } else {
                                        forgeUpgradeStats[row].text = selectedItemBuffs.buffsByLevel[i].Amount[selectedItem.itemLevel + 1].ToString();
                                }
                        } else if (selectedItem.type == StoreItem.ItemType.Accessory) {
                                // An accessory has a single modifier, so every stat row shows the
                                // same amount.
                                forgeCurrentStats[row].text = accessoryBuffs.Amount[selectedItem.itemLevel].ToString();
                                if (selectedItem.itemLevel == Constants.MAX_ITEM_LEVEL) {
                                        forgeUpgradeStats[row].text = Localization.Get("STR_MAX_LEVEL");
                                } else {
                                        forgeUpgradeStats[row].text = accessoryBuffs.Amount[selectedItem.itemLevel + 1].ToString();
                                }
                        }
                }
                // Two stats get a lower grid offset (-60) than one or three (-42), so the rows
                // stay visually centred in the panel.
                forgeStatsGrid.transform.localPosition = statCount == 2 ? new UnityEngine.Vector3(0f, -60f, 0f) : new UnityEngine.Vector3(0f, -42f, 0f);
                UnityEngine.Debug.Log("forge showend");
        }
        
        /// <summary>
        /// Switches to the result layout: the purchase controls are hidden, the item is centred,
        /// and OK is shown to return.
        /// </summary>
        private System.Collections.IEnumerator ShowFeedback(bool success) {
                materialGO.SetActive(false);
                goldButton.SetActive(false);
                gemButton.SetActive(false);
                itemGO.transform.localPosition = UnityEngine.Vector3.zero;
                okButton.SetActive(true);
                if (success) {
                        // The forge screen normally runs with time stopped. Time is resumed so the
                        // particle effect and the wait below can advance.
                        UnityEngine.Time.timeScale = 1f;
                        titleLabel.text = Localization.Get("STR_FORGE_SUCCESS");
                        if (!effectsCamera.activeSelf) {
                                effectsCamera.SetActive(true);
                        }
                        itemEffect.Play(true);
                        itemEffect.GetComponent<UnityEngine.AudioSource>().Play();
                        yield return new UnityEngine.WaitForSeconds(1f);
                        // Time is frozen again after the one-second effect. This runs in real time
                        // only because timeScale was set to 1 above; with timeScale at 0,
                        // WaitForSeconds would never finish.
                        UnityEngine.Time.timeScale = 0f;
                } else {
                        titleLabel.text = Localization.Get("STR_FORGE_FAILED");
                        // On failure the level stays where it was, so the target level and each
                        // upgrade stat are redrawn in red using the current values.
                        levelUpgradeLabel.text = "[dd0000]Level " + selectedItem.itemLevel.ToString();
                        for (int index = 0; index < Constants.MAX_ITEM_STATS_TO_SHOW_ON_FORGE; index++) {
                                // Only rows that UpdateShow turned on hold real stats; hidden rows
                                // keep stale text and are left untouched.
                                if (forgeStatsList[index].gameObject.activeSelf) {
                                        forgeUpgradeStats[index].text = "[dd0000]" + forgeCurrentStats[index].text;
                                }
                        }
                }
                yield return new UnityEngine.WaitForSeconds(0f);
        }
    }
public class ItemUpgrade : UnityEngine.MonoBehaviour {
        /// <summary>
        /// The lookup tables are static and filled in Awake. They stay empty until an ItemUpgrade
        /// instance has woken, and statIconsDct lookups fail before then.
        /// </summary>
        public static System.Collections.Generic.Dictionary<StatType, ItemUpgrade.UpgradeType> statBuffsDct = new System.Collections.Generic.Dictionary<StatType, ItemUpgrade.UpgradeType>();
        public static System.Collections.Generic.Dictionary<StatType, ItemUpgrade.UpgradeType> casterBuffsDct = new System.Collections.Generic.Dictionary<StatType, ItemUpgrade.UpgradeType>();
        public static System.Collections.Generic.Dictionary<StatType, ItemUpgrade.UpgradeType> enemyBuffsDct = new System.Collections.Generic.Dictionary<StatType, ItemUpgrade.UpgradeType>();
        public static System.Collections.Generic.Dictionary<ItemUpgrade.UpgradeType, string> statIconsDct = new System.Collections.Generic.Dictionary<ItemUpgrade.UpgradeType, string>();
        
        public enum UpgradeType {
                Armor = 0,
                Damage = 1,
                HP = 2,
                Mana = 3,
                SkillPower = 4,
                SkillDamage = 5,
                SkillManaCost = 6,
                SkillDuration = 7,
                VampirismHP = 8,
                CasterBuffDamage = 9,
                CasterBuffHP = 10,
                CasterBuffMana = 11,
                CasterBuffArmor = 12,
                CasterBuffSkillPower = 13,
                EnemyBuffDamage = 14,
                EnemyBuffHP = 15,
                EnemyBuffMana = 16,
                EnemyBuffArmor = 17,
                EnemyBuffSkillPower = 18,
        }
        
        public ItemUpgrade() {
        }
        
        /// <summary>
        /// Assigning by index instead of calling Add, so a second ItemUpgrade waking up overwrites
        /// the entries rather than throwing on duplicate keys.
        /// </summary>
        private void Awake() {
                statBuffsDct[StatType.Armor] = UpgradeType.Armor;
                statBuffsDct[StatType.Damage] = UpgradeType.Damage;
                statBuffsDct[StatType.Hp] = UpgradeType.HP;
                statBuffsDct[StatType.Mana] = UpgradeType.Mana;
                statBuffsDct[StatType.SkillPower] = UpgradeType.SkillPower;
                casterBuffsDct[StatType.Damage] = UpgradeType.CasterBuffDamage;
                casterBuffsDct[StatType.Hp] = UpgradeType.CasterBuffHP;
                casterBuffsDct[StatType.Mana] = UpgradeType.CasterBuffMana;
                casterBuffsDct[StatType.Armor] = UpgradeType.CasterBuffArmor;
                casterBuffsDct[StatType.SkillPower] = UpgradeType.CasterBuffSkillPower;
                enemyBuffsDct[StatType.Damage] = UpgradeType.EnemyBuffDamage;
                enemyBuffsDct[StatType.Hp] = UpgradeType.EnemyBuffHP;
                enemyBuffsDct[StatType.Mana] = UpgradeType.EnemyBuffMana;
                enemyBuffsDct[StatType.Armor] = UpgradeType.EnemyBuffArmor;
                enemyBuffsDct[StatType.SkillPower] = UpgradeType.EnemyBuffSkillPower;
                statIconsDct[UpgradeType.Armor] = "stats_armor";
                statIconsDct[UpgradeType.Damage] = "stats_damage";
                statIconsDct[UpgradeType.HP] = "stats_hp";
                statIconsDct[UpgradeType.Mana] = "stats_mana";
                statIconsDct[UpgradeType.SkillPower] = "stats_skills";
                statIconsDct[UpgradeType.SkillDamage] = "stats_skilldamage";
                // Skill mana cost shares the mana icon with the mana stat.
                statIconsDct[UpgradeType.SkillManaCost] = "stats_mana";
                statIconsDct[UpgradeType.SkillDuration] = "stats_duration";
                statIconsDct[UpgradeType.VampirismHP] = "stats_vampirism";
                statIconsDct[UpgradeType.CasterBuffDamage] = "stats_damage";
                statIconsDct[UpgradeType.CasterBuffHP] = "stats_hp";
                statIconsDct[UpgradeType.CasterBuffMana] = "stats_mana";
                statIconsDct[UpgradeType.CasterBuffArmor] = "stats_armor";
                statIconsDct[UpgradeType.CasterBuffSkillPower] = "stats_skills";
                statIconsDct[UpgradeType.EnemyBuffDamage] = "stats_damage";
                statIconsDct[UpgradeType.EnemyBuffHP] = "stats_hp";
                statIconsDct[UpgradeType.EnemyBuffMana] = "stats_mana";
                statIconsDct[UpgradeType.EnemyBuffArmor] = "stats_armor";
                statIconsDct[UpgradeType.EnemyBuffSkillPower] = "stats_skills";
        }
        
        /// <summary>
        /// Item buffs cover only the five base stats. Every other type returns 0.
        /// </summary>
        public float GetAmountByType(ItemUpgrade.UpgradeType type, ItemBuffs buffs, int level) {
                switch (type) {
                case UpgradeType.Armor:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.Armor, level);
                case UpgradeType.Damage:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.Damage, level);
                case UpgradeType.HP:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.Hp, level);
                case UpgradeType.Mana:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.Mana, level);
                case UpgradeType.SkillPower:
                        return FindAmountFromBuffArray(buffs.buffsByLevel, StatType.SkillPower, level);
                default:
                        return 0f;
                }
        }
        
        /// <summary>
        /// Skill values cover skill-specific types and caster and enemy buffs. The base item stats
        /// fall to default and return 0.
        /// </summary>
        public float GetAmountByType(ItemUpgrade.UpgradeType type, Skill skill, int level) {
                switch (type) {
                case UpgradeType.SkillDamage:
                        return skill.GetSkillDamage(level);
                case UpgradeType.SkillManaCost:
                        return skill.GetManaCost(level);
                case UpgradeType.SkillDuration:
                        return skill.GetSkillDuration(level);
                case UpgradeType.VampirismHP:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatModifierType.PerDamagePercent, level);
                case UpgradeType.CasterBuffDamage:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.Damage, level);
                case UpgradeType.CasterBuffHP:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.Hp, level);
                case UpgradeType.CasterBuffMana:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.Mana, level);
                case UpgradeType.CasterBuffArmor:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.Armor, level);
                case UpgradeType.CasterBuffSkillPower:
                        return FindAmountFromBuffArray(skill.casterBuffs, StatType.SkillPower, level);
                case UpgradeType.EnemyBuffDamage:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.Damage, level);
                case UpgradeType.EnemyBuffHP:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.Hp, level);
                case UpgradeType.EnemyBuffMana:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.Mana, level);
                case UpgradeType.EnemyBuffArmor:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.Armor, level);
                case UpgradeType.EnemyBuffSkillPower:
                        return FindAmountFromBuffArray(skill.enemyBuffs, StatType.SkillPower, level);
                default:
                        return 0f;
                }
        }
        
        /// <summary>
        /// Returns the first buff whose stat matches. A null or empty array, or no match, logs an
        /// error and returns 0 rather than throwing.
        /// </summary>
        private float FindAmountFromBuffArray(StatModifierByLevel[] buffArray, StatType type, int level) {
                if (buffArray != null && buffArray.Length > 0) {
                        for (int index = 0; index < buffArray.Length; index++) {
                                if (buffArray[index].StatName == type) {
                                        // Levels here are 1-based: level 1 reads Amount[0]. The
                                        // forge screen instead indexes Amount directly by
                                        // itemLevel, so the two callers use different level bases.
                                        return buffArray[index].Amount[level - 1];
                                }
                        }
                }
                UnityEngine.Debug.LogError("(ItemUpgrade:FindAmountFromBuffArray) Couldn't find a(n) " + type + " buff in " + buffArray);
                return 0f;
        }
        
        /// <summary>
        /// Same lookup as above, but matched on the modifier type instead of the stat, as the
        /// vampirism entry uses.
        /// </summary>
        private float FindAmountFromBuffArray(StatModifierByLevel[] buffArray, StatModifierType type, int level) {
                if (buffArray != null && buffArray.Length > 0) {
                        for (int index = 0; index < buffArray.Length; index++) {
                                if (buffArray[index].ModifierType == type) {
                                        return buffArray[index].Amount[level - 1];
                                }
                        }
                }
                UnityEngine.Debug.LogError("(ItemUpgrade:FindAmountFromBuffArray) Couldn't find a(n) " + type + " buff in " + buffArray);
                return 0f;
        }
        
        public bool StatAmountChanges(ItemUpgrade.UpgradeType type, Skill skill) {
                // Compares the value at level 1 with the value at level 5, so a stat counts as
                // changing only when those two levels differ. Equal end values with different
                // middle levels still report no change.
                return GetAmountByType(type, skill, 1) != GetAmountByType(type, skill, 5);
        }
    }
public class LevelButton : UnityEngine.MonoBehaviour {
        private UnityEngine.GameObject target;
        private string levelName;
        private string worldName;
        private int levelNumber;
        private int worldNumber;
        private bool m_active;
        public UnityEngine.GameObject label;
        public UnityEngine.GameObject starsGrid;
        public UnityEngine.GameObject starsGridBlack;
        public UnityEngine.GameObject background_unlocked;
        public UnityEngine.GameObject icon_lock;
        
        public LevelButton() {
        }
        
        private void Start() {
                // The message target is found by the MainCamera tag when the scene starts, so a
                // camera with that tag must exist by then.
                target = UnityEngine.GameObject.FindGameObjectWithTag("MainCamera");
                transform.GetComponent<UIButtonMessage>().target = target;
                transform.GetComponent<UIButton>().isEnabled = true;
                setLevelNumber();
                setWorldNumber();
        }
        
        private void Update() {
        }
        
        private void setLevelNumber() {
                // The level number is the single character at index 1 of this object's name. Names
                // need at least two characters with a digit there, so only levels 0 to 9 can be
                // expressed.
                levelName = string.Empty + name.Substring(1, 1);
                levelNumber = int.Parse(levelName);
        }
        
        private void setWorldNumber() {
                // The world number is read the same way, from the object three levels up the
                // hierarchy.
                worldName = string.Empty + transform.parent.parent.parent.name.Substring(1, 1);
                worldNumber = int.Parse(worldName);
        }
        
        private void OnClick() {
                // Locked buttons ignore clicks; SetButtonActive and SetButtonInactive keep
                // m_active in step with the visuals.
                if (m_active) {
                        UnityEngine.GameObject dungeon = UnityEngine.GameObject.Find("Dungeon");
                        // Numbers read from names are 1-based, while the dungeon indices are
                        // 0-based.
                        dungeon.GetComponent<DungeonManager>().setIndexOfDungeon(levelNumber - 1);
                        dungeon.GetComponent<DungeonManager>().setIndexOfWorld(worldNumber - 1);
                        // The dungeon is generated first, and enemies and chests are set up after,
                        // so they go into the new layout.
                        dungeon.GetComponent<csRuntimeGenerator>().GenerateRuntimeDungeon();
                        // RequireReceiver logs an error if the main camera has no handler for this
                        // message.
                        target.SendMessage("DungeonSetEnemiesPrefabs", UnityEngine.SendMessageOptions.RequireReceiver);
                        dungeon.GetComponent<DungeonManager>().SetChests();
                        // The same zero-based key is used for analytics and for the saved
                        // last-loaded level.
                        string levelKey = "world " + (worldNumber - 1) + " level " + (levelNumber - 1);
                        EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_LEVEL, Constants.ANALYTICS_ACT_LEVEL_CHOSEN, levelKey, 1L, true);
                        UnityEngine.PlayerPrefs.SetString("lastloadedlevel", levelKey);
                }
        }
        
        public void SetButtonInactive() {
                NGUITools.SetActive(label, false);
                NGUITools.SetActive(background_unlocked, false);
                NGUITools.SetActive(starsGrid, false);
                NGUITools.SetActive(starsGridBlack, false);
                NGUITools.SetActive(icon_lock, true);
                // Clearing the message name stops UIButtonMessage from sending anything while
                // locked.
                transform.GetComponent<UIButtonMessage>().functionName = string.Empty;
                m_active = false;
        }
        
        public void SetButtonActive() {
                NGUITools.SetActive(label, true);
                NGUITools.SetActive(background_unlocked, true);
                NGUITools.SetActive(starsGrid, true);
                NGUITools.SetActive(starsGridBlack, true);
                NGUITools.SetActive(icon_lock, false);
                // When unlocked, a click also sends ShowStore to the main camera target set in
                // Start.
                transform.GetComponent<UIButtonMessage>().functionName = "ShowStore";
                m_active = true;
        }
        
        /// <summary>
        /// Only counts 0 to 3 change the stars; any other value leaves them as they were. NGUI
        /// clamps alpha, so 100 shows as fully opaque.
        /// </summary>
        public void AddStars(int numberOfStars) {
                if (numberOfStars == 0) {
                        starsGrid.transform.Find("01Star").GetComponent<UISprite>().alpha = 0f;
                        starsGrid.transform.Find("02Star").GetComponent<UISprite>().alpha = 0f;
                        starsGrid.transform.Find("03Star").GetComponent<UISprite>().alpha = 0f;
                }
                if (numberOfStars == 1) {
                        starsGrid.transform.Find("01Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("02Star").GetComponent<UISprite>().alpha = 0f;
                        starsGrid.transform.Find("03Star").GetComponent<UISprite>().alpha = 0f;
                }
                if (numberOfStars == 2) {
                        starsGrid.transform.Find("01Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("02Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("03Star").GetComponent<UISprite>().alpha = 0f;
                }
                if (numberOfStars == 3) {
                        starsGrid.transform.Find("01Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("02Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("03Star").GetComponent<UISprite>().alpha = 100f;
                }
        }
    }
