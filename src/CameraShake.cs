using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes its camera around the rest position for a while.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public static CameraShake instance;

	private Vector3 restPosition;
	private bool shaking;

	void Awake()
	{
		instance = this;
	}

	public void Shake(float magnitude, float duration)
	{
		// A shake that starts during another keeps the first rest position.
		if (!shaking) {
			restPosition = transform.localPosition;
		}
		StopAllCoroutines();
		StartCoroutine(DoShake(magnitude, duration));
	}

	IEnumerator DoShake(float magnitude, float duration)
	{
		shaking = true;
		for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime) {
			transform.localPosition = restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * magnitude;
			yield return null;
		}
		transform.localPosition = restPosition;
		shaking = false;
	}
}
