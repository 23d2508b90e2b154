/*
 * On Start, initializes exactly one of its movers, picked at random, so movers needs at least one
 * entry.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ShelfObject : MonoBehaviour {

    public enum Mode
    {
        Static,
        HorizontalMove,
        VerticalMove,
        BreakRight,
    }

    public Mode mode = Mode.Static;

    [SerializeField]
    private GenericInteractive[] movers;

    void Start () {
        if (movers.Length > 1)
        {
            // Random.Range with ints excludes the upper bound, so three movers give index 0, 1 or
            // 2.
            movers[Random.Range(0, movers.Length)].Init();
        }
        else
        {
            movers[0].Init();
        }
	}

    public void ColliderTrigger()
    {
        
    }
}
