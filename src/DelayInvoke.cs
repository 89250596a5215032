/*
 * Runs an action after a delay in seconds on one hidden host object that persists across scenes
 * and is created on the first delayDo call.
 */
using System;
using System.Collections;
using UnityEngine;

public class DelayInvoke : MonoBehaviour {

    static bool hasInit = false;
    static DelayInvoke instance;

    //boss场景中由于爆炸贴图过多，如果所有贴图都占用显存会导致显存溢出,
    //所以为了解决此问题，将每种爆炸贴图的生成时间做了延迟
    public static void delayDo(Action action, float delayTime) {
        if (!hasInit) {
            hasInit = true;
            GameObject go = new GameObject("DelayInvoke");
            // AddComponent runs Awake at once, which sets instance, so the StartCoroutine call
            // below already has a host on the first call.
            go.AddComponent<DelayInvoke>();
            GameObject.DontDestroyOnLoad(go);
        }
        instance.StartCoroutine(start(action, delayTime));
    }

    void Awake() {
        // Disabling stops only per-frame callbacks; coroutines started on this component still
        // run.
        this.enabled = false;
        instance = this;
    }

    public static IEnumerator start(Action action, float delayTime) {
        yield return new WaitForSeconds(delayTime);                 //boss场景中由于爆炸贴图过多，所以再不同的时间加载
        if (null != action) {
            action();
        }
    }
}
