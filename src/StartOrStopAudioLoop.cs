/*
 * On any 2D trigger entry, starts or stops a looped sound keyed by its AudioClip name.
 */
using UnityEngine;

public class StartOrStopAudioLoop : MonoBehaviour {

    public enum LoopFunction
    {
        Start,
        Stop,
    }
    public CustomClip loopClip;
    public LoopFunction  loopFunction;
    

    void OnTriggerEnter2D(Collider2D other)
    {
        switch (loopFunction)
        {
            case LoopFunction.Start:
                // Stop triggers find this loop only through an AudioClip with the same name.
                SoundManager.Instance.LoopUntilStopped(loopClip, loopClip.audioClip.name);
                break;
            case LoopFunction.Stop:
                SoundManager.Instance.StopLoopedSound(loopClip.audioClip.name);
                break;
        }
    }
}
