// Stand-in for the GoKit tween library: Go.to / killAllTweensWithTarget, GoTweenConfig (onUpdate,
// positionPath), GoTween with a completion handler, GoSpline paths and GoLookAtType. Tweens advance by
// Time.deltaTime from the Update of a Go component on a "GoKit" GameObject created on first use.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public enum GoLookAtType { None, NextPathNode, TargetTransform }

public class Go : MonoBehaviour
{
    static Go instance;
    readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        // A destroyed ticker (e.g. engine reset) takes its tweens with it; a new one starts empty.
        if (instance == null)
        {
            GameObject go = new GameObject("GoKit");
            Object.DontDestroyOnLoad(go);
            instance = go.AddComponent<Go>();
        }
        GoTween tween = new GoTween(target, duration, config);
        instance.tweens.Add(tween);
        return tween;
    }

    /// <summary>Drops every tween on target without calling its handlers.</summary>
    public static void killAllTweensWithTarget(object target)
    {
        if (instance == null)
            return;
        foreach (AbstractGoTween t in instance.tweens)
            if (ReferenceEquals(t.target, target))
                t.alive = false;
        instance.tweens.RemoveAll(t => !t.alive);
    }

    void Update()
    {
        // Handlers may start or kill tweens, so tick a snapshot and skip any killed meanwhile.
        float dt = Time.deltaTime;
        foreach (AbstractGoTween t in tweens.ToArray())
        {
            if (!t.alive)
                continue;
            if (t.target is Object uo && uo == null)
            {
                t.alive = false;
                tweens.Remove(t);
                continue;
            }
            if (t.tick(dt))
            {
                t.alive = false;
                tweens.Remove(t);
                t.complete();
            }
        }
    }
}

public class GoTweenConfig
{
    internal readonly List<Action<AbstractGoTween>> updateHandlers = new List<Action<AbstractGoTween>>();
    internal GoSpline path;
    internal bool pathIsRelative;
    internal GoLookAtType lookAtType;
    internal Transform lookTarget;

    public GoTweenConfig onUpdate(Action<AbstractGoTween> handler)
    {
        updateHandlers.Add(handler);
        return this;
    }

    public GoTweenConfig positionPath(GoSpline path, bool isRelative, GoLookAtType lookAtType, Transform lookTarget)
    {
        this.path = path;
        pathIsRelative = isRelative;
        this.lookAtType = lookAtType;
        this.lookTarget = lookTarget;
        return this;
    }
}

public abstract class AbstractGoTween
{
    public object target { get; protected set; }
    public float duration { get; protected set; }
    internal bool alive = true;
    Action<AbstractGoTween> onComplete;

    public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> handler)
    {
        onComplete = handler;
        return this;
    }

    /// <summary>Advances by dt; returns true once the end has been reached.</summary>
    internal abstract bool tick(float dt);

    internal void complete()
    {
        if (onComplete != null)
            onComplete(this);
    }
}

public class GoTween : AbstractGoTween
{
    readonly GoTweenConfig config;
    float elapsed;
    bool started;
    Vector3 startPosition;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config ?? new GoTweenConfig();
    }

    internal override bool tick(float dt)
    {
        Transform trans = target as Transform;
        if (!started)
        {
            started = true;
            if (trans != null)
                startPosition = trans.position;
        }
        elapsed = Mathf.Min(elapsed + dt, duration);
        bool done = elapsed >= duration;
        float t = done || duration <= 0 ? 1f : elapsed / duration;
        if (trans != null && config.path != null && config.path.nodeCount > 0)
            followPath(trans, t);
        foreach (Action<AbstractGoTween> handler in config.updateHandlers)
            handler(this);
        return done;
    }

    void followPath(Transform trans, float t)
    {
        GoSpline path = config.path;
        Vector3 offset = config.pathIsRelative ? startPosition : Vector3.zero;
        Vector3 pos = path.getPointOnPath(t) + offset;
        trans.position = pos;
        if (config.lookAtType == GoLookAtType.TargetTransform)
        {
            if (config.lookTarget != null)
                trans.LookAt(config.lookTarget.position);
        }
        else if (config.lookAtType == GoLookAtType.NextPathNode)
        {
            Vector3 next = path.nextNode(t) + offset;
            if ((next - pos).sqrMagnitude > 1e-8f)
                trans.LookAt(next);
        }
    }
}

/// <summary>A path through the given points: Catmull-Rom curve, or straight segments if asked.</summary>
public class GoSpline
{
    const int StepsPerSegment = 16;
    readonly Vector3[] nodes;
    readonly bool straight;
    readonly float[] cumulative; // arc length at each sample, sample k at curve parameter k / StepsPerSegment

    public GoSpline(Vector3[] nodes, bool useStraightLines = false)
    {
        this.nodes = nodes != null ? (Vector3[])nodes.Clone() : new Vector3[0];
        straight = useStraightLines;
        cumulative = CatmullRom.Table(evaluate, Mathf.Max(this.nodes.Length - 1, 0), StepsPerSegment);
    }

    internal int nodeCount { get { return nodes.Length; } }

    public float pathLength { get { return cumulative[cumulative.Length - 1]; } }

    /// <summary>The point at fraction t (clamped to [0,1]) of the path's length.</summary>
    public Vector3 getPointOnPath(float t)
    {
        return evaluate(paramAt(t));
    }

    /// <summary>The node at the end of the segment holding fraction t.</summary>
    internal Vector3 nextNode(float t)
    {
        if (nodes.Length == 0)
            return Vector3.zero;
        int seg = Mathf.Min((int)paramAt(t), nodes.Length - 2);
        return nodes[Mathf.Min(seg + 1, nodes.Length - 1)];
    }

    float paramAt(float t)
    {
        if (cumulative.Length < 2 || pathLength <= 0)
            return 0;
        return CatmullRom.ParamAt(cumulative, Mathf.Clamp01(t) * pathLength, StepsPerSegment);
    }

    Vector3 evaluate(float u)
    {
        int n = nodes.Length;
        if (n == 0) return Vector3.zero;
        if (n == 1) return nodes[0];
        int seg = Mathf.Clamp((int)Mathf.Floor(u), 0, n - 2);
        float f = Mathf.Clamp01(u - seg);
        Vector3 p1 = nodes[seg], p2 = nodes[seg + 1];
        if (straight)
            return Vector3.Lerp(p1, p2, f);
        Vector3 p0 = nodes[Mathf.Max(seg - 1, 0)], p3 = nodes[Mathf.Min(seg + 2, n - 1)];
        return CatmullRom.Point(p0, p1, p2, p3, f);
    }
}
