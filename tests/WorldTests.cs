/*
 * Checks that WorldManager, stepped once in a scene set up through Scenes.Load, fills a square
 * floor where each cell is covered once and a one-cell outer ring surrounds it. It also checks
 * that each fixed prefab tile is placed once, the bounds object is sized and vegetation is spaced
 * out. A regenerate request must rebuild the whole layout once. AssertWorld checks both the first
 * build and the rebuild.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Theory]
    [InlineData(5, 10)]
    [InlineData(8, 4)]
    public void StartBuildsEveryCellOnceWithRingBoundsAndVegetation(int perSide, int tileSize)
    {
        WorldManager world = null;
        GameObject bounds = null;
        Scenes.Load(() =>
        {
            world = new GameObject("World").AddComponent<WorldManager>();
            GameObject wide = Host.Prefab(new GameObject("Wide"));
            // Scaling x to 2 makes this tile span two cells, which the coverage check reads back
            // from its scale and rotation.
            wide.transform.localScale = new Vector3(2f, 1f, 1f);
            Host.Set(world, "floorTilesPerSide", perSide);
            Host.Set(world, "floorTileSize", tileSize);
            Host.Set(world, "centralTile", Host.Prefab(new GameObject("Central")));
            Host.Set(world, "outerTile", Host.Prefab(new GameObject("Outer")));
            Host.Set(world, "prefabTiles", new[] { Host.Prefab(new GameObject("Narrow")), wide });
            Host.Set(world, "floorTiles", new[]
            {
                new WorldManager.RandomicPrefab { prefab = Host.Prefab(new GameObject("Grass")), chance = 2f },
                new WorldManager.RandomicPrefab { prefab = Host.Prefab(new GameObject("Sand")), chance = 1f }
            });
            Host.Set(world, "vegetationPrefabs", new[] { new WorldManager.RandomicPrefab { prefab = Host.Prefab(new GameObject("Tree")), chance = 1f, sizeMultiplier = 1f } });
            bounds = new GameObject("Bounds");
            Host.Set(world, "worldBoundsCollider", bounds);
        });
        Host.Step();

        // The first build's children are kept so the rebuild can be checked for destroying them.
        List<Transform> tiles = AssertWorld(world, perSide, tileSize);
        Assert.Equal(Vector3.one * perSide * tileSize, bounds.transform.localScale);

        // REGENERATE ONCE
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured here and restored before the assertions run.
        Console.SetOut(log);
        Host.Set(world, "regenerate", true);
        Host.Step(2);
        Console.SetOut(console);
        // Two steps run, yet exactly one "World generated" line must appear, so the regenerate
        // flag must cause a single rebuild.
        Assert.Single(log.ToString().Split('\n'), line => line == "World generated");
        // Unity's overloaded equality makes destroyed objects compare equal to null, so every old
        // child must be gone.
        Assert.All(tiles, tile => Assert.True(tile == null));
        AssertWorld(world, perSide, tileSize);
    }

    private static List<Transform> AssertWorld(WorldManager world, int n, float tileSize)
    {
        List<Transform> children = Enumerable.Range(0, world.transform.childCount).Select(world.transform.GetChild).ToList();
        List<Transform> Named(string name) => children.Where(c => c.gameObject.name == name + "(Clone)").ToList();
        Assert.Single(Named("Narrow"));
        Assert.Single(Named("Wide"));
        // An n by n grid with a one-cell ring has (n+2)² − n² = 4n+4 ring cells, each filled by
        // one outer tile.
        Assert.Equal(4 * n + 4, Named("Outer").Count);

        // EVERY CELL COVERED ONCE, THE RING ONE CELL OUTSIDE: a tile's cells follow from its centre
        // and its turned footprint
        List<Transform> floor = Named("Grass").Concat(Named("Sand")).ToList();
        // Indices 0 and n+1 are the ring, and a cell outside this array throws, which fails the
        // test.
        int[,] cover = new int[n + 2, n + 2];
        foreach (Transform tile in floor.Concat(Named("Central")).Concat(Named("Narrow")).Concat(Named("Wide")).Concat(Named("Outer")))
        {
            Vector3 size = tile.rotation * tile.localScale;
            int sizeX = Mathf.RoundToInt(Math.Abs(size.x)), sizeZ = Mathf.RoundToInt(Math.Abs(size.z));
            // This turns a tile centre into its lowest cell. With n=5 and tileSize=10, a one-cell
            // tile at x=-20 gives -2-0.5+2.5=0, plus 1 for the ring, so column 1. An outer tile at
            // x=-30 gives column 0.
            int x = Mathf.RoundToInt(tile.position.x / tileSize - sizeX / 2f + n / 2f) + 1, z = Mathf.RoundToInt(tile.position.z / tileSize - sizeZ / 2f + n / 2f) + 1;
            for (int i = 0; i < sizeX * sizeZ; i++)
            {
                // The footprint is walked row by row, with i%sizeX stepping along x and i/sizeX
                // along z.
                cover[x + i % sizeX, z + i / sizeX]++;
            }
        }
        Assert.All(cover.Cast<int>(), count => Assert.Equal(1, count));

        // VEGETATION ONLY ON RANDOM FLOOR TILES, AT MOST 3 EACH, 1.5 APART
        List<Transform> trees = Named("Tree");
        Assert.NotEmpty(trees);
        // The inclusive bound accepts trees lying exactly on a tile edge.
        Assert.All(trees, tree => Assert.Contains(floor, tile => Math.Abs(tree.position.x - tile.position.x) <= tileSize / 2f && Math.Abs(tree.position.z - tile.position.z) <= tileSize / 2f));
        foreach (Transform tile in floor)
        {
            // The strict bound leaves edge trees out, so a tree on a shared edge counts against
            // neither neighbour.
            List<Transform> onTile = trees.Where(t => Math.Abs(t.position.x - tile.position.x) < tileSize / 2f && Math.Abs(t.position.z - tile.position.z) < tileSize / 2f).ToList();
            Assert.True(onTile.Count <= 3);
            Assert.All(onTile, a => Assert.All(onTile.Where(b => b != a), b => Assert.True(Vector3.Distance(a.position, b.position) >= 1.5f)));
        }
        return children;
    }
}
