/*
 * When a collider tagged Player enters this trigger, ends the level as won and fires a confetti
 * burst of the configured size.
 */
using UnityEngine;

public class FinishTrigger : MonoBehaviour
{
    [SerializeField] private ParticleSystem confettis;
    [SerializeField] private int confettisAmount = 100;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Debug.LogWarning("Bottle was reached the finish point");
            GamePlayControl.Instance.FinishLevel();
            confettis.Play();
            confettis.Emit(confettisAmount);
        }
    }
}
