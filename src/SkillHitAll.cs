/*
 * Hits the boss and every enemy one after another after a cast. After the pre-wait it places
 * itself at positionOverride or the cast point and starts its start effects. It then visits the
 * boss and each live enemy. Before each hit it waits intervalBetweenHits, moves onto the target,
 * plays the hit effects and sends "Hit" with the damage info. hitAllState stays non-IDLE until
 * DisableHitAll runs half a second after the last hit, and IsReady refuses to recast until then.
 */
using UnityEngine;
using System.Collections;

public class SkillHitAll : Skill
{
	protected enum HITALL_STATE
	{
		IDLE,
		START,
		HITTING
	};

	protected HITALL_STATE hitAllState;

	public float intervalBetweenHits;
	public Transform positionOverride;

	public Transform[] startEffects = new Transform[0];
	public AudioSource[] startAudio = new AudioSource[0];

	public Transform[] hitEffects = new Transform[0];
	public AudioSource[] hitAudio = new AudioSource[0];

	protected GameObject[] targets = new GameObject[0];

	void Start()
	{
		DisableHitAll();
	}

	public override IEnumerator StartSkill (GameObject caster, Vector3 sourcePos, Quaternion sourceRot, Vector3 dir)
	{
		// Save object pools (Done early to avoid Null exception when slain)
		targets = playerSkillCtrl.enemies;
		GameObject boss = playerSkillCtrl.boss;

		yield return new WaitForSeconds(GetPreWaitTime());

		hitAllState = HITALL_STATE.START;

		if (positionOverride != null) {
			transform.position = positionOverride.position;
		} else {
			transform.position = sourcePos;
		}
        transform.rotation = sourceRot;
        transform.Translate(dir);

		ActivateEffects(startEffects);
		PlayAudioSources(startAudio);

		hitAllState = HITALL_STATE.HITTING;

		if (boss != null) {
			yield return new WaitForSeconds(intervalBetweenHits);
			// Checked again after the wait because the boss may have been destroyed or deactivated
			// during the interval.
			if (boss != null && boss.activeSelf) {
				transform.position = boss.transform.position;

				ActivateEffects(hitEffects);
				PlayAudioSources(hitAudio);

				boss.SendMessage("Hit", GetSkillDamageInfo());
			}
		}

		for (int i=0; i<targets.Length; i++) {
			// Targets that are null or inactive are skipped without a wait. With a boss, 3 live
			// enemies and an interval of 0.2, the hits take 0.8s, plus the final 0.5s.
			if (targets[i] != null && targets[i].activeSelf) {
				yield return new WaitForSeconds(intervalBetweenHits);
				if (targets[i] != null && targets[i].activeSelf) {
					transform.position = targets[i].transform.position;

					ActivateEffects(hitEffects);
					PlayAudioSources(hitAudio);

					targets[i].SendMessage("Hit", GetSkillDamageInfo());
				}
			}
		}

		yield return new WaitForSeconds(0.5f);

		DisableHitAll();
	}

	public override bool IsReady(StatController casterSC, bool chargeForMana)
	{
		// Refuses while START or HITTING, so a sweep in progress cannot be restarted.
		if (hitAllState != HITALL_STATE.IDLE) {
			return false;
		}

		// Mana is neither checked nor charged when usesMana is false.
		if (!usesMana) {
			return true;
		}

		return CheckForMana(casterSC, GetManaCost(), chargeForMana);
	}

	/// <summary>
	/// Passes false to the effect and audio helpers for both phases, then returns to IDLE, the only
	/// state IsReady accepts.
	/// </summary>
	void DisableHitAll()
	{
		ActivateEffects(startEffects, false);
		PlayAudioSources(startAudio, false);

		ActivateEffects(hitEffects, false);
		PlayAudioSources(hitAudio, false);

		hitAllState = HITALL_STATE.IDLE;
	}
}
