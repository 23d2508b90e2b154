/*
 * Animates a collapsible settings panel with DOTween. Show widens the background from 45 to 282
 * and pops in the sound and restore buttons in turn, and Hide plays the reverse before it
 * deactivates the panel. isTweening blocks ChangeSate while an animation runs, and isShow turns
 * true only when the last show tween completes. ForceHide collapses the panel at once.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class SettingsPanel : MonoBehaviour
{
    [SerializeField] private RectTransform settingsBg;
    [SerializeField] private Transform soundButtonTransform;
    [SerializeField] private Transform vibroButtonTransform;
    [SerializeField] private Transform restorePurchaseButtonTransform;

    private bool isShow;
    private bool isTweening;

    private float timeToShowPanel = 0.14f;
    private float panelWidth = 282f;

    public bool IsShow { get { return isShow; } }

    private void Start()
    {
        // The vibration button starts hidden, and no show tween scales it up.
        vibroButtonTransform.gameObject.SetActive(false);
    }

    private void Update()
    {
        
    }

    public void ChangeSate()
    {
        if(isTweening)
        {
            return;
        }

        if(isShow)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    public void ForceHide()
    {
        // Stops pending button coroutines and the tweens already started, so none of them shows
        // the panel again.
        StopAllCoroutines();
        settingsBg.DOKill();
        soundButtonTransform.DOKill();
        restorePurchaseButtonTransform.DOKill();
        isTweening = false;
        isShow = false;
        // Unlike Hide, ForceHide leaves the panel object active, just collapsed with its buttons
        // at zero scale.
        settingsBg.sizeDelta = new Vector2(45f, settingsBg.sizeDelta.y);
        soundButtonTransform.localScale = Vector3.zero;
        vibroButtonTransform.localScale = Vector3.zero;
        restorePurchaseButtonTransform.localScale = Vector3.zero;
    }

    private void Show()
    {
        isTweening = true;
        gameObject.SetActive(true);
        settingsBg.sizeDelta = new Vector2(45f, settingsBg.sizeDelta.y);
        soundButtonTransform.localScale = Vector3.zero;
        vibroButtonTransform.localScale = Vector3.zero;
        restorePurchaseButtonTransform.localScale = Vector3.zero;

        settingsBg.DOSizeDelta(new Vector2(panelWidth, settingsBg.sizeDelta.y), timeToShowPanel).SetEase(Ease.InOutBack).SetAutoKill(true);
        // The buttons start 0.03 and 0.08 seconds into the 0.14-second background tween.
        StartCoroutine("ShowButtons");
    }

    private IEnumerator ShowButtons()
    {
        yield return new WaitForSeconds(0.03f);
        soundButtonTransform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InOutBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        // The show state completes with this scale-up, about 0.23 seconds after Show.
        restorePurchaseButtonTransform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InOutBack).SetAutoKill(true)
            .OnComplete(() => 
                {
                    isShow = true;
                    isTweening = false;
                });
    }

    private void Hide()
    {
        isTweening = true;
        // isShow turns false at once, so the panel counts as hidden while it is still closing.
        isShow = false;

        StartCoroutine("HideButtons");
    }

    private IEnumerator HideButtons()
    {
        // Buttons shrink in reverse order: restore at once, the background at 0.05 seconds and
        // sound at 0.1 seconds, and the panel deactivates when the background finishes.
        restorePurchaseButtonTransform.DOScale(new Vector3(0f, 0f, 1f), 0.15f).SetEase(Ease.InBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        settingsBg.DOSizeDelta(new Vector2(45f, settingsBg.sizeDelta.y), timeToShowPanel).SetEase(Ease.InBack).SetAutoKill(true)
            .OnComplete(() => 
                {
                    gameObject.SetActive(false);
                    isShow = false;
                    isTweening = false;
                });
        yield return new WaitForSeconds(0.05f);
        soundButtonTransform.DOScale(new Vector3(0f, 0f, 1f), 0.15f).SetEase(Ease.InBack).SetAutoKill(true);
    }
}
