/*
 * Flies one airplane, either the touch-steered player or a bot, by turning per-frame steering
 * deltas into local rotations and a local translation. Each Update first produces a pair of touch
 * positions: from the mouse or touch for the player, or from timed random manoeuvres and target
 * following for a bot. CalculateRotation then turns the difference between the current and
 * previous position into bank, pitch and yaw, moves the crosshair, and calls
 * CalculateDirectionOfVelocity to move the plane. When nothing is steering, Update eases the plane
 * back to level, and when flagged out of airspace it turns it toward the map centre. Callers drive
 * collisions, ring boosts, death, respawn and game over through the internal On... methods and
 * flags.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

/// <summary>
/// Euler X acts as bank, with positive values toward MAX_ROTATION_LEFT, and Euler Z acts as pitch.
/// The plane flies along its local +X axis, because forward speed goes into the X component of the
/// translation.
/// </summary>
public class Control : MonoBehaviour
{

   
    /// <summary>
    /// SmoothDamp velocity state for the return to level in Update. It must persist between frames,
    /// so it is a field.
    /// </summary>
    private Vector3 velocityRef = Vector3.zero;
    /// <summary>
    /// Resting crosshair position in anchored UI units. Start copies it into currentPosition, and
    /// Update eases the crosshair back to it when the player stops steering.
    /// </summary>
    private Vector2 crossHairDefault = new Vector2(0, 75.0f);
    private Vector2 crossHairVelocityRef = Vector2.zero;

    //Expected VIewport
    private const float VIEWPORT_WIDTH = 720.0f;
    private const float VIEWPORT_HEIGHT = 1280.0f;

    //CurrentScaleFactors
    private float SCALE_FACTOR_WIDTH;
    /// <summary>
    /// Set in Start, for the player only, as reference size over screen size. On a 1080-pixel-wide
    /// screen the width factor is 0.667, so a touch at x = 540 becomes 360, and the drag thresholds
    /// behave alike on every screen.
    /// </summary>
    private float SCALE_FACTOR_HEIGHT;

    //Rotation Limits
    private const float MAX_ROTATION_LEFT = 55;
    /// <summary>
    /// Pitch on Z is hard-clamped to the DOWN/UP pair in CalculateRotation. Bank on X is limited
    /// only by the shrinking remaining-room rate and the check that follows it.
    /// </summary>
    private const float MAX_ROTATION_RIGHT = -55;
    private const float MAX_ROTATION_DOWN = 25;
    private const float MAX_ROTATION_UP = -25;

    //Crosshair Limits
    private const float MAX_CROSSHAIR_LEFT = -150.0f;
    /// <summary>
    /// CalculateRotation also clamps the scaled horizontal drag to this pair. ProcessBot uses
    /// MAX_CROSSHAIR_RIGHT as its touch speed per second.
    /// </summary>
    private const float MAX_CROSSHAIR_RIGHT = 150.0f;
    private const float MAX_CROSSHAIR_TOP = 200.0f;
    private const float MAX_CROSSHAIR_BELOW = -65.0f;

    //Speed forwards
    private const int DEFAULT_VELOCITY_FORWARDS = 11;
    /// <summary>
    /// The boost holds top speed for RING_BOOST_TIME seconds and then eases back over another
    /// RING_BOOST_TIME seconds.
    /// </summary>
    internal const float RING_BOOST_TIME = 1;
    internal const float RING_BOOST_INCREASE_TIME = 0;
    internal const float RING_BOOST_DECREASE_TIME = .5f;
    private const int RING_VELOCITY_FORWARDS = 33;
    /// <summary>
    /// Static, so one value is shared by every instance. The player's Start overwrites it from the
    /// saved speed level, and each bot copies whatever value it holds when that bot's own Start
    /// runs.
    /// </summary>
    internal static float VELOCITY_FORWARDS = DEFAULT_VELOCITY_FORWARDS;

    //Land Limits
    private float GROUND_LIMIT;
    /// <summary>
    /// Set per map in Start. Height is clamped to these bounds while a ground or roof contact flag
    /// is set.
    /// </summary>
    private float ROOF_LIMIT;
    private const float RAMP_GROUND_LIMIT = 11.5f;
    private const float RAMP_ROOF_LIMIT = 22;

    //Controllable
    internal bool currentControllable = true;

    //Trail Renderers
    public int TrailCount;
    /// <summary>
    /// Normal trails, whose alpha follows the bank angle. For the player, the boost trails replace
    /// them while a ring boost lasts.
    /// </summary>
    private TrailRenderer[] mTrailRenderers;
    private TrailRenderer[] mRingBoostTrailRenderers;

    //References
    public RectTransform CrosshairTransform;
    public CameraShakeSimple cameraShake;
    public GameManager TheGameManager;

    //Ring Boost Color
    public Color RingBoostColor;

    //Audio Source
    private AudioSource mAudioSource;
    public AudioClip PropellerSound;
    public AudioClip NormalSound;
    public AudioClip HitBuildingSound;
    public AudioClip RingSound;
    public AudioClip DodgeSound;
    private GameObject confettiSystem;

    //Bullet Pool
    public BulletPool TheBulletPool;

    //Barrel Roll
    private bool readyToBarrelRoll = true;

    //Bot or Player
    public bool IsPlayer;

    //Components
    private Animator mAnimator;
    private Airplane mAirplane;
    private TargetArea mTargetArea;
    private ShootArea mShootArea;
    private Aim mAim;
    private Collider mCollider;

    //First Vars
    private bool firstCalculate = true;
    /// <summary>
    /// Lets a press that is already held on the first processed frame start steering, since
    /// GetMouseButtonDown would not fire for it.
    /// </summary>
    private bool firstTouch = true;

    //Input Variables
    private Vector2 touchStartPosition;
    /// <summary>
    /// Steering uses the difference between current and last touch each frame, not the absolute
    /// position. Equal values mean no new bank or pitch.
    /// </summary>
    private Vector2 currentTouchPosition;
    private Vector2 lastTouchPosition;
    /// <summary>
    /// Crosshair goal in anchored units. CalculateCrosshairPosition accumulates it, and it is
    /// resynced to the actual crosshair while leveling.
    /// </summary>
    private Vector2 currentPosition;

    private Transform mTransform;

    private float currentVelocityForwards;

    /// <summary>
    /// Local-space velocity, rebuilt each frame in CalculateDirectionOfVelocity.
    /// </summary>
    private Vector3 lastVelocity;

    private bool currentRingBoost;
    /// <summary>
    /// ringBoostTimer counts time spent at top speed. ringBoostLerpTimer is the 0 to 1 parameter of
    /// the slowdown.
    /// </summary>
    private float ringBoostTimer;
    private float ringBoostLerpTimer;

    //Currently Controlled
    internal bool currentControlled;

    //DiedRecently
    private bool diedRecently;
    /// <summary>
    /// The player's collider is off after death. Update re-enables it 7 seconds after
    /// OnAirplaneRespawned sets diedRecently.
    /// </summary>
    private float recentlyDiedTimer;

    //Building Ahead and Control
    public bool buildingAhead;

    //Bot pseudo random control
    private bool currentLeft;
    /// <summary>
    /// A bot manoeuvre lasts totalTimeDirection seconds. The total percentages are goals as
    /// fractions of the rotation limits, and the current ones are measured each frame.
    /// </summary>
    private bool currentDown;
    private float totalPercentageLeft;
    private float currentPercentageLeft;
    private float totalPercentageDown;
    private float currentPercentageDown;
    private float totalTimeDirection;
    internal float currentTimeDirection;

    //Focused target
    internal bool targetFocused;
    /// <summary>
    /// The target in this plane's local space. ProcessBot reads it only while targetFocused is
    /// true.
    /// </summary>
    private Vector3 targetPosition;

    //Hit Ground
    internal bool currentHitGround;
    internal bool currentHitRoof;
    internal bool currentHitRampGround1;
    internal bool currentHitRampGround2;
    /// <summary>
    /// Its transform defines the local space used to keep the plane at or above local Y -0.4 while
    /// a ramp ground flag is set.
    /// </summary>
    internal Collider rampGroundCollider;
    internal bool currentHitRampRoof;

    /// <summary>
    /// SmoothDamp state shared by the ground and roof pitch damping.
    /// </summary>
    float groundVelocityRef;

    //Airspace
    internal bool currentOutOfAirspace;
    /// <summary>
    /// While currentOutOfAirspace is set, Update lerps the rotation toward the map centre with
    /// airspaceTimer as the parameter, and hands control back once the timer reaches 1.
    /// </summary>
    internal float airspaceTimer;
    private Vector3 middlePosition;
    /// <summary>
    /// Heading toward middlePosition, which is the world origin at the plane's own height, so the
    /// target heading has no pitch.
    /// </summary>
    private Vector3 lookRot;

    private void Awake() {
        // Caches the transform before Start, which uses mTransform along with every per-frame
        // method.
        mTransform = transform;
    }

    // Start is called before the first frame update
    void Start() {
        mAirplane = GetComponent<Airplane>();
        mAudioSource = GetComponent<AudioSource>();
        // Trails stay disabled for the first half second, until ActivateTrails runs.
        Invoke("ActivateTrails", 0.5f);
        
        currentPosition = crossHairDefault;    //Center crosshair
        GROUND_LIMIT = TheGameManager.CurrentMapType == GameManager.MapType.CASTLE ? 0.75f : TheGameManager.CurrentMapType == GameManager.MapType.KIDSROOM ? 13.5f : 4f;
        ROOF_LIMIT = TheGameManager.CurrentMapType == GameManager.MapType.CASTLE ? 60f : TheGameManager.CurrentMapType == GameManager.MapType.KIDSROOM ? 86f : 41.5f;
        if (IsPlayer) {
            // Each saved speed level above 1 adds 2 percent of the default. Level 1 keeps 11, and
            // level 6 gives 11 + 0.10 * 11 = 12.1.
            VELOCITY_FORWARDS = DEFAULT_VELOCITY_FORWARDS + (PlayerPrefs.GetInt("SpeedLvl", 1) * .02f - .02f) * DEFAULT_VELOCITY_FORWARDS;
            currentVelocityForwards = VELOCITY_FORWARDS;
            SCALE_FACTOR_WIDTH = VIEWPORT_WIDTH / Screen.width;
            SCALE_FACTOR_HEIGHT = VIEWPORT_HEIGHT / Screen.height;
            mAirplane.enabled = true;
            mAnimator = GetComponent<Animator>();
            mAnimator.Rebind();

            int planeType = PlayerPrefs.GetInt("Active_Plane", 0);

            Transform visual = this.mTransform.GetChild(0);

            // Plane indices 8 to 11 carry a second trail pair. The boost array always matches the
            // normal array's length, and the swaps in Update and OnRingCollected iterate both.
            if (planeType >= 8 && planeType <= 11) {    //2 Trails on each side
                mTrailRenderers = new TrailRenderer[4];
                mTrailRenderers[0] = visual.Find("Trail_Left").GetComponent<TrailRenderer>();
                mTrailRenderers[1] = visual.Find("Trail_Right").GetComponent<TrailRenderer>();
                mTrailRenderers[2] = visual.Find("Trail_Left_1").GetComponent<TrailRenderer>();
                mTrailRenderers[3] = visual.Find("Trail_Right_1").GetComponent<TrailRenderer>();


                mRingBoostTrailRenderers = new TrailRenderer[4];
                mRingBoostTrailRenderers[0] = visual.Find("Trail_Left_Boost").GetComponent<TrailRenderer>();
                mRingBoostTrailRenderers[1] = visual.Find("Trail_Right_Boost").GetComponent<TrailRenderer>();
                mRingBoostTrailRenderers[2] = visual.Find("Trail_Left_Boost_1").GetComponent<TrailRenderer>();
                mRingBoostTrailRenderers[3] = visual.Find("Trail_Right_Boost_1").GetComponent<TrailRenderer>();
            } else {
                mTrailRenderers = new TrailRenderer[2];
                mTrailRenderers[0] = visual.Find("Trail_Left").GetComponent<TrailRenderer>();
                mTrailRenderers[1] = visual.Find("Trail_Right").GetComponent<TrailRenderer>();

                 mRingBoostTrailRenderers = new TrailRenderer[2];
                mRingBoostTrailRenderers[0] = visual.Find("Trail_Left_Boost").GetComponent<TrailRenderer>();
                mRingBoostTrailRenderers[1] = visual.Find("Trail_Right_Boost").GetComponent<TrailRenderer>();
            }


            // Saved indices below 3 get the propeller clip.
            if (planeType < 3) {
                mAudioSource.clip = PropellerSound;
            } else {
                mAudioSource.clip = NormalSound;
            }

            confettiSystem = mTransform.Find("Confetti").gameObject;
            mAim = GetComponent<Aim>();
            // Disabled on death and re-enabled after the post-respawn delay.
            mCollider = visual.GetComponentInChildren<Collider>();
        } else {
            currentVelocityForwards = VELOCITY_FORWARDS;
            mTrailRenderers = new TrailRenderer[TrailCount];
            mTrailRenderers[0] = mTransform.Find("Trail_Left").GetComponent<TrailRenderer>();
            mTrailRenderers[1] = mTransform.Find("Trail_Right").GetComponent<TrailRenderer>();
            if (TrailCount > 2) {
                mTrailRenderers[2] = mTransform.Find("Trail_Left (1)").GetComponent<TrailRenderer>();
                mTrailRenderers[3] = mTransform.Find("Trail_Right (1)").GetComponent<TrailRenderer>();
            }
            // Bots start as controlled, so they are not leveled before their first manoeuvre.
            currentControlled = true;
            mTargetArea = GetComponentInChildren<TargetArea>();
            mShootArea = GetComponentInChildren<ShootArea>();
        }
        // Only the player assigns a clip here, so a bot plays whatever clip its AudioSource
        // already holds.
        mAudioSource.Play();
    }

    /// <summary>
    /// CalculateRotation runs every frame, even when uncontrollable. After death, zeroed touches
    /// give no drag and zero speed stops all translation.
    /// </summary>
    private void Update() {
        if (currentControllable) {
            if (IsPlayer) {
                ProcessInput();
            } else {
                ProcessBot();
            }
        }
        CalculateRotation();
        // With nobody steering, X and Z are eased toward 0 over about 0.3 s while the heading is
        // kept. This is skipped when the rotation is already exactly zero.
        if (!currentControlled && !currentOutOfAirspace && mTransform.rotation.eulerAngles != Vector3.zero) {
            Vector3 newEuler = mTransform.rotation.eulerAngles;

            // The Transform.eulerAngles property encapsulates a conversion between
            // Quaternion and Vector3 angle representations, and always returns positive values - 350 instead of -10
            // to avoid this we just need to ensure that our input is between -180 and 180
            newEuler.x = newEuler.x > 180 ? newEuler.x - 360 : newEuler.x;
            newEuler.y = newEuler.y > 180 ? newEuler.y - 360 : newEuler.y;
            newEuler.z = newEuler.z > 180 ? newEuler.z - 360 : newEuler.z;
            mTransform.rotation = Quaternion.Euler(Vector3.SmoothDamp(newEuler, new Vector3(0, newEuler.y, 0), ref velocityRef, .3f));
            if (IsPlayer) {
                // Resyncs the goal to the actual crosshair, so the next drag starts from where the
                // crosshair is rather than from a stale goal.
                currentPosition = CrosshairTransform.anchoredPosition;
                CrosshairTransform.anchoredPosition = Vector2.SmoothDamp(currentPosition, crossHairDefault, ref crossHairVelocityRef, .2f);
            }
        } else if (currentOutOfAirspace) {
            Vector3 newEuler = mTransform.rotation.eulerAngles;
            if (firstCalculate) {
                middlePosition = new Vector3(0,mTransform.position.y,0);
                lookRot = Quaternion.LookRotation(middlePosition - mTransform.position).eulerAngles;
                // LookRotation points local +Z at the centre, but the plane flies along local +X,
                // so 90 degrees less yaw puts +X on the centre.
                lookRot.y -= 90;
                firstCalculate = false;
            }
            // The parameter grows by deltaTime and the lerp restarts from the current rotation
            // each frame. The turn therefore completes once a second of time has accumulated.
            mTransform.rotation = Quaternion.Lerp(Quaternion.Euler(newEuler), Quaternion.Euler(lookRot), airspaceTimer += Time.deltaTime);

            // Re-arming firstCalculate makes a later exit from the airspace recompute the heading.
            if (airspaceTimer >= 1) {
                currentControllable = true;
                currentOutOfAirspace = false;
                firstCalculate = true;
            }
        }
        
        if (currentRingBoost) {
            // Setting the lerp timer to 1 makes the parameter exceed 1, so speed jumps from, say,
            // 11 straight to 33 in one frame. Once ringBoostTimer is positive, the slowdown below,
            // whose speed is under 33, cannot re-enter this branch.
            if (currentVelocityForwards < RING_VELOCITY_FORWARDS && ringBoostTimer <= 0) { //Accelerating
                ringBoostLerpTimer = RING_BOOST_TIME;
                currentVelocityForwards = Mathf.Lerp(VELOCITY_FORWARDS, RING_VELOCITY_FORWARDS, ringBoostLerpTimer += Time.deltaTime);
                if (ringBoostLerpTimer >= RING_BOOST_TIME) {
                    ringBoostLerpTimer = 0;
                }
            } else { //Decelerating
                // After a second at top speed, speed lerps back over another second. At parameter
                // 0.5 with base 11 it is 22. At parameter 1 the boost ends and the player's normal
                // trails return.
                ringBoostTimer += Time.deltaTime;
                if(ringBoostTimer >= RING_BOOST_TIME) {
                    currentVelocityForwards = Mathf.Lerp(RING_VELOCITY_FORWARDS, VELOCITY_FORWARDS, ringBoostLerpTimer += Time.deltaTime);
                    if(ringBoostLerpTimer >= RING_BOOST_TIME) {
                        currentRingBoost = false;
                        if (IsPlayer) {
                            foreach (TrailRenderer trail in mRingBoostTrailRenderers) {
                                trail.emitting = false;
                            }
                            foreach (TrailRenderer trail in mTrailRenderers) {
                                trail.emitting = true;
                            }
                        }
                    }
                }
            }
        }

        if (IsPlayer && diedRecently) {
            recentlyDiedTimer += Time.deltaTime;
            if (recentlyDiedTimer >= 7) {
                mCollider.enabled = true;
                diedRecently = false;
            }
        }
    }

    /// <summary>
    /// Converts the mouse or single touch into current and last positions in reference units.
    /// CalculateRotation reads their difference in the same frame.
    /// </summary>
    private void ProcessInput() {
        // A new press, or a press already held on the first frame, starts a drag with start, last
        // and current all equal, so that frame produces no rotation jump.
        if ((!currentControlled && Input.GetMouseButtonDown(0)) || (firstTouch && Input.GetMouseButton(0))) {
            touchStartPosition = Input.mousePosition;
            touchStartPosition.x *= SCALE_FACTOR_WIDTH;
            touchStartPosition.y *= SCALE_FACTOR_HEIGHT;

            lastTouchPosition = touchStartPosition;
            currentTouchPosition = touchStartPosition;

            currentControlled = true;
            firstTouch = false;
        } else if (currentControlled && Input.GetMouseButton(0)) {
            lastTouchPosition = currentTouchPosition;
            currentTouchPosition = Input.mousePosition;
            currentTouchPosition.x *= SCALE_FACTOR_WIDTH;
            currentTouchPosition.y *= SCALE_FACTOR_HEIGHT;

            //Roll
            if (Mathf.Abs(lastTouchPosition.x - currentTouchPosition.x) > 30 && readyToBarrelRoll) {
                if (lastTouchPosition.x < currentTouchPosition.x) {
                    mAnimator.SetTrigger("RollRight");
                } else {
                    mAnimator.SetTrigger("RollLeft");
                }
                readyToBarrelRoll = false;
                TheGameManager.OnBarrelRoll();
                mAudioSource.PlayOneShot(DodgeSound, .8f);
            }
        } else if (currentControlled && !Input.GetMouseButtonUp(0)) {
            lastTouchPosition = currentTouchPosition;
            currentControlled = false;
        }
    }

    /// <summary>
    /// Scales bank and pitch change by how much room is left to each limit and turns bank into
    /// heading change. It then clamps pitch, eases pitch off ground and roof, recolours the trails,
    /// moves the plane and clamps its height.
    /// </summary>
    private void CalculateRotation() {
        float currentRotationX = mTransform.rotation.eulerAngles.x;
        currentRotationX = currentRotationX > 180 ? currentRotationX - 360 : currentRotationX;
        // Dragging up the screen, toward a greater y, sets goingDown.
        bool goingLeft = currentTouchPosition.x < lastTouchPosition.x;
        float currentRotationZ = mTransform.rotation.eulerAngles.z;
        currentRotationZ = currentRotationZ > 180 ? currentRotationZ - 360 : currentRotationZ;
        bool goingDown = currentTouchPosition.y > lastTouchPosition.y;

        // A 20-unit drag gives 80, and a 50-unit drag is capped at 150.
        float intensityX = currentTouchPosition.x - lastTouchPosition.x;
        intensityX *= 4;
        if (intensityX > MAX_CROSSHAIR_RIGHT) {
            intensityX = MAX_CROSSHAIR_RIGHT;
        } else if (intensityX < MAX_CROSSHAIR_LEFT) {
            intensityX = MAX_CROSSHAIR_LEFT;
        }

        // A 10-unit upward drag gives -50.
        float intensityY = currentTouchPosition.y - lastTouchPosition.y;
        intensityY *= 5;
        intensityY *= -1;
        if (intensityY > 125) {
            intensityY = 125;
        } else if (intensityY < -125) {
            intensityY = -125;
        }


        // Both sub-cases reduce to 55 - x when going left and 55 + x otherwise. For example, bank
        // 20 going left leaves 35.
        float possibleRotation = goingLeft ? (currentRotationX >= 0 ? MAX_ROTATION_LEFT - currentRotationX : MAX_ROTATION_LEFT + Mathf.Abs(currentRotationX))
            : currentRotationX < 0 ? Mathf.Abs(MAX_ROTATION_RIGHT) - Mathf.Abs(currentRotationX) : Mathf.Abs(currentRotationX) + Mathf.Abs(MAX_ROTATION_RIGHT);

        if (!goingLeft && possibleRotation < 0) {
            possibleRotation += 360;
        }

        // Likewise 25 - z toward MAX_ROTATION_DOWN and 25 + z otherwise.
        float possibleRotationZ = goingDown ? (currentRotationZ >= 0 ? MAX_ROTATION_DOWN - currentRotationZ : MAX_ROTATION_DOWN + Mathf.Abs(currentRotationZ))
            : currentRotationZ < 0 ? Mathf.Abs(MAX_ROTATION_UP) - Mathf.Abs(currentRotationZ) : Mathf.Abs(currentRotationZ) + Mathf.Abs(MAX_ROTATION_UP);

        if (!goingDown && possibleRotationZ < 0) {
            possibleRotationZ += 360;
        }

        // The rate scales with both the remaining room and the drag. Room 35 and drag 80 give
        // 280 degrees per second before deltaTime.
        float rotationAmount = (possibleRotation / 10) * intensityX;
        if (goingLeft && (currentRotationX + rotationAmount > MAX_ROTATION_LEFT)) {
            rotationAmount = MAX_ROTATION_LEFT - currentRotationX;
        }

        float rotationAmountZ = (possibleRotationZ / 10) * intensityY;
        if (goingDown && (currentRotationZ + rotationAmountZ > MAX_ROTATION_DOWN)) {
            rotationAmountZ = MAX_ROTATION_DOWN - currentRotationZ;
        }
        // Rotate works in local space and the amounts are negated. A leftward drag, with negative
        // intensity, therefore raises X, and a downward drag lowers Z. Room 75 with drag 80
        // rightward gives -600 degrees per second, or 10 per frame at 60 fps.
        mTransform.Rotate(rotationAmount * -1 * Time.deltaTime, 0, rotationAmountZ * -1 * Time.deltaTime);
        Vector3 currentRotation = mTransform.rotation.eulerAngles;
        currentRotation.x = currentRotation.x > 180 ? currentRotation.x - 360 : currentRotation.x;

        // Bank steers the heading, measured before this frame's rotation. A bank of 30 turns the
        // yaw by -30 degrees per second.
        currentRotation.y += currentRotationX * -1 * Time.deltaTime;

        currentRotation.z = currentRotation.z > 180 ? currentRotation.z - 360 : currentRotation.z;
        if (currentRotation.z < MAX_ROTATION_UP) {
            currentRotation.z = MAX_ROTATION_UP;
        } else if (currentRotation.z > MAX_ROTATION_DOWN) {
            currentRotation.z = MAX_ROTATION_DOWN;
        }

        // Negative pitch moves the plane down (see CalculateDirectionOfVelocity), so ground
        // contact eases it to 0. Roof contact does the same for positive pitch.
        if ((currentHitGround || currentHitRampGround1 || currentHitRampGround2) && currentRotation.z < 0) {
            currentRotation.z = Mathf.SmoothDamp(currentRotation.z, 0, ref groundVelocityRef, 0.3f);
        } else if ((currentHitRoof || currentHitRampRoof) && currentRotation.z > 0) {
            currentRotation.z = Mathf.SmoothDamp(currentRotation.z, 0, ref groundVelocityRef, 0.3f);
        }

        mTransform.rotation = Quaternion.Euler(currentRotation);
        if (IsPlayer) {
            // The vertical flag passed on is the inverse of goingDown.
            CalculateCrosshairPosition(goingLeft, !goingDown, intensityX, intensityY);
        }

        // Alpha is 0 when level, 0.5 at a bank of 27.5 and 1 at 55. This is skipped during a
        // boost, when the boost trails emit.
        if (!currentRingBoost) {
            Color currentColor = Color.white;
            currentColor.a = Mathf.Abs(currentRotation.x) / MAX_ROTATION_LEFT; //If its going up then does not need to change alpha
            foreach (TrailRenderer trail in mTrailRenderers) {
                trail.startColor = currentColor;
                trail.endColor = currentColor;
            }
        }

        CalculateDirectionOfVelocity(currentRotation);

        // Either contact flag clamps height to both map bounds.
        if (currentHitGround || currentHitRoof) {   //Ensure that its grounded
            Vector3 planePosition = mTransform.position;
            if (planePosition.y < GROUND_LIMIT) {
                planePosition.y = GROUND_LIMIT;
            }
            if (planePosition.y > ROOF_LIMIT) {
                planePosition.y = ROOF_LIMIT;
            }
            mTransform.position = planePosition;
        }

        if (currentHitRampGround1 || currentHitRampGround2) {
            // The ramp's local space follows its slope, so clamping local Y keeps the plane above
            // the inclined surface.
            Vector3 adjustedPosition = rampGroundCollider.transform.InverseTransformPoint(mTransform.position);
            if (adjustedPosition.y < -.4f) {
                adjustedPosition.y = -.4f;
            }
            mTransform.position = rampGroundCollider.transform.TransformPoint(adjustedPosition);
        }
    }
    /// <summary>
    /// Moves the crosshair goal by the drag intensity times the distance to the bound it is heading
    /// for, so movement slows near the edges.
    /// </summary>
    private void CalculateCrosshairPosition(bool moveLeft, bool moveDown, float intensityX, float intensityY) {
        float currentCrosshairXPosition = CrosshairTransform.anchoredPosition.x;
        float currentCrosshairYPosition = CrosshairTransform.anchoredPosition.y;
        // roomX reduces to 150 + x moving left and 150 - x moving right. roomY reduces to y + 65
        // moving down and 200 - y otherwise.
        float roomX = moveLeft ? (currentCrosshairXPosition > 0 ? currentCrosshairXPosition + Mathf.Abs(MAX_CROSSHAIR_LEFT) : Mathf.Abs(MAX_CROSSHAIR_LEFT) - Mathf.Abs(currentCrosshairXPosition))
            : currentCrosshairXPosition > 0 ? MAX_CROSSHAIR_RIGHT - currentCrosshairXPosition : Mathf.Abs(currentCrosshairXPosition) + MAX_CROSSHAIR_RIGHT;
        float roomY = moveDown ? (currentCrosshairYPosition > 0 ? currentCrosshairYPosition + Mathf.Abs(MAX_CROSSHAIR_BELOW) : Mathf.Abs(MAX_CROSSHAIR_BELOW) - Mathf.Abs(currentCrosshairYPosition))
            : currentCrosshairYPosition > 0 ? MAX_CROSSHAIR_TOP - currentCrosshairYPosition : Mathf.Abs(currentCrosshairYPosition) + MAX_CROSSHAIR_TOP;
        // From the centre, intensity 80 to the right gives 150 * 80 / 16 = 750 units per second,
        // or 12.5 per frame at 60 fps.
        float amountToMoveX = (roomX * intensityX) * (Time.deltaTime / 16);
        float amountToMoveY = (roomY * intensityY) * (Time.deltaTime / 14);
        currentPosition.x += amountToMoveX;
        currentPosition.y += amountToMoveY * -1;
        // While aim assistance is active, the goal still accumulates but the crosshair is not
        // moved here.
        if (!mAim.targetAssistanceActive) {
            CrosshairTransform.anchoredPosition = Vector2.SmoothDamp(CrosshairTransform.anchoredPosition, currentPosition, ref crossHairVelocityRef, .1f);
        }
    }

    /// <summary>
    /// Forward speed goes on local X, a vertical part comes from pitch and a sideways part from
    /// bank, and the plane is then translated in local space.
    /// </summary>
    private void CalculateDirectionOfVelocity(Vector3 currentRotation) {
        lastVelocity = new Vector3(currentVelocityForwards, 0, 0);
        // z = -25 gives 1 and z = 25 gives -1. After the -3 factor these become -3 (down) and 3
        // (up) at base speed.
        lastVelocity.y = currentRotation.z < 0 ? Mathf.Abs(currentRotation.z) / MAX_ROTATION_DOWN : currentRotation.z / MAX_ROTATION_UP;

        // x = 55 gives -1 and x = -55 gives 1, which the -3.5 factor turns into 3.5 and -3.5
        // sideways.
        lastVelocity.z = currentRotation.x < 0 ? Mathf.Abs(currentRotation.x) / Mathf.Abs(MAX_ROTATION_RIGHT) : (currentRotation.x) / MAX_ROTATION_LEFT * -1;

        // The speed ratio triples these at full ring boost (33 over 11), and zeroes them at speed
        // 0 after death or game over.
        lastVelocity.y *= -3 * (currentVelocityForwards / VELOCITY_FORWARDS);
        lastVelocity.z *= -3.5f * (currentVelocityForwards / VELOCITY_FORWARDS);
        // Full bank at base speed has a sideways part of 3.5, which adds 4.2 upward.
        float extraUpVelocity = lastVelocity.z < 0 ? -lastVelocity.z : lastVelocity.z;
        lastVelocity.y += extraUpVelocity * 1.2f; //Adding extra Up force so the plane dont stop sudden like "breaking"
        mTransform.Translate(lastVelocity * Time.deltaTime);
    }



    /// <summary>
    /// Produces touch positions that CalculateRotation treats like a player's drag.
    /// </summary>
    private void ProcessBot() {
        // lastTouchPosition is left unchanged here, so the delta follows the target's negated
        // local z and its local y, both passed through NormalizeRotation.
        if(targetFocused && !buildingAhead) {
            currentTouchPosition.x = NormalizeRotation(targetPosition.z) * -1;
            currentTouchPosition.y = NormalizeRotation(targetPosition.y);
            return;
        }
        // One time in ten, the bot idles uncontrolled for 0.5 to 1 s so that Update levels it.
        // Otherwise it picks a random side and banks to 0.2 to 1.0 of the limit while pitching
        // down, for 0.75 to 1.5 s.
        if(currentTimeDirection > totalTimeDirection) {
            if(Random.value <= 0.1f) {  //Do nothing
                totalPercentageDown = 0;
                totalPercentageLeft = 0;
                totalTimeDirection = Random.value * 0.5f + 0.5f;
                currentControlled = false;
            }else {
                currentLeft = Random.value > 0.5f;
                currentDown = true;
                totalTimeDirection = Random.value * 0.75f + 0.75f;
                totalPercentageLeft = Random.value * 0.8f + 0.2f;
                // The pitch goal falls between 0.15 and 0.5 as a fraction of MAX_ROTATION_UP.
                totalPercentageDown = (Random.value * .35f + 0.15f);
                currentControlled = true;
            }
            currentTimeDirection = 0;
            buildingAhead = false;
        } else {
            // The touch moves 150 units per second until the measured fraction reaches its goal.
            // The 0.1 offsets stop the other directions early, so a 0.5 rightward goal stops at a
            // bank of -22, which is 0.4 of 55.
            lastTouchPosition = currentTouchPosition;
            if (currentLeft) {
                currentPercentageLeft = NormalizeRotation(mTransform.rotation.eulerAngles.x) / MAX_ROTATION_LEFT;
                if (currentPercentageLeft < totalPercentageLeft) {
                    currentTouchPosition.x -= Time.deltaTime * MAX_CROSSHAIR_RIGHT;
                }
            } else {
                currentPercentageLeft = NormalizeRotation(mTransform.rotation.eulerAngles.x) / MAX_ROTATION_RIGHT + 0.1f;
                if (currentPercentageLeft < totalPercentageLeft) {
                    currentTouchPosition.x += Time.deltaTime * MAX_CROSSHAIR_RIGHT;
                }
            }
            if (currentDown) {
                // Measured against MAX_ROTATION_UP, so negative Z, which produces descent, counts
                // as progress.
                currentPercentageDown = NormalizeRotation(mTransform.rotation.eulerAngles.z) / MAX_ROTATION_UP;
                if (currentPercentageDown < totalPercentageDown) {
                    currentTouchPosition.y -= Time.deltaTime * MAX_CROSSHAIR_RIGHT;
                }
            } else {
                currentPercentageDown = NormalizeRotation(mTransform.rotation.eulerAngles.z) / MAX_ROTATION_DOWN + 0.1f;
                if (currentPercentageDown < totalPercentageDown) {
                    currentTouchPosition.y += Time.deltaTime * MAX_CROSSHAIR_RIGHT;
                }
            }
            currentTimeDirection += Time.deltaTime;
        }
    }

    /// <summary>
    /// ProcessBot uses the stored position only while targetFocused is true and buildingAhead is
    /// false.
    /// </summary>
    internal void FollowTarget(Vector3 targetPosition) {
        this.targetPosition = mTransform.InverseTransformPoint(targetPosition);
        currentControlled = true;
    }

    /// <summary>
    /// Replaces the current manoeuvre with a one-second one whose bank side depends on the
    /// building's local z. It banks to half the limit and climbs until z / 25 + 0.1 reaches 0.35,
    /// about 6.25 degrees.
    /// </summary>
    internal void BuildingAhead(Vector3 buildingPosition) {
        currentControlled = true;
        buildingAhead = true;
        currentTimeDirection = 0;
        totalTimeDirection = 1;
        if (mTransform.InverseTransformPoint(buildingPosition).z <= 0) { //Dont think it will hit a building on the front because looks the location in the perspective of the plane.
            currentLeft = true;
        } else {
            currentLeft = false;
        }
        totalPercentageLeft = 0.5f;
        currentDown = false;
        totalPercentageDown = 0.35f;
        currentPercentageLeft = 0;
        currentPercentageDown = 0;
    }

    /// <summary>
    /// Yaws the plane 90 degrees, negative when the hit point has local z &lt; 0. It spawns a
    /// pooled big explosion when mAirplane.OnHit returns 3.
    /// </summary>
    internal void OnHitBuilding(Vector3 collisionPoint) {
        if (mTransform.InverseTransformPoint(collisionPoint).z < 0) {
            mTransform.Rotate(new Vector3(0, -90, mTransform.rotation.eulerAngles.z));
        } else {
            mTransform.Rotate(new Vector3(0, 90, mTransform.rotation.eulerAngles.z));
        }
        if (mAirplane.OnHit(true, "") == 3) {
            TheBulletPool.GetNext().NeedBigExplosion(mTransform.position);
        }   
        if (IsPlayer) {
            mAudioSource.PlayOneShot(HitBuildingSound, 0.5f);
            mAnimator.SetTrigger("Shake");
            GameManager.DoHaptic(HapticTypes.MediumImpact);
            cameraShake.Shake(.055f, .8f, 0f);
        }
    }

    /// <summary>
    /// Zeroed touches leave no delta, and clearing currentControlled lets Update level the bot
    /// until its next manoeuvre.
    /// </summary>
    internal void OnLostTarget() {
        targetFocused = false;
        lastTouchPosition = Vector2.zero;
        currentTouchPosition = Vector2.zero;
        currentControlled = false;
    }

    /// <summary>
    /// Resetting both timers restarts the boost even mid-boost. The next Update sets speed to 33.
    /// </summary>
    internal void OnRingCollected() {
        currentRingBoost = true;
        ringBoostTimer = 0;
        ringBoostLerpTimer = 0;
        if (IsPlayer) {
            foreach (TrailRenderer trail in mRingBoostTrailRenderers) {
                trail.emitting = true;
            }
            foreach (TrailRenderer trail in mTrailRenderers) {
                trail.emitting = false;
            }
            confettiSystem.SetActive(false);    //Could use Particle.Stop and Particle.Play but this guarantees that the effect will play.
			confettiSystem.SetActive(true);
            GameManager.DoHaptic(HapticTypes.LightImpact);
		}
		mAirplane.OnRingCollected();
    }

	/// <summary>
	/// Speed 0 stops translation, zeroed touches stop steering, and currentControllable blocks
	/// input and bot logic. Trails are cleared so no streak remains.
	/// </summary>
	internal void OnAirplaneDied() {
        if (IsPlayer) {
            mAudioSource.Stop();
            mAim.enabled = false;
            mCollider.enabled = false;
            GameManager.DoHaptic(HapticTypes.HeavyImpact);
        } else {
            mTargetArea.enabled = false;
            mShootArea.enabled = false;
        }
        currentVelocityForwards = 0;
        currentControlled = false;
        currentControllable = false;
        currentTouchPosition = Vector2.zero;
        lastTouchPosition = Vector2.zero;
        foreach (TrailRenderer trail in mTrailRenderers) {
            trail.Clear();
            trail.enabled = false;
        }
    }

    /// <summary>
    /// Only bots regain currentControllable here. For the player, this starts the 7-second collider
    /// delay.
    /// </summary>
    internal void OnAirplaneRespawned() {
        if (IsPlayer) {
            mAudioSource.Play();
            mAim.enabled = true;
            currentControlled = false;
            diedRecently = true;
            recentlyDiedTimer = 0;
        } else {
            mTargetArea.enabled = true;
            mShootArea.enabled = true;
            currentControllable = true;
        }
        currentHitGround = false;
        currentVelocityForwards = VELOCITY_FORWARDS;
        foreach (TrailRenderer trail in mTrailRenderers) {
            trail.enabled = true;
        }
    }

    /// <summary>
    /// Re-arms the swipe barrel roll.
    /// </summary>
    public void OnBarrelRollFinished() {
        readyToBarrelRoll = true;
    }

	/// <summary>
	/// Clearing currentRingBoost keeps Update's boost curve from writing speed back after it is set
	/// to 0.
	/// </summary>
	internal void OnGameOver() {
        mAudioSource.volume = 0.12f;
        if (IsPlayer) {
            mAim.enabled = false;
        } else {
            mTargetArea.enabled = false;
            mShootArea.enabled = false;
        }
        mAirplane.OnGameOver();
        currentRingBoost = false;
        currentVelocityForwards = 0;
        currentControlled = false;
        currentControllable = false;
        currentTouchPosition = Vector2.zero;
        lastTouchPosition = Vector2.zero;
    }

    //Used to prevent trail effect from start
    private void ActivateTrails() {
        // Called by name through Invoke from Start, so renaming the method breaks that call.
        foreach (TrailRenderer trail in mTrailRenderers) {
            trail.enabled = true;
        }
    }

    //Converts normal rotation range(0,360) to (-180,180)
    static private float NormalizeRotation(float rotation) {
        // Only values above 180 are shifted, so 350 becomes -10. ProcessBot also passes local
        // position coordinates through it.
        if (rotation > 180) {
            rotation -= 360;
        }
        return rotation;
    }
}
