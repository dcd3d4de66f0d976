/*
 * Reloads the active scene by its build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestButton : MonoBehaviour {

    public void ResetLevel () {
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

}
