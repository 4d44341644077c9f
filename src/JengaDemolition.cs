/*
 * Drops a stack of child rigidbodies once a powerup from the linked spawn point is collected.
 * Awake listens for the spawn, and each spawned powerup gets a collection listener. After the
 * reported animation duration, every child Rigidbody is made non-kinematic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JengaDemolition : MonoBehaviour
{
    [SerializeField]
    private PowerupSpawnAtStart powerUpSpawnPoint;
    
    private void Awake()
    {
        powerUpSpawnPoint.onPowerupSpawned.AddListener(OnPowerupSpawned);

    }

    private void OnPowerupSpawned(SpawnablePowerUp spawnedPowerup)
    {
        spawnedPowerup.onPowerupCollected.AddListener(OnPowerupCollected);
    }

    private void OnPowerupCollected(float animationDuration)
    {
        StartCoroutine(StartDemolitionAfterDelay(animationDuration));
    }

    IEnumerator StartDemolitionAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        foreach( var item in GetComponentsInChildren<Rigidbody>() )
        {
            item.isKinematic = false;
        }
    }
}
