/*
 * Leaves at most one clover pickup in the level. Random clovers are destroyed until one remains
 * when the player can find clovers, this level's saved id matches the clover map id and hardcore
 * mode is off. Otherwise every clover is destroyed.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CloverContainer : MonoBehaviour {

    private List<CloverPickup> clovers = new List<CloverPickup>();

    void Start() {

        clovers = GetComponentsInChildren<CloverPickup> ().ToList ();
        if (SaveManager.Instance.GetPlayerData().canFindClover) {
            if (SaveManager.Instance.GetPlayerData().cloverMapId.Equals(SaveManager.Instance.GetLevelData(SceneManager.GetActiveScene().name).id) && clovers.Count > 0 && !PluginManager.hardCoreModeOn) {

                // Runs Count minus one times: with 4 clovers, i takes 4, 3 and 2, removing three
                // at random.
                for (int i = clovers.Count; i > 1; i--) {
                    CloverPickup toRemove = clovers[Random.Range(0, clovers.Count)];
                    clovers.Remove(toRemove);
                    Destroy(toRemove.gameObject);
                }   
            }

            else {
                foreach ( CloverPickup cloverPickup in clovers ) {
                    Destroy ( cloverPickup.gameObject );
                }
               
            }
        }
        else {
            foreach ( CloverPickup cloverPickup in clovers ) {
                Destroy ( cloverPickup.gameObject );
            }
   
        }
    }
}
