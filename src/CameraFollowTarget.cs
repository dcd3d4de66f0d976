/*
 * Moves the orthographic camera sideways ahead of the followed character, and vertically along a
 * line interpolated between level waypoints. It also zooms with population. Update eases the main
 * camera's size toward tarSize, copies it to the child cameras and recomputes the horizontal lead.
 * LateUpdate picks the first character that is not justReleased, chooses a state from its spring
 * or jetpack flags, and lerps the position. Within stoppingDistance of the FinalPoint object, the
 * camera stops, disables input, queues a final jump and slides to a fixed spot.
 * overriddenByTutorial freezes both size and position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CameraFollowTarget : MonoBehaviour
{
    private static CameraFollowTarget instance;
    public  GameObject                target;
    private GameObject                currentTarget;
    private CharacterMover            currentTargetMover;
    private GameObject                finalPoint;
    private Camera                    mainCam;
    private Vector3                   tarPosition;
    public  float                     vertDamp;
    public  float                     horDamp = 5f;
    private Vector2                   direction = -Vector2.up;
    /// <summary>
    /// These are read again in Start. OnEnable runs before Start, so its hardcore/endless xOffset
    /// uses these initializer values.
    /// </summary>
    private float                     width = Screen.width;
    private float                     height = Screen.height;
    /// <summary>
    /// The lead is a quarter of the visible width: orthographicSize * 2 * aspect * 0.25. For
    /// example, size 10 at 16:9 gives about 8.9, and endless mode adds 8.
    /// </summary>
    private float                     xOffset;
    /// <summary>
    /// The final tap point is placed this far before the final point on x.
    /// </summary>
    public  float                     jumpBeforeGate = 3f;
    /// <summary>
    /// Extra lead added when the leader dies. LateUpdate decays it back to 0.
    /// </summary>
    private float                     transitionOffset;
    private float                     targetY;
    private float                     targetX;
    private float                     tarSize;
    private List<WayPoint>            waypoints = new List<WayPoint>();
    public  CameraStates              cameraState;
    /// <summary>
    /// The camera stops once its x/y distance to the final point is at or below this value.
    /// </summary>
    public  float                     stoppingDistance;
    /// <summary>
    /// One instance is reused by every call. FindTwoClosestWaypoint returns this same object, so an
    /// earlier result is overwritten by the next call.
    /// </summary>
    private TwoClosestWayPoints       closestWayPoints = new TwoClosestWayPoints();
    private Camera[]                  childCams;

    [HideInInspector]
    public bool overriddenByTutorial = false;

    public static CameraFollowTarget Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<CameraFollowTarget>();
            return instance;
        }
    }

    /// <summary>
    /// The default size is scaled by 16/9 over the actual aspect, so a 4:3 screen gets about 1.33
    /// times the size. In endless mode the waypoint list stays empty, so following uses the
    /// target's own y.
    /// </summary>
    private void Start()
    {
        width = Screen.width;
        height = Screen.height;
        mainCam = Camera.main;
        finalPoint = GameObject.FindGameObjectWithTag("FinalPoint");
        targetY = transform.position.y;
        xOffset = Camera.main.orthographicSize * 2 * (width / height) * 0.25f;
        cameraState = CameraStates.Following;
        childCams = GetComponentsInChildren<Camera>();
        if (!(PluginManager.hardCoreModeOn || PluginManager.endlessModeOn))
            tarSize = ConfigDatabase.Instance.cameraDefaultSize * (16 / 9f / (width / height));
        if (!PluginManager.endlessModeOn)
            waypoints = FindObjectsOfType<WayPoint>().ToList();
    }

    /// <summary>
    /// Hardcore and endless modes use a fixed size of 15 and a wider lead, and they do not
    /// subscribe to population changes.
    /// </summary>
    private void OnEnable()
    {
        GameStateController.Instance.OnLeaderDiedAtX += SetTransitionOffset;
        if (PluginManager.hardCoreModeOn || PluginManager.endlessModeOn)
        {
            xOffset = Camera.main.orthographicSize * 2 * (width / height) * 0.25f + 8f;
            tarSize = 15f;
        }
        else
        {
            GameStateController.Instance.OnPopulationChange += ChangeDistance;
        }
    }

    

    /// <summary>
    /// The size is min + (population - 1) / aspect, clamped to the min/max range and then scaled
    /// for aspect. For example, with min 8, max 14, population 5 and aspect 16/9, this gives 8 +
    /// 2.25 = 10.25.
    /// </summary>
    private void ChangeDistance(float population)
    {
        if (cameraState != CameraStates.Stop && !overriddenByTutorial)
            tarSize = Mathf.Clamp((ConfigDatabase.Instance.cameraMinSize + (population - 1) / (width / height)), ConfigDatabase.Instance.cameraMinSize, ConfigDatabase.Instance.cameraMaxSize) * (16 / 9f / (Camera.main.aspect));
    }

    /// <summary>
    /// The zoom covers about 5 * deltaTime of the gap each frame. The child cameras copy the size
    /// even when stopped, and xOffset follows the current size, so the lead grows as the camera
    /// zooms out.
    /// </summary>
    private void Update()
    {
        if (cameraState != CameraStates.Stop && !overriddenByTutorial)
            mainCam.orthographicSize = Mathf.Lerp(mainCam.orthographicSize, tarSize, Time.deltaTime * 5);

        foreach (Camera child in childCams)
        {
            child.orthographicSize = mainCam.orthographicSize;
        }

        if(PluginManager.endlessModeOn)
            xOffset = Camera.main.orthographicSize * 2 * (width / height) * 0.25f + 8f;
        else
            xOffset = Camera.main.orthographicSize * 2 * (width / height) * 0.25f;
    }

    private void LateUpdate()
    {
        if (cameraState != CameraStates.Stop && !overriddenByTutorial)
        {
            // Without a final point, the camera just keeps following. If FindTarget finds no one,
            // the previous target is kept.
            if (finalPoint == null)
            {
                CharacterMover mover = FindTarget();
                if (mover != null)
                    target = mover.gameObject;
            }
            else
            {
                if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(finalPoint.transform.position.x, finalPoint.transform.position.y)) > stoppingDistance)
                {
                    CharacterMover mover = FindTarget();
                    if (mover != null)
                        target = mover.gameObject;
                }
                else
                {
                    // Setting Stop makes the outer check skip all later frames, so this branch and
                    // the final jump run once.
                    cameraState = CameraStates.Stop;
                    target = null;
                    InputManager.Instance.enabled = false;
                    TapPoints finalJumpPoint = new TapPoints(finalPoint.transform.position.x - jumpBeforeGate, 1);
                    CharacterHandler.Instance.JumpingPointAdded(finalJumpPoint);
                    StartCoroutine(SetCameraToFinalPosAndDefaultSize());
                }
            }
            if (target != null)
            {
                // Decays at 0.5 per second while the offset is at or below 1, and faster above 1.
                // For example, an offset of 3 falls at 0.5 * (1 + 2) = 1.5 per second. The offset
                // never goes below 0.
                transitionOffset = Mathf.Clamp(transitionOffset - Time.deltaTime * 0.5f * (1 + Mathf.Clamp(transitionOffset - 1, 0f, Mathf.Infinity)), 0f, Mathf.Infinity);
                // GetComponent is called only when the target changes.
                if (target != currentTarget)
                {
                    currentTarget = target;
                    currentTargetMover = target.GetComponent<CharacterMover>();
                }
                
                // Springing takes priority over the jetpack.
                if (currentTargetMover.springing)
                {
                    cameraState = CameraStates.Spring;
                }
                else if (currentTargetMover.wearingJetpack)
                {
                    cameraState = CameraStates.FollowingJetPack;
                }
                else
                {
                    cameraState = CameraStates.Following;
                }

                float nextYPosition = transform.position.y;
                switch (cameraState)
                {
                    case CameraStates.Following:
                        // The waypoint path needs at least two waypoints. Otherwise the camera
                        // uses the target's own height.
                        if (waypoints.Count > 1)
                        {
                            TwoClosestWayPoints closestPoint = FindTwoClosestWaypoint(new Vector3(currentTargetMover.transform.position.x, currentTargetMover.transform.position.y, 0f));
                            targetY = Mathf.Lerp(closestPoint.closestWayPoint.transform.position.y, closestPoint.secondClosestWayPoint.transform.position.y, closestPoint.ratio);
                        }
                        else
                            targetY = currentTarget.transform.position.y;
                        // Vertical catch-up is five times faster while the target is below the
                        // bottom of the view (viewport y below 0).
                        nextYPosition = Mathf.Lerp(transform.position.y, targetY, Time.deltaTime * vertDamp * (mainCam.WorldToViewportPoint(currentTarget.transform.position).y < 0 ? 5 : 1));
                        break;
                    case CameraStates.Spring:
                        if (waypoints.Count > 1)
                        {
                            TwoClosestWayPoints closestPoint = FindTwoClosestWaypoint(new Vector3(currentTargetMover.transform.position.x, currentTargetMover.transform.position.y, 0f));
                            targetY = Mathf.Lerp(closestPoint.closestWayPoint.transform.position.y, closestPoint.secondClosestWayPoint.transform.position.y, closestPoint.ratio);
                        }
                        else
                            targetY = currentTarget.transform.position.y;
                        // Springs follow at three times vertDamp.
                        nextYPosition = Mathf.Lerp(transform.position.y, targetY, Time.deltaTime * vertDamp * 3f);
                        break;
                    case CameraStates.FollowingJetPack:
                        targetY = target.transform.position.y;
                        // The jetpack state ignores waypoints and vertDamp and follows the
                        // target's y at a fixed rate.
                        nextYPosition = Mathf.Lerp(transform.position.y, targetY, Time.deltaTime * 3f);
                        break;
                }

                // The lead, including any death offset, is scaled by the mover's runningDirection
                // before horDamp eases x toward it.
                targetX = Mathf.Lerp(transform.position.x, target.transform.position.x + (xOffset + transitionOffset) * currentTargetMover.runningDirection, Time.deltaTime * horDamp);
                tarPosition = new Vector3(targetX, nextYPosition, transform.position.z);
                transform.position = tarPosition;
            }
        }
    }

    /// <summary>
    /// Slides the camera to 7.5 units left of the final point, keeping its y, over about one
    /// second. Vector3.Lerp clamps, so it ends exactly there.
    /// </summary>
    private IEnumerator SetCameraToFinalPosAndDefaultSize()
    {
        var timer = 0f;
        var currPos = mainCam.transform.position;
        var tarPos = new Vector3(finalPoint.transform.position.x-7.5f, mainCam.transform.position.y, currPos.z);
        while (timer <= 1)
        {
            timer += Time.deltaTime;
            mainCam.transform.position = Vector3.Lerp(currPos, tarPos, timer);
            yield return null;
        }
    }

    /// <summary>
    /// Adds the x gap between where the leader died and the centre of characters[1]'s collider.
    /// Repeated deaths accumulate. It reads characters[1], so the list must hold at least two
    /// entries when the event fires.
    /// </summary>
    private void SetTransitionOffset(float deadCharPos)
    {
        transitionOffset += Mathf.Abs(deadCharPos- CharacterHandler.Instance.characters[1].physicalCollider.bounds.center.x);
    }

    /// <summary>
    /// Returns the first character in list order that is not justReleased, or null if there is none
    /// or the list is empty.
    /// </summary>
    CharacterMover FindTarget()
    {
        for (int i = 0; i < CharacterHandler.Instance.characters.Count; i++)
        {
            CharacterMover mover = CharacterHandler.Instance.characters[i];
            if (!mover.justReleased)
            {
                return mover;
            }
        }
        return null;
    }

    /// <summary>
    /// Needs at least two waypoints; both callers check Count &gt; 1. It seeds the search with
    /// entries 0 and 1 and compares squared distances to avoid square roots. The ratio is d1 / (d1
    /// + d2): for example, d1 = 2 and d2 = 6 give 0.25, so the height sits a quarter of the way
    /// from the closest point toward the second.
    /// </summary>
    public TwoClosestWayPoints FindTwoClosestWaypoint(Vector3 position)
    {
        WayPoint closestWayPoint = waypoints[0];
        WayPoint secondClosestWayPoint;

        float sqrDistanceClosest;
        float sqrDistanceSecond;

        sqrDistanceClosest = (position - closestWayPoint.transform.position).sqrMagnitude;

        secondClosestWayPoint = waypoints[1];
        sqrDistanceSecond = (position - secondClosestWayPoint.transform.position).sqrMagnitude;

        for (int i = 1; i < waypoints.Count; i++)
        {
            float sqrDistance = (position - waypoints[i].transform.position).sqrMagnitude;
            if (sqrDistance < sqrDistanceClosest)
            {
                secondClosestWayPoint = closestWayPoint;
                sqrDistanceSecond = sqrDistanceClosest;
                closestWayPoint = waypoints[i];
                sqrDistanceClosest = sqrDistance;
            }
            else if (sqrDistance < sqrDistanceSecond)
            {
                secondClosestWayPoint = waypoints[i];
                sqrDistanceSecond = sqrDistance;
            }
        }

        closestWayPoints.closestWayPoint = closestWayPoint;
        closestWayPoints.secondClosestWayPoint = secondClosestWayPoint;
        closestWayPoints.ratio = Vector3.Distance(closestWayPoints.closestWayPoint.transform.position, position) /                  
                                    (Vector3.Distance(closestWayPoints.closestWayPoint.transform.position, position) +                                
                                    Vector3.Distance(closestWayPoints.secondClosestWayPoint.transform.position, position));

        return closestWayPoints;
    }

    /// <summary>
    /// The new points are appended first and the oldest entries dropped afterwards. The count must
    /// not exceed the list's size after appending, or RemoveRange throws.
    /// </summary>
    public void SetWaypoints(List<WayPoint> waypointsToAdd, int numberOfPreviousWaypoints)
    {
        waypoints.AddRange(waypointsToAdd);
        waypoints.RemoveRange(0,numberOfPreviousWaypoints);
    }

    /// <summary>
    /// Clears the path, so following uses the target's own y until SetWaypoints adds at least two
    /// points.
    /// </summary>
    public void ResetCamera()
    {
        waypoints = new List<WayPoint>();
        transform.localPosition = new Vector3(0f, -6f, -100f);
    }

    /// <summary>
    /// A result holder. ratio runs from 0 at the closest waypoint toward 1 at the second.
    /// </summary>
    public class TwoClosestWayPoints
    {
        public WayPoint closestWayPoint;
        public WayPoint secondClosestWayPoint;
        public float ratio;
    }

    /// <summary>
    /// Stop is set only at the final point, and it ends both following and zooming.
    /// </summary>
    public enum CameraStates
    {
        Following,
        Spring,
        Stop,
        FollowingJetPack
    };

}
