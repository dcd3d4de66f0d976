/*
 * Runs a one-time tutorial: a jump lesson after the game starts, then prompts when the leader
 * nears the first releasable character and the first spike. Each prompt spawns text, zooms the
 * camera and eases time scale toward zero over one real second. A later tap closes the prompt and
 * restores time, and for some prompts the camera too. The shared flags currentlyTeaching,
 * teachStartTime and the jumpPart steps tie the event handlers, coroutines and Update together. A
 * won game marks the tutorial done, and Start destroys this object once that is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Simple script that opens certain tutorial sections
/// </summary>
public class TutorialController : MonoBehaviour
{

    public GameObject firstPossibleReleasable;
    public GameObject firstPossibleSpike;

    bool releasableCharacterIntroduced;
    bool spikeIntroduced;

    public float distanceTrigger = 30f;

    float defCamSize;

    bool alreadyZoomedIn;


    public AnimationCurve zoomCurve;

    bool startedTeachingJump;
    /// <summary>
    /// Jump lesson steps: part1 once the first prompt shows, part2 after the leader stops jumping,
    /// part3 once the second prompt shows.
    /// </summary>
    bool jumpPart1, jumpPart2, jumpPart3;

    bool finishedTeachingJump;

    bool currentlyTeaching;
    float teachStartTime;

    Coroutine currentTeachingCoroutine;
    GameObject currentTeachingObj;

    bool gamePaused;

    private void Awake()
    {
        // The message prefabs are loaded in Awake so they are cached before any prompt spawns
        // text.
        TutorialHandSpawner.CacheMessage();
    }

    private void Start()
    {
        if (SaveManager.Instance.GetPlayerData().tutorialCompleted == true)
        {
            Destroy(gameObject);
            return;
        }
        InputManager.Instance.OnClick += TapCatched;

        GameStateController.Instance.OnGameStarting += JumpTutorial;
        CharacterHandler.Instance.LeaderStoppedJumping += ReachedJumpTutorialPart2;
        GameStateController.Instance.OnGameEnding += FinishTutorial;
        GameStateController.Instance.OnGamePaused += GamePaused;

    }

    void GamePaused(bool ispaused)
    {
        gamePaused = ispaused;
    }

    private void TapCatched()
    {
        // Because the game cant know what button you are currently pressing (after 2 secs pressing the tap) so we have to delay the input
        if (currentlyTeaching && (Time.realtimeSinceStartup - teachStartTime > 0.5f))
        {

            // Stops the zoom coroutine so it no longer drives time scale or the camera.
            StopCoroutine(currentTeachingCoroutine);

            if (currentTeachingObj != null)
            {
                currentTeachingObj.GetComponent<Animator>().SetTrigger("Close");
                Destroy(currentTeachingObj, 2f);
                currentTeachingObj = null;
            }

            // jumpPart3 can only be true after startedTeachingJump, so this holds for the
            // releasable and spike prompts and for the second and third jump prompts.
            if ((!startedTeachingJump && !jumpPart3) || (startedTeachingJump && jumpPart3))
            {
                if (!finishedTeachingJump && jumpPart3)
                {
                    // Tapping during the second jump prompt, before finishedTeachingJump is set,
                    // restores time scale at once.
                    StartCoroutine(UnZoom(true));
                    //also give the priv back to jump

                }
                else
                {
                    StartCoroutine(UnZoom());
                }
            }
            else
            {
                // Tapping during the first jump prompt restores time but keeps the camera zoomed
                // and currentlyTeaching set. The second prompt therefore keeps the current zoom
                // instead of halving it again.
                Time.timeScale = 1f;
                CharacterHandler.Instance.tutorialBlockingJump = false;

            }
        }
        else if (currentlyTeaching)
        {
            // A tap within 0.5 s of a prompt appearing keeps the jump blocked instead of closing
            // the prompt.
            CharacterHandler.Instance.tutorialBlockingJump = true;
        }
    }

    void JumpTutorial()
    {
        StartCoroutine(JumpTutorialCoroutine());
    }

    void ReachedJumpTutorialPart2()
    {
        // Ignores stop events within 0.1 real seconds of the first prompt.
        if (jumpPart1 && (Time.realtimeSinceStartup - teachStartTime) > 0.1f)
        {
            jumpPart2 = true;
        }
    }

    IEnumerator JumpTutorialCoroutine()
    {
        // Both waits here use scaled time, so the later one stretches while a prompt is slowing
        // time.
        yield return new WaitForSeconds(2f);
        // Waits until the leader is on the ground and not jumping before teaching.
        while (!CharacterHandler.Instance.leadingPlayer.isGrounded || CharacterHandler.Instance.leadingPlayer.jumping)
        {
            yield return null;
        }
        startedTeachingJump = true;
        currentTeachingCoroutine = StartCoroutine(SlowTimeSpawnTextAndZoomTo(CharacterHandler.Instance.leadingPlayer.transform, LanguageManager.Instance.GetTextValue("Text.Tutorial01"), 3f, 3f, 0.5f, 1f));
        jumpPart1 = true;
        while (!jumpPart2)
        {
            yield return null;
        }
        currentTeachingCoroutine = StartCoroutine(SlowTimeSpawnTextAndZoomTo(CharacterHandler.Instance.leadingPlayer.transform, LanguageManager.Instance.GetTextValue("Text.Tutorial02"), 3f, 3f, 0.5f, 1f));
        jumpPart3 = true;
        yield return new WaitForSeconds(1f);
        CharacterHandler.Instance.tutorialBlockingJump = true;
        // Third prompt: jump blocked beforehand, larger text, with larger offsets than the first
        // two.
        currentTeachingCoroutine = StartCoroutine(SlowTimeSpawnTextAndZoomTo(CharacterHandler.Instance.leadingPlayer.transform, LanguageManager.Instance.GetTextValue("Text.Tutorial03"), 4f, 3.3f, 0.5f, 1f, true));
        finishedTeachingJump = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (CharacterHandler.Instance.leadingPlayer != null)
        {
            //START first which is the release part

            if (firstPossibleReleasable != null)
            {
                // Signed x gap, so this also fires if the leader is already past the object; the
                // intro flag limits it to once.
                if (firstPossibleReleasable.transform.position.x - CharacterHandler.Instance.leadingPlayer.transform.position.x < distanceTrigger && !releasableCharacterIntroduced)
                {
                    releasableCharacterIntroduced = true;
                    CharacterHandler.Instance.tutorialBlockingJump = true;
                    currentTeachingCoroutine = StartCoroutine(SlowTimeSpawnTextAndZoomTo(firstPossibleReleasable.transform, LanguageManager.Instance.GetTextValue("Text.Tutorial04"), 4f, 3f, 0f, 1f, true));
                }
            }

            if (firstPossibleSpike != null)
            {
                if (firstPossibleSpike.transform.position.x - CharacterHandler.Instance.leadingPlayer.transform.position.x < distanceTrigger && !spikeIntroduced)
                {
                    spikeIntroduced = true;
                    CharacterHandler.Instance.tutorialBlockingJump = true;
                    currentTeachingCoroutine = StartCoroutine(SlowTimeSpawnTextAndZoomTo(firstPossibleSpike.transform, LanguageManager.Instance.GetTextValue("Text.Tutorial05"), 4f, 3f, 0f, 1f, true));
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that zooms to the character
    /// </summary>
    IEnumerator SlowTimeSpawnTextAndZoomTo(Transform spawnpoint, string msg, float xOffset = 0f, float yOffset = 0f, float camOffsetX = 0f, float camOffsetY = 0f, bool spawnLargeText = false)
    {
        // teachStartTime uses real time because time scale drops toward zero during the prompt.
        currentlyTeaching = true;
        teachStartTime = Time.realtimeSinceStartup;
        float timer = 0f;
        Vector3 defCamPos = Camera.main.transform.position;

        Camera.main.GetComponent<CameraFollowTarget>().overriddenByTutorial = true;

        // defCamSize is rewritten on each call. When already zoomed, start and target sizes are
        // equal and the size holds.
        defCamSize = Camera.main.orthographicSize;

        GameObject textObj = TutorialHandSpawner.SpawnTutorialText(spawnpoint.position + new Vector3(xOffset, yOffset, 0f), msg, spawnLargeText);
        currentTeachingObj = textObj;

        float tarSize;

        if (alreadyZoomedIn)
        {
            tarSize = Camera.main.orthographicSize;
        }
        else
        {
            // A first prompt halves the view, e.g. size 10 becomes 5.
            tarSize = defCamSize / 2f;
        }
        alreadyZoomedIn = true;
        // Runs for one second of unscaled time. While paused, the inner loop freezes progress.
        while (timer <= 1f)
        {
            while (gamePaused)
                yield return null;
            timer += Time.unscaledDeltaTime;
            Camera.main.orthographicSize = Mathf.Lerp(defCamSize, tarSize, zoomCurve.Evaluate(timer));
            Camera.main.transform.position = Vector3.Lerp(defCamPos, new Vector3(spawnpoint.position.x + camOffsetX, spawnpoint.position.y + camOffsetY, defCamPos.z), zoomCurve.Evaluate(timer));

            // Keeps the text on the spawnpoint in case it moves while time is still slowing.
            Vector3 textTar = spawnpoint.transform.position + new Vector3(xOffset, yOffset, 0f);
            textObj.transform.position = new Vector3(textTar.x, textTar.y, textObj.transform.position.z);
            Time.timeScale = Mathf.Lerp(1f, 0f, zoomCurve.Evaluate(timer));

            yield return null;
        }
    }

    IEnumerator UnZoom(bool instantNormalTime = false)
    {
        float timer = 0f;
        if (instantNormalTime)
        {
            Time.timeScale = 1f;
        }
        // Time scale is eased back to 1 from this value over one real second.
        float currTimeScale = Time.timeScale;

        Camera.main.GetComponent<CameraFollowTarget>().overriddenByTutorial = false;
        // Jump unblocking and the teaching flags are cleared one frame after the camera is handed
        // back.
        yield return null;
        CharacterHandler.Instance.tutorialBlockingJump = false;
        currentlyTeaching = false;
        alreadyZoomedIn = false;
        while (timer <= 1f)
        {
            while (gamePaused)
                yield return null;

            timer += Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Lerp(currTimeScale, 1f, timer);
            yield return null;
        }
    }

    void FinishTutorial(bool win)
    {
        // Only a win marks the tutorial done; a loss leaves it to run again.
        if (win)
            SaveManager.Instance.GetPlayerData().tutorialCompleted = true;
    }
}
