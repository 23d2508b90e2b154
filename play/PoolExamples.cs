// The pool library's example scene (`dotnet run --project play -- pools`): a pool of sparks that the
// example scripts spawn and despawn on timers, and a pool of sounds. Each `wait SECONDS` line runs it and
// prints how many of each pool's instances are out; the examples log what they do on standard error.
using System;
using System.Globalization;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using static Play.Build;

namespace Play
{
    public static class PoolExamples
    {
        public static GameObject Load()
        {
            var prefabs = Make("Prefabs").transform;
            var spark = Make("Spark", prefabs).Add<ParticleSystem>("duration", 1f, "startLifetime", 0.5f);
            spark.gameObject.Add<OnSpawnedExample>();
            var blip = Make("Blip", prefabs).Add<AudioSource>();
            var music = Make("Music", prefabs).Add<AudioSource>();

            var scene = Make("PoolExamples");
            Make("Shapes", scene.transform).Add<SpawnPool>("poolName", "Shapes");
            Make("CreatedListener", scene.transform).Add<OnCreatedDelegateExample>("poolName", "Shapes");
            Make("ParticleSpawner", scene.transform).Add<ReallySimpleParticleSpawner>("poolName", "Shapes", "prefab", spark);
            Make("ParticleWait", scene.transform).Add<ParticleWaitTest>("particlesPoolName", "Shapes", "particleSystemPrefab", spark);
            var audio = Make("Audio", scene.transform);
            audio.Add<SpawnPool>("poolName", "Audio");
            audio.Add<ReallySimpleAudioSpawner>("prefab", blip, "musicPrefab", music);
            scene.SetActive(true);
            return scene;
        }

        public static string Describe(GameObject scene) => string.Join("\n", scene.GetComponentsInChildren<SpawnPool>().Select(pool =>
            $"pool {pool.poolName}: {pool.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf)} out, " +
            $"{pool.transform.Cast<Transform>().Count(t => !t.gameObject.activeSelf)} back"));

        public static void Run()
        {
            Host.Reset();
            var scene = Load();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ');
                if (words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    Host.Run(seconds);
                else
                    Console.WriteLine($"cannot do '{line}' here: only wait SECONDS");
                Console.WriteLine(Describe(scene));
            }
        }
    }
}
