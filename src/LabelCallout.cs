using UnityEngine;

[RequireComponent(typeof(Animation))]
public class LabelCallout : MonoBehaviour
{
	public delegate void LabelCalloutEvent(LabelCallout callout);

	public bool	bHideWhenNotPlaying = true;

	public UILabel[]		labels;

	public LabelCalloutEvent 	onFinished;

	private Animation 		_cachedAnimation = null;

	void Start()
	{
		//This is a late initialize because on mobile builds the Awake was firing off before RuntimeProperties had been set.
		if(_cachedAnimation == null)
		{
			Initialize(true);
		}
	}

	void Initialize(bool canHide)
	{
		_cachedAnimation = GetComponent<Animation>();

		if(labels == null)
		{
			// Labels are gathered from children only when none were assigned in the inspector; an
			// empty assigned array is kept as is.
			labels = GetComponentsInChildren<UILabel>();
		}
		if(bHideWhenNotPlaying && canHide)
			gameObject.SetActive(false);
	}

	public void PlayCallout(string labelValue)
	{
		gameObject.SetActive(true);

		if(_cachedAnimation == null)
		{
			Initialize(false);
		}

		// set the text value in all the labels
		for(int i = labels.Length - 1; i > -1; --i)
			labels[i].text = labelValue ;

		// play the callout animation
		_cachedAnimation.Rewind();
		_cachedAnimation.Play();

		// The end callback is timed by the default clip's length and is not cancelled, so
		// replaying before it fires leaves an earlier CalloutEnd that hides the object early.
		Invoke("CalloutEnd", _cachedAnimation.clip.length ); 
	}

	void CalloutEnd()
	{
		// notify any event watchers
		if(onFinished != null)
			onFinished(this);

		if(bHideWhenNotPlaying)
			gameObject.SetActive(false);

	}
}
