/*
 * Builds each level as a left-to-right chain of RoomDef instances. ClearWorld destroys the
 * previous rooms, then an empty room goes at the origin. Next comes either the fixed prefab for
 * the current level or the room sequence listed for that level in the loaded random levels,
 * followed by a finish and another empty room. Each room is stuck to the previous room's end point
 * through lastSpawnedPosition. SetupScene picks the scene type, RestartLevel rebuilds with the
 * stored type, and ReviveLevel rebuilds and then moves LastCheckpoint near the bottle. Awake must
 * run before any of these, since it creates Rooms and loads randomLevels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldControl : MonoBehaviour {

    public enum SceneType
    {
        Regular,
        Random
    }

    [SerializeField]
    private List<RoomDef> roomsPrefabs;
    [SerializeField]
    private RandomRooms randomRooms;

    [SerializeField]
    private GameObject emptyRoomPrefab;
    [SerializeField]
    private RoomDef finishRoomPrefab;
    [SerializeField]
    private Transform finishPrefab;
    [SerializeField]
    private Transform titlePrefab;
    /// <summary>
    /// Public so CheckpointCreator can pass it to RoomDef.AddCheckpoint.
    /// </summary>
    public Transform CheckpointPrefab;

    [SerializeField]
    private float despawnOffsetX;

    [SerializeField]
    private float spawnDistanceAhead = 100f;

    [SerializeField]
    private Transform trackedObject;

    /// <summary>
    /// Holds one entry per random level, indexed by GameData.Instance.CurrentLevel in
    /// SetupRandomScene; each entry holds indexes into randomRooms.prefabs.
    /// </summary>
    private List<RandomLevel> randomLevels;

    private float latestPoint = 0f;
    /// <summary>
    /// Marks where the next room's start point goes; ClearWorld resets it to zero, and each added
    /// room moves it to that room's EndPointPos.
    /// </summary>
    private Vector3 lastSpawnedPosition;

    public int RandomLevelsCount
    {
        get
        {
            return randomLevels.Count;
        }
    }

    // -- Props --------
    public Vector3 LastCheckpoint { get; private set; }
    public List<RoomDef> RandomRoomsPrefabs
    {
        get
        {
            return randomRooms.prefabs;
        }
    }
    public List<RoomDef> Rooms { get; private set; }
    public Transform Title { get; private set; }
    public static WorldControl Instance { get; private set; }
    public SceneType CurrentSceneType { get; private set; }

    // ------  Unity ------
    private void Awake()
    {
        Instance = this;
        Rooms = new List<RoomDef>();
        randomLevels = RandomLevelsData.Load();
    }

    // ------  Private ------

    private void AddEmptyRoom()
    {
        AddRoomWithoutPool(Instantiate(emptyRoomPrefab).transform);
    }

    private void AddFinishRoom()
    {
        RoomDef singleRoom = Instantiate(finishRoomPrefab);
        AddFinish(singleRoom);
        AddRoomWithoutPool(singleRoom.transform);
    }

    private void AddTitle(Vector3 spawnPosition)
    {
        // The title is created once and kept across rebuilds, because it is not in Rooms and
        // ClearWorld leaves it alone; only its x moves, to one unit past the given point.
        if (null == Title)
        {
            Title = Instantiate(titlePrefab);
        }
        Title.position = new Vector3(spawnPosition.x + 1f, Title.position.y, Title.position.z);
    }

    private void AddRoomWithoutPool(Transform g)
    {
        RoomDef room = g.GetComponent<RoomDef>();
        room.PlaceOnPosition(lastSpawnedPosition);
        lastSpawnedPosition = room.EndPointPos;
        // Counted before adding: Rooms[0], the leading empty room, keeps its spawn marker as it
        // is; Rooms[1], the first playable room, has it hidden; every later room has it shown.
        if (Rooms.Count > 1)
        {
            room.ShowSpawnPoint();
        }
        else if (Rooms.Count == 1)
        {
            room.HideSpawnPoint();
        }
        Rooms.Add(room);
    }

    private void AddFinish(RoomDef room)
    {
        // A finish marker is placed inside a room that has finishPos; otherwise a separate finish
        // room is appended after the current last room.
        if (null != room.finishPos)
        {
            Transform finish = Instantiate(finishPrefab);
            finish.parent = room.transform;
            finish.position = room.finishPos.position;
        }
        else
        {
            AddFinishRoom();
        }
    }

    public void SetupScene()
    {
        // For example, with 10 regular prefabs, levels 0 to 9 are Regular and levels 10 and above
        // are Random, which then reads randomLevels at that same level index.
        if (GameData.Instance.CurrentLevel < roomsPrefabs.Count)
        {
            CurrentSceneType = SceneType.Regular;
        }
        else
        {
            CurrentSceneType = SceneType.Random;
        }

        switch (CurrentSceneType)
        {
            case SceneType.Regular:
                SetupRegularScene();
                break;
            case SceneType.Random:
                SetupRandomScene();
                break;
        }
    }

    private void SetupRegularScene()
    {
        ClearWorld();
        AddEmptyRoom();

        int roomIndex = GameData.Instance.CurrentLevel;

        // Reached only when RestartLevel keeps a Regular type after CurrentLevel has grown past
        // the prefab count; in that case the last prefab is reused.
        if (roomIndex >= roomsPrefabs.Count)
        {
            roomIndex = roomsPrefabs.Count - 1;
        }

        var levelPrefab = roomsPrefabs[roomIndex];

        var levelInstance = Instantiate(levelPrefab);

        AddRoomWithoutPool(levelInstance.transform);
        AddFinish(levelInstance);
        AddEmptyRoom();

        // Rooms[1] is the level room, so the first respawn is its spawn point; this also discards
        // any earlier revive checkpoint.
        LastCheckpoint = Rooms[1].SpawnPointPos;
        AddTitle(LastCheckpoint);

        GameTitle.Instance.Show();
    }

    private void SetupRandomScene()
    {
        ClearWorld();
        AddEmptyRoom();

        // Requires randomLevels to have an entry at CurrentLevel and every listed index to be
        // within randomRooms.prefabs.
        int[] roomIndexes = randomLevels[GameData.Instance.CurrentLevel].roomsIndexes;

        for (int i = 0; i < roomIndexes.Length; i++)
        {
            var levelPrefab = randomRooms.prefabs[roomIndexes[i]];
            var levelInstance = Instantiate(levelPrefab);
            AddRoomWithoutPool(levelInstance.transform);

            // Only the last listed room gets the finish, so the finish sits at the end of the
            // sequence.
            if (roomIndexes.Length - 1 == i)
            {
                AddFinish(levelInstance);
            }
        }

        AddEmptyRoom();

        LastCheckpoint = Rooms[1].SpawnPointPos;
        AddTitle(LastCheckpoint);
        GameTitle.Instance.Show();
    }

    public void RestartLevel()
    {
        switch (CurrentSceneType)
        {
            case SceneType.Regular:
                SetupRegularScene();
                break;
            case SceneType.Random:
                SetupRandomScene();
                break;
        }
    }

    /// <summary>
    /// Rebuilds the level, then picks the respawn from the bottle's current x. It uses the last
    /// spawn-capable room whose spawn point is behind the bottle, then the last save point behind
    /// the bottle in that room, else that room's spawn point. With no such room it keeps the
    /// level's start.
    /// </summary>
    public void ReviveLevel()
    {
        RestartLevel();

        // Scans from the last room backwards. For example, with spawn x values 0, 10, 40 and 80
        // and the bottle at x 50, index 3 fails the x test; index 2 is chosen if canBeSpawnRoom is
        // set, and otherwise the scan moves on to 1.
        int n = Rooms.Count - 1;
        for (; n >= 0; --n)
        {
            if (BottleControl.Instance.transform.position.x > Rooms[n].SpawnPointPos.x && Rooms[n].canBeSpawnRoom)
            {
                break;
            }
        }

        if (n < 0)
        {
            return;
        }

        if (Rooms[n].savePoints != null && Rooms[n].savePoints.Length > 0)
        {
            var savePoints = Rooms[n].savePoints;
            // Picks the last save point in array order whose x is behind the bottle; save points
            // at x 30, 45 and 70 with the bottle at 50 give 45. This is the nearest one only when
            // the array is sorted by x, and if none is behind, the room's spawn point is used.
            int i = savePoints.Length - 1;
            for (; i >= 0; --i)
            {
                if (BottleControl.Instance.transform.position.x > savePoints[i].position.x)
                {
                    break;
                }
            }

            LastCheckpoint = i >= 0 ? Rooms[n].savePoints[i].position : Rooms[n].SpawnPointPos;
        }
        else
        {
            LastCheckpoint = Rooms[n].SpawnPointPos;
        }
    }

    public void ClearWorld()
    {
        // Zeroing lastSpawnedPosition makes the next level start at the origin again. Destroy
        // removes the objects at the end of the frame, while the list is emptied at once.
        lastSpawnedPosition = Vector3.zero;

        foreach (var room in Rooms)
        {
            Destroy(room.gameObject);
        }
        Rooms.Clear();
    }
}
