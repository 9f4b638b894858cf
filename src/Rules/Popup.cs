using System.Collections.Generic;
using System.Xml.Serialization;
using TalviNia;

namespace Rules
{
	/// <summary>
	/// A popup the game shows through PopupManager. Its rules hear "popup_activated" when it opens.
	/// </summary>
	[XmlRoot("popup")]
	public class Popup : NamedResource
	{
		public string popupType;
		public LocString locTitle;
		public LocString locDescription;
		public int lineWidth;
		public int pageLength;
		public bool typeText;
		public bool trackHistory;
		public bool isOverlay;
		public float lifetime;
		public float delaytime;
		public string sfxName;
		public string icon;
		public PopupManager.ButtonsEnabled buttons;

		[XmlElement("rule")]
		public List<Rule> ruleList = new List<Rule>();

		public void Execute()
		{
			PopupManager.Instance.RequestPopup(new PopupManager.PopupInfo(this));
		}
	}
}
