/*
 * A labeled UI slider that exposes its value as a reactive float and saves it to PlayerPrefs under
 * "pp" plus its name. Start restores the saved value, or minValue if none, and publishes it once.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TweakableFloat : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private Text label;
    [SerializeField] private Text value;
    [SerializeField] private float minValue;
    [SerializeField] private float maxValue = 1f;
    [SerializeField] private float stepValue = 0.1f;
    [SerializeField] private string nameParam;

    public ReactiveProperty<float> FloatValue = new ReactiveProperty<float>();

    void Start()
    {
        float loaded = PlayerPrefs.GetFloat("pp" + nameParam, minValue);
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        // The value is set before the listener is attached, so the explicit call below publishes
        // the loaded value exactly once.
        slider.value = loaded;
        slider.onValueChanged.AddListener(OnSliderChange);
        label.text = nameParam;
        OnSliderChange(loaded);
    }

    private void OnSliderChange(float v)
    {
        FloatValue.Value = v;
        // Display truncates to three decimals: 1.23456 shows 1.234.
        value.text = (Mathf.Floor(v * 1000f) / 1000f).ToString();
        // Saves on every slider change so the value survives restarts.
        PlayerPrefs.SetFloat("pp" + nameParam, v);
        PlayerPrefs.Save();
    }
}
