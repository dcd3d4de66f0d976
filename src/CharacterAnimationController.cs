using UnityEngine;

/// <summary>
/// Runs the runner's body through the running sprites of its body type; airborne runners hold a
/// frame and a flying jetpack shows the jetpack sprite.
/// </summary>
public class CharacterAnimationController : MonoBehaviour
{
    public SpriteRenderer body;
    public float frameTime = 0.08f;

    Sprite[] runningSprites;
    float frame;
    bool paused;
    bool usingJetPack;

    public void Initialize(CharacterTypes type)
    {
        runningSprites = CharacterConfigDatabase.Instance.GetCharacterSpriteArray(type);
        frame = 0;
        paused = false;
        usingJetPack = false;
        ShowFrame();
    }

    void Update()
    {
        if (paused || usingJetPack)
        {
            return;
        }
        frame = Mathf.Repeat(frame + Time.deltaTime / frameTime, runningSprites.Length);
        ShowFrame();
    }

    /// <summary>
    /// Holds the running frame nearest to where the animation is.
    /// </summary>
    public void PauseAnimAtClosestFrame()
    {
        if (paused)
        {
            return;
        }
        paused = true;
        frame = Mathf.Repeat(Mathf.Round(frame), runningSprites.Length);
        ShowFrame();
    }

    public void ContinueRunningAnim()
    {
        paused = false;
    }

    public void UsingJetPack(bool use)
    {
        usingJetPack = use;
        if (use)
        {
            body.sprite = CharacterConfigDatabase.Instance.GetJetPackSprite();
        }
        else
        {
            ShowFrame();
        }
    }

    /// <summary>
    /// Jumps half a running cycle ahead, so the other leg is in front.
    /// </summary>
    public void SwapLegs()
    {
        frame = Mathf.Repeat(Mathf.Floor(frame) + runningSprites.Length / 2, runningSprites.Length);
        ShowFrame();
    }

    void ShowFrame()
    {
        if (!usingJetPack)
        {
            body.sprite = runningSprites[(int)frame];
        }
    }
}
