using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the world as children of this object: an optional central tile, every prefab tile once,
/// weighted random floor tiles in the gaps, a ring of outer tiles and vegetation on the random
/// floor tiles.
/// </summary>
public class WorldManager : MonoBehaviour
{
    public static WorldManager instance;

    [Header("TILES")]
    [SerializeField] private GameObject centralTile;
    [SerializeField] private GameObject outerTile;
    /// <summary>
    /// Each entry's localScale x and z, rounded, is read as its footprint in grid cells, not as a
    /// world scale.
    /// </summary>
    [SerializeField] private GameObject[] prefabTiles; // Prefabs that will be guaranteed to spawn
    /// <summary>
    /// Chances are relative weights and are normalised by their sum, so they need not add up to 1,
    /// but at least one must be above zero.
    /// </summary>
    [SerializeField] private RandomicPrefab[] floorTiles; // Floor prefabs with random chances

    [Header("SETTINGS")]
    [SerializeField] private int floorTileSize = 10;
    [SerializeField] private int floorTilesPerSide = 10;  // tiles
    
    [Header("VEGETATION")]
    [SerializeField] private RandomicPrefab[] vegetationPrefabs;
    [SerializeField] private int maxVegetationPerTile = 3;
    [SerializeField] private float minVegetationSpacing = 1.5f; // Minimum distance between vegetation
    [SerializeField] private Vector3 minScale = new Vector3(0.8f, 0.8f, 0.8f);
    [SerializeField] private Vector3 maxScale = new Vector3(1.2f, 1.2f, 1.2f);
    
    [Header("COLLIDER")]
    [SerializeField] private GameObject worldBoundsCollider;

    [Header("DEBUG")]
    [SerializeField] private bool regenerate;

    /// <summary>
    /// Footprint of a placed random floor tile in world units, with position at its centre.
    /// </summary>
    private struct FloorTileInfo
    {
        public Vector3 position;
        public float sizeX;
        public float sizeZ;
    }

    [System.Serializable]
    public struct RandomicPrefab
    {
        public GameObject prefab;

        [Range(0,1)]
        public float chance;
        public float sizeMultiplier;
        public bool keepAspectRatio;
    }

    /// <summary>
    /// A second WorldManager destroys its own object, but the shuffle below still runs on it.
    /// </summary>
    private void Awake()
    {
        // Singleton pattern
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Shuffle prefabTiles array for random order on each game start
        for (int i = 0; i < prefabTiles.Length; i++)
        {
            // Drawing from i to the end, not from the whole array, keeps every order equally
            // likely.
            int randomIndex = Random.Range(i, prefabTiles.Length);
            GameObject temp = prefabTiles[i];
            prefabTiles[i] = prefabTiles[randomIndex];
            prefabTiles[randomIndex] = temp;
        }
    }
    
    private void Start()
    {
        GenerateWorld();
    }

    private void Update()
    {
        // Regenerate world when flag is set in inspector
        if (regenerate)
        {
            // The flag is cleared before regenerating so the world is rebuilt once per tick of the
            // box.
            regenerate = false;
            RegenerateWorld();
        }
    }

