/*
 * Mirrors the scroll view's horizontal position onto a slider every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizationPanelSetSlider : MonoBehaviour
{
    public Slider slider;
    public ScrollRect scrRect;

    private void Update()
    {
        slider.value = scrRect.horizontalNormalizedPosition;
    }
}
