using UnityEngine;

public class EnvironmentObject : MonoBehaviour
{
	/// <summary>
	/// PlatformEffector will be checked on Awake and if it can mirror then it will.
	/// In this way no one-way collider platforms need to be created
	/// </summary>
	public bool shouldNotBeCulled;
	private PlatformEffector2D platformEffector;
	void Awake ( ) {
		platformEffector = GetComponent<PlatformEffector2D> ( );
		if ( platformEffector != null ) {
			// Positive y scale gives (1+1)/2 = 1, which is true; negative gives 0, which is false.
			// A flipped platform turns its effector 180 degrees so the one-way side follows the
			// flip.
			bool reflect = System.Convert.ToBoolean ( Mathf.RoundToInt ( ( Mathf.Sign ( transform.localScale.y ) + 1f ) / 2f ) ); 
			if ( reflect ) {
				platformEffector.rotationalOffset = 0;
			}
			else {
				platformEffector.rotationalOffset = 180;
			}
		}
	}
}
