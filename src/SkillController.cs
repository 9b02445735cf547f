using UnityEngine;

/// <summary>
/// The player's view of the fight for its skills: the enemies and boss the survival manager sends,
/// and the enemies its weapon hit this frame.
/// </summary>
public class SkillController : MonoBehaviour
{
	public enum SKILL_STATE
	{
		WAITING
	}

	public SKILL_STATE currentState = SKILL_STATE.WAITING;

	public GameObject[] enemies = new GameObject[0];
	public GameObject boss;
	// Hits reported this frame; cleared after every Update has read it.
	public int enemiesHit;

	void EnemiesReceiver(GameObject[] enemies)
	{
		this.enemies = enemies;
	}

	void BossReceiver(GameObject boss)
	{
		this.boss = boss;
	}

	void EnemyHasBeenHit()
	{
		enemiesHit++;
	}

	void LateUpdate()
	{
		enemiesHit = 0;
	}
}
