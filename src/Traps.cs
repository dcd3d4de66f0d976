/// <summary>
/// Trap behaviours for a 2D level, each reacting to trigger contact with colliders tagged "Player"
/// and acting on their CharacterMover. Pressure plates, bear, tar, contact-kill and mine traps each
/// work alone. LaserTrap, ArcKillCollider and LaserTrapSound cooperate inside one hierarchy: the
/// switch's Awake collects its sibling trap objects, pairs their red and blue arcs, adds a
/// LightningVisibilityTester to each trap and applies the initial state. SwitchLaserTrap then
/// drives arc visibility, colors, particles and the hum, and ArcKillCollider finds that trap's
/// sound, sprite and tester through its parents. Switches are recorded in GameStateController by
/// the trap's index in MapContainer, and ResetLaserTrap and ResetMine put traps back.
/// </summary>
public class ActiveTrap : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// With activate, ActivateTrap enables the trap's CircleCollider2D; any other value disables
    /// it.
    /// </summary>
    public TrapActivator activatorType;

    /// <summary>
    /// Only up raises the plate by one unit on contact; every other value lowers it by one unit.
    /// </summary>
    public ActivatorMoveDirection activatorMoveTo;

    /// <summary>
    /// Only up negates trapDrawBackAmount in MoveTrap, so the trap travels along the plate's up
    /// axis; otherwise it travels against it.
    /// </summary>
    public TrapMoveDirection trapMoveTo;

    public UnityEngine.GameObject trap;

    /// <summary>
    /// Set once at the start of MoveTrap and used as the fixed end point of the lerp.
    /// </summary>
    private UnityEngine.Vector3 tarPosition;

    /// <summary>
    /// The move lasts 1 / trapDrawBackSpeed seconds, e.g. 2 gives 0.5 s.
    /// </summary>
    public float trapDrawBackSpeed = 1f;

    public float trapDrawBackAmount = 1f;

    /// <summary>
    /// Any player presses the plate, but only the leading player's contact fires the trap.
    /// </summary>
    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;
        // The plate's collider is turned off at once, so it reacts to only one contact.
        base.GetComponent<UnityEngine.BoxCollider2D>().enabled = false;
        base.gameObject.transform.position += new UnityEngine.Vector3(0f, (activatorMoveTo != ActivatorMoveDirection.up) ? (-1f) : 1f, 0f);
        base.gameObject.GetComponent<UnityEngine.SpriteRenderer>().color = UnityEngine.Color.green;
        CharacterMover mover = other.GetComponent<CharacterMover>();
        // A non-leading player still uses up the plate without moving the trap.
        if (mover == CharacterHandler.Instance.leadingPlayer)
        {
            ActivateTrap();
        }
    }

    private void ActivateTrap()
    {
        // Runs before the move starts, so the collider state is already set while the trap
        // travels.
        trap.GetComponent<UnityEngine.CircleCollider2D>().enabled = (activatorType == TrapActivator.activate);
        StartCoroutine(MoveTrap());
    }

    private System.Collections.IEnumerator MoveTrap()
    {
        trapDrawBackAmount *= ((trapMoveTo != TrapMoveDirection.up) ? 1 : (-1));
        float timer = 0f;
        // Offset uses the plate's own up axis, not the trap's. With amount 1 and no negation, the
        // trap ends one unit below its start in the plate's frame.
        tarPosition = trap.transform.position - base.transform.up * trapDrawBackAmount;
        UnityEngine.Vector3 oldPos = trap.transform.position;
        // Vector3.Lerp clamps its factor to 1, so the last frame, whose timer overshoots, lands
        // exactly on tarPosition.
        while (timer <= 1f / trapDrawBackSpeed)
        {
            timer += UnityEngine.Time.deltaTime;
            trap.transform.position = UnityEngine.Vector3.Lerp(oldPos, tarPosition, timer / (1f / trapDrawBackSpeed));
            yield return null;
        }
    }
}
/// <summary>
/// Kills the first player that touches it, then disables its collider and shows activatedSprite, so
/// it fires once.
/// </summary>
public class BearTrap : UnityEngine.MonoBehaviour
{
    public UnityEngine.Sprite activatedSprite;

    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<CharacterMover>().Die(true, false, true, false, false);
            base.GetComponent<UnityEngine.BoxCollider2D>().enabled = false;
            base.GetComponent<UnityEngine.SpriteRenderer>().sprite = activatedSprite;
        }
    }
}
/// <summary>
/// One-use tar pool: the first player contact slows every character near it, then the pool hides
/// itself.
/// </summary>
public class BlackTarTrap : UnityEngine.MonoBehaviour
{
    private UnityEngine.Collider2D[] colliders;

    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // The 3-unit circle is centred on the pool's box, not on the player, so several
            // characters can be hit at once.
            colliders = UnityEngine.Physics2D.OverlapCircleAll(base.GetComponent<UnityEngine.BoxCollider2D>().bounds.center, 3f);
            foreach (UnityEngine.Collider2D collider2D in colliders)
            {
                // A character can own several colliders inside the circle; matching only
                // physicalCollider applies the effect once per character.
                if (collider2D.GetComponent<CharacterMover>() != null && collider2D == collider2D.GetComponent<CharacterMover>().physicalCollider)
                {
                    collider2D.GetComponent<CharacterMover>().SetMinJumpMultiplyer();
                }
            }
            // Both collider and renderer are turned off, so the pool neither triggers again nor
            // shows.
            base.GetComponent<UnityEngine.BoxCollider2D>().enabled = false;
            base.GetComponent<UnityEngine.SpriteRenderer>().enabled = false;
        }
    }
}
public class KillOnContact : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Passed as Die's second argument for every player that enters the trigger.
    /// </summary>
    public bool evenWithHelmet;

    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<CharacterMover>().Die(true, evenWithHelmet, true, false, false);
        }
    }
}
/// <summary>
/// Kill box on one laser arc: kills a touching player, spawns a particle effect at the victim and
/// starts an overheating pause before it can kill again.
/// </summary>
public class ArcKillCollider : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject killParticle;

    private UnityEngine.BoxCollider2D coll;

    private LaserTrapSound lTrapSound;

    private UnityEngine.SpriteRenderer trapSprite;

    private LightningVisibilityTester vTester;

    private LaserTrap lTrap;

    /// <summary>
    /// Replaced in Overheated by the trap's actual sprite color before any tint is applied.
    /// </summary>
    private UnityEngine.Color defLaserColor = UnityEngine.Color.red;

    private void Start()
    {
        // Expects the kill box to sit under an arc that sits under the trap object holding
        // LaserTrapSound, SpriteRenderer and the LightningVisibilityTester that LaserTrap.Awake
        // adds.
        lTrapSound = base.transform.parent.parent.GetComponent<LaserTrapSound>();
        coll = base.GetComponent<UnityEngine.BoxCollider2D>();
        trapSprite = lTrapSound.GetComponent<UnityEngine.SpriteRenderer>();
        vTester = lTrapSound.GetComponent<LightningVisibilityTester>();
        lTrap = lTrapSound.transform.parent.GetComponentInChildren<LaserTrap>();
    }

    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<CharacterMover>().Die(true, false, false, false, true);
            // Parented to the kill box with world position kept, then moved to the centre of the
            // victim's collider.
            UnityEngine.GameObject killEffect = UnityEngine.Object.Instantiate(killParticle, base.transform, worldPositionStays: true);
            killEffect.transform.position = other.bounds.center;
            killEffect.SetActive(value: true);
            StartCoroutine(Overheated());
        }
    }

    /// <summary>
    /// Disables the kill box for laserOverheatingTime seconds while fading arcs and sparks along
    /// laserOverHeatingCurve and tinting the trap sprite.
    /// </summary>
    private System.Collections.IEnumerator Overheated()
    {
        coll.enabled = false;
        // Saved before the tint so the sprite can be restored at the end.
        defLaserColor = trapSprite.color;
        trapSprite.color = ConfigDatabase.Instance.laserOverheatingColor;
        // The bolt tint is read once from the first bolt; later frames keep its RGB and change
        // only alpha.
        UnityEngine.Color defLightingColor = vTester.lBoltScripts[0].GetComponent<UnityEngine.LineRenderer>().material.GetColor("_TintColor");
        float timer = 0f;
        // Curve input is timer / laserOverheatingTime, running from 0 to about 1.
        while (timer <= ConfigDatabase.Instance.laserOverheatingTime)
        {
            for (int i = 0; i < vTester.lBoltScripts.Length; i++)
            {
                if (vTester.lBoltScripts[i].lineRenderer != null)
                {
                    vTester.lBoltScripts[i].lineRenderer.material.SetColor("_TintColor", new UnityEngine.Color(defLightingColor.r, defLightingColor.g, defLightingColor.b, ConfigDatabase.Instance.laserOverHeatingCurve.Evaluate(timer / ConfigDatabase.Instance.laserOverheatingTime)));
                }
            }
            for (int j = 0; j < vTester.ownSparkSpriteRendereres.Count; j++)
            {
                vTester.ownSparkSpriteRendereres[j].color = new UnityEngine.Color(1f, 1f, 1f, ConfigDatabase.Instance.laserOverHeatingCurve.Evaluate(timer / ConfigDatabase.Instance.laserOverheatingTime));
            }
            // The sprite fades in over the first tenth and out over the last tenth. With 2 s: 0 to
            // 0.2 s lerps toward the overheat color, and at 1.9 s the fade-out factor is (1.9 -
            // 1.8) / 0.2 = 0.5.
            if (timer < ConfigDatabase.Instance.laserOverheatingTime / 10f)
            {
                trapSprite.color = UnityEngine.Color.Lerp(defLaserColor, ConfigDatabase.Instance.laserOverheatingColor, timer / (ConfigDatabase.Instance.laserOverheatingTime / 10f));
            }
            else if (timer > ConfigDatabase.Instance.laserOverheatingTime * 0.9f)
            {
                trapSprite.color = UnityEngine.Color.Lerp(ConfigDatabase.Instance.laserOverheatingColor, defLaserColor, (timer - ConfigDatabase.Instance.laserOverheatingTime * 0.9f) / (ConfigDatabase.Instance.laserOverheatingTime / 10f));
            }
            // Timer grows after the colors are applied, so the first frame uses factor 0 and shows
            // defLaserColor.
            timer += UnityEngine.Time.deltaTime;
            yield return null;
        }
        // Restoring the collider last keeps the arc harmless for the whole overheat.
        coll.enabled = true;
        trapSprite.color = defLaserColor;
    }
}
/// <summary>
/// Switch object for a group of laser traps: its siblings are the traps, and each trap holds a red
/// and a blue arc with kill box and end point.
/// </summary>
public class LaserTrap : UnityEngine.MonoBehaviour
{
    public bool switchable = true;

