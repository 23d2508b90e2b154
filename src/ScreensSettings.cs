using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ScreenData {
    public EScreenType screenType;
    public GameObject screenPrefab;
}


[CreateAssetMenu (fileName = "ScreensSettings", menuName = "Create screens settings")]
public class ScreensSettings : ScriptableObject {
	/// <summary>
	/// Screens are found by type in the list. The HUD prefab is kept separately.
	/// </summary>
	public GameObject hudPrefab;
	public List<ScreenData> screensPrefabs;
}
