/*
 * For the skill's duration after its pre-wait, an area placed at the source point, turned by the
 * source rotation and moved by dir along its own axes, hits each collider tagged Enemy that enters
 * its trigger with the skill's damage.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// An area that, for the skill's duration, hits every enemy that touches its trigger.
/// </summary>
public class SkillAreaDamage : Skill
{
	public Skill parentSkill;

	protected bool areaActive;
	protected Collider areaCollider;

	void Start()
	{
		areaCollider = GetComponent<Collider>();
		// Off until StartSkill's pre-wait ends, so nothing is hit early.
		areaCollider.enabled = false;
	}

	public override IEnumerator StartSkill(GameObject caster, Vector3 sourcePos, Quaternion sourceRot, Vector3 dir)
	{
		transform.position = sourcePos;
		transform.rotation = sourceRot;
		transform.Translate(dir);

		yield return new WaitForSeconds(GetPreWaitTime());

		areaActive = true;
		areaCollider.enabled = true;

		yield return new WaitForSeconds(GetSkillDuration());

		areaCollider.enabled = false;
		areaActive = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if (areaActive && other.gameObject.tag == "Enemy") {
			StartCoroutine(OnSkillHit(other));
		}
	}

	public virtual IEnumerator OnSkillHit(Collider other)
	{
		other.SendMessage("Hit", GetSkillDamageInfo(), SendMessageOptions.DontRequireReceiver);
		yield break;
	}
}
