using UnityEngine;

/// <summary>
/// Turns its button on or off, greying it out when off.
/// </summary>
public class UIButtonState : MonoBehaviour
{
	public void SetEnable(bool enable)
	{
		GetComponent<UIButton>().isEnabled = enable;
	}
}
