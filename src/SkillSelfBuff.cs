/*
 * Applies the caster's buffs as stat modifiers for a limited time, with effects that follow the
 * caster. StartSkill places the object, plays the start effects, waits the pre-wait and switches
 * to ACTIVE. Unless applyOnHit is set, it adds each buff once at that point. It then plays the
 * active effects for GetSkillDuration and calls DisableSelfBuff. While ACTIVE, Update keeps the
 * object on positionOverride or the caster. With applyOnHit, Update adds modifiers for each enemy
 * counted in enemiesHit.
 */
using UnityEngine;
using System.Collections;

public class SkillSelfBuff : Skill
{
	protected enum BUFF_STATE 
	{
		INACTIVE,
		START,
		ACTIVE
	};

	protected BUFF_STATE buffState;

	public bool applyOnHit;

	public Transform positionOverride;

	public Transform[] startEffects = new Transform[0];
	public AudioSource[] startAudio = new AudioSource[0];

	public Transform[] activeEffects = new Transform[0];
	public AudioSource[] activeAudio = new AudioSource[0];

	void Start() 
	{
		DisableSelfBuff();
	}

	void Update()
	{
		if (buffState == BUFF_STATE.ACTIVE) {
			if (positionOverride != null) {
				transform.position = positionOverride.position;
			} else {
				transform.position = caster.transform.position;
			}

			if (applyOnHit && casterBuffs != null) {
				// Runs every frame. With 2 enemies hit and 3 buffs, 6 modifiers are added in that
				// one frame.
				for (int i=0; i<playerSkillCtrl.enemiesHit; i++) {
					for (int j = 0; j < casterBuffs.Length; j++) {
						casterStatCtrl.AddModifier(casterBuffs[j].TransformToStatModifier(skillLevel - 1, GetSkillDuration()));
					}
				}
			}
		}
	}

	public override bool IsReady(StatController casterSC, bool chargeForMana)
	{
		// Only ACTIVE is refused here. Other states go on to the base check.
		if (buffState == BUFF_STATE.ACTIVE) {
			return false;
		}

		return base.IsReady(casterSC, chargeForMana);
	}

	public override IEnumerator StartSkill(GameObject caster, Vector3 sourcePos, Quaternion sourceRot, Vector3 dir)
	{
		Debug.Log("(SkillSelfBuff:StartSkill) Template");

		buffState = BUFF_STATE.START;

		if (positionOverride != null) {
			transform.position = positionOverride.position;
		} else {
			transform.position = sourcePos;
		}
		transform.rotation = sourceRot;
		transform.Translate(dir);

		// The start effects are given the caster's transform, unlike the active effects below.
		ActivateEffects(startEffects, caster.transform);
		PlayAudioSources(startAudio);

		yield return new WaitForSeconds(GetPreWaitTime());

		buffState = BUFF_STATE.ACTIVE;

		if (!applyOnHit && casterBuffs != null) {
			for (int j = 0; j < casterBuffs.Length; j++) {
				casterStatCtrl.AddModifier(casterBuffs[j].TransformToStatModifier(skillLevel - 1, GetSkillDuration()));
			}
		}

		ActivateEffects(activeEffects);
		PlayAudioSources(activeAudio);

		// Each modifier was built with this same GetSkillDuration, so the visuals end together
		// with the buffs.
		yield return new WaitForSeconds(GetSkillDuration());

		DisableSelfBuff();
	}

	void DisableSelfBuff()
	{
		// Resetting to INACTIVE also stops Update from tracking the caster and adding on-hit
		// modifiers.
		ActivateEffects(activeEffects, false);
		PlayAudioSources(activeAudio, false);

		buffState = BUFF_STATE.INACTIVE;
	}
}
