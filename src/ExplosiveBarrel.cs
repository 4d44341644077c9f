/*
 * A physics barrel that explodes when something hits it faster than a threshold speed, or when
 * Explode is called. The explosion coroutine runs once per barrel. After an optional delay it
 * freezes the body, plays particles and a random clip at a random pitch, raises onExploded, shakes
 * the camera by distance, hides the barrel and pushes each rigidbody within blastRadius. Nearby
 * barrels are exploded with a delay that grows with distance, so blasts chain outward, and the
 * object is destroyed destroyAfterNSeconds later.
 */
using System.Collections;
using System.Collections.Generic;
using Humanoid_Basics.Core.Helpers;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class ExplosiveBarrel : MonoBehaviour
{
    public float triggerExplosionThreshold = 5f;
    public float blastRadius = 5f;
    public float blastForce = 1000f;
    public float destroyAfterNSeconds = 5;
    public AudioClip[] explosionClips;
    
    /// <summary>
    /// Raised once per barrel, before the blast force is applied; ExplodingBarrelsPowerup counts
    /// these events.
    /// </summary>
    [HideInInspector] public UnityEvent<ExplosiveBarrel> onExploded = new UnityEvent<ExplosiveBarrel> ();
    
    private AudioSource audioSource;
    private ParticleSystem[] particleSystems;
    private Rigidbody rb;
    private Collider coll;
    
    private bool exploding;

    private void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        rb = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
        coll = GetComponent<Collider>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Uses relative speed rather than impulse, so a light object arriving fast also sets the
        // barrel off.
        if (collision.relativeVelocity.magnitude > triggerExplosionThreshold)
        {
            Explode();
        }
    }
    
    public void Explode(float delay = 0f)
    {
        StartCoroutine(ExplodeCoroutine(delay));
    }
    
    IEnumerator ExplodeCoroutine(float delay = 0f)
    {
        // The flag is set before the delay, so any later call, including chain calls from other
        // barrels, ends at once.
        if (exploding) yield break;
        
        exploding = true;
        
        yield return new WaitForSeconds(delay);
        
        rb.isKinematic = true;

        foreach (var ps in particleSystems)
        {
            ps.Play();
        }
        
        audioSource.pitch = Random.Range(.8f, 1.2f);
        // explosionClips needs at least one clip; the int overload of Random.Range excludes its
        // upper bound, so the index runs 0..Length-1.
        audioSource.PlayOneShot(explosionClips[Random.Range(0, explosionClips.Length)]);
         
        // Trigger explosion event to alert linked objects
        onExploded.Invoke(this);
        
        // Shake camera intensity is stronger when closer to the camera, fading out over 0 to 20 distance
        float shakeAmount = Mathf.Clamp01(
            Vector3.Distance(
                CameraSystem.Instance.transform.position,
                transform.position) / 20);
        
        // At a distance of 5 the ratio is 5/20 = 0.25, giving a shake of 0.75; at 20 units or more
        // the shake is 0.
        CameraSystem.Instance.ShakeCamera(1 - shakeAmount);
        
        var mesh = GetComponent<MeshRenderer>();
        
        // The collider is disabled only together with a MeshRenderer on this object; without one,
        // the barrel stays solid until destroyed.
        if(mesh != null)
        {
            mesh.enabled = false;
            coll.enabled = false;
        }

        Collider[] colliders = Physics.OverlapSphere(transform.position, blastRadius);

        foreach (Collider hit in colliders)
        {
            // This local rb is each hit body and hides the field of the same name.
            Rigidbody rb = hit.GetComponent<Rigidbody>();
            
            if (rb != null)
            {
                // Distance is a fraction of blastRadius, 0 at the centre and 1 at the edge; the
                // explosion force itself falls off linearly over blastRadius.
                float distance = Mathf.Clamp01(Vector3.Distance(transform.position, rb.position) / blastRadius);
                
                // A hit barrel other than this one is then exploded after distance × 5 seconds.
                // For example, 2.5 units away with blastRadius 5 gives 0.5 and a 2.5 s delay; a
                // barrel at the edge waits 5 s.
                rb.AddExplosionForce(blastForce, transform.position, blastRadius);
                
                // Also chain triggers if any nearby object is explosive
               if(rb.GetComponent<ExplosiveBarrel>() != null &&
                  rb.gameObject != gameObject)
                    rb.GetComponent<ExplosiveBarrel>().Explode(distance * 5.0f);
            }
        }
        
        // Keeps the object, with its particles and audio source, alive for destroyAfterNSeconds
        // after the blast.
        yield return new WaitForSeconds(destroyAfterNSeconds);
        
        Destroy(gameObject);
    }
}
