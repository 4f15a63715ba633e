// Stand-in for Unity's audio (not on this machine): clips are read from the WAV files in the build
// output's Resources folder; AudioSource and AudioMixer are devices here and only keep what is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }

        internal AudioClip(string file)
        {
            name = Path.GetFileNameWithoutExtension(file);
            byte[] wav = File.ReadAllBytes(file);
            int chunk = 12;
            while (Encoding.ASCII.GetString(wav, chunk, 4) != "data") chunk += 8 + BitConverter.ToInt32(wav, chunk + 4);
            length = BitConverter.ToInt32(wav, chunk + 4) / (float)BitConverter.ToInt32(wav, 28);
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, time;
        public int timeSamples;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets the flag here, and only Stop clears it. In Unity, a clip that does not
        /// loop stops, and isPlaying turns false, when it ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Plays nothing here, unlike Unity's PlayOneShot, which plays the clip once at the given
        /// volume scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            string folder = Path.Combine(Root, Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            if (!_loaded.TryGetValue(file, out var loaded)) _loaded[file] = loaded = new AudioClip(file);
            return loaded;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder).OrderBy(f => f)
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).OfType<T>().ToArray();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _parameters.TryGetValue(name, out value);
    }
}
