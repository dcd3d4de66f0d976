using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles and updates all the characters. Takes input and passes them on to the characters. Manages entry and exit of characters into the mayhem.
/// </summary>
public class CharacterHandler : MonoBehaviour
{
    private static CharacterHandler instance;

    public int Coins;
    public int candiesCollectedThisLevel;
    public int numberOfCharacters = 2;
    public float distanceBetweenCharacters = 1;
    public float jumpVariance = 1;
    public GameObject character;
    public int amountOfCharacterToPool = 40;
    public List<GameObject> characterPool = new List<GameObject>();
    public GameObject spawnPosition;
    public GameObject starGateEffect;

    /// <summary>
    /// A list of all the characters currently in the game. Inactive and animated out characters are deleted from the list.
    /// </summary>
    public List<CharacterMover> characters = new List<CharacterMover>();
    public Action<IDetectionPoint> OnDetectionPointRemoved = delegate { };
    bool xDirectionMirrored = false;
    public bool startWithInversedDirection = false;
    public class BoostData
    {
        public bool helmetActivated = false;
        public bool magnetActiavetd = false;
        public bool tripleJumpActivated = false;
        public bool charDoublerActivated = false;
    }
    public BoostData boostData = new BoostData();
   
    public static float zDistance = 0;
    public float zDifference = 1;
    public float jetPackMeasureFrequenecy = .25f;

    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static CharacterHandler Instance
    {
        get
        {
            if (instance == null)
            {
                // The instance is found lazily, so it can be resolved before this object's own
                // Awake runs.
                instance = FindObjectOfType<CharacterHandler>();
            }
            return instance;
        }
    }

    /// <summary>
    /// If the scene has been started, i.e. if it got past the start screen and the first input. This was not checked with GameStateController.gameIsstarted to avoid circular initialization.
    /// </summary>
    public bool gameStarted;

    /// <summary>
    /// Event that is broadcasted when the leading player takes an input.
    /// </summary>
    public Action<TapPoints> JumpingPointAdded = delegate { };

    /// <summary>
    /// Event that is broadcasted when the leading player releases input.
    /// </summary>
    public Action<TapPoints> ReleasePointAdded = delegate { };

    public Action<TapPoints> MirrorPointAdded = delegate { };

    /// <summary>
    /// Event that is broadcasted when a character interacts with a spring.
    /// </summary>
    public Action<SpringPoint> SpringPointAdded = delegate { };

    public Action<GravityChangePoint> GravityChangePointAdded = delegate { };

    public Action<JetPackCompensationPoint> JetPackCompensationPointAdded = delegate { };

    public Action LeaderStoppedJumping = delegate { };

    public bool tutorialBlockingJump;

    public bool tutorialBlockingInput;

    Coroutine measureCoroutine = null;

    /// <summary>
    /// Prevents multiple checks if more than one character dies in a frame, e. g. after a head on collision.
    /// </summary>
    public bool lastCharacterAlreadyStartedDieing;

