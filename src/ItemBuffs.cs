using UnityEngine;

/// <summary>
/// The stat modifiers a weapon or armor gives the player, by level. Amount is indexed by the
/// item's level.
/// </summary>
public class ItemBuffs : MonoBehaviour
{
	public StatModifierByLevel[] buffsByLevel = new StatModifierByLevel[0];

	public void ActivateStatMods(int level)
	{
		StatController stats = GameObject.FindWithTag("Player").GetComponent<StatController>();
		for (int i = 0; i < buffsByLevel.Length; i++) {
			stats.AddModifier(buffsByLevel[i].TransformToStatModifier(level, 0f));
		}
	}

	/// <summary>
	/// Removes the modifiers that ActivateStatMods added at the same level.
	/// </summary>
	public void DeactivateStatMods(int level)
	{
		StatController stats = GameObject.FindWithTag("Player").GetComponent<StatController>();
		for (int i = 0; i < buffsByLevel.Length; i++) {
			stats.RemoveModifier(buffsByLevel[i].TransformToStatModifier(level, 0f));
		}
	}
}
