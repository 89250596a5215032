/*
 * Checks node lookup and index wrapping on a four-node square track, 50 m a side, whose third node
 * stands 5 m higher than the others.
 */
using UnityEngine;
using Xunit;

public class RoadSystemTests : TestGame
{
    static XRoadSystem Track(bool antiClockwise)
    {
        XRoadSystem road = new GameObject("Road").AddComponent<XRoadSystem>();
        road.antiClockwise = antiClockwise;
        road.AddPathNode(new Vector3(0, 0, 0));
        road.AddPathNode(new Vector3(0, 0, 50));
        road.AddPathNode(new Vector3(50, 5, 50));
        road.AddPathNode(new Vector3(50, 0, 0));
        return road;
    }

    [Fact]
    public void NearestNodeKeepsToTheHeightLimit()
    {
        XRoadSystem road = Track(false);

        Assert.Equal(1, road.GetNearestPathNode(new Vector3(10, 0, 45)));
        // Node 2 is nearest, but 5 above: outside the default limit of 3, within one of 6.
        Assert.Equal(1, road.GetNearestPathNode(new Vector3(45, 0, 50)));
        Assert.Equal(2, road.GetNearestPathNode(new Vector3(45, 0, 50), 6));
        // This point is at least 35 m above every node, which puts all of them outside the limit,
        // so no node is found.
        Assert.Equal(-1, road.GetNearestPathNode(new Vector3(20, 40, 20)));
    }

    [Fact]
    public void NextAndPreviousWrapInBothDirections()
    {
        XRoadSystem road = Track(false);
        Assert.Equal(0, road.GetNextIndex(3));
        Assert.Equal(2, road.GetNextIndex(1));
        Assert.Equal(3, road.GetPrevIndex(0));
        // The direction is the raw offset to the next node, not scaled to unit length.
        Assert.Equal(new Vector3(0, 0, 50), road.GetPathNodeDirection(0));

        // Anticlockwise reverses the order: next steps down and previous steps up, still wrapping
        // around at both ends.
        road.antiClockwise = true;
        Assert.Equal(3, road.GetNextIndex(0));
        Assert.Equal(0, road.GetPrevIndex(3));
        Assert.Equal(2, road.GetPrevIndex(1));
    }
}
