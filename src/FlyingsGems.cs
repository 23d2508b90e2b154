/*
 * Plays a gem reward effect on a UI element. Show places the object at the start point, reveals
 * the label and restarts its tweens. A coroutine then emits a particle burst and pulls the
 * particles toward the end point each frame until the system stops. Hide only hides the label.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FlyingsGems : MonoBehaviour
{
    [SerializeField] private RectTransform thisTransform = null;
    [SerializeField] private ParticleSystem coinsParticles = null;
    [SerializeField] private float particleSpeed = default;
    [SerializeField] private Text flyingGemsLabel = null;
    [SerializeField] private RectTransform targetFrom = null;
    [SerializeField] private RectTransform targetTo = null;

    /// <summary>
    /// Shared by all instances and sized to the 50-particle burst, since GetParticles copies no
    /// more particles than the buffer holds.
    /// </summary>
    private static ParticleSystem.Particle[] particles = new ParticleSystem.Particle[50];
    private DG.Tweening.DOTweenAnimation[] flyingGemsTweeners;

    private void Awake()
    {
        flyingGemsTweeners = flyingGemsLabel.GetComponents<DG.Tweening.DOTweenAnimation>();
    }

    public void Show()
    {
        thisTransform.position = targetFrom.position;
        flyingGemsLabel.gameObject.SetActive(true);

        foreach (DG.Tweening.DOTweenAnimation flyingGemsTweener in flyingGemsTweeners)
        {
            flyingGemsTweener.DORestart();
        }

        StartCoroutine(ShowCoroutine());
    }

    public void Hide()
    {
        flyingGemsLabel.gameObject.SetActive(false);
    }

    private IEnumerator ShowCoroutine()
    {
        coinsParticles.Emit(50);

        float start = Time.time;
        while (coinsParticles.isPlaying)
        {
            var count = coinsParticles.GetParticles(particles);

            for (int i = 0; i < count; i++)
            {
                var particle = particles[i];

                float dist = Vector3.Distance(targetTo.position, particle.position);
                // A particle within 0.1 units of the target is left where it is.
                if (dist > 0.1f)
                {
                    // Covers a fixed fraction of the remaining gap each frame. With particleSpeed
                    // 5 at 0.02 s per frame the factor is 0.1, so a particle 10 units away ends
                    // the frame 9 units away.
                    particle.position = Vector3.Lerp(particle.position, targetTo.position, Time.deltaTime * particleSpeed);
                    particles[i] = particle;
                }
            }

            coinsParticles.SetParticles(particles, count);

            yield return null;
        }
    }
}
