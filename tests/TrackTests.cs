/*
 * Checks track parts: skidmark mesh building, XRoadSystem's path and starting-point tools with
 * their gizmos, spline queries, and brake-region setup. SplineTrack lays four nodes on a 50-unit
 * square and points a Spline at the same node list; the object is activated only after both are
 * wired. Each test depends on TestGame for a fresh host.
 */
using UnityEngine;
using Xunit;

public class TrackTests : TestGame
{
    [Fact]
    public void SkidmarksChainIntoQuadsAndDropOldMarks()
    {
        GameObject go = new GameObject("Skidmarks");
        go.transform.position = new Vector3(1, 2, 3);
        MeshFilter filter = go.AddComponent<MeshFilter>();
        go.SetActive(false);
        XSkidmarks marks = go.AddComponent<XSkidmarks>();
        marks.maxMarks = 4;
        // maxMarks is set to 4 while the object is inactive, so the component starts with that
        // limit.
        go.SetActive(true);

        int last = -1;
        // Each mark chains to the index returned by the previous one; the first passes -1 and
        // starts a new strip.
        for (int i = 0; i < 3; i++) last = marks.AddSkidMark(new Vector3(0, 0, i), Vector3.up, 3, last);
        // A negative intensity adds no mark and returns -1.
        Assert.Equal(-1, marks.AddSkidMark(Vector3.zero, Vector3.up, -0.5f, last));
        Host.Step();
        // The mesh is built in world space, so the object is moved to the origin.
        Assert.Equal(Vector3.zero, go.transform.position);
        // Three chained marks make two quads: 8 vertices, with each quad as two triangles (0,2,1)
        // and (2,3,1).
        Assert.Equal(8, filter.mesh.vertices.Length);
        Assert.Equal(new[] { 0, 2, 1, 2, 3, 1 }, filter.mesh.triangles.Take(6));
        // Vertex 6 is the side edge at z = 2: shifted 0.1375 sideways and raised 0.02 along the up
        // normal.
        Assert.Equal(new Vector3(-0.1375f, 0.02f, 2), filter.mesh.vertices[6]);
        // An intensity of 3 still gives an alpha of 1.
        Assert.Equal(1f, filter.mesh.colors[7].a);

        // Three more marks go past maxMarks 4. The oldest are dropped, so the mesh stays at 8
        // vertices and 12 indices.
        for (int i = 3; i < 6; i++) last = marks.AddSkidMark(new Vector3(0, 0, i), Vector3.up, 0.5f, last);
        Host.Step();
        Assert.Equal(8, filter.mesh.vertices.Length);
        Assert.Equal(12, filter.mesh.triangles.Length);
    }

    static XRoadSystem SplineTrack()
    {
        GameObject go = new GameObject("Road");
        go.SetActive(false);
        XRoadSystem road = go.AddComponent<XRoadSystem>();
        foreach (Vector3 p in new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 50), new Vector3(50, 0, 50), new Vector3(50, 0, 0) })
            road.AddPathNode(p);
        go.AddComponent<Spline>().splineNodes = road.pathNodes;
        go.SetActive(true);
        return road;
    }

    [Fact]
    public void TrackToolsBuildNodesAndStartingPoints()
    {
        XRoadSystem road = SplineTrack();
        // AddPathNode parents each node under Path, named PathNode with its index.
        Assert.Same(road.pathNodes[1], road.transform.Find("Path/PathNode 1"));
        Assert.False(road.pathNodes[0].GetComponent<XRoadPathNode>().enabled);
        // Dropping (5,0,20) straight onto the x = 0 edge from (0,0,0) to (0,0,50) gives (0,0,20).
        Assert.Equal(new Vector3(0, 0, 20), road.GetNearestPointOnPath(1, new Vector3(5, 0, 20)));
        Assert.Equal(1, road.GetNearestPathNodeDis(new Vector3(3, 9, 46), out float dis));
        // dis is the squared distance from node 1 (0,0,50): 9 + 81 + 16 = 106.
        Assert.Equal(106f, dis);

        for (int i = 0; i < 3; i++) road.AddStartingPoint(new Vector3(i, 0, 5));
        XNodeHandle handle = road.startingPoints[2].GetComponent<XNodeHandle>();
        Assert.Equal(XNodeHandle.Display.Icon, handle.displayMode);
        UnityEngine.Object.DestroyImmediate(road.transform.Find("StartingPoint/StartingPoint 1").gameObject);
        road.Normalize();
        // Destroying StartingPoint 1 leaves a null entry. Normalize removes it and keeps the other
        // names as they were.
        Assert.Equal(new[] { "StartingPoint 0", "StartingPoint 2" }, road.startingPoints.Select(t => t.name));

        new GameObject("Marker").AddComponent<XNodeHandle>();
        Host.Step();
        // Starting points draw an icon at their position; a bare XNodeHandle draws a red unit cube
        // at the origin.
        Assert.Contains("Icon " + new Vector3(2, 0, 5) + " ConfigIcon.png", Gizmos.drawn);
        Assert.Contains("Cube " + Vector3.zero + " " + Vector3.one + " " + Color.red, Gizmos.drawn);
    }

    [Fact]
    public void SplineQueriesFollowTheClosedPath()
    {
        XRoadSystem road = SplineTrack();
        // The length is -1 until the first step computes it.
        Assert.Equal(-1, road.getSplineLength());
        Host.Step();

        // The four 50-unit edges add up to 200; the range allows for the curve bending away from
        // the straight edges.
        Assert.InRange(road.getSplineLength(), 150, 250);
        Assert.Equal(road.getSplineLength() / 2, road.getHalfSplineLength());
        // A parameter of 0.25 lands on node 1, a quarter of the way round the closed path.
        Assert.True(Vector3.Distance(road.pathNodes[1].position, road.getPositionOnSpline(0.25f)) < 0.1f);
        Vector3 dir = (road.pathNodes[1].position - road.pathNodes[3].position).normalized;
        // At the start, the tangent runs parallel to the line from node 3 to node 1.
        Assert.True(Vector3.Angle(dir, road.getRotationOnSpline(0) * Vector3.forward) < 1);
        // getPassedTimeOnSpline inverts getPositionOnSpline to two decimals.
        Assert.Equal(0.6f, road.getPassedTimeOnSpline(road.getPositionOnSpline(0.6f)), 2);
    }

    [Fact]
    public void BrakeRegionIsAGreenSeeThroughTrigger()
    {
        Material shared = new Material(Shader.Find("Standard"));
        GameObject go = new GameObject("Brake");
        MeshRenderer mr = go.AddComponent<MeshRenderer>();
        mr.sharedMaterial = shared;
        go.AddComponent<XRoadBrakeRegion>();
        Host.Step();

        // After one step, the region is a trigger on the Region layer with the Brake tag, casts no
        // shadows and uses no probes. It changes the shared material itself, unlike the
        // per-renderer instance in the shadow test.
        Assert.True(go.GetComponent<Collider>().isTrigger);
        Assert.Equal(LayerMask.NameToLayer("Region"), go.layer);
        Assert.True(go.CompareTag("Brake"));
        Assert.False(mr.receiveShadows || mr.useLightProbes);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, mr.shadowCastingMode);
        Assert.Equal(UnityEngine.Rendering.ReflectionProbeUsage.Off, mr.reflectionProbeUsage);
        Assert.Equal("X/Transparent/Diffuse", shared.shader.name);
        Assert.Equal(new Color(0, 1, 0, 0.5f), shared.color);
    }
}