    /// <summary>
    /// Grid index = world cell + halfSide. With 10 tiles per side halfSide is 5, so cells -5..4
    /// cover indices 0..9.
    /// </summary>
    public void GenerateWorld()
    {
        // These track where tiles are placed, "true" means a tile is present in that position
        bool[,] gridOccupancy = new bool[floorTilesPerSide, floorTilesPerSide];
        
        // Track floor tile positions for vegetation spawning
        List<FloorTileInfo> floorTilePositions = new List<FloorTileInfo>();

        // Calculate the offset to center the grid at world origin
        int halfSide = floorTilesPerSide / 2;
        // With an odd count, e.g. 5, cells -2..2 are centred on the origin and the half-tile shift
        // makes spawn positions match that.
        float offsetCorrection = (floorTilesPerSide % 2 == 1) ? .5f : 0;

        // Spawn central tile at origin
        if (centralTile != null)
        {
            Vector3 scale = centralTile.transform.localScale;
            int tileWidth = Mathf.RoundToInt(scale.x);
            int tileDepth = Mathf.RoundToInt(scale.z);
            
            // The central tile is anchored at the grid centre and grows towards positive x and z,
            // so sizes above one cell extend off centre.
            int centerIndex = halfSide; // Center of the grid
            
            // Check if central tile fits
            if (centerIndex + tileWidth <= floorTilesPerSide && centerIndex + tileDepth <= floorTilesPerSide)
            {
                // Mark grid as occupied
                for (int x = 0; x < tileWidth; x++)
                {
                    for (int z = 0; z < tileDepth; z++)
                    {
                        // Cells are marked before the prefab tiles so nothing else can land under
                        // the central tile.
                        gridOccupancy[centerIndex + x, centerIndex + z] = true;
                    }
                }
                
                // Place at exact world origin (0, 0, 0)
                Vector3 spawnPos = new Vector3(
                    (tileWidth * 0.5f - offsetCorrection) * floorTileSize,
                    0,
                    (tileDepth * 0.5f - offsetCorrection) * floorTileSize
                );
                
                Instantiate(centralTile, spawnPos, Quaternion.identity, transform);
                Debug.Log("Central tile spawned at origin");
            }
            else
            {
                Debug.LogWarning("Central tile doesn't fit in the world grid!");
            }
        }

        // Shuffle prefab indices to get random order
        List<int> shuffledIndices = new List<int>();
        for (int i = 0; i < prefabTiles.Length; i++)
        {
            shuffledIndices.Add(i);
        }
        
        // Fisher-Yates shuffle
        for (int i = 0; i < shuffledIndices.Count; i++)
        {
            int randomIndex = Random.Range(i, shuffledIndices.Count);
            int temp = shuffledIndices[i];
            shuffledIndices[i] = shuffledIndices[randomIndex];
            shuffledIndices[randomIndex] = temp;
        }

        // First, spawn required prefab tiles in random order
        int spawnedCount = 0;
        foreach (int prefabIndex in shuffledIndices)
        {
            GameObject prefab = prefabTiles[prefabIndex];
            bool placed = false;
            
            // Generate shuffled positions for better randomization
            List<Vector2Int> positions = new List<Vector2Int>();
            // Every grid cell is a candidate, so a required prefab is only skipped when no cell
            // and rotation fits it.
            for (int ix = -halfSide; ix < floorTilesPerSide - halfSide; ix++)
            {
                for (int iz = -halfSide; iz < floorTilesPerSide - halfSide; iz++)
                {
                    positions.Add(new Vector2Int(ix, iz));
                }
            }
            
            // Shuffle positions
            for (int i = 0; i < positions.Count; i++)
            {
                int randomIndex = Random.Range(i, positions.Count);
                Vector2Int temp = positions[i];
                positions[i] = positions[randomIndex];
                positions[randomIndex] = temp;
            }
            
            // Try to place the prefab at shuffled positions
            foreach (Vector2Int pos in positions)
            {
                if (placed) break;
                
                int x = pos.x + halfSide;
                int z = pos.y + halfSide;

                // Skip if position is already occupied
                if (gridOccupancy[x, z]) continue;

                // Try different rotations for variety
                for (int attempts = 0; attempts < 4 && !placed; attempts++)
                {
                    // Get prefab dimensions and rotation
                    Vector3 prefabScale = prefab.transform.localScale;
                    int prefabSizeX, prefabSizeZ;
                    
                    // For 90 and 270 degree rotations, swap X and Z dimensions
                    if (attempts == 1 || attempts == 3)
                    {
                        prefabSizeX = Mathf.RoundToInt(prefabScale.z); // Z becomes X
                        prefabSizeZ = Mathf.RoundToInt(prefabScale.x); // X becomes Z
                    }
                    else
                    {
                        prefabSizeX = Mathf.RoundToInt(prefabScale.x);
                        prefabSizeZ = Mathf.RoundToInt(prefabScale.z);
                    }

                    // Check if prefab fits in remaining space
                    if (x + prefabSizeX <= floorTilesPerSide && z + prefabSizeZ <= floorTilesPerSide)
                    {
                        // Check if all required grid cells are free
                        bool fits = true;
                        for (int ix = 0; ix < prefabSizeX; ix++)
                        {
                            for (int iz = 0; iz < prefabSizeZ; iz++)
                            {
                                if (gridOccupancy[x + ix, z + iz])
                                {
                                    fits = false;
                                    break;
                                }
                            }
                            if (!fits) break;
                        }
                        
                        if (fits)
                        {
                            // Mark grid as occupied
                            for (int ix = 0; ix < prefabSizeX; ix++)
                            {
                                for (int iz = 0; iz < prefabSizeZ; iz++)
                                {
                                    gridOccupancy[x + ix, z + iz] = true;
                                }
                            }

                            // Spawn the prefab tile
                            Vector3 spawnPos = new Vector3(
                                (pos.x + prefabSizeX * 0.5f - offsetCorrection) * floorTileSize,
                                0,
                                (pos.y + prefabSizeZ * 0.5f - offsetCorrection) * floorTileSize
                            );

                            Quaternion rotation = Quaternion.Euler(0, attempts * 90, 0);

                            Instantiate(prefab, spawnPos, rotation, transform);
                            placed = true;
                            spawnedCount++;
                            break; // Break out of rotation loop
                        }
                    }
                }
                
                if (placed) break; // Break out of position loop
            }
            
            if (!placed)
            {
                Debug.LogWarning($"Could not find space for prefab tile at index {prefabIndex}");
            }
        }
        
        Debug.Log($"Placed {spawnedCount} out of {prefabTiles.Length} prefab tiles");
        if (spawnedCount < prefabTiles.Length)
        {
            // Logged as an error because required tiles are expected to always appear.
            Debug.LogError($"WARNING: Could not place all prefab tiles! Only {spawnedCount} out of {prefabTiles.Length} were spawned.");
        }

        // Generate weighted random floor tiles
        float[] weightedChances = new float[floorTiles.Length];
        float totalChance = 0;

        // Calculate total chance and normalize weights
        foreach (var prefab in floorTiles)
        {
            totalChance += prefab.chance;
        }

        // Normalize the chances so they sum to 1
        for (int i = 0; i < floorTiles.Length; i++)
        {
            // Weight 2 and 1 give 0.667 and 0.333; a total of zero divides by zero and makes every
            // chance invalid.
            weightedChances[i] = floorTiles[i].chance / totalChance;
        }

        // Fill remaining spaces with weighted random floor tiles
        for (int ix = -halfSide; ix < floorTilesPerSide - halfSide; ix++)
        {
            for (int iz = -halfSide; iz < floorTilesPerSide - halfSide; iz++)
            {
                int x = ix + halfSide;
                int z = iz + halfSide;

                if (!gridOccupancy[x, z])
                {
                    bool placed = false;
                    // If no weight bucket is hit, e.g. from rounding, index 0 is used.
                    int selectedPrefabIndex = -1;
                    int sizeX = 1, sizeZ = 1;
                    Vector3 spawnPos;
                    Quaternion rotation;
                    int rotationAmount = 0;
                    
                    // Try to place the floor tile multiple times with different selections
                    for (int attempts = 0; attempts < 10; attempts++)
                    {
                        float randomValue = Random.value;
                        float cumulativeChance = 0;
                        selectedPrefabIndex = 0;

                        // Find which prefab to spawn based on weighted chances
                        for (int i = 0; i < weightedChances.Length; i++)
                        {
                            cumulativeChance += weightedChances[i];
                            if (randomValue < cumulativeChance)
                            {
                                selectedPrefabIndex = i;
                                break;
                            }
                        }

                        // Get prefab scale for multi-tile tiles
                        Vector3 prefabScale = floorTiles[selectedPrefabIndex].prefab.transform.localScale;

                        // Choose rotation first to get correct dimensions
                        rotationAmount = Random.Range(0, 4);
                        
                        // For 90 and 270 degree rotations, swap X and Z dimensions
                        if (rotationAmount == 1 || rotationAmount == 3)
                        {
                            sizeX = Mathf.RoundToInt(prefabScale.z); // Z becomes X
                            sizeZ = Mathf.RoundToInt(prefabScale.x); // X becomes Z
                        }
                        else
                        {
                            sizeX = Mathf.RoundToInt(prefabScale.x);
                            sizeZ = Mathf.RoundToInt(prefabScale.z);
                        }

                        // Check if the tile fits in the grid
                        if (x + sizeX <= floorTilesPerSide && z + sizeZ <= floorTilesPerSide)
                        {
                            // Verify that all required grid cells are free
                            bool canPlace = true;
                            for (int tileX = 0; tileX < sizeX; tileX++)
                            {
                                for (int tileZ = 0; tileZ < sizeZ; tileZ++)
                                {
                                    if (gridOccupancy[x + tileX, z + tileZ])
                                    {
                                        canPlace = false;
                                        break;
                                    }
                                }
                                if (!canPlace) break;
                            }
                            
                            if (canPlace)
                            {
                                placed = true;
                                break; // Successfully found a placement
                            }
                        }
                    }

                    // Only placed random tiles are recorded, so required prefab tiles and the
                    // central tile get no vegetation.
                    if (placed)
                    {
                        // Mark grid as occupied
                        for (int tileX = 0; tileX < sizeX; tileX++)
                        {
                            for (int tileZ = 0; tileZ < sizeZ; tileZ++)
                            {
                                gridOccupancy[x + tileX, z + tileZ] = true;
                            }
                        }

                        // Spawn the floor tile
                        spawnPos = new Vector3(
                            (ix + sizeX * 0.5f - offsetCorrection) * floorTileSize,
                            0,
                            (iz + sizeZ * 0.5f - offsetCorrection) * floorTileSize
                        );

                        rotation = Quaternion.Euler(0, rotationAmount * 90, 0);

                        Instantiate(floorTiles[selectedPrefabIndex].prefab, spawnPos, rotation, transform);
                        
                        // Store floor tile position for vegetation spawning
                        floorTilePositions.Add(new FloorTileInfo
                        {
                            position = spawnPos,
                            sizeX = sizeX * floorTileSize,
                            sizeZ = sizeZ * floorTileSize
                        });
                    }
                }
            }
        }

        // Calculate world bounds
        float worldSize = floorTilesPerSide * floorTileSize;
        // Scaled uniformly, so the bounds object is as tall as the world is wide.
        worldBoundsCollider.transform.localScale = Vector3.one * worldSize;
        
        // Generate external border tiles using remaining floor prefabs
        GenerateExternalBorder(halfSide, offsetCorrection);
        
        // Spawn vegetation on floor tiles
        SpawnVegetation(floorTilePositions);
        
        Debug.Log("World generated");
    }

