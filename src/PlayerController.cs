using UnityEngine;

/// <summary>
/// The player as the weapons see it: PlayerControllerMP's state machine, with the hit effect the
/// weapons play and the messages the store and the survival mode send the player.
/// </summary>
public class PlayerController : PlayerControllerMP
{
	public GameObject hitEffect;

	/// <summary>
	/// Shows only the armor at the given index.
	/// </summary>
	public void ChangeArmor(int index)
	{
		for (int i = 0; i < armors.Length; i++) {
			armors[i].SetActive(i == index);
		}
	}

	/// <summary>
	/// At no life left the player dies, once, and the survival mode, where there is one, is told.
	/// </summary>
	public override void TakeDamage(float damage, bool pushBack)
	{
		base.TakeDamage(damage, pushBack);
		if (pseudoLife > 0 || state == STATE.DYING) {
			return;
		}

		ChangeState(STATE.DYING);
		SurvivalManager survival = FindObjectOfType<SurvivalManager>();
		if (survival != null) {
			survival.SendMessage("PlayerKilled");
		}
	}

	/// <summary>
	/// Charges the cost and, when it is paid, brings the player back with full life.
	/// </summary>
	public void Revive(ItemCost cost)
	{
		if (!Profile.Charge(cost)) {
			return;
		}

		pseudoLife = pseudoMaxLife;
		lifeBar.sliderValue = 1f;
		ChangeState(STATE.SPAWN);
	}
}
