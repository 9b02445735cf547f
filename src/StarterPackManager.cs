/*
 * Hides the starter pack button once it has been bought, either at Start from the
 * "iap_starterPackBought" preference or live when IAP reports a purchase while this component is
 * enabled. StarterPack opens the purchase popup.
 */
using UnityEngine;

public class StarterPackManager : MonoBehaviour {

    [SerializeField]
    private GameObject starterPackButton;

    // Use this for initialization
    void Start () {

        if (PlayerPrefs.GetInt("iap_starterPackBought", 0) == 1)
        {
            starterPackButton.SetActive(false);
        }
	}

    private void OnEnable()
    {
        // Subscribing only while enabled stops a disabled or destroyed manager from receiving
        // callbacks, but IAP.instance must already exist when this component is enabled.
        IAP.instance.onPurchased += OnPurchased;
    }

    private void OnDisable()
    {
        IAP.instance.onPurchased -= OnPurchased;
    }

    private void OnPurchased(string id)
    {
        if (starterPackButton.activeSelf && id == IAP.instance.starterPackProduct)
        {
            starterPackButton.SetActive(false);
        }
    }

    public void StarterPack()
    {
        PopUpManager.GetInstance().ShowBuyStarterPack();
    }
}
