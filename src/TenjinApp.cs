/*
 * Connects the Tenjin SDK with the inspector API key on Awake and again whenever the app resumes
 * from pause. Before each connection it opts in or out according to GameData's analytics consent.
 */
using UnityEngine;

public class TenjinApp : MonoBehaviour {
    public static TenjinApp Instance;

    [SerializeField] private string ApiKey = string.Empty;

    private void Awake () {
        Instance = this;
        Connect ();
    }

    private void OnApplicationPause (bool pauseStatus) {
        if (!pauseStatus) {
            Connect ();
        }
    }

    public BaseTenjin GetTenjin () {
        return Tenjin.getInstance (ApiKey);
    }

    public void Connect () {
        var tenjinInstance = GetTenjin ();
        if (GameData.Instance.AnalyticsConsent) {
            tenjinInstance.OptIn ();
        } else {
            tenjinInstance.OptOut ();
        }
        tenjinInstance.Connect ();
    }
}
