/*
 * Turns touch input into events each frame. A beginning touch raises OnClick unless it is over UI,
 * and always raises OnClickThroughUI with its position. Held or moving touches raise OnClickDown,
 * and ended or cancelled touches raise OnClickUp. Beginning touches also count left and right taps
 * in the player data up to 200, after which each tap logs the side tapped more. Without an
 * EventSystem, UI is detected only against rects registered through AddIgnoredRectTransform.
 */
using ALLETOR.GuiManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class InputManager : MonoBehaviour
{
    #region Variables

    static InputManager instance;
    public static InputManager Instance
    {
        get
        {
            if (instance == null) { instance = FindObjectOfType<InputManager>(); }
            return instance;
        }
    }

    /// <summary>
    /// Rects that count as UI for OnClick when no EventSystem exists; because it is a set, adding a
    /// rect twice keeps one entry.
    /// </summary>
    HashSet<RectTransform> ignoredRectTransforms = new HashSet<RectTransform>();

    public delegate void OnClickEventHandler();
    public delegate void OnClickThroughUIEventHandler(Vector2 screenPosition);
    public delegate void OnClickDownEventHandler();
    public delegate void OnClickUpEventHandler();

    public event OnClickEventHandler OnClick;
    public event OnClickThroughUIEventHandler OnClickThroughUI;
    public event OnClickDownEventHandler OnClickDown;
    public event OnClickUpEventHandler OnClickUp;
    #endregion EndOfVariables

    #region PublicFuncs

    public void AddIgnoredRectTransform(RectTransform rectTransform)
    {
        ignoredRectTransforms.Add(rectTransform);
    }

    public void RemoveIgnoredRectTransform(RectTransform rectTransform)
    {
        ignoredRectTransforms.Remove(rectTransform);
    }

    #endregion EndOfPublicFuncs

    #region MonoBehaviourFuncs

    void Awake()
    {
        Input.multiTouchEnabled = false;
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            foreach (var touch in Input.touches)
            {
                if(touch.phase == TouchPhase.Began)
                {
                    PlayerData plData = SaveManager.Instance.GetPlayerData();
                    // Counting stops at 200 in total; for example, with 120 left and 80 right,
                    // each later tap logs "left", and ties also log "left".
                    if((plData.inGameRightTapsTotal + plData.inGameLeftTapsTotal) < 200)
                    {
                        if (touch.position.x < (Screen.width / 2))
                            plData.inGameLeftTapsTotal++;
                        else
                            plData.inGameRightTapsTotal++;
                    }
                    else
                    {
                        System.Collections.Generic.Dictionary<string, string> dict = new System.Collections.Generic.Dictionary<string, string>();
                        dict.Add("side", plData.inGameRightTapsTotal <= plData.inGameLeftTapsTotal ? "left" : "right");
                        AnalyticsManager.CheckedLogEvent("TappedOnSide", dict);
                    }


                    // OnClick is skipped over UI, but OnClickThroughUI below fires for every new
                    // touch.
                    if (!IsPointerOverUIObject(touch.position) && OnClick != null)
                        OnClick();

                    if (OnClickThroughUI != null)
                        OnClickThroughUI(touch.position);
                }
                else if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
                {
                    if (OnClickDown != null)
                        OnClickDown();
                }
                else if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                {
                    if (OnClickUp != null)
                        OnClickUp();
                }
            }
        }

    }

    #endregion EndOfMonoBehaviourFuncs

    #region InternalLogic

    bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        // With an EventSystem present, any raycast hit counts as UI and the ignored rect set is
        // not consulted.
        if (EventSystem.current != null)
            return IsRaycastHitsUIObject(screenPosition);
        else
            return IsPointerOverIgnoredRectTransforms(screenPosition);
    }

    static bool IsRaycastHitsUIObject(Vector2 screenPosition)
    {
        var eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(screenPosition.x, screenPosition.y);
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    bool IsPointerOverIgnoredRectTransforms(Vector2 screenPosition)
    {
        foreach (var rectTransform in ignoredRectTransforms)
        {
            // A hidden rect is no UI, as for the EventSystem's raycast.
            if (!rectTransform.gameObject.activeInHierarchy)
                continue;
            // A rect counts only if it contains the point as seen by the GUI camera and that
            // camera renders the rect's layer; OR-ing in the layer bit leaves the mask unchanged
            // only when the bit is already set.
            if (RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPosition, GuiCamera.Instance.guiCamera)
                && GuiCamera.Instance.guiCamera.cullingMask == (GuiCamera.Instance.guiCamera.cullingMask | (1 << rectTransform.gameObject.layer)))
                    return true;

            // The same test against the main camera, for rects rendered by it.
            if(RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPosition, Camera.main)
                && Camera.main.cullingMask == (Camera.main.cullingMask | (1 << rectTransform.gameObject.layer)))
                return true;
        }

        return false;
    }

    #endregion EndOfInternalLogic

}
