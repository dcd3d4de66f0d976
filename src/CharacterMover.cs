/*
 * Runs one character in a group of runners and tracks its helmet, jetpack and death. Each Update
 * it probes the ground, tightens or restores its spacing to the character ahead in
 * CharacterHandler's list, and sets horizontal velocity from currentState. It then fires level
 * triggers (jump, release, spring, mirror, gravity) that the handler adds through events, each
 * once the collider centre passes it. Jumps, jetpack flight and gravity inversion write the
 * Rigidbody2D directly; flipping the signs of minJump, jumpAccSpeed and gravityScale keeps "up"
 * relative to gravity. Die removes the character from the handler, raises population and game-end
 * events and destroys it, unless a helmet or invincibility absorbs the hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharacterMover : MonoBehaviour {
    public float speed = 5f;
    public float maxJumpHeight = 3f;
    public float jumpAccSpeed = 10f;
    public float blinkTimer = 5f;
    public float minJump = 3f;
    public float jetPackForce = 15f;
    public float closeUpDistance;
    public float jetPackDistance = 1f;
    public float jetPackCompensationFactor = 2f;
    public float minDistance;
    public float jetPackGravityScale = 10f;

    private float defaultGravityScale;
    private float defaultMinDistance;
    private float defaultCloseUpDistance;

    public bool isGrounded;
    public bool jumping;
    public bool jumped;
    public bool doubleJumped;
    public bool tripleJumped;
    public bool wearingJetpack;
    public bool usingJetpack;
    public bool gravityInversed;
    public bool wearingHelmet;
    public bool canTripleJump;
    public bool currentlyInvincible;
    public int runningDirection = 1;
    public GameObject dieEffect;
    public GameObject doubleJumpEffect;
    public GameObject tripleJumpEffect;
    public GameObject jetPackObject;
    public GameObject jetPackParticleObject;
    public GameObject helmet;

    [HideInInspector]
    public Vector3 springStartingPosition;
    [HideInInspector]
    public float springStartTime;
    [HideInInspector]
    public bool springing;

    public CharacterStates currentState;

    private ParticleSystem instancedDieEffect;
    private ParticleSystem instancedDoubleJumpEffect;
    private ParticleSystem instancedTripleJumpEffect;
    private Rigidbody2D rBody;
    private Camera mainCam;
    private float jumpStartYPos;
    private float lastGroundedTime;
    private bool lastGroundedTimeWasSet;
    private Vector3 defaultLocalScale;
    private bool closingUp;
    private bool makingSpace;
    private float closeUpSpeed;
    private float slowingDownSpeed;
    private List<IDetectionPoint> alreadyUsedDetectionPoints = new List<IDetectionPoint> ();
    public bool justReleased;
    public int index;
    public AudioClip deathSound;
    public GameObject deathImage;
    public CircleCollider2D physicalCollider;
    public GameObject splatterTrailObject;
    public LayerMask splatterTrailLMask;
    private CharacterAnimationController characterAnimationController;
    private AudioSource audioSource;
    public List<TapPoints> jumpingPoints = new List<TapPoints>();
    public List<TapPoints> releasePoints = new List<TapPoints>();
    public List<TapPoints> mirrorPoints = new List<TapPoints>();
    public List<SpringPoint> springPoints = new List<SpringPoint>();
    public List<GravityChangePoint> gravityChangePoints = new List<GravityChangePoint>();
    public List<JetPackCompensationPoint> relevantJetPackCompensationPoints = new List<JetPackCompensationPoint>();
    public List<JetPackCompensationPoint> uselessJPoints = new List<JetPackCompensationPoint>();

    /// <summary>
    /// Starts as an empty lambda, so it can be invoked without a null check.
    /// </summary>
    public static System.Action onJump = () => { };
    /// <summary>
    /// Shared scratch buffers for the trigger loops in Update. Matched points are collected here
    /// and removed only after each scan, so the list being scanned is not changed while it is
    /// indexed. The tap buffer is cleared and reused in turn by the jumping, release and mirror
    /// passes.
    /// </summary>
    private List<TapPoints> toBeRemovedTapPoints = new List<TapPoints>(20);
    private List<SpringPoint> toBeRemovedSpringPoints = new List<SpringPoint>(20);
    private List<GravityChangePoint> toBeRemovedGravityPoints = new List<GravityChangePoint>(20);
    private CharacterParts parts;
    /// <summary>
    /// Suffix for this character's looped jetpack sound key ("JPSound" + id), so each character can
    /// start and stop its own loop. Built in Awake.
    /// </summary>
    private string uniqueJetpackSoundID = string.Empty;
    private float birthTime;
    private CharacterHandler cHandler;

    enum DetectionPointTypes {
        JumpingPoint,
        ReleasPoint,
        SpringPoint,
        GravityChangePoint,
        MirrorPoint
    }

    private bool playingJetPackSound;
    /// <summary>
    /// Time the black tar slow-down has run so far. SetMinJumpMultiplyer and
    /// MinJumpMultiplyerCoroutine compare it against blackTarLastingTime.
    /// </summary>
    private float blackTarTimer;
    private float blackTarLastingTime = 1.5f;
    /// <summary>
    /// Scales the jump take-off speed. It is 1 normally and 0.2 while the black tar effect runs.
    /// </summary>
    private float minJumpMultiplyer = 1f;
    /// <summary>
    /// Static, so every mover parents its particle instances under one holder object.
    /// </summary>
    private static GameObject particleHolder = null;
    /// <summary>
    /// Starts at float.MaxValue so UpdateJumpAnim stays idle until BeginJumpAnim first resets it.
    /// </summary>
    private float jumpTimer = float.MaxValue;
    private bool scaledDown = true;
    private Vector3 defLocalScale;
    public AnimationCurve groupAlignCurve;
    /// <summary>
    /// Subscribes to the game-state and handler events. OnDisable undoes each subscription, so a
    /// disabled character receives no new trigger points and stops reacting to jetpack pickups and
    /// pauses.
    /// </summary>
    void OnEnable () {
        GameStateController.Instance.OnJetPackPickUp += JetPackPickedUp;
        GameStateController.Instance.OnGamePaused += OnGamePaused;

        CharacterHandler.Instance.OnDetectionPointRemoved += DetectionPointRemoved;
        CharacterHandler.Instance.GravityChangePointAdded += AddGravityPoint;
        CharacterHandler.Instance.ReleasePointAdded += AddReleasePoint;
        CharacterHandler.Instance.JumpingPointAdded += AddJumpingPoint;
        CharacterHandler.Instance.MirrorPointAdded += AddMirrorPoint;
        CharacterHandler.Instance.SpringPointAdded += AddSpringPoint;
        CharacterHandler.Instance.JetPackCompensationPointAdded += AddJetPackCompensationPoint;
    }
    /// <summary>
    /// Handler callbacks. Each appends the new point to the matching list, and Update consumes and
    /// removes it when the character passes it.
    /// </summary>
    void AddJumpingPoint (TapPoints tPoint) {
        jumpingPoints.Add (tPoint);
    }
    void AddReleasePoint (TapPoints tPoint) {
        releasePoints.Add (tPoint);
    }
    void AddMirrorPoint (TapPoints tPoint) {
        mirrorPoints.Add (tPoint);
    }
    void AddSpringPoint (SpringPoint sPoint) {
        springPoints.Add (sPoint);
    }
    void AddGravityPoint (GravityChangePoint gChPoint) {
        gravityChangePoints.Add (gChPoint);
    }
    void AddJetPackCompensationPoint (JetPackCompensationPoint jPCPoint) {
        relevantJetPackCompensationPoints.Add (jPCPoint);
    }
    /// <summary>
    /// Stops the jetpack loop on any pause event, whichever way the flag goes. Clearing
    /// playingJetPackSound lets Update start the loop again once gameIsPaused is false.
    /// </summary>
    private void OnGamePaused (bool isPaused) {
        if (playingJetPackSound) {
            SoundManager.Instance.StopLoopedSound ("JPSound" + uniqueJetpackSoundID);
            playingJetPackSound = false;
        }
    }
    /// <summary>
    /// The null checks allow unsubscribing when the singletons no longer exist, for example during
    /// scene teardown.
    /// </summary>
    void OnDisable () {
        if (CharacterHandler.Instance != null) {
            CharacterHandler.Instance.OnDetectionPointRemoved -= DetectionPointRemoved;
            CharacterHandler.Instance.GravityChangePointAdded -= AddGravityPoint;
            CharacterHandler.Instance.ReleasePointAdded -= AddReleasePoint;
            CharacterHandler.Instance.JumpingPointAdded -= AddJumpingPoint;
            CharacterHandler.Instance.MirrorPointAdded -= AddMirrorPoint;
            CharacterHandler.Instance.SpringPointAdded -= AddSpringPoint;
            CharacterHandler.Instance.JetPackCompensationPointAdded -= AddJetPackCompensationPoint;
        }
        if (GameStateController.Instance != null) {
            GameStateController.Instance.OnJetPackPickUp -= JetPackPickedUp;
            GameStateController.Instance.OnGamePaused -= OnGamePaused;
        }
    }
    /// <summary>
    /// Drops the point from alreadyUsedDetectionPoints when the handler reports it removed.
    /// </summary>
    void DetectionPointRemoved (IDetectionPoint point) {
        alreadyUsedDetectionPoints.Remove (point);
    }
    /// <summary>
    /// Caches components and the starting values that later code restores: gravity scale, local
    /// scale, spacing distances and helmet pose. Speed-derived values set here are recomputed every
    /// Update with the speed multiplier.
    /// </summary>
    void Awake () {
        helmetLocalPosition = helmet.transform.localPosition;
        cHandler = CharacterHandler.Instance;
        audioSource = GetComponent<AudioSource> ();
        currentState = CharacterStates.Running;
        rBody = GetComponent<Rigidbody2D> ();
        closeUpSpeed = speed * 1.5f;
        slowingDownSpeed = speed * 0.75f;
        mainCam = Camera.main;
        parts = GetComponent<CharacterParts> ();
        // Position of this mover in the handler's list. Entry index-1 is the character it follows,
        // and 0 is the front. IndexOf returns -1 if the mover is not in the list yet.
        index = CharacterHandler.Instance.characters.IndexOf (this);
        characterAnimationController = GetComponent<CharacterAnimationController> ();
        defaultGravityScale = rBody.gravityScale;
        defaultLocalScale = transform.localScale;
        defaultMinDistance = minDistance;
        defaultCloseUpDistance = closeUpDistance;
        optimalHelmetScale = helmet.transform.localScale;
        birthTime = Time.timeSinceLevelLoad;

        // Concatenates the current second, millisecond and list index into a string used only as
        // the sound key suffix.
        uniqueJetpackSoundID = System.DateTime.Now.Second.ToString () + System.DateTime.Now.Millisecond.ToString () + (index).ToString ();

        // A static reference to a destroyed Unity object compares equal to null, so the holder is
        // created again after the scene that owned it is unloaded.
        if (particleHolder == null) {
            particleHolder = new GameObject ();
            particleHolder.name = "Character Jumping Particle PreInstances (Generated Runtime)";
        }

        // Spawns this character's double jump, triple jump and death particle instances once. They
        // are moved and replayed at the right spot instead of being spawned per event.
        if (instancedDoubleJumpEffect == null || instancedTripleJumpEffect == null) {
            var tempObj = Instantiate (doubleJumpEffect, Vector3.zero, Quaternion.identity);
            instancedDoubleJumpEffect = tempObj.GetComponent<ParticleSystem> ();
            tempObj = Instantiate (tripleJumpEffect, Vector3.zero, Quaternion.identity);
            instancedTripleJumpEffect = tempObj.GetComponent<ParticleSystem> ();
            tempObj = Instantiate (dieEffect, Vector3.zero, Quaternion.identity);
            instancedDieEffect = tempObj.GetComponent<ParticleSystem> ();

            instancedDoubleJumpEffect.transform.SetParent (particleHolder.transform, worldPositionStays: true);
            instancedTripleJumpEffect.transform.SetParent (particleHolder.transform, worldPositionStays: true);
            instancedDieEffect.transform.SetParent (particleHolder.transform, worldPositionStays: true);
        }

        // Stopped at once so none of them plays at the origin when spawned.
        instancedDoubleJumpEffect.Stop ();
        instancedTripleJumpEffect.Stop ();
        instancedDieEffect.Stop ();
    }
    /// <summary>
    /// A character that starts with a helmet shows it and hides its head sprite. In endless mode
    /// the UI handler is looked up here; Die, HelmetPickedUp and SetUIMaterial use it only in
    /// endless mode.
    /// </summary>
    void Start () {
        if (wearingHelmet) {
            helmet.SetActive (true);
            GetComponent<CharacterParts> ().head.gameObject.SetActive (false);
        }
        if (PluginManager.endlessModeOn) {
            uiHandler = FindObjectOfType<UIHandler> ();
            if (wearingHelmet) {
                helmetPickupCount++;
                SetUIMaterial ();
            }
            uiHandler.actualPopulation.text = helmetPickupCount.ToString ();
        }
    }
    /// <summary>
    /// Torque choices for the dropped jetpack, so it spins one way or the other at random.
    /// </summary>
    private int[] randomDirection = new int[] { 20, -20 };
    void Update () {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // orthographicSize is half the visible height, so this product is half the visible width.
        // Example: size 5 at 16:9 gives 8.89.
        float worldWidth = mainCam.orthographicSize * (screenWidth / screenHeight);

        // Crowding check: with 0.72 units per character, a group wider than a quarter of the view
        // switches to tighter spacing. Example: 7 characters give 5.04, which exceeds 8.89/2 =
        // 4.44.
        if (cHandler.characters.Count * 0.72f > worldWidth / 2f) {
            // The further this character trails the camera, as a 0..1 fraction of worldWidth
            // shaped by groupAlignCurve, the closer minDistance moves from its default toward
            // 0.05.
            minDistance = Mathf.Lerp (defaultMinDistance, 0.05f, groupAlignCurve.Evaluate (Mathf.Clamp ((mainCam.transform.position.x - transform.position.x) / worldWidth, 0, 1)));
            // Keeps closeUpDistance between 1.5 and 1.1 times the new minDistance. Mathf.Lerp
            // clamps its factor, so characters ahead of the camera use the 1.5 end.
            closeUpDistance = Mathf.Lerp ((minDistance + minDistance * 0.5f), (minDistance + minDistance * 0.1f), (mainCam.transform.position.x - transform.position.x) / worldWidth);
        } else {
            minDistance = defaultMinDistance;
            closeUpDistance = defaultCloseUpDistance;
        }

        if (IsTooFarAway()) {
            // Leaving the camera's kill radius kills at once: no sound, and a helmet does not save
            // the character.
            Die (false, true, true, false);
        }

        // A 1-unit ray from the collider centre toward the current gravity side. Only colliders
        // tagged Ground or FinalPoint set isGrounded. A hit on any other tag leaves isGrounded as
        // it was, and no hit clears it.
        RaycastHit2D groundHit;
        if (gravityInversed) {
            groundHit = Physics2D.Raycast (new Vector2 (physicalCollider.bounds.center.x, physicalCollider.bounds.center.y), Vector2.up, 1f);
        } else {
            groundHit = Physics2D.Raycast (new Vector2 (physicalCollider.bounds.center.x, physicalCollider.bounds.center.y), -Vector2.up, 1f);
        }
        if (groundHit.collider != null) {
            if (groundHit.collider.CompareTag ("Ground") || groundHit.collider.CompareTag ("FinalPoint")) {
                if (!isGrounded) {
                    // The squash animation also plays on the first grounded frame after being
                    // airborne, so landings squash as take-offs do.
                    BeginJumpAnim ();
                }
                isGrounded = true;
                // Jump flags are cleared only once the jump's rise has ended, so the take-off
                // frame, which may still be over ground, does not restore the jumps just spent.
                if (jumped && !jumping) {
                    jumped = false;
                }
                if (doubleJumped && !jumping) {
                    doubleJumped = false;
                }
                if (tripleJumped && !jumping) {
                    tripleJumped = false;
                }
                if (justReleased) {
                    justReleased = false;
                }
            }
        } else {
            isGrounded = false;
        }
        if (!isGrounded) {
            // Records the first airborne frame. Jump compares against it to allow a late first
            // jump during the grace period.
            if (lastGroundedTimeWasSet == false) {
                lastGroundedTimeWasSet = true;
                lastGroundedTime = Time.timeSinceLevelLoad;
            }

            characterAnimationController.PauseAnimAtClosestFrame ();
        } else {
            if (lastGroundedTimeWasSet == true) {
                lastGroundedTimeWasSet = false;
            }
            characterAnimationController.ContinueRunningAnim ();
        }
        // Spacing states are set before velocity is chosen. MakeSpace runs second, so when the gap
        // meets both tests MakingDistance wins.
        CloseUp ();
        MakeSpace ();
        // Effective speed includes the global multiplier. Example: speed 5 and multiplier 1 give
        // 5, closeUpSpeed 7.5 and slowingDownSpeed 3.75.
        float tSpeed = this.speed * GameStateController.Instance.characterSpeedMultiplier;
        closeUpSpeed = tSpeed * 1.5f;
        slowingDownSpeed = tSpeed * 0.75f;

        switch (currentState) {
            case CharacterStates.NotMoving:
                rBody.velocity = Vector2.zero;
                break;
            case CharacterStates.Running:
                // After a release the character keeps whatever horizontal velocity it has until it
                // lands (Update clears justReleased on ground), unless it is flying the jetpack.
                if (!justReleased || usingJetpack) {
                    rBody.velocity = new Vector2 (runningDirection * tSpeed, rBody.velocity.y);
                }
                break;
            case CharacterStates.MakingDistance:
                // Lerp factor is gap/minDistance. Example: minDistance 1 and gap 0.5 give
                // Lerp(3.75, 5, 0.5) = 4.375 in the running direction. Speed climbs back to full
                // as the gap opens.
                rBody.velocity = new Vector2 (Mathf.Lerp (runningDirection * slowingDownSpeed, tSpeed * runningDirection, Mathf.Abs (CharacterHandler.Instance.characters[index - 1].transform.position.x - transform.position.x) / minDistance), rBody.velocity.y);
                break;
            case CharacterStates.ClosingUp:
                // Lerp factor is how far the gap exceeds closeUpDistance, clamped to 0..1.
                // Example: closeUpDistance 2 and gap 2.4 give Lerp(5, 7.5, 0.4) = 6. Any excess of
                // 1 or more runs at the full 7.5.
                rBody.velocity = new Vector2 (Mathf.Lerp (tSpeed * runningDirection, runningDirection * closeUpSpeed, Mathf.Abs (CharacterHandler.Instance.characters[index - 1].transform.position.x - transform.position.x) - closeUpDistance), rBody.velocity.y);
                break;
        }
        // Keeps adding lift each frame until KeepJumping decides the jump is over.
        if (jumping) {
            KeepJumping ();
        }
        // A point fires once the collider centre is past it: the sign of (centre - point) must
        // equal the point's direction, which must equal runningDirection. Example: running right,
        // a point at x=10 fires at x=10.2. Points facing the other way wait until the character
        // turns.
        if (jumpingPoints.Count > 0 && !justReleased) {
            toBeRemovedTapPoints.Clear ();
            for (int i = 0; i < jumpingPoints.Count; i++) {

                float distance = (physicalCollider.bounds.center.x - jumpingPoints [i].pointPosition);

                if (Mathf.Sign (distance) == jumpingPoints [i].runningDirection && jumpingPoints [i].runningDirection == runningDirection) {
                    toBeRemovedTapPoints.Add (jumpingPoints [i]);
                    // A jetpack wearer flies at a jump point instead of jumping. Only the front
                    // character (leadingPlayer) starts the handler's jetpack measure.
                    if (wearingJetpack) {
                        if (this == CharacterHandler.Instance.leadingPlayer) {
                            CharacterHandler.Instance.StartJPMeasure ();
                        }
                        usingJetpack = true;
                    } else if (!jumping) {
                        Jump ();
                    }
                }
            }
            for (int i = 0; i < toBeRemovedTapPoints.Count; i++) {
                jumpingPoints.Remove (toBeRemovedTapPoints [i]);
            }
        }
        // Release points end both jetpack flight and an ongoing jump. They are checked even while
        // justReleased, unlike jump points.
        if (releasePoints.Count > 0) {
            toBeRemovedTapPoints.Clear ();
            for (int i = 0; i < releasePoints.Count; i++) {
                float distance = (physicalCollider.bounds.center.x - releasePoints [i].pointPosition);
                if (Mathf.Sign (distance) == releasePoints [i].runningDirection && releasePoints [i].runningDirection == runningDirection) {
                    toBeRemovedTapPoints.Add (releasePoints [i]);
                    jetPackParticleObject.SetActive (false);
                    if (wearingJetpack && usingJetpack) {
                        characterAnimationController.UsingJetPack (false);
                        usingJetpack = false;
                        if (this == CharacterHandler.Instance.leadingPlayer) {
                            CharacterHandler.Instance.StopJPMeasure ();
                        }
                        if (playingJetPackSound) {
                            SoundManager.Instance.StopLoopedSound ("JPSound" + uniqueJetpackSoundID);
                            playingJetPackSound = false;
                        }
                    }
                    // The handler is told only if the front character was still rising.
                    if (jumping && this == cHandler.leadingPlayer) {
                        cHandler.LeaderStoppedJumping.Invoke ();
                    }
                    jumping = false;
                }
            }
            for (int i = 0; i < toBeRemovedTapPoints.Count; i++) {
                releasePoints.Remove (toBeRemovedTapPoints [i]);
            }
        }
        if (springPoints.Count > 0) {
            toBeRemovedSpringPoints.Clear ();
            for (int i = 0; i < springPoints.Count; i++) {
                float distance = (physicalCollider.bounds.center.x - springPoints [i].position);
                // A spring fires once the centre passes its position in the direction from the
                // spring toward its target, so springs are not tied to runningDirection.
                if (Mathf.Sign (distance) == Mathf.Sign (springPoints [i].involvedSpring.target.transform.position.x - springPoints [i].involvedSpring.transform.position.x)) {
                    toBeRemovedSpringPoints.Add (springPoints [i]);
                    springPoints [i].involvedSpring.SpringCharToTarget (CharacterConfigDatabase.Instance.springTime, gameObject);
                }
            }
            for (int i = 0; i < toBeRemovedSpringPoints.Count; i++) {
                springPoints.Remove (toBeRemovedSpringPoints [i]);
            }
        }
        if (mirrorPoints.Count > 0) {
            toBeRemovedTapPoints.Clear ();
            for (int i = 0; i < mirrorPoints.Count; i++) {
                // The point is shifted back by detectionMargin along the running direction, so the
                // turn happens that much earlier. Example: margin 0.5, point at 10, running right:
                // it fires at x=9.5.
                float distance = (physicalCollider.bounds.center.x - (mirrorPoints [i].pointPosition - CharacterConfigDatabase.Instance.detectionMargin * runningDirection));
                if (Mathf.Sign (distance) == mirrorPoints [i].runningDirection && mirrorPoints [i].runningDirection == runningDirection) {
                    toBeRemovedTapPoints.Add (mirrorPoints [i]);
                    InverseRunningDirection ();
                }
            }
            for (int i = 0; i < toBeRemovedTapPoints.Count; i++) {
                mirrorPoints.Remove (toBeRemovedTapPoints [i]);
            }
        }
        if (gravityChangePoints.Count > 0) {
            toBeRemovedGravityPoints.Clear ();
            for (int i = 0; i < gravityChangePoints.Count; i++) {
                float distance = (physicalCollider.bounds.center.x - gravityChangePoints [i].position);
                if (Mathf.Sign (distance) == runningDirection && runningDirection == gravityChangePoints [i].direction) {
                    toBeRemovedGravityPoints.Add (gravityChangePoints [i]);
                    // Only a point whose on/off value differs from the current gravity state flips
                    // it, so repeated points for the same state do nothing.
                    if (gravityInversed != gravityChangePoints [i].onOff) {
                        // InverseGravity must run first. InverseGravityRotate reads the updated
                        // gravityInversed to pick its target angle.
                        InverseGravity (gravityChangePoints [i].onOff);
                        InverseGravityRotate (gravityChangePoints [i].onOff);
                    }

                }
            }
            for (int i = 0; i < toBeRemovedGravityPoints.Count; i++) {
                gravityChangePoints.Remove (toBeRemovedGravityPoints [i]);
            }
        }
        if (usingJetpack) {
            // The loop starts once per flight and not while the game is paused.
            // playingJetPackSound prevents a second start on later frames.
            if (!playingJetPackSound && !GameStateController.Instance.gameIsPaused) {
                playingJetPackSound = true;
                SoundManager.Instance.LoopUntilStopped (AudioConfigDatabase.Instance.jetPackLoopSound, "JPSound" + uniqueJetpackSoundID);
            }
            characterAnimationController.UsingJetPack (true);

            ApplyJetPackForce ();
        }
        UpdateJumpAnim ();
    }
    /// <summary>
    /// Waits one frame and retries Die with the same arguments. Die defers again while the pause
    /// panel stays open, so death takes effect after the panel closes.
    /// </summary>
    IEnumerator WaitAFrameAndCallDie (bool dieWithSoundEffect, bool evenKillWithHelmet, bool shouldSplatter = true, bool distanceSplash = false, bool killEvenWhileSpringing = false) {
        yield return null;
        Die (dieWithSoundEffect, evenKillWithHelmet, shouldSplatter, distanceSplash, killEvenWhileSpringing);
    }
    /// <summary>
    /// Kill order: pause defer, global invincibility, temporary invincibility, spring immunity,
    /// then helmet. A helmet absorbs the hit and grants 1.5 s of invincibility unless
    /// evenKillWithHelmet is set; with it set the helmet is lost and death still follows. Past the
    /// helmet, the character is removed from the handler and destroyed.
    /// </summary>
    public void Die (bool dieWithSoundEffect, bool evenKillWithHelmet, bool shouldSplatter = true, bool distanceSplash = false, bool killEvenWhileSpringing = false) {

        if (GummyPanelManager.Instance.GetCurrentlyOpenPanelID () == "Pause Panel") {
            StartCoroutine (WaitAFrameAndCallDie (dieWithSoundEffect, evenKillWithHelmet, shouldSplatter, distanceSplash, killEvenWhileSpringing));
            return;
        }
        if (PluginManager.invincible) {
            return;
        }
        if (currentlyInvincible && !evenKillWithHelmet) {
            return;
        }
        if (springing && !killEvenWhileSpringing) {
            return;
        }
        if (wearingHelmet) {
            // In endless mode helmetPickupCount works as a stack of helmets. Each hit spends one
            // and drops a spare model; the worn helmet is hidden only when the count reaches 0 or
            // less.
            if (PluginManager.endlessModeOn) {
                helmetPickupCount--;
                uiHandler.actualPopulation.text = helmetPickupCount.ToString ();
                if (helmetPickupCount <= 0) {
                    SetUIMaterial (uiHandler.material);
                    wearingHelmet = false;
                    helmet.SetActive (false);
                    GetComponent<CharacterParts> ().head.gameObject.SetActive (true);
                }
                StartCoroutine (DropHelmet (dropableIndex));
                // Cycles through the spare helmet models and wraps to 0 after the last one, so
                // drop animations can overlap.
                dropableIndex++;
                if (dropableIndex == helmetDropables.Count) {
                    dropableIndex = 0;
                }
            } else {
                // Outside endless mode the worn helmet itself is detached and falls away.
                wearingHelmet = false;
                GetComponent<CharacterParts> ().head.gameObject.SetActive (true);
                StartCoroutine (DestroyHelmet ());
            }
            if (!evenKillWithHelmet) {
                StartCoroutine (GrantTemporaryImmortality ());
                return;
            }
        }
        // Flags that the last character has begun dying before it is removed from the list.
        if (this == CharacterHandler.Instance.leadingPlayer && CharacterHandler.Instance.characters.Count == 1) {
            CharacterHandler.Instance.lastCharacterAlreadyStartedDieing = true;
        }
        // Off-screen deaths get a marker on the canvas edge.
        if (!CheckIfVisibleOnCamera ()) {
            ShowDeathImg ();
        }
        if (shouldSplatter) {
            instancedDieEffect.transform.position = physicalCollider.bounds.center;
            instancedDieEffect.Play ();
            if (!distanceSplash) {
                SplashAt (physicalCollider.bounds.center, SplatterObject.SplatterTypes.Simple, true);
            } else {
                SplashAt (physicalCollider.bounds.center, SplatterObject.SplatterTypes.Simple, true);
                // Distance splashes fire five rays of length 30 against splatterTrailLMask, at
                // random angles covering the half-plane above the body (or below it when gravity
                // is inverted). Each hit spawns a trail droplet aimed from the body centre to the
                // hit.
                for (int i = 0; i < 5; i++) {
                    int theta = 0;
                    if (!gravityInversed) {
                        // Rotate(left, -theta) turns clockwise: theta 0 points left, 90 up, 180
                        // right; 180 to 360 sweeps through down.
                        theta = Random.Range (0, 180);
                    } else {
                        theta = Random.Range (180, 360);
                    }
                    RaycastHit2D hit = Physics2D.Raycast (physicalCollider.bounds.center, Rotate (Vector2.left, -theta), 30, splatterTrailLMask);
                    if (hit) {
                        GameObject droplet = Instantiate (splatterTrailObject, transform.position, Quaternion.identity);
                        if (PluginManager.endlessModeOn) {
                            // In endless mode droplets are registered with the game state
                            // controller, which keeps them in endlessShouldBeDestroyed.
                            GameStateController.Instance.endlessShouldBeDestroyed.Add (droplet);
                        }
                        Color dropletColor = Color.white;
                        CharacterSyleData data = SaveManager.Instance.GetGraphicsCollection ().characterStyles [SaveManager.Instance.GetPlayerData ().selectedCharacterStyleIndex];
                        // The saved character style's splatter colour overrides the head colour if
                        // set.
                        if (!data.overrideSplatterColor) {
                            dropletColor = parts.head.color;
                        } else {
                            dropletColor = data.splatterColor;
                        }

                        // The droplet angle is the unsigned angle from up to the hit direction,
                        // signed by the z of their cross product. That z is negative when the hit
                        // is to the right of centre, so it is a signed Z rotation.
                        droplet.GetComponent<SplashDroplet> ().Initalize (hit.point, Vector2.Angle (Vector3.up, new Vector3 (hit.point.x, hit.point.y, 0) - physicalCollider.bounds.center) * Mathf.Sign (Vector3.Cross (Vector3.up, new Vector3 (hit.point.x, hit.point.y, 0) - physicalCollider.bounds.center).z), dropletColor);
                    }
                }
            }
            if (dieWithSoundEffect && AudioConfigDatabase.Instance.characterDeathSplashSound.audioClip != null) {
                SoundManager.Instance.CreateOneShot (AudioConfigDatabase.Instance.characterDeathSplashSound);
            }
            // Sets the death particles and their first child system to the head colour.
            instancedDieEffect.startColor = parts.head.color;
            instancedDieEffect.transform.GetChild (0).GetComponent<ParticleSystem> ().startColor = parts.head.color;
        }

        // Only raised when followers remain, so a new front character can react to the spot.
        if (this == cHandler.leadingPlayer && cHandler.characters.Count > 1) {
            GameStateController.Instance.OnLeaderDiedAtX.Invoke (physicalCollider.bounds.center.x);
        }
        if (cHandler.characters.Contains (this)) {
            cHandler.characters.Remove (this);
        }
        // Raised with the count after removal. A count of 0 ends the game as failed and switches
        // the light speed pickup off.
        GameStateController.Instance.OnPopulationChange.Invoke (cHandler.characters.Count);
        if (cHandler.characters.Count == 0) {
            GameStateController.Instance.OnLightSpeedPickUp.Invoke (false);
            GameStateController.Instance.OnGameEnding.Invoke (false);
        }

        // Recording follows the new leadingPlayer when the recorded character dies, and is cleared
        // when nobody is left.
        if (PluginManager.moverForRecording == this && cHandler.characters.Count != 0) {
            PluginManager.moverForRecording = cHandler.leadingPlayer;
        } else if (cHandler.characters.Count == 0) {
            PluginManager.moverForRecording = null;
        }

        if (playingJetPackSound) {
            SoundManager.Instance.StopLoopedSound ("JPSound" + uniqueJetpackSoundID);
            playingJetPackSound = false;
        }
        // Deaths within one second of this character's Awake are logged, with whole seconds since
        // level start, rounded by Convert.ToInt32.
        if (Time.timeSinceLevelLoad - birthTime <= 1) {
            Dictionary<string, string> parameters = new Dictionary<string, string> ();
            parameters.Add ("level", SceneManager.GetActiveScene ().name);
            parameters.Add ("time", System.Convert.ToInt32 (Time.timeSinceLevelLoad - GameStateController.Instance.levelStartTime).ToString ());
            AnalyticsManager.LogEvent ("CharacterShortLived", parameters);
        }
        // Destroy takes effect at the end of the frame, so the achievement bookkeeping below still
        // runs.
        Destroy (gameObject);
        AchievementManager.splashedHeroes++;
        if (AchievementManager.starterCharacter == this) {
            AchievementManager.starterCharacter = null;
        }
    }
    /// <summary>
    /// Makes the character invincible for 1.5 s of unscaled-frame time, summed from Time.deltaTime,
    /// and shows it by halving body and head alpha, then restores full alpha. Die checks
    /// currentlyInvincible only when evenKillWithHelmet is false.
    /// </summary>
    IEnumerator GrantTemporaryImmortality () {
        float timer = 0;
        currentlyInvincible = true;
        CharacterParts parts = GetComponent<CharacterParts> ();
        parts.body.color = new Color (parts.body.color.r, parts.body.color.g, parts.body.color.b, 0.5f);
        parts.head.color = new Color (parts.head.color.r, parts.head.color.g, parts.head.color.b, 0.5f);
        while (timer < 1.5f) {
            timer += Time.deltaTime;
            yield return null;
        }
        currentlyInvincible = false;
        parts.body.color = new Color (parts.body.color.r, parts.body.color.g, parts.body.color.b, 1f);
        parts.head.color = new Color (parts.head.color.r, parts.head.color.g, parts.head.color.b, 1f);
    }

    /// <summary>
    /// Collects every collider within 7 units of the splash. Static scenery with a sprite (not
    /// players, moving colliders, pickups or candy) gets one shared static splash. Each collider
    /// tagged MovingCollider gets its own dynamic splash attached to its transform. The angle is
    /// random, or points from the body centre to the splash position.
    /// </summary>
    void SplashAt (Vector3 splashPosition, SplatterObject.SplatterTypes type, bool withRandomRotation = true) {
        Collider2D[] otherColliders = Physics2D.OverlapCircleAll (splashPosition, 7f);
        float rotAngle = 0;
        if (withRandomRotation) {
            rotAngle = Random.Range (0, 360);
        } else {
            rotAngle = Vector2.Angle (Vector3.up, splashPosition - physicalCollider.bounds.center) * Mathf.Sign (Vector3.Cross (Vector3.up, splashPosition - physicalCollider.bounds.center).z);
        }

        List<Collider2D> movingColliders = new List<Collider2D> ();
        List<Transform> relativeColliders = new List<Transform> ();
        foreach (Collider2D other in otherColliders) {
            if (!other.CompareTag ("Player") && other.GetComponentInChildren<SpriteRenderer> () != null && !other.CompareTag ("MovingCollider") && other.GetComponent<GamePlayModifierPickUp> () == null && other.GetComponent<Candy> () == null) {
                relativeColliders.Add (other.transform);
            }
            if (other.CompareTag ("MovingCollider")) {
                movingColliders.Add (other);
            }
        }

        if (relativeColliders.Count > 0) {
            SplatterHandler.Instance.CreateStaticSplash (relativeColliders, splashPosition, parts.head.color, (int) rotAngle, type);
        }
        foreach (Collider2D collider in movingColliders) {
            SplatterHandler.Instance.CreateDynamicSplash (collider.transform, splashPosition, parts.head.color, (int) rotAngle, type);
        }
    }

    /// <summary>
    /// Standard 2D rotation: positive degrees turn counterclockwise. Example: (1,0) by 90 gives
    /// (0,1).
    /// </summary>
    public static Vector2 Rotate (Vector2 v, float degrees) {
        float sin = Mathf.Sin (degrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos (degrees * Mathf.Deg2Rad);

        float tx = v.x;
        float ty = v.y;
        v.x = (cos * tx) - (sin * ty);
        v.y = (sin * tx) + (cos * ty);
        return v;
    }
    public List<GameObject> helmetDropables;
    private int dropableIndex = 0;

    /// <summary>
    /// Detaches the worn helmet, restores its world scale and hands it to physics with the
    /// character's current velocity. All of its work happens on the first step.
    /// </summary>
    IEnumerator DestroyHelmet () {
        helmet.transform.SetParent (null, true);
        helmet.transform.localScale = optimalHelmetScale;
        helmet.GetComponent<Rigidbody2D> ().isKinematic = false;
        helmet.GetComponent<Rigidbody2D> ().velocity = rBody.velocity;
        helmet.GetComponent<Rigidbody2D> ().interpolation = RigidbodyInterpolation2D.Interpolate;
        yield break;
    }

    /// <summary>
    /// Throws a spare helmet model with the character's velocity. After 3 s it hides it and puts it
    /// back under the worn helmet's parent at the stored local pose, kinematic again, so the same
    /// model can be reused.
    /// </summary>
    IEnumerator DropHelmet (int index) {
        helmetDropables [index].SetActive (true);
        helmetDropables [index].transform.SetParent (null, true);
        helmetDropables [index].transform.localScale = optimalHelmetScale;
        helmetDropables [index].GetComponent<Rigidbody2D> ().isKinematic = false;
        helmetDropables [index].GetComponent<Rigidbody2D> ().velocity = rBody.velocity;
        helmetDropables [index].GetComponent<Rigidbody2D> ().interpolation = RigidbodyInterpolation2D.Interpolate;
        yield return new WaitForSeconds (3f);
        helmetDropables [index].SetActive (false);
        // Parented with worldPositionStays false, so the local position and scale written next are
        // exact.
        helmetDropables [index].transform.SetParent (helmet.transform.parent, false);
        helmetDropables [index].transform.localPosition = helmetLocalPosition;
        helmetDropables [index].transform.localScale = optimalHelmetScale;
        helmetDropables [index].GetComponent<Rigidbody2D> ().isKinematic = true;
        helmetDropables [index].GetComponent<Rigidbody2D> ().interpolation = RigidbodyInterpolation2D.None;
    }

    /// <summary>
    /// Tests the position against the camera's half width (orthographicSize * aspect) and half
    /// height (orthographicSize). The float cast avoids integer division of the screen size.
    /// </summary>
    bool CheckIfVisibleOnCamera () {
        if (Mathf.Abs (transform.position.x - mainCam.transform.position.x) < mainCam.orthographicSize * 2f * (Screen.width / (float)Screen.height) / 2f && Mathf.Abs (transform.position.y - mainCam.transform.position.y) < mainCam.orthographicSize) {
            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// Straight-line XY distance to the camera. A distance equal to cameraKillDistance already
    /// counts as too far.
    /// </summary>
    bool IsTooFarAway () {
        if (Vector2.Distance (new Vector2 (transform.position.x, transform.position.y), new Vector2 (mainCam.transform.position.x, mainCam.transform.position.y)) < (ConfigDatabase.Instance.cameraKillDistance)) {
            return false;
        } else {
            return true;
        }
    }
    /// <summary>
    /// Places a square marker a tenth of the screen width wide on the tagged main canvas. It
    /// converts the world position to viewport coordinates, scales them by the canvas size and
    /// clamps them inside. Example: viewport x 1.3 on a 1920-wide canvas gives 2496, clamped to
    /// 1920 minus half the marker width.
    /// </summary>
    void ShowDeathImg () {
        GameObject canvas = GameObject.FindGameObjectWithTag ("MainCanvas");
        GameObject deathImgObj = Instantiate (deathImage, Vector3.zero, Quaternion.identity);
        RectTransform deathRect = deathImgObj.GetComponent<RectTransform> ();
        RectTransform canvasRect = canvas.GetComponent<RectTransform> ();
        deathRect.sizeDelta = new Vector2 (Screen.width / 10f, Screen.width / 10f);
        deathImgObj.transform.SetParent (canvas.transform, false);
        Vector2 pos = mainCam.WorldToViewportPoint (transform.position);
        pos = new Vector2 (pos.x * canvasRect.rect.size.x, pos.y * canvasRect.rect.size.y); //WorldToScreenspace
        pos = new Vector2 (Mathf.Clamp (pos.x, 0, canvasRect.rect.size.x - deathRect.rect.width / 2), Mathf.Clamp (pos.y, 0, canvasRect.rect.size.y - deathRect.rect.height)); //Clamping To canvas
        deathRect.anchoredPosition = pos;
        deathImgObj.GetComponent<Image> ().color = parts.body.color;
    }
    /// <summary>
    /// Reset the vertical velocity to minJump and sets jump to true.
    /// </summary>
    public void Jump () {
        // The first jump is allowed on the ground or within jumpGracePeriod after leaving it, if
        // it was not used. Example: grace 0.1 s, left ground at 5.00: a tap at 5.08 still counts
        // as the first jump.
        if (isGrounded || (Time.timeSinceLevelLoad - lastGroundedTime <= CharacterConfigDatabase.Instance.jumpGracePeriod && !jumped)) {
            // Grace jumps by the front character are counted in the level's saved data and logged.
            if (!isGrounded && CharacterHandler.Instance.leadingPlayer.gameObject == gameObject) {
                SaveManager.Instance.GetLevelData (SceneManager.GetActiveScene ().name).graceJumps++;
                Dictionary<string, string> parameters = new Dictionary<string, string> ();
                parameters.Add ("level", SceneManager.GetActiveScene ().name);
                parameters.Add ("count", SaveManager.Instance.GetLevelData (SceneManager.GetActiveScene ().name).graceJumps.ToString ());
                AnalyticsManager.LogEvent ("JumpedDuringGracePeriod", parameters);
            }
            PlaySound ();
            BeginJumpAnim ();
            jumped = true;
            jumping = true;
            jumpStartYPos = transform.position.y;
            // Take-off replaces vertical velocity rather than adding to it. minJump is negated on
            // gravity inversion, so this pushes away from the current floor; tar reduces it to
            // 20%.
            rBody.velocity = new Vector2 (rBody.velocity.x, minJump * minJumpMultiplyer);
        } else if (!isGrounded && !doubleJumped) {
            PlaySound ();
            BeginJumpAnim ();
            doubleJumped = true;
            jumping = true;
            jumpStartYPos = transform.position.y;
            rBody.velocity = new Vector2 (rBody.velocity.x, minJump * minJumpMultiplyer);
            characterAnimationController.SwapLegs ();
            // (ToInt32(!gravityInversed) * 2 - 1) is 1 normally and -1 inverted, so the effect
            // sits one radius toward the current floor.
            instancedDoubleJumpEffect.transform.position = new Vector3 (physicalCollider.bounds.center.x, physicalCollider.bounds.center.y - physicalCollider.radius * (System.Convert.ToInt32 (!gravityInversed) * 2 - 1), transform.position.z);
            instancedDoubleJumpEffect.Play ();
        } else if (canTripleJump && !isGrounded && !tripleJumped) {
            PlaySound ();
            BeginJumpAnim ();
            tripleJumped = true;
            jumping = true;
            jumpStartYPos = transform.position.y;
            rBody.velocity = new Vector2 (rBody.velocity.x, minJump * minJumpMultiplyer);
            characterAnimationController.SwapLegs ();
            instancedTripleJumpEffect.transform.position = new Vector3 (physicalCollider.bounds.center.x, physicalCollider.bounds.center.y - physicalCollider.radius * (System.Convert.ToInt32 (!gravityInversed) * 2 - 1), transform.position.z);
            instancedTripleJumpEffect.Play ();
        } else if (!canTripleJump && !isGrounded && cHandler.leadingPlayer.gameObject == gameObject) {
            SaveManager.Instance.GetLevelData (SceneManager.GetActiveScene ().name).failedTripleJumps++;
            Dictionary<string, string> parameters = new Dictionary<string, string> ();
            parameters.Add ("level", SceneManager.GetActiveScene ().name);
            parameters.Add ("count", SaveManager.Instance.GetLevelData (SceneManager.GetActiveScene ().name).failedTripleJumps.ToString ());
            AnalyticsManager.LogEvent ("TriedToTripleJump", parameters);
        }
    }

    /// <summary>
    /// Only the front character makes jump sounds, so a group jumping together plays one clip. Clip
    /// and pitch are picked at random; the integer Random.Range excludes the count.
    /// </summary>
    void PlaySound () {
        if (cHandler.leadingPlayer.gameObject == gameObject) {
            int jumpSoundsCount = CharacterConfigDatabase.Instance.jumpSounds.Count;
            audioSource.clip = CharacterConfigDatabase.Instance.jumpSounds [Random.Range (0, jumpSoundsCount)];
            audioSource.pitch = Random.Range (CharacterConfigDatabase.Instance.jumpSoundPitchMin, CharacterConfigDatabase.Instance.jumpSoundPitchMax);
            audioSource.Play ();
        }
    }
    /// <summary>
    /// Continues the jump from an initial speed or as long as jumping lasts or the highest jump was reached.
    /// </summary>
    void KeepJumping () {
        // Lift is added every frame while jumping. Example: jumpAccSpeed 10 at a 0.016 s frame
        // adds 1.6. jumpAccSpeed is negated on inversion, so the lift follows gravity.
        rBody.velocity += new Vector2 (0, jumpAccSpeed * Time.deltaTime * 10);
        int invert = (System.Convert.ToInt32 (!gravityInversed) * 2 - 1);
        // Probes 1 unit beyond the head side of the circle, toward the current "up", for a
        // ceiling.
        var hit = Physics2D.Raycast (physicalCollider.bounds.center + new Vector3 (0, physicalCollider.radius, 0) * invert, Vector2.up * invert, 1f);
        // The jump ends once it has climbed maxJumpHeight from jumpStartYPos, or the head ray
        // meets Ground. Ground that has a PlatformEffector2D with its box or polygon collider used
        // by the effector does not end it.
        if (Mathf.Abs (transform.position.y - jumpStartYPos) >= maxJumpHeight || (hit.collider != null && hit.collider.CompareTag ("Ground") && (hit.collider.gameObject.GetComponent<PlatformEffector2D> () == null || hit.collider.gameObject.GetComponent<BoxCollider2D> () != null && !hit.collider.gameObject.GetComponent<BoxCollider2D> ().usedByEffector || hit.collider.gameObject.GetComponent<PolygonCollider2D> () != null && !hit.collider.gameObject.GetComponent<PolygonCollider2D> ().usedByEffector))) {
            jumping = false;
            if (this == cHandler.leadingPlayer) {
                cHandler.LeaderStoppedJumping.Invoke ();
            }
        }
    }
    /// <summary>
    /// Applies speed to compensate for follow up player.
    /// </summary>
    void ApplyJetPackForce () {
        // Followers steer toward a height: from the compensation points they pick the one nearest
        // in x and remove any they have passed by more than 3 units. The nearest point is chosen
        // before that removal. Example: force 15, factor 2, y 5, optimalY 4 give 15 - 2 = 13. The
        // front character always uses the plain jetPackForce.
        jetPackParticleObject.SetActive (true);
        float force = jetPackForce;
        if (gameObject != cHandler.leadingPlayer.gameObject && relevantJetPackCompensationPoints.Count != 0) {
            JetPackCompensationPoint currentlyUsedPoint = relevantJetPackCompensationPoints [0];
            uselessJPoints.Clear ();
            for (int i = 0; i < relevantJetPackCompensationPoints.Count; i++) {
                if ((Mathf.Abs (relevantJetPackCompensationPoints [i].pointPosition - transform.position.x)) < (Mathf.Abs (currentlyUsedPoint.pointPosition - transform.position.x))) {
                    currentlyUsedPoint = relevantJetPackCompensationPoints [i];
                }
                if ((transform.position.x - relevantJetPackCompensationPoints [i].pointPosition) * runningDirection > 3f) {
                    uselessJPoints.Add (relevantJetPackCompensationPoints [i]);
                }

            }
            for (int i = 0; i < uselessJPoints.Count; i++) {
                relevantJetPackCompensationPoints.Remove (uselessJPoints [i]);
            }

            float optimalY = currentlyUsedPoint.optimalY;
            force -= ((transform.position.y - optimalY) * jetPackCompensationFactor) * (System.Convert.ToInt32 (!gravityInversed) * 2 - 1);
        }
        // Replaces vertical velocity each frame, signed toward the current "up", so flight speed
        // never builds up.
        rBody.velocity = new Vector2 (rBody.velocity.x, force * (System.Convert.ToInt32 (!gravityInversed) * 2 - 1));
    }
    /// <summary>
    /// Switches between ClosingUp and Running based on the gap to the character ahead. NotMoving is
    /// never overwritten. The front character (index 0) and justReleased characters fall back to
    /// Running.
    /// </summary>
    void CloseUp () {
        if (index != 0 && !justReleased) {
            if (Mathf.Abs (CharacterHandler.Instance.characters[index - 1].transform.position.x - transform.position.x) > closeUpDistance) {
                if (currentState != CharacterStates.NotMoving) {
                    currentState = CharacterStates.ClosingUp;
                }
            } else {
                if (currentState == CharacterStates.ClosingUp) {
                    currentState = CharacterStates.Running;
                }
            }

        } else {
            if (currentState == CharacterStates.ClosingUp) {
                currentState = CharacterStates.Running;
            }
        }
    }
    /// <summary>
    /// Mirror of CloseUp for gaps below minDistance, switching between MakingDistance and Running.
    /// </summary>
    void MakeSpace () {
        if (index != 0 && !justReleased) {
            if (Mathf.Abs (CharacterHandler.Instance.characters[index - 1].transform.position.x - transform.position.x) < minDistance) {
                if (currentState != CharacterStates.NotMoving) {
                    currentState = CharacterStates.MakingDistance;
                }
            } else {
                if (currentState == CharacterStates.MakingDistance) {
                    currentState = CharacterStates.Running;
                }
            }
        } else {
            if (currentState == CharacterStates.MakingDistance) {
                currentState = CharacterStates.Running;
            }
        }
    }
    /// <summary>
    /// Putting the jetpack on sets a strong gravity scale, signed for the current gravity. If the
    /// drop animation of a previous jetpack is still running, it is cut short and the model reset
    /// first. Taking it off restores defaultGravityScale, ends flight and its sound and starts the
    /// drop animation.
    /// </summary>
    public void JetPackPickedUp (bool activate) {
        if (activate) {
            rBody.gravityScale = (jetPackGravityScale * (!gravityInversed ? 1 : -1));
            wearingJetpack = true;
            if (deactivateRunning) {
                SetJetPackToOriginal ();
            }
            jetPackObject.SetActive (true);
            jetPackParticleObject.SetActive (false);
        } else {
            rBody.gravityScale = defaultGravityScale;
            wearingJetpack = false;
            usingJetpack = false;
            if (playingJetPackSound) {
                SoundManager.Instance.StopLoopedSound ("JPSound" + uniqueJetpackSoundID);
                playingJetPackSound = false;
            }
            // Started by name so SetJetPackToOriginal can stop it by the same name.
            StartCoroutine ("DeactivateJetPack");
        }
    }

    private bool deactivateRunning;
    /// <summary>
    /// Detaches the jetpack and lets physics carry it with the character's velocity. It gets an
    /// upward impulse of 10 under normal gravity and a random spin of plus or minus 20. After 3 s
    /// its second child's particles play, after 0.3 s more the sprite hides, and after another 0.3
    /// s the model is reset.
    /// </summary>
    IEnumerator DeactivateJetPack () {
        deactivateRunning = true;
        jetPackParticleObject.SetActive (false);
        jetPackObject.transform.parent = null;
        jetPackObject.GetComponent<Rigidbody2D> ().isKinematic = false;
        jetPackObject.GetComponent<Rigidbody2D> ().velocity = rBody.velocity;
        jetPackObject.GetComponent<Rigidbody2D> ().AddForce (new Vector2 (0, (!gravityInversed ? 10 : 0)), ForceMode2D.Impulse);
        jetPackObject.GetComponent<Rigidbody2D> ().AddTorque (randomDirection [Random.Range (0, randomDirection.Length)], ForceMode2D.Force);
        yield return new WaitForSeconds (3f);
        jetPackObject.transform.GetChild (1).GetComponent<ParticleSystem> ().Play ();
        yield return new WaitForSeconds (0.3f);
        jetPackObject.GetComponent<SpriteRenderer> ().enabled = false;
        yield return new WaitForSeconds (0.3f);
        SetJetPackToOriginal ();
    }

    /// <summary>
    /// Puts the jetpack model back, hidden and kinematic, under the character's first child at a
    /// fixed local pose with no rotation. It clears deactivateRunning so a new pickup does not
    /// reset it again.
    /// </summary>
    void SetJetPackToOriginal () {
        StopCoroutine ("DeactivateJetPack");
        jetPackObject.SetActive (false);
        jetPackObject.GetComponent<SpriteRenderer> ().enabled = true;
        jetPackObject.transform.SetParent (transform.GetChild (0).transform);
        jetPackObject.GetComponent<Rigidbody2D> ().isKinematic = true;
        jetPackObject.transform.rotation = new Quaternion ();
        jetPackObject.transform.localPosition = new Vector3 (-0.3f, 1.28f, 0);
        jetPackObject.transform.localScale = new Vector3 (1, 1.1f, 1);
        deactivateRunning = false;
    }
    /// <summary>
    /// The inversing argument is not read. The target is 180 degrees when gravityInversed is
    /// already set, otherwise 0, so this must run after InverseGravity.
    /// </summary>
    public void InverseGravityRotate (bool inversing) {
        Quaternion newRotation;
        if (gravityInversed) {
            newRotation = Quaternion.Euler (new Vector3 (0, 0, 180));
        } else {
            newRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
        }
        StartCoroutine (GravityRotate (newRotation, 0.4f));
    }
    /// <summary>
    /// Unfreezes rotation and turns the body by fixed steps, one per physics step, lerping the Z
    /// Euler angle. Example: 0.4 s at a 0.02 s fixed step takes about 20 steps. Rotation is frozen
    /// again at the end.
    /// </summary>
    IEnumerator GravityRotate (Quaternion rotation, float duration) {
        float timer = 0;
        Quaternion originalRotation = transform.rotation;
        rBody.freezeRotation = false;
        while (timer <= duration) {
            timer += Time.fixedDeltaTime;
            rBody.MoveRotation (Mathf.Lerp (originalRotation.eulerAngles.z, rotation.eulerAngles.z, timer / duration));
            yield return new WaitForFixedUpdate ();
        }
        rBody.freezeRotation = true;
    }
    /// <summary>
    /// Flips the sign of take-off speed, lift and gravity scale together, so jump code works
    /// unchanged upside down. It mirrors x scale and writes 1 to y and z.
    /// </summary>
    public void InverseGravity (bool inversing) {
        minJump *= -1;
        jumpAccSpeed *= -1;
        rBody.gravityScale *= -1;
        gravityInversed = !gravityInversed;
        transform.localScale = new Vector3 (transform.localScale.x * -1, 1, 1);
    }
    /// <summary>
    /// Turning round flips the sign of runningDirection and mirrors x scale, so the sprite faces
    /// the new way.
    /// </summary>
    public void InverseRunningDirection () {
        transform.position = transform.position;
        runningDirection = -runningDirection;
        transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
    }
    /// <summary>
    /// Starts a squash: the pivot object goes back to its default scale, and UpdateJumpAnim then
    /// plays the two phases.
    /// </summary>
    private void BeginJumpAnim () {
        jumpTimer = 0;
        parts.pivotChangerObj.transform.localScale = defaultLocalScale;
        defLocalScale = defaultLocalScale;
        scaledDown = false;
    }
    /// <summary>
    /// Two 0.05 s phases: the y scale shrinks by 0.35, then grows back. The timer resets between
    /// them, and the animation goes idle once the grow phase passes 0.05.
    /// </summary>
    private void UpdateJumpAnim () {
        if (!scaledDown || jumpTimer < 0.05) {
            jumpTimer += Time.deltaTime;
            if (!scaledDown) {
                parts.pivotChangerObj.transform.localScale = Vector3.Lerp (defLocalScale, new Vector3 (defLocalScale.x, defLocalScale.y - 0.35F, defLocalScale.z), jumpTimer / 0.05f);
                if (jumpTimer >= 0.05) {
                    scaledDown = true;
                    jumpTimer = 0;
                }
            } else {
                parts.pivotChangerObj.transform.localScale = Vector3.Lerp (new Vector3 (defLocalScale.x, defLocalScale.y - 0.35F, defLocalScale.z), defLocalScale, jumpTimer / 0.05f);
            }
        }

    }
    /// <summary>
    /// While an effect is running, a new hit only resets the timer, extending it without a second
    /// coroutine. Otherwise it starts the effect.
    /// </summary>
    public void SetMinJumpMultiplyer () {
        if (blackTarTimer > 0 && blackTarTimer < blackTarLastingTime) {
            //just add more time
            blackTarTimer = 0; //reset timer and
        } else {
            //start coroutine
            StartCoroutine (MinJumpMultiplyerCoroutine ());
        }
    }
    /// <summary>
    /// Holds the multiplier at 0.2. Each step adds one frame's deltaTime and then waits 0.1 s,
    /// until the timer reaches blackTarLastingTime; then the timer and multiplier are reset.
    /// </summary>
    IEnumerator MinJumpMultiplyerCoroutine () {
        minJumpMultiplyer = 0.2f; //apply effect
        while (blackTarTimer < blackTarLastingTime) {
            blackTarTimer += Time.deltaTime;
            yield return new WaitForSeconds (0.1f);
        }
        blackTarTimer = 0; //reset timer and
        minJumpMultiplyer = 1;
        Logger.Log ("done");
        //end coroutine
    }
    /// <summary>
    /// Filled in Awake from the worn helmet's scale and local position. Dropped helmets are
    /// restored to them.
    /// </summary>
    Vector3 optimalHelmetScale = Vector3.zero;
    Vector3 helmetLocalPosition;
    /// <summary>
    /// The first pickup puts the helmet on; in endless mode it also clears the UI helmet icon's
    /// material through SetUIMaterial.
    /// </summary>
    public void HelmetPickedUp () {
        if (!wearingHelmet) {
            wearingHelmet = true;
            helmet.SetActive (true);
            GetComponent<CharacterParts> ().head.gameObject.SetActive (false);
            if (PluginManager.endlessModeOn)
                SetUIMaterial ();
        }
        // Every pickup raises the counter, even when a helmet is already worn. Only endless mode
        // shows it: Start finds the UI there alone.
        helmetPickupCount++;
        if (PluginManager.endlessModeOn)
            uiHandler.actualPopulation.text = helmetPickupCount.ToString ();
    }
    /// <summary>
    /// In endless mode, the number of helmet hits this character can still absorb. Start counts a
    /// starting helmet, each pickup adds one, each absorbed hit in Die subtracts one.
    /// </summary>
    public int helmetPickupCount = 0;
    private UIHandler uiHandler;
    /// <summary>
    /// Start and HelmetPickedUp call it with no material, passing null. Die passes the UI handler's
    /// own material when the last helmet is spent.
    /// </summary>
    private void SetUIMaterial (Material material = null) {
        uiHandler.helmetImage.material = material;
    }
}
