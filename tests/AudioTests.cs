/*
 * Drives AudioPlayer and Audio in the test host, reaching the AudioSource made for each entry
 * through the child path Sound/<name> or Music/<name>. The tests cover playing by id and by name,
 * volume scaling, the on/off switches, one music at a time, 3D sources under a parent and looping
 * ambience. Host.Run and Host.Step move game time so that clips can end and destroys can take
 * effect.
 */
using UnityEngine;
using Xunit;
using Set = AudioPlayer.AudioSet;

public class AudioTests : TestGame
{
    /// <summary>
    /// One second of mono audio: 44100 samples at 44100 Hz. That is why the click has stopped after
    /// Host.Run(1.5f) while the looping engine keeps playing.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

    static AudioSource Src(AudioPlayer p, string path) { return p.transform.Find(path).GetComponent<AudioSource>(); }

    static AudioPlayer Player()
    {
        GameObject go = new GameObject("AudioPlayer");
        // Adding the component to an inactive object puts off its Awake until SetActive(true), and
        // by then the sound and music lists are filled.
        go.SetActive(false);
        AudioPlayer p = go.AddComponent<AudioPlayer>();
        p.sounds = new List<Set> { new Set(), new Set { clip = Clip("click"), volume = 0.5f }, new Set { clip = Clip("engine"), loop = true } };
        p.musics = new List<Set> { new Set { clip = Clip("garage"), loop = true }, new Set { clip = Clip("race"), loop = true, volume = 0.8f } };
        go.SetActive(true);
        return p;
    }

    [Fact]
    public void SoundsPlayByIdAndNameAndFollowTheVolumeAndSwitch()
    {
        AudioPlayer p = Player();
        AudioSource click = Src(p, "Sound/click"), engine = Src(p, "Sound/engine");
        Assert.Same(p, AudioPlayer.Instance);
        Assert.False(click.playOnAwake);

        p.playSound("nope");
        Assert.False(click.isPlaying || engine.isPlaying);
        // The entry with no clip before them keeps the names on their own sources.
        p.playSound("click");
        p.playSound(2);
        Assert.True(click.isPlaying && engine.isPlaying);
        Host.Run(1.5f);
        Assert.False(click.isPlaying);
        Assert.True(engine.isPlaying);

        // The global volume multiplies each entry's own volume, so 0.5 × 0.5 gives the click 0.25,
        // just as the race music's 0.8 × 0.5 gives 0.4 further down.
        p.setSoundVolume(0.5f);
        Assert.Equal(0.25f, click.volume);
        p.updateSoundState(false);
        Assert.False(engine.isPlaying);
        p.playSound("click");
        Assert.False(click.isPlaying);

        p.destroySound("engine");
        // As with Unity's Destroy, the child only goes away after a frame, so it is missing only
        // after one step.
        Host.Step();
        Assert.Null(p.transform.Find("Sound/engine"));
    }

    [Fact]
    public void OneMusicAtATimeRememberedWhileOff()
    {
        AudioPlayer p = Player();
        AudioSource garage = Src(p, "Music/garage"), race = Src(p, "Music/race");

        p.playMusic("garage");
        p.playMusic(1);
        Assert.False(garage.isPlaying);
        Assert.True(race.isPlaying);
        p.pauseMusic();
        Assert.False(race.isPlaying);
        p.resumeMusic();
        Assert.True(race.isPlaying);
        p.setMusicVolume(0.5f);
        Assert.Equal(0.4f, race.volume);

        // A music asked for while music is off is remembered and starts once music is switched
        // back on.
        p.updateMusicState(false);
        Assert.False(race.isPlaying);
        p.playMusic("garage");
        Assert.False(garage.isPlaying);
        p.updateMusicState(true);
        Assert.True(garage.isPlaying);
        p.stopMusic("garage");
        Assert.False(garage.isPlaying);
    }

    [Fact]
    public void CreatedSoundSourceIsA3DSourceUnderItsParent()
    {
        Transform car = new GameObject("Car").transform;
        car.position = new Vector3(3, 0, 4);
        // As the asserts read them, the arguments are the parent, a minimum distance of 10, a
        // volume of 0.5 and the clip; the source gets full 3D blend and starts at once.
        AudioSource horn = AudioPlayer.Instance.createSoundSource(car, 10, 0.5f, Clip("horn"));

        Assert.Same(car, horn.transform.parent);
        Assert.Equal(car.position, horn.transform.position);
        Assert.Equal(1f, horn.spatialBlend);
        Assert.Equal(10f, horn.minDistance);
        Assert.Equal(0.5f, horn.volume);
        Assert.True(horn.isPlaying);
        // With the extra arguments true and false, the source is made but not started.
        Assert.False(AudioPlayer.Instance.createSoundSource(car, 10, 1, Clip("idle"), true, false).isPlaying);
    }

    [Fact]
    public void AudioLoopsEveryClipOnItsOwnChild()
    {
        GameObject go = new GameObject("Ambience");
        go.SetActive(false);
        go.AddComponent<Audio>().clips = new[] { Clip("wind"), Clip("crowd") };
        go.SetActive(true);
        // One step lets the Audio component start; it makes a looping child source named Audio for
        // each clip, in array order.
        Host.Step();

        AudioSource[] sources = go.GetComponentsInChildren<AudioSource>();
        Assert.Equal(new[] { "wind", "crowd" }, sources.Select(s => s.clip.name));
        Assert.All(sources, s => Assert.True(s.loop && s.isPlaying && s.name == "Audio"));
    }
}
