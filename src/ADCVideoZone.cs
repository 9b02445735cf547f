/*
 * Pairs a zone id string with a zone type, both given to the constructor.
 */
using UnityEngine;

public class ADCVideoZone
{
	public ADCVideoZoneType zoneType;
	public string zoneId = string.Empty;

	public ADCVideoZone(string newZoneId, ADCVideoZoneType newVideoZoneType)
	{
		zoneId = newZoneId;
		zoneType = newVideoZoneType;
	}
}

public enum ADCVideoZoneType
{
	/// <summary>
	/// None is zero, so this is the default value of an unassigned zoneType.
	/// </summary>
	None         = 0,
	Interstitial = 1,
	V4VC         = 2,
}
