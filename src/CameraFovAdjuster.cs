/*
 * Keeps the horizontal view of a 1080×1920 reference at 60° vertical FOV on any screen by deriving
 * a matching vertical FOV, never below minFov.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CameraFovAdjuster : MonoBehaviour
{
    [SerializeField] private Camera thisCamera = null;
    private float hFovRads;

    [SerializeField] private float  defaultFov   = 60f;
    [SerializeField] private float  minFov       = 60f;
    [SerializeField] private int    defaultWidth = 1080;
    [SerializeField] private int    defaultHeight = 1920;

    private void Start()
    {
        //calculate transform from default FoV
        var defaultAr   = defaultWidth / (float) defaultHeight;
        var defaultVFov = defaultFov * Mathf.Deg2Rad;
        hFovRads = 2 * Mathf.Atan(Mathf.Tan(defaultVFov / 2) * defaultAr);
        
        //apply transform to current ar.
        var currentAr   = Screen.width / (float)Screen.height;
        // For example, the reference gives about 36° horizontal, and a 1080×2340 screen then needs
        // about 70° vertical.
        var currentVFov = 2 * Mathf.Atan(Mathf.Tan(hFovRads / 2) / currentAr);
        
        thisCamera.fieldOfView = Mathf.Max(minFov, currentVFov * Mathf.Rad2Deg);
    }
}
