/*
 * Shows the current and next level numbers and fills a progress bar every frame from the
 * normalized level progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressUI : MonoBehaviour
{
 	[SerializeField] private Text labelA;
	[SerializeField] private Text labelB;
	[SerializeField] private Image levelProgress;
	
    private void Start()
    {
		LevelStart();
    }

	public void LevelStart()
	{
		// Labels count from one, so a CurrentLevel of 0 shows 1 in labelA and 2 in labelB.
		labelA.text = (UIManager.Instance.ProgressControl.CurrentLevel + 1).ToString();
		labelB.text = (UIManager.Instance.ProgressControl.CurrentLevel + 2).ToString();
	}

	private void UpdateProgress()
	{
		levelProgress.fillAmount = UIManager.Instance.ProgressControl.CurrentProgressNormalized;
	}

    private void Update()
    {
        UpdateProgress();
    }
}
