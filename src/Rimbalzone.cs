/*
 * At Start, fills a disc with child instances of rimbalzonePrefab, each with a random yaw. Grid
 * points run from -gridSize to gridSize on X and Z, gridGap apart, and points farther than radius
 * from the center are skipped.
 */
using UnityEngine;

public class Rimbalzone : MonoBehaviour
{
    public GameObject rimbalzonePrefab;
    public int gridSize = 5; // Number of rows/columns
    public float gridGap = 1f; // Distance between cylinders
    public float radius = 4f; // Circular radius

    private void Start()
    {
        for (var x = -gridSize; x <= gridSize; x++)
        {
            for (var z = -gridSize; z <= gridSize; z++)
            {
                var localPosition = new Vector3(x * gridGap, 0, z * gridGap);

                if (localPosition.magnitude > radius) continue; // Skip if outside radius

                var randomRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
                var newTrampoline = Instantiate(rimbalzonePrefab, localPosition, randomRotation, transform);
                newTrampoline.transform.localPosition = localPosition;
            }
        }
    }
}
