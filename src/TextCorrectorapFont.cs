/*
 * Once per enabling, switches the target object off and on again in the first LateUpdate after
 * OnEnable.
 */
using UnityEngine;

public class TextCorrectorapFont : MonoBehaviour {
    [SerializeField]
    GameObject go;

    bool updated;
    void OnEnable()
    {
        updated = false;
    }

    void LateUpdate()
    {
        if (updated)
            return;
        updated = true;
        go.SetActive(false);
        go.SetActive(true);
    }



}
