/*
 * Snaps a horizontal ScrollRect to evenly spaced page positions. Start spreads the page points
 * across the normalized range 0 to 1. DragBegin records the page nearest the drag start, and
 * DragEnd or OnScrolling call EndScrolling once the velocity drops below scrollSpeed. EndScrolling
 * picks a target page and sets the snap speed. A flick that ends near the starting page still
 * moves one page along. The events notify listeners with the current target index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectSnap : MonoBehaviour
{
    public ScrollRect scroll;
    int target;
    /// <summary>
    /// Normalized horizontal positions of each page, from 0 to 1.
    /// </summary>
    float[] points;

    [Tooltip("how many screens or pages are there within the content (steps)")] public int screens = 1;
    [Tooltip("Snap horizontally")] public bool snapInH = true;
    [Tooltip("How quickly the GUI snaps to each panel")] public float snapSpeed;
    public float inertiaCutoffMagnitude;

    float stepSize;
    /// <summary>
    /// Snapping only happens while the position is within 10 times this value outside the 0–1
    /// range.
    /// </summary>
    private static float roundValue = 0.001f; 
    bool LerpH;
    /// <summary>
    /// True until the first drag after a snap, so DragBegin records dragStartNearest once per
    /// gesture.
    /// </summary>
    bool dragInit = true;
    int dragStartNearest;
    bool autoScrolling;
    bool scrolling;
    bool scrollStarted;
    public float scrollSpeed;

    /// <summary>
    /// Empty default delegates let the events be invoked without null checks.
    /// </summary>
    public System.Action<int> StartScrollingEvent = delegate { };
    public System.Action<int> ScrollingEvent = delegate { };
    public System.Action<int> EndScrollingEvent = delegate { };

    public int Target { get { return target; } }

    void Start()
    {
        scroll.inertia = true;
        points = new float[1];

        if (screens > 0)
        {
            points = new float[screens];
            // For example, 5 screens give a step of 0.25 and points 0, 0.25, 0.5, 0.75 and 1. A
            // single screen gives the one point 0.
            stepSize = screens > 1 ? 1f / (screens - 1) : 0f;

            for (int i = 0; i < screens; i++)
            {
                points[i] = i * stepSize;
            }
        }
        else
            points[0] = 0;
        EndScrolling(true);
    }

    /// <summary>
    /// Jumps to the page immediately rather than animating. The target must be a valid index into
    /// points.
    /// </summary>
    public void SetSelectedID(int target)
    {
        this.target = target;
        scroll.velocity = new Vector2(1f, 1f);
        scroll.horizontalNormalizedPosition = points[target];
    }
    /// <summary>
    /// Ends an unassisted scroll once it slows below scrollSpeed. This only happens after a drag
    /// has started, and not while dragging or snapping.
    /// </summary>
    public void OnScrolling()
    {
        if (!autoScrolling && !LerpH && !scrolling)
        {
            if (Mathf.Abs(scroll.velocity.x) < scrollSpeed && scrollStarted)
            {
                EndScrolling();
            }


        }
    }

    public void DragBegin()
    {
        if (dragInit)
        {
            dragStartNearest = FindNearest(scroll.horizontalNormalizedPosition, points, (int)scroll.velocity.x, true);
            dragInit = false;
        }
        StartScrollingEvent(target);
        autoScrolling = LerpH = false;
        scrollStarted = scrolling = true;
    }

    public void DragEnd()
    {

        if (Mathf.Abs(scroll.velocity.x) < scrollSpeed)
        {
            EndScrolling(true);
        }
        scrolling = false;
    }

    void EndScrolling(bool dragEnd = false)
    {
        // A release from inertia snaps at 1/400 of the speed, capped at 0.1. For example, a
        // velocity of 20 gives 0.05. A drag release uses 0.1.
        if (!dragEnd)
            snapSpeed = Mathf.Abs(scroll.velocity.x) / 400;
        else
            snapSpeed = 0.1f;
        if (snapSpeed > 0.1f)
            snapSpeed = 0.1f;

        int nearestSnapIndex = FindNearest(scroll.horizontalNormalizedPosition, points, (int)scroll.velocity.x, dragEnd);
        // If the nearest page is still the start page but the fling is faster than
        // inertiaCutoffMagnitude, it moves one page. Negative velocity goes forward and velocity
        // above 1 goes back, clamped to the valid pages.
        if (nearestSnapIndex == dragStartNearest)
        {
            if (scroll.velocity.sqrMagnitude > inertiaCutoffMagnitude * inertiaCutoffMagnitude)
            {
                if (scroll.velocity.x < 0)
                {
                    nearestSnapIndex = dragStartNearest + 1;
                }
                else if (scroll.velocity.x > 1)
                {
                    nearestSnapIndex = dragStartNearest - 1;
                }
                nearestSnapIndex = Mathf.Clamp(nearestSnapIndex, 0 , points.Length - 1);
            }
        }

        if (scroll.horizontal && snapInH && 
            (scroll.horizontalNormalizedPosition > -roundValue * 10 && scroll.horizontalNormalizedPosition < 1 + roundValue * 10))
        {
            autoScrolling = LerpH = true;
            scroll.velocity = new Vector2(1, 1);

            target = nearestSnapIndex;
        }

        // Lets the next DragBegin record a new start page.
        dragInit = true;
    }

    /// <summary>
    /// Gives the closest point, but accepts a point only if it lies in the scroll direction, or
    /// this is a drag end, or it is within a quarter step. For example, with step 0.25, a position
    /// at 0.51 moving the other way can still take 0.5, since 0.01 &lt; 0.0625.
    /// </summary>
    int FindNearest(float f, float[] array, int horizontalDirection, bool isDragEnd = false)
    {
        float distance = Mathf.Infinity;
        int output = 0;
        for (int i = 0; i < array.Length; i++)
        {
            if (Mathf.Abs(array[i] - f) < distance)
            {
                if (Negative(f - array[i]) == Negative(horizontalDirection) || isDragEnd ||
                    (array.Length > 1 && Mathf.Abs(array[i] - f) < Mathf.Abs(array[1] - array[0]) / 4f))//if array length > 1 avoids index out of range.
                {
                    distance = Mathf.Abs(array[i] - f);
                    output = i;
                }
            }
        }
        return output;
    }

    int FindActualIndex(float f, float[] array, int horizontalDirection)
    {
        float distance = Mathf.Infinity;
        int output = 0;
        for (int i = 0; i < array.Length; i++)
        {

            if (Mathf.Abs(array[i] - f) < distance)
            {
                distance = Mathf.Abs(array[i] - f);
                output = i;
            }
        }
        return output;
    }

    bool Negative(float n)
    {
        return n < 0;
    }
}
