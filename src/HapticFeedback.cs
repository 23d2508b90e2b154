using UnityEngine;

/// <summary>
/// Vibrates the phone for a landing or a crash, only while vibration is on in the saved data.
/// </summary>
public static class HapticFeedback
{
    public enum HapticForce
    {
        Light,
        Medium,
        Heavy
    }

    public static void DoHaptic(HapticForce force)
    {
        if (!GameData.Instance.vibroIsOn)
            return;

        Handheld.Vibrate();
    }
}