    [UnityEngine.Space(10f)]
    public bool switchMoreThanOnce;

    [UnityEngine.Space(10f)]
    public SwitchTo switchTurn;

    [UnityEngine.Space(10f)]
    public TrapActivator activatorType;

    [UnityEngine.Space(10f)]
    public ActiveArc activeArc;

    [UnityEngine.Space(10f)]
    public UnityEngine.Sprite switchOn;

    public UnityEngine.Sprite switchCenter;

    public UnityEngine.Sprite switchOff;

    [UnityEngine.Space(10f)]
    public System.Collections.Generic.List<UnityEngine.GameObject> traps;

    [UnityEngine.Space(10f)]
    public UnityEngine.Color colorOn = UnityEngine.Color.yellow;

    public UnityEngine.Color colorOff = new UnityEngine.Color(0.169f, 0.169f, 0.169f, 1f);

    [UnityEngine.Space(10f)]
    public UnityEngine.Color flipColorFrom = UnityEngine.Color.green;

    public UnityEngine.Color flipColorTo = UnityEngine.Color.cyan;

    /// <summary>
    /// Filled in pairs per trap, red at even index and blue at odd, which is what j % 2 in
    /// SwitchLaserTrap relies on.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.Transform> electricArcList = new System.Collections.Generic.List<UnityEngine.Transform>();

