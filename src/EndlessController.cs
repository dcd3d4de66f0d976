/*
 * Builds an endless runner course out of reusable tile objects. Awake sorts the child
 * EndlessPrefab tiles by difficulty. RandomTile draws a tile and rejects any draw that clashes
 * with the active pickups, gravity, mirror state or the tiles already in use; it then flips the
 * tile as needed and snaps it to the previous tile's end point. Update calls RandomTile when the
 * leading runner nears the course end, and coroutines started at game start measure distance,
 * raise difficulty and speed up the runners. ResetEndless returns everything to the layout left by
 * Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SmartLocalization;

public class EndlessController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it as it is.
    /// </summary>
    public static EndlessController instance;

    public List<EndlessPrefab> tiles = new List<EndlessPrefab>();
    /// <summary>
    /// The active tiles, oldest first; lastRandomedIndex is the index of the newest, or -1 when the
    /// list is empty. During play the list holds at most three tiles.
    /// </summary>
    private List<EndlessPrefab> previouslyRandomedList = new List<EndlessPrefab>();
    private int lastRandomedIndex = -1;

    public GameObject recordMarker;
    public GameObject environmentContainer;

    private EndlessPrefab currentTile;

    private bool pickedupJetpack;
    private bool pickedupSpeed;
    private bool gravityInversed;
    private bool pickedupMirror;

    private int randomIndex;
    /// <summary>
    /// Loop flag for RandomTile: false means draw again. It is set back to false after each
    /// placement so the next call enters the loop.
    /// </summary>
    private bool keep;

    private float xScale = 1;
    private float yScale = 1;
    private float zRotation;
    /// <summary>
    /// World position where the next tile is placed; each placement moves it to that tile's end
    /// point.
    /// </summary>
    private Vector3 lastEndPoint = default(Vector3);

    private bool gameStarted;
    public float traveledDistance;
    private float lastMeasuredPosition;
    private CharacterMover leadingPlayer;

    /// <summary>
    /// Distance from lastEndPoint at which Update lays the next tile: the newest tile's width plus
    /// 20.
    /// </summary>
    private float whenShouldRandom;
    public Transform startingPoint;

    /// <summary>
    /// True while the newest tile is a mirror tile; Update lays no tiles until the mirror pickup
    /// lays the next ones.
    /// </summary>
    private bool mirrorRandomed;

    UIHandler uiHandler;
    EventHorizon eventHorizon;
    IngamePanelController ingamePanelController;

    /// <summary>
    /// Seconds of play after which difficultyNow steps up from easy, medium and hard; the last
    /// entry is never read.
    /// </summary>
    float[] difficultyTimes = new float[] { 20, 40, 60, 0 };
    EndlessPrefab.Difficulty difficultyNow = EndlessPrefab.Difficulty.easy;
    float time;

    /// <summary>
    /// The row is the tile difficulty and the column is the current difficulty; WeightTheDifficulty
    /// reads one column.
    /// </summary>
    float[,] weights = new float[4, 4] { { 100, 50, 25, 10 }, { 0, 100, 50, 25 }, { 0, 0, 100, 50 }, { 0, 0, 0, 100 } };
    float totalWeight;
    float randomWeight;
    float totalRandom;
    int randomedTileDifficulty;

    List<EndlessPrefab> easyTiles = new List<EndlessPrefab>();
    List<EndlessPrefab> mediumTiles = new List<EndlessPrefab>();
    List<EndlessPrefab> hardTiles = new List<EndlessPrefab>();
    List<EndlessPrefab> veryhardTiles = new List<EndlessPrefab>();

    List<EndlessPrefab> antigravityTempList = new List<EndlessPrefab>();
    List<EndlessPrefab> antigravityEndList = new List<EndlessPrefab>();

    /// <summary>
    /// Counts tiles laid in a row under inverted gravity; when it equals antigravityLimiter, the
    /// next tile is forced to be an antigravity end tile.
    /// </summary>
    int antigravityCounter;
    int antigravityLimiter;

    [Header("Can use antigravity tile for simple")]
    public bool canUseAntigravity = true;
    
    [Header("Can use simple tile for antigravity")]
    public bool canUseSimple = true;

    /// <summary>
    /// Helmet thresholds out of 1000 draws for each difficulty: 0, 10, 20 and 30 percent.
    /// </summary>
    int[] helmetRandoms = new int[] { 0, 100, 200, 300 };

    int randomLoopCounter;

    bool spawnedRecordText;
    GameObject recordText;

    private void Awake()
    {
        if(instance==null)
        {
            instance = this;
        }

        GameStateController.Instance.OnGameStarting += OnGameStarting;
        GameStateController.Instance.OnGameEnding += OnGameEnding;
        GameStateController.Instance.OnJetPackPickUp += OnJetPackPickUp;
        GameStateController.Instance.OnLightSpeedPickUp += OnLightSpeedPickUp;
        GameStateController.Instance.OnMirrorPickUp += OnMirrorPickUp;

        // Replaces the inspector list with every EndlessPrefab under this object; each tile is
        // prepared, hidden and filed into exactly one pool.
        tiles = GetComponentsInChildren<EndlessPrefab>().ToList<EndlessPrefab>();
        for(int i=0;i<tiles.Count;i++)
        {
            tiles[i].SetStart();
            tiles[i].gameObject.SetActive(false);
            switch(tiles[i].difficulty)
            {
                case EndlessPrefab.Difficulty.easy:
                    easyTiles.Add(tiles[i]);
                    break;
                case EndlessPrefab.Difficulty.medium:
                    // Only medium tiles are checked for antigravity roles; temp tiles and
                    // antigravity end tiles go to their own pools and are drawn only by the forced
                    // cases in RandomTile.
                    if(tiles[i].type == EndlessPrefab.tileType.antigravityTemp)
                    {
                        antigravityTempList.Add(tiles[i]);
                        break;
                    }
                    else if(tiles[i].pickupTile == EndlessPrefab.pickupType.antigravityEnd)
                    {
                        antigravityEndList.Add(tiles[i]);
                        break;
                    }
                    mediumTiles.Add(tiles[i]);
                    break;
                case EndlessPrefab.Difficulty.hard:
                    hardTiles.Add(tiles[i]);
                    break;
                case EndlessPrefab.Difficulty.veryhard:
                    veryhardTiles.Add(tiles[i]);
                    break;
            }
        }

        // Integer Random.Range excludes its maximum, so this gives 3 or 4; it is rolled again only
        // in ResetEndless.
        antigravityLimiter = Random.Range(3, 5);

        // The first tile is laid at the starting point before play; antigravity start, jetpack
        // start and mirror tiles are refused until play begins.
        lastEndPoint = startingPoint.position;

        RandomTile();
    }

    public bool restartedFromPause;
    /// <summary>
    /// Relies on uiHandler, eventHorizon and ingamePanelController, which are assigned only once
    /// MeasureTravelDistance has run.
    /// </summary>
    public void ResetEndless()
    {
        GameStateController.Instance.FadeOutUnder(0.5f);

        // A restart from pause ends the run: every runner dies, and the last death ends the game
        // (without results, see IngamePanelController), so the first tile below is laid as at load.
        if (restartedFromPause)
        {
            // Iterates from the end so the loop still holds if Die removes the character from the
            // list.
            for (int i = CharacterHandler.Instance.characters.Count - 1; i >= 0; i--)
            {
                CharacterHandler.Instance.characters[i].Die(false, true, false, false, false);
            }
        }
        CharacterHandler.Instance.lastCharacterAlreadyStartedDieing = false;

        // Destroys the objects queued for destruction during the run and starts a new queue.
        for (int i=0;i<GameStateController.Instance.endlessShouldBeDestroyed.Count;i++)
        {
            Destroy(GameStateController.Instance.endlessShouldBeDestroyed[i]);
        }
        GameStateController.Instance.endlessShouldBeDestroyed = new List<GameObject>();

        // Undoes DisableEnvironment, which hides the start area once the leader is 40 units away
        // from it.
        environmentContainer.SetActive(true);

        ingamePanelController.SetButtonsForEndlessRestart();
        CameraFollowTarget.Instance.ResetCamera();

        uiHandler.ResetUIHandler();
        CharacterHandler.Instance.gameStarted = false;
        eventHorizon.ResetEventHorizonForEndless();

        BoostPanelController.Instance.boostPanel.transform.parent.gameObject.SetActive(true);
        BoostPanelController.Instance.EndlessReset();

        uiHandler.levelText.alignment = TextAnchor.MiddleCenter;
        uiHandler.levelText.text = LanguageManager.Instance.GetTextValue("Text.Endless") + "\n" + LanguageManager.Instance.GetTextValue("Text.BestDistance") + ":\n" + SaveManager.Instance.GetPlayerData().endlessBestDistance;

        // Count is read first because each RemoveAt(0) shrinks the list; the loop hides every
        // active tile and its helmet and leaves the list empty.
        int tileCount = previouslyRandomedList.Count;
        for (int i=0;i<tileCount;i++)
        {
            if (previouslyRandomedList[0].hasHelmet)
            {
                previouslyRandomedList[0].helmet.SetActive(false);
            }
            previouslyRandomedList[0].gameObject.SetActive(false);
            previouslyRandomedList.RemoveAt(0);
        }
        // Also hides any tile that was not in the active list.
        for(int i=0;i<tiles.Count;i++)
        {
            tiles[i].gameObject.SetActive(false);
        }

        // These values must match a fresh load so the next RandomTile behaves as in Awake; with -1
        // here, the first tile goes to index 0.
        lastRandomedIndex = -1;
        pickedupJetpack = false;
        pickedupSpeed = false;
        gravityInversed = false;
        pickedupMirror = false;
        keep = false;
        traveledDistance = 0;
        mirrorRandomed = false;
        difficultyNow = EndlessPrefab.Difficulty.easy;
        time = 0;

        antigravityCounter = 0;
        antigravityLimiter = Random.Range(3, 5);
        randomLoopCounter = 0;

        lastEndPoint = startingPoint.position;

        GameStateController.Instance.OnResetForEndless();

        // Advances the counter unless it sits on a multiple of the rate: with a rate of 3, a
        // counter of 4 becomes 5, while 6 stays 6.
        if (PluginManager.interstitialCounter % PluginManager.interstitialRate != 0)
        {
            PluginManager.interstitialCounter++;
        }

        RandomTile();
    }

    void OnJetPackPickUp(bool active)
    {
        pickedupJetpack = active;
    }

    void OnLightSpeedPickUp(bool active)
    {
        pickedupSpeed = active;
    }

    /// <summary>
    /// Each pickup toggles mirroring and lays two tiles at once. The first call clears
    /// mirrorRandomed, which was blocking Update, and both tiles are flipped horizontally when
    /// mirroring is on.
    /// </summary>
    void OnMirrorPickUp()
    {
        pickedupMirror = !pickedupMirror;
        for(int i=0;i<2;i++)
        {
            RandomTile();
        }
    }

    /// <summary>
    /// These two are started by name because OnGameEnding stops them by name, which Unity allows
    /// only for coroutines started with a string.
    /// </summary>
    void OnGameStarting()
    {
        StartCoroutine(GetInfo());
        StartCoroutine(DisableEnvironment());
        StartCoroutine("MeasureTravelDistance");
        StartCoroutine("ModifySpeed");
    }

    void OnGameEnding(bool win)
    {
        gameStarted = false;
        StopCoroutine("MeasureTravelDistance");
        StopCoroutine("ModifySpeed");
        SaveManager.Instance.GetPlayerData().endlessCurrentDistance = (int)traveledDistance;
    }

    /// <summary>
    /// Tile spawning in Update waits for gameStarted, which is set only after CharacterHandler has
    /// a leader.
    /// </summary>
    IEnumerator GetInfo()
    {
        while (CharacterHandler.Instance.leadingPlayer == null)
        {
            yield return null;
        }

        leadingPlayer = CharacterHandler.Instance.leadingPlayer;
        gameStarted = true;
    }

    /// <summary>
    /// Polls every 0.1 seconds and hides the start environment once the leader is more than 40
    /// units from it.
    /// </summary>
    IEnumerator DisableEnvironment()
    {
        while(true)
        {
            if(leadingPlayer!=null && Mathf.Abs(Vector2.Distance(leadingPlayer.transform.position, environmentContainer.transform.position)) > 40.0f)
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        environmentContainer.SetActive(false);
    }

    /// <summary>
    /// Runs every frame during play: it adds the leader's horizontal movement to traveledDistance,
    /// shows it, and drives the difficulty timer.
    /// </summary>
    IEnumerator MeasureTravelDistance()
    {
        // Starting from 0 means the first frame adds the leader's whole x coordinate: a leader at
        // x = 5 adds 5.
        lastMeasuredPosition = 0;
        if(uiHandler == null)
        {
            uiHandler = FindObjectOfType<UIHandler>();
            eventHorizon = FindObjectOfType<EventHorizon>();
            ingamePanelController = FindObjectOfType<IngamePanelController>();
        }
        uiHandler.actualPopulation.text = "0";
        uiHandler.levelText.alignment = TextAnchor.MiddleLeft;

        while (true)
        {
            if (leadingPlayer!=null)
            {
                // The change is taken as an absolute value, so moving left also counts: x going
                // from 10 to 7 adds 3.
                traveledDistance += Mathf.Abs(leadingPlayer.transform.position.x - lastMeasuredPosition);
                lastMeasuredPosition = leadingPlayer.transform.position.x;
            }
            uiHandler.levelText.text = LanguageManager.Instance.GetTextValue("Text.Distance")+": " +(int)traveledDistance;

            // time is not reset during a run, so difficulty reaches medium, hard and veryhard
            // after 20, 40 and 60 seconds; it stops counting when this coroutine is stopped.
            time += Time.deltaTime;
            if(difficultyNow!=EndlessPrefab.Difficulty.veryhard && time > difficultyTimes[(int)difficultyNow])
            {
                difficultyNow++;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Adds 0.1 at start and every 5 seconds after, capped at 2.2; starting from 1.0, the cap is
    /// reached on the twelfth step, at 55 seconds.
    /// </summary>
    IEnumerator ModifySpeed()
    {
        while(true)
        {
            GameStateController.Instance.characterSpeedMultiplier = Mathf.Clamp(GameStateController.Instance.characterSpeedMultiplier+0.1f, 0, 2.2f);

            yield return new WaitForSeconds(5);
        }
    }

    void Update()
    {
        // The front runner changes when the one in front dies, so it is looked up every frame.
        leadingPlayer = CharacterHandler.Instance.leadingPlayer;
        // gravityInversed is copied from the leader each frame, which overrides the change
        // RandomTile makes after an antigravity end tile.
        if (gameStarted && leadingPlayer!=null)
        {
            gravityInversed = leadingPlayer.gravityInversed;
            // With a newest tile 60 units wide, a new tile is laid once the leader is within 80
            // units of the course end.
            if (!mirrorRandomed && Mathf.Abs(Vector2.Distance(leadingPlayer.transform.position, lastEndPoint)) < whenShouldRandom)
            {
                RandomTile();
            }
        }
    }

    /// <summary>
    /// Draws within the current column of weights. At medium the weights are 50, 100, 0 and 0
    /// (total 150): a draw of 70 passes 50 at row 0, reaches 150 at row 1, and gives medium. At
    /// easy only easy tiles can come out.
    /// </summary>
    void WeightTheDifficulty()
    {
        totalWeight = 0;
        for(int i=0;i<4;i++)
        {
            totalWeight += weights[i, (int)difficultyNow];
        }
        randomWeight = Random.Range(0.01f, totalWeight);

        totalRandom = 0;
        for (int i=0;i<4;i++)
        {
            totalRandom += weights[i, (int)difficultyNow];
            if (totalRandom >= randomWeight)
            {
                randomedTileDifficulty = i;
                break;
            }
        }
    }

    /// <summary>
    /// Draws and rejects until every check passes, then flips, places and shows the tile, and
    /// updates the active list, the camera waypoints and the spawn distance. Each prefab is a
    /// single scene object, so a tile that is already active can't be used again.
    /// </summary>
    void RandomTile()
    {
        WeightTheDifficulty();

        randomLoopCounter = 0;
        while (keep == false)
        {
            keep = true;

            // After antigravityLimiter inverted tiles, an antigravity end tile is taken with no
            // further checks.
            if (antigravityCounter == antigravityLimiter)
            {
                randomIndex = Random.Range(0, antigravityEndList.Count);
                currentTile = antigravityEndList[randomIndex];
                break;
            }

            // An antigravity start tile is always followed by a temp tile, also unchecked. The
            // gameStarted test must come first, because lastRandomedIndex can be -1 before play.
            if (gameStarted && previouslyRandomedList[lastRandomedIndex].pickupTile == EndlessPrefab.pickupType.antigravityStart)
            {
                randomIndex = Random.Range(0, antigravityTempList.Count);
                currentTile = antigravityTempList[randomIndex];
                break;
            }

            switch (randomedTileDifficulty)
            {
                case 0:
                    randomIndex = Random.Range(0, easyTiles.Count);
                    currentTile = easyTiles[randomIndex];
                    break;
                case 1:
                    randomIndex = Random.Range(0, mediumTiles.Count);
                    currentTile = mediumTiles[randomIndex];
                    break;
                case 2:
                    randomIndex = Random.Range(0, hardTiles.Count);
                    currentTile = hardTiles[randomIndex];
                    break;
                case 3:
                    // Falls back to hard tiles when there are no veryhard tiles.
                    if (veryhardTiles.Count > 0)
                    {
                        randomIndex = Random.Range(0, veryhardTiles.Count);
                        currentTile = veryhardTiles[randomIndex];
                    }
                    else
                    {
                        randomIndex = Random.Range(0, hardTiles.Count);
                        currentTile = hardTiles[randomIndex];
                    }
                    break;
            }
            
            randomLoopCounter++;
            // From the 501st try on, each pass logs an error and draws from easy tiles instead,
            // still subject to the checks below.
            if(randomLoopCounter > 500)
            {
                Logger.LogError("Endless loop (EndlessController.cs)");
                randomIndex = Random.Range(0, easyTiles.Count);
                currentTile = easyTiles[randomIndex];
            }

            // Rejects any tile in the active list.
            foreach (EndlessPrefab tile in previouslyRandomedList)
            {
                if (tile.gameObject.Equals(currentTile.gameObject))
                {
                    keep = false;
                    break;
                }
            }
            if(keep == false)
            {
                continue;
            }

            //logical check
            if (
                (currentTile.pickupTile == EndlessPrefab.pickupType.antigravityStart && (gravityInversed || !gameStarted)) ||
                (currentTile.pickupTile == EndlessPrefab.pickupType.jetpackStart && (pickedupJetpack || !gameStarted)) ||
                (currentTile.pickupTile == EndlessPrefab.pickupType.speedStart && pickedupSpeed)
                )
            {
                // Refused: a start tile whose effect is already active, and antigravity or jetpack
                // start tiles before play.
                keep = false;
                continue;
            }
            if(
                (currentTile.pickupTile == EndlessPrefab.pickupType.jetpackEnd && !pickedupJetpack) ||
                (currentTile.pickupTile == EndlessPrefab.pickupType.speedEnd && !pickedupSpeed)
                )
            {
                // Refused: an end tile for an effect that is not active.
                keep = false;
                continue;
            }
            // While the jetpack is active, only tiles marked suitableForJatpack are accepted.
            if(!currentTile.suitableForJatpack && pickedupJetpack)
            {
                keep = false;
                continue;
            }
            // With canUseSimple off, simple tiles are refused under inverted gravity.
            if(gravityInversed && !canUseSimple)
            {
                if (currentTile.type == EndlessPrefab.tileType.simpleDown || currentTile.type == EndlessPrefab.tileType.simpleUp || currentTile.type == EndlessPrefab.tileType.simpleFlat)
                {
                    keep = false;
                    continue;
                }
            }
            // With canUseAntigravity off, normal gravity refuses antigravity flat, down and up
            // tiles; temp tiles are not affected.
            if(!gravityInversed && !canUseAntigravity)
            {
                if (currentTile.type == EndlessPrefab.tileType.antigravityUp || currentTile.type == EndlessPrefab.tileType.antigravityDown || currentTile.type == EndlessPrefab.tileType.antigravityFlat)
                {
                    keep = false;
                    continue;
                }
            }
            // A mirror tile is refused before play and while another mirror tile is the newest.
            if(currentTile.type == EndlessPrefab.tileType.mirror)
            {
                if (mirrorRandomed || !gameStarted)
                {
                    keep = false;
                    continue;
                }
            }
            // Also refused: the mirror tile whose mirror was picked up last.
            if (currentTile.type==EndlessPrefab.tileType.mirror && currentTile.mirror.gameObject.Equals(GameStateController.Instance.lastMirrorPickUpObject))
            {
                keep = false;
                continue;
            }
            // Two spring tiles never follow each other.
            if(currentTile.hasSpring && previouslyRandomedList.Count>0 && previouslyRandomedList[lastRandomedIndex].hasSpring)
            {
                keep = false;
                continue;
            }
        }
        // Reset so the next call enters the draw loop.
        keep = false;

        xScale = pickedupMirror == false ? 1 : -1;
        yScale = 1;
        zRotation = 0;

        // Leaving an antigravity end tile restores normal gravity for this placement.
        if (gameStarted && previouslyRandomedList[lastRandomedIndex].pickupTile == EndlessPrefab.pickupType.antigravityEnd)
        {
            gravityInversed = false;
        }

        // After a temp tile under inverted gravity, the next tile starts higher by that tile's
        // height.
        if (gravityInversed && previouslyRandomedList[lastRandomedIndex].type==EndlessPrefab.tileType.antigravityTemp)
        {
            lastEndPoint += new Vector3(0, previouslyRandomedList[lastRandomedIndex].actualHeight, 0);
        }

        // A 180-degree rotation combined with a negated x scale turns a tile upside down while it
        // still runs left to right: local (x, y) scales to (-x, y), then rotates to (x, -y). With
        // mirroring on, xScale * yScale is +1, so the tile is flipped both ways.
        if (gravityInversed)
        {
            switch(currentTile.type)
            {
                case EndlessPrefab.tileType.simpleFlat:
                case EndlessPrefab.tileType.simpleDown:
                case EndlessPrefab.tileType.simpleUp:
                case EndlessPrefab.tileType.mirror:
                    zRotation = 180;
                    yScale = -1;
                    break;
            }
            // Any placement under normal gravity resets the count to 0.
            antigravityCounter++;
        }
        else
        {
            switch (currentTile.type)
            {
                case EndlessPrefab.tileType.antigravityFlat:
                case EndlessPrefab.tileType.antigravityDown:
                case EndlessPrefab.tileType.antigravityUp:
                    yScale = -1;
                    zRotation = 180;
                    break;
            }
            antigravityCounter = 0;
        }
        // A new placement ends the mirror block; if this tile is itself a mirror, the flag is set
        // again below.
        if(mirrorRandomed)
        {
            mirrorRandomed = false;
        }
        if (currentTile.isMirror)
        {
            currentTile.SetMirror(pickedupMirror);
            mirrorRandomed = true;
        }
        // The pickup on antigravity start and end tiles is re-armed, because tiles are reused.
        if(currentTile.pickupTile == EndlessPrefab.pickupType.antigravityStart || currentTile.pickupTile == EndlessPrefab.pickupType.antigravityEnd)
        {
            currentTile.ResetGamePlayModifier();
        }

        // Resets the spikes and mines left from the tile's last use.
        currentTile.ResetPrefab();

        currentTile.transform.localScale = new Vector3(xScale * yScale, 1, 1);
        currentTile.transform.eulerAngles = new Vector3(0, 0, zRotation);
        currentTile.transform.position = lastEndPoint;
        currentTile.gameObject.SetActive(true);
        // The end point is read after scale, rotation and position are set, so it includes the
        // flip. An inverted simpleDown tile 60 wide and 14 high has local end (60, -14), which
        // scales to (-60, -14) and rotates to (60, 14): the course climbs 14. A mirror tile ends
        // at its own origin.
        lastEndPoint = currentTile.endPoint.position;


        // Laser traps and the spring receive the mirror state only after the tile is placed.
        if (currentTile.hasLaserTrap)
        {
            currentTile.SetLaserTraps(pickedupMirror);
        }
        if(currentTile.hasSpring)
        {
            currentTile.SetSpring(pickedupMirror);
        }
        // Draws a number from 0 to 999 and shows the helmet if it is below the difficulty's
        // threshold: at hard, 200 of 1000 draws, or 20 percent.
        randomIndex = Random.Range(0, 1000);
        if(helmetRandoms[(int)difficultyNow] > randomIndex && currentTile.hasHelmet)
        {
            currentTile.helmet.SetActive(true);
        }

        if (gameStarted)
        {
            // With three tiles active, the new tile replaces the oldest, which is hidden along
            // with its helmet, so lastRandomedIndex stays 2. The camera gets the new tile's
            // waypoints and the waypoint count of the tile being dropped.
            if(lastRandomedIndex == 2)
            {
                CameraFollowTarget.Instance.SetWaypoints(currentTile.localWaypoints, previouslyRandomedList[0].waypointsCount);
                previouslyRandomedList.Add(currentTile);
                if (previouslyRandomedList[0].hasHelmet)
                {
                    previouslyRandomedList[0].helmet.SetActive(false);
                }
                previouslyRandomedList[0].gameObject.SetActive(false);
                previouslyRandomedList.RemoveAt(0);
            }
            else
            {
                // Fewer than three tiles are active: the list grows and lastRandomedIndex moves to
                // the new tile.
                CameraFollowTarget.Instance.SetWaypoints(currentTile.localWaypoints, 0);
                previouslyRandomedList.Add(currentTile);
                lastRandomedIndex++;
            }
            // The spawn distance follows the newest tile: a tile 100 wide gives 120.
            whenShouldRandom = previouslyRandomedList[lastRandomedIndex].actualWidth+20;
        }
        else
        {
            // Before play this branch lays only the first tile, at load and at reset.
            CameraFollowTarget.Instance.SetWaypoints(currentTile.localWaypoints, 0);
            previouslyRandomedList.Add(currentTile);
            lastRandomedIndex++;
            whenShouldRandom = previouslyRandomedList[lastRandomedIndex].actualWidth+20;
        }
    }
}
