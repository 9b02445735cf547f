/*
 * Runs a dash skill that pushes the caster forward until a distance budget is spent, damaging
 * enemies it touches on the way. StartSkill waits the pre-wait time, places and rotates this
 * object, enables its trigger collider, resets the counters and switches to ACTIVE. While ACTIVE,
 * Update moves the caster's CharacterController each frame and keeps this object on the caster or
 * on positionOverride. OnTriggerEnter hands enemy contacts to OnSkillHit. When the budget runs
 * out, DisableDash restores layer collisions, hides effects, disables the collider and returns to
 * IDLE, which IsReady requires before another dash.
 */
using UnityEngine;
using System.Collections;


public class SkillDash : Skill
{

	protected enum SKILLDASH_STATE
	{
		IDLE,
		ACTIVE
	};


	public float runSpeed = 0.0f;
	public bool ignoreEnemyCollision = true;
	public bool cameraShakeAtTheEnd = true;
	public float cameraShakeMagnitude = 0.5f;
	public float maxDistance;
	public Transform[] activeEffects = new Transform[0];
	public AudioSource[] activeAudio = new AudioSource[0];
	public Transform[] hitEffects = new Transform[0];
	public AudioSource[] hitAudio = new AudioSource[0];

	public Transform positionOverride = null;

	protected float travelledDist;
	protected Vector3 startPos;
	protected int enemiesHit = 0;
	protected Collider collider;
	protected CharacterController casterCtrl;
	protected SKILLDASH_STATE dashState;


	void Start()
	{
		// Cached here because DisableDash and StartSkill toggle this collider, so Start must run
		// before either is used.
		collider = gameObject.GetComponent<Collider>();
		DisableDash();
	}

	public override bool IsReady(StatController casterSC, bool chargeForMana)
	{
		// Don't allow a new dash to take place while the current one is still active
		if (dashState != SKILLDASH_STATE.IDLE) return false;

		return base.IsReady(casterSC, chargeForMana);
	}

	void Update()
	{
		if (dashState == SKILLDASH_STATE.ACTIVE)
		{
			// Checked before moving, so the last frame can overshoot maxDistance by up to one
			// frame's step.
			if (travelledDist >= maxDistance)
			{
				if (cameraShakeAtTheEnd)
				{
					CameraShake.instance.Shake(cameraShakeMagnitude, 0.5f);
				}
				DisableDash();
				return;
			}

			// Layer collision settings are global, so while a dash is active no Player-layer
			// object collides with any Enemy-layer object; this is reapplied every active frame.
			if (ignoreEnemyCollision) Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"));

			Vector3 dist = caster.transform.forward * runSpeed;
			// Gravity is part of the step, so the dash also falls and the fall counts toward
			// travelledDist: with runSpeed 10 on level ground and gravity (0,-9.81,0) each second
			// measures about 14.0, so maxDistance 14 ends after roughly one second.
			dist += Physics.gravity;
			dist *= Time.deltaTime;

			travelledDist += Vector3.Distance(Vector3.zero, dist);
			casterCtrl.Move(dist);

			if (positionOverride != null)
			{
				transform.position = positionOverride.position;
			}
			else
			{
				transform.position = caster.transform.position;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Only counts while ACTIVE; the collider is also disabled when idle, so hits between
		// dashes are doubly excluded.
		if (dashState == SKILLDASH_STATE.ACTIVE && other.gameObject.tag == "Enemy")
		{
			enemiesHit++;
			StartCoroutine(OnSkillHit(other));
		}
	}


	virtual public IEnumerator OnSkillHit(Collider other)
	{
		// DontRequireReceiver lets the dash pass through tagged objects that have no Hit handler
		// without an error.
		other.SendMessage("Hit", GetSkillDamageInfo(), SendMessageOptions.DontRequireReceiver);

		ActivateEffects(hitEffects);
		PlayAudioSources(hitAudio);

		yield return new WaitForSeconds(0.0f);
	}

	public override IEnumerator StartSkill(GameObject caster, Vector3 sourcePos, Quaternion sourceRot, Vector3 dir)
	{
		// Fetched before the wait so casterCtrl is ready before dashState turns ACTIVE and Update
		// starts calling Move.
		casterCtrl = caster.GetComponent<CharacterController>();

		yield return new WaitForSeconds(GetPreWaitTime());

		if (positionOverride != null)
		{
			transform.position = positionOverride.position;
		}
		else
		{
			transform.position = sourcePos;
		}

		transform.rotation = sourceRot;
		// Translate defaults to local space, so dir is an offset along the axes of the rotation
		// just applied.
		transform.Translate(dir);

		collider.enabled = true;

		startPos = caster.transform.position;
		travelledDist = 0.0f;
		enemiesHit = 0;
		dashState = SKILLDASH_STATE.ACTIVE;

		ActivateEffects(activeEffects);
		PlayAudioSources(activeAudio);
	}

	/// <summary>
	/// Called from Start as well, so a freshly spawned dash starts IDLE with its collider off and
	/// its effects hidden.
	/// </summary>
	protected void DisableDash()
	{
		if (ignoreEnemyCollision)
		{
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), false);
		}

		ActivateEffects(activeEffects, false);
		ActivateEffects(hitEffects, false);

		collider.enabled = false;
		dashState = SKILLDASH_STATE.IDLE;
	}
}
