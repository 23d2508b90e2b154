/*
 * Serializable record of one random level as an array of room indexes.
 */
using UnityEngine;

[System.Serializable]
public class RandomLevel {
    public int[] roomsIndexes;
    public RandomLevel (int[] roomsIndexes) {
        this.roomsIndexes = roomsIndexes;
    }
}
