/*
 * Sizes the scrolling map relative to the canvas width on startup, exposes the scroll velocity
 * that PhysicsDrivenChain applies as a force, and can animate the map back to its starting
 * horizontal offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollableMapPanel : MonoBehaviour
{
	private ScrollRect scrRect;

	private Canvas canvas;

	private RectTransform canvRectTransf;

	public RectTransform panelRect;

	public RectTransform backgrPanelRect;

	public LayoutElement[] bgs;

	private static ScrollableMapPanel instance;

	private float defHorizontalOffset;

	public static ScrollableMapPanel Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Object.FindObjectOfType<ScrollableMapPanel>();
			}
			return instance;
		}
	}

	public Vector2 velocity => scrRect.velocity;

	private void Awake()
	{
		scrRect = GetComponent<ScrollRect>();
		canvas = Object.FindObjectOfType<Canvas>();
		// The default offset is 2.5 canvas widths: on a canvas 1080 wide, both content offsets
		// become 2700 and the background shifts by −540, half a width.
		defHorizontalOffset = canvas.GetComponent<RectTransform>().rect.width * 2.5f;
		panelRect.offsetMax = new Vector2(defHorizontalOffset, panelRect.offsetMax.y);
		panelRect.offsetMin = new Vector2(defHorizontalOffset, panelRect.offsetMin.y);
		backgrPanelRect.offsetMax = new Vector2(0f - canvas.GetComponent<RectTransform>().rect.width / 2f, backgrPanelRect.offsetMax.y);
		backgrPanelRect.offsetMin = new Vector2(0f - canvas.GetComponent<RectTransform>().rect.width / 2f, backgrPanelRect.offsetMin.y);
		// Each background element gets the canvas width as both its minimum and preferred width.
		for (int i = 0; i < bgs.Length; i++)
		{
			bgs[i].preferredWidth = canvas.GetComponent<RectTransform>().rect.width;
			bgs[i].preferredWidth = canvas.GetComponent<RectTransform>().rect.width;
			bgs[i].minWidth = canvas.GetComponent<RectTransform>().rect.width;
			bgs[i].minWidth = canvas.GetComponent<RectTransform>().rect.width;
		}
	}

	/// <summary>
	/// Forces layout up to date before the snap coroutine reads the current offsets.
	/// </summary>
	public void SnapToDefault()
	{
		Canvas.ForceUpdateCanvases();
		StartCoroutine(SnapPanelToDefaultUnder(0.5f));
	}

	/// <summary>
	/// Lerps both horizontal offsets from their current values to the default over the given time,
	/// keeping y; Lerp clamps its factor, so the last frame lands exactly on the default.
	/// </summary>
	private System.Collections.IEnumerator SnapPanelToDefaultUnder(float seconds)
	{
		Vector2 offsetMaxDef = panelRect.offsetMax;
		Vector2 offsetMinDef = panelRect.offsetMin;
		float timer = 0f;
		while (timer < seconds)
		{
			timer += Time.deltaTime;
			panelRect.offsetMax = Vector2.Lerp(offsetMaxDef, new Vector2(defHorizontalOffset, offsetMaxDef.y), timer / seconds);
			panelRect.offsetMin = Vector2.Lerp(offsetMinDef, new Vector2(defHorizontalOffset, offsetMinDef.y), timer / seconds);
			yield return null;
		}
	}
}
