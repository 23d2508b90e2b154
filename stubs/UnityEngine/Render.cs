// Stand-in for the Unity engine's render, animation, particle and audio parts (not the real engine):
// they keep their state and draw or play nothing. A renderer's material is its own copy, an Animator
// remembers the triggers it was given, a ParticleSystem keeps particles with lifetimes and stops after its
// duration.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_Material;
        [NonSerialized] bool ownCopy;

        public Material sharedMaterial
        {
            get => m_Material;
            set { m_Material = value; ownCopy = false; }
        }

        /// <summary>The first read gives this renderer its own copy.</summary>
        public Material material
        {
            get
            {
                if (!ownCopy)
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material);
                    ownCopy = true;
                }
                return m_Material;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        /// <summary>Every trigger set, in order.</summary>
        [NonSerialized] public List<string> triggers = new List<string>();

        public static int StringToHash(string name)
        {
            int hash = name.Aggregate(17, (h, c) => h * 31 + c);
            names[hash] = name;
            return hash;
        }

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetTrigger(int id) => triggers.Add(names.TryGetValue(id, out var n) ? n : id.ToString());
        /// <summary>
        /// Empty here; Unity's Animator.Update steps the animator forward by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when a clip that
        /// does not loop ends.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public float remainingLifetime;
        }

        public float duration = 5f;
        public float startLifetime = 1f;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] float elapsed;
        [NonSerialized] readonly List<Particle> particles = new List<Particle>();

        public bool isPlaying => playing;

        public void Play()
        {
            // Playing emits nothing by itself in this stub, so only Emit adds particles; in Unity
            // the emission module spawns particles while the system plays.
            playing = true;
            elapsed = 0f;
        }

        public void Stop() => playing = false;
        public bool IsAlive(bool withChildren = true) => playing || particles.Count > 0;

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
                particles.Add(new Particle { position = transform.position, remainingLifetime = startLifetime });
        }

        public int GetParticles(Particle[] into)
        {
            int n = Math.Min(into.Length, particles.Count);
            particles.CopyTo(0, into, 0, n);
            return n;
        }

        public void SetParticles(Particle[] from, int size)
        {
            particles.Clear();
            particles.AddRange(from.Take(size));
        }

        internal void Tick(float dt)
        {
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0) particles.RemoveAt(i);
                else particles[i] = p;
            }
            if (!playing) return;
            elapsed += dt;
            if (elapsed >= duration && !loop) playing = false;
        }
    }
}
