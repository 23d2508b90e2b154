/*
 * Colors a room's wall and floor from the level color table, cycling through the table by current
 * level.
 */
using UnityEngine;

public class RoomBlock : MonoBehaviour
{
    [SerializeField] private Renderer  wallRender;
    [SerializeField] private Renderer  floorRender;
    private GameManager manager;


    void Start()
    {
        manager = GameManager.Instance;
        ApplyRoomColors();
    }

    /// <summary>
    /// OnEnable runs before Start, so on first enable manager is still null and nothing is applied.
    /// Later re-enables recolor with the current level.
    /// </summary>
    public void OnEnable()
    {
        ApplyRoomColors();
    }

    public void ApplyRoomColors()
    {
        if (manager == null)
            return;

        var levelIdx = GameData.Instance.CurrentLevel;

        var colors = manager.levelColors.configColors;
        // Cycles through the table: with 3 entries, level 4 uses entry 1.
        var roomColor = colors[levelIdx % colors.Length];
        wallRender.material.color = roomColor.wallColor;
        floorRender.material.color = roomColor.floorColor;
    }
}
