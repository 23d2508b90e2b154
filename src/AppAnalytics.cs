/*
 * Starts GameAnalytics automatically when Unity loads the runtime and sends level progression
 * events keyed by the current level.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class AppAnalytics
{
	[RuntimeInitializeOnLoadMethod]
	public static void Initialize()
	{
		Debug.LogWarning("Init App Analytics");
		// Set from stored consent before Initialize; AdsController.ApplyAnalyticsConsent may
		// change it later.
		GameAnalytics.SetEnabledEventSubmission(GameData.Instance.AnalyticsConsent);
		GameAnalytics.Initialize();
		
	}

	public static void LevelStart()
	{
		// Level 5 gives the id Level-5, which the finish and fail events share.
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Start, "Level-" + GameData.Instance.CurrentLevel);
	}

	public static void LevelFinish()
	{
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Complete, "Level-" + GameData.Instance.CurrentLevel);
	}

	public static void LevelFailed()
	{
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Fail, "Level-" + GameData.Instance.CurrentLevel);
	}
}
