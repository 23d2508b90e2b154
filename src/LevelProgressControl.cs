/*
 * Computes level completion as travelled distance over a fixed span. Init must run first, after
 * the world's rooms exist, because it reads the second room's spawn point and the second-to-last
 * room's end point.
 */
using UnityEngine;

public class LevelProgressControl
{
    public int                  CurrentLevel;
    public float                CurrentProgressNormalized;
    public float                DistanceRequired;

    public void Init()
    {
        CurrentLevel = GameData.Instance.CurrentLevel;
        var p1 = WorldControl.Instance.Rooms[1];
        var p2 = WorldControl.Instance.Rooms[WorldControl.Instance.Rooms.Count - 2];
        // Measured from the second room's spawn x to the second-to-last room's end x, so at least
        // two rooms are needed.
        DistanceRequired = p2.EndPointPos.x - p1.SpawnPointPos.x;
        CurrentProgressNormalized = 0f;
    }

    public void UpdateDistance(float distanceNow)
    {
        // Clamped to [0, 1]: with 100 required, 25 travelled gives 0.25, and anything past 100
        // gives 1.
        CurrentProgressNormalized = Mathf.Clamp01(distanceNow / DistanceRequired);
    }
}
