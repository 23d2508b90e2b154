/*
 * In Awake, shifts the object once by a random offset, with each axis drawn separately between
 * offsetFrom and offsetTo, for example x anywhere from -1 to 1.
 */
using System;
using UnityEngine;

public class PositionOffsetRandomizer : MonoBehaviour
{
    [SerializeField]
    private Vector3 offsetFrom;

    [SerializeField]
    private Vector3 offsetTo;

    // Unity    ------------------------------------------------
    private void Awake()
    {
        float x = UnityEngine.Random.Range(offsetFrom.x, offsetTo.x);
        float y = UnityEngine.Random.Range(offsetFrom.y, offsetTo.y);
        float z = UnityEngine.Random.Range(offsetFrom.z, offsetTo.z);

        transform.position += new Vector3(x, y, z);
    }
}
