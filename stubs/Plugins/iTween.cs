// Stand-in for the iTween animation library: MoveTo / RotateTo tween a GameObject's world position or
// euler angles linearly over a time in seconds, driven by an iTween component on that GameObject.
// A new call of the same kind on the same object replaces the running one.
using UnityEngine;

public class iTween : MonoBehaviour
{
    bool rotate;   // false: a MoveTo, true: a RotateTo
    bool running;
    Vector3 from, to;
    float time, elapsed;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Begin(target, false, target.transform.position, position, time);
    }

    public static void RotateTo(GameObject target, Vector3 eulerAngles, float time)
    {
        Begin(target, true, target.transform.eulerAngles, eulerAngles, time);
    }

    static void Begin(GameObject target, bool rotate, Vector3 from, Vector3 to, float time)
    {
        iTween tween = null;
        foreach (iTween t in target.GetComponents<iTween>())
            if (t.rotate == rotate)
                tween = t;
        if (tween == null)
        {
            tween = target.AddComponent<iTween>();
            tween.rotate = rotate;
        }
        tween.from = from;
        tween.to = to;
        tween.time = time;
        tween.elapsed = 0;
        tween.running = true;
    }

    void Update()
    {
        if (!running)
            return;
        elapsed += Time.deltaTime;
        float f = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
        if (rotate)
            transform.eulerAngles = new Vector3(Mathf.LerpAngle(from.x, to.x, f),
                Mathf.LerpAngle(from.y, to.y, f), Mathf.LerpAngle(from.z, to.z, f));
        else
            transform.position = Vector3.Lerp(from, to, f);
        if (f >= 1f)
            running = false;
    }
}
