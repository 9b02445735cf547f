/*
 * Scrolls an NGUI scroll view sideways to store sections by springing it to stored x positions.
 * Awake fills most slots of snapPositions from scene anchors. The gold and gem slots are filled on
 * each call, because the gold anchor depends on the IAP setting. Each SnapTo method builds a
 * target from its slot and starts a SpringPanel. SnapToSequence instead steps through a cycle kept
 * in PlayerPrefs and snaps through a coroutine that briefly unpauses time.
 */
using UnityEngine;
using System.Collections;

public class StoreScroll : MonoBehaviour {
	
	public enum SEQUENCES{fromGame=1,fromStore=5};
	
	UIScrollView panel;
	
	//Snap positions
	Vector3 position = new Vector3(-8165.266f, 0, -47.86f);
	float hardness = 5f;
	/// <summary>
	/// Awake sets indices 2 to 6, and SnapToGold and SnapToGem set indices 0 and 1 on each call.
	/// </summary>
	float[] snapPositions = new float[7];
	
	//ScrollView to scroll
	public Transform[] snapSequentialItemsPositions = new Transform[6];
	public GameObject lastItem;
	private bool updated;
	
	//Store Cards
	public GameObject[] iapCards;

	void Awake(){
		panel = gameObject.GetComponent<UIScrollView>();
		// Each target is the anchor's local x minus 5, negated, so an anchor at x = 100 gives -95.
		snapPositions[2] = (GameObject.Find("000Consumable01").transform.localPosition.x - 5f) * -1;
		snapPositions[3] = (GameObject.Find("000Material01").transform.localPosition.x - 5f) * -1;
		snapPositions[4] = (GameObject.Find("02Accessory01").transform.localPosition.x - 5f) * -1;
		snapPositions[5] = (GameObject.Find("00Weapon00").transform.localPosition.x - 5f) * -1;
		snapPositions[6] = (GameObject.Find("01Armor01").transform.localPosition.x - 5f) * -1;
				
		//Hide IAP cards
		if (Constants.IAP_VERSION == Constants.IAP_VERSIONS.REMOVE_ADS) {
			for (int i = 0; i < iapCards.Length; i++) {
				iapCards [i].SetActive(false);	
			}
		}
	}

	public void SnapToGold(){
		snapPositions[0] = (Constants.IAP_VERSION == Constants.IAP_VERSIONS.REMOVE_ADS) ? (GameObject.Find("04GoldForGems01").transform.localPosition.x - 5f) * -1 : (GameObject.Find("04Gold01").transform.localPosition.x - 5f) * -1;
		position = new Vector3(snapPositions[0], -240f, -47.86f);
		SpringPanel.Begin(panel.gameObject, position, hardness);
	}	
	
	public void SnapToGem(){
		snapPositions[1] = (GameObject.Find("05Gems01").transform.localPosition.x - 5f) * -1;
		position = new Vector3(snapPositions[1], -240f, -47.86f);
		SpringPanel.Begin(panel.gameObject, position, hardness);
	}
	
	public void SnapToPotions(){
		position = new Vector3(snapPositions[2], -240f, -47.86f);
		SpringPanel.Begin(panel.gameObject, position, hardness);
	}
	
	public void SnapToElements(){
		position = new Vector3(snapPositions[3], -240f, -47.86f);
		SpringPanel.Begin(panel.gameObject, position, hardness);
	}
	
	public void SnapToPermanentItems(){
		position = new Vector3(snapPositions[4], -240f, -47.86f);
		SpringPanel.Begin(panel.gameObject, position, hardness);
	}
	
	public void SnapToWeapons(){
		position = new Vector3(snapPositions[5], -240f, -47.86f);
		SpringPanel.Begin(panel.gameObject, position, hardness);
	}
	
	public void SnapToArmor(){
		position = new Vector3(snapPositions[6], -240f, -47.86f);
		SpringPanel.Begin(panel.gameObject, position, hardness);
	}
	
	public void SnapToSequence(bool fromGame){
		SEQUENCES seq = fromGame ? SEQUENCES.fromGame : SEQUENCES.fromStore; 
		int sequence = PlayerPrefs.GetInt(seq + "Sequence", 0);
		// The counter wraps after it reaches the enum value. fromGame (1) alternates 0, 1, and
		// fromStore (5) cycles 0 to 5, six steps that match snapSequentialItemsPositions. The
		// current value is used below, not the next one, so the first call snaps to index 0.
		int nextSequence = (sequence+1) > (int)seq ? 0 : sequence + 1;
		PlayerPrefs.SetInt( seq+ "Sequence", nextSequence);
		position = new Vector3(-(snapSequentialItemsPositions[sequence].localPosition.x - 5f), -240f, -47.86f);	
		
		//Delay de posicionado de items del store
		StartCoroutine(SnapWithDelay(position, (seq == SEQUENCES.fromStore) ? 0.25f : 0f));
		
	}
	
	public IEnumerator SnapWithDelay(Vector3 position, float delay){
		// WaitForSeconds counts scaled time, so the time scale is lifted for the delay and set
		// back to 0 once the spring starts.
		Time.timeScale = 1f;
		yield return new WaitForSeconds(delay);
		SpringPanel.Begin(gameObject, position, hardness);
		Time.timeScale = 0f;
	}
	
}
