using UnityEngine;

/// <summary>
/// What a hit carries to its target: the damage, the kind of attack and where the force comes from.
/// </summary>
[System.Serializable]
public class DamageInfo
{
	public enum ATTACK_TYPE
	{
		MELEE,
		RANGED,
		FIREBALL,
		EARTHBEAM,
		OCEANBALL,
		WINDGALE,
		SKILL
	}

	public float damage;
	public ATTACK_TYPE attackType;
	public Vector3 forcePoint;

	public DamageInfo(float damage, ATTACK_TYPE attackType)
	{
		this.damage = damage;
		this.attackType = attackType;
	}
}
