/*
 * Holds inspector settings: a room set and an index range, 0 to 299 by default.
 */
using UnityEngine;

public class RandomLevelsBuilder : MonoBehaviour {
    public RandomRooms randomRooms;
    public int startIndex = 0;
    public int endIndex = 299;
}
