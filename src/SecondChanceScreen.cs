/*
 * Counts down a second-chance offer: a fill image drains over secondChanceTime seconds, and the
 * no-thanks button appears after showThanksDelay. Reaching zero or declining opens the game-over
 * screen. Accepting plays a rewarded ad that revives the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecondChanceScreen : WindowUI
{
	[SerializeField] private GameObject noThanksBtn;
	[SerializeField] private Text diamondsValueText;
	[SerializeField] private Text completePercentText;

	[SerializeField] private GameObject secondChanceRoot;
	[SerializeField] private Image secondChanceTimeImage;
	[SerializeField] private float secondChanceTime = 3f;
	[SerializeField] private float showThanksDelay = 1.0f;
	private float secondChanceCounter;

	private void Update()
	{
		if(secondChanceRoot.activeInHierarchy) {
			secondChanceCounter -= Time.deltaTime;
			// With the defaults of 3 and 1, the fill drops from 1 to 0 over three seconds, and the
			// no-thanks button appears once the counter reaches 2.
			secondChanceTimeImage.fillAmount = secondChanceCounter / secondChanceTime;

			if(secondChanceCounter <= (secondChanceTime - showThanksDelay)) {
				noThanksBtn.SetActive(true);
			}

			// Deactivating the root stops this countdown, so the game-over screen is requested
			// only once.
			if (secondChanceCounter <= 0f) {
				secondChanceRoot.SetActive(false);
				noThanksBtn.SetActive(false);
				UIManager.ShowScreen(EScreenType.GameOverScreen);
			}
		}
	}

	public void OnSecondChanceClick()
	{
		Debug.Log("[SecondChanceScreen::OnSecondChanceClick] Second chance");
		AdsController.Instance.ShowRewarded(() => { GameManager.Instance.LevelRevive(); });
	}
	
	public void OnNoThanksBtnClick()
	{
		Debug.Log("[SecondChanceScreen::OnNoThanksBtnClick] No ads");
		secondChanceRoot.SetActive(false);
		noThanksBtn.SetActive(false);
		UIManager.ShowScreen(EScreenType.GameOverScreen);
	}

	protected override void OnShowBegin()
	{
		SecondChanceStart();
		int progressPercent = (int)(GamePlayControl.Instance.ProgressControl.CurrentProgressNormalized * 100);
		completePercentText.text = string.Format("{0}%", progressPercent);
		diamondsValueText.text = GameData.Instance.Gems.ToString();
	}

	private void SecondChanceStart()
	{
		secondChanceCounter = secondChanceTime;
		secondChanceRoot.SetActive(true);
		noThanksBtn.SetActive(false);
	}
}
