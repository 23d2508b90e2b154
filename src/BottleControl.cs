/*
 * Drives the player bottle's physics, flip animation, landing and death, and reports its progress.
 * A state machine gates the per-frame code: nothing runs while the state is Undefined, which
 * ReviveAtPosition (called from SpawnAtPosition) ends by switching to Grounded. Kick launches the
 * bottle and fixes a jump time and a rotation target. FixedUpdate then applies custom gravity and
 * turns the body towards that target through SmartPathUpdate. OnCollisionEnter either lands the
 * bottle on an upward-facing surface or moves it to Died. Update publishes a BottleStatus each
 * frame for listeners such as progress tracking.
 */
using UnityEngine;
using UniRx;
using MonsterLove.StateMachine;

public class BottleControl : MonoBehaviour
{
    public enum State
    {
        Grounded,
        InAir,
        Died,
        Undefined
    }

    public struct BottleStatus
    {
        public float travelledDistance;
        public bool isLanded;
    }

    public delegate void BottleCrashedDelegate();



    /// <summary>
    /// Only applied while grounded; in the air FixedUpdate uses the tunable gravity field instead.
    /// </summary>
    private const float GRAVITY = 9.8f;
    [SerializeField] private Rigidbody body;
    [SerializeField] private Transform modelRoot;
    [SerializeField] private BoxCollider box;
    /// <summary>
    /// Set by Kick and cleared only by a landing collision or by ReviveAtPosition.
    /// </summary>
    private bool                                        isInAir = false;
    private bool                                        stabilizeArmed = false;
    /// <summary>
    /// Kicks since the last landing; Kick refuses once this reaches flips, and it picks the launch
    /// vector through GetVelocity.
    /// </summary>
    private int                                         jumps = 0;
    private float                                       tmpAngle;
    [SerializeField] private BottlesSettings            bottlesSettings;
    /// <summary>
    /// jumpTimer runs from 0 up to jumpHalfTime, and SmartPathUpdate turns it into rotation
    /// progress from startAngle towards startAngle + finishAngle.
    /// </summary>
    private float jumpTimer;
    private float jumpHalfTime;
    private float startAngle;
    private float finishAngle;
    /// <summary>
    /// Origin for travelledDistance, set only by SpawnAtPosition, so a revive keeps measuring from
    /// the level start.
    /// </summary>
    private float startX;
    /// <summary>
    /// Collisions within two frames of this kick frame are not treated as landings.
    /// </summary>
    private int lastKickFrame;
    /// <summary>
    /// Keeps several contacts in the same frame from counting as more than one landing.
    /// </summary>
    private int lastCollideFrame;

    private StateMachine<State> fsm;
    public event BottleCrashedDelegate OnBottleCrashed;
    public int TotalLanded { get; private set; }
    public bool IsInAir => isInAir;

    [SerializeField] public float firstKickPower = 1f;
    [SerializeField] public Vector3 firstKickVector = new Vector3(2.615f, 11.138f, 0f);
    [SerializeField] public float secondKickPower = 1f;
    [SerializeField] public Vector3 secondKickVector = new Vector3(2.615f, 11.138f, 0f);
    [SerializeField] private float torqPower = -720f;
    [SerializeField] public int flips = 2;
    [SerializeField] public float overshootTimeKoeff = 1.6f;
    [SerializeField] public float gravity = 25.082f;
    [SerializeField] public float speedKoeff = 1f;

    private Subject<BottleStatus> subjBottleStatus;
    private BottleStatus currentStatus = new BottleStatus();

    public void SetSpeedKoeff(float v) => speedKoeff = v;
    public void SetOvershootKoeff(float v) => overshootTimeKoeff = v;

