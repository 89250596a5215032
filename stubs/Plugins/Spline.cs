// Stand-in for the Spline component (SuperSplines): a closed uniform Catmull-Rom curve through the
// positions of splineNodes. Parameters t in [0,1] wrap around and are uniform by arc length, through a
// table rebuilt whenever the node positions differ from those it was built for.
using UnityEngine;

public class Spline : MonoBehaviour
{
    public Transform[] splineNodes;

    const int StepsPerSegment = 20;
    Vector3[] points = new Vector3[0]; // node positions the table was built for
    float[] cumulative = { 0f };       // arc length at sample k, curve parameter k / StepsPerSegment

    public float Length
    {
        get { refresh(); return cumulative[cumulative.Length - 1]; }
    }

    public Vector3 GetPositionOnSpline(float t)
    {
        refresh();
        return evaluate(paramAt(t));
    }

    /// <summary>Looks along the curve's direction of travel at t, with Vector3.up as up.</summary>
    public Quaternion GetOrientationOnSpline(float t)
    {
        refresh();
        Vector3 tangent = derivative(paramAt(t));
        return tangent.sqrMagnitude > 1e-12f ? Quaternion.LookRotation(tangent, Vector3.up) : Quaternion.identity;
    }

    /// <summary>
    /// The t in [start,end] whose point is nearest pos: sampled every step, then each of iterations
    /// rounds searches around the best t with a step ten times finer.
    /// </summary>
    public float GetClosestPointParam(Vector3 pos, int iterations, float start, float end, float step)
    {
        refresh();
        float best = start;
        float bestDist = float.MaxValue;
        float lo = start, hi = end;
        for (int round = 0; round <= iterations; round++)
        {
            if (step <= 0) step = hi - lo;
            int count = step > 0 ? Mathf.CeilToInt((hi - lo) / step) : 0;
            for (int i = 0; i <= count; i++)
            {
                float t = Mathf.Min(lo + i * step, hi);
                float d = (evaluate(paramAt(t)) - pos).sqrMagnitude;
                if (d < bestDist)
                {
                    bestDist = d;
                    best = t;
                }
            }
            lo = Mathf.Max(best - step, start);
            hi = Mathf.Min(best + step, end);
            step *= 0.1f;
        }
        return best;
    }

    void refresh()
    {
        int n = splineNodes == null ? 0 : splineNodes.Length;
        bool same = n == points.Length;
        for (int i = 0; same && i < n; i++)
            same = splineNodes[i].position == points[i];
        if (same)
            return;
        points = new Vector3[n];
        for (int i = 0; i < n; i++)
            points[i] = splineNodes[i].position;
        cumulative = CatmullRom.Table(evaluate, n, StepsPerSegment);
    }

    // Curve parameter (segment index + fraction, segments from node i to i+1, closing back to 0) at
    // fraction t of the total length.
    float paramAt(float t)
    {
        float total = cumulative[cumulative.Length - 1];
        if (total <= 0)
            return 0;
        return CatmullRom.ParamAt(cumulative, (t - Mathf.Floor(t)) * total, StepsPerSegment);
    }

    void segment(float u, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3, out float f)
    {
        int n = points.Length;
        int seg = (int)Mathf.Floor(u);
        f = u - seg;
        seg = ((seg % n) + n) % n;
        p0 = points[(seg + n - 1) % n];
        p1 = points[seg];
        p2 = points[(seg + 1) % n];
        p3 = points[(seg + 2) % n];
    }

    Vector3 evaluate(float u)
    {
        if (points.Length == 0) return Vector3.zero;
        Vector3 p0, p1, p2, p3;
        float f;
        segment(u, out p0, out p1, out p2, out p3, out f);
        return CatmullRom.Point(p0, p1, p2, p3, f);
    }

    Vector3 derivative(float u)
    {
        if (points.Length == 0) return Vector3.zero;
        Vector3 p0, p1, p2, p3;
        float f;
        segment(u, out p0, out p1, out p2, out p3, out f);
        return 0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * f)
            + (3f * p1 - p0 - 3f * p2 + p3) * (3f * f * f));
    }
}
