/*
 * Plays a 3D sound at this object the first time it touches a collider on the Ground layer.
 * Disabling the object clears the flag, so it can play again.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class GroundCollisionSound : MonoBehaviour
{
    [SerializeField] private string soundName = default;

    private bool collided;

    private void OnCollisionEnter(Collision collision)
    {
        if (!collided && LayerMask.NameToLayer("Ground") == collision.gameObject.layer)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform);
            collided = true;
        }
    }

    private void OnDisable()
    {
        collided = false;
    }
}
