using UnityEngine;

/// <summary>
/// Stacks pyramidLevels flat layers, widest at the bottom, then places topPrefab above the last
/// layer.
/// </summary>
public class Mountain : MonoBehaviour
{
    public int pyramidLevels = 10;
    public float verticalSSpacing = 0.3f;
    public float brickScale = 0.25f;
    public GameObject climbableElementPrefab;
    public GameObject topPrefab;

    void Start()
    {
        GenerateMountain();
    }

    void GenerateMountain()
    {
        Vector3 startPos = transform.position;
        
        // Example: with 10 levels, scale 0.25 and spacing 0.3, layers run from y 0.0625 to 2.7625
        // with widths 2.5 down to 0.25, and the top sits at 3.0625.
        float currentHeight = brickScale * 0.25f;  // Start at base level
        
        // Generate pyramid levels from bottom to top
        for (int level = 0; level < pyramidLevels; level++)
        {
            // Calculate level dimensions (large to small as we go up)
            int levelSize = pyramidLevels - level;
            
            // Calculate scale for this level
            Vector3 levelScale = new Vector3(brickScale * levelSize, 1, brickScale * levelSize);
            
            // Calculate position for this level
            Vector3 levelPosition = startPos + new Vector3(0, currentHeight, 0);
            
            // Spawn the pyramid level as one continuous climbable element
            GameObject levelTile = Instantiate(climbableElementPrefab, levelPosition, Quaternion.identity, transform);
            // Y scale stays at 1, so layer thickness comes from the prefab, not from the spacing.
            levelTile.transform.localScale = levelScale;
            
            // Update height for next level
            currentHeight += verticalSSpacing;
        }
        
        // Spawn top prefab at the very top of the pyramid
        if (topPrefab != null)
        {
            Vector3 topPosition = startPos + new Vector3(0, currentHeight, 0);
            Instantiate(topPrefab, topPosition, Quaternion.identity, transform);
        }
    }
}
