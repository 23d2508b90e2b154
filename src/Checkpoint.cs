/*
 * Sets the animator's Use trigger each time a collider tagged Player enters this object's trigger.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [SerializeField]
    private Animator thisAnimator;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            thisAnimator.SetTrigger("Use");
        }
    }
}
