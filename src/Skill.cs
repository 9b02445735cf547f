using UnityEngine;
using System.Collections;

/// <summary>
/// Base of every skill. Levels are 1-based: level 1 reads entry 0 of the per-level tables.
/// DoSkill checks IsReady (charging the mana) and starts StartSkill as a coroutine.
/// </summary>
public abstract class Skill : MonoBehaviour
{
	public string skillID;
	public int skillLevel = 1;

	public bool usesMana;
	public float[] manaCost = new float[0];
	public float[] skillDamage = new float[0];
	public float[] skillDuration = new float[0];
	public float preWaitTime;

	public StatModifierByLevel[] casterBuffs = new StatModifierByLevel[0];
	public StatModifierByLevel[] enemyBuffs = new StatModifierByLevel[0];

	[HideInInspector]
	public GameObject caster;
	[HideInInspector]
	public StatController casterStatCtrl;
	[HideInInspector]
	public SkillController playerSkillCtrl;
	[HideInInspector]
	public float timeStart;

	public bool DoSkill(GameObject caster, Vector3 sourcePos, Quaternion sourceRot)
	{
		return DoSkill(caster, sourcePos, sourceRot, Vector3.zero);
	}

	public bool DoSkill(GameObject caster, Vector3 sourcePos, Quaternion sourceRot, Vector3 dir)
	{
		this.caster = caster;
		casterStatCtrl = caster.GetComponent<StatController>();
		playerSkillCtrl = caster.GetComponent<SkillController>();

		if (!IsReady(casterStatCtrl, true)) {
			return false;
		}

		timeStart = Time.time;
		StartCoroutine(StartSkill(caster, sourcePos, sourceRot, dir));
		return true;
	}

	public abstract IEnumerator StartSkill(GameObject caster, Vector3 sourcePos, Quaternion sourceRot, Vector3 dir);

	/// <summary>
	/// Ready when the skill uses no mana, or when the caster has enough; chargeForMana takes it.
	/// </summary>
	public virtual bool IsReady(StatController casterSC, bool chargeForMana)
	{
		if (!usesMana) {
			return true;
		}

		return CheckForMana(casterSC, GetManaCost(), chargeForMana);
	}

	public bool CheckForMana(StatController casterSC, float cost, bool charge)
	{
		if (casterSC == null || casterSC.GetStatValue(StatType.Mana) < cost) {
			return false;
		}

		if (charge) {
			casterSC.AddStatValue(StatType.Mana, -cost);
		}
		return true;
	}

	public float GetManaCost()
	{
		return GetManaCost(skillLevel);
	}

	public float GetManaCost(int level)
	{
		return manaCost[level - 1];
	}

	public float GetSkillDamage()
	{
		return GetSkillDamage(skillLevel);
	}

	public float GetSkillDamage(int level)
	{
		return skillDamage[level - 1];
	}

	public float GetSkillDuration()
	{
		return GetSkillDuration(skillLevel);
	}

	public float GetSkillDuration(int level)
	{
		return skillDuration[level - 1];
	}

	public float GetPreWaitTime()
	{
		return preWaitTime;
	}

	/// <summary>
	/// The damage at the skill's level, with the caster's position as force point.
	/// </summary>
	public DamageInfo GetSkillDamageInfo()
	{
		DamageInfo di = new DamageInfo(GetSkillDamage(), DamageInfo.ATTACK_TYPE.SKILL);
		if (caster != null) {
			di.forcePoint = caster.transform.position;
		}
		return di;
	}

	public void SetSkillLevel(int level)
	{
		skillLevel = level;
	}

	public void ActivateEffects(Transform[] effects, bool active = true)
	{
		for (int i = 0; i < effects.Length; i++) {
			if (effects[i] != null) {
				effects[i].gameObject.SetActive(active);
			}
		}
	}

	/// <summary>
	/// Turns the effects on where the target stands.
	/// </summary>
	public void ActivateEffects(Transform[] effects, Transform target)
	{
		for (int i = 0; i < effects.Length; i++) {
			if (effects[i] != null) {
				effects[i].position = target.position;
				effects[i].gameObject.SetActive(true);
			}
		}
	}

	public void PlayAudioSources(AudioSource[] sources, bool play = true)
	{
		for (int i = 0; i < sources.Length; i++) {
			if (sources[i] == null) {
				continue;
			}
			if (play) {
				sources[i].Play();
			} else {
				sources[i].Stop();
			}
		}
	}
}
