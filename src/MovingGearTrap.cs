/*
 * Drives a gear trap along a path or around a pivot, choosing the motion from gearMovingType. On
 * Awake, the line and square modes compute path corners and turn them into legacy animation clips
 * on gearTrap. Awake then starts the motion or waits for the game-start event, depending on
 * whenShouldTrapStartToMove. In mode 2, a per-frame distance check is what starts the motion. The
 * rotating and tilting modes use endless coroutines that turn this transform each frame instead of
 * clips. GameEnding stops every coroutine on this behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingGearTrap : MonoBehaviour
{

    public GameObject gearTrap;

    /// <summary>
    /// Line and square build clips in MoveTrap; rotating and tilting only act in
    /// StartMovingTheTrap.
    /// </summary>
    public MovingType gearMovingType;
    /// <summary>
    /// Duration of one line sweep, or of one full lap of the square split over its four legs.
    /// </summary>
    public float movingTime = 2f;

    /// <summary>
    /// Degrees added to the z rotation per frame, so the turning rate depends on frame rate;
    /// MoveTilting flips its sign while running.
    /// </summary>
    public float rotatingSpeed = 1f;
    /// <summary>
    /// Line length, square width, and the orbit or tilt radius used as gearTrap's local x offset.
    /// </summary>
    public float lineLenght;

    public float squareHeight;

    public bool rotateLineSaw;

    private Animation anim;
    private AnimationClip clip;

    /// <summary>
    /// Scratch curves that each clip builder refills before making one clip.
    /// </summary>
    AnimationCurve curveX = new AnimationCurve();
    AnimationCurve curveY = new AnimationCurve();
    /// <summary>
    /// Base clip name; clips are stored as this name plus a sequence index, e.g. movingGear0 to
    /// movingGear3 for a square.
    /// </summary>
    private string clipName = "movingGear";

    public enum MovingType
    {
        line,
        square,
        rotating,
        tilting
    }

    /// <summary>
    /// Local origin, used as the first key of every path so each clip starts where gearTrap's local
    /// frame begins.
    /// </summary>
    Vector3 starting = Vector3.zero;
    private Vector3 topLeft;
    private Vector3 bottomLeft;
    private Vector3 topRight;
    private Vector3 bottomRight;

    /// <summary>
    /// 0 starts at Awake, 1 starts on the game-start event, 2 starts once the leading player comes
    /// within distance.
    /// </summary>
    int whenShouldTrapStartToMove = 1;

    float distance = 50f;

    private void Awake()
    {
        clip = new AnimationClip();
        curveX = new AnimationCurve();
        curveY = new AnimationCurve();
        // Clips must exist before StartMovingTheTrap can play them, so they are built first.
        MoveTrap();
        
        if(whenShouldTrapStartToMove == 0)
        {
            StartMovingTheTrap();
        }
        else
        {
            GameStateController.Instance.OnGameStarting += GameStarting;
        }
    }
    private void MoveTrap()
    {
        switch (gearMovingType)
        {
            case MovingType.line:
                SetCoordinates();
                MoveInALine();
                break;
            case MovingType.square:
                SetCoordinates();
                MoveInASquare();
                break;
            default:
                break;
        }
    }
    private void GameStarting()
    {
        // Unsubscribes right away, so the handler runs once per instance.
        GameStateController.Instance.OnGameStarting -= GameStarting;
        if (whenShouldTrapStartToMove == 1)
        {
            StartMovingTheTrap();
        }
        if (whenShouldTrapStartToMove == 2)
        {
            GameStateController.Instance.OnGameEnding += GameEnding;
            // Started by name so it can be stopped by name; GameEnding is subscribed here so the
            // check ends with the game.
            StartCoroutine("CheckForDistance");
        }
    }
    void GameEnding(bool win)
    {
        StopAllCoroutines();
        StopCoroutine("CheckForDistance");
    }
    #region CalculatePoints
    /// <summary>
    /// Only the top-right corner follows the object's z rotation; the bottom corners use world axes
    /// before conversion. Also adds the Animation component the clip builders need, so it must run
    /// before them.
    /// </summary>
    private void SetCoordinates()
    {
        topLeft = new Vector3(transform.position.x, transform.position.y, 0f);
        var z = transform.eulerAngles.z;
        float cos = Mathf.Cos((z * Mathf.Deg2Rad));
        float sin = Mathf.Sin((z * Mathf.Deg2Rad));

        // Unit vector along the rotated x axis times the length; at z = 90 and length 5 this is
        // (0, 5, 0).
        topRight = new Vector3(cos, sin, 0f) * lineLenght;
        topRight = topLeft + topRight;
        bottomLeft = new Vector3(transform.position.x, transform.position.y - squareHeight, 0f);
        bottomRight = bottomLeft + new Vector3(lineLenght, 0f, 0f);
        anim = gearTrap.AddComponent<Animation>();
        //CALC POINTS

        topRight = transform.InverseTransformPoint(topRight);
        bottomLeft = transform.InverseTransformPoint(bottomLeft);
        bottomRight = transform.InverseTransformPoint(bottomRight);
    }
    #endregion

    #region LineMovingTrap
    private void MoveInALine()
    {
        //LINE
        curveX = new AnimationCurve();
        curveY = new AnimationCurve();

        // Two keys: origin at t = 0 and topRight at t = movingTime; StartMovingTheTrap plays this
        // clip PingPong so it sweeps back and forth.
        curveX.AddKey(0, starting.x);
        curveX.AddKey(movingTime, topRight.x);

        curveY.AddKey(0, starting.y);
        curveY.AddKey(movingTime, topRight.y);

        // Stored as index 0, the name StartMovingTheTrap plays for line mode.
        AddSequenceToAnimation(0);
    }

    private void PlayAnimation()
    {
        clip = new AnimationClip();
        clip.legacy = true;
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveX);
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveY);

        anim.AddClip(clip, clipName);
        anim.wrapMode = WrapMode.PingPong;
    }
    #endregion

    #region SquareMovingTrap
    private void MoveInASquare()
    {
        // Perimeter of the rectangle; Abs keeps negative sizes from shrinking it. If both sizes
        // are zero, the time divisions below are 0/0.
        var totalLength = Mathf.Abs(lineLenght) * 2 + Mathf.Abs(squareHeight) * 2;

        // takes previous distance, calculates % of total distance and then multiplies it by movingTime
        var topTime = Mathf.Abs(lineLenght) / totalLength * movingTime;

        // Example: length 4, height 2, movingTime 2 gives a total of 12, topTime 0.667 and
        // bottomTime 0.333, and the four legs add up to 2.
        var bottomTime = Mathf.Abs(squareHeight) / totalLength * movingTime;

        // Visiting order: origin, topRight, bottomRight, bottomLeft, then back to origin.
        Vector3[] movingPoints = {starting, topRight, bottomRight, bottomLeft };
        float[] timePoints = {topTime, bottomTime, topTime, bottomTime };
        // PointTo Move Where on the Array
        int pointToMove = 0;
        for (int i = 0; i < 4; i++)
        {


            curveX = new AnimationCurve();
            curveY = new AnimationCurve();

            curveX.AddKey(0, movingPoints[pointToMove].x);
            curveY.AddKey(0, movingPoints[pointToMove].y);
            // More Points
            pointToMove++;
            // Wraps the index so the fourth leg ends at the start point and closes the loop.
            pointToMove = pointToMove == 4 ? 0 : pointToMove;

            curveX.AddKey(timePoints[i], movingPoints[pointToMove].x);
            curveY.AddKey(timePoints[i], movingPoints[pointToMove].y);

            // Each leg becomes its own clip, played in turn by PlaySequenceAnimation.
            AddSequenceToAnimation(i);
        }
    }

    void AddSequenceToAnimation(int sequence)
    {
        clip = new AnimationClip();
        clip.legacy = true;
        // An empty path targets the Transform of the object holding the Animation, which is
        // gearTrap.
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveX);
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveY);

        anim.AddClip(clip, clipName + sequence);
    }

    /// <summary>
    /// Plays each clip once and starts the next as soon as nothing is playing, wrapping to 0 after
    /// sequences - 1. With 4 legs it cycles 0,1,2,3,0 until the coroutine is stopped.
    /// </summary>
    IEnumerator PlaySequenceAnimation(int sequences)
    {
        int i = 0;

        anim.wrapMode = WrapMode.Once;

        anim.Play(clipName + i);
        while (true)
        {
            if (anim.isPlaying == false)
            {
                i++;
                i = i != sequences ? i : 0;

                anim.Play(clipName + i);
            }
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Rotates LineSaw.
    /// </summary>
    /// <returns>The line saw.</returns>
    IEnumerator RotateLineSaw()
    {
        if (gearMovingType == MovingType.rotating)
        {
            // Offsets the gear by the radius so turning this transform swings it in a circle; line
            // mode skips this and keeps its animated offset.
            gearTrap.transform.localPosition = new Vector3(lineLenght, 0f, 0f);
        }
        while (true)
        {
            transform.Rotate(new Vector3(0f, 0f, rotatingSpeed));
            yield return null;
        }
    }

    IEnumerator MoveTilting()
    {
        gearTrap.transform.localPosition = new Vector3(lineLenght, 0f, 0f);
        // Pre-flips the sign. The first pass through the 190 check flips it back when the angle
        // starts at or below 190.
        rotatingSpeed *= -1;
        bool invert = true;
        while (true)
        {
            // eulerAngles.z is read in 0 to 360, so the swing reverses at 190 going down and at
            // 350 going up. The invert flag allows only one flip per end.
            if(transform.eulerAngles.z <= 190)
            {
                if(invert)
                {
                    rotatingSpeed *= -1;
                    invert = false;
                }
            }
            if(transform.eulerAngles.z >= 350 && !invert)
            {
                rotatingSpeed *= -1f;
                invert = true;
            }
            transform.Rotate(new Vector3(0f, 0f, rotatingSpeed));
            yield return null;
        }
    }

    IEnumerator CheckForDistance()
    {
        while (true)
        {
            // Checked every frame until GameEnding stops all coroutines.
            if (CharacterHandler.Instance.leadingPlayer != null && Mathf.Abs(Vector2.Distance(CharacterHandler.Instance.leadingPlayer.transform.position, transform.position)) < distance)
                StartMovingTheTrap();
            yield return null;
        }
    }

    void StartMovingTheTrap()
    {
        switch (gearMovingType)
        {
            case MovingType.line:
                anim.wrapMode = WrapMode.PingPong;
                anim.Play(clipName + 0);
                if (rotateLineSaw)
                    StartCoroutine("RotateLineSaw");
                break;
            case MovingType.square:
                // The square has four leg clips, matching MoveInASquare.
                StartCoroutine(PlaySequenceAnimation(4));
                break;
            case MovingType.rotating:
                StartCoroutine("RotateLineSaw");
                break;
            case MovingType.tilting:
                StartCoroutine("MoveTilting");
                break;
            default:
                break;
        }
    }
    void StopMovingTheTrap()
    {
        switch (gearMovingType)
        {
            case MovingType.line:
                StopAnimationAndRewind(1);
     
                if (rotateLineSaw)
                    StopCoroutine("RotateLineSaw");
                break;
            case MovingType.square:
                // Clears state for every leg clip, so each starts from its beginning if played
                // again.
                StopCoroutine(PlaySequenceAnimation(4));
                StopAnimationAndRewind(4);
                break;
            case MovingType.rotating:
                StopCoroutine("RotateLineSaw");
                break;
            case MovingType.tilting:
                StopCoroutine("MoveTilting");
                break;
            default:
                break;
        }

    }
    void StopAnimationAndRewind(int sequences)
    {
        for (int i = 0; i < sequences; i++)
        {
            anim.Rewind(clipName + i);
            anim.Stop(clipName + i);

        }
    }

}
