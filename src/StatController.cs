/*
 * Keeps a character's stats and a list of modifiers that feed them. CurrentMaxValue is
 * StartingMaxValue plus every AdditiveMaxValue modifier, then rounded by ClampType; CurrentValue
 * is StartingValue plus every Additive modifier, clamped to MinValue..CurrentMaxValue and rounded.
 * Adding or removing a modifier recalculates its stat at once, and a max recalculation always
 * recalculates the value too. Update consumes Instant modifiers, applies AdditivePerSecond ones
 * about once a second and expires timed ones. Start clones the defaults in, then validates and
 * computes every stat.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


// ---------------------------------------------------------------------------------
// StatController
// ---------------------------------------------------------------------------------
public class StatController : MonoBehaviour
{
	public StatEntry[] Stats;
	public StatModifier[] DefaultStatModifiers;
	public List<StatModifier> modifiers = new List<StatModifier>();

	/// <summary>
	/// Shared timer for all AdditivePerSecond modifiers, so they all tick on the same frame.
	/// </summary>
	private float AdditivePerSecondDuration = 0.0f;

	// ---------------------------------------------------------------------------------
	void Start()
	{
		// Apply the default stat modifiers
		foreach (StatModifier modifier in DefaultStatModifiers)
		{
			// Update decrements Duration on listed modifiers, so the Clone result is added rather
			// than the configured entry.
			AddModifier((StatModifier)modifier.Clone());
		}

		// Calc all starting values
		ValidateAllStats();
	}

	// ---------------------------------------------------------------------------------
	void Update()
	{
		// Handle AdditivePerSecond durations
		AdditivePerSecondDuration += Time.deltaTime;

		// Walks backwards so RemoveAt does not shift the entries still to be visited.
		for (int modifierIndex = modifiers.Count - 1; modifierIndex >= 0; modifierIndex--)
		{
			StatModifier modifier = modifiers[modifierIndex];

			// Instant
			if (modifier.ModifierType == StatModifierType.Instant)
			{
				// Instant amounts go into StartingValue, so they persist after the modifier is
				// removed.
				AddStatValue(modifier.StatName, modifier.Amount);
				modifiers.RemoveAt(modifierIndex);
				continue;
			}
			
			// Per-second additive
			if(modifier.ModifierType == StatModifierType.AdditivePerSecond && AdditivePerSecondDuration > 1.0f)
			{
				AddStatValue(modifier.StatName, modifier.Amount);
			}

			// Durations
			if (modifier.Duration > 0.0f)
			{
				modifier.Duration -= Time.deltaTime;
				if(modifier.Duration <= 0.0f)
				{
					modifiers.RemoveAt(modifierIndex);
					// Called after removal so the recalculation no longer includes the expired
					// amount; it has no effect for AdditivePerSecond modifiers.
					CalcStat(modifier);
				}
			}

		}

		// Reset only after the loop, so every per-second modifier sees the same over-one value
		// this frame.
		if(AdditivePerSecondDuration > 1.0f) 
		{
			AdditivePerSecondDuration = 0.0f;
		}
	}

	// ---------------------------------------------------------------------------------
	public StatEntry GetStatEntry(StatType statName)
	{
		// Linear search returning the first entry with the name, or null; with duplicate names the
		// later entries are never reached.
		return Stats.FirstOrDefault(statInfo => statInfo.Name == statName);
	}


	// ---------------------------------------------------------------------------------
	public float GetStatValue(StatType statName)
	{
		StatEntry statInfo = GetStatEntry(statName);
		if (statInfo == null)
		{
			Debug.LogWarning("StatController::GetStatValue() - Tried to get a stat value for a stat that doesn't exist: " + statName);
			// Missing stats read as 0, while the Add and Calc methods below return -1 instead.
			return 0;
		}

		return statInfo.CurrentValue;
	}
	// ---------------------------------------------------------------------------------
	public float GetStatMaxValue(StatType statName)
	{
		StatEntry statInfo = GetStatEntry(statName);
		if (statInfo == null)
		{
			Debug.LogWarning("StatController::GetStatMaxValue() - Tried to get a stat value for a stat that doesn't exist: " + statName);
			return 0;
		}

		return statInfo.CurrentMaxValue;
	}

	// ---------------------------------------------------------------------------------
	public float GetStatStartingValue(StatType statName)
	{
		StatEntry statInfo = GetStatEntry(statName);
		if (statInfo == null)
		{
			Debug.LogWarning("StatController::GetStatStartingValue() - Tried to get a starting value for a stat that doesn't exist: " + statName);
			return 0;
		}

		return statInfo.StartingValue;
	}

	// ---------------------------------------------------------------------------------
	public float GetStatStartingMaxValue(StatType statName)
	{
		StatEntry statInfo = GetStatEntry(statName);
		if (statInfo == null)
		{
			Debug.LogWarning("StatController::GetStatStartingMaxValue() - Tried to get a starting max value for a stat that doesn't exist: " + statName);
			return 0;
		}

		return statInfo.StartingMaxValue;
	}

	// ---------------------------------------------------------------------------------
	public float AddStatValue(StatType statName, float amount)
	{
		StatEntry statInfo = GetStatEntry(statName);
		if (statInfo == null)
		{
			Debug.LogWarning("StatController::GetStatValue() - Tried to get a stat value for a stat that doesn't exist: " + statName);
			return -1;
		}

		// Changes the base, not CurrentValue, and clamps against CurrentMaxValue, which already
		// includes max modifiers: StartingValue 80, amount 30 and max 100 give 100.
		statInfo.StartingValue += amount;
		statInfo.StartingValue = Mathf.Clamp(statInfo.StartingValue, statInfo.MinValue, statInfo.CurrentMaxValue);
		
		return CalcStatValue(statName);
	}

	// ---------------------------------------------------------------------------------
	public float AddStatValue(StatEntry statEntry, float amount)
	{
		// No null check or lookup; the entry is changed directly, but CalcStatValue then finds the
		// entry by name in Stats.
		statEntry.StartingValue += amount;
		statEntry.StartingValue = Mathf.Clamp(statEntry.StartingValue, statEntry.MinValue, statEntry.CurrentMaxValue);
		
		return CalcStatValue(statEntry.Name);
	}
	
	// ---------------------------------------------------------------------------------
	public float AddStatMaxValue(StatType statName, float amount)
	{
		StatEntry statInfo = GetStatEntry(statName);
		if (statInfo == null)
		{
			Debug.LogWarning("StatController::AddStatMaxValue() - Tried to get a stat value for a stat that doesn't exist: " + statName);
			return -1;
		}

		// Not clamped; CalcStatMaxValue also recalculates the value, so raising max never raises
		// the current value by itself.
		statInfo.StartingMaxValue += amount;
		
		return CalcStatMaxValue(statName);
	}

	// ---------------------------------------------------------------------------------
	public void CalcStat(StatModifier statModifier)
	{
		// Instant and AdditivePerSecond modifiers do not feed the calculated values, so they need
		// no recalculation here.
		if (statModifier.ModifierType == StatModifierType.Additive)
		{
			CalcStatValue(statModifier.StatName);
		}
		else if (statModifier.ModifierType == StatModifierType.AdditiveMaxValue)
		{
			CalcStatMaxValue(statModifier.StatName);
		}
	}

	// ---------------------------------------------------------------------------------
	public float CalcStatValue(StatType statName)
	{
		StatEntry statInfo = GetStatEntry(statName);
		if (statInfo == null)
		{
			Debug.LogWarning("StatController::GetStatValue() - Tried to get a stat value for a stat that doesn't exist: " + statName);
			return -1;
		}

		// Order matters: modifiers first, then range clamp, then rounding, e.g. StartingValue 10
		// with an Additive +2.6 gives 12.6, then 12 under Floor.
		float baseValue = statInfo.StartingValue;
		baseValue = ApplyModifiersToStatValue(statName, baseValue);
		baseValue = Mathf.Clamp(baseValue, statInfo.MinValue, statInfo.CurrentMaxValue);
		baseValue = ClampStatValue(statInfo.ClampType, baseValue);

		statInfo.CurrentValue = baseValue;

		return baseValue;
	}

	// ---------------------------------------------------------------------------------
	public float CalcStatMaxValue(StatType statName)
	{
		StatEntry statInfo = GetStatEntry(statName);
		if (statInfo == null)
		{
			Debug.LogWarning("StatController::GetStatValue() - Tried to get a stat value for a stat that doesn't exist: " + statName);
			return -1;
		}

		float baseMaxValue = statInfo.StartingMaxValue;
		// Max is only rounded, never clamped against MinValue.
		baseMaxValue = ApplyModifiersToStatMaxValue(statName, baseMaxValue);
		baseMaxValue = ClampStatValue(statInfo.ClampType, baseMaxValue);

		statInfo.CurrentMaxValue = baseMaxValue;
		CalcStatValue(statName); // Recalc the stat value because max could've changed the clamp

		return baseMaxValue;
	}

	// ---------------------------------------------------------------------------------
	private float ClampStatValue(StatClampType clampType, float baseValue)
	{
		switch (clampType)
		{
			case StatClampType.RawFloat:
				return baseValue;

			case StatClampType.Floor:
				return Mathf.Floor(baseValue);

			case StatClampType.Round:
				return Mathf.Round(baseValue);
		}
		// Any clamp type not handled above leaves the value unchanged.
		return baseValue;
	}

	// ---------------------------------------------------------------------------------
	private float ApplyModifiersToStatValue(StatType statName, float baseValue)
	{
		foreach (StatModifier modifier in modifiers)
		{
			if (modifier.StatName == statName && modifier.ModifierType == StatModifierType.Additive)
			{
				baseValue += modifier.Amount;
			}
		}

		return baseValue;
	}

	// ---------------------------------------------------------------------------------
	private float ApplyModifiersToStatMaxValue(StatType statName, float baseMaxValue)
	{
		foreach (StatModifier modifier in modifiers)
		{
			if (modifier.StatName == statName && modifier.ModifierType == StatModifierType.AdditiveMaxValue)
			{
				baseMaxValue += modifier.Amount;
			}
		}

		return baseMaxValue;
	}
	
	// ---------------------------------------------------------------------------------
	public void RemoveModifier(StatModifier statModifier)
	{
		modifiers.Remove(statModifier);
		// Recalculates whether or not the modifier was in the list.
		CalcStat(statModifier);
	}

	// ---------------------------------------------------------------------------------
	public void AddModifier(StatModifier statModifier)
	{
		bool statExists = Stats.Any(statEntry => statEntry.Name == statModifier.StatName);
		if (!statExists)
		{
			Debug.LogError("StatController::AddModifier() - Trying to add a modifier for a stat that doesn't exist! Stat: " + statModifier.StatName);
			return;
		}

		modifiers.Add(statModifier);
		// An Instant modifier added here only takes effect on the next Update.
		CalcStat(statModifier);
	}

	// ---------------------------------------------------------------------------------
	private void ValidateAllStats()
	{
		// Problems are only logged; nothing is corrected and the loop continues.
		ArrayList checkedStats = new ArrayList();

		foreach (StatEntry stat in Stats)
		{
			if (checkedStats.Contains(stat.Name))
			{
				Debug.LogError("StatController::ValidateAllStats() - Stat [" + stat.Name + "] is in the Stats list more than once!");
			}
			checkedStats.Add(stat.Name);

			// Computes max first, and through it the value, so the range checks below see
			// calculated numbers.
			CalcStatMaxValue(stat.Name);

			if (stat.MinValue > stat.CurrentMaxValue)
			{
				Debug.LogError("StatController::ValidateAllStats() - Stat [" + stat.Name + "] has a MinValue > MaxValue!");
			}

			// Compares the raw StartingValue, so an entry can fail this check even though
			// CurrentValue was clamped into range.
			if (stat.StartingValue < stat.MinValue || stat.StartingValue > stat.CurrentMaxValue)
			{
				Debug.LogError("StatController::ValidateAllStats() - Stat [" + stat.Name + "] starting value of " + stat.StartingValue + " is not within the MinValue/MaxValue range of " + stat.MinValue + " -> " + stat.CurrentMaxValue);
			}
		}
	}


	#region Structs
	[System.Serializable]
	public class StatEntry
	{
		/// <summary>
		/// StartingValue and StartingMaxValue are the mutable bases; CurrentValue and
		/// CurrentMaxValue are overwritten on every recalculation.
		/// </summary>
		public StatType Name;
		public float StartingValue = 0.0f;
		public float CurrentValue = 0.0f;
		public float MinValue = 0.0f;
		public float StartingMaxValue;
		public float CurrentMaxValue;
		public StatClampType ClampType;
	}
	#endregion
}
