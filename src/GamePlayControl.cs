/*
 * Tracks one level run: Start resets progress and moves straight to Run, and Finish records a win
 * or loss. While in Run, bottle status updates feed distance into LevelProgressControl and
 * backdrop presses kick the bottle. A finish trigger ends the level as won, while a bottle crash
 * before Finish ends it as lost. State changes are republished as old/new pairs, which GameManager
 * watches for Finish.
 */
using MonsterLove.StateMachine;
using UniRx;
using UnityEngine;
using Zenject;

public class GamePlayControl : MonoBehaviour
{
    public enum State
    {
        Idle,
        Start,
        Run,
        Finish,
        Undefined
    }

    public struct StateChange
    {
        public State oldState, newState;
    }

    [SerializeField] private BottleControl bottle;
    [SerializeField] private WorldControl world;

    private StateMachine<State>                         fsm;
    private Subject<StateChange>                        subjStateChange;
    [Inject] private LevelProgressControl               progressControl;

    [SerializeField] private string                     levelDoneSound = "level_done";
    [SerializeField] private string                     levelLoseSound = "level_lose";

    public bool IsWon { get; private set; }
    public LevelProgressControl ProgressControl => progressControl;
    public static GamePlayControl Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        fsm = StateMachine<State>.Initialize(this);
        subjStateChange = new Subject<StateChange>();
        fsm.Changed += Fsm_Changed;
        // Caps rendering at 60 frames per second.
        Application.targetFrameRate = 60;
    }

    void Start()
    {
        fsm.ChangeState(State.Undefined);
        bottle.OnBottleCrashed += OnBottleCrashed;
        bottle.BottleStatusAsObservable().Subscribe(BottleStatusUpdate);
    }

    private void BottleStatusUpdate(BottleControl.BottleStatus status)
    {
        // Distance is ignored outside Run, so status published before a run or after the finish
        // leaves progress unchanged.
        if (fsm.State != State.Run) 
            return;
        progressControl.UpdateDistance(status.travelledDistance);
    }

    public void FinishLevel()
    {
        IsWon = true;
        fsm.ChangeState(State.Finish);
    }

    private void Fsm_Changed(State obj)
    {
        var change = new StateChange();
        change.newState = obj;
        change.oldState = fsm.LastState;
        subjStateChange.OnNext(change);
    }
        
    public IObservable<StateChange> StateChangeAsObservable()
    {
        return subjStateChange;
    }

    private void Undefined_Enter()
    {
    }

    /// <summary>
    /// Sets up the win flag and progress, then enters Run immediately, so Run follows in the same
    /// call.
    /// </summary>
    private void Start_Enter()
    {
        IsWon = false;
        progressControl.Init();
        fsm.ChangeState(State.Run);
    }

    private void Run_Enter()
    {
        Debug.Log("[GPC] Eneering run state...");
    }

    private void Finish_Enter()
    {
        Debug.Log($"[GPC] FInish... isWon:{IsWon}");
        // IsWon picks the analytics event and the sound: FinishLevel sets it true, a crash sets it
        // false.
        if (IsWon)
        {
            AppAnalytics.LevelFinish();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(levelDoneSound);
        }
        else
        {
            AppAnalytics.LevelFailed();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(levelLoseSound);
        }
    }

    private void Die_Enter()
    {
        Debug.Log("Died....");
    }

    private void OnDestroy()
    {
        bottle.OnBottleCrashed -= OnBottleCrashed;
    }

    /// <summary>
    /// A crash after the finish trigger has ended the level leaves the win as it is.
    /// </summary>
    private void OnBottleCrashed()
    {
        if (fsm.State == State.Finish)
            return;
        GameManager.Instance.SessionCrashed++;
        IsWon = false;
        fsm.ChangeState(State.Finish);
    }

    public void RunGame()
    {
        fsm.ChangeState(State.Start);
    }

    /// <summary>
    /// Presses outside Run do nothing.
    /// </summary>
    public void Backdrop_PointerDown()
    {
        if (fsm.State == State.Run)
            bottle.Kick();
    }

}
