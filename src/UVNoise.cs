/*
 * Animates a renderer's texture offset while enabled. A coroutine steps every frameDelay seconds,
 * scrolling by smoothScroll and adding a random jitter scaled by uvRand. OnEnable takes the
 * renderer's material and starts the loop, and OnDisable stops it. The scroll position is kept
 * across re-enables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UVNoise : MonoBehaviour {
    [SerializeField] private Renderer renderModel = null;
    private Material mat;
    private Coroutine cr;
    private float smX, smY;

    [SerializeField] private Vector2 uvRand = new Vector2 (0f, 1f);
    [SerializeField] private float frameDelay = 0.32f;
    [SerializeField] private Vector2 smoothScroll = new Vector2 (0.5f, 0);
    // Use this for initialization
    void Start () {

    }

    private void OnEnable () {
        // renderer.material returns a per-renderer instance, so other objects sharing the material
        // are unaffected.
        mat = renderModel.material;
        cr = StartCoroutine (doNoise ());
    }

    private void OnDisable () {
        if (cr != null) {
            StopCoroutine (cr);
            cr = null;
        }
    }

    private IEnumerator doNoise () {
        while (true) {
            // Each step advances the scroll by the frameDelay that passes between steps.
            smX += smoothScroll.x * frameDelay;
            smY += smoothScroll.y * frameDelay;

            // Keeps the scroll within (-1, 1). With the defaults, X advances 0.5 × 0.32 = 0.16 per
            // step, so 0.96 becomes 0.12 on the next step.
            smX %= 1f;
            smY %= 1f;

            // Adds a jitter between zero and uvRand on each axis. With the defaults, X gets 0 and
            // Y gets up to 1.
            Vector2 off = uvRand * Random.Range (0f, 1f);

            mat.mainTextureOffset = new Vector2 (smX, smY) + off;

            yield return new WaitForSeconds (frameDelay);
        }
    }

    // Update is called once per frame
    void Update () {

    }
}