    /// <summary>
    /// Places outerTile in a ring one cell outside the grid's cells, corners included
    /// once. It only checks floorTiles for being empty, though it never spawns them.
    /// </summary>
    private void GenerateExternalBorder(int halfSide, float offsetCorrection)
    {
        if (floorTiles.Length == 0)
        {
            Debug.LogWarning("No floor tiles available for border generation");
            return;
        }

        // Calculate border boundaries (one tile outside the main world)
        int borderMinIndex = -halfSide - 1;
        int borderMaxIndex = floorTilesPerSide - halfSide;

        // Generate top and bottom borders (along Z axis)
        for (int ix = borderMinIndex; ix <= borderMaxIndex; ix++)
        {
            // Bottom border row (Z = borderMinIndex)
            Vector3 bottomPosition = new Vector3(
                (ix + 0.5f - offsetCorrection) * floorTileSize,
                0,
                (borderMinIndex + 0.5f - offsetCorrection) * floorTileSize
            );
            Instantiate(outerTile, bottomPosition, Quaternion.identity, transform);

             // Top border row (Z = borderMaxIndex)
            Vector3 topPosition = new Vector3(
                (ix + 0.5f - offsetCorrection) * floorTileSize,
                0,
                (borderMaxIndex + 0.5f - offsetCorrection) * floorTileSize
            );
            Instantiate(outerTile, topPosition, Quaternion.identity, transform);
        }

        // Generate left and right borders (along X axis, excluding corners already covered)
        for (int iz = borderMinIndex + 1; iz <= borderMaxIndex - 1; iz++)
        {



            // Left border column (X = borderMinIndex)
            Vector3 leftPosition = new Vector3(
                (borderMinIndex + 0.5f - offsetCorrection) * floorTileSize,
                0,
                (iz + 0.5f - offsetCorrection) * floorTileSize
            );
            Instantiate(outerTile, leftPosition, Quaternion.identity, transform);


            // Right border column (X = borderMaxIndex)
            Vector3 rightPosition = new Vector3(
                (borderMaxIndex + 0.5f - offsetCorrection) * floorTileSize,
                0,
                (iz + 0.5f - offsetCorrection) * floorTileSize
            );
            Instantiate(outerTile, rightPosition, Quaternion.identity, transform);
        }

        Debug.Log("External border generated");
    }

