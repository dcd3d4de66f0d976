/*
 * Finishes a runner that enters the goal: it plays the stargate effect and sound, stops and hides
 * the runner, counts it as saved, and ends the game as a win when it was the last player.
 */
using UnityEngine;

public class FinalPoint : MonoBehaviour
{
    public GameObject stargateEffect;

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Requiring an enabled CharacterMover makes each runner count once, because the mover is
        // disabled below.
        if(other.CompareTag("Player") && other.GetComponent<CharacterMover>().enabled)
        {
            Instantiate(stargateEffect, other.transform.position, other.transform.rotation);
            SoundManager.Instance.CreateOneShot(AudioConfigDatabase.Instance.stargateFinishSound);
            other.GetComponent<CharacterMover>().enabled = false;
            other.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            SpriteRenderer[] sprites = other.GetComponentsInChildren<SpriteRenderer>();
            for(int i=0;i<sprites.Length;i++)
            {
                sprites[i].enabled = false;
            }
            GameStateController.savedPeople++;
            if (CharacterHandler.Instance.lastPlayer.gameObject == other.gameObject)
            {
                GameStateController.Instance.OnGameEnding(true);
            }
        }
    }
}
