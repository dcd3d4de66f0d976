using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a laser trap: its lightning bolts and sparks are drawn only while the trap is on screen.
/// </summary>
public class LightningVisibilityTester : MonoBehaviour
{
    public DigitalRuby.LightningBolt.LightningBoltScript[] lBoltScripts;
    public List<SpriteRenderer> ownSparkSpriteRendereres = new List<SpriteRenderer>();

    void OnBecameVisible()
    {
        SetVisible(true);
    }

    void OnBecameInvisible()
    {
        SetVisible(false);
    }

    void SetVisible(bool visible)
    {
        foreach (DigitalRuby.LightningBolt.LightningBoltScript bolt in lBoltScripts)
        {
            bolt.enabled = visible;
        }
        foreach (SpriteRenderer spark in ownSparkSpriteRendereres)
        {
            spark.enabled = visible;
        }
    }
}
