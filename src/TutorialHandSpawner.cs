/*
 * Static helpers that load tutorial prefabs from Resources and spawn them. CacheMessage or
 * CacheSimple sets which text prefabs the spawn methods use, and the last call wins; one of them
 * must run before any text spawns. PointAt loads and places the hand prefab and hands it its
 * target. Each spawn method places its text at z = -10 and fills its first child Text with the
 * message.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialHandSpawner : MonoBehaviour
{
    static GameObject tutorialHand;

    static GameObject tutorialText;
    static GameObject tutorialTextLarge;
    // Use this for initialization
    public static void CacheMessage()
    {
        tutorialText = Resources.Load<GameObject>("tutorialMessage");
        tutorialTextLarge = Resources.Load<GameObject>("tutorialMessage_large");
    }

    public static void CacheSimple()
    {
        tutorialText = Resources.Load<GameObject>("simpleTutorialTextSmall");
        tutorialTextLarge = Resources.Load<GameObject>("simpleTutorialTextLarge");
    }
    public static GameObject PointAt(Transform pointOfInterest, Vector2 normalizedDirection)
    {
        tutorialHand = Resources.Load<GameObject>("tutorialHand");
        float x = 0;
        float y = 0;
        // Rotates the hand so its up axis points along normalizedDirection; the cross product's z
        // sign picks clockwise or counterclockwise.
        float z = Vector2.Angle(Vector2.up, normalizedDirection);
        Vector3 cross = Vector3.Cross(Vector3.up, normalizedDirection);
        Vector3 rotation = new Vector3(x, y, z * Mathf.Sign(cross.z));
        GameObject hand = Instantiate(tutorialHand, pointOfInterest.transform.position, Quaternion.Euler(rotation));
        // The TutorialHand then keeps moving the hand relative to this target every frame.
        hand.GetComponent<TutorialHand>().objectToFollow = pointOfInterest.gameObject;
        hand.GetComponent<TutorialHand>().normalizedDirection = normalizedDirection;
        return hand;
    }

    public static GameObject SpawnTutorialText(Vector3 placeToSpawn, string msg, bool spawnLarge = false)
    {
        GameObject prefab = null;
        if (!spawnLarge)
        {
            prefab = tutorialText;
        }
        else
        {
            prefab = tutorialTextLarge;
        }

        GameObject text = Instantiate(prefab, new Vector3(placeToSpawn.x, placeToSpawn.y, -10f), Quaternion.identity);
        text.GetComponentInChildren<Text>().text = msg;
        return text;
    }

    /// <summary>
    /// Same behaviour as SpawnTutorialText, drawing from the same cached prefab fields.
    /// </summary>
    public static GameObject SpawnSimpleTutorialTextSimple(Vector3 placeToSpawn, string msg, bool spawnLarge = false)
    {
        GameObject prefab = null;
        if (!spawnLarge)
        {
            prefab = tutorialText;
        }
        else
        {
            prefab = tutorialTextLarge;
        }
        GameObject text = Instantiate(prefab, new Vector3(placeToSpawn.x, placeToSpawn.y, -10f), Quaternion.identity);
        text.GetComponentInChildren<Text>().text = msg;
        return text;
    }
}