    /// <summary>
    /// Parallel to electricArcList: index i holds that arc's kill box.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.Transform> killBoxList = new System.Collections.Generic.List<UnityEngine.Transform>();

    /// <summary>
    /// Parallel to electricArcList: index i holds that arc's end point.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.Transform> endList = new System.Collections.Generic.List<UnityEngine.Transform>();

    public System.Collections.Generic.List<UnityEngine.Sprite> electricSpark;

    private System.Collections.Generic.List<SpriteAnimator> spriteAnimators = new System.Collections.Generic.List<SpriteAnimator>();

    private SpriteAnimator spriteAnimator;

    [UnityEngine.HideInInspector]
    public bool switchedState;

    public UnityEngine.GameObject switchEffectOff;

    public UnityEngine.GameObject switchEffectOn;

    public UnityEngine.GameObject switchEffectFlip;

    public System.Collections.Generic.List<UnityEngine.GameObject> switchElectricEffectList = new System.Collections.Generic.List<UnityEngine.GameObject>();

    public UnityEngine.GameObject switchElectricEffect;

    private float distance;

    private UnityEngine.Transform parent;

    private UnityEngine.AudioClip clip;

    private UnityEngine.BoxCollider2D switchBoxCollider2d;

    private UnityEngine.SpriteRenderer switchSpriteRenderer;

    /// <summary>
    /// Set by any player switch; ResetLaserTrap uses it to know whether to reapply the default
    /// state.
    /// </summary>
    private bool shouldBeSwitched;

    /// <summary>
    /// Tells OnTriggerEnter2D which side of the switch the player must come from.
    /// </summary>
    private bool mirrored;

