/*
 * Shows the in-game UI canvas at start with the win and lose canvases hidden. When
 * GameStateController raises OnGameEnding, it hides the UI canvas and shows the win or lose canvas
 * according to the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICanvasManager : MonoBehaviour
{
    #region Variables

    public GameObject uiCanvas, winCanvas, loseCanvas;

    #endregion EndOfVariables

    #region MonoBehaviourFuncs

    void OnEnable()
    {
        GameStateController.Instance.OnGameEnding += GameEnding;
    }

    void Awake()
    {
        uiCanvas.SetActive(true);
        winCanvas.SetActive(false);
        loseCanvas.SetActive(false);
    }

    #endregion EndOfMonoBehaviourFuncs

    #region InternalLogic

    void GameEnding(bool win)
    {
        if (win)
        {
            uiCanvas.SetActive(false);
            winCanvas.SetActive(true);
        }
        else
        {
            uiCanvas.SetActive(false);
            loseCanvas.SetActive(true);
        }
    }

    #endregion EndOfInternalLogic
}