    public void RegenerateWorld()
    {
        DestroyWorld();
        GenerateWorld();
    }

    public void DestroyWorld()
    {
        // Iterating backwards keeps indices valid as children are removed; DestroyImmediate is
        // used so GenerateWorld right after does not see stale tiles.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        Debug.Log("World destroyed");
    }
    
    private void SpawnVegetation(List<FloorTileInfo> floorTiles)
    {
        if (vegetationPrefabs == null || vegetationPrefabs.Length == 0)
        {
            Debug.Log("No vegetation prefabs assigned, skipping vegetation spawning");
            return;
        }
        
        // Calculate weighted chances for vegetation
        float[] weightedChances = new float[vegetationPrefabs.Length];
        float totalChance = 0;
        
        // Calculate total chance and normalize weights
        foreach (var prefab in vegetationPrefabs)
        {
            totalChance += prefab.chance;
        }
        
        // Normalize the chances so they sum to 1
        for (int i = 0; i < vegetationPrefabs.Length; i++)
        {
            // A total weight of zero makes every chance invalid, so no vegetation bucket is hit
            // and index 0 is always chosen.
            weightedChances[i] = vegetationPrefabs[i].chance / totalChance;
        }
        
        int vegetationCount = 0;
        
        foreach (var tile in floorTiles)
        {
            // Generate vegetation positions using Poisson Disk Sampling for realistic spacing
            List<Vector2> vegetationPositions = GeneratePoissonDiskSampling(tile.sizeX, tile.sizeZ, minVegetationSpacing, maxVegetationPerTile);
            
            foreach (Vector2 localPos in vegetationPositions)
            {
                // Sample points lie in 0..size from the tile's corner, so half the size is
                // subtracted to centre them on the tile's centre.
                Vector3 worldPos = tile.position + new Vector3(
                    localPos.x - tile.sizeX * 0.5f,
                    0, // Place on top of tile
                    localPos.y - tile.sizeZ * 0.5f
                );
                
                // Choose prefab based on weighted chances
                float randomValue = Random.value;
                float cumulativeChance = 0;
                int selectedPrefabIndex = 0;
                
                for (int i = 0; i < weightedChances.Length; i++)
                {
                    cumulativeChance += weightedChances[i];
                    if (randomValue < cumulativeChance)
                    {
                        selectedPrefabIndex = i;
                        break;
                    }
                }
                
                GameObject selectedPrefab = vegetationPrefabs[selectedPrefabIndex].prefab;
                
                // Random rotation around Y axis
                Quaternion rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
                
                // Random scale within limits
                Vector3 scale = new Vector3(
                    Random.Range(minScale.x, maxScale.x),
                    Random.Range(minScale.y, maxScale.y),
                    Random.Range(minScale.z, maxScale.z)
                );
                
                // For 3D models, optionally keep uniform scale to avoid distortion
                if (vegetationPrefabs[selectedPrefabIndex].keepAspectRatio)
                {
                    // The uniform value uses only the x limits; y and z limits are ignored in this
                    // case.
                    float uniformScale = Random.Range(minScale.x, maxScale.x);
                    scale = new Vector3(uniformScale, uniformScale, uniformScale);
                }
                
                // A sizeMultiplier left at 0 gives an invisible zero scale.
                scale *= vegetationPrefabs[selectedPrefabIndex].sizeMultiplier;
                
                GameObject vegetation = Instantiate(selectedPrefab, worldPos, rotation, transform);
                vegetation.transform.localScale = scale;
                
                vegetationCount++;
            }
        }
        
        Debug.Log($"Spawned {vegetationCount} vegetation instances on {floorTiles.Count} floor tiles");
    }
    
