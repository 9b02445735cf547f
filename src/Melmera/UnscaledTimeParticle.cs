/*
 * Keeps a particle system advancing while the game is nearly paused: when timeScale is below 0.01,
 * each Update steps it by hand with the unscaled frame time.
 */
using UnityEngine;
namespace Melmera
{
    [RequireComponent(typeof(ParticleSystem))]
    [AddComponentMenu("Melmera/Particles/Unscaled Time Particles")]
    public class UnscaledTimeParticle : MonoBehaviour
    {
        private ParticleSystem particleSystem;
        
        void Awake()
        {
            particleSystem = GetComponent<ParticleSystem>();
        }
        
        void Update()
        {
            if (Time.timeScale < 0.01f)
            {
                // Includes child systems and continues from the current state instead of
                // restarting.
                particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
            }
        }
    }
}
