/*
 * Describes a level room through marker transforms. PlaceOnPosition moves the room so its start
 * marker sits on a given point, and EndPointPos tells where the next room starts. The room can
 * also toggle its spawn marker and attach one checkpoint under it.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class RoomDef : MonoBehaviour {

    public Transform startPoint;
    public Transform endPoint;
    public Transform spawnPoint;
    public Transform finishPos;
    public Transform[] savePoints;

    private Transform checkpoint;
    public bool canBeSpawnRoom = false;
    public bool canBeLastRoom = false;
    public Vector3 SpawnPointPos
    {
        get
        {
            return spawnPoint.position;
        }
    }

    public Vector3 EndPointLocalPos
    {
        get
        {
            return endPoint.localPosition;
        }
    }

    public Vector3 EndPointPos
    {
        get
        {
            // Adds the end marker's local offset to the room position, ignoring rotation and
            // scale; a room at (10,0,0) with its end at local (20,1,0) gives (30,1,0).
            return transform.position + endPoint.localPosition;
        }
    }

    public Vector3 StartPointLocalPos
    {
        get
        {
            return startPoint.localPosition;
        }
    }

    public void PlaceOnPosition(Vector3 stickPosition)
    {
        // With a start marker at local (2,0,0), sticking to (30,1,0) puts the room at (28,1,0), so
        // its start lands exactly on the given point.
        transform.position = stickPosition - startPoint.localPosition;
    }

    // Use this for initialization
    void Start () {
		
	}

    private void OnEnable()
    {
        
    }

    private void OnDisable()
    {
        
    }

    public void ShowSpawnPoint()
    {
        if (null != spawnPoint)
        {
            spawnPoint.gameObject.SetActive(true);
        }
    }

    public void HideSpawnPoint()
    {
        if (null != spawnPoint)
        {
            spawnPoint.gameObject.SetActive(false);
        }
    }

    public void AddCheckpoint(Transform checkpointPrefab)
    {
        // Only the first call attaches a checkpoint; later calls are ignored.
        if (null != checkpoint)
        {
            return;
        }

        checkpoint = Instantiate(checkpointPrefab, spawnPoint);
        // Negating the spawn point's local offset and zeroing x places the checkpoint at the spawn
        // x but at the y and z of the spawn point's parent; spawn (5,2,0) gives (0,-2,0).
        var checkpointPos = -spawnPoint.localPosition;
        checkpointPos.x = 0;
        checkpoint.localPosition = checkpointPos;
    }
}
