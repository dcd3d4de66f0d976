/*
 * Keeps the level's candy pickups under this object and collects them for the characters. Start
 * gathers the child Candy components and destroys the big and normal ones whose indexes the save
 * data marks as picked up. After the game-starting event, a coroutine checks every 0.1 seconds
 * which remaining candies are within pickup range of a character and picks them up. When the
 * magnet boost is on, some candies fly to the character first. In hardcore mode OnEnable and Start
 * return early, so nothing is set up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CandyContainer : MonoBehaviour
{
    #region Singleton

    private static CandyContainer instance = null;
    public static CandyContainer Instance {
        get {
            if ( instance == null )
                instance = FindObjectOfType<CandyContainer> ( );
            return instance;
        }
    }

    #endregion

    #region PRIVATE MEMBERS
    /// <summary>
    /// Candies still to collect; the distance check scans only this list, so a candy removed from
    /// it is not picked up again by the scan.
    /// </summary>
    private List<Candy> candies = new List<Candy> ();
    public List<Candy> bigCandies = new List<Candy> ();
    public List<Candy> normalCandies = new List<Candy> ();

    private bool candyMagnetActivated = false;
    private List<Candy> candiesToRemove = new List<Candy> ();
    private List<Candy> candiesToPickUp = new List<Candy> ();

    #endregion

    void OnEnable ( ) {
        if ( PluginManager.hardCoreModeOn ) {
            return;
        }
        GameStateController.Instance.OnGameStarting += OnGameStart;
    }

    void Start ( ) {
        if ( PluginManager.hardCoreModeOn ) {
            return;
        }
        candies = GetComponentsInChildren<Candy> ().ToList ();
        foreach ( var candy in candies) {
            if (candy.type == CandyType.Big ) {
                bigCandies.Add ( candy );
            }
            if (candy.type == CandyType.Normal ) {
                normalCandies.Add(candy);
            }
        }

        

        if (bigCandies.Count > 0 ) {

            try {
                // Saved IDs are indexes into this x-sorted order, so they match the same candies
                // only while candy positions stay the same. An ID outside the list throws and is
                // handled by the catch.
                bigCandies = bigCandies.OrderBy(item => item.transform.position.x).ToList();

                foreach ( int id in SaveManager.Instance.GetLevelData ( SceneManager.GetActiveScene ( ).name ).bigCandiesPickedUpIDs ) {
                    candies.Remove ( bigCandies [ id ] );
                    Destroy ( bigCandies [ id ].gameObject );
                }
            }
            catch {
                // Failures are only logged; candies destroyed before the failure stay gone and the
                // rest stay in play.
                Debug.LogException ( new System.Exception ( "Nincs felveve a palya" ) );
            }
        }

        if (normalCandies.Count > 0 ) {
            try {

                normalCandies = normalCandies.OrderBy(item => item.transform.position.x).ToList();

                foreach(int id in SaveManager.Instance.GetLevelData ( SceneManager.GetActiveScene ( ).name ).normalCandiesPickedUpIDs) {
                    candies.Remove(normalCandies[id]);
                    Destroy ( normalCandies [ id ].gameObject );
                }

            }
            catch {
                Debug.LogException ( new System.Exception ( "Nincs felveve a palya" ) );
            }
        }


  
    }

    void OnGameStart ( ) {
        StartCoroutine ( CheckForDistance ( ) );
        // This is set after StartCoroutine, which runs the first scan at once, so that first scan
        // still uses the previous value (false on the first game).
        candyMagnetActivated = CharacterHandler.Instance.boostData.magnetActiavetd;
    }

    IEnumerator CheckForDistance ( ) {
        while ( true ) {
            for ( int i = 0; i < candies.Count; i++ ) {
                for ( int j = 0; j < CharacterHandler.Instance.characters.Count; j++ ) {
                    // Without the magnet each candy uses its type's pickup distance. With it,
                    // Normal and Big candies still do, while other types use the magnet distance
                    // and fly to the character.
                    if ( !candyMagnetActivated || ( candies [ i ].type == CandyType.Normal || candies [ i ].type == CandyType.Big ) ) {
                        if ( Vector2.Distance ( candies [ i ].transform.position, CharacterHandler.Instance.characters [ j ].physicalCollider.bounds.center ) < CharacterConfigDatabase.Instance.GetPickUpDistance ( candies [ i ].type ) ) {

                            // A candy near several characters is added here once per character;
                            // the extra Remove calls do nothing, and the pickup list stays unique
                            // so PickUpCandy runs once.
                            candiesToRemove.Add ( candies [ i ] );

                            if ( !candiesToPickUp.Contains ( candies [ i ] ) )
                                candiesToPickUp.Add ( candies [ i ] );
                        }
                    }
                    else {
                        if ( Vector2.Distance ( candies [ i ].transform.position, CharacterHandler.Instance.characters [ j ].physicalCollider.bounds.center ) < CharacterConfigDatabase.Instance.candyMagnetPickUpDistance ) {

                            candiesToRemove.Add ( candies [ i ] );
                            StartCoroutine ( FlyCandyToCharacter ( candies [ i ], CharacterHandler.Instance.characters [ j ].gameObject ) );
                            // Only one flight coroutine is started per candy.
                            break;
                        }
                    }
                }
            }
            for ( int i = 0; i < candiesToRemove.Count; i++ ) {
                candies.Remove ( candiesToRemove [ i ] );
            }
            for ( int i = 0; i < candiesToPickUp.Count; i++ ) {
                candiesToPickUp [ i ].PickUpCandy ( );
            }

            candiesToRemove.Clear ( );
            candiesToPickUp.Clear ( );
            yield return new WaitForSeconds ( 0.1f );
        }

    }

    /// <summary>
    /// Each frame lerps from the candy's current spot with t equal to elapsed seconds. With 0.02 s
    /// frames the first step covers 2% of the gap, and t reaches 1 after about a second, placing
    /// the candy on the character.
    /// </summary>
    IEnumerator FlyCandyToCharacter ( Candy candy, GameObject character ) {

        //lerp transition to move until then it is almost arriveched.

        float timer = 0;
        while ( timer < 1.0f ) {
            // If the target was destroyed, this retargets to the nearest remaining character
            // closer than 1000 units; with none left, the candy is picked up where it is.
            if ( character == null ) {
                if ( CharacterHandler.Instance.characters.Count == 0 ) {
                    break;
                }

                float distance = 1000;
                foreach ( var ch in CharacterHandler.Instance.characters ) {
                    if ( Vector2.Distance ( candy.transform.position, ch.physicalCollider.bounds.center ) < distance ) {
                        distance = Vector2.Distance ( candy.transform.position, ch.physicalCollider.bounds.center );
                        character = ch.gameObject;
                    }
                }
            }
            timer += Time.deltaTime;
            candy.transform.position = Vector3.Lerp ( candy.transform.position, character.transform.position, timer / 1.0f );
            if ( Vector2.Distance ( candy.transform.position, character.transform.position ) < CharacterConfigDatabase.Instance.GetPickUpDistance ( candy.type ) ) break;
            yield return null;
        }

        candy.PickUpCandy ( );
        yield break;
    }


}
