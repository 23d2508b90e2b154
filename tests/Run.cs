using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.RemoteConfig;
using Newtonsoft.Json;
using Play;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the game as a player makes it, through play/'s scene: its own save file, the device's
/// lines (sounds, ads, URLs, vibration) collected as they come.
/// </summary>
sealed class Run
{
    public readonly Game Game;
    public readonly string Prefs;
    readonly StringWriter heard = new StringWriter();

    /// <summary>A save file holding the given GameData fields, as an earlier run would have left it.</summary>
    public static string SaveFile(object gameData)
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        var save = gameData is string s ? s : JsonConvert.SerializeObject(gameData);
        File.WriteAllText(path, JsonConvert.SerializeObject(new Dictionary<string, string> { ["GameData_save_v001"] = save }));
        return path;
    }

    public Run(string prefs = null, MaxSdkBase.ConsentDialogState consent = MaxSdkBase.ConsentDialogState.DoesNotApply,
        string fill = "full", string remoteConfig = null, int width = 1080, int height = 1920)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        PlayerPrefs.FilePath = Prefs;
        // A new process would start with none of these: the game's save singleton and its static event.
        typeof(GameData).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        GdprUI.OnConsentDialogShownEvent = null;
        MaxSdkAndroid.ConsentDialogState = consent;
        MaxSdkAndroid.AdFill = fill;
        FirebaseRemoteConfig.ConfigFile = remoteConfig;
        Screen.width = width;
        Screen.height = height;
        Host.Output = heard;
        UnityEngine.Random.InitState(7);
        Game = Game.Start();
    }

    /// <summary>Typed lines; gives what the device said meanwhile, and the screen after.</summary>
    public string Do(params string[] lines)
    {
        heard.GetStringBuilder().Clear();
        foreach (var line in lines) Game.Do(line);
        return heard + Game.Screen();
    }

    /// <summary>Taps the bottle on from platform to platform, waiting for each landing.</summary>
    public string Hop(int taps, float wait = 1.2f) =>
        Do(Enumerable.Range(0, taps).SelectMany(_ => new[] { "tap", "wait " + wait }).ToArray());

    /// <summary>A double kick timed to miss the next platform: the bottle ends on the Ground floor.</summary>
    public string Crash() => Do("tap", "wait 0.4", "tap", "wait 2.5");

    public GameData Data => GameData.Instance;
    /// <summary>The GameData JSON kept in the save file.</summary>
    public string Saved => JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Prefs))["GameData_save_v001"];
    public BottleControl Bottle => Game.Bottle;
    public T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name || c.name == name + "(Clone)");
}
