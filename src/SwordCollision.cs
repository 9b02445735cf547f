/*
 * Deals weapon damage when this object's trigger collider meets an enemy while the player is
 * attacking. Awake finds the player by tag and caches its controller and the parent's audio
 * source, which the trigger handler needs. Each accepted hit plays the sound, restarts the hit
 * particles and sends Hit with weaponHit.
 */
using UnityEngine;

[System.Serializable]
public class SwordCollision : MonoBehaviour {

    public ParticleAnimator swordParticleAnimator;

    public Color[] modifiedColors;
    public Color[] originalColors;

    public AudioSource swordAudio;
    [System.NonSerialized]
    public static GameObject thePlayer;
    public int weaponHit = 20;

    public PlayerController playerController;

    public virtual void Awake ()
    {
        thePlayer = GameObject.FindWithTag("Player");
        playerController = thePlayer.GetComponent<PlayerController>();
        swordAudio = transform.parent.audio;
    }

    public virtual void OnTriggerEnter ( Collider other  )
    {
        if(playerController.state == STATE.ATTACK)
        {
            // While the sword sound is still playing, further enemy contacts are ignored, so one
            // swing cannot hit repeatedly.
            if(other.gameObject.tag == "Enemy" && !swordAudio.isPlaying)
            {
                swordAudio.Play();
                playerController.hitEffect.particleEmitter.ClearParticles();
                playerController.hitEffect.particleEmitter.Emit();
                other.SendMessage("Hit", weaponHit);
            }
        }
    }

    public virtual void OnTriggerExit ( Collider other  )
    {
    }

    public virtual void Main () {
    }
}
