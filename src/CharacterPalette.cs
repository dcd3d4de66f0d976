/*
 * Builds one color circle per configured character and eases the selected circle larger. Awake
 * copies sampleItem once per character, tints it with that character's color and records each
 * circle's starting width and scale as defaults. GrowIndex sets per-circle targets from those
 * defaults, and Update moves every circle a little closer to its target each frame. The circle
 * order in colorCircles follows the character order, so an index means the same thing in both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterPalette : MonoBehaviour
{
    static CharacterPalette instance;

    public GameObject sampleItem;
    public List<LayoutElement> colorCircles = new List<LayoutElement>();
    /// <summary>
    /// Starting width and scale of each circle, captured once and never changed afterwards.
    /// </summary>
    Dictionary<LayoutElement, ButtonTargetValues> defaultButtonTargetValuesDictionary = new Dictionary<LayoutElement, ButtonTargetValues>();
    /// <summary>
    /// Current goals that Update eases toward. This is a separate copy, so GrowIndex can change
    /// targets and still reset to the defaults.
    /// </summary>
    Dictionary<LayoutElement, ButtonTargetValues> buttonTargetValuesDictionary;

    public int selectedIndex;
    /// <summary>
    /// Looks the instance up in the scene on first access and caches it. It stays null if no
    /// CharacterPalette exists.
    /// </summary>
    public static CharacterPalette Instance { get { if (instance == null) { instance = FindObjectOfType<CharacterPalette>();     }      return instance; } }

    public struct ButtonTargetValues
    {
        public Vector3 targetScale;
        public float minWidth;

        public ButtonTargetValues(ButtonTargetValues other)
        {
            minWidth = other.minWidth;
            targetScale = other.targetScale;
        }
        public ButtonTargetValues(float minWidth, Vector3 targetScale)
        {

            this.minWidth = minWidth;
            this.targetScale = targetScale;
        }
    }

    void Awake()
    {
        //spawn circlebuttons by the amount of existing characters. 
        for (int i = 0; i < CharacterConfigDatabase.Instance.characters.Count; i++)
        {
            GameObject newObj = Instantiate(sampleItem, transform);
            colorCircles.Add(newObj.GetComponent<LayoutElement>());
            newObj.GetComponent<Image>().color = CharacterConfigDatabase.Instance.characters[i].color;
        }


        // Defaults are read after every circle is spawned, so they reflect the prefab's layout
        // width and scale.
        for (int i = 0; i < colorCircles.Count; i++)
        {
            ButtonTargetValues defaultButtonTargetValues = new ButtonTargetValues(colorCircles[i].GetComponent<LayoutElement>().minWidth, colorCircles[i].transform.localScale);
            defaultButtonTargetValuesDictionary.Add(colorCircles[i].GetComponent<LayoutElement>(), defaultButtonTargetValues);
        }
        buttonTargetValuesDictionary = new Dictionary<LayoutElement, ButtonTargetValues>(defaultButtonTargetValuesDictionary);

    }

    void Update()
    {
        foreach (var item in buttonTargetValuesDictionary)
        {
            // Lerping by deltaTime*4 from the current value gives an eased approach that slows
            // near the target rather than a fixed-length tween.
            item.Key.transform.localScale = Vector3.Lerp(item.Key.transform.localScale, item.Value.targetScale, Time.deltaTime * 4);
            item.Key.minWidth = Mathf.Lerp(item.Key.minWidth, item.Value.minWidth, Time.deltaTime * 4);
        }
    }

    /// <summary>
    /// The selected circle's target becomes 1.5x its default width and 1.8x its default scale. For
    /// example, a default width of 40 gives 60. Every other circle goes back to its default, so
    /// only one is ever enlarged. An index outside the range just shrinks all circles.
    /// </summary>
    public void GrowIndex(int selectedIndex)
    {
        for (int i = 0; i < buttonTargetValuesDictionary.Count; i++)
        {
            if (i == selectedIndex)
            {
                ButtonTargetValues targetValues;
                ButtonTargetValues defValues = defaultButtonTargetValuesDictionary[colorCircles[i]];
                targetValues = new ButtonTargetValues(defValues.minWidth * 1.5f, defaultButtonTargetValuesDictionary[colorCircles[i]].targetScale * 1.8f);
                buttonTargetValuesDictionary[colorCircles[i]] = targetValues;
            }
            else
            {
                buttonTargetValuesDictionary[colorCircles[i]] = defaultButtonTargetValuesDictionary[colorCircles[i]];
            }

        }

    }
}