    /// <summary>
    /// The first player in the characters list. Returns null if list is empty.
    /// </summary>
    public CharacterMover leadingPlayer
    {
        get
        {     
            if(characters.Count > 0)
            {
                return characters[0];
            } else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// The last player in the characters list. Returns null is list is empty.
    /// </summary>
    public CharacterMover lastPlayer
    {
        get
        {
            if (characters.Count > 0)
            {
                return characters[characters.Count - 1];
            }
            else
            {
                return null;
            }
        }
    }

    private void OnEnable()
    {
        // These subscriptions are never removed in the code shown, so each enable adds another
        // handler.
        InputManager.Instance.OnClick += OnClick;
        InputManager.Instance.OnClickUp += OnClickUp;

        GameStateController.Instance.OnMirrorPickUp += MirrorPickedUp;
    }

    // Use this for initialization
    void Start()
    {
        // Coins starts from the saved total of candies.
        Coins = SaveManager.Instance.GetPlayerData().totalCandies;
        GameStateController.Instance.OnCandyChange(Coins);
        zDistance = 0;
        Shader.SetGlobalFloat("_CharacterBrightness", 0);


        for (int i = 0; i < amountOfCharacterToPool; i++)
        {
            GameObject go = Instantiate(character, Vector3.zero, Quaternion.identity);
            go.SetActive(false);
            characterPool.Add(go);
        }

        // Reset so that the first death of a new run is checked.
        lastCharacterAlreadyStartedDieing = false;
    }

    // Update is called once per frame
    void Update()
    {
  
        // Sorting runs every frame because positions change as characters run, and leadingPlayer
        // and lastPlayer read the first and last list entries.
        if (characters.Count > 0)
        {
            OrderCharacters();
        }
    }

    /// <summary>
    /// Parses input as jump points, adds them to the queue of detection points and broadcasts them.
    /// </summary>
    void OnClick()
    {

       // The shop panel, tutorial blocking and pause each swallow the tap entirely, including the
       // first tap that starts the game.
       if (GummyPanelManager.Instance.GetCurrentlyOpenPanelID().Equals("Shop Panel")) {
            return;
        }

       if (tutorialBlockingInput)
        {
            return;
        }

        if(GameStateController.Instance.gameIsPaused)
        {
            return;
        }

        // The first accepted tap starts the level and spawns the characters instead of jumping,
        // and every tap after that sends jump points.
        if (!gameStarted)
        {
            gameStarted = true;
            GameStateController.Instance.OnGameStarting();
            SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.stargateStartSound);

            // Each active boost counts as 1, so boostsUsed ranges from 0 to 4.
            int boostsUsed =  Convert.ToInt32(boostData.charDoublerActivated) + Convert.ToInt32(boostData.helmetActivated) + Convert.ToInt32(boostData.magnetActiavetd) + Convert.ToInt32(boostData.tripleJumpActivated);

            // Tries, the boost total, the start time and analytics are recorded only for scenes
            // that have level data.
            if (SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name) != null)
            {
                SaveManager.Instance.GetPlayerData().boostUsedTotal += boostsUsed;
                if (PluginManager.hardCoreModeOn)
                {
                    SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).hardcoreTries++;
                }
                else
                {
                    SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).tries++;
                }

                // levelStartTime is set only when level data exists for the scene.
                GameStateController.Instance.levelStartTime = Time.timeSinceLevelLoad;

                if (boostsUsed > 0) {
                    Dictionary<string, string> persistentParameters = new Dictionary<string, string>();
                    persistentParameters.Add("boosts", SaveManager.Instance.GetPlayerData().boostUsedTotal.ToString());
                    AnalyticsManager.LogEvent("BoostUsedTotal", persistentParameters);
                }

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("level", SceneManager.GetActiveScene().name);
                parameters.Add("tries", SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).tries.ToString());
                parameters.Add("hardcoreTries", SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).hardcoreTries.ToString());
                parameters.Add("fromStart", GameStateController.Instance.startedFromCheckPoint.ToString());
                // The checkpoint ID is read only when the level was started from a checkpoint.
                if (GameStateController.Instance.startedFromCheckPoint)
                {
                    parameters.Add("fromCheckpoint", GameStateController.Instance.cpData.checkPointID.ToString());
                }

                parameters.Add("candyMagnetUsed", boostData.magnetActiavetd.ToString());
                parameters.Add("tripleJumpUsed", boostData.tripleJumpActivated.ToString());
                parameters.Add("helmetUsed", boostData.helmetActivated.ToString());
                parameters.Add("doubleCharactersUsed", boostData.charDoublerActivated.ToString());

                AnalyticsManager.LogEvent("LevelStarted", parameters);
            }


            //start the game
            for (int i = 0; i < numberOfCharacters; i++)
            {
                CharacterData charData = GetRandomCharacter();
                GameObject spawnedChar;
                // Starting characters are placed one unit apart along x from the spawn point.
                spawnedChar = CreateCharacter(new Vector3(spawnPosition.transform.position.x+i, spawnPosition.transform.position.y, spawnPosition.transform.position.z), charData, i != 0);

                // Stargate
                GameObject instantiatedEffect;
                instantiatedEffect = Instantiate(starGateEffect, new Vector3(spawnPosition.transform.position.x + i, spawnPosition.transform.position.y, spawnPosition.transform.position.z - distanceBetweenCharacters), spawnedChar.transform.rotation);
                if (PluginManager.endlessModeOn)
                {
                    GameStateController.Instance.endlessShouldBeDestroyed.Add(instantiatedEffect);
                }

                // Setup achievment stuff
                AchievementManager.starterCharacter = spawnedChar.GetComponent<CharacterMover>();
                PluginManager.moverForRecording = AchievementManager.starterCharacter;
                // Each character turns round, but OffsetScroller's direction is flipped only once.
                if (startWithInversedDirection)
                {
                    xDirectionMirrored = true;
                    spawnedChar.GetComponent<CharacterMover>().InverseRunningDirection();
                    if (i == 0)
                        FindObjectOfType<OffsetScroller>().direction *= -1;
                }
            }
        }
        else if (characters.Count > 0)
        {
            //Send jumping points

            if (!tutorialBlockingJump)
            {
                // Jump and release points take the x position from the leading character's
                // collider center, not from its transform.
                TapPoints curJumpingPoint = new TapPoints(leadingPlayer.physicalCollider.bounds.center.x, leadingPlayer.GetComponent<CharacterMover>().runningDirection);

                JumpingPointAdded(curJumpingPoint);
            }
        }
    }

    /// <summary>
    /// Parses input as release points, adds them to the queue of detection points and broadcasts them.
    /// </summary>
    void OnClickUp()
    {
        if (characters.Count > 0)
        {
            //Send release points

            if (!tutorialBlockingJump)
            {
                TapPoints curReleasePoint = new TapPoints(leadingPlayer.physicalCollider.bounds.center.x, leadingPlayer.GetComponent<CharacterMover>().runningDirection);

                ReleasePointAdded(curReleasePoint);
            }
        }
    }

    /// <summary>
    /// Adds a character to the Mayhem.
    /// </summary>
    /// <param name="pos">The position the character should be added. Is usually the top center of the wall.</param>
    /// <param name="charData">The character data containing information about the appearance of the character.</param>
    /// <param name="charStats">The status data containing information about the state the character should be in.</param>
    public void AddCharacter(Vector3 pos, CharacterData charData, CharacterParams charStats)
    {

        // This loop runs at most twice. The second pass only happens when the character doubler
        // boost is active, and otherwise the break ends it after one character.
        for (int i = 0; i < 2; i++)
        {


            GameObject character = CreateCharacter(pos, charData);

            character.GetComponent<CharacterMover>().justReleased = true;
            CharacterMover mover = character.GetComponent<CharacterMover>();
            if (charStats.runningDirection != mover.runningDirection)
            {
                mover.InverseRunningDirection();
            }
            if (charStats.withInversedGravity)
            {
                mover.InverseGravity(true);
                mover.InverseGravityRotate(true);
            }
            if (charStats.wearingJetpack)
            {
                mover.JetPackPickedUp(true);
            }


            if (!charStats.usingJetpack && !charStats.wearingJetpack)
            {
                // A character that has no jetpack gets an initial vertical speed of 20, with the
                // sign set by gravity. With normal gravity, 1*2-1 = +1 gives 20 upward. With
                // inverted gravity, 0*2-1 = -1 gives -20.
                character.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 20 * (Convert.ToInt32(!charStats.withInversedGravity) *2 - 1));
            }
            else
            {
                // Jetpack characters skip the launch, so justReleased, which was set just above,
                // is cleared again.
                mover.justReleased = false;
            }

            if (charStats.usingJetpack)
            {
                mover.usingJetpack = true;
            }

            if (!boostData.charDoublerActivated)
            {
                break;
            }
        }

        if(boostData.charDoublerActivated)
        {
            Instantiate(CharacterConfigDatabase.Instance.doubleReleaseParticle, pos,Quaternion.identity);
        }       
    }

    /// <summary>
    /// Instantiates a character either out of an inactive pool or a new one and gives it look and physics.
    /// </summary>
    /// <param name="pos">The position the player is instantiated at.</param>
    /// <param name="charData">The character data containing information about the appearance of the character.</param>
    private GameObject CreateCharacter(Vector3 pos, CharacterData charData, bool allowVariance = true)
    {
        // zDistance is static and only ever grows by zDifference per created character, so each
        // character sits at its own depth. It is reset to zero in Start.
        zDistance += zDifference;
        GameObject go;
        // Pooled objects are reused first, and a new instance is made only once the pool is empty.
        // Reused objects are reset in position and rotation, but minJump keeps adding variance on
        // top of whatever value it already holds.
        if (characterPool.Count != 0)
        {
            go = characterPool[0];
            characterPool.Remove(go);
            go.SetActive(true);
            go.transform.position = new Vector3(pos.x, pos.y, zDistance);
            go.transform.rotation = Quaternion.identity;

        } else
        {
            go = Instantiate(character, new Vector3 (pos.x, pos.y, zDistance), Quaternion.identity);
        }

        CharacterMover mover = go.GetComponent<CharacterMover>();

        if (boostData.tripleJumpActivated)
        {
            mover.canTripleJump = true;
        }
        if (boostData.helmetActivated)
        {
            mover.wearingHelmet = true;
        }

        // The first starting character gets no variance, so it always uses the base jump and the
        // Normal body type.
        float rndVariance = allowVariance ? UnityEngine.Random.Range(-jumpVariance, jumpVariance) : 0;
        go.GetComponent<CharacterMover>().minJump += rndVariance;

        CharacterAnimationController anim = go.GetComponent<CharacterAnimationController>();

        //if the variance is over 50% of the maximum, the player gets a slim or fat body type, otherwise normal
        if (rndVariance < -(jumpVariance / 2))
        {
            anim.Initialize(CharacterTypes.Fat);
        }
        else if (rndVariance > (jumpVariance / 2))
        {
            anim.Initialize(CharacterTypes.Slim);
        }
        else
        {
            anim.Initialize(CharacterTypes.Normal);
        }

        CharacterParts cp = go.GetComponent<CharacterParts>();

        // Throws if selectedCharacterStyleIndex is outside characterStyles.
        CharacterSyleData styleData = SaveManager.Instance.GetGraphicsCollection().characterStyles[SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex];
        if(styleData.allowColorDifference)
        {
            if (styleData.colorAffectsBody)
            {
                cp.body.color = charData.color;
            } else
            {
                cp.body.color = styleData.tintColor;
            }

            if (styleData.colorAffectsHead)
            {
                cp.head.color = charData.color;
            }
            else
            {
                cp.head.color = styleData.tintColor;
            }

            if (styleData.colorAffectsEyes)
            {
                cp.eyes.color = charData.color;
            }
            else
            {
                cp.eyes.color = styleData.tintColor;
            }

            if (styleData.colorAffectsMouth)
            {
                cp.mouth.color = charData.color;
            }
            else
            {
                cp.mouth.color = styleData.tintColor;
            }

        }
        else
        {
            // When color difference is off, only body and head get the tint, and eyes and mouth
            // keep their existing colors.
            cp.body.color = styleData.tintColor;
            cp.head.color = styleData.tintColor;
        }
        

        // Hardcore colors are applied after the style colors and override them.
        if (PluginManager.hardCoreModeOn)
        {
            cp.body.color = Color.black;
            cp.head.color = Color.black;
            cp.eyes.color = Color.white;
            int styleIndex = SaveManager.Instance.GetPlayerData().selectedCharacterStyleIndex;

            CharacterSyleData data = SaveManager.Instance.GetGraphicsCollection().characterStyles[styleIndex];
            // This writes the splatter override into the stored style data, so it also affects
            // uses of that style outside this character.
            data.overrideSplatterColor = true;
            data.splatterColor = Color.white;

            switch (styleIndex)
            {
                // Only style index 0 gets the hardcore eye sprite.
                case 0:
                    cp.eyes.sprite = CharacterConfigDatabase.Instance.hardcoreModeEyes;
                    break;
                default:
                    break;
            }
        }

        cp.InitalizeLook(charData.customizationItems);

        characters.Add(mover);
        GameStateController.Instance.OnPopulationChange(Instance.characters.Count);
        return go;
    }

    /// <summary>
    /// Returns a random character with gear.
    /// </summary>
    /// <returns>A character with gear.</returns>
    public CharacterData GetRandomCharacter()
    {

        // Range with integer bounds excludes the maximum, so the index stays inside the list. An
        // empty list would make the indexing below throw.
        int rndIndex = UnityEngine.Random.Range(0, CharacterConfigDatabase.Instance.characters.Count);

        CharacterData charData = CharacterConfigDatabase.Instance.characters[rndIndex];
        // This writes the saved gear into the shared database entry for that index, not into a
        // copy, if CharacterData is a class.
        charData.customizationItems.accessory = SaveManager.Instance.GetCharacterGraphicsData(rndIndex, CharacterCustomizationPanelController.CategoryType.accessory);
        charData.customizationItems.glass = SaveManager.Instance.GetCharacterGraphicsData(rndIndex, CharacterCustomizationPanelController.CategoryType.glass);
        charData.customizationItems.headwear = SaveManager.Instance.GetCharacterGraphicsData(rndIndex, CharacterCustomizationPanelController.CategoryType.headwear);

        return charData;
    }

    /// <summary>
    /// Orders the list by run direction of player and then by x position relative to run direction.
    /// </summary>
    private void OrderCharacters()
    {
        if (xDirectionMirrored)
        {
            characters.Sort((a, b) => {
                if (a.runningDirection != b.runningDirection)
                {
                    // Mirrored levels put the group with the lower running direction first; the
                    // non-mirrored branch below does the reverse. The integer subtraction is the
                    // comparison result, so runningDirection must be an integer type.
                    return a.runningDirection - b.runningDirection;
                }
                else
                {
                    // Within one running direction, a rightward runner (positive direction) sorts
                    // by descending x and a leftward runner by ascending x, so the one furthest
                    // along comes first. Two characters at the same x compare as equal.
                    return a.runningDirection > 0 ? b.transform.position.x.CompareTo(a.transform.position.x) : a.transform.position.x.CompareTo(b.transform.position.x);
                }
            });
        }
        else
        {
            characters.Sort((a, b) => {
                if (a.runningDirection != b.runningDirection)
                {
                    return b.runningDirection - a.runningDirection;
                }
                else
                {
                    return a.runningDirection > 0 ? b.transform.position.x.CompareTo(a.transform.position.x) : a.transform.position.x.CompareTo(b.transform.position.x);
                }
            });
        }

        // Each mover's index is rewritten after every sort, so it only holds until the next Update
        // reorders the list.
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].index = i;
        }
    }
 
    /// <summary>
    /// Compares two character by running direction, then by x offset from the face direction of that running direction,
    /// </summary>
    /// <param name="a">The first character.</param>
    /// <param name="b">The second character.</param>
    int CompareCharacters(CharacterMover a, CharacterMover b)
    {

        //first compare by running direction

        if (a.runningDirection > b.runningDirection)
        {
            return -1;
        }
        else if (a.runningDirection < b.runningDirection)
        {
            return 1;
        }

        //if they have the same running direction compare by forward distance form the wall they are running towards
        else if (a.runningDirection == b.runningDirection)
        {

            if (a.transform.position.x < b.transform.position.x)
            {
                return 1;
            } else
            {
                return -1;
            }
        }

        return 0;
    }

    int CompareCharactersInverse(CharacterMover a, CharacterMover b)
    {

        //first compare by running direction

        if (a.runningDirection > b.runningDirection)
        {
            return 1;
        }
        else if (a.runningDirection < b.runningDirection)
        {
            return -1;
        }

        //if they have the same running direction compare by forward distance form the wall they are running towards
        else if (a.runningDirection == b.runningDirection)
        {
            if (a.transform.position.x < b.transform.position.x)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        return 0;
    }

    void MirrorPickedUp()
    {
        xDirectionMirrored = !xDirectionMirrored;
        // Throws if the character list is empty, since leadingPlayer is then null.
        float curRunningDirection = CharacterHandler.Instance.leadingPlayer.runningDirection;

        List<TapPoints> jumpPoints = new List<TapPoints>();
    }

    public void StartJPMeasure()
    {
        // Guards against starting a second sampling coroutine while one is already running.
        if (measureCoroutine == null)
        {
            measureCoroutine = StartCoroutine(StartMeasuringJetPackCompensationPoints());
        }
    }

    public void StopJPMeasure()
    {
        if (measureCoroutine != null)
        {
            StopCoroutine(measureCoroutine);
            measureCoroutine = null;
        }
    }

    IEnumerator StartMeasuringJetPackCompensationPoints()
    {

        while (true)
        {
        
            // Sampling stops on its own once no characters remain. measureCoroutine then stays
            // set, so StartJPMeasure will not restart sampling until StopJPMeasure clears it.
            if(instance.leadingPlayer == null)
            {
                break;
            }

            float xPos = instance.leadingPlayer.transform.position.x;
            JetPackCompensationPoint point = new JetPackCompensationPoint(xPos, instance.leadingPlayer.transform.position.y);

            JetPackCompensationPointAdded(point);

            // Points are emitted every jetPackMeasureFrequenecy seconds, which is 4 per second at
            // the default of 0.25, in scaled time.
            yield return new WaitForSeconds(jetPackMeasureFrequenecy);
        }
      
    }

}
