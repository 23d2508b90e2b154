using UnityEngine;

/// <summary>
/// Base of the movers a ShelfObject holds; ShelfObject starts one of them through Init.
/// </summary>
public abstract class GenericInteractive : MonoBehaviour
{
    public abstract void Init();

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }
}
