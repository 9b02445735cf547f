using UnityEngine;

/// <summary>
/// Puts the one popup on screen with a title, a text and, optionally, a button action.
/// </summary>
public class PopUpManager : MonoBehaviour
{
	public enum PopUpButtons
	{
		Okay,
		Done
	}

	private static PopUpManager instance;

	public PopUp popUp;
	public float width = 400f;
	public float textOffset = 0f;

	public bool inScreen;

	public static PopUpManager GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		popUp.gameObject.SetActive(false);
	}

	public void Show(string title, string text)
	{
		Show(title, text, PopUpButtons.Okay, null);
	}

	public void Show(string title, string text, PopUpButtons buttons, ButtonAction action)
	{
		// The popup on screen gives way, and its action with it.
		if (inScreen) {
			popUp.OnDismiss();
		}
		popUp.gameObject.SetActive(true);
		if (action != null) {
			popUp.CreatePopUpButtons(title, text, width, textOffset, action);
		} else {
			popUp.CreatePopUpButtons(title, text, width, textOffset);
		}
		inScreen = true;
	}

	/// <summary>
	/// A reward popup: the text is followed by the amount won.
	/// </summary>
	public void ShowChallengeMessage(string title, string text, PopUpButtons buttons, ButtonAction action, string rewardSprite, int amount)
	{
		Show(title, text + " +" + amount, buttons, action);
	}

	/// <summary>
	/// Offers the starter pack; its button asks billing for the purchase.
	/// </summary>
	public void ShowBuyStarterPack()
	{
		Show(Localization.Get("STR_STARTER_PACK"), Localization.Get("STR_STARTER_PACK_DESC"), PopUpButtons.Okay, new ButtonAction(gameObject, "BuyStarterPack", null));
	}

	void BuyStarterPack()
	{
		IAP.instance.BuyProduct(IAP.instance.starterPackProduct);
	}

	public void Close()
	{
		popUp.gameObject.SetActive(false);
		inScreen = false;
	}
}
