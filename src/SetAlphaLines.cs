/*
 * Each frame, writes the X of two line objects into every material as cutoff values. It then sorts
 * the selected category's cards by their distance to those lines. Cards more than 100 units
 * outside the lines are hidden and lose their materials. Cards within 200 units of a line get
 * mats[0] and mats[2], and all the others show with no materials.
 */
using UnityEngine;

public class SetAlphaLines : MonoBehaviour
{
	public GameObject leftLine;

	public GameObject rightLine;

	public Material[] mats;

	private void Update()
	{
		foreach (Material material in mats)
		{
			material.SetFloat("_LeftXCutoff", leftLine.transform.position.x);
			material.SetFloat("_RightXCutoff", rightLine.transform.position.x);
		}
		CharacterCard[] cards = CharacterCustomizationPanelController.Instance.GetCategoryData(CharacterCustomizationPanelController.Instance.selectedCategory).initializedCards.ToArray();
		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i].transform.position.x < leftLine.transform.position.x - 100f || cards[i].transform.position.x > rightLine.transform.position.x + 100f)
			{
				cards[i].ChangeMaterials(null, null);
				cards[i].rootObject.SetActive(false);
				continue;
			}
			if (Mathf.Abs(cards[i].transform.position.x - leftLine.transform.position.x) < 200f || Mathf.Abs(cards[i].transform.position.x - rightLine.transform.position.x) < 200f)
			{
				cards[i].rootObject.SetActive(true);
				// This branch needs mats to hold at least three entries.
				cards[i].ChangeMaterials(mats[0], mats[2]);
			}
			else
			{
				cards[i].rootObject.SetActive(true);
				cards[i].ChangeMaterials(null, null);
			}
		}
	}
}
