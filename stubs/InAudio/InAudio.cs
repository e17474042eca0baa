// Stand-in for the InAudio audio middleware (namespace InGameAudio): a plain stand-in written for
// this project from its callers. Nothing is heard: it keeps each music group's volume, which
// groups play (a stop with a fade takes effect when the fade time has passed on the simulated
// clock) and the list of sounds played, so a run or a test can see them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InGameAudio
{
    /// <summary>A sound asset.</summary>
    public class InAudioNode : Object
    {
    }

    /// <summary>A music asset.</summary>
    public class InMusicGroup : Object
    {
    }

    /// <summary>Settings of one Play call.</summary>
    public class AudioParameters
    {
        public float Volume = 1f;
    }

    /// <summary>A sound that was played: what, on which object, how loud, when (simulated seconds).</summary>
    public class PlayedSound
    {
        public InAudioNode Node;
        public GameObject Emitter;
        public float Volume;
        public float Time;
    }

    public class InAudioLeanTween
    {
        public enum LeanTweenType
        {
            linear,
            easeInOutQuad
        }
    }

    public static class InAudio
    {
        /// <summary>Every sound played, in order.</summary>
        public static List<PlayedSound> PlayedSounds { get; } = new List<PlayedSound>();

        public static void Play(GameObject emitter, InAudioNode node, AudioParameters parameters)
        {
            if (node == null) return;
            PlayedSounds.Add(new PlayedSound
            {
                Node = node,
                Emitter = emitter,
                Volume = parameters?.Volume ?? 1f,
                Time = Engine.Time
            });
        }

        public static class Music
        {
            private static readonly Dictionary<InMusicGroup, float> Volumes = new Dictionary<InMusicGroup, float>();
            private static readonly HashSet<InMusicGroup> Started = new HashSet<InMusicGroup>();
            private static readonly Dictionary<InMusicGroup, float> StopAt = new Dictionary<InMusicGroup, float>();

            /// <summary>The groups playing now.</summary>
            public static IEnumerable<InMusicGroup> Playing => Started.Where(IsPlaying).ToList();

            public static bool IsPlaying(InMusicGroup group)
            {
                float stop;
                return group != null && Started.Contains(group) && !(StopAt.TryGetValue(group, out stop) && Engine.Time >= stop);
            }

            /// <summary>Starts the group (a group already playing goes on, and a pending stop is called off).</summary>
            public static void Play(InMusicGroup group)
            {
                if (group == null) return;
                Started.Add(group);
                StopAt.Remove(group);
            }

            /// <summary>The group's volume, 0..1; 1 until set.</summary>
            public static float GetVolume(InMusicGroup group)
            {
                float volume;
                return group != null && Volumes.TryGetValue(group, out volume) ? volume : 1f;
            }

            public static void SetVolume(InMusicGroup group, float volume)
            {
                if (group != null) Volumes[group] = Clamp01(volume);
            }

            public static void FadeAndStop(InMusicGroup group, float fadeTime, InAudioLeanTween.LeanTweenType tweenType)
            {
                if (IsPlaying(group) && !StopAt.ContainsKey(group)) StopAt[group] = Engine.Time + fadeTime;
            }

            public static void StopAll(float fadeTime, InAudioLeanTween.LeanTweenType tweenType)
            {
                foreach (var group in Playing) FadeAndStop(group, fadeTime, tweenType);
            }

            private static float Clamp01(float value)
            {
                return value < 0 ? 0 : value > 1 ? 1 : value;
            }
        }
    }
}
