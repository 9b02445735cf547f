using UnityEngine;

/// <summary>
/// Where a projectile leaves from, and facing where.
/// </summary>
public class LaunchPoint
{
	public Vector3 pos;
	public Quaternion rot;

	public LaunchPoint(Vector3 pos, Quaternion rot)
	{
		this.pos = pos;
		this.rot = rot;
	}
}
