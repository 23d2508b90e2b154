/*
 * Shows exactly one of two camera objects by VIP mode, read at Start and updated through
 * GameData's change event subscribed in Awake.
 */
using UnityEngine;

public class CameraVipMode : MonoBehaviour
{
    [SerializeField] private GameObject standardCamera;
    [SerializeField] private GameObject vipCamera;
    
    void Awake()
    {
        GameData.Instance.OnVipModeChanged += OnVipModeChanged;
    }

    private void OnVipModeChanged(bool enabled)
    {
        UpdateCameraSettings(enabled);
    }

    private void Start()
    {
        UpdateCameraSettings(GameManager.Instance.VipModeEnabled);
    }

    private void UpdateCameraSettings(bool vipModeEnabled)
    {
        standardCamera.SetActive(!vipModeEnabled);
        vipCamera.SetActive(vipModeEnabled);
    }
}
