/*
 * Waits for every ExplosiveBarrel under this object to explode, then asks
 * SpiritoLibroManager.instance for a powerup at this object's position plus an offset. Start
 * collects the barrels and hooks OnBarrelExploded to each barrel's onExploded event. Each call
 * counts one explosion, and the spawn runs once the count reaches the barrel total. OnDestroy
 * removes the listeners from any barrels still alive.
 */
using UnityEngine;

public class ExplodingBarrelsPowerup : MonoBehaviour
{
    [SerializeField] private Vector3 powerupSpawnOffset = Vector3.zero;
    
    private ExplosiveBarrel[] explosiveBarrels;
    private int totalBarrels;
    /// <summary>
    /// Counts onExploded calls; each barrel raises the event at most once because its explosion
    /// coroutine ignores repeat requests.
    /// </summary>
    private int explodedBarrels;
    /// <summary>
    /// Set before the request, so a second spawn can't happen even though every later explosion
    /// also passes the &gt;= test.
    /// </summary>
    private bool powerupSpawned;

    private void Start()
    {
        // Get all explosive barrels in children
        explosiveBarrels = GetComponentsInChildren<ExplosiveBarrel>();
        totalBarrels = explosiveBarrels.Length;
        
        if (totalBarrels == 0)
        {
            Debug.LogWarning("No ExplosiveBarrel components found in children!");
            // With no barrels, nothing is subscribed and the powerup is never spawned.
            return;
        }
        
        // Subscribe to each barrel's explosion event
        foreach (var barrel in explosiveBarrels)
        {
            barrel.onExploded.AddListener(OnBarrelExploded);
        }
        
        Debug.Log($"ExplodingBarrelsPowerup: Registered to {totalBarrels} explosive barrels");
    }

    private void OnBarrelExploded(ExplosiveBarrel barrel)
    {
        explodedBarrels++;
        Debug.Log($"Barrel exploded ({explodedBarrels}/{totalBarrels})");
        
        // Check if all barrels have exploded
        if (explodedBarrels >= totalBarrels && !powerupSpawned)
        {
            SpawnPowerup();
        }
    }

    private void SpawnPowerup()
    {
        powerupSpawned = true;
        
        Vector3 spawnPosition = transform.position + powerupSpawnOffset;
        SpiritoLibroManager.instance.RequestPowerup(spawnPosition, transform);
        
        Debug.Log("Powerup spawned!");
    }
    
    private void OnDestroy()
    {
        // Unsubscribe from events
        if (explosiveBarrels != null)
        {
            foreach (var barrel in explosiveBarrels)
            {
                if (barrel != null)
                    barrel.onExploded.RemoveListener(OnBarrelExploded);
            }
        }
    }
}
