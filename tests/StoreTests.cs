/*
 * Builds a store scene in code and checks what the store's cards, forge, item slots and upgrade
 * tables do when they are tapped or called. StoreScene builds the player, a camera that holds
 * Globals and a hidden forge, a skill panel and three item slots, and Card adds one card on its
 * own grid. Each test runs the same way: add gold, gems or stars to Profile or PlayerPrefs, call
 * MakeStore, add cards, run one frame with EngineHost.Frame, then tap cards and assert on state,
 * currency, labels and the player's stats. Restart tests call EngineHost.Reset with PlayerPrefs
 * kept and rebuild the scene to check what was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store scene: the player, the main camera with Globals and the forge, the skill
    /// panel, the item slots and the cards.</summary>
    public class StoreScene : TestWorld
    {
        /// <summary>
        /// Scene roots and components kept by MakeStore so the tests can read labels and state
        /// after a tap.
        /// </summary>
        protected GameObject camera, skillsPanel, slotsGO;
        protected Globals globals;
        protected ItemForge forge;
        protected ItemSlots slots;
        protected StoreSkill storeSkill;

        /// <summary>
        /// Both helpers create a named child under parent and return the NGUI widget added to it.
        /// </summary>
        protected static UILabel Label(string name, GameObject parent) { return Add<UILabel>(Obj(name, null, parent)); }
        protected static UISprite Sprite(string name, GameObject parent) { return Add<UISprite>(Obj(name, null, parent)); }

        protected void MakeStore()
        {
            // MakePlayer comes first because the Damage property and the weapon and armor checks
            // read the player it creates.
            MakePlayer();
            camera = Obj("_Main Camera", "MainCamera");
            Add<Camera>(camera);
            GameObject forgeGO = Obj("Forge", null, camera);
            // The forge object is switched off before ItemForge is added, so a test can tell
            // whether the forge opened by checking activeSelf.
            forgeGO.SetActive(false);
            // Globals gets the panels and the gold, gem and overlay labels; the tests expect
            // goldLabel to show Profile.gold after each purchase.
            globals = Add<Globals>(camera, g =>
            {
                g.itemSlotsPanel = Obj("ItemSlotsPanel", null, camera);
                g.storePanel = Obj("StorePanel", null, camera);
                g.goldLabel = Label("gold", camera);
                g.gemLabel = Label("gems", camera);
                g.overlayLabel = Label("overlay", camera);
            });
            // Every child the forge shows is wired here. The gold and gem buttons each get a value
            // and a success label, and the material group gets a sprite, a count label and its own
            // buy button labels.
            forge = Add<ItemForge>(forgeGO, f =>
            {
                f.titleLabel = Label("title", forgeGO);
                f.itemGO = Obj("item", null, forgeGO);
                f.weaponSprite = Sprite("weapon", f.itemGO);
                f.armorSprite = Sprite("armor", f.itemGO);
                f.accessorySprite = Sprite("accessory", f.itemGO);
                f.accessorySpriteBorder = Sprite("border", f.itemGO);
                f.effectsCamera = Obj("effects", null, forgeGO);
                f.itemEffect = Add<ParticleSystem>(f.effectsCamera);
                Add<AudioSource>(f.effectsCamera);
                f.goldButton = Obj("gold", null, forgeGO);
                f.gemButton = Obj("gem", null, forgeGO);
                f.okButton = Obj("ok", null, forgeGO);
                f.goldButtonValue = Label("value", f.goldButton);
                f.goldButtonSuccess = Label("success", f.goldButton);
                f.gemButtonValue = Label("value", f.gemButton);
                f.gemButtonSuccess = Label("success", f.gemButton);
                f.materialGO = Obj("material", null, forgeGO);
                f.materialSprite = Sprite("sprite", f.materialGO);
                f.materialLabel = Label("label", f.materialGO);
                f.levelCurrentLabel = Label("current", forgeGO);
                f.levelUpgradeLabel = Label("upgrade", forgeGO);
                f.forgeStatsGrid = Obj("stats", null, forgeGO);
                // Three stat rows, each with a sprite, a current label and an upgrade label. The
                // forge tests expect row 0 to be hidden and row 1 to show the current stat amount.
                for (int i = 0; i < 3; i++)
                {
                    GameObject row = Obj("row" + i, null, f.forgeStatsGrid);
                    Sprite("stat_sprite", row);
                    Label("stat_current_label", row);
                    Label("stat_upgrade_label", row);
                }
                f.materialButtonAmount = Label("amount", f.materialGO);
                f.materialButtonCost = Label("cost", f.materialGO);
                f.materialButtonCurrency = Sprite("currency", f.materialGO);
            });
            // The link is set only after both objects exist, since the forge is built after
            // Globals.
            globals.forge = forge;

            skillsPanel = Obj("01PanelSkills");
            // ItemUpgrade sits on the skills panel, and ItemUpgradeTests fetches it from there.
            Add<ItemUpgrade>(skillsPanel);
            storeSkill = Add<StoreSkill>(skillsPanel, s =>
            {
                s.buyButton = Obj("buy", null, skillsPanel);
                Label("label", s.buyButton);
                s.equipSkillPanel = Obj("equip", null, skillsPanel);
                s.upgradeSkillPanel = Obj("upgrade", null, skillsPanel);
                // Both skill sub-panels start hidden. The skill test expects the equip panel to
                // show when an equipped skill is tapped and the upgrade panel to show after
                // UpgradeItem.
                s.equipSkillPanel.SetActive(false);
                s.upgradeSkillPanel.SetActive(false);
            });
            // A separate skill-details root whose buy button holds the same five sprite names a
            // card uses for its coin and backgrounds.
            GameObject details = Obj("_skill_details");
            GameObject buy = Obj("Button_buy_skill", null, details);
            foreach (string n in new[] { "sprite_coin", "Background_equipped", "Background_locked", "Background_owned", "Background_unlocked" }) Sprite(n, buy);

            slotsGO = Obj("ItemSlots");
            slots = Add<ItemSlots>(slotsGO, s =>
            {
                // Three slots, each with an icon sprite and a quantity label. The consumable and
                // accessory tests expect the first bought item in slot 0.
                s.slotIcons = Enumerable.Range(0, 3).Select(i => Sprite("slot" + i, slotsGO)).ToArray();
                s.slotQtLabels = Enumerable.Range(0, 3).Select(i => Label("qt" + i, slotsGO)).ToArray();
            });
            On(camera, skillsPanel, details, slotsGO);
        }

        /// <summary>A card with the children StoreItem reads; setup sets the item's fields.</summary>
        protected StoreItem Card(string name, StoreItem.ItemType type, string id, System.Action<StoreItem> setup)
        {
            // Each card gets its own grid parent, so cards made in one test do not share a parent.
            GameObject grid = Obj(name + "_grid");
            GameObject card = Obj(name, null, grid);
            Add<UIButton>(card);
            // NGUI's UIButtonMessage reacts to OnClick by sending BuyItem, which is why Tap only
            // needs to send OnClick.
            Add<UIButtonMessage>(card, m => m.functionName = "BuyItem");
            StoreItem item = Add<StoreItem>(card, s =>
            {
                s.type = type;
                s.itemID = id;
                // Default prices: buying costs 100 gold, and upgradeCost lists 50, 100, 150, 200
                // and 250 gold. The tests show a level 0 sword upgrade costs 50 and a level 1
                // skill upgrade costs 100.
                s.itemCost = new ItemCost(100, ItemCost.CURRENCY_TYPE.GOLD);
                s.upgradeCost = Enumerable.Range(1, 5).Select(i => new ItemCost(50 * i, ItemCost.CURRENCY_TYPE.GOLD)).ToArray();
                // Five identical forge steps: 40 gold with a 100% chance, 4 gems with a 0% chance,
                // and 2 earth stones. So in the forge test the gold button always succeeds once
                // stones are there, and the gem button always fails.
                s.forgeUpgradeCost = Enumerable.Range(0, 5).Select(i => new ItemForgeCostEditor { goldCost = 40, goldSuccessChance = 100, gemCost = 4, gemSuccessChance = 0, material = ItemForgeCost.UPGRADE_MATERIAL.EARTH, materialCost = 2 }).ToArray();
                // Off by default, so tapping an owned or equipped card upgrades it straight away
                // with gold. Tests that need the forge switch it on.
                s.useForgeUpgrade = false;
                // Only the locked background has a UISprite. The tests read its spriteName for
                // both the locked and the owned look.
                s.buttonLocked = Obj("Background_locked", null, card);
                Add<UISprite>(s.buttonLocked);
                s.buttonUnlocked = Obj("Background_unlocked", null, card);
                s.buttonOwned = Obj("Background_owned", null, card);
                s.buttonEquipped = Obj("Background_equipped", null, card);
                s.buttonLabel = Label("button_label", card);
                s.coinSprite = Sprite("coin", card).gameObject;
                s.itemImageTarget = Sprite("image", card);
                s.itemNameTarget = Label("name", card);
                // The localize keys give the name and description labels something to resolve. The
                // pack test expects the name label of a fire stone card to read "Fire forge
                // stone".
                Add<UILocalize>(s.itemNameTarget.gameObject, l => l.key = "STR_WEAPON_BARBARIAN_SWORD_01");
                s.itemDescTarget = Label("desc", card);
                Add<UILocalize>(s.itemDescTarget.gameObject, l => l.key = "STR_RING_DAMAGE_DESC");
                s.panelLocked = Obj("panel_locked", null, card);
                Label("label_level_required", s.panelLocked);
                s.starGridGO = Obj("stars", null, card);
                for (int i = 0; i < 5; i++) Sprite("star" + i, s.starGridGO);
                s.label01 = Label("label01", card).gameObject;
                s.label02 = Label("label02", card).gameObject;
                s.label03 = Label("label03", card).gameObject;
                s.label04 = Label("label04", card).gameObject;
                s.iconArmor = Sprite("iconArmor", card).gameObject;
                s.iconHp = Sprite("iconHp", card).gameObject;
                s.iconDamage = Sprite("iconDamage", card).gameObject;
                s.iconMana = Sprite("iconMana", card).gameObject;
                s.iconSkills = Sprite("iconSkills", card).gameObject;
                s.consumableQtLabel = Label("qt", card);
                s.equippedGlowSprite = Sprite("glow", card);
                s.selectedGlowSprite = Sprite("selected", card);
                // Only weapons and armor get a stats object here. Its buff is Damage for a weapon
                // and Armor for an armor, and its Amount list is 3, 5, 7, 9, 11 and 13, one value
                // per level starting at 0. Skills pass their own itemObject in setup.
                if (type == StoreItem.ItemType.Weapon || type == StoreItem.ItemType.Armor)
                {
                    s.itemObject = Obj(id + "_object");
                    Add<ItemBuffs>(s.itemObject, b => b.buffsByLevel = new[] { new StatModifierByLevel { StatName = type == StoreItem.ItemType.Weapon ? StatType.Damage : StatType.Armor, ModifierType = StatModifierType.Additive, Amount = new float[] { 3, 5, 7, 9, 11, 13 } } });
                }
                // setup runs last, so a test's values replace the defaults set above.
                if (setup != null) setup(s);
            });
            On(grid);
            // The weapon or armor object is created with no parent, so it is switched on here.
            // Objects that have a parent are left as they are.
            if (item.itemObject != null && item.itemObject.transform.parent == null) item.itemObject.SetActive(true);
            return item;
        }

        /// <summary>
        /// Simulates a player tap on the card through the button message path described above.
        /// </summary>
        protected static void Tap(StoreItem card) { card.SendMessage("OnClick"); }
        /// <summary>
        /// Damage as the player's StatController reports it. The tests show a base of 12 with
        /// nothing equipped.
        /// </summary>
        protected float Damage { get { return player.GetComponent<StatController>().GetStatValue(StatType.Damage); } }
    }

    public class StoreCardTests : StoreScene
    {
        StoreItem Sword(int stars = 0)
        {
            // Sword maps to weapons[1] through itemIndex 1. stars sets starsToUnlock, so the
            // default of 0 leaves the card unlocked.
            return Card("01Weapon01", StoreItem.ItemType.Weapon, "barbarian_sword_01", s => { s.itemIndex = 1; s.starsToUnlock = stars; });
        }

        [Fact]
        public void Job_WeaponCardBuysEquipsUpgradesAndSurvivesARestart()
        {
            Profile.AddGold(500);
            MakeStore();
            StoreItem sword = Sword();
            EngineHost.Frame();
            // One frame after setup, an unlocked, unowned card is Available and its button shows
            // the 100 gold price.
            Assert.Equal(StoreItem.State.Available, sword.currentState);
            Assert.Equal("100", sword.buttonLabel.text);

            // First tap buys: 500 - 100 = 400 gold, and the card becomes Owned.
            Tap(sword);
            Assert.Equal(StoreItem.State.Owned, sword.currentState);
            Assert.Equal(400, Profile.gold);
            Assert.Equal("400", globals.goldLabel.text);
            Assert.Equal("Equip", sword.buttonLabel.text);
            Assert.Equal("button_blue_store", sword.buttonLocked.GetComponent<UISprite>().spriteName);

            // Second tap equips: weapons[1] shows, the state is saved to PlayerPrefs under the
            // item ID, and Damage becomes 12 + 3 = 15 from level 0 of the buff.
            Tap(sword);
            Assert.Equal(StoreItem.State.Equipped, sword.currentState);
            Assert.True(weapons[1].activeSelf && !weapons[3].activeSelf);
            Assert.Equal("Equipped", PlayerPrefs.GetString("barbarian_sword_01"));
            Assert.Equal(15, Damage);
            Assert.Equal("Upgrade", sword.buttonLabel.text);
            Assert.Equal("[3ce900]+03", sword.label01.GetComponent<UILabel>().text);

            // Third tap upgrades with gold because useForgeUpgrade is false: 400 - 50 = 350, level
            // 1, and Damage becomes 12 + 5 = 17. The first star's alpha goes to 1.
            Tap(sword);
            Assert.Equal(1, sword.itemLevel);
            Assert.Equal(350, Profile.gold);
            Assert.Equal(17, Damage);
            Assert.Equal(1f, sword.starGrid[0].alpha);

            // PlayerPrefs survive the reset, so the rebuilt card loads as Equipped at level 1 and
            // Damage is 17 again.
            EngineHost.Reset(keepPlayerPrefs: true);
            MakeStore();
            sword = Sword();
            EngineHost.Frame();
            Assert.Equal(StoreItem.State.Equipped, sword.currentState);
            Assert.Equal(1, sword.itemLevel);
            Assert.Equal(17, Damage);
            Assert.True(weapons[1].activeSelf);

            // Unequipping drops back to the base 12 and leaves the item Owned.
            sword.UnEquipItem();
            Assert.Equal(StoreItem.State.Owned, sword.currentState);
            Assert.Equal(12, Damage);
        }

        [Fact]
        public void CardsStayLockedUntilTheStarsAreEarned()
        {
            Profile.AddGold(500);
            // With 2 of the 3 stars needed, the label shows the shortfall of one. A tap on the
            // locked card takes no gold.
            PlayerPrefs.SetInt("totalStars", 2);
            MakeStore();
            StoreItem sword = Sword(stars: 3);
            EngineHost.Frame();
            Assert.Equal(StoreItem.State.Locked, sword.currentState);
            Assert.Equal("1 more star needed", sword.panelLocked.transform.Find("label_level_required").GetComponent<UILabel>().text);
            Assert.Equal("button_disabled", sword.buttonLocked.GetComponent<UISprite>().spriteName);
            Tap(sword);
            Assert.Equal(500, Profile.gold);

            // The star count is raised before the reset, so the rebuilt card reads 3 stars and
            // unlocks.
            PlayerPrefs.SetInt("totalStars", 3);
            EngineHost.Reset(keepPlayerPrefs: true);
            MakeStore();
            sword = Sword(stars: 3);
            EngineHost.Frame();
            Assert.Equal(StoreItem.State.Available, sword.currentState);
            Assert.False(sword.panelLocked.activeSelf);
        }

        [Fact]
        public void OneWeaponAndOneArmorAreEquippedAtATime()
        {
            Profile.AddGold(1000);
            MakeStore();
            StoreItem sword = Sword();
            StoreItem axe = Card("01Weapon02", StoreItem.ItemType.Weapon, "barbarian_sword_02", s => s.itemIndex = 2);
            StoreItem armor = Card("01Armor01", StoreItem.ItemType.Armor, "barbarian_armor_01", s => s.itemIndex = 1);
            EngineHost.Frame();
            // Each card is tapped twice, buying then equipping. Equipping the axe puts the sword
            // back to Owned, because only one weapon stays equipped.
            foreach (StoreItem card in new[] { sword, axe, armor }) { Tap(card); Tap(card); }

            Assert.Equal(StoreItem.State.Owned, sword.currentState);
            Assert.Equal(StoreItem.State.Equipped, axe.currentState);
            Assert.Equal(StoreItem.State.Equipped, armor.currentState);
            // Only the axe's level 0 buff counts: 12 + 3 = 15. The armor gives 3 through its Armor
            // buff.
            Assert.Equal(15, Damage);
            Assert.Equal(3, player.GetComponent<StatController>().GetStatValue(StatType.Armor));
            Assert.True(weapons[2].activeSelf && !weapons[1].activeSelf);
            Assert.True(pc.armors[1].activeSelf && !pc.armors[0].activeSelf);
            // Fails if any tap sent a message that no component received.
            Assert.False(Logged("Error", "has no receiver"));
        }

        [Fact]
        public void Job_ForgeShowsTheItemAndUpgradesByItsChance()
        {
            Profile.AddGold(500);
            // One earth stone against a cost of 2, so the forge shows the stone count in red as
            // 1/2.
            Profile.AddMaterial(ItemForgeCost.UPGRADE_MATERIAL.EARTH, 1);
            MakeStore();
            StoreItem sword = Sword();
            // With useForgeUpgrade on, the third tap opens the forge instead of paying the gold
            // upgrade.
            sword.useForgeUpgrade = true;
            // Three stone cards, one per material index, each selling 5 stones for 30 gold. The
            // test shows index 1 is the earth stone the sword needs.
            StoreItem[] stones = Enumerable.Range(0, 3).Select(i => Card("000Material0" + i, StoreItem.ItemType.ForgeStone, "stone_0" + i, s => { s.forgeStoneType = (ItemForgeCost.UPGRADE_MATERIAL)i; s.forgeStoneAmount = 5; s.itemCost = new ItemCost(30, ItemCost.CURRENCY_TYPE.GOLD); })).ToArray();
            forge.materialStoreItems = stones;
            EngineHost.Frame();
            Tap(sword);
            Tap(sword);

            Tap(sword);
            Assert.True(forge.gameObject.activeSelf);
            Assert.Equal("Forge: Barbarian sword", forge.titleLabel.text);
            Assert.Equal("icon_barbarian_sword_01", forge.weaponSprite.spriteName);
            Assert.Equal("[dd0000]1[ffffff]/2", forge.materialLabel.text);
            Assert.Equal("40", forge.goldButtonValue.text);
            Assert.Equal("Success 100%", forge.goldButtonSuccess.text);
            Assert.Equal("3", forge.forgeStatsGrid.transform.GetChild(1).Find("stat_current_label").GetComponent<UILabel>().text);
            Assert.False(forge.forgeStatsGrid.transform.GetChild(0).gameObject.activeSelf);

            // With too few stones, the gold button leaves the level at 0. Buying the earth pack
            // then brings the count to 1 + 5 = 6 and the label turns white.
            forge.SendMessage("GoldButton");
            Assert.Equal(0, sword.itemLevel);
            forge.SendMessage("MaterialButton");
            Assert.Equal(6, Profile.material[1]);
            Assert.Equal("[ffffff]6[ffffff]/2", forge.materialLabel.text);

            // Success spends 2 stones (6 - 2 = 4) and 40 gold, leaving 500 - 100 - 30 - 40 = 330.
            // The forge then shows only the OK button.
            forge.SendMessage("GoldButton");
            Assert.Equal(1, sword.itemLevel);
            Assert.Equal(4, Profile.material[1]);
            Assert.Equal(500 - 100 - 30 - 40, Profile.gold);
            Assert.Equal("Upgrade succeeded!", forge.titleLabel.text);
            Assert.True(forge.okButton.activeSelf && !forge.goldButton.activeSelf);
            // About a second after a successful upgrade, the test expects the game to be paused
            // with timeScale at 0. The next line restores it so later steps run.
            EngineHost.Run(1.1f);
            Assert.Equal(0f, Time.timeScale);

            Time.timeScale = 1f;
            forge.SendMessage("OkButton");
            Profile.AddGem(10);
            // The gem chance is 0%, so the level stays 1 and the label shows it in red. The 4 gem
            // cost is still taken: 10 - 4 = 6.
            forge.SendMessage("GemButton");
            Assert.Equal(1, sword.itemLevel);
            Assert.Equal("Upgrade failed", forge.titleLabel.text);
            Assert.Equal("[dd0000]Level 1", forge.levelUpgradeLabel.text);
            Assert.Equal(6, Profile.gems);

            // Cancel closes the forge by switching its object off again.
            forge.SendMessage("CancelButton");
            Assert.False(forge.gameObject.activeSelf);
        }

        [Fact]
        public void Job_ConsumablesAreBoughtUpToTheirMaxIntoASlot()
        {
            Profile.AddGold(1000);
            MakeStore();
            StoreItem potion = Card("000Consumable01", StoreItem.ItemType.Consumable, "potion_hp_01", s => { s.consumableQtMax = 2; s.itemCost = new ItemCost(100, ItemCost.CURRENCY_TYPE.GOLD); });
            EngineHost.Frame();
            // A consumable starts as Owned, so the first tap equips it into slot 0 and records
            // slot index 0 in PlayerPrefs.
            Assert.Equal(StoreItem.State.Owned, potion.currentState);
            Assert.Equal("icon_potion_hp_01", potion.itemImageTarget.spriteName);

            Tap(potion);
            Assert.Equal(StoreItem.State.Equipped, potion.currentState);
            Assert.Same(potion, slots.slots[0]);
            Assert.Equal(0, PlayerPrefs.GetInt("potion_hp_01_SLOT"));

            // Three more taps against consumableQtMax 2 end with a quantity of 2 and 200 gold
            // spent (1000 - 800), and the slot shows the same count and icon.
            Tap(potion);
            Tap(potion);
            Tap(potion);
            Assert.Equal(2, PlayerPrefs.GetInt("potion_hp_01_QT"));
            Assert.Equal(800, Profile.gold);
            Assert.Equal("2", potion.consumableQtLabel.text);
            Assert.Equal("2", slots.slotQtLabels[0].text);
            Assert.Equal("icon_potion_hp_01", slots.slotIcons[0].spriteName);
            Assert.True(globals.itemSlotsPanel.activeSelf);
        }

        [Fact]
        public void AccessoriesBuyIntoASlotAndUpgradeTheirModifier()
        {
            Profile.AddGold(1000);
            MakeStore();
            StoreItem ring = Card("02Accessory01", StoreItem.ItemType.Accessory, "ring_damage_03", s => s.accessoryModifier = new StatModifierByLevel { StatName = StatType.Damage, ModifierType = StatModifierType.Additive, Amount = new float[] { 2, 4, 6, 8, 10, 12 } });
            EngineHost.Frame();
            // The test expects the description to be built from the accessory modifier.
            Assert.Equal("+4 damage while carried", ring.itemDescTarget.text);

            // An accessory equips into slot 0 on the first tap. Damage rises by its level 0
            // amount: 12 + 2 = 14.
            Tap(ring);
            Assert.Equal(StoreItem.State.Equipped, ring.currentState);
            Assert.Same(ring, slots.slots[0]);
            Assert.Equal(14, Damage);

            // Upgrading to level 1 costs 50 gold (900 - 50 = 850, after the 100 gold purchase),
            // and Damage becomes 12 + 4 = 16.
            Tap(ring);
            Assert.Equal(1, ring.itemLevel);
            Assert.Equal(16, Damage);
            Assert.Equal(850, Profile.gold);

            ring.useForgeUpgrade = true;
            // The ring card is used as all three forge material entries. The forge's current-stat
            // row then shows the level 1 amount of 4.
            forge.materialStoreItems = new[] { ring, ring, ring };
            Tap(ring);
            Assert.Equal("4", forge.forgeStatsGrid.transform.GetChild(1).Find("stat_current_label").GetComponent<UILabel>().text);
        }

        [Fact]
        public void Job_PacksCreditGoldGemsAndStonesAndRealMoneyGoesToBilling()
        {
            Profile.AddGem(100);
            MakeStore();
            // Buying the gold pack costs 10 of the 100 gems. The test expects 2500 gold from it.
            StoreItem gold = Card("04GoldForGems01", StoreItem.ItemType.Gold, "gold_01", s => { s.itemIAPIndex = 1; s.itemCost = new ItemCost(10, ItemCost.CURRENCY_TYPE.GEM); });
            StoreItem gems = Card("05Gems01", StoreItem.ItemType.Gem, "gems_01", s => { s.itemIAPIndex = 0; s.itemCost = new ItemCost(0, ItemCost.CURRENCY_TYPE.GOLD); });
            // The fire stone pack costs 20 gems and adds 5 stones at material index 0. Gems go
            // from 90 to 70.
            StoreItem stone = Card("000Material01", StoreItem.ItemType.ForgeStone, "stone_fire", s => { s.forgeStoneType = ItemForgeCost.UPGRADE_MATERIAL.FIRE; s.forgeStoneAmount = 5; s.itemCost = new ItemCost(20, ItemCost.CURRENCY_TYPE.GEM); });
            EngineHost.Frame();
            Assert.Equal("Fire forge stone", stone.itemNameTarget.text);

            Tap(gold);
            Assert.Equal(2500, Profile.gold);
            Assert.Equal(90, Profile.gems);
            Tap(stone);
            Assert.Equal(5, Profile.material[0]);
            Assert.Equal("5", stone.consumableQtLabel.text);
            Assert.Equal(70, Profile.gems);

            // Tapping the gem card costs no gold. The test expects gems to rise from 70 to 90.
            Tap(gems);
            Assert.Equal(90, Profile.gems);
            Assert.Equal(2500, Profile.gold);

            // BuyIAPItem alone credits nothing. Gems rise by 20 only when the billing completion
            // for the pack is reported.
            gems.BuyIAPItem();
            Assert.Equal(90, Profile.gems);
            BillingStore.CompletePurchaseForTest("gem_pack_1");
            Assert.Equal(110, Profile.gems);
            Assert.Equal(2500, Profile.gold);
        }

        [Fact]
        public void Job_SkillCardBuysAtLevelOneEquipsAndUpgrades()
        {
            Profile.AddGold(1000);
            // Captured by the local function, so assertions can read the skill object made by the
            // latest FireballCard call.
            SkillProjectile fireball = null;
            // Builds the whole scene plus a fireball skill, so it can be called again after a
            // reset. The card's itemObject is the skill.
            StoreItem FireballCard()
            {
                MakeStore();
                GameObject skillGO = Obj("Fireball");
                Add<SphereCollider>(skillGO);
                fireball = Add<SkillProjectile>(skillGO, s =>
                {
                    // Mana cost and duration are the same at every level, while damage and the
                    // caster damage buff change. So only SkillDamage and CasterBuffDamage are
                    // expected in statsToUpgrade.
                    s.skillID = "SKILL_FIREBALL"; s.manaCost = new float[] { 10, 10, 10, 10, 10 }; s.skillDamage = new float[] { 20, 25, 30, 35, 40 }; s.skillDuration = new float[] { 1, 1, 1, 1, 1 };
                    s.casterBuffs = new[] { new StatModifierByLevel { StatName = StatType.Damage, Amount = new float[] { 1, 2, 3, 4, 5 } } };
                });
                On(skillGO);
                // The "ignored" ID is replaced by the skill's skillID. The glow alpha is set to 0
                // so the later check proves the card itself lights the glow.
                StoreItem item = Card("03Skill01", StoreItem.ItemType.Skill, "ignored", s => { s.itemObject = skillGO; s.coinSprite = null; s.equippedGlowSprite.alpha = 0f; });
                EngineHost.Frame();
                return item;
            }
            StoreItem card = FireballCard();
            Assert.Equal("SKILL_FIREBALL", card.itemID);
            Assert.Equal(new[] { ItemUpgrade.UpgradeType.SkillDamage, ItemUpgrade.UpgradeType.CasterBuffDamage }, card.statsToUpgrade);

            // Buying a skill starts it at level 1, equips it into skill slot 0 and costs 100 gold.
            Tap(card);
            Assert.Equal(1, fireball.skillLevel);
            Assert.Equal(StoreItem.State.Equipped, card.currentState);
            Assert.Same(card, storeSkill.skillSlots[0]);
            Assert.Equal(1f, card.equippedGlowSprite.alpha);
            Assert.Equal(900, Profile.gold);

            // Tapping an equipped skill shows the equip panel instead of upgrading. The upgrade is
            // called directly: level 2, 100 gold spent, and the upgrade panel shown.
            Tap(card);
            Assert.True(storeSkill.equipSkillPanel.activeSelf);
            Assert.Equal(UPGRADE_RETURN.SUCCESS, card.UpgradeItem());
            Assert.Equal(2, fireball.skillLevel);
            Assert.Equal(800, Profile.gold);
            Assert.True(storeSkill.upgradeSkillPanel.activeSelf);

            // After a restart the skill is back in slot 0 with its glow lit.
            EngineHost.Reset(keepPlayerPrefs: true);
            card = FireballCard();
            Assert.Same(card, storeSkill.skillSlots[0]);
            Assert.Equal(1f, card.equippedGlowSprite.alpha);
        }

        [Fact]
        public void UpgradesAreRefusedWhenUnavailableOrUnpaid()
        {
            MakeStore();
            StoreItem sword = Sword();
            EngineHost.Frame();
            // With no gold, the tap leaves the sword Available and adds one no-gold event under
            // the weapon type and index 1.
            Tap(sword);
            Assert.Equal(StoreItem.State.Available, sword.currentState);
            Assert.Equal(1, PlayerPrefs.GetInt(PlayEvents.ItemEventKey((int)StoreItem.ItemType.Weapon, 1, (ushort)PlayEvents.ITEM_EVENT_TYPE.NO_GOLD_AVAIABLE)));
            // UpgradeItem refuses an unowned item and a max-level item with UNAVAIABLE. An owned
            // item the player can't pay for gets FAILED_BY_CHARGE instead.
            Assert.Equal(UPGRADE_RETURN.UNAVAIABLE, sword.UpgradeItem());
            sword.currentState = StoreItem.State.Owned;
            Assert.Equal(UPGRADE_RETURN.FAILED_BY_CHARGE, sword.UpgradeItem());
            sword.itemLevel = Constants.MAX_ITEM_LEVEL;
            Assert.Equal(UPGRADE_RETURN.UNAVAIABLE, sword.UpgradeItem());
        }
    }

    public class ItemUpgradeTests : StoreScene
    {
        [Fact]
        public void Job_TablesGiveAmountsPerTypeAndLevel()
        {
            MakeStore();
            ItemUpgrade upgrade = skillsPanel.GetComponent<ItemUpgrade>();
            // The static tables go from a stat type to an upgrade type and then to an icon name.
            // For Hp the result is "stats_hp".
            Assert.Equal("stats_hp", ItemUpgrade.statIconsDct[ItemUpgrade.statBuffsDct[StatType.Hp]]);

            ItemBuffs buffs = Add<ItemBuffs>(Obj("armor"), b => b.buffsByLevel = new[] { new StatModifierByLevel { StatName = StatType.Armor, Amount = new float[] { 1, 2, 3, 4, 5 } } });
            // Level 2 reads the second Amount entry, so Armor is 2 from 1, 2, 3, 4, 5.
            Assert.Equal(2, upgrade.GetAmountByType(ItemUpgrade.UpgradeType.Armor, buffs, 2));
            // A type the buffs don't have returns 0 and logs an error. SkillDamage also returns 0
            // for a plain ItemBuffs.
            Assert.Equal(0, upgrade.GetAmountByType(ItemUpgrade.UpgradeType.HP, buffs, 2));
            Assert.True(Logged("Error", "Couldn't find a(n) Hp buff"));
            Assert.Equal(0, upgrade.GetAmountByType(ItemUpgrade.UpgradeType.SkillDamage, buffs, 2));

            SkillSelfBuff vampirism = Add<SkillSelfBuff>(Obj("vampirism"), s =>
            {
                s.skillDamage = new float[] { 0, 0, 0, 0, 0 }; s.manaCost = new float[] { 5, 6, 7, 8, 9 }; s.skillDuration = new float[] { 3, 3, 3, 3, 3 };
                s.casterBuffs = new[] { new StatModifierByLevel { StatName = StatType.Hp, ModifierType = StatModifierType.PerDamagePercent, Amount = new float[] { 10, 15, 20, 25, 30 } } };
            });
            // The same level 2 to second entry rule applies to skills: vampirism is 15 from 10,
            // 15, 20, ... and mana cost is 6 from 5, 6, 7, ....
            Assert.Equal(15, upgrade.GetAmountByType(ItemUpgrade.UpgradeType.VampirismHP, vampirism, 2));
            Assert.Equal(6, upgrade.GetAmountByType(ItemUpgrade.UpgradeType.SkillManaCost, vampirism, 2));
            // StatAmountChanges is true when the values differ across levels, as mana cost does,
            // and false when they are constant, as duration is.
            Assert.True(upgrade.StatAmountChanges(ItemUpgrade.UpgradeType.SkillManaCost, vampirism));
            Assert.False(upgrade.StatAmountChanges(ItemUpgrade.UpgradeType.SkillDuration, vampirism));
        }
    }
}
