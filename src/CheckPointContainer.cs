/*
 * Collects every CheckPoint in the scene on Awake and sorts them by x position, so a checkpoint's
 * index in checkPoints follows its order along the level, and CheckPoint uses that index as its
 * ID. It also sets shouldPlaySounedEvenWhileCharacterIsSpringing on any EventBasedPlayer found on
 * a checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CheckPointContainer : MonoBehaviour
{
    #region Variables

    static CheckPointContainer instance;
    public static CheckPointContainer Instance
    {
        get
        {
            if (instance == null) { instance = FindObjectOfType<CheckPointContainer>(); }
            return instance;
        }
    }

    public List<CheckPoint> checkPoints = new List<CheckPoint>();

    #endregion EndOfVariables

    #region MonoBehaviourFuncs

    void Awake()
    {
        instance = this;
        checkPoints = FindObjectsOfType<CheckPoint>().ToList();
        checkPoints = checkPoints.OrderBy(item => item.transform.position.x).ToList();

        foreach (var cp in checkPoints)
        {
            EventBasedPlayer ebp = cp.GetComponent<EventBasedPlayer>();
            if(ebp != null)
                ebp.shouldPlaySounedEvenWhileCharacterIsSpringing = true;
        }

    }

    #endregion EndOfMonoBehaviourFuncs

}
