/*
 * Shows or hides its own object each time the linked button is clicked, flipping isEnabled to
 * track this. The listener is attached in Start, which Unity runs only once the object is first
 * active, so no toggle is wired up before that.
 */
using UnityEngine;

namespace TalviNia
{
    public class ButtonToggleListener : MonoBehaviour
    {
        public UIButton toggleButton;
        public bool isEnabled = false;

        public void Start()
        {
            if (toggleButton != null)
            {
                UIEventListener.Get(toggleButton.gameObject).onClick += OnToggle;
            }
        }

        public void Awake()
        {
        }

        public void OnToggle(GameObject go)
        {
            isEnabled = !isEnabled;
            this.gameObject.SetActive(isEnabled);
        }
    }
}
