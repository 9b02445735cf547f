/*
 * Detects melee hits on enemies for the local player. Awake looks up the Player-tagged object, its
 * PlayerController and StatController, the parent's audio and the shared hit effect.
 * OnTriggerEnter acts only while that controller is in ATTACK: it records each enemy in enemiesHit
 * so one swing hits it once, plays sound and particles, and sends Hit with the Damage stat.
 * PlayerControllerMP.Attack calls ClearEnemiesHit before every swing.
 */
using UnityEngine;

[System.Serializable]
public class Weapon : MonoBehaviour {
	public ParticleAnimator weaponParticleAnimator;
	
	public Color[] modifiedColors;
	public Color[] originalColors;
	
	public AudioSource weaponAudio;
	
	[System.NonSerialized]
	public static  GameObject thePlayer = null;
	public PlayerController playerController = null;
	public StatController  statController = null;
	
	public GameObject[] enemiesHit = new GameObject[Constants.MAX_ENEMIES_ON_SCREEN];
	public GameObject enemyHitFX;
	public Transform warriorCenter;

	public ParticleSystem pSystem = null;

	public virtual void Awake (){	
		thePlayer = GameObject.FindWithTag("Player");
		
		playerController = thePlayer.GetComponent<PlayerController>();
		weaponAudio = transform.parent.audio;
		statController = thePlayer.GetComponent<StatController>();
		enemyHitFX = GameObject.Find("Enemies_HitEffect");
		warriorCenter = GameObject.Find("SkillEffectTarget").transform;
	}
	
	public virtual void OnTriggerEnter (Collider other){
		if(playerController.state != STATE.ATTACK)
			return;

		if(other.gameObject.tag == "Enemy"){
			int free = Constants.MAX_ENEMIES_ON_SCREEN;
			
			// Returns if this enemy is already recorded, otherwise keeps the first empty index;
			// with all slots full, free stays at the maximum, so the enemy goes unrecorded and
			// still takes the hit.
			for(int i = 0; i < Constants.MAX_ENEMIES_ON_SCREEN; i++){
				if(enemiesHit[i] == other.gameObject){
					// this enemy has already been hit!
					return;
				} else if(free == Constants.MAX_ENEMIES_ON_SCREEN && enemiesHit[i] == null){
					free = i;
				}
			}
			if(free < Constants.MAX_ENEMIES_ON_SCREEN){
				enemiesHit[free] = other.gameObject;
			}
			/// Efectos de chispas particulas:
			weaponAudio.Play();
			
			//Play visual feedback
			if(pSystem == null){
				pSystem = enemyHitFX.GetComponentInChildren<ParticleSystem>();
			 }
			
			// The effect takes the enemy's x and z but warriorCenter's height.
			enemyHitFX.transform.position = new Vector3(other.transform.position.x, warriorCenter.position.y, other.transform.position.z);
		
			pSystem.Simulate(0.005f, true);
			pSystem.Play();
			
			other.SendMessage("Hit", 
				new DamageInfo(statController.GetStatValue(StatType.Damage), DamageInfo.ATTACK_TYPE.MELEE));
		
			thePlayer.SendMessage("EnemyHasBeenHit");
		}
	}
	
	public virtual void ClearEnemiesHit () {
		enemiesHit = new GameObject[Constants.MAX_ENEMIES_ON_SCREEN];
	}
	
	public virtual void Main () {}
}
