/*
 * Moves a projectile forward from the cast point and resolves what it touches. The state goes
 * IDLE, LAUNCH, TRAVEL, HIT and back to IDLE. StartSkill places the projectile, waits the
 * pre-wait, starts the launch and travel effects and enables the collider. While the state is
 * TRAVEL, Update moves it until the duration or distance limit is reached. OnTriggerEnter ignores
 * the caster's own colliders. For anything else it either runs hitAuxSkill as area damage or sends
 * "Hit" directly. DisableProjectile turns the collider off and restores IDLE, which IsReady
 * requires.
 */
using UnityEngine;
using System.Collections;

// Only restrictions are: Casting player cannot be hit by own projectiles

public class SkillProjectile : Skill
{
	protected enum PROJECTILE_STATE
	{
		IDLE,
		LAUNCH,
		TRAVEL, 
		HIT
	};

	public float projectileSpeed = 10.0f;
	public bool limitByDuration;
	public float maxDistance;
	protected float travelledDist;

	public bool causesAreaDamageOnHit;

	protected PROJECTILE_STATE projectileState;

	protected Collider collider;

	public Skill launchAuxSkill;
	public Skill travelAuxSkill;
	public Skill hitAuxSkill;

	public Transform[] launchEffects = new Transform[0];
	public AudioSource[] launchAudio = new AudioSource[0];

	public Transform[] travelEffects = new Transform[0];
	public AudioSource[] travelAudio = new AudioSource[0];

	public Transform[] hitEffects = new Transform[0];
	public AudioSource[] hitAudio = new AudioSource[0];

	void Start() 
	{
		// Cached here because DisableProjectile, called on the next line, already uses it.
		collider = gameObject.GetComponent<Collider>();
		DisableProjectile();
	}

	public override bool IsReady(StatController casterSC, bool chargeForMana)
	{
		if (projectileState != PROJECTILE_STATE.IDLE) {
			return false;
		}

		return base.IsReady(casterSC, chargeForMana);
	}

	public override IEnumerator StartSkill(GameObject caster, Vector3 sourcePos, Quaternion sourceRot, Vector3 dir)
	{
		projectileState = PROJECTILE_STATE.LAUNCH;

		// Set position and rotation
		transform.position = sourcePos;
		transform.rotation = sourceRot;
		// Translate works in local space after the rotation is set, so dir is an offset relative
		// to sourceRot.
		transform.Translate(dir);

		yield return new WaitForSeconds(GetPreWaitTime());

		// A started coroutine runs at once up to its first yield, so the effects start this frame.
		// Subclasses may override the routine.
		StartCoroutine(StartSkillProjectile());

		projectileState = PROJECTILE_STATE.TRAVEL;
		// The collider is enabled only while travelling, so nothing can be hit during the
		// pre-wait.
		collider.enabled = true;
		travelledDist = 0;
		timeStart = Time.time;
	}

	public virtual IEnumerator StartSkillProjectile()
	{
		ActivateEffects(launchEffects);
		PlayAudioSources(launchAudio);

		ActivateEffects(travelEffects);
		PlayAudioSources(travelAudio);

		yield break;

	} // End StartSkillProjectile

	void Update()
	{
		// Disable projectile when hits travel distance limit or duration limit
		if (projectileState == PROJECTILE_STATE.TRAVEL) {
			// A maxDistance of 0 or less turns off the distance limit. With neither limit set, the
			// projectile flies until it hits something.
			if (	(limitByDuration && (Time.time - timeStart) > GetSkillDuration()) || (maxDistance > 0 &&
				travelledDist >= maxDistance)
			   ) {
				DisableProjectile();
			} else {
				// Move projectile forward
				Vector3 projectileDist = Vector3.forward * projectileSpeed * Time.deltaTime;
				// Adds speed × deltaTime; at speed 10 and a 0.02s frame that is 0.2. The limit is
				// checked before moving, so the last step can overshoot.
				travelledDist += Vector3.Distance(Vector3.zero, projectileDist);
				transform.Translate(projectileDist);
			}
		}
	}

	void OnTriggerEnter(Collider other) 
	{
		// Disregard impacts when launching or hitting
		if (projectileState != PROJECTILE_STATE.TRAVEL) {
			return;
		}

		// Player, shield, sword and logic colliders pass through, so the caster cannot be hit by
		// its own shot.
		if (	other.gameObject.tag != "Player" && 
			other.gameObject.tag != "PlayerShield" && 
			other.gameObject.tag != "PlayerSword" && 
			other.gameObject.tag != "LogicCollider"
		   ) {
			// Leaving TRAVEL right away makes every later trigger return early, so only the first
			// collider counts.
			projectileState = PROJECTILE_STATE.HIT;

			if (causesAreaDamageOnHit) {
				hitAuxSkill.DoSkill(gameObject, transform.position, transform.rotation);
				DisableProjectile();
			} else { 
				StartCoroutine(OnSkillHit(other));
			}
		}
	}

	public virtual IEnumerator OnSkillHit(Collider hitObject) 
	{
		// DontRequireReceiver lets walls or props without a Hit handler stop the projectile
		// without error.
		hitObject.SendMessage("Hit", GetSkillDamageInfo(), SendMessageOptions.DontRequireReceiver);

		ActivateEffects(travelEffects, false);
		PlayAudioSources(travelAudio, false);

		ActivateEffects(hitEffects);
		PlayAudioSources(hitAudio);

		// A zero wait still defers disabling to a later frame, after the hit effects were switched
		// on.
		yield return new WaitForSeconds(0);

		DisableProjectile();
	}

	protected void DisableProjectile()
	{
		ActivateEffects(launchEffects, false);
		ActivateEffects(travelEffects, false);
		ActivateEffects(hitEffects, false);

		collider.enabled = false;

		projectileState = PROJECTILE_STATE.IDLE; 
	}
}
