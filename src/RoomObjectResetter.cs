/*
 * Records the local position and rotation in Awake and restores whichever the flags select each
 * time the object is disabled. When resetRigidbody is set, it also zeroes the rigidbody's linear
 * velocity; angular velocity is left as is.
 */
using UnityEngine;

public class RoomObjectResetter : MonoBehaviour
{
    private Vector3 initialPosition;
    private Quaternion initialRotation;

    [SerializeField]
    private bool resetPosition;
    [SerializeField]
    private bool resetRotation;
    [SerializeField]
    private bool resetRigidbody;

    [SerializeField]
    private Rigidbody thisRigidbody;

    private void Awake()
    {
        initialPosition = transform.localPosition;
        initialRotation = transform.localRotation;
    }

    private void OnDisable()
    {
        if (resetPosition)
        {
            transform.localPosition = initialPosition;
        }

        if (resetRotation)
        {
            transform.localRotation = initialRotation;
        }

        if (resetRigidbody && null != thisRigidbody)
        {
            thisRigidbody.velocity = Vector2.zero;
        }
    }
}