    /// <summary>
    /// Generates well-distributed points using Poisson Disk Sampling algorithm
    /// This ensures minimum spacing between points while maximizing coverage
    /// </summary>
    /// <param name="width">Width of sampling area</param>
    /// <param name="height">Height of sampling area</param>
    /// <param name="minDistance">Minimum distance between points</param>
    /// <param name="maxPoints">Maximum number of points to generate</param>
    /// <returns>List of well-distributed points</returns>
    private List<Vector2> GeneratePoissonDiskSampling(float width, float height, float minDistance, int maxPoints)
    {
        List<Vector2> points = new List<Vector2>();
        List<Vector2> activeList = new List<Vector2>();
        
        // Grid cell size for efficient neighbor searching
        float cellSize = minDistance / Mathf.Sqrt(2);
        int gridWidth = Mathf.CeilToInt(width / cellSize);
        int gridHeight = Mathf.CeilToInt(height / cellSize);
        
        // Initialize grid
        Vector2[,] grid = new Vector2[gridWidth, gridHeight];
        for (int x = 0; x < gridWidth; x++)
        {
            for (int y = 0; y < gridHeight; y++)
            {
                // -1 marks an empty cell, which works because valid points are never negative.
                grid[x, y] = Vector2.one * -1; // -1 indicates empty cell
            }
        }
        
        // Start with random initial point
        Vector2 initialPoint = new Vector2(Random.Range(0f, width), Random.Range(0f, height));
        points.Add(initialPoint);
        activeList.Add(initialPoint);
        
        // Add initial point to grid
        int initialGridX = Mathf.FloorToInt(initialPoint.x / cellSize);
        int initialGridY = Mathf.FloorToInt(initialPoint.y / cellSize);
        grid[initialGridX, initialGridY] = initialPoint;
        
        // Algorithm parameters
        int k = 30; // Number of attempts to place new point around active points
        
        while (activeList.Count > 0 && points.Count < maxPoints)
        {
            // Pick random point from active list
            int randomIndex = Random.Range(0, activeList.Count);
            Vector2 currentPoint = activeList[randomIndex];
            bool foundCandidate = false;
            
            // Try to generate new points around current point
            for (int attempt = 0; attempt < k; attempt++)
            {
                // Generate random point in annulus around current point
                float angle = Random.Range(0f, 2 * Mathf.PI);
                // Candidates lie between d and 2d from their parent, so they do not crowd it while
                // staying close.
                float distance = Random.Range(minDistance, minDistance * 2f);
                
                Vector2 newPoint = currentPoint + new Vector2(
                    Mathf.Cos(angle) * distance,
                    Mathf.Sin(angle) * distance
                );
                
                // Check if point is within bounds
                if (newPoint.x >= 0 && newPoint.x < width && newPoint.y >= 0 && newPoint.y < height)
                {
                    int gridX = Mathf.FloorToInt(newPoint.x / cellSize);
                    int gridY = Mathf.FloorToInt(newPoint.y / cellSize);
                    
                    // Check neighboring cells for minimum distance constraint
                    bool validPlacement = true;
                    // Two cells on each side reach points up to 2*cellSize, about 1.41*d, away,
                    // which covers the minimum distance.
                    int searchRadius = 2; // Check 5x5 neighborhood
                    
                    for (int dx = -searchRadius; dx <= searchRadius && validPlacement; dx++)
                    {
                        for (int dy = -searchRadius; dy <= searchRadius && validPlacement; dy++)
                        {
                            int checkX = gridX + dx;
                            int checkY = gridY + dy;
                            
                            if (checkX >= 0 && checkX < gridWidth && checkY >= 0 && checkY < gridHeight)
                            {
                                Vector2 existingPoint = grid[checkX, checkY];
                                if (existingPoint.x >= 0) // Cell is occupied
                                {
                                    float distanceToExisting = Vector2.Distance(newPoint, existingPoint);
                                    if (distanceToExisting < minDistance)
                                    {
                                        validPlacement = false;
                                    }
                                }
                            }
                        }
                    }
                    
                    if (validPlacement)
                    {
                        // Add valid point
                        points.Add(newPoint);
                        activeList.Add(newPoint);
                        grid[gridX, gridY] = newPoint;
                        foundCandidate = true;
                        break; // Found valid point, move to next iteration
                    }
                }
            }
            
            // If no valid point found around current point, remove from active list
            if (!foundCandidate)
            {
                // A point that fails all k tries is surrounded and leaves the active list, so the
                // loop ends once space runs out.
                activeList.RemoveAt(randomIndex);
            }
        }
        
        return points;
    }
}
