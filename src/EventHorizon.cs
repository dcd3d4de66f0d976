using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The wall that chases the runners in endless mode. From the first tap it moves along the
/// leader's running direction at speed times the game's speed multiplier, and never lags more than
/// maxDistance behind the leader, so a crowd that stops is caught up with. A runner it touches
/// dies, helmet or not. Its colour goes from the section's eventHorizonColor to its
/// eventHorizonClosingColor as it closes on the last runner. A restart puts it back where the run
/// began.
/// </summary>
public class EventHorizon : MonoBehaviour
{
    public float speed = 4.5f;
    public float maxDistance = 12f;

    Vector3 startPosition;
    SpriteRenderer spriteRenderer;
    Color color = Color.blue;
    Color closingColor = Color.blue;
    bool chasing;

    void Awake()
    {
        startPosition = transform.position;
        spriteRenderer = GetComponent<SpriteRenderer>();
        GameStateController.Instance.OnGameStarting += OnGameStarting;
        GameStateController.Instance.OnGameEnding += OnGameEnding;
    }

    void Start()
    {
        MapData mapData = SaveManager.Instance.GetMapData();
        SectionData section = mapData.GetSectionDataWithSectionID(mapData.GetSectionIDWithLevelID(SceneManager.GetActiveScene().name));
        color = section.eventHorizonColor;
        closingColor = section.eventHorizonClosingColor;
        spriteRenderer.color = color;
    }

    void OnGameStarting()
    {
        chasing = true;
    }

    void OnGameEnding(bool win)
    {
        chasing = false;
    }

    void Update()
    {
        CharacterMover leader = CharacterHandler.Instance.leadingPlayer;
        if (!chasing || leader == null)
        {
            return;
        }
        int direction = leader.runningDirection;
        float x = transform.position.x + direction * speed * GameStateController.Instance.characterSpeedMultiplier * Time.deltaTime;
        // Behind is measured along the running direction. After a mirror turn the wall is ahead
        // of the runners (behind < 0), so it is put behind them again.
        float behind = (leader.transform.position.x - x) * direction;
        if (behind > maxDistance || behind < 0)
        {
            x = leader.transform.position.x - direction * maxDistance;
        }
        transform.position = new Vector3(x, leader.transform.position.y, transform.position.z);

        // The closing colour is reached when the wall touches the last runner, for example half
        // way between the two colours at maxDistance / 2 behind it.
        float lastBehind = (CharacterHandler.Instance.lastPlayer.transform.position.x - x) * direction;
        spriteRenderer.color = Color.Lerp(closingColor, color, Mathf.Clamp01(lastBehind / maxDistance));
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (chasing && other.CompareTag("Player"))
        {
            other.GetComponent<CharacterMover>().Die(true, true, true, false, true);
        }
    }

    public void ResetEventHorizonForEndless()
    {
        chasing = false;
        transform.position = startPosition;
        spriteRenderer.color = color;
    }
}
