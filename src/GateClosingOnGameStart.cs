/*
 * Closes the gate when the game starts by driving its material's _Cutoff value along closingCurve
 * over secondsToClose seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GateClosingOnGameStart : MonoBehaviour
{
    Material mat;

    public AnimationCurve closingCurve;
    public float secondsToClose = 1;

    private void Awake()
    {
        mat = GetComponent<SpriteRenderer>().material;
    }

    private void OnEnable()
    {
        GameStateController.Instance.OnGameStarting += GameStart;
    }

    private void OnDisable()
    {
        GameStateController.Instance.OnGameStarting -= GameStart;
    }

    void GameStart()
    {
        StartCoroutine(CloseTheGate(secondsToClose));
    }

    IEnumerator CloseTheGate(float seconds)
    {
        float timer = 0;
        // The last frame can evaluate the curve slightly past 1: with a duration of 1 and frames
        // of 0.3 s, it samples 0.3, 0.6, 0.9 and 1.2.
        while(timer <= seconds)
        {
            timer += Time.deltaTime;
            mat.SetFloat("_Cutoff", closingCurve.Evaluate(timer/seconds));
            yield return null;
        }
    }
}