    private void Awake()
    {
        switchBoxCollider2d = base.gameObject.GetComponent<UnityEngine.BoxCollider2D>();
        switchSpriteRenderer = base.gameObject.GetComponent<UnityEngine.SpriteRenderer>();
        // The clip is cached before the EventBasedPlayer component is destroyed, and SwitchTurn
        // plays it later.
        clip = base.gameObject.GetComponent<EventBasedPlayer>().soundEntries[0].audioClip;
        UnityEngine.Object.Destroy(base.gameObject.GetComponent<EventBasedPlayer>());
        // Overwrites whatever the inspector set for these effect prefabs.
        switchEffectOff = UnityEngine.Resources.Load<UnityEngine.GameObject>("switcheffects/SwitchOffEffect");
        switchEffectOn = UnityEngine.Resources.Load<UnityEngine.GameObject>("switcheffects/SwitchOnEffect");
        switchEffectFlip = UnityEngine.Resources.Load<UnityEngine.GameObject>("switcheffects/SwitchFlipEffect");
        switchElectricEffect = UnityEngine.Resources.Load<UnityEngine.GameObject>("switcheffects/SwitchElectricEffect");
        UnityEngine.GameObject switchEffect = UnityEngine.Object.Instantiate(switchElectricEffect, base.transform, worldPositionStays: false);
        switchEffect.transform.localPosition = new UnityEngine.Vector3(0f, -0.64f, -1f);
        switchElectricEffectList.Add(switchEffect);
        parent = base.transform.parent;
        for (int i = 0; i < parent.childCount; i++)
        {
            if (!parent.GetChild(i).name.Equals("switch"))
            {
                traps.Add(parent.GetChild(i).gameObject);
            }
        }
        for (int i = 0; i < traps.Count; i++)
        {
            // Trap objects are tagged "Ground".
            traps[i].gameObject.tag = "Ground";
        }
        for (int i = 0; i < traps.Count; i++)
        {
            UnityEngine.GameObject trapEffect = UnityEngine.Object.Instantiate(switchElectricEffect, traps[i].transform, worldPositionStays: false);
            trapEffect.transform.localPosition = UnityEngine.Vector3.zero;
            switchElectricEffectList.Add(trapEffect);
        }
        int arcIndex = 0;
        // arcIndex advances twice per trap, so each kill box and end point is searched under the
        // arc just added.
        for (int i = 0; i < traps.Count; i++)
        {
            electricArcList.Add(traps[i].transform.Find("electricArcRed"));
            killBoxList.Add(electricArcList[arcIndex].Find("RedKillBox"));
            endList.Add(electricArcList[arcIndex].Find("RedLightningEnd"));
            arcIndex++;
            electricArcList.Add(traps[i].transform.Find("electricArcBlue"));
            killBoxList.Add(electricArcList[arcIndex].Find("BlueKillBox"));
            endList.Add(electricArcList[arcIndex].Find("BlueLightningEnd"));
            arcIndex++;
        }
        for (int i = 0; i < traps.Count; i++)
        {
            LightningVisibilityTester lightningVisibilityTester = traps[i].AddComponent<LightningVisibilityTester>();
            lightningVisibilityTester.lBoltScripts = traps[i].GetComponentsInChildren<DigitalRuby.LightningBolt.LightningBoltScript>();
        }
        for (int i = 0; i < endList.Count; i++)
        {
            endList[i].transform.localScale = new UnityEngine.Vector3(2f, 2f, 1f);
            // The end point's grandparent is the trap, which now has a tester, so spark renderers
            // are registered for ArcKillCollider's fade.
            endList[i].gameObject.transform.parent.parent.GetComponent<LightningVisibilityTester>().ownSparkSpriteRendereres.Add(endList[i].gameObject.AddComponent<UnityEngine.SpriteRenderer>());
            endList[i].gameObject.AddComponent<SpriteAnimator>();
            spriteAnimator = endList[i].gameObject.GetComponent<SpriteAnimator>();
            spriteAnimators.Add(spriteAnimator);
            spriteAnimator.sprites = new System.Collections.Generic.List<UnityEngine.Sprite>();
            for (int j = 0; j < electricSpark.Count; j++)
            {
                spriteAnimator.sprites.Add(electricSpark[j]);
            }
            spriteAnimator.nextStateTime = 0.045f;
            spriteAnimator.StartPlaying();
        }
        // Kill box sized from arc length d: t = InverseLerp(0, 100, d), clamped to 0..1. For d =
        // 20, t = 0.2, height 20 * 1.1 = 22, centre at 0.56 of the way to the end, chaos 0.04.
        for (int i = 0; i < electricArcList.Count; i++)
        {
            distance = UnityEngine.Vector2.Distance(electricArcList[i].position, endList[i].position);
            float t = UnityEngine.Mathf.InverseLerp(0f, 100f, distance);
            distance *= 1f + t / 2f;
            killBoxList[i].gameObject.GetComponent<UnityEngine.BoxCollider2D>().size = new UnityEngine.Vector2(1f, distance);
            killBoxList[i].position = UnityEngine.Vector2.Lerp(electricArcList[i].position, endList[i].position, 0.6f - t * 0.2f);
            DigitalRuby.LightningBolt.LightningBoltScript leftBolt = electricArcList[i].transform.Find("SimpleLightningBoltPrefabLeft").gameObject.GetComponent<DigitalRuby.LightningBolt.LightningBoltScript>();
            DigitalRuby.LightningBolt.LightningBoltScript rightBolt = electricArcList[i].transform.Find("SimpleLightningBoltPrefabRight").gameObject.GetComponent<DigitalRuby.LightningBolt.LightningBoltScript>();
            leftBolt.ChaosFactor = 0.05f - t / 20f;
            rightBolt.ChaosFactor = 0.05f - t / 20f;
            leftBolt.Generations = 1;
            rightBolt.Generations = 1;
            rightBolt.StartPosition = new UnityEngine.Vector3(0.19f, 0.1f, 0.5f);
            leftBolt.StartPosition = new UnityEngine.Vector3(-0.13f, 0.08f, 0.5f);
        }
        // Applies the default state with switched false and leaves switchedState true.
        SwitchLaserTrap();
        if (!switchable)
        {
            // A non-switchable group keeps its default lasers while the switch object is hidden.
            base.gameObject.SetActive(value: false);
        }
    }

    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;
        // Each branch switches when the player enters from one side while the sprite shows
        // switchOn, or from the other while it shows switchOff.
        if (mirrored)
        {
            if (other.transform.position.x > base.transform.position.x && switchSpriteRenderer.sprite == switchOn)
            {
                // SwitchTurn runs up to its first yield inside StartCoroutine and sets
                // switchCenter, so the second check below cannot also fire on the same contact.
                SwitchLaserTrap(switched: true);
            }
            if (!(other.transform.position.x < base.transform.position.x) || !(switchSpriteRenderer.sprite == switchOff))
                return;
            SwitchLaserTrap(switched: true);
        }
        else
        {
            if (other.transform.position.x < base.transform.position.x && switchSpriteRenderer.sprite == switchOn)
            {
                SwitchLaserTrap(switched: true);
            }
            if (!(other.transform.position.x > base.transform.position.x) || !(switchSpriteRenderer.sprite == switchOff))
                return;
            SwitchLaserTrap(switched: true);
        }
    }

    /// <summary>
    /// Sets the approach side, starts the switch particles for every type except activate, and if a
    /// player switched the group, re-enables the switch and reapplies the non-switched branch.
    /// </summary>
    public void ResetLaserTrap(bool _mirrored)
    {
        mirrored = _mirrored;
        SetSwitchElectricEffectOnEndless();
        if (shouldBeSwitched)
        {
            shouldBeSwitched = false;
            switchBoxCollider2d.enabled = true;
            SwitchLaserTrap();
        }
    }

    /// <summary>
    /// With switched false, only flip arcs depend on switchedState; activate and deactivate show
    /// their defaults.
    /// </summary>
    public void SwitchLaserTrap(bool switched = false)
    {
        if (switched)
        {
            switchBoxCollider2d.enabled = false;
            StartCoroutine(SwitchTurn());
            // The index in MapContainer is added if absent and removed if present, so the list
            // holds traps switched an odd number of times.
            int trapIndex = MapContainer.Instance.laserTraps.IndexOf(this);
            if (GameStateController.Instance.laserTrapsNeedsToSwitched.Contains(trapIndex))
            {
                GameStateController.Instance.laserTrapsNeedsToSwitched.Remove(trapIndex);
            }
            else
            {
                GameStateController.Instance.laserTrapsNeedsToSwitched.Add(trapIndex);
            }
            shouldBeSwitched = true;
        }
        else
        {
            // Only the non-switched path sets the sprite here; a player switch leaves that to
            // SwitchTurn.
            switchSpriteRenderer.sprite = (switchTurn != SwitchTo.on) ? (switchedState ? switchOn : switchOff) : (switchedState ? switchOff : switchOn);
            if (!switchMoreThanOnce)
            {
                // Without switchMoreThanOnce the collider is on only while switchedState is false.
                switchBoxCollider2d.enabled = !switchedState;
            }
        }
        switch (activatorType)
        {
            case TrapActivator.activate:
                switchSpriteRenderer.color = (switched ? (switchedState ? colorOn : colorOff) : colorOff);
                break;
            case TrapActivator.deactivate:
                switchSpriteRenderer.color = (switched ? (switchedState ? colorOff : colorOn) : colorOn);
                break;
            case TrapActivator.flip:
                switchSpriteRenderer.color = (switched ? (switchedState ? flipColorTo : flipColorFrom) : flipColorFrom);
                break;
        }
        for (int i = 0; i < traps.Count; i++)
        {
            switch (activatorType)
            {
                case TrapActivator.activate:
                    traps[i].GetComponent<UnityEngine.SpriteRenderer>().color = (switched ? (switchedState ? colorOn : colorOff) : colorOff);
                    // Hum plays only while the lasers are live, as the arcs below are: after an
                    // odd number of switches for activate, after an even number (none included)
                    // for deactivate, and always for flip.
                    traps[i].GetComponent<LaserTrapSound>().PlayLaserLoop(switched && switchedState);
                    break;
                case TrapActivator.deactivate:
                    traps[i].GetComponent<UnityEngine.SpriteRenderer>().color = (switched ? (switchedState ? colorOff : colorOn) : colorOn);
                    traps[i].GetComponent<LaserTrapSound>().PlayLaserLoop(!switched || !switchedState);
                    break;
                case TrapActivator.flip:
                    traps[i].GetComponent<UnityEngine.SpriteRenderer>().color = (switched ? (switchedState ? flipColorTo : flipColorFrom) : flipColorFrom);
                    traps[i].GetComponent<LaserTrapSound>().PlayLaserLoop(playLaser: true);
                    break;
            }
        }
        for (int j = 0; j < electricArcList.Count; j++)
        {
            switch (activatorType)
            {
                case TrapActivator.activate:
                    // Even indices are red arcs and odd are blue. Activate shows the chosen arcs
                    // only on a player switch with switchedState true.
                    if (j % 2 == 0)
                    {
                        electricArcList[j].gameObject.SetActive(switched && (activeArc == ActiveArc.redActive || activeArc == ActiveArc.bothActive) && switchedState);
                        break;
                    }
                    electricArcList[j].gameObject.SetActive(switched && (activeArc == ActiveArc.blueActive || activeArc == ActiveArc.bothActive) && switchedState);
                    break;
                case TrapActivator.deactivate:
                    if (j % 2 == 0)
                    {
                        electricArcList[j].gameObject.SetActive((!switched || !switchedState) && (activeArc == ActiveArc.redActive || activeArc == ActiveArc.bothActive));
                        break;
                    }
                    electricArcList[j].gameObject.SetActive((!switched || !switchedState) && (activeArc == ActiveArc.blueActive || activeArc == ActiveArc.bothActive));
                    break;
                case TrapActivator.flip:
                    // Flip alternates colors. With redActive, red shows when switchedState is
                    // true; with any other value, blue does.
                    if (activeArc == ActiveArc.redActive)
                    {
                        if (j % 2 == 0)
                        {
                            electricArcList[j].gameObject.SetActive(switchedState);
                        }
                        else
                        {
                            electricArcList[j].gameObject.SetActive(!switchedState);
                        }
                    }
                    else if (j % 2 == 0)
                    {
                        electricArcList[j].gameObject.SetActive(!switchedState);
                    }
                    else
                    {
                        electricArcList[j].gameObject.SetActive(switchedState);
                    }
                    break;
            }
        }
        // Uses switchedState before the flip below, the same condition as arc visibility.
        SetSwitchElectricEffect();
        switchedState = !switchedState;
    }

    /// <summary>
    /// Spawns the matching text effect, shows the center sprite for 0.04 s, then the opposite
    /// sprite, and after 1.5 s more enables the collider only if switchMoreThanOnce.
    /// </summary>
    private System.Collections.IEnumerator SwitchTurn()
    {
        UnityEngine.GameObject switchTextEffect = UnityEngine.Object.Instantiate((activatorType == TrapActivator.flip) ? switchEffectFlip : ((activatorType != TrapActivator.activate) ? (switchedState ? switchEffectOff : switchEffectOn) : (switchedState ? switchEffectOn : switchEffectOff)), new UnityEngine.Vector2(base.transform.position.x, base.transform.position.y), UnityEngine.Quaternion.identity);
        StartCoroutine(DestroySwitchTextEffect(switchTextEffect));
        // Read before the sprite becomes switchCenter, so the new sprite is the opposite of the
        // old one.
        bool switchTurnedOff = switchSpriteRenderer.sprite.Equals(switchOff);
        switchSpriteRenderer.sprite = switchCenter;
        SoundManager.Instance.CreateOneShot(clip, 1f, 1f, AudioConfigDatabase.Instance.GetAudioMixerGroup(AudioMixerGroupTypes.Ambient));
        yield return new UnityEngine.WaitForSeconds(0.04f);
        switchSpriteRenderer.sprite = (switchTurnedOff ? switchOn : switchOff);
        yield return new UnityEngine.WaitForSeconds(1.5f);
        switchBoxCollider2d.enabled = switchMoreThanOnce;
    }

    private System.Collections.IEnumerator DestroySwitchTextEffect(UnityEngine.GameObject go)
    {
        // Each text effect is destroyed about 2.5 s after spawning, counted in frame time.
        float timer = 0f;
        while (timer < 2.5f)
        {
            timer += UnityEngine.Time.deltaTime;
            yield return null;
        }
        UnityEngine.Object.Destroy(go);
    }

    private void SetSwitchElectricEffect()
    {
        for (int i = 0; i < switchElectricEffectList.Count; i++)
        {
            // Activate plays particles when switchedState is true, deactivate when false, flip
            // always.
            if ((switchedState && activatorType == TrapActivator.activate) || (!switchedState && activatorType == TrapActivator.deactivate) || activatorType == TrapActivator.flip)
            {
                switchElectricEffectList[i].GetComponent<UnityEngine.ParticleSystem>().Play(withChildren: true);
            }
            else
            {
                switchElectricEffectList[i].GetComponent<UnityEngine.ParticleSystem>().Stop(withChildren: true);
            }
        }
    }

    private void SetSwitchElectricEffectOnEndless()
    {
        for (int i = 0; i < switchElectricEffectList.Count; i++)
        {
            // Every type except activate plays its particles after a reset.
            if (activatorType != TrapActivator.activate)
            {
                switchElectricEffectList[i].GetComponent<UnityEngine.ParticleSystem>().Play(withChildren: true);
            }
            else
            {
                switchElectricEffectList[i].GetComponent<UnityEngine.ParticleSystem>().Stop(withChildren: true);
            }
        }
    }
}
public class LaserTrapGizmo : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Fields here are only flags and object references; no behaviour uses them in this class.
    /// </summary>
    public bool drawRed;

    public bool drawBlue;

    public UnityEngine.GameObject electricArcRed;

    public UnityEngine.GameObject redEnd;

    public UnityEngine.GameObject electricArcBlue;

    public UnityEngine.GameObject blueEnd;
}
/// <summary>
/// Per-trap hum: while enabled by PlayLaserLoop, polls the camera distance and starts or stops one
/// looped sound keyed by a per-trap ID.
/// </summary>
public class LaserTrapSound : UnityEngine.MonoBehaviour
{
    private bool playing;

