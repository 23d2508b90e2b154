using UnityEngine;

/// <summary>
/// Holds a reference to the box cover and has no behaviour of its own.
/// </summary>
public class SurprizeBox : MonoBehaviour {
    [SerializeField] private Transform BoxCover;
    // Use this for initialization
    void Start () {

    }
}
