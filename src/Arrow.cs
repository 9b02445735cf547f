using UnityEngine;
using System.Collections;

[System.Serializable]
public class Arrow : MonoBehaviour {
	public int fireballHit = 10;
	
	public GameObject core;
	public GameObject sparks;
	
	public GameObject dragonCoreR;
	public GameObject dragonSparksR;
	public GameObject dragonCoreG;
	public GameObject dragonSparksG;
	public GameObject dragonCoreB;
	public GameObject dragonSparksB;
	public GameObject dragonCoreY;
	public GameObject dragonSparksY;
	
	public FIREBALL_STATE state;
	public float timeStart;
	public DamageInfo damageInfo;
	public DamageInfo.ATTACK_TYPE attackType;
	
	public AudioClip hitSound;

	public virtual void Start (){
	}
	
	/// <summary>
	/// A flying projectile moves forward 10 units per second and disables itself after 3 seconds,
	/// about 30 units of travel.
	/// </summary>
	public virtual void Update () {
		// Si se esta moviendo, solo dispararemos un tiempo determinado
		if(state == FIREBALL_STATE.RUN){
			// Si han pasado tres segundos desde que se lanzo la bola de fuego, desactivarla
			if((Time.time - timeStart) > 3){
				DisableFireball();
				// De lo contrario moverla
			} else {
				// Move the fireball forward
				transform.Translate(Vector3.forward * 10 * Time.deltaTime);
			}
		}
	}
	
	public virtual bool Init (LaunchPoint launchPoint, DamageInfo damageInfo, AudioClip audio){
		// Returns false while the projectile is still RUN or HIT, letting callers pick another
		// pooled instance.
		if(state != FIREBALL_STATE.RUN && state != FIREBALL_STATE.HIT){
			// Clears every effect from a previous shot before enabling the one for this attack
			// type.
			DisableFireball();
			this.damageInfo = damageInfo;
			hitSound = audio;
			
			// Set the firebal position and rotation to the ones recibed (from a player)
			transform.position = launchPoint.pos;
			transform.rotation = launchPoint.rot;
			
			//Activemos el efecto de acuerdo al dragon correspondiente:
			switch(this.damageInfo.attackType){
			case DamageInfo.ATTACK_TYPE.RANGED: 
				core.SetActiveRecursively(true);
				break;
			case DamageInfo.ATTACK_TYPE.FIREBALL: 
				dragonCoreR.SetActiveRecursively(true);
				
				dragonCoreR.GetComponent<ParticleSystem>().Play();
				break;
			case DamageInfo.ATTACK_TYPE.EARTHBEAM: 
				dragonCoreG.SetActiveRecursively(true);
				
				dragonCoreG.GetComponent<ParticleSystem>().Play();
				break;
			case DamageInfo.ATTACK_TYPE.OCEANBALL: 
				dragonCoreB.SetActiveRecursively(true);
				
				dragonCoreB.GetComponent<ParticleSystem>().Play();
				break;
			case DamageInfo.ATTACK_TYPE.WINDGALE: 
				dragonCoreY.SetActiveRecursively(true);
				
				dragonCoreY.GetComponent<ParticleSystem>().Play();
				break;
			}
			
			this.gameObject.active = true;
			
			// Save the time at which we fired the firebal shot
			timeStart = Time.time;
			
			// Rotate these shots to face the target.
			// The local coordinate space of the shot is achieved in this case by using LookAt()
			transform.Translate(Vector3.zero);
			// Aims at the shared target, overriding the launch rotation set above.
			transform.LookAt(Globals.arrowTarget.transform);
			
			state = FIREBALL_STATE.RUN;
			
			return(true);
		} else {
			return(false);
		}
	}
	
	//This gets called when a collision is detected
	public virtual IEnumerator OnTriggerEnter (Collider other){
		if(state != FIREBALL_STATE.RUN)
			yield break;

		// Only applies damage when colides with no arrow collider
		if((other.gameObject.tag != "LogicCollider")){
			// Switching to HIT first makes later triggers during the effect wait return
			// immediately.
			state = FIREBALL_STATE.HIT;
			
			// DontRequireReceiver lets the projectile hit objects without an ApplyDamage handler.
			other.SendMessage("ApplyDamage", damageInfo, SendMessageOptions.DontRequireReceiver);

			if(hitSound != null)
				this.gameObject.audio.PlayOneShot(hitSound);
			// Detener el objeto principal y iniciar el efecto de batacaso
			switch(damageInfo.attackType){
	
				case DamageInfo.ATTACK_TYPE.RANGED:
					core.GetComponent<ParticleSystem>().Stop();
					core.GetComponent<ParticleSystem>().Clear();
					sparks.SetActiveRecursively(true);
					
					sparks.GetComponent<ParticleSystem>().Play();
					yield return new WaitForSeconds(.5f);
					sparks.GetComponent<ParticleSystem>().Stop();
				break;
				case DamageInfo.ATTACK_TYPE.FIREBALL:
					dragonCoreR.GetComponent<ParticleSystem>().Stop();
					dragonSparksR.SetActiveRecursively(true);
				
					dragonSparksR.GetComponent<ParticleSystem>().Play();
				yield return new WaitForSeconds(.5f);
					dragonSparksR.GetComponent<ParticleSystem>().Stop();
				break;
				case DamageInfo.ATTACK_TYPE.EARTHBEAM:
					dragonCoreG.GetComponent<ParticleSystem>().Stop();
					dragonSparksG.SetActiveRecursively(true);
				
					dragonSparksG.GetComponent<ParticleSystem>().Play();
					yield return new WaitForSeconds(.5f);
					dragonSparksG.GetComponent<ParticleSystem>().Stop();
				break;
				case DamageInfo.ATTACK_TYPE.OCEANBALL:
					dragonCoreB.GetComponent<ParticleSystem>().Stop();
					dragonSparksB.SetActiveRecursively(true);

					dragonSparksB.GetComponent<ParticleSystem>().Play();
					yield return new WaitForSeconds(.5f);
					dragonSparksB.GetComponent<ParticleSystem>().Stop();
				break;
				case DamageInfo.ATTACK_TYPE.WINDGALE:
					dragonCoreY.GetComponent<ParticleSystem>().Stop();
					dragonSparksY.SetActiveRecursively(true);

					dragonSparksY.GetComponent<ParticleSystem>().Play();
					yield return new WaitForSeconds(.5f);
					dragonSparksY.GetComponent<ParticleSystem>().Stop();
				break;
			}
			// Waits for the hit sound to finish before the object is deactivated, since
			// deactivation would cut it off.
			if(hitSound != null)
				yield return new WaitForSeconds(hitSound.length);
			DisableFireball();
		}
	}
	
	/// <summary>
	/// Returns the projectile to the pool as IDLE with all core and spark effects off.
	/// </summary>
	public virtual void DisableFireball () {
		core.SetActiveRecursively(false);
		sparks.SetActiveRecursively(false);
		this.gameObject.active = false; 
		state = FIREBALL_STATE.IDLE;
		
		dragonCoreR.SetActiveRecursively(false);
		dragonSparksR.SetActiveRecursively(false);
		dragonCoreG.SetActiveRecursively(false);
		dragonSparksG.SetActiveRecursively(false);
		dragonCoreB.SetActiveRecursively(false);
		dragonSparksB.SetActiveRecursively(false);
		dragonCoreY.SetActiveRecursively(false);
		dragonSparksY.SetActiveRecursively(false);
	}
	
		public virtual void Main () {}
}
