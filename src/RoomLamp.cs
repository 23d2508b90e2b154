/*
 * Switches the lamp on, with the on material and a light_on sound, the first time a Player-tagged
 * body hits it while it is dark. Disabling the object puts it back to dark with the off material,
 * so it can light again.
 */
using UnityEngine;

public class RoomLamp : MonoBehaviour
{
    [SerializeField]
    private Light lampLight;

    [SerializeField]
    private MeshRenderer lampMesh;

    [SerializeField]
    private Material lampOffMat;

    [SerializeField]
    private Material lampOnMat;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player") && !lampLight.enabled)
        {
            lampLight.enabled = true;
            lampMesh.sharedMaterial = lampOnMat;

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("light_on");
        }
    }

    private void OnDisable()
    {
        lampLight.enabled = false;
        lampMesh.sharedMaterial = lampOffMat;
    }
}
