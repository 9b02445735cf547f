/*
 * Drives one store card: it restores the item's state, level, slot and quantity from PlayerPrefs
 * keys built from itemID, draws stats, stars, lock overlay and buy button, and turns taps into
 * buying, equipping or upgrading. Start wires scene objects for each ItemType and then calls Init,
 * which parses the saved State, applies star locks, re-equips saved items and registers the card
 * in a static id lookup. BuyItem and UpgradeItem charge through Profile, persist the result and
 * end by refreshing the button through UpdateBuyButton, while SetItemLevel redraws stars and card
 * info. Two static fields hold the single equipped weapon and armor, so equipping one unequips the
 * previous holder.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;

/// <summary>
/// Base class for all the in-game store items
/// </summary>
public class StoreItem : MonoBehaviour
{
	#region Inspector
	/// <summary>
	/// Selects which branches of Start, Init, BuyItem, UpgradeItem and the button methods run; Gold
	/// and Gem cards map itemIAPIndex to IAP product ids, and ForgeStone cards add upgrade material
	/// to Profile.
	/// </summary>
	public  enum ItemType
	{
		Weapon, Skill, Armor, Accessory, Consumable, Gold, Gem, ForgeStone
	}

	/// <summary>
	/// Saved as its name under the plain itemID key, for example "Equipped"; Init also parses the
	/// numeric defaults "0" as Available and "1" as Owned. UnEquipItem indexes
	/// Constants.STORE_ITEM_BUTTON by the int value, so the member order ties into saved defaults
	/// and button texts.
	/// </summary>
	public  enum State 
	{
		Available, Owned, Equipped, Locked
	}

	/// <summary>
	/// The item game object
	/// </summary>
	public  GameObject		itemObject 			= null;						

	/// <summary>
	/// The item identifier.
	/// </summary>
	public	string			itemID;				

	/// <summary>
	/// The type of store item.
	/// </summary>
	public	ItemType		type;										

	/// <summary>
	/// The index of the item on their respective itemController arrays
	/// </summary>
	public	int				itemIndex           = 0; 
	
	/// <summary>
	/// The current state of the item.
	/// </summary>
	public	State			currentState = State.Available;			
	
	/// <summary>
	/// The item level.
	/// </summary>
	public	int				itemLevel;						
	
	/// <summary>
	/// The item cost.
	/// </summary>
	public	ItemCost		itemCost						= null;		
	/// <summary>
	/// Charged by UpgradeItem when useForgeUpgrade is set, and read there for currency, cost and
	/// successChance; it is dereferenced on that path, so it must be assigned before a forge
	/// upgrade runs.
	/// </summary>
	[HideInInspector]
	public  ItemForgeCost	itemForgeCost					= null;	
	
	/// <summary>
	/// The amount of stars for unlocking the item
	/// </summary>
	public	int					starsToUnlock				= 0;					
	
	/// <summary>
	/// If the item has an upgradable stats, list them there(Like ItemBuffs or 'Skill buffs')
	/// </summary>
	public  ItemUpgrade.UpgradeType[] statsToShow ;										
	
	/// <summary>
	/// Amount of upgrade configurations(store_upgrades)
	/// </summary>
	public  ItemCost[]			upgradeCost			= new ItemCost[Constants.MAX_ITEM_LEVEL];    

	/// <summary>
	/// this upgrade items
	/// </summary>
	public bool					useForgeUpgrade = true;
	public ItemForgeCostEditor[]		forgeUpgradeCost	= new ItemForgeCostEditor[Constants.MAX_ITEM_LEVEL];

	public  UISprite			itemImageTarget;								
	public  UILabel				itemNameTarget;									
	public  UILabel				itemDescTarget;

	[HideInInspector]
	public  GameObject			playerTarget;									
	[HideInInspector]
	public  GameObject			globalsTarget;									
	
	/// <summary>
	/// Built in Start by the FindUpgradableStats overloads; entries are only appended and never
	/// cleared, so another call would add duplicates.
	/// </summary>
	[HideInInspector]
	public	List<ItemUpgrade.UpgradeType>	statsToUpgrade	= new List<ItemUpgrade.UpgradeType>();	

	/// <summary>
	/// Switched between the coin and gem icons and shown or hidden by UpdateBuyButton; skill cards
	/// look it up by scene path in Start when it is unset.
	/// </summary>
	public GameObject		 	coinSprite;										
	public GameObject			panelLocked;									
	[HideInInspector]
	public UILabel				lockedOverlayLabel;								
	
	/// <summary>
	/// Sprite names that BuyButtonUnlocked swaps onto the buttonLocked background for weapon,
	/// armor, accessory and consumable cards; the available and equipped looks share one sprite.
	/// </summary>
	private string				m_lockedSprite			= "button_disabled";	
	private string				m_unlockedSprite		= "button_green_2";		
	private string				m_equipedSprite			= "button_green_2";		
	private string				m_ownedSprite			= "button_blue_store";		
	/// <summary>
	/// For skills, UpdateLockedOverlay replaces this with every UISprite under panelLocked, and
	/// LockedOverlayActive then fades them.
	/// </summary>
	[HideInInspector]
	public UISprite[]			lockedOverlaySprites	= new UISprite[0];		

	/// <summary>
	/// the buy/upgrade/equip button
	/// </summary>
	public  GameObject			buttonLocked;									
	public  GameObject			buttonUnlocked;									
	public  GameObject			buttonOwned;									
	public  GameObject			buttonEquipped;
	
	/// <summary>
	/// Set by UpdatePrice once a store price string is on the label, so Start does not replace it
	/// with the generic buy text.
	/// </summary>
	private bool				priceSet				= false;

	/// <summary>
	/// Cached Skill of itemObject; SetItemLevel fetches it itself when it is still null.
	/// </summary>
	private Skill				skill;											
	private SkillController		playerSkillCtrl;								

	// skill specific
	[HideInInspector]
	public  GameObject			panelSkills;
	
	/// <summary>
	/// script responsible for operate the skill panel.
	/// </summary>
	[HideInInspector]
	public  StoreSkill			storeSkill 				= null;			
	/// <summary>
	/// ItemUpgrade on the skills panel, set in Start before FindUpgradableStats(Skill) uses it to
	/// decide which of three skill stats to list.
	/// </summary>
	private ItemUpgrade			itemUpgrade         	= null;			
	
	[HideInInspector]
	public  GameObject			buttonBuySkill         	= null;			
	[HideInInspector]
	public	GameObject			buttonUpgradeSkill;							
	
	[HideInInspector]
	public  UISprite			   selectedGlowSprite	= null;			
	[HideInInspector]
	public  UISprite			   equippedGlowSprite	= null;			

	/// <summary>
	/// Slot manager found by name in Start for consumables and accessories; equipping, selection
	/// and modifier refresh in Init, EquipItem, BuyItem and UpgradeItem all go through it.
	/// </summary>
	private ItemSlots			itemSlots 				= null;	

	// consumable specific
	public	int					consumableCurrentQt;						
	
	/// <summary>
	/// Cap on consumableCurrentQt: BuyItem refuses a purchase once the count reaches it, and
	/// AddQuantity clamps to it.
	/// </summary>
	public  int					consumableQtMax;							
	public  bool				consumableWholeLevel = false;				

	public  float				consumableDuration;					
	
	public  StatModifier		consumableModifier;							
	public 	StatModifierByLevel accessoryModifier;	
	
	/// <summary>
	/// Shows the consumable count, or for forge stones the material count held in Profile.
	/// </summary>
	public  UILabel				   consumableQtLabel;						
	public GameObject				consumableEffect     = null;			
	public float					consumableEffectOffsetY;			
	public AudioClip				consumableAudioEffect;					
	
	public  bool				consumableIsPotion				= false;	 
	
	public  ItemForgeCost.UPGRADE_MATERIAL	forgeStoneType;
	/// <summary>
	/// Material amount credited to Profile on each successful ForgeStone purchase and filled into
	/// the card description.
	/// </summary>
	public  int  			forgeStoneAmount				= 0;		
	
	/// <summary>
	/// Pack sizes: Start sets the card's own amount from Constants and zeroes the other one, and
	/// BuyItem and BuyIAPItem pass both on.
	/// </summary>
	public  int				goldAmount						= 0;				
	public  int				gemAmount						= 0;				
	public 	string			productID;		
	/// <summary>
	/// Index into the IAP product arrays and the Constants pack value arrays for Gold and Gem
	/// cards, so it must be within the bounds of all of them.
	/// </summary>
	public	int				itemIAPIndex					= 0;			

	/// <summary>
	/// Stays null when no object named Analytics exists, and BuyIAPItem then skips its Flurry
	/// calls.
	/// </summary>
	private Flurry			analytics						= null;			

	[HideInInspector]
	public  GameObject		parentCard;

	/// <summary>
	/// Per-level stat buffs that UpdateCardInfo reads from ItemBuffs for weapon and armor cards.
	/// </summary>
	private StatModifierByLevel[] buffs;
	private Vector3			iconSize;
	private float			statArmor;
	private int				statHP;
	private int				statMana;
	private int				statAttack;
	private int				statSkillPower;

	public  GameObject		iconArmor;
	public  GameObject		iconHp;
	public  GameObject		iconDamage;
	public  GameObject		iconMana;
	public  GameObject		iconSkills;

	/// <summary>
	/// Info labels which hold the item starting stats(like hp, attack, etc)
	/// </summary>
	public  GameObject		label01;
	public  GameObject		label02;
	public  GameObject		label03;
	public  GameObject		label04;

	/// <summary>
	/// Shared by every StoreItem; EquipItem unequips the card held here before taking its place,
	/// and UnEquipItem clears it.
	/// </summary>
	public static StoreItem	currentWeaponEquipped;
	public static StoreItem	currentArmorEquipped;

	public  UILabel			buttonLabel;

	public  GameObject		starsGrid;

	/// <summary>
	/// Fixed positions for up to four stat rows; UpdateCardInfo places the icon of the n-th buff at
	/// iconPositions[n] and its label at labelPositions[n].
	/// </summary>
	private Vector3			iconPosition01		= new Vector3(-80f, -42f, 0f);
	private Vector3			iconPosition02		= new Vector3(7f, -42f, 0f);
	private Vector3			iconPosition03		= new Vector3(-80f, -67f, 0f);
	private Vector3			iconPosition04		= new Vector3(7f, -67f, 0f);

	private Vector3			labelPosition01		= new Vector3(-37f, -39f, 0f);
	private Vector3			labelPosition02		= new Vector3(53f, -39f, 0f);
	private Vector3			labelPosition03		= new Vector3(-37f, -64f, 0f);
	private Vector3			labelPosition04		= new Vector3(53f, -64f, 0f);

	/// <summary>
	/// Four entries each, refilled from the fields above on every UpdateCardInfo call, which limits
	/// a weapon or armor card to four buffs.
	/// </summary>
	private Vector3[]		iconPositions		= new Vector3[4];
	private Vector3[]		labelPositions		= new Vector3[4];
	private GameObject[]	labels				= new GameObject[4];

	#endregion

	#region Changes

    /// <summary>
    /// PlayerPrefs key for the saved level: an itemID of A gives A_LEVEL. For skills, Start
    /// replaces itemID with the skill's skillID before Init, so every key uses that id.
    /// </summary>
    public string itemLevelKey
    {
        get
        {
            return itemID + "_LEVEL";
        }
    }

    /// <summary>
    /// Slot index key written when consumables, accessories and skills are equipped, read back by
    /// Init and deleted when a skill is unequipped.
    /// </summary>
    public string itemSlotKey
    {
        get
        {
            return itemID + "_SLOT";
        }
    }

    /// <summary>
    /// Consumable count key, read by UpdateQtLabels and BuyItem and written by BuyItem and
    /// AddQuantity.
    /// </summary>
    public string itemQtKey
    {
        get
        {
            return itemID + "_QT";
        }
    }

    #endregion

    /// <summary>
    /// Gold and Gem cards look up their store price in Awake, which runs before Start, so
    /// CheckPrice sees productID before Start may reassign it for the Regular IAP version.
    /// </summary>
    void Awake ()
    {
		if( type == ItemType.Gem || type == ItemType.Gold )
			CheckPrice();
	}
		
	/// <summary>
	/// The scene lookups come first because the per-type branches, EquipItem and Init use
	/// playerTarget and globalsTarget.
	/// </summary>
	void Start()
	{
        playerTarget = GameObject.FindWithTag("Player");
        globalsTarget = GameObject.Find("_Main Camera");
		SetupNewSpriteMethod();

		// Calculate upgrade stats to show for armor and weapon items
		if( type == ItemType.Armor )
		{
			// Armor and weapon cards list their upgradable stats from ItemBuffs and collect the
			// star sprites under starGridGO, which DrawItemLevelStars indexes by level.
			FindUpgradableStats(itemObject.GetComponent<ItemBuffs>());	
			starGrid = starGridGO.GetComponentsInChildren<UISprite>();
		}
		else if( type == ItemType.Weapon )
		{
			FindUpgradableStats(itemObject.GetComponent<ItemBuffs>());	
			starGrid = starGridGO.GetComponentsInChildren<UISprite>();
			
			// The weapon at index 0 is forced to Owned and equipped when no weapon is equipped
			// yet; equipped tutorial items are unequipped first.
			if( itemIndex == 0 )
			{
				if( Constants.tutorialItemEquiped)
				{
					TutorialController.instance.UnequipTutorialItems();
				}
				
				currentState = State.Owned;
				if( StoreItem.currentWeaponEquipped == null )
				{
					EquipItem();
				}
			}
		}
		else if( type == ItemType.Skill )
		{
			// Skill cards share one details panel, so the buy button, its label and the four
			// background objects are found by scene path rather than set on each card.
			playerSkillCtrl = playerTarget.GetComponent<SkillController>();
			panelSkills = GameObject.Find("01PanelSkills");
			storeSkill = panelSkills.GetComponent<StoreSkill>();
			buttonBuySkill = storeSkill.buyButton;
			buttonLabel = buttonBuySkill.GetComponentInChildren<UILabel>();
			
			if( coinSprite == null)
				coinSprite = GameObject.Find("_skill_details/Button_buy_skill/sprite_coin");
			
			buttonEquipped	= GameObject.Find("_skill_details/Button_buy_skill/Background_equipped");
			buttonLocked	= GameObject.Find("_skill_details/Button_buy_skill/Background_locked");
			buttonOwned		= GameObject.Find("_skill_details/Button_buy_skill/Background_owned");
			buttonUnlocked	= GameObject.Find("_skill_details/Button_buy_skill/Background_unlocked");
			
			starGrid = starGridGO.GetComponentsInChildren<UISprite>();

			// Skills upgrade through upgradeCost and never through the forge.
			useForgeUpgrade = false;
			
			if( itemObject == null)
			{
				Debug.LogError("(StoreItem:Start:ifSkill) A Skill GameObject is needed in 'Item Object'", transform);
			}
			else
			{
				skill = itemObject.GetComponent<Skill>();
				// itemID is taken from the skill so every PlayerPrefs key and the card sprite
				// follow the skill's id.
				itemID = skill.skillID;
				itemImageTarget.spriteName = itemID;               
				itemUpgrade = panelSkills.GetComponent<ItemUpgrade>();
				FindUpgradableStats(skill);
			}
		}
		
		else if( type == ItemType.Gold )
		{
			// Only the Regular IAP version overrides productID; other versions keep the inspector
			// value.
			if( Constants.IAP_VERSION == Constants.IAP_VERSIONS.Regular )
			{
				productID = IAP.instance.productsGoldRegular[itemIAPIndex];
			}
			
			// A cost below 1 hides the coin icon; the label keeps a store price that UpdatePrice
			// already wrote, otherwise it shows the localized buy text.
			if( itemCost.cost < 1 )
				coinSprite.SetActive(false);
			gemAmount = 0;
			if( !priceSet )
				buttonLabel.text = Localization.Get("STR_IAP_BUY");
            // The pack value comes from Constants by the same index: itemIAPIndex 2 credits
            // IAP_GOLD_PACK_VALUE[2] on purchase.
            goldAmount=Constants.IAP_GOLD_PACK_VALUE[itemIAPIndex];
		}
		
		else if( type == ItemType.Gem )
		{
			if( Constants.IAP_VERSION == Constants.IAP_VERSIONS.Regular )
				productID = IAP.instance.productsGemRegular[itemIAPIndex];
			
			if( itemCost.cost < 1 )
				coinSprite.SetActive(false);
			goldAmount = 0;
			if( !priceSet )
				buttonLabel.text = Localization.Get("STR_IAP_BUY");
            gemAmount=Constants.IAP_GEM_PACK_VALUE[itemIAPIndex];
		}
		else if ( type == ItemType.ForgeStone )
		{
		}
		
		// Consumables start as Owned here, but Init overwrites currentState from PlayerPrefs right
		// after.
		if( type == ItemType.Consumable )
		{
			GameObject itemSlotsGO = GameObject.Find("ItemSlots");
			itemSlots		= itemSlotsGO.GetComponent<ItemSlots>();
			
			currentState = State.Owned;
			// The icon name is looked up by itemID, so IconDictionary needs an entry for every
			// consumable and accessory id.
			itemImageTarget.spriteName = IconDictionary.consumableID_IconsDct[this.itemID];
		}
		else if ( type == ItemType.Accessory )
		{
			GameObject itemSlotsGO = GameObject.Find("ItemSlots");
            itemSlots = itemSlotsGO.GetComponent<ItemSlots>();
			itemImageTarget.spriteName = IconDictionary.consumableID_IconsDct[this.itemID];
			FindUpgradableStats();
			starGrid = starGridGO.GetComponentsInChildren<UISprite>();
		}
			
		GameObject go = GameObject.Find("Analytics");
		
		if(go!=null)
		{
			analytics 	= go.GetComponent<Flurry>();
		}
		
		// A weapon or armor saved as Equipped is equipped before Init; Init's Equipped case then
		// calls EquipItem again, which unequips the current holder, this same card, and equips it
		// once more, so its stat modifiers are deactivated and activated again.
		if( type == ItemType.Armor || type == ItemType.Weapon )
		{
			if( PlayerPrefs.GetString(itemID) == State.Equipped + string.Empty )
			{
				EquipItem();
			}
		}
		
		Init();
	}

	/// <summary>
	/// Only cards without a positive itemCost ask IAP for a price string.
	/// </summary>
	private void CheckPrice()
	{
		if( itemCost.cost > 0 )
			return;

		UpdatePrice( productID, IAP.GetPrice(productID), 0 );
	}
	
	/// <summary>
	/// Results for another product id, or for a card without itemObject, are ignored; an empty
	/// price leaves the label as it is.
	/// </summary>
	private void UpdatePrice(string productId, string price, int amount) 
	{
		if( productId != productID || this.itemObject == null )
			return;
		
		if(this.buttonLabel != null && !string.IsNullOrEmpty( price ))
		{
			buttonLabel.text		= price;
            priceSet				= true;
		}
	}

	private void Init () 
	{
		// Enum.Parse accepts both a saved name such as "Owned" and the numeric default: a
		// consumable with no saved entry gets "1", which parses to Owned, any other card gets "0",
		// Available. A stored string that is neither throws ArgumentException.
		currentState = (StoreItem.State)System.Enum.Parse( typeof(StoreItem.State), PlayerPrefs.GetString(itemID, ( this.type == ItemType.Consumable )? "1" : "0" ));

		// if should be locked
		if( this.type == ItemType.Weapon || this.type == ItemType.Armor )
		{
			// Weapon and armor locks follow the saved totalStars: with starsToUnlock 10 and 7
			// stars an Available item becomes Locked, and at 10 stars a Locked item returns to
			// Available. Owned and Equipped items are never relocked.
			if( currentState == State.Available && PlayerPrefs.GetInt("totalStars") < starsToUnlock )
			{
				currentState = State.Locked;
				PlayerPrefs.SetString(itemID, State.Locked + string.Empty);
			}
			else if( currentState == State.Locked && PlayerPrefs.GetInt("totalStars") >= starsToUnlock )
			{
				currentState = State.Available;
				PlayerPrefs.SetString(itemID, State.Available + string.Empty);
			}
			PlayerPrefs.Save();
		}
		
		// This local shadows the field, and SetItemLevel stores it there. A saved level of 0,
		// which BuyItem writes on purchase, is raised to 1 here.
		int itemLevel = PlayerPrefs.GetInt( this.itemLevelKey, 1);
		
		if( itemLevel < 1 )
			itemLevel = 1;
		
		SetItemLevel(itemLevel);
		// Only Equipped needs restoring; the other states are drawn by the refresh calls after the
		// switch.
		switch( currentState )
		{
			case State.Equipped:
				if( this.type == ItemType.Skill )
				{
					// The skill goes back to the slot EquipItem saved, with its equipped look.
					storeSkill.skillSlots[PlayerPrefs.GetInt(itemSlotKey)] = this;
					EquippedGlowActive(true);
				}
				else if( this.type == ItemType.Consumable || this.type == ItemType.Accessory )
				{
					// Consumables and accessories need the slot saved by EquipItem; without it the
					// error is logged and the item stays out of any slot.
					int slot = PlayerPrefs.GetInt(itemSlotKey, -1);
					
					if( slot == -1 )
					{
						Debug.LogError("(StoreItem) Error: Slot not found for a consumable item("+slot+")", this);
						break;
					}
					
					if( this.type == ItemType.Consumable )
						consumableCurrentQt = PlayerPrefs.GetInt(itemQtKey, 0);
					
					// For consumables the saved count is restored before the card is handed to
					// EquipConsumable.
					this.itemSlots.EquipConsumable( this, slot);
				}
				else
					EquipItem();
				break;
		}

		// These refreshes read the currentState and itemLevel settled above, so they must stay
		// after the switch.
		UpdateLockedOverlay();
		UpdateCardInfo();
		UpdateBuyButton();
		DrawItemLevelStars();
		UpdateQtLabels();

        if( this.type == ItemType.Skill)
            CheckSkillScale();


        // Remove before Add lets a second Init with the same itemID replace the entry instead of
        // throwing on a duplicate key; the card initialised last wins.
        if (type != ItemType.Gem && type != ItemType.Gold && type != ItemType.Skill)
        {
            m_itemsDict.Remove(this.itemID);
            m_itemsDict.Add(this.itemID, this);
        }
	}

    public void CheckSkillScale()
    {
        // At or below Constants.ASPECT_RATIO_3_4 the card shrinks to 0.55, the parent grid uses
        // 120-unit cells and the grandparent moves 2.5 units along x; the move is added to the
        // current position, so each call shifts it again.
        float aspect = globalsTarget.transform.GetComponent<Camera>().aspect;
        float scalePos = 2.5f;


        float aspectValue = aspect;
        if( aspectValue <= Constants.ASPECT_RATIO_3_4)
        {
            transform.localScale = new Vector3(0.55f,0.55f,1.0f);
            transform.parent.GetComponent<UIGrid>().cellWidth = 120.0f;
            transform.parent.GetComponent<UIGrid>().repositionNow = true;
            transform.parent.parent.localPosition = new Vector3(transform.parent.parent.localPosition.x + scalePos, transform.parent.parent.localPosition.y, transform.parent.parent.localPosition.z);
        }
    }
	
	/// <summary>
	/// The tutorial path skips the ownership checks in EquipItem.
	/// </summary>
	public void EquipItemTutorial( int slot = -1)
	{
		EquipItem(slot, true);
	}
	
	/// <summary>
	/// Equips without a slot, so -1 is stored as the slot for consumables, accessories and skills
	/// on this path.
	/// </summary>
	public void EquipItem()
	{
        EquipItem(-1, false);
	}
	
	/// <summary>
	/// Equips the item.
	/// </summary>
	public void EquipItem(int slot, bool tutorial = false)
	{
		// armor and weapons have a different equip treatment
		if( this.type == ItemType.Weapon || this.type == ItemType.Armor )
		{
			// the item must be owned
			if( currentState == State.Owned || currentState == State.Equipped || tutorial)
			{
				// The lock overlay is refreshed because the tutorial path bypasses the ownership
				// check.
				if( tutorial)
                    UpdateLockedOverlay();
				
				if( this.type == ItemType.Weapon ) // Weapon
				{
					// The weapon object is activated before the previous weapon is unequipped and
					// before ChangeWeapon is sent with this itemIndex; RequireReceiver makes Unity
					// log an error if nothing on the player handles it.
					itemObject.SetActive(true);	// activate the gameobject

					// unequip the current weapon
					if( StoreItem.currentWeaponEquipped != null)
					{
						StoreItem.currentWeaponEquipped.UnEquipItem();
					}
                    UpdateBuyButton();
					PlayerPrefs.SetString(this.itemID, State.Equipped + string.Empty);
					StoreItem.currentWeaponEquipped = this;

					ItemInfo itemInfo = new ItemInfo();
					itemInfo.itemIndex = itemIndex;
					playerTarget.SendMessage("ChangeWeapon", itemInfo, SendMessageOptions.RequireReceiver);
				}
				else if( this.type == ItemType.Armor ) // Armor
				{
					// unequip the current armor
					if( StoreItem.currentArmorEquipped != null)
					{
						StoreItem.currentArmorEquipped.UnEquipItem();
					}
					
					UpdateBuyButton();
					PlayerPrefs.SetString(this.itemID, State.Equipped + string.Empty);
					StoreItem.currentArmorEquipped = this;

					// Armor is passed to the player as a bare index, unlike the ItemInfo sent for
					// weapons.
					playerTarget.SendMessage("ChangeArmor", this.itemIndex, SendMessageOptions.RequireReceiver);
				}
				
				itemObject.SetActive(true);
				// Modifiers are applied at the current level; UnEquipItem and UpgradeItem
				// deactivate them with the level value they read, so that value has to match the
				// one used here.
				itemObject.GetComponent<ItemBuffs>().ActivateStatMods(GetItemLevel());
			}
		}
		
		if( this.type == ItemType.Skill )
		{

			if( this.currentState == State.Owned || this.currentState == State.Equipped  || tutorial)
			{
				if(tutorial)
				{
					// Tutorial skills are reset to level 1 and placed by StoreSkill; other equips
					// light the glow and save the slot.
					SetItemLevel(1);

					UpdateLockedOverlay();
					storeSkill.AutoEquipSkill(this.gameObject);
				}
				else
				{
                    this.EquippedGlowActive(true);
					PlayerPrefs.SetString(itemID, State.Equipped + string.Empty);
					PlayerPrefs.SetInt(itemSlotKey, slot);
				}
			}
		}

		if( this.type == ItemType.Consumable || this.type == ItemType.Accessory)
		{
			// Consumables and accessories are saved as Equipped without any ownership check, then
			// the slot display refreshes.
			PlayerPrefs.SetString(itemID, State.Equipped + string.Empty);
			PlayerPrefs.SetInt(itemSlotKey, slot);
			this.itemSlots.UpdateSlotShow();
			
			if(this.type == ItemType.Accessory)
			{
				PlayEvents.IncrementItemEvent((int)this.type, GetItemIndex(this.itemID), (ushort)PlayEvents.ITEM_EVENT_TYPE.EQUIP, 1);
			}
		}

		// This assignment runs for every type and state, including when the ownership checks above
		// did not pass.
		this.currentState = State.Equipped;
		PlayerPrefs.Save();
        UpdateBuyButton();
	}
	
	/// <summary>
	/// Uns the equip item.
	/// </summary>
	public void UnEquipItem(bool tutorial = false) 
	{
        // A normal unequip returns the item to Owned; a tutorial unequip returns it to Available.
        currentState = tutorial == false ? State.Owned : State.Available;

		PlayerPrefs.SetString(itemID, currentState + string.Empty);
		// armor and weapons have a different un-equip treatment
		if( this.type == ItemType.Weapon || this.type == ItemType.Armor )
		{
			BuyButtonUnlocked( tutorial == false ? Constants.STORE_STATE_OWNED : Constants.STORE_STATE_AVAILABLE);
			// The text is indexed by the state's int value, Owned being 1; UpdateBuyButton at the
			// end writes the label again.
			buttonLabel.text				= Constants.STORE_ITEM_BUTTON[(int)this.currentState];
			
			if( this.type == ItemType.Weapon )
			{
				StoreItem.currentWeaponEquipped = null;
			}
			else if ( this.type == ItemType.Armor )
			{
				StoreItem.currentArmorEquipped = null;
			}
            // Modifiers are removed at the current level, the value EquipItem activated them with.
            itemObject.GetComponent<ItemBuffs>().DeactivateStatMods(GetItemLevel());
		}
		else if( this.type == ItemType.Skill )
		{
			// Skills drop their slot key so no slot stays stored for an unequipped skill.
			PlayerPrefs.DeleteKey(this.itemSlotKey);
			this.EquippedGlowActive(false);

			if( tutorial )
            {
                SetItemLevel(1);
            }
		}

		PlayerPrefs.Save();
        UpdateBuyButton();
	}
	
	/// <summary>
	/// Buys the item.
	/// </summary>
	public void BuyItem()
	{
		// Taps are dispatched by type and state before any charge: locked cards only refresh their
		// look, owned or equipped skills open the equip panel while the skill controller is
		// WAITING, owned consumables and accessories are selected, equipped accessories, weapons
		// and armor upgrade, and other owned items are equipped. Only what falls through reaches
		// Profile.Charge.
		if( this.currentState == State.Locked )
		{
			if( this.type == ItemType.Weapon || this.type == ItemType.Armor )
			{			
				BuyButtonUnlocked( Constants.STORE_STATE_LOCKED);
			}
			return;
		}

		if(this.type == ItemType.Skill)
		{
			if(this.currentState == State.Owned || this.currentState == State.Equipped)
			{
				this.UpdateBuyButton();

				if( this.playerSkillCtrl.currentState == SkillController.SKILL_STATE.WAITING)
				{
					this.storeSkill.ShowEquipSkillPanel();
				}
				return;
			}
		}
		
		if(this.type == ItemType.Consumable)
		{
			if( this.currentState == State.Owned)
			{
				this.itemSlots.SelectConsumable(this);
				return;
			}
			else if( this.consumableCurrentQt >= this.consumableQtMax)
			{
				return;
			}
		}
		else if( this.type == ItemType.Accessory )
		{
			if( this.currentState == State.Owned)
			{
				this.itemSlots.SelectConsumable(this);
				return;
			}
			else if( this.currentState == State.Equipped)
			{
				// Below max level an equipped accessory upgrades, through the forge panel sent to
				// globalsTarget or directly; at max level it is only selected.
				if( this.itemLevel != Constants.MAX_ITEM_LEVEL)
				{
                    if (this.useForgeUpgrade)
                    {
                        globalsTarget.SendMessage("ShowForge", gameObject, SendMessageOptions.RequireReceiver);
                    }
                    else
                    {
                        UpgradeItem();
                    }
				}
				else
				{
					this.itemSlots.SelectConsumable(this);
				}
                return;
            }
		}
        else if (currentState == State.Equipped && type != ItemType.Consumable ) 
        {
			if( this.type == ItemType.Weapon || this.type == ItemType.Armor)
			{
				if( itemLevel != Constants.MAX_ITEM_LEVEL)
				{
				
					BuyButtonUnlocked( Constants.STORE_STATE_EQUIPPED);

                    if (useForgeUpgrade)
                    {
                        globalsTarget.SendMessage("ShowForge", gameObject, SendMessageOptions.RequireReceiver);
                    }
                    else
                    {
                        UpgradeItem();
                    }
				}
			}
			return;
        }
		else if( this.currentState == State.Owned && this.type != ItemType.Skill)
		{
			EquipItem();
			return;
		}
		
		// Profile.Charge decides the purchase; on success both analytics calls report the item
		// cost as spent currency.
		if( Profile.Charge(itemCost) )
		{
			//*** Analytics Transaction ***
			EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_BUY, this.itemID, itemCost.currency.ToString(), (long)itemCost.cost, true);
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, itemCost.currency.ToString(), itemCost.cost, "Store_" + type.ToString(), itemID);

            if ( type == ItemType.Consumable )
			{
				// The count is reread from PlayerPrefs, incremented and saved before the item is
				// auto-equipped into a slot.
				consumableCurrentQt = PlayerPrefs.GetInt(itemQtKey);
				consumableCurrentQt++;

				PlayerPrefs.SetInt(itemQtKey, consumableCurrentQt);
				
				globalsTarget.SendMessage("ShowItemSlots", true, SendMessageOptions.RequireReceiver);
				this.itemSlots.AutoEquipConsumable(this);
				UpdateQtLabels();
				PlayEvents.IncrementItemEvent((int)this.type, GetItemIndex(this.itemID), (ushort)PlayEvents.ITEM_EVENT_TYPE.BUY, 1);
			}
			else if(type == ItemType.ForgeStone )
			{
				// add stone amount to menu
				Profile.AddMaterial( this.forgeStoneType, forgeStoneAmount );
				Profile.SaveMaterial();
				
				UpdateQtLabels();
			}
			else if( type == ItemType.Gold )
			{
				Profile.AddGold( goldAmount, autoSave: true );
			}
			else if( type == ItemType.Gem )
			{
				// Gem packs are credited through AddGem with gemAmount.
				Profile.AddGem( gemAmount, autoSave: true );
			}
			else
			{
				// Other types become Owned at level 0; skills are then set to level 1 and
				// auto-equipped, accessories are auto-slotted. Init raises a saved level 0 to 1 on
				// the next load.
				PlayerPrefs.SetString(itemID, State.Owned + string.Empty);
				currentState = StoreItem.State.Owned;
				SetItemLevel(0);
	
				if(this.type == ItemType.Skill)
				{
					SetItemLevel(1);
					UpdateLockedOverlay();
					storeSkill.AutoEquipSkill(this.gameObject);
                    AchievementsManager.instance.AddToKey("UpgradeSkillCount", 1, true, true);
				}
				else if( this.type == ItemType.Accessory )
				{
					this.itemSlots.AutoEquipConsumable(this);
				}
				PlayEvents.IncrementItemEvent((int)this.type, GetItemIndex(this.itemID), (ushort)PlayEvents.ITEM_EVENT_TYPE.BUY, 1);
			}
			
			// One Save covers every PlayerPrefs write of the purchase, then the gold display and
			// the button refresh.
			PlayerPrefs.Save();
			globalsTarget.SendMessage("UpdateGoldUI");
			UpdateBuyButton();
		}
		else
		{
			if( type == ItemType.Accessory || type == ItemType.Weapon || type == ItemType.Armor || type == ItemType.Accessory || type == ItemType.Skill || type == ItemType.Consumable)
			{
				// A failed charge records the no-gold event only for item cards; gold, gem and
				// forge stone cards do nothing.
				PlayEvents.IncrementItemEvent((int)this.type, GetItemIndex(this.itemID), (ushort)PlayEvents.ITEM_EVENT_TYPE.NO_GOLD_AVAIABLE, 1);
			}
		}
	}
	
	/// <summary>
	/// Returns UNAVAIABLE for locked, available or max-level items and FAILED_BY_CHARGE when
	/// payment fails, with nothing charged in those cases. The forge path charges itemForgeCost,
	/// the other path upgradeCost indexed by the current level, so level 3 pays upgradeCost[3].
	/// </summary>
	public UPGRADE_RETURN UpgradeItem()
	{
        if (useForgeUpgrade)
        {
            if (currentState == State.Locked || currentState == State.Available)
                return UPGRADE_RETURN.UNAVAIABLE;

            if (this.itemLevel >= Constants.MAX_ITEM_LEVEL)
                return UPGRADE_RETURN.UNAVAIABLE;

            if (!Profile.Charge(itemForgeCost))
            {
                return UPGRADE_RETURN.FAILED_BY_CHARGE;
            }
        }
        else
        {
            if (currentState == State.Locked || currentState == State.Available)
                return UPGRADE_RETURN.UNAVAIABLE;

            if (this.itemLevel >= Constants.MAX_ITEM_LEVEL)
                return UPGRADE_RETURN.UNAVAIABLE;

            if (!Profile.Charge(upgradeCost[itemLevel]))
            {
                return UPGRADE_RETURN.FAILED_BY_CHARGE;
            }
        }

        // The analytics event reports the forge currency and cost when the forge path was charged,
        // on a copy, so the level's upgradeCost entry keeps its own price.
        ItemCost cost = new ItemCost(upgradeCost[itemLevel].cost, upgradeCost[itemLevel].currency);
        if (useForgeUpgrade)
        {
            cost.currency = itemForgeCost.currency;
            cost.cost = itemForgeCost.currencyCost;
        }
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, cost.currency.ToString(), cost.cost, "Upgrade", itemID);
        
        // The gold display refreshes before the roll, so a failed roll still shows the reduced
        // balance.
        globalsTarget.SendMessage("UpdateGoldUI");

		// Without the forge the chance is 100, and the float Random.Range returns at most 100, so
		// the comparison always passes. With a successChance of 75 the upgrade succeeds when the
		// roll is at most 75.
		float rnd = useForgeUpgrade ? itemForgeCost.successChance : 100f;
		
        if ( rnd >= UnityEngine.Random.Range(0.0f, 100.0f)) // Compare if under the success chance of the forge item
        {
            // SetItemLevel persists the new level; weapon and armor modifiers then move from the
            // old level to the new one, and an equipped accessory's slot modifier is removed and
            // activated again.
            SetItemLevel(GetItemLevel() + 1);

            if (type == ItemType.Armor || type == ItemType.Weapon)
            {
                itemObject.GetComponent<ItemBuffs>().DeactivateStatMods(GetItemLevel() - 1);
                itemObject.GetComponent<ItemBuffs>().ActivateStatMods(GetItemLevel());
            }
            else if (this.type == ItemType.Accessory)
            {
                int slot = this.itemSlots.FindEquippedSlot(this);
                if (slot >= 0)
                {
                    this.itemSlots.RemoveModifier(slot);
                    this.itemSlots.ActivateModifier(slot);
                }
            }
            else if (this.type == ItemType.Skill)
            {
                storeSkill.ShowUpgradeSkillPanel();
                AchievementsManager.instance.AddToKey("UpgradeSkillCount", 1, true, true);
            }

            PlayEvents.IncrementItemEvent((int)type, GetItemIndex(itemID), (ushort)PlayEvents.ITEM_EVENT_TYPE.UPGRADE_SUCCESS, 1);
            return UPGRADE_RETURN.SUCCESS;
        }

		// A failed roll still costs the charge and reports UPGRADE_FAILED.
		PlayEvents.IncrementItemEvent((int)type, GetItemIndex(itemID), (ushort)PlayEvents.ITEM_EVENT_TYPE.UPGRADE_FAILED, 1);
		
		return UPGRADE_RETURN.FAILED_BY_RANDOM;
	}
	
	/// <summary>
	/// Weapons and armor report their own itemIndex and ignore name; other types resolve name
	/// through DemonsUtils.GetItemIndex.
	/// </summary>
	private int GetItemIndex(string name)
	{
		int itemIndex = 0;
		if(type == ItemType.Armor || type == ItemType.Weapon)
		{
			itemIndex = this.itemIndex;
		}
		else
		{
			itemIndex = DemonsUtils.GetItemIndex(name);
		}
		
		return itemIndex;
	}

	/// <summary>
	/// Updates the card info.
	/// </summary>
	private void UpdateCardInfo()
	{
		iconPositions [0] = iconPosition01;
		iconPositions [1] = iconPosition02;
		iconPositions [2] = iconPosition03;
		iconPositions [3] = iconPosition04;

		labelPositions [0] = labelPosition01;
		labelPositions [1] = labelPosition02;
		labelPositions [2] = labelPosition03;
		labelPositions [3] = labelPosition04;

		labels [0] = label01;
		labels [1] = label02;
		labels [2] = label03;
		labels [3] = label04;

		// Display stats for armor and weapon items
		if (type == ItemType.Armor || type == ItemType.Weapon) {
			buffs = itemObject.GetComponent<ItemBuffs>().buffsByLevel;
			for (int index = 0; index < buffs.Length; index++) {

				string buffName = buffs[index].StatName.ToString();
				float statAmount = 0f;

				// Amount is indexed by the level itself, and level 0 also reads index 0; since
				// UpgradeItem stops at MAX_ITEM_LEVEL, Amount needs MAX_ITEM_LEVEL + 1 entries.
				if (itemLevel > 0) {
					statAmount = buffs[index].Amount [this.itemLevel];
				} else {
					statAmount = buffs[index].Amount [0];
				}

				StatModifierType statType = buffs[index].ModifierType;

				// Getting label component for setting all the stats text values
				UILabel myLabel = labels [index].GetComponent<UILabel> ();
				if (buffName == "Armor") {
					iconArmor.transform.localPosition = iconPositions [index];
					labels [index].transform.localPosition = labelPositions [index];
					iconArmor.GetComponent<UISprite> ().depth = 2;
					this.SetLabelText (myLabel, statAmount, statType);
				} else if (buffName == "Hp") {
					iconHp.transform.localPosition = iconPositions [index];
					labels [index].transform.localPosition = labelPositions [index];
					iconHp.GetComponent<UISprite> ().depth = 2;
					this.SetLabelText (myLabel, statAmount, statType);
				} else if (buffName == "Mana") {
					iconMana.transform.localPosition = iconPositions [index];
					labels [index].transform.localPosition = labelPositions [index];
					iconMana.GetComponent<UISprite> ().depth = 2;
					this.SetLabelText (myLabel, statAmount, statType);
				} else if (buffName == "Damage") {
					iconDamage.transform.localPosition = iconPositions [index];
					labels [index].transform.localPosition = labelPositions [index];
					iconDamage.GetComponent<UISprite> ().depth = 2;
					this.SetLabelText (myLabel, statAmount, statType);
				} else if (buffName == "SkillPower") {
					iconSkills.transform.localPosition = iconPositions [index];
					labels [index].transform.localPosition = labelPositions [index];
					iconSkills.GetComponent<UISprite> ().depth = 2;
					this.SetLabelText (myLabel, statAmount, statType);
				}
			}
			// Hide stat icons without any stat showing on the label component
			if (iconSkills.GetComponent<UISprite> ().depth < 0) {
				iconSkills.GetComponent<UISprite> ().depth = 2;
				iconSkills.transform.localScale = new Vector3 (0, 0, 0);
			}
			if (iconDamage.GetComponent<UISprite> ().depth < 0) {
				iconDamage.GetComponent<UISprite> ().depth = 2;
				iconDamage.transform.localScale = new Vector3 (0, 0, 0);
			}
			if (iconMana.GetComponent<UISprite> ().depth < 0) {
				iconMana.GetComponent<UISprite> ().depth = 2;
				iconMana.transform.localScale = new Vector3 (0, 0, 0);
			}
			if (iconHp.GetComponent<UISprite> ().depth < 0) {
				iconHp.GetComponent<UISprite> ().depth = 2;
				iconHp.transform.localScale = new Vector3 (0, 0, 0);
			}
			if (iconArmor.GetComponent<UISprite> ().depth < 0) {
				iconArmor.GetComponent<UISprite> ().depth = 2;
				iconArmor.transform.localScale = new Vector3 (0, 0, 0);
			}
		} else if (type == ItemType.Accessory) {
			// The description is the localized template of the label's UILocalize key with the
			// modifier amount at the current level filled into {0}.
			string key = this.itemDescTarget.gameObject.GetComponent<UILocalize> ().key;
            this.itemDescTarget.text = string.Format(Localization.Get(key), this.accessoryModifier.Amount[GetItemLevel()].ToString());
		} else if (type == ItemType.ForgeStone) {
			itemNameTarget.text = string.Format(Localization.Get("STR_SHOP_FORGESTONE"), ItemForgeCost.UpgradeMaterialName (forgeStoneType), Localization.Get("STR_FORGESTONE"));
			itemDescTarget.text = string.Format(Localization.Get("STR_SHOP_FORGESTONE_DESC"), forgeStoneAmount.ToString(), ItemForgeCost.UpgradeMaterialName (forgeStoneType));
		}
	}

	// offset label to adjust text alignment
	int OFFSET_LABEL_ADDITIVE = 20 ;
	int OFFSET_LABEL_PERSECOND = 10 ;
	int OFFSET_LABEL_MAX = 5;

	// Set the label text for each store Item Card main stats
	void SetLabelText(UILabel label, float amount, StatModifierType modifierType){
		// Additive and AdditiveMaxValue texts carry NGUI colour tags, and each case shifts the
		// label left by its own offset. Format "00" pads to two digits and rounds: 5 shows +05,
		// 12.6 shows +13, -4 shows -04. Per-second amounts print as they are, such as +1.5/sec,
		// and a non-positive max value has no space, MAX-3. Other modifier types leave the label
		// untouched.
		switch (modifierType) {
		case StatModifierType.Additive:
			if (amount > 0) {
				label.text = "[3ce900]+" + amount.ToString ("00");
				label.transform.localPosition = new Vector3 (label.transform.localPosition.x - OFFSET_LABEL_ADDITIVE, label.transform.localPosition.y,label.transform.localPosition.z);
			} else {
				label.text = "[e90000]" + amount.ToString ("00");
				label.transform.localPosition = new Vector3 (label.transform.localPosition.x - OFFSET_LABEL_ADDITIVE, label.transform.localPosition.y,label.transform.localPosition.z);
			}
			break;
		case StatModifierType.AdditivePerSecond:// offset adjusted
			if (amount > 0) {
				label.text = "+" + amount.ToString () + "/sec";
				label.transform.localPosition = new Vector3 (label.transform.localPosition.x - OFFSET_LABEL_PERSECOND, label.transform.localPosition.y,label.transform.localPosition.z);
			} else {
				label.text = amount.ToString () + "/sec";
				label.transform.localPosition = new Vector3 (label.transform.localPosition.x - OFFSET_LABEL_PERSECOND, label.transform.localPosition.y,label.transform.localPosition.z);
			}
			break;
		case StatModifierType.AdditiveMaxValue:
			if (amount > 0) {
				label.text = "[3ce900]MAX +" + amount.ToString ();
				label.transform.localPosition = new Vector3 (label.transform.localPosition.x - OFFSET_LABEL_MAX, label.transform.localPosition.y,label.transform.localPosition.z);
			} else {
				label.transform.localPosition = new Vector3 (label.transform.localPosition.x - OFFSET_LABEL_MAX, label.transform.localPosition.y,label.transform.localPosition.z);
				label.text = "[e90000]MAX" + amount.ToString ();
			}
			break;
		}
	}
	
	/// <summary>
	/// Finds the upgradable stats.
	/// </summary>
	/// <param name='skill'>
	/// Skill.
	/// </param>
	private void FindUpgradableStats(Skill skill)
	{
		if( this.itemUpgrade.StatAmountChanges( ItemUpgrade.UpgradeType.SkillDamage, skill ) )
		{
			statsToUpgrade.Add( ItemUpgrade.UpgradeType.SkillDamage );
		}
		if( this.itemUpgrade.StatAmountChanges( ItemUpgrade.UpgradeType.SkillManaCost, skill ) )
		{
			statsToUpgrade.Add( ItemUpgrade.UpgradeType.SkillManaCost );
		}
		if( this.itemUpgrade.StatAmountChanges( ItemUpgrade.UpgradeType.SkillDuration, skill ) )
		{
			statsToUpgrade.Add( ItemUpgrade.UpgradeType.SkillDuration );
		}
		
		foreach( StatModifierByLevel buff in skill.casterBuffs)
		{
			// Hardcoded exception for vampirism skill
			if( skill.skillID == "SKILL_VAMPIRISM" && buff.ModifierType == StatModifierType.PerDamagePercent && buff.StatName == StatType.Hp)
			{
				statsToUpgrade.Add( ItemUpgrade.UpgradeType.VampirismHP );
			}
			else
			{
				statsToUpgrade.Add( ItemUpgrade.casterBuffsDct[buff.StatName] );
			}
		}
		foreach( StatModifierByLevel buff in skill.enemyBuffs)
		{
			statsToUpgrade.Add( ItemUpgrade.enemyBuffsDct[buff.StatName] );
		}
	}
	
	/// <summary>
	/// Finds the upgradable stats.
	/// </summary>
	/// <param name='itemBuffs'>
	/// Item buffs.
	/// </param>
	private void FindUpgradableStats(ItemBuffs itemBuffs)
	{
		foreach( StatModifierByLevel buff in itemBuffs.buffsByLevel)
		{
			statsToUpgrade.Add( ItemUpgrade.statBuffsDct[buff.StatName] );
		}
	}
	
	/// <summary>
	/// Accessories contribute their single modifier's stat.
	/// </summary>
	private void FindUpgradableStats()
	{
		statsToUpgrade.Add( ItemUpgrade.statBuffsDct[accessoryModifier.StatName] );
	}
	
	/// <summary>
	/// Updates the buy button.
	/// </summary>
	public void UpdateBuyButton()
	{
		// Gold and Gem cards with a cost below 1 only centre their label and keep the price text
		// set elsewhere.
		if(this.type == ItemType.Gold || this.type == ItemType.Gem)
		{
			if(itemCost.cost < 1)
			{
				this.buttonLabel.transform.localPosition = new Vector3(0.0f, buttonLabel.transform.localPosition.y, buttonLabel.transform.localPosition.z);
				return;
			}
		}
		
		string buttonLocString = string.Empty;
		bool alignLeft = false;
		
		// The coin icon follows itemCost's currency at level 0 or below and upgradeCost[itemLevel
		// - 1] otherwise, so level 2 reads upgradeCost[1]; a missing coinSprite is skipped.
		if( itemLevel <= 0 )
		{
			if( itemCost.currency == ItemCost.CURRENCY_TYPE.GOLD )
			{
                if (this.coinSprite != null)
                {
                    this.coinSprite.GetComponent<UISprite>().spriteName = "icon_coin";
                }
            }
            else if (itemCost.currency == ItemCost.CURRENCY_TYPE.GEM && this.coinSprite != null)
            {
                this.coinSprite.GetComponent<UISprite>().spriteName = "icon_gem";
            }
		}
		else if( upgradeCost[itemLevel - 1].currency == ItemCost.CURRENCY_TYPE.GOLD )
		{
            if (this.coinSprite != null)
            {
                this.coinSprite.GetComponent<UISprite>().spriteName = "icon_coin";
            }
        }
        else if (upgradeCost[itemLevel - 1].currency == ItemCost.CURRENCY_TYPE.GEM && this.coinSprite != null)
        {
            this.coinSprite.GetComponent<UISprite>().spriteName = "icon_gem";
        }
	
		// Available shows the cost with the coin, Owned the equip text, Locked an empty label, and
		// Equipped the equipped text with the variations below.
		switch( this.currentState )
		{ 
			 case State.Available:
				BuyButtonUnlocked( Constants.STORE_STATE_AVAILABLE);
				buttonLocString 	= this.itemCost.cost.ToString();
				alignLeft			= false;
				if( coinSprite != null)
					coinSprite.SetActive(true);
	        break;

			     case State.Equipped:
				BuyButtonUnlocked( Constants.STORE_STATE_EQUIPPED);
				buttonLocString 	= Localization.Get("STR_EQUIPPED");
				alignLeft			= true;
				if( this.coinSprite != null)
					this.coinSprite.SetActive(false);
				
				
				// Equipped consumables stay purchasable in BuyItem, so they show their cost
				// instead.
				if(this.type == ItemType.Consumable )
				{
					buttonLocString 	= this.itemCost.cost.ToString();
					alignLeft			= false;
					if( this.coinSprite != null)
						this.coinSprite.SetActive(true);
				}	
				else if(type == ItemType.Skill)
				{
					// While the skill controller is not WAITING the skill button takes the locked
					// look, matching BuyItem, which only opens the equip panel in WAITING.
					if( this.playerSkillCtrl != null && this.playerSkillCtrl.currentState != SkillController.SKILL_STATE.WAITING)
           		 	{
						BuyButtonUnlocked( Constants.STORE_STATE_LOCKED);
            		}
					
				}
				else if(this.type == ItemType.Weapon || this.type == ItemType.Armor || this.type == ItemType.Accessory)
				{
					// Below max level the equipped weapon, armor or accessory button offers an
					// upgrade.
					if(itemLevel != Constants.MAX_ITEM_LEVEL)
					{
						buttonLocString = Localization.Get("STR_UPGRADE");
					}
				}

	        break;
		
			case State.Owned:
				BuyButtonUnlocked( Constants.STORE_STATE_OWNED);
				buttonLocString 	= Localization.Get("STR_EQUIP");
				alignLeft			= true;
				if( this.coinSprite != null)
					this.coinSprite.SetActive(false);
			
				if(this.type == ItemType.Skill)
				{
					if( this.playerSkillCtrl.currentState != SkillController.SKILL_STATE.WAITING)
           		 	{
						BuyButtonUnlocked( Constants.STORE_STATE_LOCKED);
            		}
				}
	        break;

		    case State.Locked:
				BuyButtonUnlocked( Constants.STORE_STATE_LOCKED);
				buttonLocString 	= string.Empty;
				alignLeft			= false;
				if( this.coinSprite != null)
					this.coinSprite.SetActive(true);
			break;
		}
		
		buttonLabel.text = buttonLocString;
		// Left-aligned labels sit at x 0 and the others at x 12, which are exactly the cases above
		// that show the coin.
		this.buttonLabel.transform.localPosition = new Vector3(alignLeft ? 0f : 12f, buttonLabel.transform.localPosition.y, buttonLabel.transform.localPosition.z);
	}
	
	void SetButtonActive( GameObject button, bool active )
	{
	}
	
	/// <summary>
	/// Weapon, armor, accessory and consumable cards must carry a UIButton; they keep only
	/// buttonLocked visible and tint it, while BuyButtonUnlocked swaps its sprite per state. Forge
	/// stone, gem and gold cards tint buttonUnlocked and tolerate a missing UIButton; skills are
	/// left alone and switch backgrounds by depth.
	/// </summary>
	private void SetupNewSpriteMethod()
	{
		if( type == ItemType.Accessory || type == ItemType.Weapon|| type == ItemType.Armor|| type == ItemType.Consumable)
		{
			UIButton btn = GetComponent<UIButton>();
			btn.enabled = true;
			btn.tweenTarget = buttonLocked;			
			btn.defaultColor = Color.white;
			btn.pressed = btn.disabledColor = new Color(0.5f, 0.5f, 0.5f);
			btn.duration = 0.16f;
			
			this.buttonUnlocked.SetActive(false);
			this.buttonOwned.SetActive(false);
			this.buttonEquipped.SetActive(false);
		}
		
		if( type == ItemType.ForgeStone || type == ItemType.Gem || type == ItemType.Gold)
		{
			UIButton btn = GetComponent<UIButton>();
			if( btn != null )
			{
				btn.enabled = true;
				btn.tweenTarget = buttonUnlocked;	
				btn.defaultColor = Color.white;
				btn.pressed = btn.disabledColor = new Color(0.5f, 0.5f, 0.5f);
				btn.duration = 0.16f;
			}
		}
	}
	
	/// <summary>
	/// Buys the button state.
	/// </summary>
	/// <param name='state'>
	/// State.
	/// </param>
	private void BuyButtonUnlocked( int state )
	{
		// Gold and forge stone cards keep their look; every type not listed in the next branch,
		// which means skills and gems, falls to the depth switch at the end.
		if( this.type == ItemType.Gold || this.type == ItemType.ForgeStone)
			return;

		// These four types re-enable the button and swap the single background sprite; an equipped
		// weapon, armor or accessory at max level disables the button.
		if( type == ItemType.Accessory || type == ItemType.Weapon || type == ItemType.Armor || type == ItemType.Consumable)
		{
			if( GetComponent<UIButton>() != null )
			{
				GetComponent<UIButton>().isEnabled = true;
			}
			
			if( state == Constants.STORE_STATE_LOCKED)
			{
				buttonLocked.GetComponent<UISprite>().spriteName = m_lockedSprite;
			}
			else if( state == Constants.STORE_STATE_AVAILABLE)
			{
				buttonLocked.GetComponent<UISprite>().spriteName = m_unlockedSprite;
			}
			else if( state == Constants.STORE_STATE_OWNED)
			{
				buttonLocked.GetComponent<UISprite>().spriteName = m_ownedSprite;
			}
			else if( state == Constants.STORE_STATE_EQUIPPED)
			{
				buttonLocked.GetComponent<UISprite>().spriteName = m_equipedSprite;
				
				if( type == ItemType.Weapon || type == ItemType.Armor || type == ItemType.Accessory )
				{
					if( itemLevel == Constants.MAX_ITEM_LEVEL)
					{
						GetComponent<UIButton>().isEnabled = false;
					}
				}
			}
		}
		else // Skills
		{
			// All four backgrounds drop to depth 6 and the one for the requested state rises to 7
			// so it draws above the rest; an unknown state leaves all at 6.
			buttonLocked.GetComponent<UISprite>().depth = 6;
			buttonUnlocked.GetComponent<UISprite>().depth = 6;
			buttonOwned.GetComponent<UISprite>().depth = 6;
			buttonEquipped.GetComponent<UISprite>().depth = 6;
	
			if( state == Constants.STORE_STATE_LOCKED)
			{
				buttonLocked.GetComponent<UISprite>().depth = 7;
			}
			else if( state == Constants.STORE_STATE_AVAILABLE)
			{
				buttonUnlocked.GetComponent<UISprite>().depth = 7;
			}
			else if( state == Constants.STORE_STATE_OWNED)
			{
				buttonOwned.GetComponent<UISprite>().depth = 7;
			}
			else if( state == Constants.STORE_STATE_EQUIPPED)
			{
				buttonEquipped.GetComponent<UISprite>().depth = 7;
			}
		}
	}
	
	/// <summary>
	/// Updates the locked overlay.
	/// </summary>
	private void UpdateLockedOverlay()
	{
		string stringLabel = string.Empty;
		
		// Stars still missing: 12 required with 9 earned gives 3 and the plural text, while
		// exactly 1 picks the singular one.
		int starAmount = starsToUnlock - PlayerPrefs.GetInt("totalStars");
		
		// Skill cards show the required total rather than the missing count and fade their overlay
		// sprites; an Equipped skill matches no case and keeps its current overlay.
		if( type == ItemType.Skill )
		{
			if( this.lockedOverlaySprites != null)
			{
				this.lockedOverlaySprites = this.panelLocked.GetComponentsInChildren<UISprite>();
			}
			
			stringLabel = starsToUnlock.ToString();
			lockedOverlayLabel = panelLocked.transform.Find("label_level_required").GetComponent<UILabel>();
			
			switch( this.currentState )
			{ 
				case State.Available:
					LockedOverlayActive(false);
				break;
				case State.Owned:
					LockedOverlayActive(false);
				break;
				case State.Locked:
					LockedOverlayActive(true);
				break;
			}
		}
		else if( panelLocked != null)
		{	
			// Other cards hide the panel unless Locked; a locked card moves the panel to y -151, z
			// -20 and hides the sibling star grid by scaling it to zero.
			if(this.currentState != State.Locked)
			{
				panelLocked.SetActive(false);
				return;
			}
			
			panelLocked.transform.localPosition = new Vector3(panelLocked.transform.localPosition.x, -151f, -20f);
			//setting grid sibling visibility
			if( transform.parent.Find("grid_star_slots") != null )
			{
				starsGrid = transform.parent.Find("grid_star_slots").gameObject;
				starsGrid.transform.localScale = new Vector3(0,0,0);
			}
			
			stringLabel	= string.Format( Localization.Get(starAmount == 1 ? "STR_LOCKED_STAR" : "STR_LOCKED_STARS"), starAmount);
			lockedOverlayLabel = panelLocked.transform.Find("label_level_required").GetComponent<UILabel>();
		}
		
		// The label is written only when one is assigned, so a non-skill card without panelLocked
		// changes no text.
		if( lockedOverlayLabel != null )
		{
			lockedOverlayLabel.text = stringLabel;
		}
	}
	
	/// <summary>
	/// Showing sets the sprite_locked_bg background to 0.82 alpha and all other overlay sprites and
	/// the label to full; hiding sets all of them to 0. lockedOverlayLabel must be assigned first,
	/// as UpdateLockedOverlay does.
	/// </summary>
	private void LockedOverlayActive( bool b )
	{
		if( b )
		{
			for(int i=0; i < lockedOverlaySprites.Length; i++)
			{
				if( lockedOverlaySprites[i].transform.name == "sprite_locked_bg")
				{
					lockedOverlaySprites[i].alpha = 0.82f;
				}
				else
				{
					lockedOverlaySprites[i].alpha = 1f;
				}
			}
			lockedOverlayLabel.alpha		= 1f;
		}
		else
		{
			for(int i=0; i < lockedOverlaySprites.Length; i++)
			{
				lockedOverlaySprites[i].alpha = 0f;
			}
			lockedOverlayLabel.alpha		= 0f;
		}
	}
	
	public void SelectedGlowActive( bool b )
	{
		if( b )
		{
			this.selectedGlowSprite.alpha	= 1f;
		}
		else
		{
			this.selectedGlowSprite.alpha	= 0f;
		}
	}
	
	private void EquippedGlowActive( bool b )
	{
		if( b )
		{
			this.equippedGlowSprite.alpha	= 1f;
		}
		else
		{
			this.equippedGlowSprite.alpha	= 0f;
		}
	}
	 
	public int GetItemLevel()
	{
		return this.itemLevel;
	}
	
	/// <summary>
	/// Level changes go through here: skills push the level to their Skill component, then the
	/// level is saved and stars and card info redraw. PlayerPrefs is saved on each call, including
	/// the two back-to-back calls BuyItem makes for skills.
	/// </summary>
	public void SetItemLevel( int level )
	{
		this.itemLevel = level;
		
		if( this.type == ItemType.Skill )
		{
			if(skill == null)
			{
				skill = this.itemObject.GetComponent<Skill>();
			}
			
			skill.SetSkillLevel( level );
		}
		
		PlayerPrefs.SetInt( this.itemLevelKey, GetItemLevel());
		PlayerPrefs.Save();
		DrawItemLevelStars();
		UpdateCardInfo();
	}
	
	/// <summary>
	/// Sized to MAX_ITEM_LEVEL until Start replaces it with the UISprite children of starGridGO,
	/// whose count then bounds the levels that can be drawn.
	/// </summary>
	[HideInInspector]
	public UISprite[] starGrid = new UISprite[Constants.MAX_ITEM_LEVEL];
    public GameObject starGridGO;
	
	/// <summary>
	/// Locked cards draw nothing. Weapons, armor and accessories light stars 0 to itemLevel - 1 and
	/// never dim any, so itemLevel must not exceed starGrid's length; skills refetch the sprites if
	/// an entry is missing and set every star on or off, so level 2 of 5 shows two.
	/// </summary>
	private void DrawItemLevelStars()
	{
		if( currentState != State.Locked)
		{
			if (type == ItemType.Accessory || type == ItemType.Weapon || type == ItemType.Armor ) 
			{
				for(int i=0; i < itemLevel; i++)
				{
					this.starGrid[i].alpha = 1f;
				}
			}
			else if(type == ItemType.Skill) 
			{
				for(int i=0; i < starGrid.Length; i++)
				{
					if( starGrid[i] == null)
					{
						starGrid = starGridGO.GetComponentsInChildren<UISprite>();
					}
					starGrid[i].alpha = (i < itemLevel) ? 1f : 0f;
				}
			}
		}
	}
	
	/// <summary>
	/// Consumables reread their count from PlayerPrefs, so the label follows the saved value; forge
	/// stone counts are capped at 99 for display only, so 150 shows 99.
	/// </summary>
	public void UpdateQtLabels()
	{
		if(type == ItemType.Consumable)
		{
            consumableCurrentQt = PlayerPrefs.GetInt(itemQtKey, 0);
            
			consumableQtLabel.text = consumableCurrentQt.ToString();
				
			this.itemSlots.UpdateSlotShow();

		}
		else if( type == ItemType.ForgeStone)
		{
			int amount = Profile.material[(int)forgeStoneType];
			
			if( amount >= 99 )
				amount = 99;
			
			consumableQtLabel.text = amount.ToString();
		}
	}

	/// <summary>
	/// The pack amounts are copied onto IAP.instance before BuyProduct is requested with the
	/// regular product id at itemIAPIndex, not the productID field; the Cheat IAP version skips the
	/// request but still sets the amounts and sends the Flurry events.
	/// </summary>
	public void BuyIAPItem()
	{
		if(productID != null)
		{
			IAP.instance.goldAmount = goldAmount;
			IAP.instance.gemAmount = gemAmount;
			
			if (Melmera.DebugU.enabled) Debug.Log(productID+" PURCHASE");
			if( this.type == ItemType.Gold )
			{
				if( Constants.IAP_VERSION != Constants.IAP_VERSIONS.Cheat )
				{
					IAP.instance.BuyProduct( IAP.instance.productsGoldRegular[this.itemIAPIndex] );
				}
			}
			else if( this.type == ItemType.Gem )
			{
				if( Constants.IAP_VERSION != Constants.IAP_VERSIONS.Cheat )
				{
					IAP.instance.BuyProduct( IAP.instance.productsGemRegular[this.itemIAPIndex] );
				}
			}
			
			if( analytics != null )
			{
				analytics.AddData(Constants.FLURRY_IAP_CLICK, this.productID);
				analytics.SendData(Constants.FLURRY_PURCHASE);
			}
		}
	}
	
	/// <summary>
	/// Adds to the consumable count and clamps at consumableQtMax: with 4 held, a max of 5 and 3
	/// added, 5 is stored. PlayerPrefs is written without Save, and UpdateQtLabels then rereads the
	/// value just set; other types are ignored.
	/// </summary>
	public void AddQuantity( int qt )
	{
		if(this.type == ItemType.Consumable)
		{
			if( consumableCurrentQt + qt > consumableQtMax)
			{
				consumableCurrentQt = consumableQtMax;
			}
			else
			{
				consumableCurrentQt += qt;
			}

			PlayerPrefs.SetInt(itemQtKey, consumableCurrentQt);
			
			UpdateQtLabels();
		}
	}

    /// <summary>
    /// Static id lookup filled by Init for every type except Gem, Gold and Skill; GetItem returns
    /// null for ids not registered, including before that card's Start has run.
    /// </summary>
    private static Dictionary<string, StoreItem> m_itemsDict = new Dictionary<string, StoreItem>();

    public static StoreItem GetItem(string id)
    {
        if (m_itemsDict.ContainsKey(id))
        {
            return m_itemsDict[id];
        }

        return null;
    }
}
