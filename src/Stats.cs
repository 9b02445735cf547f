using UnityEngine;

/// <summary>
/// The stats a StatController holds. StoreItem's cards show these names.
/// </summary>
public enum StatType
{
	Armor,
	Hp,
	Mana,
	Damage,
	SkillPower
}

/// <summary>
/// How a modifier acts on its stat; see StatController.
/// </summary>
public enum StatModifierType
{
	Additive,
	AdditiveMaxValue,
	AdditivePerSecond,
	Instant,
	// Heals the caster by a percentage of the damage dealt (vampirism).
	PerDamagePercent
}

public enum StatClampType
{
	RawFloat,
	Floor,
	Round
}

/// <summary>
/// One change to a stat. Two modifiers with the same values are equal, so one built again with
/// the values it was added with removes it.
/// </summary>
[System.Serializable]
public class StatModifier : System.ICloneable
{
	public StatType StatName;
	public StatModifierType ModifierType;
	public float Amount;
	// Seconds left; 0 or less means it stays until removed.
	public float Duration;

	public StatModifier(StatType statName, StatModifierType modifierType, float amount, float duration)
	{
		StatName = statName;
		ModifierType = modifierType;
		Amount = amount;
		Duration = duration;
	}

	public object Clone()
	{
		return MemberwiseClone();
	}

	public override bool Equals(object obj)
	{
		StatModifier other = obj as StatModifier;
		return other != null && other.StatName == StatName && other.ModifierType == ModifierType && other.Amount == Amount && other.Duration == Duration;
	}

	public override int GetHashCode()
	{
		return ((int)StatName * 31 + (int)ModifierType) * 31 + Amount.GetHashCode();
	}
}

/// <summary>
/// A modifier whose amount depends on a level: Amount holds one entry per level.
/// </summary>
[System.Serializable]
public class StatModifierByLevel
{
	public StatType StatName;
	public StatModifierType ModifierType;
	public float[] Amount = new float[0];

	public StatModifier TransformToStatModifier(int levelIndex, float duration)
	{
		return new StatModifier(StatName, ModifierType, Amount[levelIndex], duration);
	}
}
