/*
 * Wraps Firebase Remote Config for a single integer, the ad delay. Start registers a default of
 * 25, logs every key and starts a fetch with a two-hour cache expiration. When the fetch task
 * completes, the fetched values are activated and logged again. AdDelay reads the active value, so
 * it returns the default until activation.
 */
using System.Collections.Generic;
using Firebase.RemoteConfig;
using UnityEngine;
using System.Threading.Tasks;
using System;

public class RemoteConfig : MonoBehaviour {

    const string AD_DELAY_KEY = "int_ad_delay";
    Dictionary<string, object> defaults = new Dictionary<string, object>();

    public static RemoteConfig Instance { get; private set; }

    /// <summary>
    /// Casts the 64-bit value to int, so values outside the int range wrap around.
    /// </summary>
    public int AdDelay { get { return (int)FirebaseRemoteConfig.GetValue(AD_DELAY_KEY).LongValue; } }


    private void Awake () {
        Instance = this;
    }

    void Start () {
        defaults.Add(AD_DELAY_KEY, 25);

        // These are the values that are used if we haven't fetched data from the
        // server
        // yet, or if we ask for values that the server doesn't have:
        FirebaseRemoteConfig.SetDefaults(defaults);
        foreach (string key in FirebaseRemoteConfig.Keys) {
            Debug.Log(System.String.Format("Key: {0}, Value: {1}", key, FirebaseRemoteConfig.GetValue(key).StringValue));
        }
        FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(2)).ContinueWith(OnFetched);

    }
    private void OnFetched(Task task) {
        Debug.Log("Firebase OnFetched: " + task.IsCompleted);
        if (task.IsCompleted) {
            FirebaseRemoteConfig.ActivateFetched();
            foreach (string key in FirebaseRemoteConfig.Keys) {
                Debug.Log(System.String.Format("Key: {0}, Value: {1}", key, FirebaseRemoteConfig.GetValue(key).StringValue));
            }
        }
    }
}
