/*
 * Sends Hit with the parent skill's damage info, its force point set to this object's position.
 */
using UnityEngine;
using System.Collections;


public class SkillFireballAux : SkillAreaDamage
{
	public override IEnumerator OnSkillHit(Collider other)
	{
		DamageInfo di = parentSkill.GetSkillDamageInfo();
		di.forcePoint = transform.position;

		other.SendMessage("Hit", di, SendMessageOptions.DontRequireReceiver);
		yield break;
	}
}
