/*
 * In Awake, gives its room WorldControl's checkpoint prefab, so WorldControl.Instance must already
 * be set by then.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class CheckpointCreator : MonoBehaviour
{
    [SerializeField]
    private RoomDef room;

    private void Awake()
    {
        room.AddCheckpoint(WorldControl.Instance.CheckpointPrefab);
    }
}
