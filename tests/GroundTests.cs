using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GroundTests
{
    [Fact]
    public void GroundGeneratorBuildsKinematicBlocksIntoItsContainer()
    {
        Engine.Reset();
        GameObject terrain = Stage.Ground(4, 2, 1);
        Engine.Step();

        // Lower layer: x -2..3, z -1..1, one high; upper layer: x -2..1 at y 1.
        Assert.Equal(6 * 3 + 4 * 3, terrain.transform.childCount);
        foreach (Transform block in terrain.transform)
        {
            Assert.True(block.GetComponent<Rigidbody>().isKinematic);
        }
        Assert.Equal(new Vector3(-2, 0, -1).ToString(), terrain.transform.GetChild(0).position.ToString());
        Assert.Equal(new Vector3(1, 1, 1).ToString(), terrain.transform.GetChild(29).position.ToString());
    }
}
