/*
 * Resolves hits from a networked player's weapon. Only the master client acts on triggers:
 * touching a Player-tagged object owned by someone other than this view's owner sends TakeDamage
 * to all clients. OnPhotonSerializeView streams the playerHit flag, clearing it after each write,
 * and readers log when it arrives set.
 */
using UnityEngine;

[System.Serializable]
public class WeaponMP : Photon.MonoBehaviour {
	public ParticleAnimator weaponParticleAnimator;
	
	public Color[] modifiedColors;
	public Color[] originalColors;
	
	public AudioSource weaponAudio;
	
	[System.NonSerialized]
	public static  GameObject thePlayer = null;
	public PlayerController playerController = null;
	public StatController  statController = null;

	public GameObject[] enemiesHit = new GameObject[Constants.MAX_ENEMIES_ON_SCREEN];

	public GameObject enemyHitFX;
	public Transform warriorCenter;
	
	public bool playerHit = false;

	public ParticleSystem pSystem = null;

	public virtual void Awake (){	
		thePlayer = GameObject.FindWithTag("Player");
		
		playerController = thePlayer.GetComponent<PlayerController>();
		weaponAudio = transform.parent.audio;
		statController = thePlayer.GetComponent<StatController>();
		enemyHitFX = GameObject.Find("Enemies_HitEffect");
		warriorCenter = GameObject.Find("SkillEffectTarget").transform;
	}

	public virtual void Start () {
	}

	public virtual void OnTriggerEnter (Collider other){
		//only works on master client
		if(PhotonNetwork.isMasterClient){
		
			//Apply damage when fists hit a player and the owner of this view is not the actual player
			if(other.gameObject.tag == "Player" && 
				!object.Equals(other.gameObject.GetComponent<PhotonView>().owner, photonView.owner)){
				
				// Each receiver's PlayerControllerMP.TakeDamage turns 2.5 into -2.5, which is past
				// the 0.2 floor, so pseudoLife drops from 100 to 97.5.
				other.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, 2.5f, true);
				
				Debug.LogError("(WeaponMP) Has Hit Other: " + other.gameObject.name +
				", owner: " + other.gameObject.GetComponent<PhotonView>().owner, other.gameObject);
			}
		}
	}
	
	public virtual void ClearEnemiesHit () {
		enemiesHit = new GameObject[Constants.MAX_ENEMIES_ON_SCREEN];
	}
	
	public virtual void OnPhotonSerializeView(PhotonStream  stream, PhotonMessageInfo  info) {
		if(stream.isWriting) {
			stream.SendNext(playerHit);
			
			// Reset after sending so a set flag goes out in one update only.
			playerHit = false;
		} else {
			object obj = stream.ReceiveNext();
			
			// A bool is taken as sent; any other non-null value counts as true.
			if(obj is bool ? (bool)obj : obj != null)
				Debug.LogError("(WeaponMP) Was Hit", this.gameObject);			
		}
	}
}
