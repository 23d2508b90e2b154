/*
 * Copies GameData's sound setting to MasterAudio's global mute, once at Start and again on every
 * sound state change event.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class MuteController : MonoBehaviour {
	private void Awake () {
		GameData.Instance.OnSoundStateChanged += UpdateMute;
	}

	private void Start () {
		UpdateMute ();
	}

	public void UpdateMute () {
		if (GameData.Instance.SoundIsOn) {
			MasterAudio.UnmuteEverything ();
		} else {
			MasterAudio.MuteEverything ();
		}
	}
}
