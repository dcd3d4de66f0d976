/*
 * Shows or hides the particle-system children found in Awake on every physics step, depending on
 * which popup is on top.
 */
using UnityEngine;

public class ShopBoostController : MonoBehaviour
{
    private ParticleSystem[] psArray;

    private void Awake()
    {
        psArray = transform.GetComponentsInChildren<ParticleSystem>();
    }

    private void FixedUpdate()
    {
        // The particles are hidden only while "Message Popup" is on top and shown only when no
        // popup is open; any other popup leaves them as they are.
        if (GummyPanelManager.Instance.GetTopPopup() != null)
        {
            if (GummyPanelManager.Instance.GetTopPopup().Equals("Message Popup"))
            {
                for (int i = 0; i < psArray.Length; i++)
                {
                    psArray[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < psArray.Length; i++)
            {
                psArray[i].gameObject.SetActive(true);
            }
        }
    }
}
