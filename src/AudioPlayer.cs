/*
 * Plays short sound effects and background music from clips configured in the Inspector as
 * AudioSet lists. init rebuilds child "Sound" and "Music" objects that hold one AudioSource per
 * clip, stored at the same index as its AudioSet. It also fills static name lists, so every string
 * overload resolves a clip name to that index with IndexOf. Sound playback records the last few
 * ids so that switching sound off can stop them. Music keeps one current id that survives while
 * music is off and plays again when music is turned back on. createSoundSource builds extra 3D
 * sources whose volume follows LocalDB.soundVolume.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class AudioPlayer : MonoBehaviour
{


	/// <summary>
	/// When the history already holds this many ids, playSound drops the oldest one before adding
	/// the new one.
	/// </summary>
	private const int MaxLastSoundCount = 5;            //上一次可以播放声音的数量。

	/// <summary>
	/// Rebuilt by init. Entry i is the clip name of the i-th AudioSet, or null when that entry has
	/// no clip. The list stays empty if either list is null.
	/// </summary>
	public static List<string> soundNames = null;    //playSound可以使用的声音

	public static List<string> musicNames = null;    //playMusic可以使用的声音

	public List<AudioSet> sounds;                   //所有声音文件在Unity Editor中设置
	public List<AudioSet> musics;                   //所有背景音乐在Unity Editor中设置

	private static AudioPlayer instance;


	/// <summary>
	/// Returns the assigned or scene instance and creates a new "AudioPlayer" object only when none
	/// exists; Awake also assigns itself here.
	/// </summary>
	public static AudioPlayer Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType (typeof(AudioPlayer)) as AudioPlayer;
				if (instance == null) {
					GameObject go = new GameObject ("AudioPlayer");
					instance = go.AddComponent<AudioPlayer> ();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Indexed like sounds and musics. An entry is null when its AudioSet has no clip, or after
	/// destroySound/destroyMusic.
	/// </summary>
	private AudioSource[] soundSrcs;
	private AudioSource[] musicSrcs;
	/// <summary>
	/// Index of the current music, or -1 for none. It is kept while music is off so that
	/// updateMusicState(true) can restart it.
	/// </summary>
	private int curMusicId = -1;

	private bool soundOn = true;
	private bool musicOn = true;

	private List<int> lastPlayedSounds = new List<int> ();            //记录上一次播放的声音Id
	private List<AudioSource> createdSounds = new List<AudioSource> ();

		
	[System.Serializable]
	public sealed class AudioSet
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float pitch = 1;
		public AudioRolloffMode mode = AudioRolloffMode.Linear;
	}



	void Awake ()
	{
		// Because of ExecuteInEditMode, Awake also runs in the editor, and init then rebuilds the
		// child tree there too.
		this.enabled = false;
		instance = this;
		
		//鉴于历史原因，soundOn和musicOn没有被存储到LocalDB.soundOn中
		soundOn = true;
		musicOn = true;
		
		init ();


        //每次进入游戏重新加载所有的声音配置
        //防止由于在再次加入声源前 将所有配置删除导致某些声音配置丢失（影响大量播放相同音源声音的现象，如：子弹
        if(null != sounds && null == soundSrcs)
        {
            soundSrcs = new AudioSource[sounds.Count];
            Transform subTrans = transform.Find("Sound");
            if (null != subTrans)
            {
                for (int i = sounds.Count - 1; i >= 0; --i)
                {
                    if (null != sounds[i].clip)
                    {
                        soundSrcs[i] = subTrans.Find(sounds[i].clip.name).GetComponent<AudioSource>();
                    }
                }
            }
        }
        
        if (null != musics&&null==musicSrcs)
        {
            musicSrcs = new AudioSource[musics.Count];
            Transform subTrans = transform.Find("Music");
            if (null != subTrans)
            {
                for (int i = musics.Count - 1; i >= 0; --i)
                {
                    if (null != musics[i].clip)
                    {
                        musicSrcs[i] = subTrans.Find(musics[i].clip.name).GetComponent<AudioSource>();
                    }
                }
            }
        }
    }

	//私有，其他类禁止调用
	private void init ()
	{
		Transform trans = transform;

		//首先，销毁所有以"Sound"和"Music"开头的子级
		string childName = null;
		for (int i = trans.childCount - 1; i >= 0; --i) {
			childName = trans.GetChild (i).name;
			// Old "Sound"/"Music" children are removed so a rerun doesn't duplicate sources;
			// Destroy is deferred to the end of the frame, and refused in edit mode.
			if (childName.StartsWith ("Sound") || childName.StartsWith ("Music")) {
				if (Application.isPlaying) {
					Destroy (trans.GetChild (i).gameObject);
				} else {
					DestroyImmediate (trans.GetChild (i).gameObject);
				}
			}
		}

		int count;
		// In play mode the new children are built before the deferred Destroy of the old ones
		// runs, so both sets exist until the end of the frame.
		Transform sub = new GameObject ("Sound").transform;
		sub.parent = trans;
		sub.localEulerAngles = Vector3.zero;
		sub.localPosition = Vector3.zero;
		sub.localScale = Vector3.one;
		//嵌套按照声音类型进行自动分层管理
		Transform singleTrans = null;
		AudioSource audioSrc = null;
		AudioSet audioSet = null;
		if (null != sounds) {
			soundSrcs = new AudioSource[sounds.Count];
			for (int i = sounds.Count - 1; i >= 0; --i) {
				audioSet = sounds [i];
				if (null != audioSet.clip) {
					singleTrans = new GameObject (audioSet.clip.name).transform;
					singleTrans.parent = sub;
					singleTrans.localEulerAngles = Vector3.zero;
					singleTrans.localPosition = Vector3.zero;
					singleTrans.localScale = Vector3.zero;
					audioSrc = singleTrans.gameObject.AddComponent<AudioSource> ();
					audioSrc.clip = audioSet.clip;
					audioSrc.volume = audioSet.volume;
					audioSrc.pitch = audioSet.pitch;
					audioSrc.playOnAwake = false;
					audioSrc.loop = audioSet.loop;
					audioSrc.rolloffMode = audioSet.mode;
					soundSrcs [i] = audioSrc;
				}
			}
		}

		sub = new GameObject ("Music").transform;
		sub.parent = trans;
		sub.localEulerAngles = Vector3.zero;
		sub.localPosition = Vector3.zero;
		sub.localScale = Vector3.one;
		if (null != musics) {
			musicSrcs = new AudioSource[musics.Count];
			for (int i = musics.Count - 1; i >= 0; --i) {
				audioSet = musics [i];
				if (null != audioSet.clip) {
					singleTrans = new GameObject (audioSet.clip.name).transform;
					singleTrans.parent = sub;
					singleTrans.localEulerAngles = Vector3.zero;
					singleTrans.localPosition = Vector3.zero;
					singleTrans.localScale = Vector3.zero;
					audioSrc = singleTrans.gameObject.AddComponent<AudioSource> ();
					audioSrc.clip = audioSet.clip;
					audioSrc.volume = audioSet.volume;
					audioSrc.pitch = audioSet.pitch;
					audioSrc.playOnAwake = false;
					audioSrc.loop = audioSet.loop;
					audioSrc.rolloffMode = audioSet.mode;
					musicSrcs [i] = audioSrc;
				}
			}
		}

		soundNames = new List<string> ();
		musicNames = new List<string> ();

		if (null == sounds || null == musics) {
			return;
		}

		// An entry with no clip keeps its place under a null name, so name and id stay aligned.
		count = sounds.Count;
		for (int i = 0; i < count; ++i) {
			soundNames.Add (null != sounds [i].clip ? sounds [i].clip.name : null);
		}

		count = musics.Count;
		for (int i = 0; i < count; ++i) {
			musicNames.Add (null != musics [i].clip ? musics [i].clip.name : null);
		}
	}

	/// <summary>
	/// Ids outside the array do nothing, which is also how an unknown name (-1) is ignored. A
	/// non-looping sound that is already playing restarts from the beginning; a looping one just
	/// keeps playing.
	/// </summary>
	public void playSound (int soundId)
	{
		if (!soundOn) {
			return;
		}
		AudioSource audioSrc = null;
		if (soundId < 0 || soundId >= soundSrcs.Length)
			return;
		if (null != (audioSrc = soundSrcs [soundId])) {
			// Example: with history 1,2,3,4,5 and id 7, 5+1 > 5, so 1 is removed, leaving
			// 2,3,4,5,7. Repeated ids are kept as separate entries.
			if (lastPlayedSounds.Count + 1 > AudioPlayer.MaxLastSoundCount) {
				lastPlayedSounds.RemoveAt (0);
			}
			lastPlayedSounds.Add (soundId);
			if (audioSrc.isPlaying) {
				if (!audioSrc.loop) {
					audioSrc.Stop ();
					audioSrc.Play ();
				}
			} else {
				audioSrc.Play ();
			}
		}
	}

	public void playSound (string soundName)
	{
		if (!soundOn) {
			return;
		}
		playSound (soundNames.IndexOf (soundName));
	}

	public void playMusic (int musicId)
	{
		// While music is off, only the requested id is remembered, so turning music on later plays
		// it.
		if (!musicOn) {
			if (musicId >= 0) {
				curMusicId = musicId;
			}
			return;
		}
		AudioSource audioSrc = null;
		if (musicId < 0 || musicId >= musicSrcs.Length)
			return;
		if (curMusicId >= 0 && curMusicId < musicSrcs.Length) {
			// Asking for the current track again restarts it only when it is not playing; a
			// different track first stops the old one.
			if (null != (audioSrc = musicSrcs [curMusicId])) {     //判断上一次播放的音乐是否为同一个
				if (curMusicId == musicId) {                         //同一个
					if (!audioSrc.isPlaying) {                       //如果停止了
						audioSrc.Play ();
					}
					return;
				}
				audioSrc.Stop ();                                    //不是同一个则停止上一次的，准备播放新的。
			}
		}
		if (null != (audioSrc = musicSrcs [musicId])) {            //设置正要播放的音乐为当前播放
			audioSrc.Play ();
		}
		// Set even when the new slot has no source, so later pause and resume calls aim at it.
		curMusicId = musicId;
	}

	public void playMusic (string musicName)
	{
		if (!musicOn) {
			int musicId = -1;
			// IndexOf returns -1 for an unknown name, which leaves the remembered id untouched.
			if ((musicId = musicNames.IndexOf (musicName)) >= 0) {
				curMusicId = musicId;
			}
			return;
		}
		playMusic (musicNames.IndexOf (musicName));
	}

	public void pauseMusic (int musicId)
	{
		AudioSource audioSrc = null;
		if (musicId < 0 || musicId >= musicSrcs.Length)
			return;
		if (null != (audioSrc = musicSrcs [musicId])) {
			audioSrc.Pause ();
		}
	}

	public void pauseMusic (string musicName)
	{
		pauseMusic (musicNames.IndexOf (musicName));
	}

	public void pauseMusic ()
	{
		if (curMusicId >= 0) {
			pauseMusic (curMusicId);
		}
	}

	public void resumeMusic ()
	{
		// Goes through playMusic, so while music is off it only records the id again.
		if (curMusicId >= 0) {
			playMusic (curMusicId);
		}
	}

	public void stopMusic (int musicId)
	{
		AudioSource audioSrc = null;
		if (musicId < 0 || musicId >= musicSrcs.Length)
			return;
		if (null != (audioSrc = musicSrcs [musicId])) {
			audioSrc.Stop ();
		}
	}

	public void stopMusic (string musicName)
	{
		stopMusic (musicNames.IndexOf (musicName));
	}

	public void stopSound (int soundId)
	{
		AudioSource audioSrc = null;
		if (soundId < 0 || soundId >= soundSrcs.Length)
			return;
		if (null != (audioSrc = soundSrcs [soundId])) {
			audioSrc.Stop ();
		}
	}

	public void stopSound (string soundName)
	{
		stopSound (soundNames.IndexOf (soundName));
	}

	public void destroyMusic (int musicId)
	{
		AudioSource audioSrc = null;
		if (musicId < 0 || musicId >= musicSrcs.Length)
			return;
		// The slot is nulled in both arrays but not removed, so indices and musicNames stay
		// aligned; curMusicId is cleared only if the track was playing.
		if (null != (audioSrc = musicSrcs [musicId])) {
			if(audioSrc.isPlaying){
				audioSrc.Stop();
				curMusicId = -1;
			}
			musicSrcs [musicId] = null;
			musics [musicId].clip = null;
			Destroy (audioSrc.gameObject);
		}
	}

	public void destroyMusic (string musicName)
	{
		destroyMusic (musicNames.IndexOf(musicName));
	}

	public void destroySound (int soundId)
	{
		AudioSource audioSrc = null;
		if (soundId < 0 || soundId >= soundSrcs.Length)
			return;
		if (null != (audioSrc = soundSrcs [soundId])) {
			if (audioSrc.isPlaying) {
				audioSrc.Stop ();
			}
			soundSrcs [soundId] = null;
			// The slot stays in place with its clip cleared, so the ids of other sounds do not
			// shift. A leftover id in lastPlayedSounds is skipped by stopSound because its source
			// is null.
			sounds [soundId].clip = null;
			Destroy (audioSrc.gameObject);
		}
	}

	public void destroySound (string soundName)
	{
		destroySound (soundNames.IndexOf (soundName));
	}

	public void setSoundVolume (float volume)
	{
		AudioSource src = null;
		for (int i = soundSrcs.Length - 1; i >= 0; --i) {
			src = soundSrcs [i];
			if (null != src) {
				// Predefined sources get base times volume; for example, a base of 0.5 and a
				// volume of 0.8 give 0.4. Created sources below get the volume directly.
				src.volume = sounds [i].volume * volume;
			}
		}

		for (int i = createdSounds.Count - 1; i >= 0; --i) {
			src = createdSounds [i];
			if (null != src) {
				src.volume = volume;
			}
		}
	}

	public void setMusicVolume (float volume)
	{
		AudioSource src = null;
		for (int i = musicSrcs.Length - 1; i >= 0; --i) {
			src = musicSrcs [i];
			if (null != src) {
				src.volume = musics [i].volume * volume;
			}
		}
	}

	/// <summary>音乐/声音是否开启</summary>
	public void updateAudioState (bool turnOn)
	{
		updateSoundState (turnOn);
		updateMusicState (turnOn);
	}

	/// <summary>音效是否开启</summary>
	public void updateSoundState (bool turnOn)
	{
		soundOn = turnOn;
		// Turning sound off stops only the recorded recent sounds; turning it on replays nothing.
		if (!turnOn) {
			stopLastSounds ();
		}
	}

	/// <summary>背景音乐是否开启</summary>
	public void updateMusicState (bool turnOn)
	{
		// musicOn is set first so that playMusic actually plays instead of only recording the id;
		// with no current music (-1), it does nothing.
		musicOn = turnOn;
		if (turnOn) {
			playMusic (curMusicId);
		} else {
			pauseMusic (curMusicId);
            
		}
	}

	public void stopLastSounds ()
	{
		for (int i = lastPlayedSounds.Count - 1; i >= 0; --i) {
			stopSound (lastPlayedSounds [i]);
		}
		lastPlayedSounds.Clear ();
	}

	public void playSound (AudioSource sound, float volume = -1)
	{
		if (!soundOn) {
			return;
		}
		// A positive volume is scaled by LocalDB.soundVolume, so 0.5 with a stored 0.8 gives 0.4.
		// Zero or the default -1 uses LocalDB.soundVolume alone.
		if (volume > 0) {
			volume *= LocalDB.soundVolume;
		} else {
			volume = LocalDB.soundVolume;
		}
		sound.volume = volume;
		sound.Play ();
	}

	public AudioSource createSoundSource (Transform parent, float minDistance, float volume, AudioClip soundClip, bool loop = false, bool playNow = true)
	{
		GameObject audioObj = new GameObject (soundClip.name);
		if (null != parent) {
			// The pose is copied before parenting, so the source starts at the parent's position
			// and rotation and then follows it.
			audioObj.transform.position = parent.position;       //如果声源绑定到角色身上，需要设置初始位置
			audioObj.transform.rotation = parent.rotation;
			audioObj.transform.parent = parent;
		}
		AudioSource audio = audioObj.AddComponent<AudioSource> ();
		audio.minDistance = minDistance;
		audio.volume = LocalDB.soundVolume * volume;
		audio.clip = soundClip;
		audio.loop = loop;
		audio.spatialBlend = 1;          //偏3D效果
		audio.pitch = 1;                 //正常速度、音调播放

		// Starting playback is gated by LocalDB.soundOn, not by this player's soundOn field.
		if (playNow && LocalDB.soundOn) {
			audio.Play ();
		}
		// Kept so that setSoundVolume can later reset its volume.
		createdSounds.Add (audio);
		return audio;
	}
}