    private string uniqueLaserTrapSoundID = string.Empty;

    private UnityEngine.Camera mainCam;

    /// <summary>
    /// Cleared when the checker stops, so OnEnable can tell whether to restart it.
    /// </summary>
    private UnityEngine.Coroutine distanceChecker;

    private void Awake()
    {
        GameStateController.Instance.OnGameEnding += GameEnding;
        GameStateController.Instance.OnGamePaused += GamePaused;
    }

    public void PlayLaserLoop(bool playLaser)
    {
        // The camera is fetched again on each call, since CheckDistance reads it.
        mainCam = UnityEngine.Camera.main;
        if (playLaser)
        {
            // Started by name so the string form of StopCoroutine can stop it.
            distanceChecker = StartCoroutine("CheckDistance");
        }
        else
        {
            StopCoroutine("CheckDistance");
            distanceChecker = null;
            if (playing)
            {
                playing = false;
                SoundManager.Instance.StopLoopedSound("LaserSound" + uniqueLaserTrapSoundID);
            }
        }
    }

    private System.Collections.IEnumerator CheckDistance()
    {
        while (true)
        {
            // In range means within 30 units on both x and y, a square around the camera, checked
            // every 0.5 s.
            if (UnityEngine.Mathf.Abs(base.transform.position.x - mainCam.transform.position.x) < 30f && UnityEngine.Mathf.Abs(base.transform.position.y - mainCam.transform.position.y) < 30f)
            {
                if (!playing)
                {
                    playing = true;
                    // The key combines the current second, millisecond and position, and is stored
                    // so the stop calls use the same name.
                    uniqueLaserTrapSoundID = System.DateTime.Now.Second.ToString() + System.DateTime.Now.Millisecond + base.transform.position;
                    SoundManager.Instance.LoopUntilStopped(AudioConfigDatabase.Instance.laserLoopSound, "LaserSound" + uniqueLaserTrapSoundID);
                }
            }
            else if (playing)
            {
                playing = false;
                SoundManager.Instance.StopLoopedSound("LaserSound" + uniqueLaserTrapSoundID);
            }
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// On game end, stops the distance checker and any hum that is playing.
    /// </summary>
    private void GameEnding(bool win)
    {
        GameStateController.Instance.OnGamePaused -= GamePaused;
        StopCoroutine("CheckDistance");
        if (playing)
        {
            playing = false;
            SoundManager.Instance.StopLoopedSound("LaserSound" + uniqueLaserTrapSoundID);
        }
    }

    /// <summary>
    /// Unity stops coroutines when the object is disabled; if sound was playing, the checker is
    /// restarted here.
    /// </summary>
    private void OnEnable()
    {
        if (playing && distanceChecker == null)
        {
            distanceChecker = StartCoroutine("CheckDistance");
        }
    }

    private void OnDisable()
    {
        if (playing && distanceChecker != null)
        {
            StopCoroutine(distanceChecker);
            distanceChecker = null;
        }
    }

    /// <summary>
    /// Pausing stops the hum and clears playing; the checker starts it again on a later check if
    /// the camera is still in range.
    /// </summary>
    private void GamePaused(bool pause)
    {
        if (pause && playing)
        {
            playing = false;
            SoundManager.Instance.StopLoopedSound("LaserSound" + uniqueLaserTrapSoundID);
        }
    }
}
/// <summary>
/// Blinking mine: any player contact, unless that player is springing, kills every character within
/// 3 units, shakes the camera and hides the mine.
/// </summary>
public class MineTrap : UnityEngine.MonoBehaviour
{
    private UnityEngine.Collider2D[] colliders;

    private CharacterMover character;

    private UnityEngine.BoxCollider2D boxColl;

    private UnityEngine.SpriteRenderer sRenderer;

    private void OnEnable()
    {
        StartCoroutine("Blink");
    }

    private void OnDisable()
    {
        StopCoroutine("Blink");
    }

    /// <summary>
    /// Red and dark gray alternate every 0.3 s while the mine is enabled.
    /// </summary>
    private System.Collections.IEnumerator Blink()
    {
        while (true)
        {
            base.gameObject.GetComponent<UnityEngine.SpriteRenderer>().color = UnityEngine.Color.red;
            yield return new UnityEngine.WaitForSeconds(0.3f);
            base.gameObject.GetComponent<UnityEngine.SpriteRenderer>().color = new UnityEngine.Color(0.169f, 0.169f, 0.169f, 1f);
            yield return new UnityEngine.WaitForSeconds(0.3f);
        }
    }

    private void Awake()
    {
        boxColl = base.GetComponent<UnityEngine.BoxCollider2D>();
        sRenderer = base.GetComponent<UnityEngine.SpriteRenderer>();
    }

    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (!other.CompareTag("Player") || other.GetComponent<CharacterMover>().springing)
            return;
        StopCoroutine("Blink");
        // Backwards, because Die removes the character from the list.
        for (int i = CharacterHandler.Instance.characters.Count - 1; i >= 0; i--)
        {
            // Distance is measured between the centres of the mine's box and each character's
            // physical collider.
            if (UnityEngine.Vector2.Distance(boxColl.bounds.center, CharacterHandler.Instance.characters[i].physicalCollider.bounds.center) <= 3f)
            {
                CharacterHandler.Instance.characters[i].Die(true, false, true, true, false);
            }
        }
        CameraEffects.Instance.Shake(0.7f, 0.2f, 1.5f);
        // Collider and renderer are turned off, so the mine triggers once until ResetMine.
        boxColl.enabled = false;
        sRenderer.enabled = false;
    }

    private void Kill()
    {
        int index = character.index;
        int killed = 0;
        while (killed < ((index <= 0) ? 2 : 3) && CharacterHandler.Instance.characters.Count > 0)
        {
            character = CharacterHandler.Instance.characters[(index > 0) ? (index - 1) : 0];
            character.Die(true, false, true, false, false);
            killed++;
        }
    }

    /// <summary>
    /// Components are fetched here if missing, since Awake may not have run when this is called. It
    /// turns the collider and renderer back on but does not restart Blink.
    /// </summary>
    public void ResetMine()
    {
        if (boxColl == null)
        {
            boxColl = base.GetComponent<UnityEngine.BoxCollider2D>();
        }
        if (sRenderer == null)
        {
            sRenderer = base.GetComponent<UnityEngine.SpriteRenderer>();
        }
        boxColl.enabled = true;
        sRenderer.enabled = true;
    }
}
