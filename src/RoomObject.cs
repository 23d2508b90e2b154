/*
 * Holds start, end and top marker transforms for a room object.
 */
using UnityEngine;

public class RoomObject : MonoBehaviour {

    public Transform startPoint;
    public Transform endPoint;
    public Transform topPoint;
}
