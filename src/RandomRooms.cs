/*
 * Editor-created asset listing the room definitions for random levels.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "RandomRooms", menuName = "ScriptableObjects/Random Rooms", order = 1)]
public class RandomRooms : ScriptableObject {
    public List<RoomDef> prefabs;
}
