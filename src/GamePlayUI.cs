/*
 * Shows the gem total during play and refreshes it on GameData's add and deduct events. Each time
 * the window is shown, it starts the level progress bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayUI : WindowUI {
    [SerializeField] private LevelProgressUI levelProgress = null;
    [SerializeField] private Text gemsLabel = null;

    protected override void OnAwake () {
        GameData.Instance.OnAddGems += OnAddGems;
        GameData.Instance.OnDeductGems += OnDeductGems;
        UpdateGems ();
        // On narrow screens, the progress bar's anchored Y is set to -130 and its X keeps its
        // current value.
        if (UIManager.Instance.IsNarrowScreen) {
            RectTransform progressBar = levelProgress.GetComponent<RectTransform> ();
            Vector3 p = progressBar.anchoredPosition;
            p.y = -130;
            progressBar.anchoredPosition = p;

        }
    }

    void OnAddGems (int amountToAdd) {
        UpdateGems ();
    }

    void OnDeductGems (int amountToDeduct) {
        UpdateGems ();
    }

    void UpdateGems () {
        gemsLabel.text = GameData.Instance.Gems.ToString ();
    }

    protected override void OnShowBegin () {
        base.OnShowBegin ();
        levelProgress.LevelStart ();
    }
}
