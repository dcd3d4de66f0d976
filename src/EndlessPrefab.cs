/*
 * Describes one reusable course tile and caches what EndlessController needs from it. SetStart
 * runs once per tile from EndlessController.Awake. It collects the child traps, spring, pickup and
 * waypoints, sets flags, and places endPoint where the next tile joins, based on the tile's shape
 * and its width and height enums. The other methods re-arm the cached children each time the tile
 * is laid again.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessPrefab : MonoBehaviour
{
    public enum tileType
    {
        simpleFlat,
        simpleDown,
        simpleUp,
        antigravityFlat,
        antigravityDown,
        antigravityUp,
        antigravityTemp,
        mirror
    }

    public enum pickupType
    {
        none,
        speedStart,
        speedEnd,
        jetpackStart,
        jetpackEnd,
        antigravityStart,
        antigravityEnd
    }

    public enum Difficulty
    {
        easy,
        medium,
        hard,
        veryhard
    }

    /// <summary>
    /// Each value indexes drawWidth, so the order must match: w150 is index 5, giving 150.
    /// </summary>
    public enum width
    {
        w40,
        w50,
        w60,
        w70,
        w100,
        w150,
        w200
    }

    [HideInInspector]
    public int waypointsCount;

    [HideInInspector]
    public Mirror mirror;
    [HideInInspector]
    public bool isMirror;

    [HideInInspector]
    public bool hasLaserTrap;

    private List<SpikeKillOnContact> childrenSpikeKillOnContact = new List<SpikeKillOnContact>();
    private List<MineTrap> childrenMineTrap = new List<MineTrap>();
    [HideInInspector]
    public List<WayPoint> localWaypoints = new List<WayPoint>();
    private List<LaserTrap> childrenLaserTrap = new List<LaserTrap>();

    private TargetSpring childrenSpring;
    [HideInInspector]
    public bool hasSpring;

    private GamePlayModifierPickUp gameplayModifier;

    public Transform endPoint;
    public GameObject helmet;
    [HideInInspector]
    public bool hasHelmet;

    public width areaWidth;
    [Space(20.0f)]
    public tileType type;
    [Space(20.0f)]
    public bool suitableForJatpack;
    [Space(20.0f)]
    public pickupType pickupTile;
    [Space(20.0f)]
    public Difficulty difficulty;

    /// <summary>
    /// Width in units, looked up from areaWidth: w70 gives 70.
    /// </summary>
    [HideInInspector]
    public float actualWidth { get { return drawWidth[(int)areaWidth]; } }
    /// <summary>
    /// Order must match drawHeight; h14 gives 14.
    /// </summary>
    public enum height
    {
        h8,
        h10,
        h14,
        h16,
        h18,
        h20,
        h24,
        h26,
        h30
    }

    float[] drawWidth = new float[7] {40, 50, 60, 70, 100, 150, 200 };
    float[] drawHeight = new float[9] {8, 10, 14, 16, 18, 20, 24, 26, 30 };
    /// <summary>
    /// Height in units, looked up from areaHight through drawHeight.
    /// </summary>
    [HideInInspector]
    public float actualHeight { get { return drawHeight[(int)areaHight]; } }

    public height areaHight = height.h10;

    /// <summary>
    /// Must run before any other method, because the others use the lists and references filled
    /// here.
    /// </summary>
    public void SetStart()
    {
        GetComponentsInChildren<SpikeKillOnContact>(childrenSpikeKillOnContact);
        GetComponentsInChildren<MineTrap>(childrenMineTrap);
        GetComponentsInChildren<LaserTrap>(childrenLaserTrap);
        childrenSpring = GetComponentInChildren<TargetSpring>();
        gameplayModifier = GetComponentInChildren<GamePlayModifierPickUp>();
        GetComponentsInChildren<WayPoint>(localWaypoints);
        waypointsCount = localWaypoints.Count;

        // The end point is set in local space: down tiles end at (width, -height), up tiles at
        // (width, height), flat tiles at (width, 0). Flat or temp tiles that carry an antigravity
        // end pickup also drop by their height; simpleDown at w60 and h14 ends at (60, -14).
        // Mirror tiles end at their own origin.
        switch(type)
        {
            case tileType.simpleDown:
            case tileType.antigravityDown:
                endPoint.localPosition = new Vector3(actualWidth, -actualHeight, 0);
                break;
            case tileType.simpleFlat:
            case tileType.antigravityFlat:
            case tileType.antigravityTemp:
                if(pickupTile == pickupType.antigravityEnd)
                {
                    endPoint.localPosition = new Vector3(actualWidth, -actualHeight, 0);
                }
                else
                {
                    endPoint.localPosition = new Vector3(actualWidth, 0, 0);
                }
                break;
            case tileType.simpleUp:
            case tileType.antigravityUp:
                endPoint.localPosition = new Vector3(actualWidth, actualHeight, 0);
                break;
            case tileType.mirror:
                mirror = GetComponentInChildren<Mirror>();
                isMirror = true;
                endPoint.localPosition = Vector3.zero;
                break;
        }

        // hasLaserTrap and hasSpring are only ever set to true here and never cleared.
        if(childrenLaserTrap.Count>0)
        {
            hasLaserTrap = true;
        }
        if(childrenSpring!=null)
        {
            hasSpring = true;
        }

        if (hasSpring)
        {
            childrenSpring.SetSpringVectors();
        }

        // Helmets start hidden; EndlessController shows them by chance when the tile is placed.
        hasHelmet = helmet != null;
        if (hasHelmet)
        {
            helmet.SetActive(false);
        }
    }

    /// <summary>
    /// Re-arms spikes and mines; lasers, the spring and the pickup have their own calls, since they
    /// take the mirror state or apply only to some tiles.
    /// </summary>
    public void ResetPrefab()
    {
        for(int i=0;i<childrenSpikeKillOnContact.Count;i++)
        {
            childrenSpikeKillOnContact[i].ResetSpike();
        }
        for (int i = 0; i < childrenMineTrap.Count; i++)
        {
            childrenMineTrap[i].ResetMine();
        }
    }

    /// <summary>
    /// Valid only on mirror tiles, whose mirror SetStart found.
    /// </summary>
    public void SetMirror(bool isMirrorPickedUp)
    {
        mirror.isInverseMirror = isMirrorPickedUp;
    }

    public void SetLaserTraps(bool mirrored)
    {
        for (int i=0;i<childrenLaserTrap.Count;i++)
        {
            childrenLaserTrap[i].ResetLaserTrap(mirrored);
        }
    }

    /// <summary>
    /// Valid only when hasSpring is true.
    /// </summary>
    public void SetSpring(bool mirrored)
    {
        childrenSpring.SetForMirror(mirrored);
    }

    /// <summary>
    /// Needs a GamePlayModifierPickUp child; EndlessController calls this only for antigravity
    /// start and end tiles.
    /// </summary>
    public void ResetGamePlayModifier()
    {
        gameplayModifier.ResetModifier();
    }
}
