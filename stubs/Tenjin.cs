// Stand-in for the Tenjin attribution SDK: a small stand-in, not the real thing. One instance per API
// key keeps its opt-in state and how many times it connected; nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public class BaseTenjin
{
    internal BaseTenjin(string apiKey)
    {
        ApiKey = apiKey;
    }

    public string ApiKey { get; }
    public bool OptedIn { get; private set; } = true;
    public int ConnectCount { get; private set; }

    public void OptIn()
    {
        OptedIn = true;
    }

    public void OptOut()
    {
        OptedIn = false;
    }

    public void Connect()
    {
        ConnectCount++;
        Debug.Log("Tenjin connect, opted " + (OptedIn ? "in" : "out"));
    }
}

public static class Tenjin
{
    static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    static Tenjin()
    {
        Host.Resetting += () => instances.Clear();
    }

    public static BaseTenjin getInstance(string apiKey)
    {
        if (!instances.TryGetValue(apiKey, out BaseTenjin instance))
        {
            instance = new BaseTenjin(apiKey);
            instances.Add(apiKey, instance);
        }
        return instance;
    }
}
