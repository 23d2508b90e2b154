/*
 * Runs the top-level flow between main menu, gameplay and finish, and holds session values such as
 * revive use, rewards and ad flags. Entering MainMenu rebuilds the scene and respawns the bottle.
 * A backdrop click from MainMenu enters GamePlay, which starts the GamePlayControl machine, and
 * the first kick follows. GamePlayControl reaching Finish moves this machine to GameFinish. Each
 * state change is republished as an old/new pair.
 */
using UnityEngine;
using MonsterLove.StateMachine;
using UniRx;
using System.Collections;

public class GameManager : MonoBehaviour
{
    public enum State
    {
        MainMenu,
        GamePlay,
        GameFinish
    }

    public struct StateChange
    {
        public State oldState, newState;
    }

    [SerializeField] private GamePlayControl gamePlay;
    [SerializeField] private BottleControl bottle;
    public LevelColorData levelColors;

    private StateMachine<State> fsm;
    private Subject<StateChange> subjStateChange;

    [SerializeField] WorldControl world;
    private GameData              gameData;
    private static GameManager    _instance;

    [HideInInspector] public int  SessionCrashed;
    [HideInInspector] public int  LevelJumps;

    [SerializeField] private AudioClip[] loudspeakerSounds;

    private int                     sessionGamesPlayed;
    private bool                    loudspeakersEnabled = true;

    public static GameManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool ReviveUsed { get; private set; }
    /// <summary>
    /// Revive is offered only when enabled in settings, not yet used this level, after at least 5
    /// landings, and with a rewarded ad loaded.
    /// </summary>
    public bool NeedRevive => GameSettings.Instance.ReviveEnabled &&
                              !this.ReviveUsed &&
                              bottle.TotalLanded >= 5 &&
                              AdsController.Instance.IsRewardedLoaded;

    public bool FirstBoot { get; private set; }
    public int SessionGamesPlayed
    {
        get { return sessionGamesPlayed; }
        // Each assignment, whatever the value, also bumps the persistent games-played count and
        // saves.
        set
        {
            sessionGamesPlayed = value;
            GameData.Instance.GamesPlayed++;
            GameData.Instance.Save();
        }
    }

    public int GemsReward
    {
        get
        {
            var level = GameData.Instance.CurrentLevel;
            int reward = 0;

            // Level tiers: 0–4 give 25, up to 29 give 50, up to 59 give 75, and higher give 100.
            // Level 10 gives 50, and a negative level also falls to 50. VIP multiplies the tier.
            if (level >= 0 && level < 5)
                reward = 25;
            else if (level < 30)
                reward = 50;
            else if (level < 60)
                reward = 75;
            else
                reward = 100;

            if (GameData.Instance.IsVip)
                reward *= Constants.VIP_LEVEL_UP_REWARD_COEF;

            return reward;
        }
    }

    public bool NoAds => GameSettings.Instance.NoAdsEnabled ||
                         GameData.Instance.NoAds ||
                         GameData.Instance.IsVip;

    public bool VipModeEnabled => GameData.Instance.VipModeEnabled && 
                                  GameSettings.Instance.VipModeEnabled && 
                                  GameData.Instance.IsVip;

    /// <summary>
    /// Plays one random clip by its name, then blocks further calls until the coroutine re-enables
    /// them 10 seconds later.
    /// </summary>
    public void PlayLoudspeaker()
    {
        if (loudspeakersEnabled)
        {
            var idx = UnityEngine.Random.Range(0, loudspeakerSounds.Length);
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(loudspeakerSounds[idx].name);
            loudspeakersEnabled = false;
            StartCoroutine(EnableLoudspeakers());
        }
    }

    private IEnumerator EnableLoudspeakers()
    {
        yield return new WaitForSeconds(10f);
        loudspeakersEnabled = true;
    }

