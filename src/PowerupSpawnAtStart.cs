using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Asks the manager for the next powerup of the pool at this spawn point when the level piece
/// starts, and hands it to the listeners.
/// </summary>
public class PowerupSpawnAtStart : MonoBehaviour
{
    [HideInInspector] public UnityEvent<SpawnablePowerUp> onPowerupSpawned = new UnityEvent<SpawnablePowerUp>();

    private void Start()
    {
        // REQUEST POWERUP
        SpawnablePowerUp powerup = SpiritoLibroManager.instance.RequestPowerup(transform.position, transform);

        // An empty pool gives nothing to hand on.
        if (powerup != null)
        {
            onPowerupSpawned.Invoke(powerup);
        }
    }
}
