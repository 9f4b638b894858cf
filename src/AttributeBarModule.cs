/*
 * Drives an attribute bar. One label shows the current value and another shows a signed change
 * coloured by its direction. A slider and a separate delta sprite show the old and new values
 * together. Elements are looked up by name, and any that are missing are skipped.
 */
using UnityEngine;

public class AttributeBarModule : ModuleContext
{
	public Color positiveColour = Color.green;
	public Color negativeColor = Color.red;
	public Color neutralColour = Color.white;

	public void SetActualLabel(int val)
	{
		UILabel label = GetElement<UILabel>("label_actual_num");
		if (label != null)
		{
			label.text = val.ToString();
		}
	}

	public void SetDeltaLabel(int val)
	{
		UILabel label = GetElement<UILabel>("label_delta_num");
		if (label != null)
		{
			// Zero hides the label entirely. Otherwise 5 becomes "+5" in positiveColour, and -3
			// keeps its own sign as "-3" in negativeColor.
			if (val == 0)
			{
				label.gameObject.SetActive(false);
			}
			else
			{
				label.gameObject.SetActive(true);
				label.text = (val >= 0 ? "+" : string.Empty) + val.ToString();
				if (val > 0)
				{
					label.color = positiveColour;
				}
				else if (val < 0)
				{
					label.color = negativeColor;
				}
				else
				{
					label.color = neutralColour;
				}
			}
		}
	}

	public void SetBarValues(float newVal, float oldVal)
	{
		// Zero or negative inputs become 0.001, so both values stay positive before scaling.
		newVal = Mathf.Max(newVal, 0.001f);
		oldVal = Mathf.Max(oldVal, 0.001f);
		UISlider slider = GetSlider("main_slider");
		if (slider != null)
		{
			// The slider shows the smaller value on a 0–100 scale, and the delta sprite's x scale
			// is twice the larger value. New 60 and old 40 give slider 0.4, scale 120 and the
			// positive colour. New 30 and old 50 give slider 0.3, scale 100 and the negative
			// colour.
			if (newVal > oldVal)
			{
				slider.sliderValue = oldVal / 100.0f;
			}
			else
			{
				slider.sliderValue = newVal / 100.0f;
			}
			UIWidget widget = slider.foreground.GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.color = neutralColour;
			}
		}


		UISlicedSprite delta = GetElement<UISlicedSprite>("delta_slider");
		if (delta != null)
		{
			if (newVal > oldVal)
			{
				Vector3 localScale = delta.transform.localScale;
				localScale.x = newVal * 2;
				delta.transform.localScale = localScale;
				delta.color = positiveColour;
			}
			else
			{
				Vector3 localScale = delta.transform.localScale;
				localScale.x = oldVal * 2;
				delta.transform.localScale = localScale;
				delta.color = negativeColor;
			}
		}
	}
}
