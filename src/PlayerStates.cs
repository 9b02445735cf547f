/// <summary>
/// The player's states; PlayerControllerMP moves between them.
/// </summary>
public enum STATE
{
	IDLE,
	WALK,
	RUN,
	ATTACK,
	SKILL,
	HIT,
	DYING,
	DEAD,
	SPAWN,
	RESPAWN
}

/// <summary>
/// A projectile's states: IDLE in the pool, RUN while flying, HIT while its hit effect plays.
/// </summary>
public enum FIREBALL_STATE
{
	IDLE,
	RUN,
	HIT
}
