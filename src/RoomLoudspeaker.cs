/*
 * On collision with a Player-tagged object, fires the Loudspeaker animation trigger and asks
 * GameManager to play the loudspeaker.
 */
using UnityEngine;
using UniRx;

public class RoomLoudspeaker : MonoBehaviour {
    [SerializeField] private Animator thisAnimator;

    private void OnCollisionEnter (Collision collision) {
        if (collision.gameObject.CompareTag ("Player")) {
            thisAnimator.SetTrigger ("Loudspeaker");

            GameManager.Instance.PlayLoudspeaker ();
        }
    }
}
