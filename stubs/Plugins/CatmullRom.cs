// Part of the replacements for the tween and spline libraries: the Catmull-Rom curve and the
// arc-length table that GoSpline and Spline both measure and sample by.
using System;
using UnityEngine;

internal static class CatmullRom
{
    public static Vector3 Point(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float f)
    {
        return 0.5f * (2f * p1 + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (f * f)
            + (3f * p1 - p0 - 3f * p2 + p3) * (f * f * f));
    }

    /// <summary>The arc length at each sample k of the curve, taken at parameter k / steps.</summary>
    public static float[] Table(Func<float, Vector3> evaluate, int segments, int steps)
    {
        float[] cumulative = new float[segments * steps + 1];
        Vector3 prev = evaluate(0);
        for (int k = 1; k < cumulative.Length; k++)
        {
            Vector3 p = evaluate((float)k / steps);
            cumulative[k] = cumulative[k - 1] + Vector3.Distance(prev, p);
            prev = p;
        }
        return cumulative;
    }

    /// <summary>The curve parameter at distance d along it.</summary>
    public static float ParamAt(float[] cumulative, float d, int steps)
    {
        int lo = 0, hi = cumulative.Length - 1;
        while (hi - lo > 1)
        {
            int mid = (lo + hi) / 2;
            if (cumulative[mid] <= d) lo = mid; else hi = mid;
        }
        float span = cumulative[hi] - cumulative[lo];
        return (lo + (span > 0 ? (d - cumulative[lo]) / span : 0)) / steps;
    }
}
