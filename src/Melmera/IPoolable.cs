/*
 * Contract with OnSpawn and OnDespawn hooks for objects that are spawned and despawned.
 */
namespace Melmera
{
    public interface IPoolable
    {
        void OnSpawn();
        void OnDespawn();
    }
}
