using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlayerControllerMP : Photon.MonoBehaviour {
	public STATE state;

	private Transform myTransform;

	public Animation myAnimation;								//El objeto que controla las animaciones
	
	private CharacterController characterController;			//El CController que controla las dinamicas fisicas

	private UIButtonExtended attackButton;
	
	
	protected UISlider lifeBar;

	public Vector3 horizontalVelocity;

	public float walkAnimationSpeedModifier = 2.5f;
	public float runAnimationSpeedModifier = 0.5f;
	
	public float walkToRunSpeed = 10.0f;
	
	public float attackSpeed = 2.0f;							// attack animation playback speed 
	public float inputCheckTime = 0.15f;						// amount of time to check for player input for combos
	public float lastInputTime = 0.0f;
	
	public float minimumReceivedDamage = 0.2f;

	public GameObject[] armors;
	
	public GameObject weaponHand;								// left or right weantObject each has child objects for each weapon
	public GameObject[] weapons; 								//Active weapon index based on currentWeapon static variable
	public GameObject shieldHand;								// left or right weantObject each has child objects for each weapon
	public GameObject[] shields;
	
	public ItemInfo weaponInfo = new ItemInfo();
	
	public Weapon activeWeapon;
	
	public int attackType = 0;
	public int receivedAttackType = 1;

	public int queuedAttacks = 0; 								// number of queued attacks
	public bool wasInterrupted = false; 						// determines whether attack was interrupted 
	
	public float pseudoLife = 100;
	public float pseudoMaxLife = 100;
	
	
	/// <summary>
	/// Caches components and tunes animation clips once; attack clips use WrapMode.Once so
	/// isPlaying turns false and the combo loop in Attack can advance.
	/// </summary>
	public virtual void Awake () {
		myTransform = transform;
		characterController = GetComponent<CharacterController>();
		myAnimation.wrapMode = WrapMode.Loop;

		// Multiplies the clip's current speed, so calling this again would compound the modifier.
		myAnimation[Globals.ANIM_RUN].speed = myAnimation[Globals.ANIM_RUN].speed*runAnimationSpeedModifier;
		myAnimation[Globals.ANIM_WALK].speed = myAnimation[Globals.ANIM_WALK].speed*walkAnimationSpeedModifier;

		myAnimation[Globals.ANIM_ATTACK1].speed = attackSpeed;
		myAnimation[Globals.ANIM_ATTACK1].wrapMode = WrapMode.Once;
		myAnimation[Globals.ANIM_ATTACK2].speed = attackSpeed;
		myAnimation[Globals.ANIM_ATTACK2].wrapMode = WrapMode.Once;
		myAnimation[Globals.ANIM_ATTACK3].speed = attackSpeed;
		myAnimation[Globals.ANIM_ATTACK3].wrapMode = WrapMode.Once;
		
		lifeBar = GameObject.Find("PlayerLifeBar").GetComponent<UISlider>();
	}
	
	/// <summary>
	/// Hides every armor and every weapon child before equipping, so only the weapon chosen by
	/// ChangeWeapon stays visible.
	/// </summary>
	public virtual void Start (){
		//Inicializa el boton de ataque
		attackButton = GameObject.FindWithTag("AttackButton").GetComponent<UIButtonExtended>();

		for(int i = 0; i < armors.Length; i++)
			armors[i].SetActive(false);

		for(int i=0; i < weaponHand.transform.GetChildCount(); ++i)
			weaponHand.transform.GetChild(i).gameObject.SetActive(false);
		
		shieldHand.SetActive(false);		
		
		weaponInfo.itemIndex = 3;
		ChangeWeapon (weaponInfo);
	}

	/// <summary>
	/// Deactivates the previous weapon by the stored index before overwriting it; both indices must
	/// be valid for the weapons array or this throws.
	/// </summary>
	public virtual void ChangeWeapon(ItemInfo _weaponInfo){
		weaponInfo = _weaponInfo;
		
		weapons[Profile.currentWeapon].SetActive(false);
		Profile.currentWeapon = weaponInfo.itemIndex;

		PlayerPrefs.SetInt(Profile.PLAYERPREF_WEAPON, weaponInfo.itemIndex);
		PlayerPrefs.Save();

		weapons[weaponInfo.itemIndex].SetActive(true);
		activeWeapon = weapons[weaponInfo.itemIndex].GetComponent<Weapon>();
	}
	
	/// <summary>
	/// Attack starts only for the local owner and only from states that are not already attacking,
	/// dying, dead, spawning, using a skill or respawning.
	/// </summary>
	public virtual void Update () {
		if(attackButton.isClicked &&
			photonView.isMine &&
			state != STATE.DYING &&
			state != STATE.DEAD &&
			state != STATE.SPAWN &&
			state != STATE.ATTACK &&
			state != STATE.SKILL &&
			state != STATE.RESPAWN)
				ChangeState(STATE.ATTACK);
		
		
		// Vertical speed is dropped so falling or jumping never counts as walking.
		horizontalVelocity = characterController.velocity;
		horizontalVelocity.y = 0;
		
		switch(state) {
		case STATE.IDLE:
			if(horizontalVelocity.magnitude > 0 && photonView.isMine) ChangeState(STATE.WALK);
			break;
			
		case STATE.WALK:
			if(horizontalVelocity.magnitude <= 0 && photonView.isMine) ChangeState(STATE.IDLE);
			// Both checks run in the same frame; a speed above walkToRunSpeed moves WALK straight
			// to RUN.
			if(horizontalVelocity.magnitude > walkToRunSpeed && photonView.isMine) ChangeState(STATE.RUN);
			break;
			
		case STATE.RUN:
			// Exactly walkToRunSpeed keeps RUN, since the test is strictly less than.
			if(horizontalVelocity.magnitude < walkToRunSpeed && photonView.isMine) ChangeState(STATE.WALK);
			break;
			
		case STATE.ATTACK:
			
			break;
		}
	}
	
	/// <summary>
	/// While DYING or DEAD only SPAWN or RESPAWN are accepted; every other request returns without
	/// changing state.
	/// </summary>
	public virtual void ChangeState(STATE newState) {
		switch(state){
		case STATE.DYING:
		case STATE.DEAD:
			switch(newState){
			case STATE.SPAWN:
			case STATE.RESPAWN:
				break;
			default:
				return;
			}
			break;
		}		

		state = newState;
		
		switch(newState) {
		case STATE.SPAWN:
		case STATE.IDLE:
			// SPAWN is never kept as a state; it is turned into IDLE right after being set.
			if(newState == STATE.SPAWN) state = STATE.IDLE;
			myAnimation.CrossFade(Globals.ANIM_IDLE);
			characterController.SimpleMove(Vector3.zero);
			break;
		case STATE.WALK:
			myAnimation.Rewind(Globals.ANIM_WALK);
			myAnimation.CrossFade(Globals.ANIM_WALK);			
			break;
		case STATE.RUN:
			myAnimation.Rewind(Globals.ANIM_RUN);
			myAnimation.CrossFade(Globals.ANIM_RUN);
			break;
		case STATE.ATTACK:
			StartCoroutine(Attack());
			break;
		}
	}

	public virtual void AttackButton () {
		// A press during a combo is queued by Attack, which reads the button itself.
		if(state != STATE.ATTACK) ChangeState(STATE.ATTACK);
	}

	/// <summary>
	/// Plays a combo of up to three attacks; clicks during an animation queue one more swing,
	/// capped at two queued.
	/// </summary>
	public virtual IEnumerator Attack () {
		queuedAttacks = 1; 
		wasInterrupted = false;
		
		attackType = 0;
		receivedAttackType = 1;		
		lastInputTime = Time.time;
		
		while(queuedAttacks > 0) {
			if(state == STATE.ATTACK) {
				// Cycles 1, 2, 3 then back to 1; case 4 is never reached because of the wrap
				// below.
				attackType++;
				
				// toggle attacks 
				if(!photonView.isMine && receivedAttackType != attackType)
					attackType =receivedAttackType;
				
				if(attackType > 3) attackType = 1;
				
				string anim = null;
				switch(attackType) {
				case 1: anim = Globals.ANIM_ATTACK1; break;
				case 2: anim = Globals.ANIM_ATTACK2; break;
				case 3: anim = Globals.ANIM_ATTACK3; break;
				case 4: anim = Globals.ANIM_ATTACK4; break;
				}
				// Each swing can hit the enemies the last one hit.
				if(activeWeapon != null) activeWeapon.ClearEnemiesHit();
				myAnimation.Rewind(anim);
				myAnimation.Play(anim);
				
				// Polls every 0.01 seconds until the clip ends, leaving early if the state changes
				// away from ATTACK.
				while(myAnimation.isPlaying) {
					yield return new WaitForSeconds(0.01f);
					
					if(state == STATE.ATTACK) {
						// make sure the space/left mouse button isn't being held down 
						if(Time.time - lastInputTime > inputCheckTime) {
							lastInputTime = Time.time;
							
							// check for queued attacks 
							if( attackButton.isClicked || !photonView.isMine) if(queuedAttacks < 2) queuedAttacks++;
						}
					} else {
						wasInterrupted = true;
						break;
					}
				} // animation complete 
				
				// Each finished animation consumes one queued attack; the loop ends when none
				// remain.
				queuedAttacks--;
			} else {
				wasInterrupted = true;
				break;
			}
		}
		
		// make sure the player wasn't interrupted 
		if(!wasInterrupted)
			ChangeState(STATE.WALK);
	}
	
	[RPC]
	//(RPC) Called by over players/enemies when this player has been attacked.
	public virtual void TakeDamage (float damage, bool pushBack){
		if(state == STATE.HIT ||
			state == STATE.DYING ||
			state == STATE.RESPAWN)
			return;

		// Damage is negated and clamped to the range -1000..0, so a negative incoming value
		// becomes 0 before the minimum applies.
		damage = Mathf.Clamp(-damage, -1000, 0);	//"turning" the damage int to negative
		
		// Any hit costs at least minimumReceivedDamage; with the default 0.2, a 0.05 hit is
		// applied as -0.2.
		if(damage > -minimumReceivedDamage){
			damage = -minimumReceivedDamage;
		}
		
		Debug.LogError("(PlayerControllerMP) Has received " + damage + " damage", this.gameObject);
		
		pseudoLife += damage;
		
		// Only the owner updates the shared life bar, as every client runs this RPC.
		if(photonView.isMine)
			lifeBar.sliderValue = pseudoLife / pseudoMaxLife;
	}
}
