/*
 * Sets the knob sprite, index 0 for off and 1 for on, then mirrors its horizontal anchored
 * position to the other side.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderToggle : MonoBehaviour
{
	public Image slider;

	public Sprite[] backgroundSprites = new Sprite[2];
	public Sprite[] sliderSprites = new Sprite[2];
	   
	public void ToggleUpdate(bool b)
	{
		if (!b)
		{
			slider.sprite = sliderSprites[0];
		} else
		{
			slider.sprite = sliderSprites[1];
		}

		slider.GetComponent<RectTransform>().anchoredPosition = new Vector2(-slider.GetComponent<RectTransform>().anchoredPosition.x, 0);
	}
}
