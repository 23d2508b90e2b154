/*
 * Serializable color pairs for a room's wall and floor; RoomBlock picks one per level from the
 * array.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelColor
{
    public Color wallColor = Color.blue;
    public Color floorColor = Color.white;
}

[Serializable]
public class LevelColorData
{
    public LevelColor[] configColors;
}
