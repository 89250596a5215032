/*
 * Plays every clip in the Inspector list on its own looping child AudioSource at start;
 * CreateSource builds each child under this transform and records it in sources.
 */
using System.Collections.Generic;
using UnityEngine;

public class Audio : MonoBehaviour {
    public AudioClip[] clips;
    List<AudioSource> sources = new List<AudioSource>();

    // Use this for initialization
    void Start() {
        foreach (var clip in clips) {
            AudioSource source = CreateSource(clip, true);
            source.Play();
        }
    }

    public AudioSource CreateSource(AudioClip clip, bool loop = false) {
        var soundSource = new GameObject("Audio");
        soundSource.transform.parent = transform;

        var as1 = soundSource.AddComponent<AudioSource>();
        as1.clip = clip;
        as1.loop = loop;

        sources.Add(as1);
        return as1;
    }
}
