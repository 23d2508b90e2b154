/*
 * Registers the scene's GameManager and GamePlayControl, plus a new LevelProgressControl, as
 * single instances in the Zenject container, so [Inject] fields such as UIManager.progressControl
 * receive them.
 */
using UnityEngine;
using Zenject;

public class ZEnjectDefaultMonoInstaller : MonoInstaller<ZEnjectDefaultMonoInstaller>
{
    [SerializeField]
    private GameManager gameManager;

    [SerializeField]
    private GamePlayControl gamePlayControl;

    // Unity -----------------------------------
    public override void InstallBindings()
    {
        Container.BindInstance<GameManager>(gameManager).AsSingle();
        Container.BindInstance<GamePlayControl>(gamePlayControl).AsSingle();
        Container.BindInstance<LevelProgressControl>(new LevelProgressControl()).AsSingle();
    }
}
