/*
 * Defines two enemy behavior modes, marked serializable so Unity can store them.
 */
using UnityEngine;

	[System.Serializable]
	public enum ENEMY_BEHAVIOR  {
		NORMAL,
		DEFENSIVE,
	}
