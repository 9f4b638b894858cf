// The player's input through the plugins: tap through NGUI's UICamera, swipe and touch through EasyTouch, label text through UILabel.
using System;
using UnityEngine;

namespace Player
{
	public partial class GameSession
	{
		partial void Tap(GameObject target)
		{
			UICamera.Tap(target);
		}

		partial void Swipe(string direction)
		{
			EasyTouch.Swipe((EasyTouch.SwipeType)Enum.Parse(typeof(EasyTouch.SwipeType), direction, true));
		}

		partial void Touch()
		{
			EasyTouch.Touch();
		}

		partial void LabelText(GameObject go, ref string text)
		{
			UILabel label = go.GetComponent<UILabel>();
			if (label != null)
			{
				text = label.text;
			}
		}
	}
}
