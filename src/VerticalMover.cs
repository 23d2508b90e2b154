/*
 * Bobs a Rigidbody up and down relative to its parent. Run tweens localY between minY and maxY in
 * an endless yoyo with a randomized period. Each tween update moves the body to the parent's
 * current position plus that height. Enabling calls Init, which caches the positions and calls
 * Run, and then calls Run again, which first kills the previous tween.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class VerticalMover : GenericInteractive {
    private Rigidbody body;
    private Vector3 initLocalPos;
    private Vector3 initGlobalPos;
    public float minY = -0.5f, maxY = 0.5f;
    public float timeAnim = 3f, timeAnimRndBias = 0.5f;
    private float localY;
    private Tween mover;
    public override void Init () {
        body = GetComponent<Rigidbody> ();
        initLocalPos = body.transform.localPosition;
        initGlobalPos = transform.parent.position;
        Run ();
    }

    public void Run () {
        if (mover != null) {
            mover.Kill ();
            mover = null;
        }
        this.localY = minY;

        // The duration is timeAnim plus a random bias. With the defaults, 3 ± 0.5 makes each leg
        // last between 2.5 and 3.5 seconds.
        mover = DOTween.To (() => localY, (a) => localY = a, maxY, timeAnim + UnityEngine.Random.Range (-timeAnimRndBias, timeAnimRndBias))
            .SetEase (Ease.InOutSine)
            .SetLoops (-1, LoopType.Yoyo)
            .OnUpdate (() => {
                body.MovePosition (transform.parent.position + new Vector3 (0, localY, 0));
            });
    }

    public override void OnDisable () {
        if (mover != null) {
            mover.Kill ();
            mover = null;
        }
    }

    public override void OnEnable () {
        Init ();
        Run ();
    }
}
