using UnityEngine;

/// <summary>
/// Pool of 80 floating labels that rise and fade. The last one to run Awake becomes Instance.
/// </summary>
public class TextKickerGroup : MonoBehaviour {

	private static TextKickerGroup _instance = null;
	private static int MAX_KICKERS = 80;
	private static float TEXT_SCROLL_SPEED = 0.1f;
	private static float TEXT_ALPHA_SPEED = 0.8f;

	public static TextKickerGroup Instance
	{
		get
		{
			return _instance;
		}
	}

	private GameObject[] textKickers = new GameObject[TextKickerGroup.MAX_KICKERS];
	
	private void Awake()
	{
		_instance = this;
	}

	// Use this for initialization
	private void Start () {
		// load all the display kickers
		for(int i = 0; i < TextKickerGroup.MAX_KICKERS; i++) {
			GameObject kickerPrefab = (GameObject)Resources.Load ("Prefabs/TextKickerLabel");
			if (kickerPrefab != null) {
				// create the textkicker object
				GameObject kicker = NGUITools.AddChild(gameObject, kickerPrefab);
				if (kicker != null) {
					// reset transform
					kicker.transform.localScale = kickerPrefab.transform.localScale;

					// get the UILabel compoent and set the values
					UILabel label = kicker.GetComponent<UILabel>();
					if (label != null) {
						label.text = string.Empty;

						kicker.SetActive(false);
						textKickers[i] = kicker;
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	public void Update () {
		for (int i = 0; i < TextKickerGroup.MAX_KICKERS; i++) {
			if( textKickers[i].activeSelf ) {			
				// move the text kicker upwards
				Vector3 pos = textKickers[i].transform.position;
				// Rises 0.1 units per second. At 0.8 alpha per second a label fades from 1 to 0 in
				// 1.25 s, rising 0.125 units.
				pos.y += Time.deltaTime * TextKickerGroup.TEXT_SCROLL_SPEED;
				textKickers[i].transform.position = pos;

				// reduce the alpha
				UILabel textKickerLabel = textKickers[i].GetComponent<UILabel>();
				Color color = textKickerLabel.color;

				color.a = color.a - Time.deltaTime * TextKickerGroup.TEXT_ALPHA_SPEED;

				textKickerLabel.color = color;

				// check if we need to remove it from the screen
				if( textKickerLabel.color.a <= 0.0f  ) {
					textKickers[i].SetActive( false );
				}
			}
		}	
	}

	/// <summary>
	/// Reuses the first inactive label. When all 80 are in use, the request is dropped.
	/// </summary>
	public void AddKicker( Vector3 pos, float scale, string text, Color color ) {
		int availableKicker = -1;
		// find an available kicker
		for (int i = 0; i < TextKickerGroup.MAX_KICKERS; i++) {
			if (!textKickers[i].activeSelf) {
				availableKicker = i;
				break;
			}
		}

		if (availableKicker >= 0) {
			textKickers[availableKicker].transform.position = pos;
			textKickers[availableKicker].transform.localScale = new Vector3(scale, scale, 1.0f);

			UILabel textKickerLabel = textKickers[availableKicker].GetComponent<UILabel>();
			textKickerLabel.text = text;

			// Alpha always restarts at 1, whatever alpha the color passed in.
			color.a = 1.0f;
			textKickerLabel.color = color;
			textKickers[availableKicker].SetActive(true);
		}
	}

	public void ClearAllKickers() {
		for (int i = 0; i < TextKickerGroup.MAX_KICKERS; i++) {
			textKickers[i].SetActive( false );
		}
	}
}
