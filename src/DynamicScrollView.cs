using UnityEngine;
using UnityEngine.UI;

public class DynamicScrollView : MonoBehaviour
{
    public RectTransform scrollContent;
    public Slider slider;
    public ScrollRect scrRect;
    public Scrollbar scrollBar;

    public GridLayoutGroup gridLayout;

    public void SetContentHeight()
    {
        int visibleItems = 0;

        for (int i = 0; i < gridLayout.transform.childCount; i++)
        {
            if(gridLayout.transform.GetChild(i).gameObject.activeSelf)
                visibleItems += 1;
        }

        // Columns = floor((width - cellX) / (cellX + |spacingX|)) + 1 and rows round up. Width 1000,
        // cell 200 and spacing 10 give 4 columns, so 13 visible items give 4 rows.
        float rows = Mathf.Ceil(visibleItems / (1 + Mathf.Floor((scrollContent.rect.width - gridLayout.cellSize.x) / (gridLayout.cellSize.x + Mathf.Abs(gridLayout.spacing.x)))));
        float contentHeight = (rows - 1) * (gridLayout.cellSize.y + Mathf.Abs(gridLayout.spacing.y));
        // A negative offsetMin.y extends the content downward by contentHeight.
        scrollContent.offsetMin = new Vector2(scrollContent.offsetMin.x, -contentHeight);
    }

    void Update()
    {
         scrollBar.value = scrRect.verticalNormalizedPosition;
    }

    public void SliderChange()
    {
        scrRect.verticalNormalizedPosition = scrollBar.value;
    }
}
