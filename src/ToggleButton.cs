/*
 * A click or submit steps the toggle through numberOfStates states, wrapping to 0 after the last,
 * and shows only the current state's graphics. Clicks are ignored until Initialize has run. They
 * are also ignored while the toggle is not interactable, when the deactivated graphics replace all
 * state graphics.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ToggleButton : MonoBehaviour, ISubmitHandler, IPointerClickHandler
{
	public bool autoInitialize = true;
	public int startState;
	public int numberOfStates;
	/// <summary>
	/// Starts as an empty delegate, so Toggle can invoke it with no listeners attached.
	/// </summary>
	public System.Action<int> onToggle = ( a ) => { };
	public ToggleButtonState[] states;
	public ToggleButtonState deactivated;

	private int currentState;
	private bool interactable;

	private void Start ( ) {
		if ( autoInitialize ) {
			// Auto-initialization starts at startState, so a state given before Start is kept.
			Initialize ( startState );
		}
	}

	public void Initialize ( int startState ) {
		this.startState = startState;
		currentState = startState;
		SetupGraphicsForState ( startState );
		interactable = true;
		SetupGraphicForInteractable ( true );
	}

	public void SetInteractable ( bool interactable ) {
		this.interactable = interactable;
		SetupGraphicForInteractable ( interactable );

		if ( interactable ) {
			SetupGraphicsForState ( currentState );
		}
	}

	private void Toggle ( ) {
		// With three states the sequence is 0, 1, 2, 0. Listeners hear the new state before its
		// graphics switch.
		currentState++;
		if ( currentState >= numberOfStates ) {
			currentState = 0;
		}

		NotifyToggleListeners ( currentState );
		SetupGraphicsForState ( currentState );
	}

	private void NotifyToggleListeners ( int currentState ) {
		onToggle ( currentState );
	}

	private void SetupGraphicsForState ( int currentState ) {
		// Loops over numberOfStates, so states must hold at least that many entries.
		for ( int i = 0; i < numberOfStates; i++ ) {
			for ( int j = 0; j < states [ i ].graphics.Length; j++ ) {
				states [ i ].graphics [ j ].SetActive ( i == currentState );
			}
		}
	}

	private void SetupGraphicForInteractable ( bool interactable ) {
		if ( !interactable ) {
			for ( int i = 0; i < numberOfStates; i++ ) {
				for ( int j = 0; j < states [ i ].graphics.Length; j++ ) {
					states [ i ].graphics [ j ].SetActive ( false );
				}
			}
		}

		// Turning interaction back on only hides the deactivated graphics; the caller then shows
		// the current state's graphics.
		for ( int i = 0; i < deactivated.graphics.Length; i++ ) {
			deactivated.graphics [ i ].SetActive ( !interactable );
		}
	}

	public void OnSubmit ( BaseEventData eventData ) {
		if ( interactable ) {
			Toggle ( );
		}
	}

	public void OnPointerClick ( PointerEventData eventData ) {
		if ( interactable ) {
			Toggle ( );
		}
	}

	[Serializable]
	public class ToggleButtonState
	{
		public GameObject[] graphics;
	}
}
