/*
 * Declares no members, so attaching this component adds no behaviour by itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPlaySoundOnClick : MonoBehaviour
{
    
}