    public static BottleControl Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        subjBottleStatus = new Subject<BottleStatus>();
        fsm = StateMachine<State>.Initialize(this);
        fsm.ChangeState(State.Undefined);
        GameData.Instance.OnCurrentBottleChanged += UpdateModel;
    }


    void Start()
    {
        UpdateModel();
    }


    public void ResetJumps() => jumps = 0;

    public IObservable<BottleStatus> BottleStatusAsObservable() => subjBottleStatus;

    /// <summary>
    /// travelledDistance only grows: with startX 0, moving to x 5 and then back to 3 still reports
    /// 5. isLanded mirrors isInAir at publish time.
    /// </summary>
    private void UpdateStatus()
    {
        var travelled = currentStatus.travelledDistance;
        if (transform.position.x - startX > travelled)
        {
            travelled = transform.position.x - startX;
            currentStatus.travelledDistance = travelled;
        }
        currentStatus.isLanded = !isInAir;

        this.subjBottleStatus.OnNext(currentStatus);
    }

    void Update()
    {
        if (fsm.State == State.Undefined)
            return;

        UpdateStatus();

        // Holding LeftControl slows time to 1% and releasing it restores normal speed.
        if (Input.GetKey(KeyCode.LeftControl))
            Time.timeScale = 0.01f;

        if (Input.GetKeyUp(KeyCode.LeftControl))
            Time.timeScale = 1f;

        if (fsm.State != State.Died)
        {
            if (Input.GetKeyDown(KeyCode.Space))
                Kick();
            // Dropping below y = -1 counts as a crash even with no collision.
            if (transform.position.y < -1f)
                fsm.ChangeState(State.Died);
        }
    }

    /// <summary>
    /// Listeners are notified before the body is stopped and given a random tumble of up to ±150 on
    /// each axis.
    /// </summary>
    void Died_Enter()
    {
        Debug.Log("Bottle died");
        OnBottleCrashed?.Invoke();
        body.velocity = Vector3.zero;
        var maxRandom = 150f;
        body.angularVelocity = new Vector3(UnityEngine.Random.Range(-maxRandom, maxRandom), 
                                           UnityEngine.Random.Range(-maxRandom, maxRandom),
                                           UnityEngine.Random.Range(-maxRandom, maxRandom));
    }

    /// <summary>
    /// Maps any angle into [0, 360): -30 % 360 is -30, and the loop lifts it to 330.
    /// </summary>
    private float NormalizeAngle(float a)
    {
        a = a % 360f;
        while (a < 0) a += 360f;
        return a;
    }

    /// <summary>
    /// Unlike NormalizeAngle, this keeps the sign: -370 becomes -10.
    /// </summary>
    private float ClipAngle(float a)
    {
        a = a % 360f;
        return a;
    }

    /// <summary>
    /// Jump 1 uses the first kick settings; any other number uses the second.
    /// </summary>
    private Vector3 GetVelocity(int jumpNumber)
    {
        if (jumpNumber == 1)
            return firstKickVector * firstKickPower;
        return secondKickVector * secondKickPower;
    }


    void FixedUpdate()
    {
        if (fsm.State == State.Undefined)
            return;

        if (isInAir)
        {
            // Custom downward acceleration while airborne; vertical speed is then capped at the
            // current jump's launch vy, so nothing can push the bottle up faster than the kick
            // did.
            body.AddForce(0f, -gravity, 0f, ForceMode.Acceleration);
            var desiredVelocity = body.velocity;
            var vel = GetVelocity(jumps);
            if (desiredVelocity.y > vel.y)
            {
                Debug.LogWarning("Catched vy as " + desiredVelocity.y);
                 desiredVelocity.y = vel.y;
            }
            body.velocity = desiredVelocity;
        }
        else
            body.AddForce(0f, -GRAVITY, 0f, ForceMode.Acceleration);

        SmartPathUpdate();
    }

    /// <summary>
    /// Standard easing curves that map t in [0, 1] to [0, 1].
    /// </summary>
    private float easeInOutQuint(float t) { return t<.5f ? 16f*t*t*t*t*t : 1f+16f*(--t)*t*t*t*t; }
    private float easeInOutQuart(float t) { return t<.5f ? 8f*t*t*t*t : 1f-8f*(--t)*t*t*t; }
    private float easeOutQuart(float t) { return 1f-(--t)*t*t*t; }
    private float easeOutCubic(float t){ return (t-=1f)*t*t+1f; }

    /// <summary>
    /// Negates Unity's z euler so clockwise turns read as positive: z 30 gives -30, normalized to
    /// 330.
    /// </summary>
    private float NormBodyAngle()
    {
        return NormalizeAngle(-body.rotation.eulerAngles.z);
    }

    private void SmartPathUpdate()
    {
        if (isInAir)
        {
            // speedKoeff is forced to at least 1, so the exponent 1/speedKoeff is at most 1 and
            // rotation is front-loaded. With speedKoeff 2, a quarter of the time gives progress
            // sqrt(0.25) = 0.5.
            if (speedKoeff <= 1f)
                speedKoeff = 1f;
            var progress = Mathf.Pow(jumpTimer / jumpHalfTime, 1f/speedKoeff);
            // Progress comes from the timer before this step's increment. The timer is clamped at
            // jumpHalfTime, so the angle then holds at startAngle + finishAngle.
            var targetAngle = startAngle + Mathf.Lerp(0, finishAngle, progress);
            jumpTimer += Time.deltaTime;
            if (jumpTimer > jumpHalfTime)
                jumpTimer = jumpHalfTime;
            // The angle is negated back into Unity's z convention, matching NormBodyAngle.
            body.MoveRotation(Quaternion.Euler(0f, 0f, -targetAngle));
        }
    }

    /// <summary>
    /// While falling with negative z spin, records the first angle seen and zeroes the spin once
    /// the angle drops below that record; stabilizeArmed is re-cleared by each Kick.
    /// </summary>
    private void DefaultPathUpdate()
    {
        if (isInAir)
        {
            if (body.velocity.y < 0)
            {
                if (body.angularVelocity.z < 0)
                {
                    var a = NormBodyAngle();
                    if (!stabilizeArmed)
                    {
                        tmpAngle = a;
                        stabilizeArmed = true;
                    }
                    var predictedAngle = a + body.angularVelocity.z * Time.deltaTime;
                    if (stabilizeArmed && a < tmpAngle)
                        body.angularVelocity = Vector3.zero;
                } 
                else {

                }
            }
        }
    }


    public void Kick()
    {
        if (fsm.State == State.Died) // check die
            return;
        if (jumps >= flips)     
            return;

        body.ResetInertiaTensor();
        var velocity = GetVelocity(jumps+1);
        body.velocity = velocity;
        body.maxAngularVelocity = torqPower * Mathf.Deg2Rad;

        // Time to the apex, |vy / gravity|, scaled by the overshoot factor: 11.138 / 25.082 ≈
        // 0.444 s, times 1.6 ≈ 0.71 s.
        jumpHalfTime = Mathf.Abs(velocity.y / gravity) * overshootTimeKoeff;
        jumpTimer = 0f;
        startAngle = NormBodyAngle();
        // The turn needed to come back upright. Standing at 0 gives 360, one flip, while at 300 it
        // gives 60, which is under 90, so a full extra turn makes it 420. A kick while already
        // airborne also gets the extra 360.
        finishAngle = 360f - NormBodyAngle();
        if (finishAngle < 90f || isInAir)
            finishAngle += 360f;

        jumps++;
        isInAir = true;
        stabilizeArmed = false;
        currentStatus.isLanded = false;
        // Lets OnCollisionEnter ignore contacts left over from the surface just kicked off.
        lastKickFrame = Time.frameCount;

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("bottle_jump");
    }

    private void OnCollisionEnter(Collision c)
    {
        // Hitting the Ground layer kills the bottle, but the code below still runs. While in Died,
        // a landing then adds a random tumble instead of staying still.
        if (c.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            HapticFeedback.DoHaptic(HapticFeedback.HapticForce.Heavy);
            fsm.ChangeState(State.Died);
        }
        

        if (Mathf.Abs(lastKickFrame - Time.frameCount) <= 2)
            return;

        var normal = c.contacts[0].normal;
        // The contact normal's angle in degrees: a flat floor normal (0, 1) gives 90. Only normals
        // between 15 and 165, which point upward, count as landings.
        float normalAngle = Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg;
        if (normalAngle > 15f && normalAngle < 165f)
        {
            if (lastCollideFrame != Time.frameCount)
            {
                HapticFeedback.DoHaptic(HapticFeedback.HapticForce.Medium);
                var v = body.velocity;
                v.x = 0;
                body.ResetInertiaTensor();
                body.inertiaTensorRotation = Quaternion.identity;
                body.velocity = v;
                body.angularVelocity = Vector3.zero;
                // Landing zeroes horizontal and angular speed, re-enables the full set of kicks
                // and counts towards TotalLanded, which GameManager checks for revives.
                jumps = 0;
                isInAir = false;
                currentStatus.isLanded = true;
                TotalLanded++;
                if (fsm.State == State.Died)
                {
                    var maxRandomHard = 4f;
                    var maxRandomSoft = 9f;
                    // Random spin whose magnitudes lie between 4 and 9, negative on x and z and
                    // positive on y.
                    body.angularVelocity = new Vector3(UnityEngine.Random.Range(-maxRandomHard, -maxRandomSoft),
                                                       UnityEngine.Random.Range( maxRandomHard, maxRandomSoft),
                                                       UnityEngine.Random.Range(-maxRandomHard, -maxRandomSoft));
                }
                lastCollideFrame = Time.frameCount;
            }
            // touched the ground
        }
        else
        {
            // wall hitted
        }
    }

    public void SpawnAtPosition(Vector3 worldPos)
    {
        // Resets the distance origin, then does everything a revive does.
        startX = worldPos.x;
        ReviveAtPosition(worldPos);
    }

    public void ReviveAtPosition(Vector3 worldPos)
    {
        transform.parent = null;
        // Lifts the spawn point by half the collider height, so the bottom rests on it: a box 2
        // high is raised by 1.
        var offset = Vector3.up * box.size.y * 0.5f;
        var finalPosition = worldPos + offset;
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector2.zero;
        body.ResetInertiaTensor();
        body.position = finalPosition;
        body.rotation = Quaternion.identity;
        transform.position = finalPosition;
        jumps = 0;
        TotalLanded = 0;
        isInAir = false;
        // Leaving Undefined enables Update and FixedUpdate.
        fsm.ChangeState(State.Grounded);

        // travelledDistance is zeroed and then recomputed from the current x against the kept
        // startX, so after a revive progress resumes from the checkpoint.
        currentStatus.travelledDistance = 0f;
        UpdateStatus();
    }

    public void UpdateModel()
    {
        // Replaces every child of modelRoot with the prefab for the selected bottle. If no
        // settings are found, the current model stays.
        var settings = bottlesSettings.GetBottleData(GameData.Instance.CurrentBottle);
        if (settings != null)
        {
            foreach (Transform t in modelRoot)
                Destroy(t.gameObject);
            Instantiate(settings.bottlePrefab, modelRoot);
        }
    }

}