    private void Awake()
    {
        _instance = this;
        fsm = StateMachine<State>.Initialize(this);
        subjStateChange = new Subject<StateChange>();
        fsm.Changed += Fsm_Changed;
        gameData = GameData.Instance;
        gamePlay.StateChangeAsObservable()
            .Subscribe(OnGamePlayChange);
        ReviveUsed = false;
        // Captured before any game this session increments GamesPlayed.
        FirstBoot = GameData.Instance.GamesPlayed == 0;
    }

    private void OnApplicationPause(bool pause)
    {
        IAPManager.Instance.CheckSubscription();
    }

    private void OnGamePlayChange(GamePlayControl.StateChange stateObj)
    {
        var state = stateObj.newState;
        switch (state)
        {
            case GamePlayControl.State.Finish:
                fsm.ChangeState(GameManager.State.GameFinish);
                break;
        }
    }

    private void Fsm_Changed(State obj)
    {
        Debug.Log($"[GameManagerFSM] OnChange: {obj}");
        var change = new StateChange();
        change.newState = obj;
        change.oldState = fsm.LastState;
        subjStateChange.OnNext(change);
    }

    public IObservable<StateChange> StateChangeAsObservable()
    {
        return subjStateChange;
    }

    private void Start()
    {
        fsm.ChangeState(State.MainMenu);
    }

    /// <summary>
    /// Every return to the main menu sets up the scene and spawns the bottle at the last
    /// checkpoint.
    /// </summary>
    public void MainMenu_Enter()
    {
        Debug.LogWarning($"Current time scale = {Time.timeScale}");
        StartLevel();
    }

    public void StartLevel()
    {
        ReviveUsed = false;
        world.SetupScene();
        bottle.SpawnAtPosition(world.LastCheckpoint);
        CameraFollow.Instance.Align();
    }

    public void GamePlay_Enter()
    {
        Debug.Log("GamePlay_Enter...");
        gamePlay.RunGame();
        AppAnalytics.LevelStart();

        AdsController.Instance.StartTimer();

        GameTitle.Instance.Hide();
    }

    public void GameFinish_Enter()
    {
        Debug.LogWarning("[GameManager] Game finished enter - TIME SCALE == 0");
        AdsController.Instance.StopTimer();
    }

    public void BackDropClick()
    {
        var state = fsm.State;

        switch (state)
        {
            case State.MainMenu:
                StartGame();
                break;
        }
    }

    /// <summary>
    /// The state changes first, so GamePlay_Enter has moved gameplay into Run before the opening
    /// kick.
    /// </summary>
    public void StartGame()
    {
        fsm.ChangeState(State.GamePlay);
        bottle.Kick();
    }

    public void LevelNext()
    {
        ReviveUsed = false;
        IncreaseLevel();
        StartLevel();
        GoMainMenu();
    }

    public void IncreaseLevel()
    {
        // Stops at RandomLevelsCount - 1 and saves only when the level actually changes.
        if (gameData.CurrentLevel < WorldControl.Instance.RandomLevelsCount - 1)
        {
            gameData.CurrentLevel++;
            gameData.Save();
        }
    }

    public void DecreaseLevel()
    {
        if (gameData.CurrentLevel > 0)
        {
            gameData.CurrentLevel--;
            gameData.Save();
        }
    }

    public void LevelRestart()
    {
        ReviveUsed = false;
        world.RestartLevel();
        bottle.SpawnAtPosition(world.LastCheckpoint);
        CameraFollow.Instance.Align();
        GoMainMenu();
    }

    /// <summary>
    /// Uses ReviveAtPosition, which keeps the distance origin, and goes straight back to GamePlay
    /// without the main menu.
    /// </summary>
    public void LevelRevive()
    {
        ReviveUsed = true;
        world.ReviveLevel();
        bottle.ReviveAtPosition(world.LastCheckpoint);
        CameraFollow.Instance.Align();
        fsm.ChangeState(State.GamePlay);
    }

    public void GoMainMenu()
    {
        fsm.ChangeState(State.MainMenu);
    }
}
