// Stand-in for Fabric (Crashlytics): a small stand-in, not the real thing. It only keeps that it was
// initialized; no crash reports are collected or sent.
using UnityEngine;

namespace Fabric.Runtime
{
    public static class Fabric
    {
        static Fabric()
        {
            Host.Resetting += () => IsInitialized = false;
        }

        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
            Debug.Log("Fabric initialized");
        }
    }
}
