/*
 * A debug panel that ties TweakableFloat sliders to BottleControl. It writes gravity and the first
 * kick vector into the bottle, and reads the speed and overshoot factors back from it when shown.
 * Start subscribes each slider so later slider moves update the bottle directly.
 */
using UniRx;
using UnityEngine;

public class BottleTweaks : MonoBehaviour
{
    [SerializeField] private TweakableFloat gravity;
    [SerializeField] private TweakableFloat horizontalSpeed;
    [SerializeField] private TweakableFloat verticalSpeed;
    [SerializeField] private TweakableFloat speedFlip;
    [SerializeField] private TweakableFloat overshootKoeff;
    [SerializeField] private BottleControl bottle;
    [SerializeField] private GameObject rootView;

    private void Awake()
    {
        rootView.SetActive(false);
    }

    public void Hide() => rootView.SetActive(false);

    /// <summary>
    /// Gravity and kick speeds flow from the sliders to the bottle, but overshoot and flip speed
    /// flow from the bottle into the sliders.
    /// </summary>
    public void Show()
    {
        rootView.SetActive(true);
        bottle.firstKickPower = 1f;
        bottle.gravity = gravity.FloatValue.Value;
        bottle.firstKickVector = new Vector3(horizontalSpeed.FloatValue.Value,
                                             verticalSpeed.FloatValue.Value,
                                             0f);
        overshootKoeff.FloatValue.Value = bottle.overshootTimeKoeff;
        speedFlip.FloatValue.Value = bottle.speedKoeff;
    }

    private void Start()
    {
        gravity.FloatValue.Subscribe(a => bottle.gravity = a);
        horizontalSpeed.FloatValue.Subscribe(UpdateKick);
        verticalSpeed.FloatValue.Subscribe(UpdateKick);
        speedFlip.FloatValue.Subscribe(bottle.SetSpeedKoeff);
        overshootKoeff.FloatValue.Subscribe(bottle.SetOvershootKoeff);
    }

    /// <summary>
    /// Rebuilds the whole vector from both sliders, whichever one changed.
    /// </summary>
    private void UpdateKick(float v)
    {
        bottle.firstKickVector = new Vector3( horizontalSpeed.FloatValue.Value, verticalSpeed.FloatValue.Value, 0f);
    }
}
