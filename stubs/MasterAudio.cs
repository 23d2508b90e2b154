// Stand-in for Master Audio (DarkTonic.MasterAudio), the sound manager. A small stand-in, not the real thing:
// a sound that plays prints "[sound] <name>" to the host's output (nothing while muted) and is kept, with its
// transform, until a stop removes it. The statics work whether or not a MasterAudio is in the scene.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        static readonly List<(string name, Transform transform)> playing = new List<(string, Transform)>();
        static bool muted;

        static MasterAudio()
        {
            Host.Resetting += () =>
            {
                playing.Clear();
                muted = false;
                Instance = null;
            };
        }

        /// <summary>The one in the scene, or null when there is none.</summary>
        public static MasterAudio Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (ReferenceEquals(Instance, this))
            {
                Instance = null;
            }
        }

        public static void PlaySoundAndForget(string sType)
        {
            Play(sType, null);
        }

        public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans)
        {
            Play(sType, sourceTrans);
        }

        static void Play(string sType, Transform sourceTrans)
        {
            playing.Add((sType, sourceTrans));
            if (!muted)
            {
                Host.Output.WriteLine($"[sound] {sType}");
            }
        }

        public static void StopAllSoundsOfTransform(Transform sourceTrans)
        {
            playing.RemoveAll(s => ReferenceEquals(s.transform, sourceTrans));
        }

        public static void StopAllOfSound(string sType)
        {
            playing.RemoveAll(s => s.name == sType);
        }

        public static void MuteEverything()
        {
            muted = true;
        }

        public static void UnmuteEverything()
        {
            muted = false;
        }
    }
}
