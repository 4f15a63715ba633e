/*
 * A persistent audio singleton that loads every clip under the Resources folders Audio/Music and
 * Audio/SoundEffects. Each clip is wrapped in a Sound with its own looping AudioSource routed to
 * the user-settings mixer group, and callers control the sounds by name. Awake fills songFiles,
 * songNames and songsAudioClips in one order, then builds the songs array from them, so index i
 * means the same clip in all four. Each name-based method does a linear Array.Find on songs. When
 * nothing matches, every one except CheckIfExists logs a warning and returns with no effect, or
 * with 0, false or null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Text.RegularExpressions;

public class AudioManager : MonoBehaviour
{
    [SerializeField] private string volumeParameter = "MasterVolume";
    public static AudioManager instance;
    public Sound[] songs;
    public List<AudioClip> songsAudioClips = new List<AudioClip>();
    
    private List<string> songFiles = new List<string>();
    private List<string> songNames = new List<string>();
    private string musicFolderLocation;
    private int fileCount;

    public AudioMixer mainMixer;
    [SerializeField] AudioMixerGroup masterAudioMixerGroup;
    [SerializeField] AudioMixerGroup userSettingsAudioMixerGroup;

    public float currentVolume;
    public float lastVolume;

    /// <summary>
    /// Set when Awake finds an existing instance, so the duplicate skips all audio loading.
    /// </summary>
    bool isDestroyed;
    void Awake()
    {
        MakeSingleton();

        if (isDestroyed == false)
        {
            // This is an extra AudioSource on the manager itself, separate from the one added per
            // Sound below.
            this.gameObject.AddComponent<AudioSource>();

            fileCount = 0;

            // Music clips come first in the combined array, followed by sound effects.
            var musicFiles = Resources.LoadAll<AudioClip>("Audio/Music");
            var soundEffectFiles = Resources.LoadAll<AudioClip>("Audio/SoundEffects");
            var allAudioFiles = musicFiles.Concat(soundEffectFiles).ToArray();
            foreach (var file in allAudioFiles)
            {
                // The .ogg suffix added here is stripped again by RemoveTXT, so a clip named
                // GGJ_menu becomes GGJ_menu.ogg and then the lookup name GGJ_menu.
                songFiles.Add(file.name + ".ogg");
                songNames.Add(RemoveTXT(songFiles[fileCount]));

                // The music path is tried first, so a sound effect that shares its name with a
                // music clip gets the music clip loaded in its place.
                if (Resources.Load("Audio/Music/" + songNames[fileCount]) != null)
                {
                    songsAudioClips.Add((AudioClip)Resources.Load("Audio/Music/" + songNames[fileCount]));
                }
                else
                {
                    songsAudioClips.Add((AudioClip)Resources.Load("Audio/SoundEffects/" + songNames[fileCount]));
                }

                fileCount++;
            }
            // The array is allocated after the loop so that its length equals the number of loaded
            // clips.
            songs = new Sound[fileCount];
            for (int i = 0; i < fileCount; i++)
            {
                songs[i] = new Sound();
            }
            for (int i = 0; i < fileCount; i++)
            {
                songs[i].name = songNames[i];
                songs[i].source = gameObject.AddComponent<AudioSource>();
                songs[i].source.clip = songsAudioClips[i];
                songs[i].clip = songsAudioClips[i];

                // Volume and pitch are set on the Sound record only; the AudioSource keeps its own
                // values.
                songs[i].volume = 1f;
                songs[i].pitch = 1f;

                songs[i].source.loop = true; //loop ALL sounds
                // Every source plays through the user-settings group, so settings applied to that
                // group affect all clips.
                songs[i].source.outputAudioMixerGroup = userSettingsAudioMixerGroup;
            }
        }
    }
    void MakeSingleton()
    {
        // The first instance survives scene loads. Any later one destroys its own GameObject at
        // once, before the rest of its Awake runs.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            isDestroyed = true;
            return;
        }
        DontDestroyOnLoad(gameObject);
    }
    public void SetMixerParameter(string exposedParameterName, float value)
    {
        mainMixer.SetFloat(exposedParameterName, value);
    }
    public float GetMixerParameter(string exposedParameterName)
    {
        mainMixer.GetFloat(exposedParameterName, out float value);
        return value;
    }
    public AudioSource GetSource(string name)
    {
        // Array.Find returns the first Sound whose name matches exactly and case-sensitively.
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            // StackFrame(1) is the caller of this method, so the second warning names the method
            // that asked for the missing sound.
            StackFrame frame = new StackFrame(1);
            var method = frame.GetMethod();
            var funcName = method.Name;
            Debug.LogWarning("Func name: " + funcName);
            return null;
        }
        return s.source;
    }
    public void Play(string name)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            StackFrame frame = new StackFrame(1);
            var method = frame.GetMethod();
            var funcName = method.Name;
            Debug.LogWarning("Func name: " + funcName);
            return;
        }
        // Calling Play on a sound that is already playing leaves it running rather than restarting
        // it.
        if (!s.source.isPlaying)
        {
            s.source.Play();
        }
    }
    public void PlayOneShot(string name, float volume = 1f)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            StackFrame frame = new StackFrame(1);
            var method = frame.GetMethod();
            var funcName = method.Name;
            Debug.LogWarning("Func name: " + funcName);
            return;
        }
        // PlayOneShot layers the clip on the source without stopping what the source already
        // plays, and the volume scales this one shot only.
        s.source.PlayOneShot(s.clip, volume);
    }
    /// <summary>
    /// Polls a playing source each frame and stops it once its time has passed the clip's midpoint
    /// and then dropped below it again, as happens when a looping source wraps. For example, with a
    /// 4-second clip, a time of 2.5 followed by 0.1 stops it.
    /// </summary>
    IEnumerator PlayOneShotCoroutine(string name, Sound s)
    {
        bool halfWayPointReached = false;

        while (s.source.isPlaying)
        {
            print("playing " + s.source.name + "; " + s.source.time + " < " + s.clip.length);
            if (s.source.time > s.clip.length / 2)
            {
                halfWayPointReached = true;
            }
            if (halfWayPointReached && s.source.time < s.clip.length / 2)
            {
                print("breaking " + s.source.name + "; " + s.source.time + " < " + s.clip.length);

                s.source.Stop();
                print("done");
                yield break;
            }
            yield return null;
        }
        yield return null;
    }
    public void StopPlaying(string name)
    {
        Sound s = Array.Find(songs, item => item.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            StackFrame frame = new StackFrame(1);
            var method = frame.GetMethod();
            var funcName = method.Name;
            Debug.LogWarning("Func name: " + funcName);
        }
        else
        {
            s.source.Stop();
        }
    }
    public bool CheckIfExists(string name)
    {
        Sound s = Array.Find(songs, item => item.name == name);
        if (s == null)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    public bool IsPlaying(string name)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            return false;
        }
        if (s.source.isPlaying == true)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public float GetTime(string name)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            StackFrame frame = new StackFrame(1);
            var method = frame.GetMethod();
            var funcName = method.Name;
            Debug.LogWarning("Func name: " + funcName);
            return 0;
        }
        return s.source.time;
    }
    public void SetTime(string name, float time)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            return;
        }
        s.source.time = time;
    }
    public void SetTimeSamples(string name, int timeSamples)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            return;
        }
        // timeSamples sets the position in samples rather than seconds, so it is exact to the
        // clip's sample rate.
        s.source.timeSamples = timeSamples;
    }
    public int GetTimeSamples(string name)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            return 0;
        }
        return s.source.timeSamples;
    }
    public float Length(string name)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            return 0;
        }
        // The length comes from the clip, so pitch changes on the source do not affect it.
        return s.clip.length;
    }
    public void Volume(string name, float volume)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            StackFrame frame = new StackFrame(1);
            var method = frame.GetMethod();
            var funcName = method.Name;
            Debug.LogWarning("Func name: " + funcName);
            return;
        }
        // This writes the AudioSource volume directly, not the volume field of the Sound record.
        s.source.volume = volume;
    }
    public void SetPitch(string name, float pitch)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            StackFrame frame = new StackFrame(1);
            var method = frame.GetMethod();
            var funcName = method.Name;
            Debug.LogWarning("Func name: " + funcName);
            return;
        }
        s.source.pitch = pitch;
    }
    public float GetVolume(string name)
    {
        Sound s = Array.Find(songs, sound => sound.name == name);
        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " source not found!");
            return 0;
        }
        return s.source.volume;
    }
    public void StopAll()
    {
        for (int i = 0; i < songs.Length; i++)
        {
            songs[i].source.Stop();
        }
    }
    public void PrintAllPlaying()
    {
        int j = 0;
        for (int i = 0; i < songs.Length; i++)
        {
            if (songs[i].source.isPlaying == true)
            {
                print("songs[" + i + "].name: " + songs[i].name + " , the time is: " + songs[i].source.time);
                j++;
            }
        }
        print("total amount of songs playing = " + j);
    }
    public void StopAllSecondaryTracks()
    {
        for (int i = 0; i < songs.Length; i++)
        {
            // This is a substring match anywhere in the name: level_riser_2 matches _riser and is
            // stopped, while GGJ_menu matches none of these.
            if (songs[i].name.Contains("_super")
                || songs[i].name.Contains("_correct")
                || songs[i].name.Contains("_incorrect")
                || songs[i].name.Contains("_main")
                || songs[i].name.Contains("_riser"))
            {
                songs[i].source.Stop();
            }
        }
    }
    public void MuteAll()
    {
        for (int i = 0; i < songs.Length; i++)
        {
            // Each source volume is zeroed and the previous volumes are not stored, so restoring
            // them takes a Volume call per sound.
            songs[i].source.volume = 0;
        }
    }
    /// <summary>
    /// Strips every .ogg occurrence and then any text between angle brackets, so
    /// &lt;b&gt;hit&lt;/b&gt;.ogg becomes hit.
    /// </summary>
    static string RemoveTXT(string text)
    {
        text = text.Replace(".ogg", "");
        // Replace HTML
        return Regex.Replace(text, "<[^>]+>", string.Empty);
    }

    /// <summary>
    /// A per-clip record created in Awake, holding the lookup name, the clip and the AudioSource
    /// that plays it.
    /// </summary>
    public class Sound
    {
        public string name;
        public AudioClip clip;
        public AudioSource source;
        public AudioSource theAudioSource;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop = true;
    }
}
