/*
 * Title animation reached through a static Instance. Show rewinds the tween to its start, and Hide
 * restarts it from the beginning.
 */
using DG.Tweening;
using UnityEngine;

public class GameTitle : MonoBehaviour
{
    [SerializeField] private DOTweenAnimation thisAnimation = default;
    public static GameTitle Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Show()
    {
        thisAnimation.DORewind();
    }

    public void Hide()
    {
        thisAnimation.DORestart();
    }
}
